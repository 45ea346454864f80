/*
 * Wraps SAM commands for offline data ciphering, PKI and ECC key handling, hashing and signatures,
 * virtual-card selection, proximity checks and DESFire card operations, each as one call into a
 * native phhalHw_Sam_Cmd_* function. Every method passes the first element of m_DataParamsInt by
 * reference and derives input lengths from array lengths, sending 0 for a null array.
 * Variable-size results come back as an unmanaged pointer plus a length, and MarshalCopy turns
 * them into managed arrays together with the returned status. The DESFire wrappers preallocate
 * small buffers for the native call to fill, then trim or null them depending on the status and
 * the option bytes. Methods split into Part1 and Part2 are independent native calls; this class
 * keeps no state of its own between them.
 */
using System;


namespace BraviNor.Hal
{
    /// <summary>
    /// portable implementation of all SAM related Highlevel commands 
    /// </summary>
    public partial class Sam : BraviNor.Hal.Generic
    {
        /// <summary>
        /// Runs the offline decipher command. A null aEncData goes down as a null buffer with
        /// length 0. The plain result comes back as a native pointer and length, which MarshalCopy
        /// turns into aPlainData.
        /// </summary>
        public Status_t Cmd_SAM_DecipherOfflineData(ushort wOption, byte[] aEncData, out byte[] aPlainData)
        {
            // The pointer starts at IntPtr.Zero and the length at 0. The native call overwrites
            // both through ref, so MarshalCopy only sees a filled pair if the call sets them.
            IntPtr aPlainDatau = IntPtr.Zero;
            ushort aPlainDataLenu = 0;

            // This is a ref local, so the struct stored in the array element itself is handed to
            // the native call by reference, not a copy taken here.
            ref Sam.DataParams_t sam = ref m_DataParamsInt[0];

            // The input length is cast to byte, so the length sent is the array length taken as a
            // byte. A null array sends 0.
            Status_t status = (Status_t)phhalHw_Sam_Cmd_SAM_DecipherOfflineData(ref sam, wOption, aEncData, aEncData == null ? (byte)0 : (byte)aEncData.Length,
                                                                                 ref aPlainDatau,ref aPlainDataLenu);

            // MarshalCopy gets the status along with the pointer and length, so how the out array
            // is built can depend on whether the command succeeded.
            aPlainData = MarshalCopy(status, aPlainDatau, aPlainDataLenu);

            return status;

        } //public Status_t Cmd_SAM_DecipherOfflineData 

        /// <summary>
        /// Mirror of the decipher wrapper with the roles swapped: the plain bytes go in with a
        /// byte-sized length, and the enciphered block is returned through the native pointer and
        /// length pair.
        /// </summary>
        public Status_t Cmd_SAM_EncipherOfflineData(ushort wOption, byte[] aPlainData, out byte[] aEncData)
        {
            IntPtr aEncDatau = IntPtr.Zero;
            ushort aEncDataLenu = 0;

            ref Sam.DataParams_t sam = ref m_DataParamsInt[0];
            
            // A null aPlainData is sent as a null buffer with length 0.
            Status_t status = (Status_t)phhalHw_Sam_Cmd_SAM_EncipherOfflineData(ref sam, wOption, aPlainData, aPlainData == null ? (byte)0 : (byte)aPlainData.Length,
                                                                                 ref aEncDatau,ref aEncDataLenu);

            aEncData = MarshalCopy(status, aEncDatau, aEncDataLenu);

            return status;

        } //public Status_t Cmd_SAM_EncipherOfflineData 

        //PKI Highlevel Commands

        public Status_t Cmd_PKI_GenerateKeyPair(byte bOption, byte bPKI_KeyNo, ushort wPKI_Set, byte bPKI_KeyNoCEK, 
                                                byte bPKI_KeyVCEK, byte bPKI_RefNoKUC, byte bPKI_KeyNoAEK, byte bPKI_KeyVAEK, 
                                                ushort wPKI_NLen, ushort wPKI_eLen, byte[] aPKI_e)
        {

            // Produces no output array; the only result is the status. The exponent array is
            // passed without a derived length, and wPKI_eLen is sent as its length. The caller
            // must keep wPKI_eLen consistent with aPKI_e.
            return (Status_t)phhalHw_Sam_Cmd_PKI_GenerateKeyPair(ref   m_DataParamsInt[0] , bOption, bPKI_KeyNo, wPKI_Set, bPKI_KeyNoCEK,  bPKI_KeyVCEK, 
                                                                bPKI_RefNoKUC, bPKI_KeyNoAEK, bPKI_KeyVAEK, wPKI_NLen, wPKI_eLen, aPKI_e);

        } //public Status_t Cmd_PKI_GenerateKeyPair

		public Status_t Cmd_PKI_ImportKey(byte bOption, byte bPKI_KeyNo, ushort wPKI_Set, byte bPKI_KeyNoCEK, byte bPKI_KeyVCEK, byte bPKI_RefNoKUC, byte bPKI_KeyNoAEK, byte bPKI_KeyVAEK, ushort wPKI_NLen, ushort wPKI_eLen, ushort wPKI_PLen, ushort wPKI_QLen, byte[] aPKI_N, byte[] aPKI_e, byte[] aPKI_p, byte[] aPKI_q, byte[] aPKI_dP, byte[] aPKI_dQ, byte[] aPKI_ipq)
		{
			// No lengths are computed from the arrays here. wPKI_NLen, wPKI_eLen, wPKI_PLen and
			// wPKI_QLen are forwarded exactly as given, so the caller must size the seven arrays
			// to match them.
			return (Status_t)phhalHw_Sam_Cmd_PKI_ImportKey(ref m_DataParamsInt[0], bOption, bPKI_KeyNo, wPKI_Set, bPKI_KeyNoCEK, bPKI_KeyVCEK, bPKI_RefNoKUC, bPKI_KeyNoAEK, bPKI_KeyVAEK, wPKI_NLen, wPKI_eLen, wPKI_PLen, wPKI_QLen, aPKI_N, aPKI_e, aPKI_p, aPKI_q, aPKI_dP, aPKI_dQ, aPKI_ipq);
		} //public Status_t Cmd_PKI_ImportKey

		/// <summary>
		/// Key numbers and options are passed straight through. The exported entry is copied out of
		/// the native buffer by MarshalCopy.
		/// </summary>
		public Status_t Cmd_PKI_ExportPrivateKey(ushort wOption, byte bPKI_KeyNo, out byte[] aKeyEntry)
        {
            // A C# out parameter must be assigned on every path. This null is replaced by the
            // MarshalCopy result below.
            aKeyEntry = null;
            IntPtr aKeyEntryu = IntPtr.Zero;
            ushort aKeyEntryLenu = 0;

            // The key entry comes back as a pointer and a ushort length filled through ref.
            Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_ExportPrivateKey(ref   m_DataParamsInt[0], wOption, bPKI_KeyNo,ref aKeyEntryu,ref aKeyEntryLenu );

             aKeyEntry = MarshalCopy(status, aKeyEntryu, aKeyEntryLenu);

             return status;

        } //public Status_t Cmd_PKI_ExportPrivateKey

        /// <summary>
        /// Same pattern as the private-key export, calling the public-key native function instead.
        /// </summary>
        public Status_t Cmd_PKI_ExportPublicKey(ushort wOption, byte bPKI_KeyNo, out byte[] aKeyEntry)
        {
            aKeyEntry = null;
            IntPtr aKeyEntryu = IntPtr.Zero;
            ushort aKeyEntryLenu = 0;

            Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_ExportPublicKey(ref   m_DataParamsInt[0], wOption, bPKI_KeyNo,ref aKeyEntryu,ref aKeyEntryLenu );

             // The length used for the copy is whatever the native call wrote into aKeyEntryLenu.
             aKeyEntry = MarshalCopy(status, aKeyEntryu, aKeyEntryLenu);

             return status;

        } // public Status_t Cmd_PKI_ExportPublicKey

        /// <summary>
        /// Sends a key frame with the chosen key numbers for encipherment, signing and
        /// acknowledgement. The acknowledgement bytes come back through the native pointer and
        /// length pair.
        /// </summary>
        public Status_t Cmd_PKI_UpdateKeyEntries(byte bOption, byte bNoOfKeyEntries, byte bHashingAlg, byte bPKI_KeyNo_Enc, 
                                                 byte bPKI_KeyNo_Sign, byte bPKI_KeyNo_Ack, byte[] aKeyFrame, out byte[] aUpdateACK )
        {
             aUpdateACK = null;
             IntPtr aUpdateACKu = IntPtr.Zero;
             ushort aUpdateACKLenu = 0;
             // This length is computed as a ushort rather than a byte, so a 300-byte frame is sent
             // with length 300.
             ushort aKeyFrameLen = aKeyFrame == null ? (ushort)0 : (ushort)aKeyFrame.Length; 
             Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_UpdateKeyEntries(ref m_DataParamsInt[0], bOption, bNoOfKeyEntries, bHashingAlg, bPKI_KeyNo_Enc, bPKI_KeyNo_Sign, bPKI_KeyNo_Ack, 
                                                                              aKeyFrame, aKeyFrameLen, ref aUpdateACKu, ref aUpdateACKLenu);

            // aUpdateACK is rebuilt from the native output after the call. The null assigned above
            // only matters for definite assignment.
            aUpdateACK = MarshalCopy(status, aUpdateACKu, aUpdateACKLenu);

            return status;

        } //public Status_t Cmd_PKI_UpdateKeyEntries( )

		/// <summary>
		/// Both input arrays get byte-cast lengths, and a null array sends 0. The signed,
		/// enciphered key frame is returned as one array.
		/// </summary>
		public Status_t Cmd_PKI_EncipherKeyEntries(ushort wOption, byte bNoOfKeyEntries, byte bHashingAlg, byte bPKI_KeyNo_Enc, byte bPKI_KeyNo_Sign, byte bPKI_KeyNo_Dec, byte bPKI_KeyNo_Verif, ushort wPerso_Ctr, byte[] aKeyEntries, byte[] aDivInput, out byte[] aEncKeyFrame_Sign)
		{
			aEncKeyFrame_Sign = null;
			IntPtr aEncKeyFrame_Sign_ = IntPtr.Zero;
			ushort aEncKeyFrame_Sign_len = 0;
			// Argument order matters here. Key entries and their length come first, then the
			// diversification input and its length, then the ref pair for the output frame.
			Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_EncipherKeyEntries(ref m_DataParamsInt[0], wOption, bNoOfKeyEntries, bHashingAlg, bPKI_KeyNo_Enc, bPKI_KeyNo_Sign, bPKI_KeyNo_Dec, bPKI_KeyNo_Verif, wPerso_Ctr, aKeyEntries, null == aKeyEntries ? (byte)0 : (byte)aKeyEntries.Length, aDivInput, (null == aDivInput ? (byte)0 : (byte)aDivInput.Length), ref aEncKeyFrame_Sign_, ref aEncKeyFrame_Sign_len);
			aEncKeyFrame_Sign = MarshalCopy(status, aEncKeyFrame_Sign_, aEncKeyFrame_Sign_len);
			return status;
		} //public Status_t Cmd_PKI_EncipherKeyEntries

		/// <summary>
		/// The caller's dwMLen is forwarded unchanged next to the array's own ushort length, so the
		/// two values are separate. Nothing here compares them against each other.
		/// </summary>
		public Status_t Cmd_PKI_GenerateHash(ushort wOption, byte bHashingAlg, uint dwMLen, byte[] aMessage, out byte[] aHash)
        {
             aHash = null;
             IntPtr aHashu = IntPtr.Zero;
             ushort aHashLenu = 0;
             // A null message sends length 0. A 1000-byte message sends 1000, because the cast is
             // to ushort.
             ushort aMessageLen = aMessage == null ? (ushort)0 : (ushort)aMessage.Length; 

             Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_GenerateHash(ref m_DataParamsInt[0], wOption, bHashingAlg, dwMLen, aMessage, aMessageLen, 
                                                                     ref aHashu, ref aHashLenu);

            aHash = MarshalCopy(status, aHashu, aHashLenu);

            return status;

        } //public Status_t Cmd_PKI_GenerateHash( )
		
        /// <summary>
        /// Produces no output array. Cmd_PKI_SendSignature is the member that returns a signature
        /// buffer, and it takes only the shared params struct. The hash length is byte-cast.
        /// </summary>
        public Status_t Cmd_PKI_GenerateSignature(byte bHashingAlg, byte bPKI_KeyNo_Sign, byte[] aHash)
        {
             return (Status_t)phhalHw_Sam_Cmd_PKI_GenerateSignature(ref m_DataParamsInt[0], bHashingAlg, bPKI_KeyNo_Sign, aHash, aHash == null ? (byte)0 : (byte)aHash.Length);

        } //public Status_t Cmd_PKI_GenerateSignature

        public Status_t Cmd_PKI_SendSignature(out byte[] aSignature)
        {
             aSignature = null;
             IntPtr aSignaturePtru = IntPtr.Zero;
             ushort aSignatureLenu = 0;

             // All three arguments go by ref. The native call fills the signature pointer and
             // length, and may update the params struct.
             Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_SendSignature(ref   m_DataParamsInt[0], ref   aSignaturePtru, ref   aSignatureLenu); 

             aSignature = MarshalCopy(status, aSignaturePtru, aSignatureLenu);

             return status;

        } //public Status_t Cmd_PKI_SendSignature

        /// <summary>
        /// The result is reported only through the status. The hash length is byte-cast, while the
        /// signature length is cast to ushort, so a 256-byte signature is sent as 256.
        /// </summary>
        public Status_t Cmd_PKI_VerifySignature(byte bPKI_KeyNo_Verif, byte bHashingAlg, byte[] aHashData, byte[] aSignature)
        {
             return (Status_t)phhalHw_Sam_Cmd_PKI_VerifySignature(ref m_DataParamsInt[0], bPKI_KeyNo_Verif, bHashingAlg, aHashData, 
                                                                     (byte)(aHashData == null ? 0 : aHashData.Length),
                                                                    aSignature, (ushort)(aSignature== null ? 0 : aSignature.Length));

        } // public Status_t Cmd_PKI_VerifySignature

        /// <summary>
        /// The plaintext length is sent as a ushort, and 0 for null. The enciphered result is
        /// copied out through MarshalCopy.
        /// </summary>
        public Status_t Cmd_PKI_EncipherData(byte bHashingAlg, byte bPKI_KeyNo_Enc, byte[] aPlainData,out byte[] aEncData)
        {
             aEncData = null;
             IntPtr aEncDataPtru = IntPtr.Zero;
             ushort aEncDataLenu = 0;

             Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_EncipherData(ref   m_DataParamsInt[0], bHashingAlg, bPKI_KeyNo_Enc, aPlainData, 
                                                                    (ushort)(aPlainData == null ? 0: aPlainData.Length),
                                                                    ref aEncDataPtru, ref   aEncDataLenu); 

             aEncData = MarshalCopy(status, aEncDataPtru, aEncDataLenu);

             return status;

        } //public Status_t Cmd_PKI_EncipherData

        /// <summary>
        /// Decipher counterpart of Cmd_PKI_EncipherData, with an extra wOption passed through. The
        /// ciphertext length is ushort-cast.
        /// </summary>
        public Status_t Cmd_PKI_DecipherData(ushort wOption, byte bHashingAlg, byte bPKI_KeyNo_Dec, byte[] aEncData,out byte[] aPlainData)
        {
             aPlainData = null;
             IntPtr aPlainDataPtru = IntPtr.Zero;
             ushort aPlainDataLenu = 0;

             Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_DecipherData(ref   m_DataParamsInt[0], wOption, bHashingAlg, bPKI_KeyNo_Dec, aEncData, 
                                                                    (ushort)(aEncData == null ? 0 : aEncData.Length),
                                                                    ref   aPlainDataPtru, ref   aPlainDataLenu); 

             aPlainData = MarshalCopy(status, aPlainDataPtru, aPlainDataLenu);

             return status;

        } //public Status_t Cmd_PKI_DecipherData

        // ECC command

		public Status_t Cmd_PKI_GenerateEccKey(byte bECC_KeyNo, ushort wECC_Set, byte bECC_KeyNoCEK, byte bECC_KeyVCEK, byte bECC_RefNoKUC, byte bECC_KeyNoAEK, byte bECC_KeyVAEK, byte bECC_RefNoCurve, out byte[] aECC_xy)
		{
			aECC_xy = null;
			IntPtr aECC_xyu = IntPtr.Zero;
			ushort aECC_xyLenu = 0;
			// Only the key slot, set and key-reference bytes go in. The generated public point
			// comes back as the native pointer and length pair in aECC_xy.
			Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_GenerateEccKey(ref m_DataParamsInt[0], bECC_KeyNo, wECC_Set, bECC_KeyNoCEK, bECC_KeyVCEK, bECC_RefNoKUC, bECC_KeyNoAEK, bECC_KeyVAEK, bECC_RefNoCurve, ref aECC_xyu, ref aECC_xyLenu);
			aECC_xy = MarshalCopy(status, aECC_xyu, aECC_xyLenu);
			return status;
		} //public Status_t Cmd_PKI_GenerateEccKey


		public Status_t Cmd_PKI_ImportEccKey(byte bOption, byte bECC_KeyNo, ushort wECC_Set, byte bECC_KeyNoCEK, byte bECC_KeyVCEK, byte bECC_RefNoKUC, byte bECC_KeyNoAEK, byte bECC_KeyVAEK, ushort wECC_Len, byte[] aECC_KeyValue)
		{
			// Two lengths reach the native side: the caller's wECC_Len, and the byte-cast length
			// of aECC_KeyValue, which is 0 when the array is null.
			return (Status_t)phhalHw_Sam_Cmd_PKI_ImportEccKey(ref m_DataParamsInt[0], bOption, bECC_KeyNo, wECC_Set, bECC_KeyNoCEK, bECC_KeyVCEK, bECC_RefNoKUC, bECC_KeyNoAEK, bECC_KeyVAEK, wECC_Len, aECC_KeyValue, null == aECC_KeyValue ? (byte)0 : (byte)(aECC_KeyValue).Length);
		} //public Status_t Cmd_PKI_ImportEccKey


		public Status_t Cmd_PKI_ImportEccCurve(byte bOption, byte bECC_CurveNo, byte bECC_KeyNoCCK, byte bECC_KeyVCCK, byte bECC_N, byte bECC_M, byte[] aECC_Prime, byte[] aECC_ParamA, byte[] aECC_ParamB, byte[] aECC_Px, byte[] aECC_Py, byte[] aECC_Order)
		{
			// The six curve arrays are passed with no derived lengths. bECC_N and bECC_M are
			// forwarded as given, so the caller must keep them in step with the arrays.
			return (Status_t)phhalHw_Sam_Cmd_PKI_ImportEccCurve(ref m_DataParamsInt[0], bOption, bECC_CurveNo, bECC_KeyNoCCK, bECC_KeyVCCK, bECC_N, bECC_M, aECC_Prime, aECC_ParamA, aECC_ParamB, aECC_Px, aECC_Py, aECC_Order);
		} //public Status_t Cmd_PKI_ImportEccCurve


		/// <summary>
		/// Each metadata field of the key entry comes back through its own out parameter. The
		/// private key bytes come back through a pointer plus a byte-sized length.
		/// </summary>
		public Status_t Cmd_PKI_ExportEccPrivateKey(byte bECC_KeyNo, out ushort wECC_Set, out byte bECC_KeyNoCEK, out byte bECC_KeyVCEK, out byte bECC_RefNoKUC, out byte bECC_KeyNoAEK, out byte bECC_KeyVAEK, out ushort wECC_Len, out byte bECC_RefNoCurve, out byte[] aECC_Priv)
		{
			aECC_Priv = null;
			IntPtr aECC_Priv_ = IntPtr.Zero;
			// Unlike most wrappers here, the native length is a byte, so this export reports at
			// most 255 bytes.
			byte aECC_Priv_len = 0;
			// These out values are passed to the native call by ref, and C# requires ref arguments
			// to be definitely assigned first. Zeroing them also defines what the caller sees if
			// the call leaves them untouched.
			wECC_Set = 0;
			bECC_KeyNoCEK = 0;
			bECC_KeyVCEK = 0;
			bECC_RefNoKUC = 0;
			bECC_KeyNoAEK = 0;
			bECC_KeyVAEK = 0;
			wECC_Len = 0;
			bECC_RefNoCurve = 0;
			Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_ExportEccPrivateKey(ref m_DataParamsInt[0], bECC_KeyNo, ref wECC_Set, ref bECC_KeyNoCEK, ref bECC_KeyVCEK, ref bECC_RefNoKUC, ref bECC_KeyNoAEK, ref bECC_KeyVAEK, ref wECC_Len, ref bECC_RefNoCurve, ref aECC_Priv_, ref aECC_Priv_len);
			aECC_Priv = MarshalCopy(status, aECC_Priv_, aECC_Priv_len);
			return status;
		} //public Status_t Cmd_PKI_ExportEccPrivateKey

		public Status_t Cmd_PKI_ExportEccPublicKey(byte bECC_KeyNo, out ushort wECC_Set, out byte bECC_KeyNoCEK, out byte bECC_KeyVCEK, out byte bECC_RefNoKUC, out byte bECC_KeyNoAEK, out byte bECC_KeyVAEK, out ushort wECC_Len, out byte[] aECC_xy)
		{
			// This overload returns the same data as the overload below, except the extra native
			// output.
			aECC_xy = null;
			IntPtr aECC_xy_ = IntPtr.Zero;
			// bCRLFile receives an extra native output that this overload does not return to the
			// caller.
			byte aECC_xy_len = 0,bCRLFile = 0;
			// These start at 0, like the CRL-file byte in this overload, before the native call
			// writes through ref.
			wECC_Set = 0;
			bECC_KeyNoCEK = 0;
			bECC_KeyVCEK = 0;
			bECC_RefNoKUC = 0;
			bECC_KeyNoAEK = 0;
			bECC_KeyVAEK = 0;
			wECC_Len = 0;
			// bCRLFile is filled by the call but dropped when the method returns.
			Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_ExportEccPublicKey(ref m_DataParamsInt[0], bECC_KeyNo, ref wECC_Set, ref bECC_KeyNoCEK, ref bECC_KeyVCEK, ref bECC_RefNoKUC, ref bECC_KeyNoAEK, ref bECC_KeyVAEK, ref wECC_Len, ref aECC_xy_, ref aECC_xy_len, ref bCRLFile);
			aECC_xy = MarshalCopy(status, aECC_xy_, aECC_xy_len);
			return status;
		} //public Status_t Cmd_PKI_ExportEccPublicKey


		/// <summary>
		/// Overload that also returns the native CRL-file byte to the caller.
		/// </summary>
		public Status_t Cmd_PKI_ExportEccPublicKey(byte bECC_KeyNo, out ushort wECC_Set, out byte bECC_KeyNoCEK, out byte bECC_KeyVCEK, out byte bECC_RefNoKUC, out byte bECC_KeyNoAEK, out byte bECC_KeyVAEK, out ushort wECC_Len, out byte[] aECC_xy, out byte bCRLFIle)
		{
			aECC_xy = null;
			IntPtr aECC_xy_ = IntPtr.Zero;
			byte aECC_xy_len = 0;
			wECC_Set = 0;
			bECC_KeyNoCEK = 0;
			bECC_KeyVCEK = 0;
			bECC_RefNoKUC = 0;
			bECC_KeyNoAEK = 0;
			bECC_KeyVAEK = 0;
			wECC_Len = 0;

			// Unlike the other out values, which start at 0, this one starts at 0xFF. If the
			// native call does not write it, the caller sees 0xFF.
			bCRLFIle = 0xFF;
			Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_ExportEccPublicKey(ref m_DataParamsInt[0], bECC_KeyNo, ref wECC_Set, ref bECC_KeyNoCEK, ref bECC_KeyVCEK, ref bECC_RefNoKUC, ref bECC_KeyNoAEK, ref bECC_KeyVAEK, ref wECC_Len, ref aECC_xy_, ref aECC_xy_len, ref bCRLFIle);
			// Only the point bytes go through MarshalCopy. The scalar outs already hold their
			// native values through ref.
			aECC_xy = MarshalCopy(status, aECC_xy_, aECC_xy_len);
			return status;
		} //public Status_t Cmd_PKI_ExportEccPublicKey

		/// <summary>
		/// The hash length is byte-cast. The ECC signature is returned through the native pointer
		/// and ushort length.
		/// </summary>
		public Status_t Cmd_PKI_GenerateEccSignature(byte bHashingAlg, byte bECC_KeyNo, byte[] aHash, out byte[] aSignature)
		{
			aSignature = null;
			IntPtr aSignature_ = IntPtr.Zero;
			ushort aSignature_len = 0;
			Status_t status = (Status_t)phhalHw_Sam_Cmd_PKI_GenerateEccSignature(ref m_DataParamsInt[0], bHashingAlg, bECC_KeyNo, aHash, null == aHash ? (byte)0 : (byte)aHash.Length, ref aSignature_, ref aSignature_len);
			aSignature = MarshalCopy(status, aSignature_, aSignature_len);
			return status;
		} //public Status_t Cmd_PKI_GenerateEccSignature

		public Status_t Cmd_PKI_VerifyEccSignature(byte bECC_KeyNo, byte bECC_CurveNo, byte bLen, byte[] aMessage, byte[] aSignature)
		{
			// bLen is the caller's message length and is forwarded unchanged; no length is derived
			// from aMessage. The signature length is ushort-cast from the array.
			return (Status_t)phhalHw_Sam_Cmd_PKI_VerifyEccSignature(ref m_DataParamsInt[0], bECC_KeyNo, bECC_CurveNo, bLen, aMessage, aSignature, (ushort)(aSignature == null ? 0 : aSignature.Length));
		} //public Status_t Cmd_PKI_VerifyEccSignature

		public Status_t Cmd_PKI_ValidateEccCert(byte bCertFormat, byte bECC_KeyNo, byte bECC_CurveNo, byte bECC_Target, byte[] aCertificate)
		{
			// The certificate length is ushort-cast, and 0 for null. bECC_Target and bCertFormat
			// pass through unchanged, and the result is only the status.
			return (Status_t)phhalHw_Sam_Cmd_PKI_ValidateEccCert(ref m_DataParamsInt[0], bCertFormat, bECC_KeyNo, bECC_CurveNo, bECC_Target, aCertificate, (ushort)(aCertificate == null ? 0 : aCertificate.Length));
		} //public Status_t Cmd_PKI_ValidateEccCert

		//VCA Highlevel commands

		public Status_t Cmd_SAM_SelectVC(byte bOption, byte bEncKeyNo, byte bEncKeyVer, byte bMacKeyNo, byte bMacKeyVer, byte[] aData, byte[] aDivInput, out byte[] aResponse)
        {
             // The response array is assigned here for definite assignment and rebuilt from native
             // output below.
             aResponse = null;
             IntPtr aResponseu = IntPtr.Zero;
             ushort aResponselenu = 0;

             // Both aData and aDivInput get byte-cast lengths, and a null array sends 0. The card
             // response returns through the pointer and length pair.
             Status_t status = (Status_t)phhalHw_Sam_Cmd_SAM_SelectVC(ref   m_DataParamsInt[0], bOption, bEncKeyNo, 
                                                                       bEncKeyVer, bMacKeyNo, bMacKeyVer, aData,
                                                                       aData == null ? (byte)0 : (byte)aData.Length,
                                                                       aDivInput, 
                                                                       aDivInput == null ? (byte)0 : (byte)aDivInput.Length, 
                                                                       ref aResponseu, ref aResponselenu);

             aResponse = MarshalCopy(status, aResponseu, aResponselenu);

             return status;

        } //public Status_t Cmd_SAM_SelectVC

        public Status_t Cmd_SAM_ProximityCheck_Part1(byte bOption, byte bKeyNo, byte bKeyVer, byte[] aPPCData, byte[] aPCData, byte[] aDivInput, out byte[] aMac)
        {
             // The MAC comes only from the native output buffer and is null here until MarshalCopy
             // runs.
             aMac = null;
             IntPtr aMacu = IntPtr.Zero;
             ushort aMaclenu = 0;

             // Three optional arrays, each sent with its byte-cast length, or 0 when null. The MAC
             // computed by the native layer comes back as the output buffer.
             Status_t status = (Status_t)phhalHw_Sam_Cmd_SAM_ProximityCheck_Part1(ref m_DataParamsInt[0], bOption, bKeyNo,              
                                                                                    bKeyVer,  aPPCData, aPPCData == null ? (byte)0 : (byte)aPPCData.Length, aPCData,
                                                                                    aPCData == null ? (byte)0 : (byte)aPCData.Length,  aDivInput, 
                                                                                    aDivInput == null ? (byte)0 : (byte)aDivInput.Length ,
                                                                                    ref   aMacu, ref   aMaclenu);

             aMac = MarshalCopy(status, aMacu, aMaclenu);

             return status;

        } //public Status_t Cmd_SAM_ProximityCheck_Part1

        public Status_t Cmd_SAM_ProximityCheck_Part2(byte[] aData, out byte bPiccRetCode)
        {
             // Pre-set to 0 because it is passed by ref. The native call overwrites it with the
             // card return code.
             bPiccRetCode = 0;


             // No output array. The outcome is the status plus the single return-code byte.
             return  (Status_t)phhalHw_Sam_Cmd_SAM_ProximityCheck_Part2(ref m_DataParamsInt[0], aData,                                                                    
                                                                        aData == null ? (byte)0 : (byte)aData.Length,
                                                                        ref bPiccRetCode );

        } //public Status_t Cmd_SAM_ProximityCheck_Part2

        public Status_t Cmd_VCA_Select(byte bOption, byte bEncKeyNo , byte bEncKeyVer , byte bMacKeyNo, byte bMacKeyVer, byte[] aIID, byte[] aDivInput, out byte[] aResponse, out ushort wPiccRetCode)
        {
             aResponse = null;
             IntPtr aResponseu = IntPtr.Zero;
             ushort aResponselenu = 0;

             // Zeroed before the call for the same ref-argument reason. The native layer writes
             // the card return code into it.
             wPiccRetCode = 0;

             // aIID and aDivInput each get byte-cast lengths. The response buffer and the card
             // return code are filled in one native call.
             Status_t status = (Status_t)phhalHw_Sam_Cmd_VCA_Select(ref   m_DataParamsInt[0], bOption, bEncKeyNo, 
                                                                        bEncKeyVer,  bMacKeyNo, bMacKeyVer, aIID,
                                                                        aIID == null ? (byte)0 : (byte)aIID.Length,
                                                                        aDivInput, 
                                                                        aDivInput == null ? (byte)0: (byte)aDivInput.Length, 
                                                                        ref aResponseu, ref aResponselenu,
                                                                        ref wPiccRetCode); 

             aResponse = MarshalCopy(status, aResponseu, aResponselenu);

             return status;

        } //public Status_t Cmd_VCA_Select

        public Status_t Cmd_VCA_ProximityCheck(byte bOption , byte bKeyNo, byte bKeyVer , byte bNumOfRand, byte[] aDivInput, out byte[] aResponse)
        {
             aResponse = null;
             IntPtr aResponsePtru = IntPtr.Zero;
             ushort aResponselenu = 0;

             // bNumOfRand and the key bytes pass straight through. Only aDivInput has a derived
             // length.
             Status_t status = (Status_t)phhalHw_Sam_Cmd_VCA_ProximityCheck(ref   m_DataParamsInt[0], bOption, bKeyNo , bKeyVer, bNumOfRand, aDivInput, 
                                                                        aDivInput == null? (byte)0 : (byte)aDivInput.Length, ref   aResponsePtru, 
                                                                        ref   aResponselenu); 

             // The proximity-check response is rebuilt from the native buffer using the status.
             aResponse = MarshalCopy(status, aResponsePtru, aResponselenu);

             return status;

        } //public Status_t Cmd_VCA_ProximityCheck( )

        //SAM AV2 Wrapper commands

        //HAL Wrapper - AuthenticatePICC



        public Status_t Cmd_SAM_AuthenticatePICC_Part1(byte bOption , byte bKeyNo , byte bKeyVer , byte bAuthMode , byte[] aDivInput , byte bDivInputLen, byte[] aCardResponse , out byte[]  aSamResponse )
        {

           IntPtr aSamResponsePtru = IntPtr.Zero;
           ushort aSamResponselenu = 0;

           aSamResponse = null;
           // The length is computed through a byte cast and cast to byte again at the call, so the
           // value sent is the array length taken as a byte. A 40-byte response sends 40.
           ushort aCardResponseLen = aCardResponse != null ? (byte) aCardResponse.Length : (byte) 0;

           // The diversification length is the caller's bDivInputLen, not aDivInput's own length,
           // so the two must match.
           Status_t status = (Status_t)phhalHw_Sam_Cmd_SAM_AuthenticatePICC_Part1(ref m_DataParamsInt[0], bOption, bKeyNo, bKeyVer, bAuthMode, aDivInput, bDivInputLen, aCardResponse, (byte) aCardResponseLen, ref aSamResponsePtru, ref aSamResponselenu);
           aSamResponse = MarshalCopy(status, aSamResponsePtru, aSamResponselenu);

           return status;

        } //public Status_t Cmd_SAM_AuthenticatePICC_Part1


        /// <summary>
        /// Second step of the PICC authentication. The two capability outputs are fixed 6-byte
        /// buffers that the native call writes into directly, instead of a returned pointer.
        /// </summary>
        public Status_t Cmd_SAM_AuthenticatePICC_Part2(byte bPiccErrorCode , byte[] aCardResponse , out byte[] aPDcap2 , out byte[] aPCDcap2, out byte bStatusCode)
        {

            bStatusCode = 0;   
            // Preallocating both at 6 bytes fixes their size. The native function receives managed
            // arrays and fills them in place.
            aPCDcap2 = new byte[6];
            aPDcap2 = new byte[6];

            Status_t status = (Status_t)phhalHw_Sam_Cmd_SAM_AuthenticatePICC_Part2(ref  m_DataParamsInt[0], bPiccErrorCode, aCardResponse, aCardResponse!=null?(byte)aCardResponse.Length:(byte)0, aPDcap2, aPCDcap2, ref   bStatusCode);
            // The comparison is against a default-constructed Status_t. Only when the status
            // equals it does the code go on to check the card response length.
            if (status.Equals(new Status_t()))
            {
                if (aCardResponse != null)
                {
                    // With a matching status and a response whose length is not 32, both
                    // capability arrays become null. A 32-byte response keeps them. A null
                    // response, or any other status, also leaves the 6-byte arrays in place.
                    if (!aCardResponse.Length.Equals(32))
                    {
                        aPCDcap2 = null;
                        aPDcap2 = null;
                    }
                }
            }

            return status;


        }



        //SAM AV2 Wrapper commands

        //HAL Wrapper - DESFire_IsoAuthenticatePICC


        public Status_t Cmd_SAM_IsoAuthenticatePICC_Part1(byte bOption, byte bKeyNo, byte bKeyVer, byte[] aDivInput, byte bDivInputLen, byte[] aCardResponse, out byte[] aSamResponse)
        {
            IntPtr aSamResponsePtru = IntPtr.Zero;
            ushort aSamResponselenu = 0;
            aSamResponse = null;

            // Same byte-cast length handling as the AuthenticatePICC first step. A null card
            // response sends 0.
            ushort aCardResponseLen = aCardResponse != null ? (byte)aCardResponse.Length : (byte)0;
            // The caller's bDivInputLen goes with aDivInput, and the SAM response is copied out
            // through MarshalCopy.
            Status_t status = (Status_t)phhalHw_Sam_Cmd_SAM_IsoAuthenticatePICC_Part1(ref m_DataParamsInt[0], bOption, bKeyNo, bKeyVer, aDivInput, bDivInputLen, aCardResponse, (byte)aCardResponseLen, ref aSamResponsePtru, ref aSamResponselenu);
            aSamResponse = MarshalCopy(status, aSamResponsePtru, aSamResponselenu);

            return status;


        } //public Status_t Cmd_SAM_IsoAuthenticatePICC_Part1

        /// <summary>
        /// Second step of the ISO authentication. It sends only the card response and returns only
        /// the status.
        /// </summary>
        public Status_t Cmd_SAM_IsoAuthenticatePICC_Part2(byte[] aCardResponse)
        {

           // The length is stored in a ushort but recast to byte at the call, so only a byte-sized
           // value reaches the native side.
           ushort aCardResponseLen = aCardResponse != null ? (byte) aCardResponse.Length : (byte) 0;
           return (Status_t)phhalHw_Sam_Cmd_SAM_IsoAuthenticatePICC_Part2(ref  m_DataParamsInt[0], aCardResponse, (byte) aCardResponseLen);
        }

        //SAM AV2 Wrapper commands

        //HAL Wrapper - DESFire_ChangeKeyPICC

        public Status_t Cmd_SAM_ChangeKeyPICC(byte bCryptoMethod, byte bConfig, byte bKeySetNo , byte bDFKeyNo , byte bCurrKeyNo , byte bCurrKeyVer , byte bNewKeyNo , byte bNewKeyVer,
                                           byte []aDivInput , byte bDivInputLen , out byte [] aSamResponse)

        {
               // The SAM response starts null and is rebuilt from the native buffer after the
               // call.
               aSamResponse = null;
               IntPtr buffsamresponseu = IntPtr.Zero;
               ushort len = 0 ;

               // The diversification length is the caller's bDivInputLen, forwarded as given. All
               // key-number and version bytes pass through unchanged.
               Status_t status = (Status_t)phhalHw_Sam_Cmd_SAM_ChangeKeyPICC(ref   m_DataParamsInt[0], bCryptoMethod, bConfig, bKeySetNo, bDFKeyNo ,  
                                                           bCurrKeyNo, bCurrKeyVer, bNewKeyNo,  bNewKeyVer,  aDivInput, bDivInputLen,
                                                          ref   buffsamresponseu, ref   len); 
               
               aSamResponse = MarshalCopy(status, buffsamresponseu, len);
               return status;
        }// public Status_t Cmd_SAM_ChangeKeyPICC

        public Status_t Cmd_SAM_CreateTMFilePICC(byte bOption , byte bKeyNo , byte bKeyVer , byte bFileNo , byte bFileOption , byte[] aAccessRights , byte[] aTMIExclFileMap , byte bTMKeyOptions , byte bTSIGKeyNo , byte[] aDivInput , byte bDivInputLen , out byte[] aSamResponse)
        {

            aSamResponse = null;
            IntPtr buffsamresponseu = IntPtr.Zero;
            ushort len = 0 ;

            // aAccessRights and aTMIExclFileMap are passed with no lengths. bDivInputLen is again
            // caller-supplied.
            Status_t status = (Status_t)phhalHw_Sam_Cmd_SAM_CreateTMFilePICC(ref   m_DataParamsInt[0], bOption, bKeyNo , bKeyVer  ,bFileNo, bFileOption , aAccessRights , 
                                                                              aTMIExclFileMap , bTMKeyOptions , bTSIGKeyNo  ,aDivInput ,  bDivInputLen , 
                                                                              ref   buffsamresponseu , ref   len); 

            // The native response buffer is copied to the managed out array with the status.
            aSamResponse  = MarshalCopy(status, buffsamresponseu, len);
            return status;

        } //public Status_t Cmd_SAM_CreateTMFilePICC

        //HAL Wrapper - AuthenticatePICC

        public Status_t Cmd_DESFire_AuthenticatePICC(byte bOption, byte bISOMode, byte bDFKeyNo, byte bKeyNo, byte bKeyVer, byte[] aPCDcap2In, byte[] aDivInput, out byte[] aPDcap2, out byte[] aPCDcap2, out byte[] aPiccErrorCode)
        {
            // These two locals carry the capability input exactly as the native call will receive
            // it, after the special cases below.
            byte   aPCDcap2InLen  = 0;
            byte[] pPCDcap2In = null;

            // Fixed-size buffers that the native call fills in place: 6 bytes each for the two
            // capability sets and 2 bytes for the card error code.
            aPCDcap2 = new byte[6];
            aPDcap2 = new byte[6];
            aPiccErrorCode = new byte[2];

            // Three cases. A null input sends length 0 and no buffer. A single byte 0xFF sends
            // length 0xFF with no buffer. Any other array sends its byte-cast length and a copy.
            // For example, {0xFF} gives 0xFF with null, and {0xFF, 0x00} gives 2 with a 2-byte
            // copy.
            if (aPCDcap2In == null)
            {
                aPCDcap2InLen = 0;
                pPCDcap2In = null;
            }
            else
            {
                if (aPCDcap2In.Length.Equals(1) && aPCDcap2In[0].Equals(0xFF))
                {
                    aPCDcap2InLen = 0xFF;
                    pPCDcap2In = null;
                }
                else
                {
                    aPCDcap2InLen = (byte)aPCDcap2In.Length;
                    // A cloned array is passed, so anything written into that buffer during the
                    // call does not reach the caller's array.
                    pPCDcap2In = (byte[])aPCDcap2In.Clone();
                }
            }

            // The diversification length is derived from aDivInput here, and 0 for null. The three
            // preallocated outputs are filled directly.
            Status_t status = (Status_t)phhalHw_Sam_Cmd_DESFire_AuthenticatePICC(ref m_DataParamsInt[0], bOption, bISOMode, bDFKeyNo, bKeyNo, bKeyVer, aPCDcap2InLen, pPCDcap2In, aDivInput, aDivInput == null ? (byte)0 : (byte)aDivInput.Length, aPDcap2, aPCDcap2, aPiccErrorCode);
            // Any status other than a default-constructed Status_t clears both capability outputs.
            if (!status.Equals(new Status_t()))
            {
                aPCDcap2 = null;
                aPDcap2 = null;
            }

            // The error code is kept only for the DESFIRE_GEN status. With bISOMode 0 it is
            // trimmed to one byte, and with any other mode it stays at two bytes. Every other
            // status turns it into null.
            if (status.Equals(new Status_t(Error_CompCode.HAL, Error.DESFIRE_GEN)))
            {
                if (bISOMode.Equals(0))
                    Array.Resize<byte>(ref aPiccErrorCode, 1);
            }
            else
                aPiccErrorCode = null;

            // If bit 0x80 of bOption is clear, both capability outputs become null whatever the
            // status. For example, bOption 0x01 drops them, while 0x81 keeps them after a status
            // equal to the default-constructed one.
            if (!(bOption & 0x80).Equals(0x80))
            {
                aPCDcap2 = null;
                aPDcap2 = null;
            }

            return status;
        } //public Status_t Cmd_DESFire_AuthenticatePICC

        public Status_t Cmd_DESFire_ChangeKeyPICC(byte bCryptoMethod, byte bConfig, byte bKeySetNo, byte bDFKeyNo, byte bCurrKeyNo, byte bCurrKeyVer, byte bNewKeyNo, byte bNewKeyVer, byte[] aDivInput, out byte[] aPiccErrorCode)
        {

            // A 2-byte buffer for the card error code, filled in place by the native call.
            aPiccErrorCode = new byte[2];

            // The diversification length is derived from the array here, unlike
            // Cmd_SAM_ChangeKeyPICC, which takes a caller-supplied length.
            Status_t status = (Status_t)phhalHw_Sam_Cmd_DESFire_ChangeKeyPICC(ref m_DataParamsInt[0], bCryptoMethod, bConfig, bKeySetNo, bDFKeyNo, bCurrKeyNo, bCurrKeyVer, bNewKeyNo, bNewKeyVer, aDivInput, aDivInput == null ? (byte)0 : (byte)aDivInput.Length, aPiccErrorCode);

            // Only the DESFIRE_GEN status keeps the error code. bConfig 0 trims it to one byte,
            // and any other bConfig keeps two. Every other status returns null.
            if (status.Equals(new Status_t(Error_CompCode.HAL, Error.DESFIRE_GEN)))
            {
                if (bConfig.Equals(0))
                    Array.Resize<byte>(ref aPiccErrorCode, 1);
            }
            else
                aPiccErrorCode = null;

            return status;

        } //public Status_t Cmd_DESFire_ChangeKeyPICC

        //HAL Wrapper - DESFire_WriteX


        public Status_t Cmd_DESFire_WriteX(ushort wOption, byte bCryptoConfig, byte[] aData, out byte[] aPiccErrorCode)
        {

            //out parameter
            byte bResponseLen = 0;

            // A 2-byte buffer for the native error code. Its final size is set from bResponseLen
            // after the call.
            aPiccErrorCode = new byte[2];

            // The native call fills the error bytes and writes how many it produced into
            // bResponseLen.
            Status_t status = (Status_t)phhalHw_Sam_Cmd_DESFire_WriteX(ref m_DataParamsInt[0], wOption, bCryptoConfig, aData, aData == null ? (byte)0 : (byte)aData.Length, aPiccErrorCode, ref   bResponseLen);

                // With DESFIRE_GEN, the array is resized to bResponseLen. A value of 1 keeps one
                // byte, and 0 yields an empty array. Array.Resize pads with zeros when the size
                // grows past 2. Any other status gives null.
                if (status.Equals( new Status_t (Error_CompCode.HAL, Error.DESFIRE_GEN)))
                {
                Array.Resize<byte>(ref aPiccErrorCode, (int)bResponseLen);
                }
            else
                aPiccErrorCode = null;

            return status;
        } //public Status_t Cmd_DESFire_WriteX

        //HAL Wrapper - DESFire_ReadX

        public Status_t Cmd_DESFire_ReadX(ushort wOption, byte bCrypto, byte[] aAppData, out byte[] aResponse, out byte[] aPiccErrorCode)
        {
            //out parameter
            byte bPiccErrorCodeLen = 0;

            //out parameter
            IntPtr aResponsePtru = IntPtr.Zero;
            ushort aResponseLenu = 0;


            aPiccErrorCode = new byte[2];

            // One call returns both the read data, as a pointer and length, and the card error
            // code with its length.
            Status_t status = (Status_t)phhalHw_Sam_Cmd_DESFire_ReadX(ref   m_DataParamsInt[0], wOption, bCrypto, aAppData, aAppData == null ? (byte)0 : (byte)aAppData.Length, ref   aResponsePtru, ref   aResponseLenu, aPiccErrorCode, ref   bPiccErrorCodeLen);

            aResponse = null;

            // The response is built regardless of which status came back. MarshalCopy receives the
            // status to decide the result.
            aResponse = MarshalCopy(status, aResponsePtru, aResponseLenu);


            // As in Cmd_DESFire_WriteX, the error array is resized to the native-reported length
            // on DESFIRE_GEN, and set to null for every other status.
            if (status.Equals(new Status_t(Error_CompCode.HAL, Error.DESFIRE_GEN)))
                Array.Resize<byte>(ref aPiccErrorCode, (int)bPiccErrorCodeLen);
            else
                aPiccErrorCode = null;

            return status;
        } //public Status_t Cmd_DESFire_ReadX

        public Status_t Cmd_DESFire_CreateTMFilePICC(byte bOption, byte bISOMode, byte bKeyNo, byte bKeyVer, byte bFileNo, byte bFileOption, byte[] aAccessRights, byte[] aTMIExclFileMap, byte bTMKeyOptions, byte bTSIGKeyNo, byte[] aDivInput, out byte[] aPiccErrorCode)
        {
            //out parameter
            aPiccErrorCode = new byte[2];

            // aAccessRights and aTMIExclFileMap go without lengths. Only aDivInput's length is
            // derived, and it is 0 when null.
            Status_t status = (Status_t)phhalHw_Sam_Cmd_DESFire_CreateTMFilePICC(ref m_DataParamsInt[0], bOption, bISOMode, bKeyNo, bKeyVer, bFileNo, bFileOption, aAccessRights, aTMIExclFileMap, bTMKeyOptions, bTSIGKeyNo, aDivInput, aDivInput == null ? (byte)0 : (byte)aDivInput.Length, aPiccErrorCode);

            // Same trimming rule as Cmd_DESFire_AuthenticatePICC. On DESFIRE_GEN, bISOMode 0
            // leaves one error byte and other modes leave two. Every other status gives null.
            if (status.Equals(new Status_t(Error_CompCode.HAL, Error.DESFIRE_GEN)))
            {
                if (bISOMode.Equals(0))
                    Array.Resize<byte>(ref aPiccErrorCode, 1);
            }
            else
                aPiccErrorCode = null;

            return status;
        }
    } //public class Sam :  BraviNor.Hal.Generic
} //BraviNor.Hal
