/*
 * Owns the pinned parameter block of the palI7816p4 software layer and adds an I2C S-block command
 * on top of Generic. The constructor pins a one-element array so its address stays fixed for
 * native calls. Init lets native code fill that element and link it to a HalContact parameter
 * block, and the finalizer frees the pin. The struct embeds three 4096-byte buffers, so every
 * DataParams get or set copies all of them.
 */
using System;
using System.Runtime.InteropServices;
namespace BraviNor.palI7816p4
{
    public class Sw : Generic
    {
        /// <summary>
        /// Sizes the fixed pRxBuffer, pTxBuffer and pIntBuffer arrays. It must equal the native
        /// sizes, or every later field offset shifts.
        /// </summary>
        private const int INT_BUFFER_SIZE = 4096;
        /// <summary>
        /// Sizes the fixed pT0Header array, which sits between the T0 fields and bNad.
        /// </summary>
        private const int T0_HEADER_SIZE = 5;
        DataParams_t[] m_DataParamsInt;
        /// <summary>
        /// Sequential layout with Pack = 1 must match the native structure byte for byte, including
        /// the fixed buffers sized by the constants above.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            public ushort wId;
            public IntPtr pHalDataParams;
            public byte bT1MainState;
            public byte bT1TxState;
            public byte bT1RxState;
            public byte bT1SeqNumReceive;
            public byte bT1SeqNumSend;
            public byte bT1CardIfs;
            public byte bT1TxRetransmitCount;
            public byte bT1RxRetransmitCount;
            public fixed byte pRxBuffer[INT_BUFFER_SIZE];
            public fixed byte pTxBuffer[INT_BUFFER_SIZE];
            public ushort wTxBufLen;
            public ushort wRxBufferLen;
            public ushort wT0LengthExpected;
            public byte bT0CurrentCase;
            public fixed byte pT0Header[T0_HEADER_SIZE];
            public byte bNad;
            public byte bFsci;
            public byte bIfsd;
            public byte bAutoGetResponse;
            public byte bAuto6cHandling;
            public byte bProtocol;
            public fixed byte pIntBuffer[INT_BUFFER_SIZE];
            public ushort wIntBufferLen;
            public IntPtr pIntPayload;
            public ushort wIntPayloadLen;
            public ushort wI2CProtocol;
            public byte bBwtMultiplier;
        }
        /// <summary>
        /// I2C Protocol S-Block values
        /// </summary>
        public enum I2C_SBlock : byte
        {
            Resynch = 0x00,
            Ifs = 0x01,
            Abort = 0x02,
            Wtx = 0x03,
            Swr = 0x0F
        }
        /// <summary>
        /// I2C GlobalPlatform Extended Protocol S-Block values
        /// </summary>
        public enum I2C_GP_SBlock : byte
        {
            Cip = 0x04,
            Release = 0x06,
        }
        /// <summary>
        /// I2C T=1 over I2C S-Block values
        /// </summary>
        public enum I2C_T1overI2C_SBlock : byte
        {
            EndOfAPDUSession = 0x05,
            SEChipReset = 0x06,
            GetATR = 0x07
        }
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI7816p4_Sw_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, IntPtr pHalDataParams);
        [DllImport("ObsariaRdLib.dll")]
        static extern ushort phpalI7816p4_Sw_Cmd_SendI2CSBlock(IntPtr pDataParams, byte bType, byte[] pData, ushort wDataLength, ref IntPtr ppResponse, ref ushort pResponseLength);
        /// <summary>
        /// This layer has only the overload that sends Marshal.SizeOf of the struct; the HalContact
        /// object's pinned address is passed alongside.
        /// </summary>
        public Status_t Init(BraviNor.HalContact.Generic pHal)
        {
            Status_t rStatus;
            rStatus = (Status_t)phpalI7816p4_Sw_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
            return rStatus;
        }
        /// <summary>
        /// bType is a plain byte, so a value from the byte-based S-block enums above is cast when
        /// passed. Release and SEChipReset share 0x06, so the byte alone does not show which enum
        /// it came from.
        /// </summary>
        public Status_t Cmd_SendI2CSBlock(byte bType, byte[] pData, out byte[] pResponse)
        {
            Status_t rStatus;
            ushort wResLen = 0;
            IntPtr pResponsePtr = IntPtr.Zero;
            // pData.Length is read directly, so pData must be non-null; an S-block with no payload
            // needs an empty array.
            rStatus = (Status_t)phpalI7816p4_Sw_Cmd_SendI2CSBlock(this.m_pDataParams, bType, pData, (ushort)pData.Length, ref pResponsePtr, ref  wResLen);
            // Response bytes are copied only when native code returned both a pointer and a
            // nonzero length. Otherwise pResponse is null.
            if (pResponsePtr != IntPtr.Zero && wResLen > 0)
            {
                pResponse = new byte[wResLen];
                Marshal.Copy(pResponsePtr, pResponse, 0, wResLen);
            }
            else
            {
                pResponse = null;
            }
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
        /// Each get or set copies the whole struct, fixed buffers included. Edits to a returned
        /// copy reach native code only after they are assigned back.
        /// </summary>
        public DataParams_t DataParams
        {
            set { m_DataParamsInt[0] = value; }
            get { return (m_DataParamsInt[0]); }
        }
    }
}
