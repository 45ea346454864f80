/*
 * Owns the pinned parameter block of the palI18092mPI software layer. The constructor pins a
 * one-element array so Generic can hand a stable address to native code. Init lets native code
 * fill that element and link it to a HAL's parameter block, and the finalizer frees the pin.
 * DataParams copies the struct in or out as a whole.
 */
using System;
using System.Runtime.InteropServices;
namespace BraviNor.palI18092mPI
{
    public class Sw : Generic
    {
        /// <summary>
        /// Sets the size of the fixed aNfcid3i array in DataParams_t and equals the 10-byte buffer
        /// that GetSerialNumber allocates. Changing it alters the struct layout that native code
        /// sees.
        /// </summary>
        public const byte NFCID3_LENGTH = 10;
        DataParams_t[] m_DataParamsInt;
        /// <summary>
        /// Sequential layout with Pack = 1 means field order, types and the fixed array size must
        /// match the native structure exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            public ushort wId;
            public System.IntPtr pHalDataParams;
            public byte bNfcIdValid;
            public fixed byte aNfcid3i[NFCID3_LENGTH];
            public byte bStateNow;
            public byte bDid;
            public byte bNadEnabled;
            public byte bNad;
            public byte bWt;
            public byte bFsl;
            public byte bPni;
            public byte bDsi;
            public byte bDri;
            public byte bMaxRetryCount;
        }
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI18092mPI_Sw_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, System.IntPtr pHalDataParams);
        public Status_t Init(BraviNor.Hal.Generic pHal)
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI18092mPI_Sw_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
            return rStatus;
        }
        /// <summary>
        /// This overload sends the caller's size unchanged instead of Marshal.SizeOf of the struct.
        /// </summary>
        public Status_t Init(int wDataParamSize, BraviNor.Hal.Generic pHal)
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI18092mPI_Sw_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize, pHal.m_pDataParams);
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
        /// The getter returns a copy, so field edits reach native code only when the struct is
        /// assigned back.
        /// </summary>
        public DataParams_t DataParams { set { m_DataParamsInt[0] = value; } get { return (m_DataParamsInt[0]); } }
    }
}
