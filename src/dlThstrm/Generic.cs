/*
 * Wraps the native ThermoStream functions for any subclass that pins a parameter block. Each
 * method passes the block's address from m_pDataParams to its import and casts the 16-bit result
 * to Status_t, with GetConfig copying its value through a zeroed local. No state is kept here
 * beyond the protected handle, so a subclass must allocate it as pinned before any call.
 */
using System;
using System.Runtime.InteropServices;
using BraviNor.Bal;

namespace BraviNor.dlThstrm
{
    public abstract class Generic
    {
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlThstrm_InitThstrm(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlThstrm_SetConfig(IntPtr m_pDataParams, UInt16 wIdentifier, UInt16 wValue);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlThstrm_GetConfig(IntPtr m_pDataParams, UInt16 wIdentifier, out UInt16 wValue);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlThstrm_PowerOff(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlThstrm_WaitTemp(IntPtr m_pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlThstrm_SoftReset(IntPtr pDataParams);
        

        protected GCHandle m_pDataParamsInt;

        public Status_t InitThstrm() { return (Status_t)phdlThstrm_InitThstrm(m_pDataParams); }
        public Status_t SetConfig(UInt16 wIdentifier, UInt16 wValue) { return (Status_t)phdlThstrm_SetConfig(m_pDataParams, wIdentifier, wValue); }
        public Status_t GetConfig(UInt16 wIdentifier, out UInt16 wValue) { Status_t ret; UInt16 wValue1 = 0; ret = (Status_t)phdlThstrm_GetConfig(m_pDataParams, wIdentifier, out wValue1); wValue = wValue1; return ret; }
        public Status_t PowerOff() { return (Status_t)phdlThstrm_PowerOff(m_pDataParams); }
        public Status_t WaitTemp() { return (Status_t)phdlThstrm_WaitTemp(m_pDataParams); }
        public Status_t SoftReset() { return (Status_t)phdlThstrm_SoftReset(m_pDataParams); }

        /// <summary>
        /// Throws InvalidOperationException when the handle is not allocated, such as after the
        /// subclass finalizer has freed it.
        /// </summary>
        public IntPtr m_pDataParams { get { return m_pDataParamsInt.AddrOfPinnedObject(); } }
    }
}
