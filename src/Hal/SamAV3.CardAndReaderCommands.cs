/*
 * Exposes SAM AV3 commands for card authentication, key changes, protected reads and writes,
 * reader-ID commits, EMVCo data recovery, program upload and execution, and RF front-end control
 * as managed methods, each forwarding to one phhalHw_SamAV3_ native function. Every call passes
 * the first element of m_DataParamsInt by reference, so all commands share that one parameter
 * block, and the native side can update it between calls; this is what links the Part1 and Part2
 * steps of multi-step exchanges. Inputs go in as managed arrays, with lengths either supplied by
 * the caller or taken from Array.Length cast to byte. Outputs come back either in buffers
 * allocated here at a fixed size, or as a native pointer and length that are copied into a managed
 * array through MarshalCopy or Marshal.Copy. The native result is cast to Status_t and returned;
 * of these methods, only AnticollisionSelect and ActivateIdle branch on it themselves.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BraviNor.Hal
{
    //////////////////////////////////////////////////////
    //
    // There is an inheritance hierarchy HAL_NET.
    //
    //////////////////////////////////////////////////////
    public partial class SamAV3 : Generic
    {
        //////////////////////////////////////////////////////
        //
        // class HAL_NET.SAM_AV3 begins
        //
        //////////////////////////////////////////////////////

        public Status_t Cmd_SAM_AuthSectorSwitchMFP_Part2(byte bPiccErrCode, byte[] aPDResp, byte bPDRespLen, out byte bPiccReturnCode)
        {
            // Out parameters must be assigned before the method returns. The zero is also the
            // value handed in by ref, so it is what the caller sees if the native call does not
            // write a return code.
            bPiccReturnCode = 0;

            // bPDRespLen is passed as given rather than derived from aPDResp, so keeping it
            // consistent with the array is up to the caller.
            return (Status_t)phhalHw_SamAV3_Cmd_SAM_AuthSectorSwitchMFP_Part2(
                ref m_DataParamsInt[0],
                bPiccErrCode,
                aPDResp,
                bPDRespLen,
                ref bPiccReturnCode);
        }

        /// <summary>
        /// Sends the PD challenge, upgrade info and diversification input with their
        /// caller-supplied lengths. The reply comes back as a native pointer and length, which are
        /// converted into aPCDChalResp.
        /// </summary>
        public Status_t Cmd_SAM_AuthenticatePDC_Part1(byte bOption, byte bKeyNo, byte bKeyVer, byte[] aPDChal, byte bPDchalLen, byte[] aUpgradeInfo, byte bLen, byte[] aDivInput, byte bDivInputLen, out byte[] aPCDChalResp)
        {
            Status_t status;
            ushort Length = 0;
            IntPtr RspPtr = IntPtr.Zero;

            // RspPtr and Length start at zero and are filled by the native call. They describe
            // unmanaged memory, so the bytes are copied into a managed array before returning
            // instead of keeping the pointer.
            status = (Status_t)phhalHw_SamAV3_Cmd_SAM_AuthenticatePDC_Part1(ref m_DataParamsInt[0], bOption, bKeyNo, bKeyVer, aPDChal, bPDchalLen, aUpgradeInfo, bLen, aDivInput, bDivInputLen, ref RspPtr, ref Length);

            aPCDChalResp = null;
            // MarshalCopy receives the status as well as the pointer and length, so what
            // aPCDChalResp holds after a failed call is decided there, not here.
            aPCDChalResp = MarshalCopy(status, RspPtr, Length);
            return status;
        }

        public Status_t Cmd_SAM_AuthenticatePDC_Part2(byte bPiccErrCode, byte[] aPDResp, byte bPDRespLen, out byte bPiccReturnCode)
        {
            bPiccReturnCode = 0;

            return (Status_t)phhalHw_SamAV3_Cmd_SAM_AuthenticatePDC_Part2(
                ref m_DataParamsInt[0],
                bPiccErrCode,
                aPDResp,
                bPDRespLen,
                ref bPiccReturnCode);
        }

        /// <summary>
        /// The same pointer-and-length response pattern as the PDC Part1 call, with the PICC return
        /// code passed back as an extra out byte. bDataLen is taken from the caller and is not
        /// checked against aData.
        /// </summary>
        public Status_t Cmd_SAM_CombinedReadMFP(byte bLFI, ushort wOption, byte[] aData, byte bDataLen, out byte[] aOutput, out byte bPiccReturnCode)
        {
            Status_t status;
            ushort Length = 0;
            IntPtr RspPtr = IntPtr.Zero;
            bPiccReturnCode = 0;

            status = (Status_t)phhalHw_SamAV3_Cmd_SAM_CombinedReadMFP(ref m_DataParamsInt[0], bLFI, wOption, aData, bDataLen, ref RspPtr, ref Length, ref bPiccReturnCode);

            aOutput = null;
            aOutput = MarshalCopy(status, RspPtr, Length);
            return status;
        }

        public Status_t Cmd_SAM_CombinedWriteMFP(ushort wOption, byte[] aData, byte bDataLen, out byte[] aOutput, out byte bPiccReturnCode)
        {
            Status_t status;
            ushort Length = 0;
            IntPtr RspPtr = IntPtr.Zero;
            bPiccReturnCode = 0;

            status = (Status_t)phhalHw_SamAV3_Cmd_SAM_CombinedWriteMFP(ref m_DataParamsInt[0], wOption, aData, bDataLen, ref RspPtr, ref Length, ref bPiccReturnCode);

            aOutput = null;
            aOutput = MarshalCopy(status, RspPtr, Length);
            return status;
        }

        /// <summary>
        /// Returns the protected data produced for a key change as a managed copy of the native
        /// response. It also passes back the PICC return code.
        /// </summary>
        public Status_t Cmd_SAM_ChangeKeyMFP(byte bOption, byte[] aData, byte bDataLen, out byte[] aProtectedData, out byte bPiccReturnCode)
        {
            Status_t status;
            ushort Length = 0;
            IntPtr RspPtr = IntPtr.Zero;
            bPiccReturnCode = 0;

            status = (Status_t)phhalHw_SamAV3_Cmd_SAM_ChangeKeyMFP(ref m_DataParamsInt[0], bOption, aData, bDataLen, ref RspPtr, ref Length, ref bPiccReturnCode);

            aProtectedData = null;
            aProtectedData = MarshalCopy(status, RspPtr, Length);

            return status;
        }

        /// <summary>
        /// aPcdCapsOut and aPdCaps are allocated here at six bytes each and filled in place by the
        /// native call. No length is passed for them, so this allocation alone fixes their size.
        /// </summary>
        public Status_t Cmd_MFP_Authenticate(byte bOption, byte bKeyNo, byte bKeyVer, ushort wBlockNo, byte[] aPcdCapsIn, byte[] aDivInput, out byte[] aPcdCapsOut, out byte[] aPdCaps, out byte bPiccReturnCode)
        {
            bPiccReturnCode = 0;
            aPcdCapsOut = new byte[6];
            aPdCaps = new byte[6];

            // The ref local aliases m_DataParamsInt[0] without copying the struct, so any native
            // updates land in the shared array element, exactly as when it is passed by ref
            // directly.
            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            // Input lengths come from Array.Length cast to byte, with null mapping to length 0.
            // Arrays longer than 255 bytes wrap: a 260-byte array is sent with length 4.
            return (Status_t)phhalHw_SamAV3_Cmd_MFP_Authenticate(
                ref pDataParams,
                bOption,
                bKeyNo,
                bKeyVer,
                wBlockNo,
                aPcdCapsIn,
                (aPcdCapsIn == null ? (byte)0 : (byte)aPcdCapsIn.Length),
                aDivInput,
                (aDivInput == null ? (byte)0 : (byte)aDivInput.Length),
                aPcdCapsOut,
                aPdCaps,
                ref bPiccReturnCode);
        }

        /// <summary>
        /// Every key and version argument is forwarded unchanged. Only the lengths of aKeyBlocks
        /// and aDivInput are derived here, with the same null-to-zero and byte-wrapping rule.
        /// </summary>
        public Status_t Cmd_MFP_AuthSectorSwitch(ushort wOption, ushort wSSKeyBNr, byte bSSKeyNo, byte bSSKeyVer, byte bMSKeyNo, byte bMSKeyVer, byte bSectorCount, byte[] aKeyBlocks, byte[] aDivInput, out byte bPiccReturnCode)
        {
            bPiccReturnCode = 0;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            return (Status_t)phhalHw_SamAV3_Cmd_MFP_AuthSectorSwitch(
                ref pDataParams,
                wOption,
                wSSKeyBNr,
                bSSKeyNo,
                bSSKeyVer,
                bMSKeyNo,
                bMSKeyVer,
                bSectorCount,
                aKeyBlocks,
                (aKeyBlocks == null ? (byte)0 : (byte)aKeyBlocks.Length),
                aDivInput,
                (aDivInput == null ? (byte)0 : (byte)aDivInput.Length),
                ref bPiccReturnCode);
        }

        /// <summary>
        /// Forwards the upgrade key number with the upgrade info and diversification input,
        /// deriving both lengths from the arrays. The PICC return code is the only output.
        /// </summary>
        public Status_t Cmd_PDC_Authenticate(byte bOption, byte bKeyNo, byte bKeyVer, ushort wUpgradeKey, byte[] aUpgradeInfo, byte[] aDivInput, out byte bPiccReturnCode)
        {
            bPiccReturnCode = 0;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            return (Status_t)phhalHw_SamAV3_Cmd_PDC_Authenticate(
                ref pDataParams,
                bOption,
                bKeyNo,
                bKeyVer,
                wUpgradeKey,
                aUpgradeInfo,
                (aUpgradeInfo == null ? (byte)0 : (byte)aUpgradeInfo.Length),
                aDivInput,
                (aDivInput == null ? (byte)0 : (byte)aDivInput.Length),
                ref bPiccReturnCode);
        }

        /// <summary>
        /// Reads through the native combined-read command and returns the response bytes plus the
        /// PICC return code. aReadCmd's length is derived from the array.
        /// </summary>
        public Status_t Cmd_MFP_CombinedRead(ushort wOption, byte[] aReadCmd, out byte[] aData, out byte bPiccReturnCode)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;
            bPiccReturnCode = 0;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            status = (Status_t)phhalHw_SamAV3_Cmd_MFP_CombinedRead(
                ref pDataParams,
                wOption,
                aReadCmd,
                (aReadCmd == null ? (byte)0 : (byte)aReadCmd.Length),
                ref RspPtr,
                ref Length,
                ref bPiccReturnCode);

            aData = null;
            // aData stays null when no response pointer is set. A non-null pointer with Length 0
            // still reaches MarshalCopy, and the array allocated just below is replaced by its
            // result.
            if (RspPtr != IntPtr.Zero)
            {
                aData = new byte[Length];
                aData = MarshalCopy(status, RspPtr, Length);
            }
            return status;
        }

        /// <summary>
        /// aTMC (4 bytes) and aTMV (8 bytes) are preallocated for the native call to fill. Their
        /// sizes are fixed here, because no output lengths are passed.
        /// </summary>
        public Status_t Cmd_MFP_CombinedWrite(ushort wOption, byte[] aData, out byte[] aTMC, out byte[] aTMV, out byte bPiccReturnCode)
        {
            bPiccReturnCode = 0;
            aTMC = new byte[4];
            aTMV = new byte[8];

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            return (Status_t)phhalHw_SamAV3_Cmd_MFP_CombinedWrite(
                ref pDataParams,
                wOption,
                aData,
                (aData == null ? (byte)0 : (byte)aData.Length),
                aTMC,
                aTMV,
                ref bPiccReturnCode);
        }

        /// <summary>
        /// The command code, block number, key slot and version are forwarded as given. The
        /// diversification input's length is derived from the array.
        /// </summary>
        public Status_t Cmd_MFP_ChangeKey(byte bOption, byte bCmdCode, ushort wBlockNo, byte bKeyNo, byte bKeyVer, byte[] aDivInput, out byte bPiccReturnCode)
        {
            bPiccReturnCode = 0;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            return (Status_t)phhalHw_SamAV3_Cmd_MFP_ChangeKey(
                ref pDataParams,
                bOption,
                bCmdCode,
                wBlockNo,
                bKeyNo,
                bKeyVer,
                aDivInput,
                (aDivInput == null ? (byte)0 : (byte)aDivInput.Length),
                ref bPiccReturnCode);
        }

        /// <summary>
        /// Sends the block data in aBlocks as one buffer, with its length derived from the array,
        /// and reports back only the status and the PICC return code.
        /// </summary>
        public Status_t Cmd_MFP_WritePerso(ushort wOption, byte[] aBlocks, out byte bPiccReturnCode)
        {
            bPiccReturnCode = 0;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            return (Status_t)phhalHw_SamAV3_Cmd_MFP_WritePerso(
                ref pDataParams,
                wOption,
                aBlocks,
                (aBlocks == null ? (byte)0 : (byte)aBlocks.Length),
                ref bPiccReturnCode);
        }

        /// <summary>
        /// aMFUID is passed with no length, so the native call decides how many bytes it reads.
        /// aNumberRB's length is derived from the array.
        /// </summary>
        public Status_t Cmd_SAM_AuthenticateMIFARE_Part1(byte bOption, byte[] aMFUID, byte bKeyNo, byte bKeyVer, byte bKeyType, byte bMFBlockNo, byte bDivBlockNo, byte[] aNumberRB, out byte[] aEncToken)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            status = (Status_t)phhalHw_SamAV3_Cmd_SAM_AuthenticateMIFARE_Part1(
                ref pDataParams,
                bOption,
                aMFUID,
                bKeyNo,
                bKeyVer,
                bKeyType,
                bMFBlockNo,
                bDivBlockNo,
                aNumberRB,
                (aNumberRB == null ? (byte)0 : (byte)aNumberRB.Length),
                ref RspPtr,
                ref Length);

            // aEncToken is assigned straight from MarshalCopy, without the pointer or length check
            // some later methods apply.
            aEncToken = MarshalCopy(status, RspPtr, Length);

            return status;
        }

        /// <summary>
        /// Hands the encrypted token back to the native layer together with its byte-cast length.
        /// There is no output other than the status.
        /// </summary>
        public Status_t Cmd_SAM_AuthenticateMIFARE_Part2(byte[] aEncToken)
        {
            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            return (Status_t)phhalHw_SamAV3_Cmd_SAM_AuthenticateMIFARE_Part2(
                ref pDataParams,
                aEncToken,
                (byte)(aEncToken == null ? 0 : aEncToken.Length));
        }

        /// <summary>
        /// aAccCond and aMFUID are passed without lengths, so their sizes are fixed by the native
        /// signature. The protected data is returned as a managed copy.
        /// </summary>
        public Status_t Cmd_SAM_ChangeKeyMIFARE(byte bOption, byte bKeyNo, byte bKeyVerA, byte bKeyVerB, byte[] aAccCond, byte[] aMFUID, byte bDivBlockNo, out byte[] aProtData)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            status = (Status_t)phhalHw_SamAV3_Cmd_SAM_ChangeKeyMIFARE(
                ref m_DataParamsInt[0],
                bOption,
                bKeyNo,
                bKeyVerA,
                bKeyVerB,
                aAccCond,
                aMFUID,
                bDivBlockNo,
                ref RspPtr,
                ref Length);

            aProtData = MarshalCopy(status, RspPtr, Length);

            return status;
        }

        /// <summary>
        /// Same call shape as ChangeKeyMIFARE, but it takes a key type and a single version, and
        /// returns the response bytes in aSecretKey.
        /// </summary>
        public Status_t Cmd_SAM_ChangeKeyMIFAREDump(byte bOption, byte bKeyNo, byte bKeyVer, byte bKeyType, byte[] aMFUID, byte bDivBlockNo, out byte[] aSecretKey)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            status = (Status_t)phhalHw_SamAV3_Cmd_SAM_ChangeKeyMIFAREDump(
                ref m_DataParamsInt[0],
                bOption,
                bKeyNo,
                bKeyVer,
                bKeyType,
                aMFUID,
                bDivBlockNo,
                ref RspPtr,
                ref Length);

            aSecretKey = MarshalCopy(status, RspPtr, Length);

            return status;
        }

        /// <summary>
        /// Passes every argument straight through and has no output besides the status. Any state
        /// it sets lives in the shared parameter block.
        /// </summary>
        public Status_t Cmd_MF_Authenticate(byte bOption, byte[] aMFUID, byte bKeyNo, byte bKeyVer, byte bKeyType, byte bMFBlockNo, byte bDivBlockNo)
        {
            return (Status_t)phhalHw_SamAV3_Cmd_MF_Authenticate(
                ref m_DataParamsInt[0],
                bOption,
                aMFUID,
                bKeyNo,
                bKeyVer,
                bKeyType,
                bMFBlockNo,
                bDivBlockNo);
        }

        /// <summary>
        /// aBlocks is sent with its derived length. The returned bytes are copied only when the
        /// call produced both a pointer and a nonzero length.
        /// </summary>
        public Status_t Cmd_MF_Read(byte[] aBlocks, out byte[] aData)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            status = (Status_t)phhalHw_SamAV3_Cmd_MF_Read(
                ref pDataParams,
                aBlocks,
                (aBlocks == null ? (byte)0 : (byte)aBlocks.Length),
                ref RspPtr,
                ref Length);

            aData = null;
            // Both conditions are required: a zero pointer or an empty response leaves aData null
            // instead of an empty array.
            if (RspPtr != IntPtr.Zero && Length > 0)
            {
                aData = new byte[Length];
                aData = MarshalCopy(status, RspPtr, Length);
            }

            return status;
        }

        /// <summary>
        /// Writes the data in aData and may return data in aTMData. aTMData is set to null up front
        /// so that it is defined on every path.
        /// </summary>
        public Status_t Cmd_MF_Write(byte bOption, byte[] aData, out byte[] aTMData)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            aTMData = null;
            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            status = (Status_t)phhalHw_SamAV3_Cmd_MF_Write(
                ref pDataParams,
                bOption,
                aData,
                (aData == null ? (byte)0 : (byte)aData.Length),
                ref RspPtr,
                ref Length);

            // The response is copied only when the native call reported bytes. A zero length
            // leaves aTMData null, so callers must allow for null even on success.
            if (!Length.Equals(0))
            {
                aTMData = MarshalCopy(status, RspPtr, Length);
            }
            return status;
        }

        /// <summary>
        /// Value write uses the same shape as Cmd_MF_Write: the block buffer goes in with a
        /// byte-cast length, and aTMData is filled only on a nonzero response length.
        /// </summary>
        public Status_t Cmd_MF_ValueWrite(byte bOption, byte[] aBlocks, out byte[] aTMData)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            aTMData = null;
            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            status = (Status_t)phhalHw_SamAV3_Cmd_MF_ValueWrite(
                ref pDataParams,
                bOption,
                aBlocks,
                (aBlocks == null ? (byte)0 : (byte)aBlocks.Length),
                ref RspPtr,
                ref Length);

            if (!Length.Equals(0))
            {
                aTMData = MarshalCopy(status, RspPtr, Length);
            }
            return status;
        }

        /// <summary>
        /// Increment uses the same block-buffer and optional aTMData pattern as the value write.
        /// </summary>
        public Status_t Cmd_MF_Increment(byte bOption, byte[] aBlocks, out byte[] aTMData)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            aTMData = null;
            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            status = (Status_t)phhalHw_SamAV3_Cmd_MF_Increment(
                ref pDataParams,
                bOption,
                aBlocks,
                (aBlocks == null ? (byte)0 : (byte)aBlocks.Length),
                ref RspPtr,
                ref Length);

            if (!Length.Equals(0))
            {
                aTMData = MarshalCopy(status, RspPtr, Length);
            }
            return status;
        }

        /// <summary>
        /// Decrement uses the same block-buffer and optional aTMData pattern as increment.
        /// </summary>
        public Status_t Cmd_MF_Decrement(byte bOption, byte[] aBlocks, out byte[] aTMData)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            aTMData = null;
            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            status = (Status_t)phhalHw_SamAV3_Cmd_MF_Decrement(
                ref pDataParams,
                bOption,
                aBlocks,
                (aBlocks == null ? (byte)0 : (byte)aBlocks.Length),
                ref RspPtr,
                ref Length);

            if (!Length.Equals(0))
            {
                aTMData = MarshalCopy(status, RspPtr, Length);
            }
            return status;
        }

        /// <summary>
        /// Restore uses the same block-buffer and optional aTMData pattern as the other value
        /// operations.
        /// </summary>
        public Status_t Cmd_MF_Restore(byte bOption, byte[] aBlocks, out byte[] aTMData)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            aTMData = null;
            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            status = (Status_t)phhalHw_SamAV3_Cmd_MF_Restore(
                ref pDataParams,
                bOption,
                aBlocks,
                (aBlocks == null ? (byte)0 : (byte)aBlocks.Length),
                ref RspPtr,
                ref Length);

            if (!Length.Equals(0))
            {
                aTMData = MarshalCopy(status, RspPtr, Length);
            }
            return status;
        }

        /// <summary>
        /// Combines the authentication arguments (UID, key number, version, type, auth block,
        /// diversification block) with the block list in a single native call. aData is set only
        /// when bytes come back.
        /// </summary>
        public Status_t Cmd_MF_AuthenticatedRead(ushort wOption, byte[] aMFUid, byte bCmdSettings, byte bKeyNo, byte bKeyVer, byte bKeyType, byte bAuthBlockNo, byte bDivBlockNo, byte[] aBlocks, out byte[] aData)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            aData = null;
            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];
            status = (Status_t)phhalHw_SamAV3_Cmd_MF_AuthenticatedRead(
                ref pDataParams,
                wOption,
                aMFUid,
                bCmdSettings,
                bKeyNo,
                bKeyVer,
                bKeyType,
                bAuthBlockNo,
                bDivBlockNo,
                aBlocks,
                (aBlocks == null ? (byte)0 : (byte)aBlocks.Length),
                ref RspPtr,
                ref Length);

            if (!Length.Equals(0))
            {
                aData = MarshalCopy(status, RspPtr, Length);
            }
            return status;
        }

        /// <summary>
        /// The write counterpart of AuthenticatedRead, with identical arguments. aTMData is set
        /// only when the native call reports a nonzero response length.
        /// </summary>
        public Status_t Cmd_MF_AuthenticatedWrite(ushort wOption, byte[] aMFUid, byte bCmdSettings, byte bKeyNo, byte bKeyVer, byte bKeyType, byte bAuthBlockNo, byte bDivBlockNo, byte[] aBlocks, out byte[] aTMData)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            aTMData = null;
            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            status = (Status_t)phhalHw_SamAV3_Cmd_MF_AuthenticatedWrite(
                ref pDataParams,
                wOption,
                aMFUid,
                bCmdSettings,
                bKeyNo,
                bKeyVer,
                bKeyType,
                bAuthBlockNo,
                bDivBlockNo,
                aBlocks,
                (aBlocks == null ? (byte)0 : (byte)aBlocks.Length),
                ref RspPtr,
                ref Length);

            if (!Length.Equals(0))
            {
                aTMData = MarshalCopy(status, RspPtr, Length);
            }
            return status;
        }

        /// <summary>
        /// Key versions A and B, the target block, the access conditions and the UID are forwarded.
        /// aAccCond and aMFUID are passed without lengths.
        /// </summary>
        public Status_t Cmd_MF_ChangeKey(byte bOption, byte bKeyNo, byte bKeyVerA, byte bKeyVerB, byte bMFBlockNo, byte[] aAccCond, byte[] aMFUID, byte bDivBlockNo)
        {
            return (Status_t)phhalHw_SamAV3_Cmd_MF_ChangeKey(
                ref m_DataParamsInt[0],
                bOption,
                bKeyNo,
                bKeyVerA,
                bKeyVerB,
                bMFBlockNo,
                aAccCond,
                aMFUID,
                bDivBlockNo);
        }

        /// <summary>
        /// Returns aPwd only when the native call reports a nonzero length. Otherwise aPwd stays
        /// null.
        /// </summary>
        public Status_t Cmd_SAM_PwdAuthUL_Part1(byte bKeyNo, byte bKeyVer, byte[] aDivInput, byte bDivInputLen, out byte[] aPwd)
        {
            Status_t status;
            // new IntPtr() equals IntPtr.Zero, matching the initial value used in the other
            // methods.
            IntPtr RspPtr = new IntPtr();
            ushort Length = 0;

            aPwd = null;
            status = (Status_t)phhalHw_SamAV3_Cmd_SAM_PwdAuthUL_Part1(
                ref m_DataParamsInt[0],
                bKeyNo,
                bKeyVer,
                aDivInput,
                bDivInputLen,
                ref RspPtr,
                ref Length);

            if (!Length.Equals(0))
            {
                aPwd = MarshalCopy(status, RspPtr, Length);
            }
            return status;
        }

        /// <summary>
        /// Passes only the 16-bit wPack value. Whatever links this call to Part1 is held in the
        /// shared parameter block.
        /// </summary>
        public Status_t Cmd_SAM_PwdAuthUL_Part2(ushort wPack)
        {
            return (Status_t)phhalHw_SamAV3_Cmd_SAM_PwdAuthUL_Part2(
                ref m_DataParamsInt[0],
                wPack);
        }

        /// <summary>
        /// bDivInputLen comes from the caller, not from aDivInput. bStatusCode starts at 0 and is
        /// returned as the native call leaves it.
        /// </summary>
        public Status_t Cmd_UL_PwdAuthUL(byte bKeyNo, byte bKeyVer, byte[] aDivInput, byte bDivInputLen, out byte bStatusCode)
        {
            bStatusCode = 0;
            Status_t status = (Status_t)phhalHw_SamAV3_Cmd_UL_PwdAuthUL(
                ref m_DataParamsInt[0],
                bKeyNo,
                bKeyVer,
                aDivInput,
                bDivInputLen,
                ref bStatusCode);

            return status;
        }

        /// <summary>
        /// Same argument handling as Cmd_UL_PwdAuthUL, with an extra option byte passed first.
        /// </summary>
        public Status_t Cmd_ULC_AuthenticatePICC(byte bOption, byte bKeyNo, byte bKeyVer, byte[] aDivInput, byte bDivInputLen, out byte bStatusCode)
        {
            bStatusCode = 0;
            Status_t status = (Status_t)phhalHw_SamAV3_Cmd_ULC_AuthenticatePICC(
                ref m_DataParamsInt[0],
                bOption,
                bKeyNo,
                bKeyVer,
                aDivInput,
                bDivInputLen,
                ref bStatusCode);

            return status;
        }

        /// <summary>
        /// Sends the state and block number, and returns the response as a managed copy built by
        /// MarshalCopy from the native pointer and length.
        /// </summary>
        public Status_t Cmd_SAM_CommitReaderID_Part1(byte bState, ushort wBlockNr, out byte[] aResponse)
        {
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            aResponse = null;
            Status_t status = (Status_t)phhalHw_SamAV3_Cmd_SAM_CommitReaderID_Part1(
                ref m_DataParamsInt[0],
                bState,
                wBlockNr,
                ref RspPtr,
                ref Length);

            aResponse = MarshalCopy(status, RspPtr, Length);
            return status;
        }

        /// <summary>
        /// bDataLen is caller-supplied. bPiccRetCode is zeroed first, so it reads 0 if the native
        /// call does not set it.
        /// </summary>
        public Status_t Cmd_SAM_CommitReaderID_Part2(byte bPiccErrCode, byte[] aData, byte bDataLen, out byte bPiccRetCode)
        {
            bPiccRetCode = 0;

            return (Status_t)phhalHw_SamAV3_Cmd_SAM_CommitReaderID_Part2(
                ref m_DataParamsInt[0],
                bPiccErrCode,
                aData,
                bDataLen,
                ref bPiccRetCode);
        }

        /// <summary>
        /// A single-call variant that takes an ISO mode byte. It returns the encrypted response in
        /// aEncTMRI and the PICC return code.
        /// </summary>
        public Status_t Cmd_TMRI_CommitReaderID(byte bISOMode, byte bState, ushort wBlockNr, out byte[] aEncTMRI, out byte bPiccRetCode)
        {
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            bPiccRetCode = 0;

            aEncTMRI = null;
            Status_t status = (Status_t)phhalHw_SamAV3_Cmd_TMRI_CommitReaderID(
                ref m_DataParamsInt[0],
                bISOMode,
                bState,
                wBlockNr,
                ref RspPtr,
                ref Length,
                ref bPiccRetCode);

            aEncTMRI = MarshalCopy(status, RspPtr, Length);
            return status;
        }

        /// <summary>
        /// Sends aData with its derived length and returns the native response in aIChallange
        /// through MarshalCopy.
        /// </summary>
        public Status_t Cmd_SAM_AuthenticateTAM1(byte bOption, byte bKeyNo, byte bKeyVer, byte[] aData, out byte[] aIChallange)
        {
            Status_t status;
            ushort Length = 0;
            IntPtr RspPtr = IntPtr.Zero;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            status = (Status_t)phhalHw_SamAV3_Cmd_SAM_AuthenticateTAM1(
                ref pDataParams,
                bOption,
                bKeyNo,
                bKeyVer,
                aData,
                (aData == null ? (byte)0 : (byte)aData.Length),
                ref RspPtr,
                ref Length);

            aIChallange = MarshalCopy(status, RspPtr, Length);
            return status;
        }

        /// <summary>
        /// Takes 16-bit key number and version, plus block size, block count and protection mode,
        /// and returns the response bytes.
        /// </summary>
        public Status_t Cmd_SAM_AV3_AuthenticateTAM2(byte bOption, ushort wKeyNo, ushort wKeyVer, byte[] aData, byte bBlockSize, byte bBlockCount, byte bProtMode, out byte[] aResponse)
        {
            Status_t status;
            ushort Length = 0;
            IntPtr RspPtr = IntPtr.Zero;

            // aData's Length is read without a null check, so aData must not be null here, unlike
            // the other methods that map null to zero.
            status = (Status_t)phhalHw_SamAV3_Cmd_SAM_AuthenticateTAM2(ref m_DataParamsInt[0],
                bOption,
                wKeyNo,
                wKeyVer,
                aData,
                (byte)aData.Length,
                bBlockSize,
                bBlockCount,
                bProtMode,
                ref RspPtr,
                ref Length);

            // This copies with Marshal.Copy directly instead of MarshalCopy, so the status is not
            // consulted. Any nonzero pointer and length produce an array, and anything else
            // produces null.
            if (RspPtr != IntPtr.Zero && Length > 0)
            {
                aResponse = new byte[Length];
                Marshal.Copy(RspPtr, aResponse, 0, Length);
            }
            else
            {
                aResponse = null;
            }

            return status;
        }

        /// <summary>
        /// Sends key number, version, data and a purpose byte, and returns the response through
        /// MarshalCopy.
        /// </summary>
        public Status_t Cmd_SAM_AuthenticateMAM1(byte bKeyNo, byte bKeyVer, byte[] aData, byte bPurposeMAM2, out byte[] aIChallange)
        {
            Status_t status;
            ushort Length = 0;
            IntPtr RspPtr = IntPtr.Zero;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            // In the native argument list, bPurposeMAM2 sits between aData and aData's length. The
            // order here must match that signature.
            status = (Status_t)phhalHw_SamAV3_Cmd_SAM_AuthenticateMAM1(
                ref pDataParams,
                bKeyNo,
                bKeyVer,
                aData,
                bPurposeMAM2,
                (aData == null ? (byte)0 : (byte)aData.Length),
                ref RspPtr,
                ref Length);

            aIChallange = MarshalCopy(status, RspPtr, Length);
            return status;
        }

        /// <summary>
        /// Sends aData with its derived length and returns the native response in aIResponse.
        /// </summary>
        public Status_t Cmd_SAM_AuthenticateMAM2(byte[] aData, out byte[] aIResponse)
        {
            Status_t status;
            ushort Length = 0;
            IntPtr RspPtr = IntPtr.Zero;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            status = (Status_t)phhalHw_SamAV3_Cmd_SAM_AuthenticateMAM2(
                ref pDataParams,
                aData,
                (aData == null ? (byte)0 : (byte)aData.Length),
                ref RspPtr,
                ref Length);

            aIResponse = MarshalCopy(status, RspPtr, Length);
            return status;
        }

        /// <summary>
        /// Length is a byte here rather than a ushort, so the reported response length is limited
        /// to 0–255.
        /// </summary>
        public Status_t Cmd_EMVCo_RecoverStaticData(ushort wOption, byte[] aSignedStaticAppData, out byte[] aResponse)
        {
            IntPtr Result = IntPtr.Zero;
            byte Length = 0;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            Status_t status = (Status_t)phhalHw_SamAV3_Cmd_EMVCo_RecoverStaticData(
                ref pDataParams,
                wOption,
                aSignedStaticAppData,
                (aSignedStaticAppData == null ? (byte)0 : (byte)aSignedStaticAppData.Length),
                ref Result,
                ref Length);

            aResponse = MarshalCopy(status, Result, Length);

            return status;
        }

        /// <summary>
        /// Mirrors the static-data variant: a byte-sized response length, with the signed data's
        /// length derived from the array.
        /// </summary>
        public Status_t Cmd_EMVCo_RecoverDynamicData(ushort wOption, byte[] aSignedDynamicAppData, out byte[] aResponse)
        {
            IntPtr Result = IntPtr.Zero;
            byte Length = 0;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            Status_t status = (Status_t)phhalHw_SamAV3_Cmd_EMVCo_RecoverDynamicData(
                ref pDataParams,
                wOption,
                aSignedDynamicAppData,
                (aSignedDynamicAppData == null ? (byte)0 : (byte)aSignedDynamicAppData.Length),
                ref Result,
                ref Length);

            aResponse = MarshalCopy(status, Result, Length);

            return status;
        }

        /// <summary>
        /// The PIN block and ICC number are passed without lengths, so the native signature fixes
        /// their sizes. The response length is byte-sized.
        /// </summary>
        public Status_t Cmd_EMVCo_EncipherPin(byte[] bPinBlock, byte[] bIccNumber, out byte[] aEncPin)
        {
            IntPtr Result = IntPtr.Zero;
            byte Length = 0;

            Status_t status = (Status_t)phhalHw_SamAV3_Cmd_EMVCo_EncipherPin(
                 ref m_DataParamsInt[0],
                 bPinBlock,
                 bIccNumber,
                 ref Result,
                 ref Length);

            aEncPin = MarshalCopy(status, Result, Length);

            return status;
        }

        /// <summary>
        /// aPLData is sent with the caller's bPLDataLen. The response is copied with Marshal.Copy
        /// whenever the reported length is nonzero, whatever the status.
        /// </summary>
        public Status_t Cmd_SAM_PLExec(byte bLFI, byte[] aPLData, byte bPLDataLen, out byte[] aPLResp)
        {
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            aPLResp = null;
            Status_t status = (Status_t)phhalHw_SamAV3_Cmd_SAM_PLExec(ref m_DataParamsInt[0], bLFI, aPLData, bPLDataLen, ref RspPtr, ref Length);

            if (!Length.Equals(0))
            {
                aPLResp = new byte[Length];
                Marshal.Copy(RspPtr, aPLResp, 0, Length);
            }
            return status;
        }

        /// <summary>
        /// Copies aPLCode into a buffer of exactly wPLCodeLen bytes before the call, so the native
        /// side receives a buffer of the length it is told.
        /// </summary>
        public Status_t Cmd_SAM_PLUpload(byte bIsFirstFrame, byte bIsFinalFrame, ushort wUploadCtr, byte bKeyNo, byte bKeyVer, byte[] aPLCode, ushort wPLCodeLen, byte[] aPLReKey, byte bPLReKeyLen)
        {
            // If aPLCode is shorter, the rest is zero-padded: with wPLCodeLen 10 and a 6-byte
            // aPLCode, bytes 6–9 are 0. If aPLCode is longer, CopyTo throws ArgumentException, and
            // a null aPLCode throws as well.
            byte[] bFullLoad = new byte[wPLCodeLen];
            aPLCode.CopyTo(bFullLoad, 0);

            return (Status_t)phhalHw_SamAV3_Cmd_SAM_PLUpload(
                ref m_DataParamsInt[0],
                bIsFirstFrame,
                bIsFinalFrame,
                wUploadCtr,
                bKeyNo,
                bKeyVer,
                bFullLoad,
                wPLCodeLen,
                aPLReKey,
                bPLReKeyLen);
        }

        /// <summary>
        /// aValue gets one byte per register address in bRegAddr and is filled in place; a null
        /// address array gives an empty aValue.
        /// </summary>
        public Status_t Cmd_RC_ReadRegister(byte[] bRegAddr, out byte[] aValue)
        {
            aValue = new byte[(bRegAddr == null ? 0 : bRegAddr.Length)];

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            return (Status_t)phhalHw_SamAV3_Cmd_RC_ReadRegister(
                ref pDataParams,
                bRegAddr,
                (byte)(bRegAddr == null ? 0 : bRegAddr.Length),
                aValue);
        }

        /// <summary>
        /// Sends aData with its byte-cast length, so more than 255 bytes wraps as described above.
        /// </summary>
        public Status_t Cmd_RC_WriteRegister(byte[] aData)
        {
            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            return (Status_t)phhalHw_SamAV3_Cmd_RC_WriteRegister(
                ref pDataParams,
                aData,
                (byte)(aData == null ? 0 : aData.Length));
        }

        /// <summary>
        /// dwTime is cast to ushort without a range check, so it wraps: 70000 becomes 4464 and -1
        /// becomes 65535.
        /// </summary>
        public Status_t Cmd_RC_RFControl(int dwTime)
        {
            return (Status_t)phhalHw_SamAV3_Cmd_RC_RFControl(
                ref m_DataParamsInt[0],
                (ushort)dwTime);
        }

        public Status_t Cmd_RC_Init(byte bLoadReg)
        {
            return (Status_t)phhalHw_SamAV3_Cmd_RC_Init(ref m_DataParamsInt[0], bLoadReg);
        }

        /// <summary>
        /// Forwards the register-set slot byte and the data with its derived length.
        /// </summary>
        public Status_t Cmd_RC_LoadRegisterValueSet(byte bStoreReg, byte[] aData)
        {
            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            return (Status_t)phhalHw_SamAV3_Cmd_RC_LoadRegisterValueSet(
                ref pDataParams,
                bStoreReg,
                aData,
                (byte)(aData == null ? 0 : aData.Length));
        }

        /// <summary>
        /// aAtqa is preallocated at two bytes and filled by the native call.
        /// </summary>
        public Status_t Cmd_X_ISO14443_3_RequestA_Wakeup(byte bCmdCode, out byte[] aAtqa)
        {
            aAtqa = new byte[2];

            return (Status_t)phhalHw_SamAV3_Cmd_X_ISO14443_3_RequestA_Wakeup(
                ref m_DataParamsInt[0],
                bCmdCode,
                aAtqa);
        }

        /// <summary>
        /// Runs anticollision and select with the given select codes. It returns the SAK and a UID
        /// trimmed to the length the native call reports.
        /// </summary>
        public Status_t Cmd_X_ISO14443_3_AnticollisionSelect(byte[] aSelCodes, out byte bSak, out byte[] aUid)
        {
            // Ten bytes is the buffer size passed for the UID. It is trimmed after the call.
            aUid = new byte[10];
            Status_t status;
            byte Length = 0;
            bSak = 0;

            ref SamAV3.DataParams_t pDataParams = ref m_DataParamsInt[0];

            status = (Status_t)phhalHw_SamAV3_Cmd_X_ISO14443_3_AnticollisionSelect(
                ref pDataParams,
                aSelCodes,
                (aSelCodes == null ? (byte)0 : (byte)aSelCodes.Length),
                ref bSak,
                aUid,
                ref Length);

            // The UID is trimmed only on success or ISO_UID_INCOMPLETE. For example, a reported
            // Length of 4 shrinks aUid to 4 bytes. Any other status leaves the 10-byte buffer as
            // allocated.
            if (status.Equals(Error_Gen.SUCCESS) || status.Equals(SamAV3.Error.ISO_UID_INCOMPLETE))
                Array.Resize(ref aUid, Length);

            return status;
        }

        /// <summary>
        /// Activates up to bNumCards cards and parses the packed response into one
        /// ActivateIdleParams entry per card, each holding ATQA, SAK and UID.
        /// </summary>
        public Status_t Cmd_X_ISO14443_3_ActivateIdle(byte bOption, byte bNumCards, int dwTime, byte[] aAtqaIn, byte[] aSakIn, out BraviNor.Hal.SamAV3.ActivateIdleParams[] stCardInfo)
        {
            Status_t status;
            IntPtr RspPtr = IntPtr.Zero;
            ushort Length = 0;

            status = (Status_t)phhalHw_SamAV3_Cmd_X_ISO14443_3_ActivateIdle(
                ref m_DataParamsInt[0],
                bOption,
                bNumCards,
                (ushort)dwTime,
                aAtqaIn,
                aSakIn,
                ref RspPtr,
                ref Length);

            // Parsing happens only on success with a non-empty response. Every other outcome
            // yields an empty stCardInfo array.
            if (Length > 0 && status.Equals(Error_Gen.SUCCESS))
            {
                byte[] Data = new byte[Length];
                Marshal.Copy(RspPtr, Data, 0, Length);

                // For more than one requested card, the first response byte holds the card count
                // and sizes the array. Otherwise the requested count is used.
                if (bNumCards > 1)
                    stCardInfo = new BraviNor.Hal.SamAV3.ActivateIdleParams[Data[0]];
                else
                    stCardInfo = new BraviNor.Hal.SamAV3.ActivateIdleParams[bNumCards];

                // Single-card layout: ATQA in bytes 0–1, SAK in byte 2, UID length in byte 3, then
                // the UID from byte 4. With no count prefix, everything starts at offset 0.
                if (bNumCards == 1)
                {
                    stCardInfo[0].Atqa = new byte[2];
                    Array.Copy(Data, stCardInfo[0].Atqa, 2);
                    stCardInfo[0].Sak = Data[2];
                    stCardInfo[0].Uid = new byte[Data[3]];
                    Array.Copy(Data, 4, stCardInfo[0].Uid, 0, Data[3]);
                }
                else
                {
                    // Multi-card layout: byte 0 is the count, then one record per card of 2 ATQA
                    // bytes, 1 SAK byte, 1 UID length byte and the UID. i is the offset of the
                    // current record and starts at 1.
                    int i = 1;
                    for (int Each = 0; Each < Data[0]; Each++)
                    {
                        stCardInfo[Each].Atqa = new byte[2];
                        Array.Copy(Data, i, stCardInfo[Each].Atqa, 0, 2);
                        stCardInfo[Each].Sak = Data[i + 2];
                        stCardInfo[Each].Uid = new byte[Data[i + 3]];
                        Array.Copy(Data, i + 4, stCardInfo[Each].Uid, 0, Data[i + 3]);
                        // Advances past the record just read. For example, for Data = [2, ATQA,
                        // ATQA, SAK, 4, u, u, u, u, ...], i moves from 1 to 9, where the second
                        // card's ATQA begins.
                        i = i + 4 + stCardInfo[Each].Uid.Length;
                    }
                }
            }
            else
            {
                // An empty array, not null, so callers can iterate stCardInfo without a null
                // check.
                stCardInfo = new BraviNor.Hal.SamAV3.ActivateIdleParams[0];
            }

            return status;
        }
    }

    //////////////////////////////////////////////////////
    //
    // class HAL_NET.SAM_AV3 ends
    //
    //////////////////////////////////////////////////////
}
