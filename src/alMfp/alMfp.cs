/*
 * Wraps functions imported from ObsariaRdLib.dll in C# methods, and each method casts the native
 * ushort result to Status_t. Generic holds the shared command calls and reaches native state
 * through m_pDataParams, the address of a pinned buffer. Sw, SamAV2 and SamAV3_NonX each allocate
 * and pin a one-element DataParams_t array in their constructor and release the pin in their
 * finalizer. A caller constructs a subclass, calls its Init with the linked component objects,
 * then issues commands. Every call passes the same pinned address, so the native side keeps its
 * state between calls.
 */
using System;
using System.Runtime.InteropServices;
using BraviNor.CryptoRng;
using BraviNor.CryptoSym;
using BraviNor.Hal;
using BraviNor.KeyStore;
using BraviNor.palMifare;

namespace BraviNor.alMfp
{
    /// <summary>
    /// Has no constructor of its own. m_pDataParamsInt stays unallocated until a subclass
    /// constructor pins its DataParams_t array, and C# runs that constructor before any command can
    /// be called on the instance.
    /// </summary>
    public abstract class Generic
    {
        /// <summary>
        /// Keeps the subclass's DataParams_t array pinned, so its address stays fixed across native
        /// calls. Each subclass finalizer frees it only when IsAllocated is true.
        /// </summary>
        protected GCHandle m_pDataParamsInt;

        /// <summary>
        /// Every import takes the params pointer first and returns the native status as a ushort.
        /// Byte flags such as bEncrypted or the Maced arguments go through unchanged. Byte arrays
        /// are passed as pointers to their elements, which is how the native side fills the output
        /// buffers that the wrappers below allocate.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_WritePerso(IntPtr pDataParams, byte bLayer4Comm, ushort wBlockNr, byte[] pValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_CommitPerso(IntPtr pDataParams, byte bLayer4Comm);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_AuthenticateClassicSL2(IntPtr pDataParams, byte bBlockNo, byte bKeyType, ushort wKeyNumber, ushort wKeyVersion, byte[] pUid, byte bUidLength);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_AuthenticateSL0(IntPtr pDataParams, byte bLayer4Comm, byte bFirstAuth, ushort wBlockNr, ushort wKeyNumber, ushort wKeyVersion, byte bLenDivInput, byte[] pDivInput, byte bLenPcdCap2, byte[] pPcdCap2In, byte[] pPcdCap2Out, byte[] pPdCap2);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_AuthenticateSL1(IntPtr pDataParams, byte bLayer4Comm, byte bFirstAuth, ushort wBlockNr, ushort wKeyNumber, ushort wKeyVersion, byte bLenDivInput, byte[] pDivInput, byte bLenPcdCap2, byte[] pPcdCap2In, byte[] pPcdCap2Out, byte[] pPdCap2);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_AuthenticateSL2(IntPtr pDataParams, byte bLayer4Comm, byte bFirstAuth, ushort wBlockNr, ushort wKeyNumber, ushort wKeyVersion, byte bLenDivInput, byte[] pDivInput, byte bLenPcdCap2, byte[] pPcdCap2In, byte[] pPcdCap2Out, byte[] pPdCap2, byte[] pKmf);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_AuthenticateSL3(IntPtr pDataParams, byte bFirstAuth, ushort wBlockNr, ushort wKeyNumber, ushort wKeyVersion, byte bLenDivInput, byte[] pDivInput, byte bLenPcdCap2, byte[] pPcdCap2In, byte[] pPcdCap2Out, byte[] pPdCap2);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_MultiBlockWrite(IntPtr pDataParams, byte bBlockNr, byte bNumBlocks, byte[] pBlocks);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_MultiBlockRead(IntPtr pDataParams, byte bBlockNr, byte bNumBlocks, byte[] pBlocks);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_Write(IntPtr pDataParams, byte bEncrypted, byte bWriteMaced, ushort wBlockNr, byte bNumBlocks, byte[] pBlocks);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_Read(IntPtr pDataParams, byte bEncrypted, byte bReadMaced, byte bMacOnCmd, ushort wBlockNr, byte bNumBlocks, byte[] pBlocks);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_WriteValue(IntPtr pDataParams, byte bEncrypted, byte bWriteMaced, ushort wBlockNr, byte[] pValue, byte bAddrData);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_ReadValue(IntPtr pDataParams, byte bEncrypted, byte bReadMaced, byte bMacOnCmd, ushort wBlockNr, byte[] pValue, ref byte pAddrData);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_Increment(IntPtr pDataParams, byte bIncrementMaced, ushort wBlockNr, byte[] pValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_Decrement(IntPtr pDataParams, byte bDecrementMaced, ushort wBlockNr, byte[] pValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_IncrementTransfer(IntPtr pDataParams, byte bIncrementTransferMaced, ushort wSourceBlockNr, ushort wDestinationBlockNr, byte[] pValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_DecrementTransfer(IntPtr pDataParams, byte bDecrementTransferMaced, ushort wSourceBlockNr, ushort wDestinationBlockNr, byte[] pValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_Transfer(IntPtr pDataParams, byte bTransferMaced, ushort wBlockNr);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_Restore(IntPtr pDataParams, byte bRestoreMaced, ushort wBlockNr);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_ResetAuth(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_ResetSecMsgState(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_ProximityCheck(IntPtr pDataParams, byte bGenerateRndC, byte[] pRndC, byte bPps1, byte bNumSteps, byte[] pUsedRndC);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_ChangeKey(IntPtr pDataParams, byte bChangeKeyMaced, ushort wBlockNr, ushort wKeyNumber, ushort wKeyVersion, byte bLenDivInput, byte[] pDivInput);

        public Status_t WritePerso(byte bLayer4Comm, int wBlockNr, byte[] pValue)
        {
            // The int block number is narrowed to ushort without a check, so 0x10001 reaches the
            // native call as 1.
            return (Status_t)phalMfp_WritePerso(m_pDataParams, bLayer4Comm, (ushort)wBlockNr, pValue);
        }

        public Status_t CommitPerso(byte bLayer4Comm)
        {
            return (Status_t)phalMfp_CommitPerso(m_pDataParams, bLayer4Comm);
        }

        public Status_t AuthenticateClassicSL2(byte bBlockNo, byte bKeyType, ushort wKeyNumber, ushort wKeyVersion, byte[] pUid)
        {
            // pUid.Length supplies the byte-sized UID length, so a null pUid throws
            // NullReferenceException before any native call is made.
            return (Status_t)phalMfp_AuthenticateClassicSL2(m_pDataParams, bBlockNo, bKeyType, wKeyNumber, wKeyVersion, pUid, (byte)pUid.Length);
        }

        /// <summary>
        /// The four Authenticate wrappers share one pattern. They allocate the outputs here, then
        /// pass each optional input array together with its length, or a length of 0 when the array
        /// is null.
        /// </summary>
        public Status_t AuthenticateSL0(byte bLayer4Comm, byte bFirstAuth, ushort wBlockNr, ushort wKeyNumber, ushort wKeyVersion, byte[] pDivInput, byte[] pPcdCap2In, out byte[] pPcdCap2Out, out byte[] pPdCap2)
        {
            // Both capability outputs are 6-byte buffers allocated before the call, because the
            // native side writes into memory the caller owns. The caller receives them whatever
            // status comes back.
            pPcdCap2Out = new byte[6];
            pPdCap2 = new byte[6];
            // The length is narrowed to a byte. A null pDivInput or pPcdCap2In is sent as a null
            // pointer with length 0, so omitting diversification needs no empty array.
            return (Status_t)phalMfp_AuthenticateSL0(m_pDataParams, bLayer4Comm, bFirstAuth, wBlockNr, wKeyNumber, wKeyVersion, (byte)(pDivInput == null ? 0 : pDivInput.Length), pDivInput, (byte)(pPcdCap2In == null ? 0 : pPcdCap2In.Length), pPcdCap2In, pPcdCap2Out, pPdCap2);
        }

        /// <summary>
        /// Uses the same buffer sizes and length handling as AuthenticateSL0 but calls the SL1
        /// entry point.
        /// </summary>
        public Status_t AuthenticateSL1(byte bLayer4Comm, byte bFirstAuth, ushort wBlockNr, ushort wKeyNumber, ushort wKeyVersion, byte[] pDivInput, byte[] pPcdCap2In, out byte[] pPcdCap2Out, out byte[] pPdCap2)
        {
            pPcdCap2Out = new byte[6];
            pPdCap2 = new byte[6];
            return (Status_t)phalMfp_AuthenticateSL1(m_pDataParams, bLayer4Comm, bFirstAuth, wBlockNr, wKeyNumber, wKeyVersion, (byte)(pDivInput == null ? 0 : pDivInput.Length), pDivInput, (byte)(pPcdCap2In == null ? 0 : pPcdCap2In.Length), pPcdCap2In, pPcdCap2Out, pPdCap2);
        }

        /// <summary>
        /// Differs from the other Authenticate wrappers by a third 6-byte output, pKmf, which is
        /// allocated and filled the same way.
        /// </summary>
        public Status_t AuthenticateSL2(byte bLayer4Comm, byte bFirstAuth, ushort wBlockNr, ushort wKeyNumber, ushort wKeyVersion, byte[] pDivInput, byte[] pPcdCap2In, out byte[] pPcdCap2Out, out byte[] pPdCap2, out byte[] pKmf)
        {
            pPcdCap2Out = new byte[6];
            pPdCap2 = new byte[6];
            pKmf = new byte[6];
            return (Status_t)phalMfp_AuthenticateSL2(m_pDataParams, bLayer4Comm, bFirstAuth, wBlockNr, wKeyNumber, wKeyVersion, (byte)(pDivInput == null ? 0 : pDivInput.Length), pDivInput, (byte)(pPcdCap2In == null ? 0 : pPcdCap2In.Length), pPcdCap2In, pPcdCap2Out, pPdCap2, pKmf);
        }

        /// <summary>
        /// Unlike the SL0 to SL2 wrappers, this one has no bLayer4Comm argument. Its buffer sizes
        /// and null-length handling are the same.
        /// </summary>
        public Status_t AuthenticateSL3(byte bFirstAuth, ushort wBlockNr, ushort wKeyNumber, ushort wKeyVersion, byte[] pDivInput, byte[] pPcdCap2In, out byte[] pPcdCap2Out, out byte[] pPdCap2)
        {
            pPcdCap2Out = new byte[6];
            pPdCap2 = new byte[6];
            return (Status_t)phalMfp_AuthenticateSL3(m_pDataParams, bFirstAuth, wBlockNr, wKeyNumber, wKeyVersion, (byte)(pDivInput == null ? 0 : pDivInput.Length), pDivInput, (byte)(pPcdCap2In == null ? 0 : pPcdCap2In.Length), pPcdCap2In, pPcdCap2Out, pPdCap2);
        }

        public Status_t MultiBlockWrite(byte bBlockNr, byte bNumBlocks, byte[] pBlocks)
        {
            return (Status_t)phalMfp_MultiBlockWrite(m_pDataParams, bBlockNr, bNumBlocks, pBlocks);
        }

        public Status_t MultiBlockRead(byte bBlockNr, byte bNumBlocks, out byte[] pBlocks)
        {
            // The output buffer holds 16 bytes per block, so bNumBlocks 3 gives 48 bytes and
            // bNumBlocks 0 gives an empty array.
            pBlocks = new byte[16 * bNumBlocks];
            return (Status_t)phalMfp_MultiBlockRead(m_pDataParams, bBlockNr, bNumBlocks, pBlocks);
        }

        public Status_t Write(byte bEncrypted, byte bWriteMaced, ushort wBlockNr, byte bNumBlocks, byte[] pBlocks)
        {
            return (Status_t)phalMfp_Write(m_pDataParams, bEncrypted, bWriteMaced, wBlockNr, bNumBlocks, pBlocks);
        }

        public Status_t Read(byte bEncrypted, byte bReadMaced, byte bMacOnCmd, ushort wBlockNr, byte bNumBlocks, out byte[] pBlocks)
        {
            Status_t status;
            // Gives the native call 8 bytes of room beyond the 16 per block. For bNumBlocks 2 that
            // is 40 bytes.
            pBlocks = new byte[16 * bNumBlocks + 8];
            status = (Status_t)phalMfp_Read(m_pDataParams, bEncrypted, bReadMaced, bMacOnCmd, wBlockNr, bNumBlocks, pBlocks);
            // Array.Resize copies into a new array of 16 bytes per block, so 40 bytes become 32
            // and the extra 8 never reach the caller. This runs whatever the status is.
            Array.Resize<byte>(ref pBlocks, 16 * bNumBlocks);
            return status;
        }

        public Status_t WriteValue(byte bEncrypted, byte bWriteMaced, ushort wBlockNr, byte[] pValue, byte bAddrData)
        {
            return (Status_t)phalMfp_WriteValue(m_pDataParams, bEncrypted, bWriteMaced, wBlockNr, pValue, bAddrData);
        }

        /// <summary>
        /// Every Dw variant goes through ConvertIntToByteArray, so the value reaches the native
        /// call as 4 little-endian bytes. For example, 300 (0x12C) becomes {0x2C, 0x01, 0x00,
        /// 0x00}.
        /// </summary>
        public Status_t WriteValueDw(byte bEncrypted, byte bWriteMaced, ushort wBlockNr, int dwValue, byte bAddrData)
        {
            byte[] pValue = ConvertIntToByteArray(dwValue);
            return (Status_t)phalMfp_WriteValue(m_pDataParams, bEncrypted, bWriteMaced, wBlockNr, pValue, bAddrData);
        }

        public Status_t ReadValue(byte bEncrypted, byte bReadMaced, byte bMacOnCmd, ushort wBlockNr, out byte[] pValue, out byte pAddrData)
        {
            // The value output is a fixed 4-byte buffer.
            pValue = new byte[4];
            // C# requires an out parameter to be assigned before it is passed by ref, so it starts
            // at 0. The native call can then overwrite it.
            pAddrData = 0x00;
            return (Status_t)phalMfp_ReadValue(m_pDataParams, bEncrypted, bReadMaced, bMacOnCmd, wBlockNr, pValue, ref pAddrData);
        }

        public Status_t ReadValueDw(byte bEncrypted, byte bReadMaced, byte bMacOnCmd, ushort wBlockNr, out int dwValue, out byte pAddrData)
        {
            // dwValue and pAddrData both start at 0, so each out parameter is set on every path.
            dwValue = 0;
            Status_t status;
            byte[] bValue = new byte[4];
            pAddrData = 0x00;
            status = (Status_t)phalMfp_ReadValue(m_pDataParams, bEncrypted, bReadMaced, bMacOnCmd, wBlockNr, bValue, ref pAddrData);
            // The bytes are decoded only when the status equals a default-constructed Status_t.
            // For any other status dwValue stays 0, while pAddrData holds whatever the native call
            // left there.
            if (status.Equals(new Status_t()))
            {
                dwValue = ConvertByteArrayToInt(bValue);
            }
            
            return status;
        }

        /// <summary>
        /// This raw form passes the caller's pValue unchanged. IncrementDw below builds the same 4
        /// bytes from an int.
        /// </summary>
        public Status_t Increment(byte bIncrementMaced, ushort wBlockNr, byte[] pValue)
        {
            return (Status_t)phalMfp_Increment(m_pDataParams, bIncrementMaced, wBlockNr, pValue);
        }

        public Status_t IncrementDw(byte bIncrementMaced, ushort wBlockNr, int dwValue)
        {
            byte[] pValue = ConvertIntToByteArray(dwValue);
            return (Status_t)phalMfp_Increment(m_pDataParams, bIncrementMaced, wBlockNr, pValue);
        }

        public Status_t Decrement(byte bDecrementMaced, ushort wBlockNr, byte[] pValue)
        {
            return (Status_t)phalMfp_Decrement(m_pDataParams, bDecrementMaced, wBlockNr, pValue);
        }

        /// <summary>
        /// Encodes the int little-endian, just as IncrementDw does, before calling the decrement
        /// entry point.
        /// </summary>
        public Status_t DecrementDw(byte bDecrementMaced, ushort wBlockNr, int dwValue)
        {
            byte[] pValue = ConvertIntToByteArray(dwValue);
            return (Status_t)phalMfp_Decrement(m_pDataParams, bDecrementMaced, wBlockNr, pValue);
        }

        /// <summary>
        /// Takes separate source and destination block numbers in one call. Its Dw overload encodes
        /// the int as WriteValueDw does.
        /// </summary>
        public Status_t IncrementTransfer(byte bIncrementTransferMaced, ushort wSourceBlockNr, ushort wDestinationBlockNr, byte[] pValue)
        {
            return (Status_t)phalMfp_IncrementTransfer(m_pDataParams, bIncrementTransferMaced, wSourceBlockNr, wDestinationBlockNr, pValue);
        }

        public Status_t IncrementTransferDw(byte bIncrementTransferMaced, ushort wSourceBlockNr, ushort wDestinationBlockNr, int dwValue)
        {
            byte[] pValue = ConvertIntToByteArray(dwValue);
            return (Status_t)phalMfp_IncrementTransfer(m_pDataParams, bIncrementTransferMaced, wSourceBlockNr, wDestinationBlockNr, pValue);
        }

        public Status_t DecrementTransfer(byte bDecrementTransferMaced, ushort wSourceBlockNr, ushort wDestinationBlockNr, byte[] pValue)
        {
            return (Status_t)phalMfp_DecrementTransfer(m_pDataParams, bDecrementTransferMaced, wSourceBlockNr, wDestinationBlockNr, pValue);
        }

        /// <summary>
        /// Same encoding as the other Dw variants, passing both block numbers to the
        /// decrement-transfer entry point.
        /// </summary>
        public Status_t DecrementTransferDw(byte bDecrementTransferMaced, ushort wSourceBlockNr, ushort wDestinationBlockNr, int dwValue)
        {
            byte[] pValue = ConvertIntToByteArray(dwValue);
            return (Status_t)phalMfp_DecrementTransfer(m_pDataParams, bDecrementTransferMaced, wSourceBlockNr, wDestinationBlockNr, pValue);
        }

        /// <summary>
        /// Transfer and Restore send only a MAC flag and a block number, with no value bytes.
        /// </summary>
        public Status_t Transfer(byte bTransferMaced, ushort wBlockNr)
        {
            return (Status_t)phalMfp_Transfer(m_pDataParams, bTransferMaced, wBlockNr);
        }

        public Status_t Restore(byte bRestoreMaced, ushort wBlockNr)
        {
            return (Status_t)phalMfp_Restore(m_pDataParams, bRestoreMaced, wBlockNr);
        }

        /// <summary>
        /// Acts only on the native state behind m_pDataParams. No field in these wrapper classes is
        /// cleared.
        /// </summary>
        public Status_t ResetAuth()
        {
            return (Status_t)phalMfp_ResetAuth(m_pDataParams);
        }

        public Status_t ResetSecMsgState()
        {
            return (Status_t)phalMfp_ResetSecMsgState(m_pDataParams);
        }

        public Status_t ChangeKey(byte bChangeKeyMaced, ushort wBlockNr, ushort wKeyNumber, ushort wKeyVersion, byte[] pDivInput)
        {
            // Uses the same null-to-zero length handling for pDivInput as the Authenticate
            // wrappers.
            return (Status_t)phalMfp_ChangeKey(m_pDataParams, bChangeKeyMaced, wBlockNr, wKeyNumber, wKeyVersion, (byte)(pDivInput == null ? 0 : pDivInput.Length), pDivInput);
        }

        public Status_t ProximityCheck(byte bGenerateRndC, byte[] pRndC, byte bPps1, byte bNumSteps, out byte[] pUsedRndRC)
        {
            // The used-random output is a fixed 14-byte buffer, whatever bNumSteps is.
            pUsedRndRC = new byte[14];
            return (Status_t)phalMfp_ProximityCheck(m_pDataParams, bGenerateRndC, pRndC, bPps1, bNumSteps, pUsedRndRC);
        }

        /// <summary>
        /// Writes the least significant byte first, so 0x12345678 yields {0x78, 0x56, 0x34, 0x12}.
        /// Negative values keep their two's-complement bits, so -2 yields {0xFE, 0xFF, 0xFF, 0xFF}.
        /// </summary>
        protected byte[] ConvertIntToByteArray(int dwValue)
        {
            byte[] bValue = new byte[4];

            bValue[0x00] = (byte)(dwValue & 0xFF);
            bValue[0x01] = (byte)((dwValue & 0xFF00) >> 8);
            bValue[0x02] = (byte)((dwValue & 0xFF0000) >> 16);
            // 0xFF000000 is a uint literal, so the int is promoted to long for this mask. The
            // shift then leaves just the top byte, 0x00 to 0xFF.
            bValue[0x03] = (byte)((dwValue & 0xFF000000) >> 24);
            return bValue;
        }

        /// <summary>
        /// Reverses ConvertIntToByteArray. It reads only the first four bytes, least significant
        /// first, and throws IndexOutOfRangeException if there are fewer than four.
        /// </summary>
        protected int ConvertByteArrayToInt(byte[] pValue)
        {
            int status = 0;
            status = (int)pValue[0x00];
            status += (int)((int)pValue[0x01] << 8);
            status += (int)((int)pValue[0x02] << 16);
            // Shifting a top byte of 0x80 or more into bit 31 makes the int negative. For {0xFE,
            // 0xFF, 0xFF, 0xFF}, 16777214 plus -16777216 gives -2.
            status += (int)((int)pValue[0x03] << 24);
            return status;
        }

        /// <summary>
        /// Returns the address of element 0 of the pinned array, recomputed on each access. Reading
        /// it while the handle is unallocated makes AddrOfPinnedObject throw
        /// InvalidOperationException.
        /// </summary>
        public IntPtr m_pDataParams
        {
            get
            {
                return m_pDataParamsInt.AddrOfPinnedObject();
            }
        }
    }

    /// <summary>
    /// Its Init links six other component objects. Its DataParams_t also has room for counters and
    /// MAC buffers that the native side keeps between commands.
    /// </summary>
    public class Sw : Generic
    {
        /// <summary>
        /// A one-element array puts the struct on the heap where GCHandle can pin it. Element 0 is
        /// the memory that every native call addresses.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_Sw_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, IntPtr pPalMifare, IntPtr pKeyStore, IntPtr pCryptoEnc, IntPtr pCryptoMac, IntPtr pCryptoRngDataParams, IntPtr pCryptoDiversifyDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_Sw_Cmd_PrepareProximityCheck(IntPtr pDataParams);

        /// <summary>
        /// Only Sw imports the proximity check as three separate steps. Cmd_ProximityCheck takes no
        /// bPps1; that value goes to Cmd_VerifyProximityCheck together with the random data.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_Sw_Cmd_ProximityCheck(IntPtr pDataParams, byte bGenerateRndC, byte[] pRndC, byte bNumSteps, byte[] pUsedRndRC);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_Sw_Cmd_VerifyProximityCheck(IntPtr pDataParams, byte[] pRndRC, byte bPps1);

        public Status_t Cmd_PrepareProximityCheck()
        {
            return (Status_t)phalMfp_Sw_Cmd_PrepareProximityCheck(m_pDataParams);
        }

        public Status_t Cmd_ProximityCheck(byte bGenerateRndC, byte[] pRndC, byte bNumSteps, out byte[] pUsedRndRC)
        {
            // Uses the same 14-byte output size as Generic.ProximityCheck.
            pUsedRndRC = new byte[14];
            return (Status_t)phalMfp_Sw_Cmd_ProximityCheck(m_pDataParams, bGenerateRndC, pRndC, bNumSteps, pUsedRndRC);
        }

        public Status_t Cmd_VerifyProximityCheck(byte[] pRndRC, byte bPps1)
        {
            // pRndRC is passed through as given, so its contents come from the caller, for example
            // the pUsedRndRC returned by Cmd_ProximityCheck.
            return (Status_t)phalMfp_Sw_Cmd_VerifyProximityCheck(m_pDataParams, pRndRC, bPps1);
        }
        
        /** 
        * 
        * \param[in] pPalMifare Pointer to the palMifare component
        * \param[in] pKeyStore Pointer to the keystore component
        * \param[in] pCryptoEnc Pointer to the symmetric encryption crypto component
        * \param[in] pCryptoMac Pointer to the symmetric MAC crypto component
        * \param[in] pCryptoRng Pointer to the random number generator
        * \param[in] pCryptoDiversify Pointer to the diversify crypto component
        * 
        * \return Status code
        * 
        * \note The \c wDataParamSize parameter has been replaced by the internal calculation ~ sizeof(DataParams_t).
        */
        public Status_t Init(BraviNor.palMifare.Generic pPalMifare, BraviNor.KeyStore.Generic pKeyStore, BraviNor.CryptoSym.Generic pCryptoEnc, BraviNor.CryptoSym.Generic pCryptoMac, BraviNor.CryptoRng.Generic pCryptoRng, BraviNor.CryptoSym.Generic pCryptoDiversify)
        {
            // The ref points into the pinned array, so the native init writes its fields into the
            // same memory whose address m_pDataParams later hands to every command.
            ref DataParams_t pDataParamsRef = ref m_DataParamsInt[0];
            // The size comes from Marshal.SizeOf under Pack 1. That is 50 bytes of byte, ushort
            // and fixed-buffer fields plus six IntPtr, giving 98 in a 64-bit process and 74 in a
            // 32-bit one. Each null component goes across as IntPtr.Zero.
            return (Status_t)phalMfp_Sw_Init(ref pDataParamsRef, (ushort)Marshal.SizeOf(typeof(DataParams_t)), pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams, pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams, pCryptoEnc == null ? IntPtr.Zero : pCryptoEnc.m_pDataParams, pCryptoMac == null ? IntPtr.Zero : pCryptoMac.m_pDataParams, pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams, pCryptoDiversify == null ? IntPtr.Zero : pCryptoDiversify.m_pDataParams);
        }

        /** 
        * 
        * \param[in] wDataParamSize Defines the size of the m_pDataParams initialised in the calling function.
        * \param[in] pPalMifare Pointer to the palMifare component
        * \param[in] pKeyStore Pointer to the keystore component
        * \param[in] pCryptoEnc Pointer to the symmetric encryption crypto component
        * \param[in] pCryptoMac Pointer to the symmetric MAC crypto component
        * \param[in] pCryptoRng Pointer to the random number generator
        * \param[in] pCryptoDiversify Pointer to the diversify crypto component
        * 
        * \return Status code
        */
        public Status_t Init(int wDataParamSize, BraviNor.palMifare.Generic pPalMifare, BraviNor.KeyStore.Generic pKeyStore, BraviNor.CryptoSym.Generic pCryptoEnc, BraviNor.CryptoSym.Generic pCryptoMac, BraviNor.CryptoRng.Generic pCryptoRng, BraviNor.CryptoSym.Generic pCryptoDiversify)
        {
            ref DataParams_t pDataParamsRef = ref m_DataParamsInt[0];
            // Takes the size from the caller instead of Marshal.SizeOf and narrows it to ushort.
            return (Status_t)phalMfp_Sw_Init(ref pDataParamsRef, (ushort)wDataParamSize, pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams, pKeyStore == null ? IntPtr.Zero : pKeyStore.m_pDataParams, pCryptoEnc == null ? IntPtr.Zero : pCryptoEnc.m_pDataParams, pCryptoMac == null ? IntPtr.Zero : pCryptoMac.m_pDataParams, pCryptoRng == null ? IntPtr.Zero : pCryptoRng.m_pDataParams, pCryptoDiversify == null ? IntPtr.Zero : pCryptoDiversify.m_pDataParams);
        }

        public Sw()
        {
            // The array is created and pinned here, before Init, so m_pDataParams is valid for
            // Init and every later command. Pinning stops the garbage collector from moving the
            // struct while native code holds its address.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Releases the pin only when the object is finalized, because the class exposes no other
        /// way to free it. The IsAllocated check skips a handle that was never allocated.
        /// </summary>
        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// The getter returns a copy of the struct, so editing the returned value changes nothing.
        /// The setter overwrites the pinned element in place, replacing the state that native calls
        /// read.
        /// </summary>
        public DataParams_t DataParams
        {
            get
            {
                return m_DataParamsInt[0x00];
            }
            set
            {
                m_DataParamsInt[0x00] = value;
            }
        }

        /// <summary>
        /// Pack 1 places fields back to back with no padding, so the first pointer starts at offset
        /// 2, right after wId.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct DataParams_t
        {
            public ushort wId;
            public IntPtr pPalMifareDataParams;
            public IntPtr pKeyStoreDataParams;
            public IntPtr pCryptoDataParamsEnc;
            public IntPtr pCryptoDataParamsMac;
            public IntPtr pCryptoRngDataParams;
            public IntPtr pCryptoDiversifyDataParams;
            /// <summary>
            /// Each nested struct gets its byte count from the Size attribute: 6, 4, 16 and 16
            /// bytes. Each names only its first byte, FixedElementField, so the other bytes have no
            /// named field.
            /// </summary>
            public bKeyModifier_t bKeyModifier;
            public ushort wRCtr;
            public ushort wWCtr;
            public bTi_t bTi;
            /// <summary>
            /// Sits between bTi and the 16-byte read MAC buffer. This ordering fixes the offsets of
            /// everything after it.
            /// </summary>
            public byte bNumUnprocessedReadMacBytes;
            public bUnprocessedReadMacBuffer_t bUnprocessedReadMacBuffer;
            public bIntermediateMac_t bIntermediateMac;
            public byte bFirstRead;

            /// <summary>
            /// The Size attribute, not the single field, makes this struct 6 bytes long inline.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 6)]
            [System.Runtime.CompilerServices.UnsafeValueType()]
            public struct bKeyModifier_t
            {
                public byte FixedElementField;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 4)]
            [System.Runtime.CompilerServices.UnsafeValueType()]
            public struct bTi_t
            {
                public byte FixedElementField;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueType()]
            public struct bUnprocessedReadMacBuffer_t
            {
                public byte FixedElementField;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 16)]
            [System.Runtime.CompilerServices.UnsafeValueType()]
            public struct bIntermediateMac_t
            {
                public byte FixedElementField;
            }
        }
    }

    /// <summary>
    /// Its Init links only a HAL SAM object and a palMifare object.
    /// </summary>
    public class SamAV2 : Generic
    {
        /// <summary>
        /// Serves the same one-element, pinned role as in Sw.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_SamAV2_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, IntPtr pHalSamDataParams, IntPtr pPalMifareDataParams);

        /** 
        * 
        * This function initialises the phalMfp_SamAV2 DataParams component.\n\n
        * 
        * \param[in] pHalSam Pointer to the HAL SAM component
        * \param[in] pPalMifare Pointer to the palMifare component
        * 
        * \return Status code
        * 
        * \note The \c wDataParamSize parameter has been replaced by the internal calculation ~ sizeof(DataParams_t).
        */
        public Status_t Init(BraviNor.Hal.SamAV2 pHalSam, BraviNor.palMifare.Generic pPalMifare)
        {
            ref DataParams_t pDataParamsRef = ref m_DataParamsInt[0];
            // Under Pack 1 the size is 2 bytes, two IntPtr and 6 bytes, giving 24 in a 64-bit
            // process and 16 in a 32-bit one. Null arguments become IntPtr.Zero.
            return (Status_t)phalMfp_SamAV2_Init(ref pDataParamsRef, (ushort)Marshal.SizeOf(typeof(DataParams_t)), pHalSam == null ? IntPtr.Zero : pHalSam.m_pDataParams, pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams);
        }

        /** 
        * 
        * This function initialises the phalMfp_SamAV2 DataParams component.\n\n
        * 
        * \param[in] wDataParamSize Defines the size of the m_pDataParams initialised in the calling function.
        * \param[in] pHal Pointer to the HAL SAM component
        * \param[in] pPalMifare Pointer to the palMifare component
        * 
        * \return Status code
        */
        public Status_t Init(int wDataParamSize, BraviNor.Hal.SamAV2 pHal, BraviNor.palMifare.Generic pPalMifare)
        {
            ref DataParams_t pDataParamsRef = ref m_DataParamsInt[0];
            // Uses the caller's size, narrowed to ushort, in place of the computed one.
            return (Status_t)phalMfp_SamAV2_Init(ref pDataParamsRef, (ushort)wDataParamSize, pHal == null ? IntPtr.Zero : pHal.m_pDataParams, pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams);
        }

        /// <summary>
        /// Pins the array before Init, exactly as the Sw constructor does.
        /// </summary>
        public SamAV2()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Frees the pin on finalization, with the same IsAllocated guard as Sw.
        /// </summary>
        ~SamAV2()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// Returns a copy of the struct on get and overwrites the pinned element on set.
        /// </summary>
        public DataParams_t DataParams
        {
            get
            {
                return m_DataParamsInt[0x00];
            }
            set
            {
                m_DataParamsInt[0x00] = value;
            }
        }

        /// <summary>
        /// Has the same packed layout rule as Sw.DataParams_t, with only the id, two pointers and a
        /// 6-byte key modifier.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct DataParams_t
        {
            public ushort wId;
            public IntPtr pPalMifareDataParams;
            public IntPtr pHalSamDataParams;
            public bKeyModifier_t bKeyModifier;

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 6)]
            [System.Runtime.CompilerServices.UnsafeValueType()]
            public struct bKeyModifier_t
            {
                public byte FixedElementField;
            }
        }
    }

    /// <summary>
    /// Has the same shape as SamAV2, but its Init takes a Hal.SamAV3 object and calls a different
    /// native init.
    /// </summary>
    public class SamAV3_NonX : Generic
    {
        /// <summary>
        /// Serves the same one-element, pinned role as in Sw.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalMfp_SamAV3_NonX_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, IntPtr pHalSamDataParams, IntPtr pPalMifareDataParams);

        /** 
        * 
        * This function initialises the DataParams component.\n\n
        * 
        * \param[in] pHal Pointer to the HAL SAM component
        * \param[in] pPalMifare Pointer to the palMifare component
        * 
        * \return Status code
        * 
        * \note The \c wDataParamSize parameter has been replaced by the internal calculation ~ sizeof(DataParams_t).
        */
        public Status_t Init(BraviNor.Hal.SamAV3 pHal, BraviNor.palMifare.Generic pPalMifare)
        {
            ref DataParams_t pDataParamsRef = ref m_DataParamsInt[0];
            // Uses the computed struct size, 24 bytes in a 64-bit process, and turns null
            // arguments into IntPtr.Zero.
            return (Status_t)phalMfp_SamAV3_NonX_Init(ref pDataParamsRef, (ushort)Marshal.SizeOf(typeof(DataParams_t)), pHal == null ? IntPtr.Zero : pHal.m_pDataParams, pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams);
        }

        /** 
        * 
        * This function initialises the DataParams component.\n\n
        * 
        * \param[in] wDataParamSize Defines the size of the m_pDataParams initialised in the calling function.
        * \param[in] pHal Pointer to the HAL SAM component
        * \param[in] pPalMifare Pointer to the palMifare component
        * 
        * \return Status code
        */
        public Status_t Init(int wDataParamSize, BraviNor.Hal.SamAV3 pHal, BraviNor.palMifare.Generic pPalMifare)
        {
            ref DataParams_t pDataParamsRef = ref m_DataParamsInt[0];
            // Uses the caller's size, narrowed to ushort, in place of the computed one.
            return (Status_t)phalMfp_SamAV3_NonX_Init(ref pDataParamsRef, (ushort)wDataParamSize, pHal == null ? IntPtr.Zero : pHal.m_pDataParams, pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams);
        }

        /// <summary>
        /// Pins the array before Init so m_pDataParams is usable immediately.
        /// </summary>
        public SamAV3_NonX()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Releases the pin on finalization when it is still allocated.
        /// </summary>
        ~SamAV3_NonX()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// The getter returns a copy, while the setter replaces the pinned element that native
        /// calls read.
        /// </summary>
        public DataParams_t DataParams
        {
            get
            {
                return m_DataParamsInt[0x00];
            }
            set
            {
                m_DataParamsInt[0x00] = value;
            }
        }

        /// <summary>
        /// Has the same packed layout as SamAV2.DataParams_t, field for field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct DataParams_t
        {
            public ushort wId;
            public IntPtr pPalMifareDataParams;
            public IntPtr pHalSamDataParams;
            public bKeyModifier_t bKeyModifier;

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 6)]
            [System.Runtime.CompilerServices.UnsafeValueType()]
            public struct bKeyModifier_t
            {
                public byte FixedElementField;
            }
        }
    }
}
