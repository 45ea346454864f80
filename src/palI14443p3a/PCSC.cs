using System;
using System.Runtime.InteropServices;

namespace BraviNor.palI14443p3a
{
    /// <summary>
    /// This class represents a PAL layer to work in a card emulation environment.\n
    /// To enable communication between the PCSC device and the reader device you have to use the functions for \ref BraviNor.palI14443p3a.Mf as well because the tag type of the reader device define the call/tag behaviour of the PCSC device. 
    /// </summary>
    public class PCSC : Generic
    {
        /// <summary>
        /// \internal Internal class for marshaling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct DataParams_t
        {
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            public ushort wId;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            public System.IntPtr pHalDataParams;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            public System.IntPtr pBalDataParams;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            public System.IntPtr pHalPcscDataParams;
        }
        /// <summary>
        /// Single-element array pinned in the constructor so the native init gets a fixed address.
        /// Field order and Pack = 1 mirror the native layout, which is 2 + 3 * 8 = 26 bytes in a
        /// 64-bit process.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phpalI14443p3a_Pcsc_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, System.IntPtr pHalDataParams); 

        /// <summary>
        /// \brief Configuration function of the dataparam container.\n
        /// Sets a pointer to dataparams of hal (\ref BraviNor.Hal.Generic) and to Pcsc Hal specific dataparams (\ref BraviNor.Hal.Pcsc).\n
        /// </summary>
        /// <param name="pHal">Dataparams of HAL. (\ref BraviNor.Hal.Pcsc).</param>  
        /// <returns>Status code (\ref BraviNor.Status_t).</returns>
        public Status_t Init(BraviNor.Hal.Generic pHal)
        {
            // The size passed is the size of this layout. Only the HAL's m_pDataParams is
            // forwarded.
            return (Status_t) phpalI14443p3a_Pcsc_Init(ref m_DataParamsInt[0], (ushort) Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
        }
        /// <summary>
        /// \brief Configuration function of the dataparam container.\n
        /// Sets a pointer to dataparams of hal (\ref BraviNor.Hal.Generic).\n
        /// </summary>
        /// <param name="wDataParamSize">Size of dataparams of API operating in HV.</param>  
        /// <param name="pHal">Dataparams of HAL. (\ref BraviNor.Hal.Rd710).</param>  
        /// <returns>Status code (\ref BraviNor.Status_t).</returns>
        public Status_t Init(int wDataParamSize, BraviNor.Hal.Rd710 pHal)
        {
            // Here the caller supplies the size instead of Marshal.SizeOf, so it has to match what
            // the native init expects for this container. Values above 65535 wrap in the ushort
            // cast.
            return (Status_t)phpalI14443p3a_Pcsc_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize, pHal.m_pDataParams);
        }

        /// <summary>
        /// \brief Allocation function. Should be called only internally by the Init functions.
        /// </summary>
        public PCSC()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }
        /// <summary>
        /// \brief Destruction function. Should be called only internally by the Init functions.
        /// </summary>
        ~PCSC()
        {
            // Releases the pin so the array can be collected.
            if (m_pDataParamsInt.IsAllocated) m_pDataParamsInt.Free();
        }
        /// <summary>
        /// The getter returns a copy of the struct; only the setter writes back into the pinned
        /// array.
        /// </summary>
        private DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }
    }
}
