/*
 * Holds the palI18000p3m3 software parameter block in a one-element array that stays pinned for
 * the object's lifetime, so Generic can pass one fixed address to every native call. Init lets
 * native code fill that same element and link it to a HAL's parameter block. The finalizer
 * releases the pin.
 */
using System;
using System.Runtime.InteropServices;
namespace BraviNor.palI18000p3m3
{
    public class Sw : Generic
    {
        DataParams_t[] m_DataParamsInt;
        /// <summary>
        /// With sequential layout and Pack = 1, field order and sizes must match the native
        /// structure byte for byte. Adding or reordering a field shifts every later offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            public ushort wId;
            public System.IntPtr pHalDataParams;
            public byte bSession;
            public fixed byte abStoredCRC[2];
            public byte bStoredCRCValid;
        }
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18000p3m3_Sw_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, System.IntPtr pHalDataParams);
        public Status_t Init(BraviNor.Hal.Generic pHal)
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI18000p3m3_Sw_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
            return rStatus;
        }
        /// <summary>
        /// This overload sends the caller's size unchanged instead of Marshal.SizeOf of the struct.
        /// </summary>
        public Status_t Init(int wDataParamSize, BraviNor.Hal.Generic pHal)
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI18000p3m3_Sw_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize, pHal.m_pDataParams);
            return rStatus;
        }
        public Sw()
        {
            m_DataParamsInt = new DataParams_t[1];
            // Pinning keeps the array from moving, so AddrOfPinnedObject stays valid until the
            // finalizer frees the handle.
            this.m_pDataParamsInt = GCHandle.Alloc(this.m_DataParamsInt, GCHandleType.Pinned);
        }
        ~Sw()
        {
            if (this.m_pDataParamsInt.IsAllocated)
                this.m_pDataParamsInt.Free();
        }
        public DataParams_t DataParams
        {
            // The setter copies the whole struct into the pinned element and the getter returns a
            // copy. A field changed on a returned value reaches native code only after it is
            // assigned back.
            set { m_DataParamsInt[0] = value; }
            get { return (m_DataParamsInt[0]); }
        }
    }
}
