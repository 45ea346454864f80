/*
 * Wraps native SAM AV3 commands for managed callers. Each public method passes its arguments to a
 * matching phhalHw_SamAV3_* function, together with the first element of m_DataParamsInt by
 * reference, and returns that function's Status_t unchanged. Input lengths are taken from the
 * given arrays, with null counting as zero, unless the caller passes a length explicitly. Output
 * comes back in one of two ways: as a native pointer plus length that is copied into a new managed
 * array, or through fixed-size arrays allocated here that are cloned, trimmed or set to null
 * afterwards depending on the status or the inputs. Part1 and Part2 wrappers are separate calls,
 * and these methods store nothing between them.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.Hal
{
    public partial class SamAV3 : Generic
    {
        #region mpc

        /// <summary>
        /// Sends an update-key-entries frame and returns the acknowledgement bytes in aUpdateACK. A
        /// null aKeyFrame is passed with length 0. The length is cast to ushort, so frames up to
        /// 65535 bytes keep their true length.
        /// </summary>
        public Status_t Cmd_PKI_UpdateKeyEntries(byte bOption, Byte bNoOfKeyEntries, byte bHashingAlg, byte bPKI_KeyNo_Enc, byte bPKI_KeyNo_Sign,
            byte bPKI_KeyNo_Ack, byte[] aKeyFrame, out byte[] aUpdateACK)
        {
            // The native call returns a pointer and a length rather than filling a managed buffer.
            // Both start as zero so that a call that writes nothing leaves an empty pointer and a
            // zero length for MarshalCopy.
            Status_t wStatus;
            IntPtr pUpdateAck = IntPtr.Zero;
            ushort wUpdateAck_Len = 0;

            wStatus = phhalHw_SamAV3_Cmd_PKI_UpdateKeyEntries(ref m_DataParamsInt[0], bOption, bNoOfKeyEntries, bHashingAlg, bPKI_KeyNo_Enc, bPKI_KeyNo_Sign, bPKI_KeyNo_Ack, aKeyFrame, (ushort)(aKeyFrame == null ? 0 : aKeyFrame.Length), ref pUpdateAck, ref wUpdateAck_Len);
            // MarshalCopy receives the status together with the pointer and length, so the
            // conversion to a managed array can depend on how the command ended.
            aUpdateACK = MarshalCopy(wStatus, pUpdateAck, wUpdateAck_Len);

            return wStatus;
        }

        /// <summary>
        /// Builds an enciphered and signed key frame from aKeyEntries and the optional
        /// diversification input. Unlike the update command, both input lengths are cast to byte,
        /// so each array is expected to be at most 255 bytes. A length of 300 would reach the
        /// native side as 44.
        /// </summary>
        public Status_t Cmd_PKI_EncipherKeyEntries(ushort wOption, Byte bNoOfKeyEntries, byte bHashingAlg, byte bPKI_KeyNo_Enc, byte bPKI_KeyNo_Sign,
            byte bPKI_KeyNo_Dec, byte bPKI_KeyNo_Verif, ushort wPerso_Ctr, byte[] aKeyEntries, byte[] aDivInput,
            out byte[] aEncKeyFrame_Sign)
        {
            Status_t wStatus;
            IntPtr pEnc_Key_Frame_Sign = IntPtr.Zero;
            ushort wEnc_Key_Frame_Sign_Len = 0;

            // The ternary on aDivInput passes null through unchanged. An absent diversification
            // input therefore arrives as a null pointer with length 0.
            wStatus = phhalHw_SamAV3_Cmd_PKI_EncipherKeyEntries(ref m_DataParamsInt[0], wOption, bNoOfKeyEntries, bHashingAlg, bPKI_KeyNo_Enc, bPKI_KeyNo_Sign, 
                bPKI_KeyNo_Dec, bPKI_KeyNo_Verif, wPerso_Ctr, aKeyEntries, (byte)(aKeyEntries != null ? aKeyEntries.Length : 0), aDivInput == null ? null : aDivInput, 
                (byte)(aDivInput != null ? aDivInput.Length : 0), ref pEnc_Key_Frame_Sign, ref wEnc_Key_Frame_Sign_Len);
            aEncKeyFrame_Sign = MarshalCopy(wStatus, pEnc_Key_Frame_Sign, wEnc_Key_Frame_Sign_Len);

            return wStatus;
        }

        /// <summary>
        /// dwMLen is passed separately from the chunk in aMessage. The caller can give the total
        /// message length while aMessage holds only the part sent in this call, and the chunk
        /// length is derived from the array.
        /// </summary>
        public Status_t Cmd_PKI_GenerateHash(ushort wOption, byte bHashingAlg, uint dwMLen, byte[] aMessage, out byte[] aHash)
        {
            Status_t wStatus;
            IntPtr pHash = IntPtr.Zero;
            ushort wHashLen = 0;

            wStatus = phhalHw_SamAV3_Cmd_PKI_GenerateHash(ref m_DataParamsInt[0], wOption, bHashingAlg, dwMLen, aMessage, (ushort)(aMessage == null ? 0 : aMessage.Length), ref pHash, ref wHashLen);
            aHash = MarshalCopy(wStatus, pHash, wHashLen);
            return wStatus;
        }

        /// <summary>
        /// Returns only a status. The signature produced here is fetched afterwards with
        /// Cmd_PKI_SendSignature. The hash length is cast to byte.
        /// </summary>
        public Status_t Cmd_PKI_GenerateSignature(byte bHashingAlg, byte bPKI_KeyNo_Sign, byte[] bHash)
        {
            return phhalHw_SamAV3_Cmd_PKI_GenerateSignature(ref m_DataParamsInt[0], bHashingAlg, bPKI_KeyNo_Sign, bHash, (byte)(bHash == null ? 0 : bHash.Length));
        }

        /// <summary>
        /// Has no inputs besides the shared parameter block, so the signature it reads back is
        /// whatever an earlier generate-signature command left on the native side.
        /// </summary>
        public Status_t Cmd_PKI_SendSignature(out byte[] aSignature)
        {
            Status_t wStatus;
            IntPtr pSignature = IntPtr.Zero;
            ushort wSignatureLen = 0;

            wStatus = phhalHw_SamAV3_Cmd_PKI_SendSignature(ref m_DataParamsInt[0], ref pSignature, ref wSignatureLen);
            aSignature = MarshalCopy(wStatus, pSignature, wSignatureLen);
            return wStatus;
        }

        /// <summary>
        /// The hash length is cast to byte, while the signature length is cast to ushort, so a
        /// signature longer than 255 bytes keeps its full length.
        /// </summary>
        public Status_t Cmd_PKI_VerifySignature(byte bPKI_KeyNo_Verif, byte bHashingAlg, byte[] aHashData, byte[] aSignature)
        {
            return phhalHw_SamAV3_Cmd_PKI_VerifySignature(ref m_DataParamsInt[0], bPKI_KeyNo_Verif, bHashingAlg, aHashData, (byte)(aHashData == null ? 0 : aHashData.Length), aSignature, (ushort)(aSignature == null ? 0 : aSignature.Length));
        }

        /// <summary>
        /// The local names are reused from the key-frame method above. Here they hold the
        /// enciphered data pointer and length, which end up in aEncData.
        /// </summary>
        public Status_t Cmd_PKI_EncipherData(byte bHashingAlg, byte bPKI_KeyNo_Enc, byte[] aPlainData, out byte[] aEncData)
        {
            Status_t wStatus;
            IntPtr pEnc_Key_Frame_Sign = IntPtr.Zero;
            ushort wEnc_Key_Frame_Sign_Len = 0;

            wStatus = phhalHw_SamAV3_Cmd_PKI_EncipherData(ref m_DataParamsInt[0], bHashingAlg, bPKI_KeyNo_Enc, aPlainData,
                (ushort)(aPlainData == null ? 0 : aPlainData.Length), ref pEnc_Key_Frame_Sign, ref wEnc_Key_Frame_Sign_Len);
            aEncData = MarshalCopy(wStatus, pEnc_Key_Frame_Sign, wEnc_Key_Frame_Sign_Len);

            return wStatus;
        }

        /// <summary>
        /// wOption is passed to the native call unchanged, and the plaintext comes back through the
        /// same pointer-plus-length path as the other PKI outputs.
        /// </summary>
        public Status_t Cmd_PKI_DecipherData(ushort wOption, byte bHashingAlg, byte bPKI_KeyNo_Dec, byte[] aEncData, out byte[] aPlainData)
        {
            Status_t wStatus;
            IntPtr pPlainData= IntPtr.Zero;
            ushort wPlainDataLen = 0;

            wStatus = phhalHw_SamAV3_Cmd_PKI_DecipherData(ref m_DataParamsInt[0], wOption, bHashingAlg, bPKI_KeyNo_Dec, aEncData,
                (ushort)(aEncData == null ? 0 : aEncData.Length), ref pPlainData, ref wPlainDataLen);
            aPlainData = MarshalCopy(wStatus, pPlainData, wPlainDataLen);

            return wStatus;
        }

        /// <summary>
        /// wECC_Len is passed as given, separately from the actual byte count of aECC_xy. That byte
        /// count is cast to byte, so the point data is expected to be at most 255 bytes.
        /// </summary>
        public Status_t Cmd_PKI_ImportEccKey(byte bOption, byte bECC_KeyNo, ushort wECC_Set, byte bECC_KeyNoCEK, byte bECC_KeyVCEK,
            byte bECC_RefNoKUC, byte bECC_KeyNoAEK, byte bECC_KeyVAEK, ushort wECC_Len, byte[] aECC_xy)
        {
            Status_t wStatus = phhalHw_SamAV3_Cmd_PKI_ImportEccKey(ref m_DataParamsInt[0], bOption, bECC_KeyNo, wECC_Set, bECC_KeyNoCEK, bECC_KeyVCEK,
                bECC_RefNoKUC, bECC_KeyNoAEK, bECC_KeyVAEK, wECC_Len, aECC_xy,
                (byte)(aECC_xy == null ? 0 : aECC_xy.Length));

            return wStatus;
        }

        /// <summary>
        /// The curve parameter arrays are passed without lengths. Their sizes are not checked here
        /// before the native call.
        /// </summary>
        public Status_t Cmd_PKI_ImportEccCurve(byte bOption, byte bECC_CurveNo,  byte bECC_KeyNoCCK, byte bECC_KeyVCCK, byte bECC_N, byte bECC_M,
            byte[] aECC_Prime, byte[] aECC_ParamA, byte[] aECC_ParamB, byte[] aECC_Px, byte[] aECC_Py, byte[] aECC_Order)
        {
            return phhalHw_SamAV3_Cmd_PKI_ImportEccCurve(ref m_DataParamsInt[0], bOption, bECC_CurveNo, bECC_KeyNoCCK,
                bECC_KeyVCCK, bECC_N, bECC_M, aECC_Prime, aECC_ParamA, aECC_ParamB, aECC_Px, aECC_Py, aECC_Order);
        }

        /// <summary>
        /// Reads back the stored attributes of an ECC key along with its public point. All scalar
        /// attributes are returned through out parameters.
        /// </summary>
        public Status_t Cmd_PKI_ExportEccPublicKey(byte bECC_KeyNo, out ushort wECC_Set, out byte bECC_KeyNoCEK, out byte bECC_KeyVCEK,
            out byte bECC_RefNoKUC, out byte bECC_KeyNoAEK, out byte bECC_KeyVAEK, out ushort wECC_Len, out byte[] aECC_xy)
        {
            // Unlike most output lengths in this class, the point length here is a byte, so at
            // most 255 bytes can be reported back.
            Status_t wStatus;
            IntPtr pECC_xy = IntPtr.Zero;
            byte bECC_xy_Len = 0;

            // C# requires an out parameter to be assigned before it can be passed on by ref. These
            // zeroes also become the values a caller sees if the native side leaves a field
            // untouched.
            wECC_Set = 0;
            bECC_KeyNoCEK = 0;
            bECC_KeyVCEK = 0;
            bECC_RefNoKUC = 0;
            bECC_KeyNoAEK = 0;
            bECC_KeyVAEK = 0;
            wECC_Len = 0;
            aECC_xy = null;

            wStatus = phhalHw_SamAV3_Cmd_PKI_ExportEccPublicKey(ref m_DataParamsInt[0], bECC_KeyNo, ref wECC_Set, ref bECC_KeyNoCEK, ref bECC_KeyVCEK,
                ref bECC_RefNoKUC, ref bECC_KeyNoAEK, ref bECC_KeyVAEK, ref wECC_Len, ref pECC_xy, ref bECC_xy_Len);
            aECC_xy = MarshalCopy(wStatus, pECC_xy, bECC_xy_Len);

            return wStatus;
        }

        /// <summary>
        /// bLen is passed as given for the message, while the signature length is derived from the
        /// array and cast to ushort.
        /// </summary>
        public Status_t Cmd_PKI_VerifyEccSignature(byte bECC_KeyNo, byte bECC_CurveNo, byte bLen, byte[] aMessage, byte[] aSignature)
        {
            return phhalHw_SamAV3_Cmd_PKI_VerifyEccSignature(ref m_DataParamsInt[0], bECC_KeyNo, bECC_CurveNo, bLen,
                aMessage, aSignature, (ushort)(aSignature == null ? 0 : aSignature.Length));
        }

        /// <summary>
        /// The caller supplies bCaPkDataLen directly instead of having it taken from aCaPkData, so
        /// the two must agree. Nothing here compares them.
        /// </summary>
        public Status_t Cmd_PKI_ImportCaPk(byte bOption, byte[] aCaPkData, byte bCaPkDataLen)
        {
            return phhalHw_SamAV3_Cmd_PKI_ImportCaPk(ref m_DataParamsInt[0], bOption, aCaPkData, bCaPkDataLen);
        }

        /// <summary>
        /// bOfflineCryptogramLen is also caller-supplied. The acknowledgement is returned only when
        /// the native side reports a pointer and length, and aOfflineAck is converted through
        /// MarshalCopy.
        /// </summary>
        public Status_t Cmd_PKI_ImportCaPkOffline(byte bReceiveOfflineAck, byte bOption, byte[] aOfflineCryptogram, byte bOfflineCryptogramLen, out byte[] aOfflineAck)
        {
            Status_t wStatus = null;
            IntPtr pOfflineAck = IntPtr.Zero;
            ushort bOfflineAckLen = 0;

            wStatus = phhalHw_SamAV3_Cmd_PKI_ImportCaPkOffline(ref m_DataParamsInt[0], bReceiveOfflineAck, bOption, aOfflineCryptogram,
                bOfflineCryptogramLen, ref pOfflineAck, ref bOfflineAckLen);

            // Clearing the out parameter first guarantees it is assigned even though the next line
            // overwrites it.
            aOfflineAck = null;
            aOfflineAck = MarshalCopy(wStatus, pOfflineAck, bOfflineAckLen);

            return wStatus;
        }

        /// <summary>
        /// aRID is passed without a length, so its expected size is left to the native side.
        /// </summary>
        public Status_t Cmd_PKI_RemoveCaPk(byte[] aRID, byte bPkID)
        {
            return phhalHw_SamAV3_Cmd_PKI_RemoveCaPk(ref m_DataParamsInt[0], aRID, bPkID);
        }

        /// <summary>
        /// The acknowledgement comes back through the same pointer-plus-length path as in the
        /// offline import. Only bOfflineCryptogramLen is forwarded as a length.
        /// </summary>
        public Status_t Cmd_PKI_RemoveCaPkOffline(byte bReceiveOfflineAck, byte[] aOfflineCryptogram, byte bEncCaPkRefLen, byte bOfflineCryptogramLen, out byte[] aOfflineAck)
        {
            Status_t wStatus = null;
            IntPtr pOfflineAck = IntPtr.Zero;
            ushort bOfflineAckLen = 0;

            wStatus = phhalHw_SamAV3_Cmd_PKI_RemoveCaPkOffline(ref m_DataParamsInt[0], bReceiveOfflineAck, aOfflineCryptogram, bOfflineCryptogramLen, ref pOfflineAck, ref bOfflineAckLen);

            aOfflineAck = null;
            aOfflineAck = MarshalCopy(wStatus, pOfflineAck, bOfflineAckLen);

            return wStatus;
        }

        /// <summary>
        /// Exports a CA public key entry identified by aRID and bPkID. The result is converted
        /// through MarshalCopy like the other pointer outputs.
        /// </summary>
        public Status_t Cmd_PKI_ExportCaPk(ushort wOption, byte[] aRID, byte bPkID, out byte[] aKeyEntry)
        {
            Status_t wStatus = null;
            IntPtr pKeyEntry = IntPtr.Zero;
            ushort bKeyEntryLen = 0;

            wStatus = phhalHw_SamAV3_Cmd_PKI_ExportCaPk(ref m_DataParamsInt[0], wOption, aRID, bPkID, ref pKeyEntry, ref bKeyEntryLen);

            aKeyEntry = null;
            aKeyEntry = MarshalCopy(wStatus, pKeyEntry, bKeyEntryLen);

            return wStatus;
        }

        /// <summary>
        /// Loads an issuer public key and returns three fixed-size fields taken from it.
        /// </summary>
        public Status_t Cmd_PKI_LoadIssuerPk(byte bLFI, ushort wOption, byte[] aData, byte bDataLen, out byte[] aIssureID, out byte[] aExpDate, out byte[] aSerialNo)
        {
            Status_t wStatus = null;
            // The native call fills caller-owned buffers instead of returning a pointer. Their
            // sizes are therefore fixed here at 4, 2 and 3 bytes for the ID, expiry date and
            // serial number.
            byte[] aTempIssureID = new byte[4];
            byte[] aTempExpDate = new byte[2];
            byte[] aTempSerialNo = new byte[3];

            wStatus = phhalHw_SamAV3_Cmd_PKI_LoadIssuerPk(ref m_DataParamsInt[0], bLFI, wOption, aData, bDataLen,
                aTempIssureID, aTempExpDate, aTempSerialNo);

            aIssureID = null;
            aExpDate = null;
            aSerialNo = null;

            // The status is compared against a default-constructed Status_t, which the code treats
            // as success. Only on that match are the buffers cloned into the outputs; on any other
            // status all three outputs stay null.
            if (wStatus.Equals(new Status_t()))
            {
                aIssureID = (byte[])aTempIssureID.Clone();
                aExpDate = (byte[])aTempExpDate.Clone();
                aSerialNo = (byte[])aTempSerialNo.Clone();
            }

            return wStatus;
        }

        /// <summary>
        /// Works like the issuer-key load, but the first field is a 10-byte PAN and an algorithm
        /// byte is returned as well.
        /// </summary>
        public Status_t Cmd_PKI_LoadIccPk(byte bLFI, ushort wOption, byte[] aData, byte bDataLen, out byte[] aPAN, out byte[] aExpDate, out byte[] aSerialNo, out byte bAlgoPk)
        {
            Status_t wStatus = null;
            byte[] aTemPAN = new byte[10];
            byte[] aTempExpDate = new byte[2];
            byte[] aTempSerialNo = new byte[3];

            // bAlgoPk is passed by ref and is returned whatever the status, unlike the three
            // arrays, which are cleared on a non-default status.
            bAlgoPk = 0;

            wStatus = phhalHw_SamAV3_Cmd_PKI_LoadIccPk(ref m_DataParamsInt[0], bLFI, wOption, aData, bDataLen,
                aTemPAN, aTempExpDate, aTempSerialNo, ref bAlgoPk);

            aPAN = null;
            aExpDate = null;
            aSerialNo = null;

            if (wStatus.Equals(new Status_t()))
            {
                aPAN = (byte[])aTemPAN.Clone();
                aExpDate = (byte[])aTempExpDate.Clone();
                aSerialNo = (byte[])aTempSerialNo.Clone();
            }

            return wStatus;
        }


        #endregion

        #region AV3

        /// <summary>
        /// Selects a virtual card and returns the SAM's response. Both input lengths are cast to
        /// byte.
        /// </summary>
        public Status_t Cmd_SAM_SelectVC(byte bOption, byte bEncKeyNo, byte bEncKeyVer, byte bMacKeyNo, byte bMacKeyVer,
            byte[] aData, byte[] aDivInput, out byte[] aResponse)
        {
            ushort wResponseLength = 0;
            IntPtr pResponse = IntPtr.Zero;
            Status_t wStatus;

            wStatus = phhalHw_SamAV3_Cmd_SAM_SelectVC(ref m_DataParamsInt[0], bOption, bEncKeyNo, bEncKeyVer, bMacKeyNo, bMacKeyVer,
                aData, (byte)(aData == null ? 0 : aData.Length), aDivInput, (byte)(aDivInput == null ? 0 : aDivInput.Length),
                ref pResponse, ref wResponseLength);

            aResponse = null;

            // The copy depends only on the reported length, not on the status. A non-zero length
            // with an error status still yields an array, and a zero length yields null.
            // Marshal.Copy reads wResponseLength bytes from the native pointer.
            if (!wResponseLength.Equals(0))
            {
                aResponse = new byte[wResponseLength];
                Marshal.Copy(pResponse, aResponse, 0, wResponseLength);
            }

            return wStatus;
        }

        /// <summary>
        /// Forwards unchanged to Cmd_SAM_SelectVC, giving the same command a second name.
        /// </summary>
        public Status_t Cmd_SAM_AV3_SelectVC(byte bOption, byte bEncKeyNo, byte bEncKeyVer, byte bMacKeyNo, byte bMacKeyVer,
            byte[] aData, byte[] aDivInput, out byte[] aRespData)
        {
            return Cmd_SAM_SelectVC(bOption, bEncKeyNo, bEncKeyVer, bMacKeyNo, bMacKeyVer, aData, aDivInput, out aRespData);
        }

        /// <summary>
        /// First step of a proximity check. It sends the two proximity-check data arrays and
        /// returns the MAC computed by the SAM in aMac.
        /// </summary>
        public Status_t Cmd_SAM_ProximityCheck_Part1(byte bOption, byte bKeyNo, byte bKeyVer, byte[] aPPCData, byte[] aPCData,
            byte[] aDivInput, out byte[] aMac)
        {
            ushort wResponseLength = 0;
            IntPtr pMacResponse = IntPtr.Zero;
            
            Status_t wStatus;

            wStatus = phhalHw_SamAV3_Cmd_SAM_ProximityCheck_Part1(ref m_DataParamsInt[0], bOption, bKeyNo, bKeyVer, aPPCData,
                (byte)(aPPCData == null ? 0 : aPPCData.Length), aPCData, (byte)(aPCData == null ? 0 : aPCData.Length), 
                aDivInput, (byte)(aDivInput == null ? 0 : aDivInput.Length),
                ref pMacResponse, ref wResponseLength);

            aMac = null;

            // aMac is null when no bytes are reported, for example if the command failed before
            // producing a MAC.
            if (!wResponseLength.Equals(0))
            {
                aMac = new byte[wResponseLength];
                Marshal.Copy(pMacResponse, aMac, 0, wResponseLength);
            }
            
            return wStatus;
        }


        /// <summary>
        /// Second step of the proximity check. It returns the card's return code through
        /// bPiccRetCode.
        /// </summary>
        public Status_t Cmd_SAM_ProximityCheck_Part2(byte[] aData, out byte bPiccRetCode)
        {
            // Zeroed before the call because it is passed by ref, and it stays 0 if the native
            // side does not write it.
            bPiccRetCode = 0;

            return phhalHw_SamAV3_Cmd_SAM_ProximityCheck_Part2(ref m_DataParamsInt[0], aData,
                (byte)(aData == null ? 0 : aData.Length), ref bPiccRetCode);
        }

        /// <summary>
        /// Selects by aIID and returns both the SAM response and a 16-bit card return code.
        /// </summary>
        public Status_t Cmd_VCA_Select(byte bOption, byte bEncKeyNo, byte bEncKeyVer, byte bMacKeyNo, byte bMacKeyVer, byte[] aIID, byte[] aDivInput, out byte[] aResponse, out ushort wPiccRetCode)
        {
            ushort wResponseLength = 0;
            IntPtr pResponse = IntPtr.Zero;
            Status_t wStatus;

            wPiccRetCode = 0;
            // A 50-byte unmanaged block is placed in pResponse before the call. The native side
            // may replace pResponse through the ref, so the original pointer is kept separately in
            // pAllocated.
            IntPtr pAllocated = Marshal.AllocHGlobal(50);
            pResponse = pAllocated;

            wStatus = phhalHw_SamAV3_Cmd_VCA_Select(ref m_DataParamsInt[0], bOption, bEncKeyNo, bEncKeyVer, bMacKeyNo, bMacKeyVer, aIID,
                (byte)(aIID == null ? 0 : aIID.Length), aDivInput, (byte)(aDivInput == null ? 0 : aDivInput.Length),
                ref pResponse, ref wResponseLength, ref wPiccRetCode);

            aResponse = null;

            // The copy reads from pResponse as it is after the call, which may differ from the
            // block allocated above.
            if (!wResponseLength.Equals(0))
            {
                aResponse = new byte[wResponseLength];
                Marshal.Copy(pResponse, aResponse, 0, wResponseLength);
            }

            // The block allocated above is released here and not pResponse. This way a pointer the
            // native side may have substituted is never passed to FreeHGlobal.
            Marshal.FreeHGlobal(pAllocated);

            return wStatus;
        }

        /// <summary>
        /// bNumOfRand is passed straight through. The response is copied only when a non-zero
        /// length comes back.
        /// </summary>
        public Status_t Cmd_VCA_ProximityCheck(byte bOption, byte bKeyNo, byte bKeyVer, byte bNumOfRand, byte[] aDivInput, out byte[] aResponse)
        {
            ushort wResponseLength = 0;
            IntPtr pResponse = IntPtr.Zero;
            Status_t wStatus;

            wStatus = phhalHw_SamAV3_Cmd_VCA_ProximityCheck(ref m_DataParamsInt[0], bOption, bKeyNo, bKeyVer, bNumOfRand,
                aDivInput, (byte)(aDivInput == null ? 0 : aDivInput.Length), ref pResponse, ref wResponseLength);

            aResponse = null;

            if (!wResponseLength.Equals(0))
            {
                aResponse = new byte[wResponseLength];
                Marshal.Copy(pResponse, aResponse, 0, wResponseLength);
            }

            return wStatus;

        }

        /// <summary>
        /// First step of a PICC authentication. It takes the card's response and returns the SAM's
        /// reply to be sent back to the card. bDivInputLen is caller-supplied, while the card
        /// response length is derived from the array.
        /// </summary>
        public Status_t Cmd_SAM_AuthenticatePICC_Part1(byte bOption, byte bKeyNo, byte bKeyVer, byte bAuthMode,
            byte[] aDivInput, byte bDivInputLen, byte[] aCardResponse, out byte[] aSamResponse)
        {
            ushort SamResponseLength = 0;
            IntPtr pSamResponse = IntPtr.Zero;
            aSamResponse = null;

            Status_t wStatus = phhalHw_SamAV3_Cmd_SAM_AuthenticatePICC_Part1(ref m_DataParamsInt[0], bOption, bKeyNo, bKeyVer, bAuthMode,
                aDivInput, bDivInputLen, aCardResponse, (byte)(aCardResponse == null ? 0 : aCardResponse.Length), ref pSamResponse,
                ref SamResponseLength);

            // The reply is returned only when the SAM reports bytes. Otherwise aSamResponse keeps
            // the null set above.
            if (!SamResponseLength.Equals(0))
            {
                aSamResponse = new byte[SamResponseLength];
                Marshal.Copy(pSamResponse, aSamResponse, 0, SamResponseLength);
            }

            return wStatus;
        }

        /// <summary>
        /// Second step of the PICC authentication. The native call fills two 6-byte capability
        /// arrays and a status code.
        /// </summary>
        public Status_t Cmd_SAM_AuthenticatePICC_Part2(byte bPiccErrorCode, byte[] aCardResponse,  out byte[] aPDcap2,  out byte[] aPCDcap2, 
            out byte bStatusCode)
        {
            
            // The arrays are allocated here because the native side writes into them directly
            // instead of returning pointers.
            aPCDcap2 = new byte[6];
            aPDcap2 = new byte[6];

            bStatusCode = 0;

            Status_t wStatus = phhalHw_SamAV3_Cmd_SAM_AuthenticatePICC_Part2(ref m_DataParamsInt[0], bPiccErrorCode,
                aCardResponse, (byte)(aCardResponse == null ? 0 : aCardResponse.Length), aPDcap2, aPCDcap2, ref bStatusCode);

            // The capability arrays are kept only when the card response is exactly 32 bytes or is
            // null. For example, a 16-byte response clears both to null, while a 32-byte response
            // keeps whatever the native side wrote.
            if (aCardResponse != null)
            {
                if (!aCardResponse.Length.Equals(32))
                {
                    aPCDcap2 = null;
                    aPDcap2 = null;
                }
            }
            return wStatus;
        }

         /// <summary>
         /// ISO variant of the first authentication step. It uses the same response handling as
         /// Cmd_SAM_AuthenticatePICC_Part1 but has no auth-mode byte.
         /// </summary>
         public Status_t Cmd_SAM_IsoAuthenticatePICC_Part1(byte bOption, byte bKeyNo, byte bKeyVer, byte[] aDivInput, byte bDivInputLen, byte[] aCardResponse,
            out byte[] aSamResponse)
        {
            ushort SamResponseLength = 0;
            IntPtr pSamResponse = IntPtr.Zero;
            aSamResponse = null;

            Status_t wStatus = phhalHw_SamAV3_Cmd_SAM_IsoAuthenticatePICC_Part1(ref m_DataParamsInt[0], bOption, bKeyNo, bKeyVer, aDivInput, bDivInputLen, 
                aCardResponse, (byte)(aCardResponse == null ? 0 : aCardResponse.Length), ref pSamResponse, ref SamResponseLength);

            if (!SamResponseLength.Equals(0))
            {
                aSamResponse = new byte[SamResponseLength];
                Marshal.Copy(pSamResponse, aSamResponse, 0, SamResponseLength);
            }
            return wStatus;
        }

        /// <summary>
        /// The ISO second step returns only a status and no capability data.
        /// </summary>
        public Status_t Cmd_SAM_IsoAuthenticatePICC_Part2(byte[] aCardResponse)
        {
            return phhalHw_SamAV3_Cmd_SAM_IsoAuthenticatePICC_Part2(ref m_DataParamsInt[0], aCardResponse, (byte)(aCardResponse == null ? 0 : aCardResponse.Length));
        }

        /// <summary>
        /// Asks the SAM to prepare a PICC key change and returns the SAM's response. bDivInputLen
        /// is trusted as given rather than taken from aDivInput.
        /// </summary>
        public Status_t Cmd_SAM_ChangeKeyPICC(byte bCryptoMethod, byte bConfig, byte bKeySetNo, byte bDFKeyNo, byte bCurrKeyNo, byte bCurrKeyVer, byte bNewKeyNo,
            byte bNewKeyVer, byte[] aDivInput, byte bDivInputLen, out byte[] aSamResponse)
        {
            ushort SamResponseLength = 0;
            IntPtr pSamResponse= IntPtr.Zero;
            aSamResponse = null;

            Status_t wStatus = phhalHw_SamAV3_Cmd_SAM_ChangeKeyPICC(ref m_DataParamsInt[0], bCryptoMethod, bConfig, bKeySetNo, bDFKeyNo, bCurrKeyNo, bCurrKeyVer,
                bNewKeyNo, bNewKeyVer, aDivInput, bDivInputLen, ref pSamResponse, ref SamResponseLength);

            if (!SamResponseLength.Equals(0))
            {
                aSamResponse = new byte[SamResponseLength];
                Marshal.Copy(pSamResponse, aSamResponse, 0, SamResponseLength);
            }


            return wStatus;
        }

        /// <summary>
        /// pAccessRights is passed without a length, while the diversification input length is
        /// again caller-supplied.
        /// </summary>
        public Status_t Cmd_SAM_CreateTMFilePICC(byte bOption, byte bKeyNo, byte bKeyVer, byte bFileNo, byte bFileOption, byte[] pAccessRights, byte bTMKeyOptions,
            byte[] aDivInput, byte bDivInputLen, out byte[] aSamResponse)
        {
            ushort SamResponseLength = 0;
            IntPtr pSamResponse = IntPtr.Zero;
            aSamResponse = null;

            Status_t wStatus = phhalHw_SamAV3_Cmd_SAM_CreateTMFilePICC(ref m_DataParamsInt[0], bOption, bKeyNo, bKeyVer, bFileNo, bFileOption, pAccessRights,
                bTMKeyOptions, aDivInput, bDivInputLen, ref pSamResponse, ref SamResponseLength);

            if (!SamResponseLength.Equals(0))
            {
                aSamResponse = new byte[SamResponseLength];
                Marshal.Copy(pSamResponse, aSamResponse, 0, SamResponseLength);
            }

            return wStatus;
        }

        /// <summary>
        /// Runs a DESFire authentication through the SAM. It returns the capability arrays and the
        /// card error code, each of which may be null afterwards.
        /// </summary>
        public Status_t Cmd_DESFire_AuthenticatePICC(byte bAuthMode, byte bISOMode, byte bDFKeyNo, byte bKeyNo, byte bKeyVer, byte[] aPCDcap2In,
            byte[] aDivInput, out byte[] aPDcap2, out byte[] aPCDcap2, out byte[] aPiccErrorCode)
        {
            Status_t wStatus;

            aPCDcap2 = new byte[6];
            aPDcap2 = new byte[6];
            aPiccErrorCode = new byte[2];

            byte bLenCap = 0;
            byte[] aLenCap = null;

            // Maps aPCDcap2In to a length and buffer. Null gives length 0 with no buffer. The
            // one-byte array {0xFF} gives length 0xFF with no buffer, so 0xFF reaches the native
            // side as a marker instead of as data. Any other array is cloned and sent with its
            // real length, for example {0x01, 0x02} gives length 2.
            if (aPCDcap2In == null)
            {
                bLenCap = 0;
                aLenCap = null;
            }
            else
            {
                if (aPCDcap2In.Length.Equals(1) && aPCDcap2In[0].Equals(0xFF))
                {
                    bLenCap = 0xFF;
                    aLenCap = null;
                }
                else
                {
                    bLenCap = (byte)aPCDcap2In.Length;
                    aLenCap = (byte[])aPCDcap2In.Clone();
                }
            }

            wStatus = phhalHw_SamAV3_Cmd_DESFire_AuthenticatePICC(ref m_DataParamsInt[0], bAuthMode, bISOMode, bDFKeyNo,
                bKeyNo, bKeyVer, bLenCap, aLenCap,
                aDivInput, (byte)(aDivInput == null ? 0 : aDivInput.Length), aPDcap2, aPCDcap2, aPiccErrorCode);

            // The error code is kept only when the status equals the HAL DESFIRE_GEN error. With
            // bISOMode 0x00 it is cut to its first byte, and with any other mode both bytes are
            // kept. Any other status, including success, returns null.
            if (wStatus.Equals(new Status_t(Error_CompCode.HAL, Error.DESFIRE_GEN)))
            {
                if (bISOMode.Equals(0x00))
                    Array.Resize(ref aPiccErrorCode, 1);
            }

            else
            {
                aPiccErrorCode = null;
            }

            // The capability arrays are returned only when bit 0x80 of bAuthMode is set. For
            // example, bAuthMode 0x80 keeps them and 0x02 clears them to null.
            if (!(bAuthMode & 0x80).Equals(0x80))
            {
                aPCDcap2 = null;
                aPDcap2 = null;
            }

            return wStatus;
        }

        /// <summary>
        /// Uses the same error-code rule as the authentication above, except that bConfig 0x00, not
        /// an ISO-mode byte, selects the one-byte form.
        /// </summary>
        public Status_t Cmd_DESFire_ChangeKeyPICC(byte bKeyCompMeth, byte bConfig, byte bKeySetNo, byte bDFKeyNo, byte bCurrKeyNo, byte bCurrKeyVer, byte bNewKeyNo,
            byte bNewKeyVer, byte[] aDivInput, out byte[] aPiccErrorCode)
        {
            aPiccErrorCode = new byte[2];

            Status_t wStatus = phhalHw_SamAV3_Cmd_DESFire_ChangeKeyPICC(ref m_DataParamsInt[0], bKeyCompMeth, bConfig, bKeySetNo, bDFKeyNo, bCurrKeyNo, bCurrKeyVer,
                bNewKeyNo, bNewKeyVer, aDivInput, (byte)(aDivInput == null ? 0 : aDivInput.Length), aPiccErrorCode);

            if (wStatus.Equals(new Status_t(Error_CompCode.HAL, Error.DESFIRE_GEN)))
            {
                if (bConfig.Equals(0x00))
                    Array.Resize(ref aPiccErrorCode, 1);
            }
            else
            {
                aPiccErrorCode = null;
            }

            return wStatus;
        }

        /// <summary>
        /// Here the native side reports how many error bytes it wrote, in bErrorLen.
        /// </summary>
        public Status_t Cmd_DESFire_WriteX(ushort wOption, byte bCryptoConfig, byte[] aData, out byte[] aPiccErrorCode)
        {
            byte bErrorLen = 0;
            
            aPiccErrorCode = new byte[2];

            Status_t wStatus = phhalHw_SamAV3_Cmd_DESFire_WriteX(ref m_DataParamsInt[0], wOption, bCryptoConfig, aData,
                (byte)(aData == null ? 0 : aData.Length), aPiccErrorCode, ref bErrorLen);

            if (wStatus.Equals(new Status_t(Error_CompCode.HAL, Error.DESFIRE_GEN)))
            {
                // On the DESFIRE_GEN status the array is resized to exactly bErrorLen, so a
                // reported length of 1 leaves one byte and 0 leaves an empty array.
                Array.Resize(ref aPiccErrorCode, bErrorLen);
            }
            else
            {
                aPiccErrorCode = null;
            }

            return wStatus;

        }

        /// <summary>
        /// Returns either read data or a card error code, depending on the status, never both
        /// filled by this method.
        /// </summary>
        public Status_t Cmd_DESFire_ReadX(ushort wOption, byte bCryptoConfig, byte[] aAppData, out byte[] aResponse, out byte[] aPiccErrorCode)
        {
            byte bErrorLen = 0;

            aPiccErrorCode = new byte[2];

            IntPtr pResponse = IntPtr.Zero;
            ushort wRespLen = 0;
            aResponse = null;

            Status_t wStatus = phhalHw_SamAV3_Cmd_DESFire_ReadX(ref m_DataParamsInt[0], wOption, bCryptoConfig, aAppData,
                (byte)(aAppData == null ? 0 : aAppData.Length), ref pResponse, ref wRespLen, aPiccErrorCode, ref bErrorLen);

            // On the DESFIRE_GEN status the response stays null, and the error code is trimmed to
            // the length the native side reported.
            if (wStatus.Equals(new Status_t(Error_CompCode.HAL, Error.DESFIRE_GEN)))
            {
                Array.Resize(ref aPiccErrorCode, bErrorLen);
            }
            else
            {
                // Otherwise the data is copied only if the native side returned a pointer, and the
                // error code is cleared.
                if (pResponse != IntPtr.Zero)
                {
                    aResponse = new byte[wRespLen];
                    aResponse = MarshalCopy(wStatus, pResponse, wRespLen);
                }
                
                aPiccErrorCode = null;
            }

            return wStatus;
        }

        /// <summary>
        /// The error code is trimmed to one byte when bISOMode is 0x00 and the status is
        /// DESFIRE_GEN, as in the authentication wrapper.
        /// </summary>
        public Status_t Cmd_DESFire_CreateTMFilePICC(byte bOption, byte bISOMode, byte bKeyNo, byte bKeyVer, byte bFileNo, byte bFileOption, byte[] aAccessRights,
            byte bTMKeyOptions, byte[] aDivInput, out byte[] aPiccErrorCode)
        {
            aPiccErrorCode = new byte[2];

            Status_t wStatus = phhalHw_SamAV3_Cmd_DESFire_CreateTMFilePICC(ref m_DataParamsInt[0], bOption, bISOMode, bKeyNo, bKeyVer, bFileNo, bFileOption, aAccessRights,
                bTMKeyOptions, aDivInput, (byte)(aDivInput == null ? 0 : aDivInput.Length), aPiccErrorCode);

            if (wStatus.Equals(new Status_t(Error_CompCode.HAL, Error.DESFIRE_GEN)))
            {
                if (bISOMode.Equals(0x00))
                    Array.Resize(ref aPiccErrorCode, 1);
            }
            else
            {
                aPiccErrorCode = null;
            }

            return wStatus;
        }

        /// <summary>
        /// First step of the MFP authentication. It sends the card's challenge and returns the
        /// SAM's challenge response. Both input lengths are supplied by the caller.
        /// </summary>
        public Status_t Cmd_SAM_AuthenticateMFP_Part1(byte bOption, byte bKeyNo, byte bKeyVer, byte[] aPDChal, byte bPDChalLen,
            byte[] aDivInput, byte bDivInputLen, out byte[] aPCDChalResp)
        {
            Status_t wStatus;

            ushort wLen = 0;
            IntPtr bBuff = IntPtr.Zero;

            wStatus = phhalHw_SamAV3_Cmd_SAM_AuthenticateMFP_Part1(ref m_DataParamsInt[0], bOption, bKeyNo, bKeyVer, aPDChal, bPDChalLen,
                aDivInput, bDivInputLen, ref bBuff, ref wLen);
            aPCDChalResp = null;
            aPCDChalResp = MarshalCopy(wStatus, bBuff, wLen);
            return wStatus;
        }

        /// <summary>
        /// Second step of the MFP authentication. It returns the two capability arrays and a card
        /// return code.
        /// </summary>
        public Status_t Cmd_SAM_AuthenticateMFP_Part2(byte bPiccErrCode, byte[] aPDResp, byte bPDRespLen, out byte[] aPDCap2, 
            out byte[] aPCDCap2, out byte bPiccReturnCode)
        {
            Status_t wStatus;

            IntPtr bPDCap2 = IntPtr.Zero;
            IntPtr bPCDCap2 = IntPtr.Zero;
            
            bPiccReturnCode = 0;

            wStatus = phhalHw_SamAV3_Cmd_SAM_AuthenticateMFP_Part2(ref m_DataParamsInt[0], bPiccErrCode, aPDResp, bPDRespLen, ref bPDCap2, ref bPCDCap2, ref bPiccReturnCode);

            aPDCap2 = null;
            aPCDCap2 = null;

            // Both capability arrays are copied with a fixed length of 6 bytes, because the native
            // call returns only pointers for them and no lengths.
            aPDCap2 = MarshalCopy(wStatus, bPDCap2, 6);
            aPCDCap2 = MarshalCopy(wStatus, bPCDCap2, 6);

            return wStatus;
        }

        /// <summary>
        /// First step of the MFP sector-switch authentication. It forwards the key block data and
        /// sector count with caller-supplied lengths and returns the SAM's challenge response.
        /// </summary>
        public Status_t Cmd_SAM_AuthSectorSwitchMFP_Part1(byte bOption, byte[] aPDChal, byte bPDChalLen, ushort wSSKeyBNr, byte bSSKeyNo, byte bSSKeyVer,
            byte bMSKeyNo, byte bMSKeyVer, byte bSectorCount, byte[] aKeyBlocks, byte bKeyBlocksLen, byte[] aDivInput, byte bDivInputLen, out byte[] aPCDChalResp)
        {
            Status_t wStatus;
            
            ushort wCmdLen = 0;
            IntPtr pCmdBuff = IntPtr.Zero;

            wStatus = phhalHw_SamAV3_Cmd_SAM_AuthSectorSwitchMFP_Part1(ref m_DataParamsInt[0], bOption, aPDChal, bPDChalLen, wSSKeyBNr, bSSKeyNo, bSSKeyVer,
                bMSKeyNo, bMSKeyVer, bSectorCount, aKeyBlocks, bKeyBlocksLen, aDivInput, bDivInputLen, ref pCmdBuff, ref wCmdLen);
            aPCDChalResp = null;
            // The challenge response is converted through MarshalCopy together with the status,
            // like the other pointer-based outputs.
            aPCDChalResp = MarshalCopy(wStatus, pCmdBuff, wCmdLen);
            
            return wStatus;
        }

        #endregion
    }
}
