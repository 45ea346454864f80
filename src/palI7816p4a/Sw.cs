/*
 * Owns the pinned parameter block of the palI7816p4a software layer. The constructor pins a
 * one-element array whose address Generic passes to native calls. Init has native code fill that
 * element and link it to a HalContact parameter block, and the finalizer frees the pin.
 */
using System;
using System.Runtime.InteropServices;
namespace BraviNor.palI7816p4a
{
    public class Sw : Generic
    {
        DataParams_t[] m_DataParamsInt;
        /// <summary>
        /// The struct has no fixed buffers, so it needs no unsafe context, but its Pack = 1 layout
        /// must still match the native struct exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            public ushort wId;
            public IntPtr pHalDataParams;
            public byte bCid;
            public byte bIfsd;
        }
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI7816p4a_Sw_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, IntPtr pHalDataParams);
        public Status_t Init(BraviNor.HalContact.Generic pHalContact)
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI7816p4a_Sw_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pHalContact.m_pDataParams);
            return rStatus;
        }
        /// <summary>
        /// This overload sends the caller's size unchanged instead of Marshal.SizeOf of the struct.
        /// </summary>
        public Status_t Init(int wDataParamSize, BraviNor.HalContact.Generic pHalContact)
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI7816p4a_Sw_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize, pHalContact.m_pDataParams);
            return rStatus;
        }
        public Sw()
        {
            m_DataParamsInt = new DataParams_t[1];
            this.m_pDataParamsInt = GCHandle.Alloc(this.m_DataParamsInt, GCHandleType.Pinned);
        }
        ~Sw()
        {
            if (this.m_pDataParamsInt.IsAllocated)
                this.m_pDataParamsInt.Free();
        }
        /// <summary>
        /// The struct is copied whole in and out of the pinned element, so edits to a returned copy
        /// reach native code only after they are assigned back.
        /// </summary>
        public DataParams_t DataParams { 
            set { m_DataParamsInt[0] = value; }
            get { return (m_DataParamsInt[0]); }
        }
    }
}
