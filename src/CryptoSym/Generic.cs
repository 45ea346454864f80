using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BraviNor.CryptoSym
{
    /// <summary>
    /// Base for all CryptoSym wrappers. Each subclass pins its own DataParams array into
    /// m_pDataParamsInt, and every call here passes that pinned address to native code.
    /// </summary>
    public abstract class Generic
    {
        #region CryptoSym Dll Import Functions

        /// <summary>
        /// Invalidate previously diversified key.
        /// </summary>
        /// <param name="pDataParams">Pointer to data structure</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_InvalidateKey(IntPtr pDataParams);

        /// <summary>
        /// Encrypt phrase using previously loaded key.
        /// </summary>
        /// <param name="pDataParams">Pointer to parameter structure</param>
        /// <param name="wOption">Selects the encrypt mode for the contained subcomponents</param>
        /// <param name="pPlainBuffer">Consecutive address space containing the plain phrase</param>
        /// <param name="nBufferLength">Length of plain phrase</param>
        /// <param name="pEncryptedBuffer">Pointer used to store the encrypted phrase</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_Encrypt(IntPtr pDataParams, 
            ushort wOption, byte[] pPlainBuffer, ushort nBufferLength, byte[] pEncryptedBuffer);

        /// <summary>
        /// Decrypt phrase using previously loaded key.
        /// </summary>
        /// <param name="pDataParams">Pointer to parameter structure</param>
        /// <param name="wOption">Selects the encrypt mode for the contained subcomponents</param>
        /// <param name="pEncryptedBuffer">Consecutive address space containing the encrypted phrase</param>
        /// <param name="wEncryptedBufferLength">Length of encrypted phrase</param>
        /// <param name="pPlainBuffer">Pointer used to store the plain phrase</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_Decrypt(IntPtr pDataParams, 
            ushort wOption, byte[] pEncryptedBuffer, ushort wEncryptedBufferLength, 
            byte[] pPlainBuffer);

        /// <summary>
        /// Calculate Message authentication Code using previously loaded key.
        /// </summary>
        /// <param name="pDataParams">Pointer to parameter structure</param>
        /// <param name="wOption">Selects the mac mode for the contained subcomponents</param>
        /// <param name="pData">Consecutive address space containing message data</param>
        /// <param name="wDataLength">Length of message data</param>
        /// <param name="pMac">Pointer used to store the Message authentication code</param>
        /// <param name="pMacLength">Pointer to receive the length of Message authentication code generated. </param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_CalculateMac(IntPtr pDataParams, ushort wOption, 
            byte[] pData, ushort wDataLength, byte[] pMac, ref byte pMacLength);

        /// <summary>
        /// This function sets an IV to be used for an upcoming encrypt and/or decrypt command.
        /// </summary>
        /// <param name="pDataParams">Pointer to data structure</param>
        /// <param name="pIV">IV  value to be used</param>
        /// <param name="bIVLength">IV length</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_LoadIv(IntPtr pDataParams,byte[] pIV, byte bIVLength);

        /// <summary>
        /// This function Load Nonce used for Ciphering.
        /// </summary>
        /// <param name="pDataParams">Pointer to data structure</param>
        /// <param name="bCipher">Cipher Value</param>
        /// <param name="pNonce">Nonce value to be used by CCM or CCM* cipher</param>
        /// <param name="bNonceLen">Length of the Valid Nonce value</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_LoadNonce(IntPtr pDataParams, 
            byte bCipher, byte[] pNonce, byte bNonceLen);

        /// <summary>
        /// This function is use to load the Additional_Data required for
        /// Authenticating all selected header fields. This Additional_Data is sent by
        /// Reader in advanced with expectation that it will  be only processed by selected 
        /// Cipher & MAC mode.
        /// </summary>
        /// <param name="pDataParams">Pointer to data structure</param>
        /// <param name="pAddData">Header data.</param>
        /// <param name="wAddData_Len">Length of Header data.</param>
        /// <returns>Status code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern UInt16 phCryptoSym_LoadAdditionalData(IntPtr pDataParams, 
            byte[] pAddData, UInt16 wAddData_Len);

        /// <summary>
        /// This function loads a key from key store which will be used for an upcoming enrypt,
        /// decrypt, mac and/or diversification operation.
        /// If key from key entry "wKeyNo" are mark as diversified,
        /// caller need to provide the diversification input using phCryptoSym_DiversifyKey()
        /// function prior to follow the current function.
        /// The diversified key will store in RAM shadow memory inside cryptoSym comp.
        /// </summary>
        /// <param name="pDataParams">Pointer to data structure</param>
        /// <param name="wKeyNo">An valid entry number of key store component</param>
        /// <param name="wKeyVersion">An valid key version for key selected in wKeyNo</param>
        /// <param name="wKeyType">Value indicating the key type</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_LoadKey(IntPtr pDataParams, 
            ushort wKeyNo, ushort wKeyVersion, ushort wKeyType);

        /// <summary>
        /// This function directly load Key to CryptoSym Memory
        /// </summary>
        /// <param name="pDataParams">Pointer to data structure</param>
        /// <param name="pKey">Pointer to a consecutive address space holding the new key</param>
        /// <param name="wKeyType">Value indicating the key type</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_LoadKeyDirect(IntPtr pDataParams, 
            byte[] pKey, ushort wKeyType);

        /// <summary>
        /// This function generate derived key using halStore diversification functions
        /// </summary>
        /// <param name="pDataParams">Pointer to data structure</param>
        /// <param name="wOption">Diversification option</param>
        /// <param name="wKeyNo">An valid entry number of key store component</param>
        /// <param name="wKeyVersion">Version of the key storing, used for storing multiple keys in a single key entry</param>
        /// <param name="pDivInput">Data used custom diversifaction of the session key</param>
        /// <param name="bLenDivInput">Length of bytes in DivInput</param>
        /// <param name="pDiversifiedKey">Derived Key</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_DiversifyKey(IntPtr pDataParams, 
            ushort wOption, ushort wKeyNo, ushort wKeyVersion, byte[] pDivInput,
            byte bLenDivInput, byte[] pDiversifiedKey);

        /// <summary>
        /// This function generate derived key using halStore diversification functions
        /// </summary>
        /// <param name="pDataParams">Pointer to data structure</param>
        /// <param name="wOption">Diversification option</param>
        /// <param name="pKey">Actual Key</param>
        /// <param name="wKeyType">Type of Key</param>
        /// <param name="pDivInput">Data used custom diversifaction of the session key</param>
        /// <param name="bLenDivInput">Length of bytes in DivInput</param>
        /// <param name="pDiversifiedKey">Derived Key</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_DiversifyDirectKey(IntPtr pDataParams, 
            ushort wOption, byte[] pKey, ushort wKeyType, byte[] pDivInput,
            byte bLenDivInput, byte[] pDiversifiedKey);

        /// <summary>
        /// This function apply the required bytes of padding to intended data
        /// </summary>
        /// <param name="bOption">Padding Method</param>
        /// <param name="pDataIn">Data</param>
        /// <param name="wDataInLength">Length of data</param>
        /// <param name="bBlockSize">Block Size</param>
        /// <param name="wDataOutBufSize">Size of the Output Buffer</param>
        /// <param name="pDataOut">Output Buffer</param>
        /// <param name="pDataOutLength">Length of the output data</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_ApplyPadding(byte bOption, byte[] pDataIn,
            ushort wDataInLength, byte bBlockSize, ushort wDataOutBufSize,
            byte[] pDataOut, ref ushort pDataOutLength);

        /// <summary>
        /// This function remove the padding bytes applied in the data
        /// </summary>
        /// <param name="bOption">Padding Method</param>
        /// <param name="pDataIn">Data</param>
        /// <param name="wDataInLength">Length of data</param>
        /// <param name="bBlockSize">Block Size</param>
        /// <param name="wDataOutBufSize">Size of the Output Buffer</param>
        /// <param name="pDataOut">Output Buffer</param>
        /// <param name="pDataOutLength">Length of the output data</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_RemovePadding(byte bOption, byte[] pDataIn,
            ushort wDataInLength, byte bBlockSize, ushort wDataOutBufSize,
            byte[] pDataOut, ref ushort pDataOutLength);

        /// <summary>
        /// This function configures cryptoSym component.
        /// </summary>
        /// <param name="pDataParams">Pointer to data structure</param>
        /// <param name="wConfig">CryptoSym component configuration option</param>
        /// <param name="wValue">Configuration value</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_SetConfig(IntPtr pDataParams, 
            ushort wConfig, ushort wValue);

        /// <summary>
        /// This function retrieves a configuration parameter from cryptoSym component..
        /// </summary>
        /// <param name="pDataParams">Pointer to the CryptoSym component comp data structure</param>
        /// <param name="wConfig">Specifies which cryptoSym component parameter is requested</param>
        /// <param name="pValue">Pointer to the return value</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_GetConfig(IntPtr pDataParams, 
            ushort wConfig, ref ushort pValue);

        /// <summary>
        /// This function sets an Authentication Tag used for Authenticating Encrypted Data
        /// using CCM or CCM* Cipher.
        /// </summary>
        /// <param name="pDataParams">Pointer to data structure</param>
        /// <param name="pTag">Authentication tag value. Set to empty to use auto generated value</param>
        /// <param name="bTag_Len">Length of authentication tag</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_SetAuthenticationTag(IntPtr pDataParams, 
            byte[] pTag, byte bTag_Len);

        /// <summary>
        /// This function retrieves Authentication Tag used for Authenticating Encrypted
        /// Data using CCM or CCM* Cipher.
        /// </summary>
        /// <param name="pDataParams">Pointer to data structure</param>
        /// <param name="pTag">Authentication tag value</param>
        /// <param name="pTag_Len">Length of authentication tag</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_GetAuthenticationTag(IntPtr pDataParams, 
            byte[] pTag, ref byte pTag_Len);

        /// <summary>
        /// The function retrieves informations related to the last error that happened in
        /// CryptoSym component
        /// </summary>
        /// <param name="pDataParams">Pointer to the CryptoSym component comp data structure</param>
        /// <param name="dwStatusMsgLen">Length of the status message.</param>
        /// <param name="pStatusMsg">Pointer to store the status message.</param>
        /// <param name="pStatusCode">Pointer to store the status code.</param>
        /// <returns>Status Code</returns>
        [DllImport(Dll.ObsariaRdLibDll)]
        private static extern ushort phCryptoSym_GetLastStatus(IntPtr pDataParams,
            ushort dwStatusMsgLen, byte[] pStatusMsg, ref int pStatusCode);

        #endregion

        #region Public Functions

        /// <summary>
        /// Invalidate previously diversified key.
        /// </summary>
        /// <returns>Status Code</returns>
        public Status_t InvalidateKey()
        {
            // Uses the pinned address, so the subclass must have been constructed and initialized.
            return (Status_t)phCryptoSym_InvalidateKey(m_pDataParams);
        }

        /// <summary>
        /// Encrypt phrase using previously loaded key.
        /// </summary>
        /// <param name="CipherMode">CryptoSym Encrypt Mode</param>
        /// <param name="Flags">Option to Switch On or Off Flags associated with Particular CipherMode</param>
        /// <param name="pPlainBuffer">Consecutive address space containing the plain phrase</param>
        /// <param name="pEncryptedBuffer">Pointer used to store the encrypted phrase</param>
        /// <returns>Status Code</returns>
        public Status_t Encrypt(CipherMode CipherMode, OptionFlags Flags, byte[] pPlainBuffer, out byte[] pEncryptedBuffer)
        {
            // The flag bits and the mode value are ORed into one option word, so they must not
            // overlap.
            ushort wOption = (ushort)((ushort)Flags | (ushort)CipherMode);
            // A null input becomes length 0; inputs longer than 65535 bytes wrap when cast to
            // ushort.
            ushort wBufferLength = (ushort)((pPlainBuffer == null) ? 0 : pPlainBuffer.Length);
            int iTag_Len = 0;
            pEncryptedBuffer = null;

            // Only CCM and CCM* with AUTH_TAG_AVAILABLE set append a tag, so only then is the tag
            // length read and added to the output size.
            if (((CipherMode == CipherMode.CCM) || (CipherMode == CipherMode.CCM_STAR)) &&
                (((ushort)Flags & (ushort)OptionFlags.AUTH_TAG_AVAILABLE).Equals((ushort)OptionFlags.AUTH_TAG_AVAILABLE)))
            {
                // On failure the method returns early and pEncryptedBuffer stays null.
                Status_t eStatus = GetConfig((ushort)Config.CCM_TAG_LENGTH, out iTag_Len);
                if (!eStatus.Error.Equals(Error_Gen.SUCCESS))
                    return eStatus;
            }
            //For Ciphering the Tag_Len Must be added to Cipher Buffer.
            pEncryptedBuffer = (pPlainBuffer == null) ? null : new byte[(pPlainBuffer.Length) + iTag_Len];
            // The output has room for the input plus the tag; for example, 32 bytes of plain data
            // with an 8-byte tag need a 40-byte buffer.
            return (Status_t)phCryptoSym_Encrypt(m_pDataParams, wOption, pPlainBuffer, wBufferLength, pEncryptedBuffer);
        }

        /// <summary>
        /// Decrypt phrase using previously loaded key.
        /// </summary>
        /// <param name="CipherMode">CryptoSym Decrypt Mode</param>
        /// <param name="Flags">Option to Switch On or Off Flags associated with Particular CipherMode</param>
        /// <param name="pEncryptedBuffer">Consecutive address space containing the encrypted phrase</param>
        /// <param name="pPlainBuffer">Pointer used to store the plain phrase</param>
        /// <returns>Status Code</returns>
        public Status_t Decrypt(CipherMode CipherMode, OptionFlags Flags, byte[] pEncryptedBuffer, out byte[] pPlainBuffer)
        {
            // Mirrors Encrypt, but subtracts the tag length from the output instead of adding it.
            Status_t eStatus;
            ushort wOption = (ushort)((ushort)Flags | (ushort)CipherMode);
            // A null input gives length 0 and a null output buffer.
            ushort wBufferLength = (ushort)((pEncryptedBuffer == null) ? 0 : pEncryptedBuffer.Length);
            int iTag_Len = 0;
            pPlainBuffer = null;

            // The tag is present only for CCM or CCM* with AUTH_TAG_AVAILABLE, so the trailing tag
            // bytes are dropped only in that case.
            if (((CipherMode == CipherMode.CCM) || (CipherMode == CipherMode.CCM_STAR)) &&
               (((ushort)Flags & (ushort)OptionFlags.AUTH_TAG_AVAILABLE).Equals((ushort)OptionFlags.AUTH_TAG_AVAILABLE)))
            {
                eStatus = GetConfig((ushort)Config.CCM_TAG_LENGTH, out iTag_Len);
                if (!eStatus.Error.Equals(Error_Gen.SUCCESS))
                    return eStatus;
            }
            // The output is first sized to the full ciphertext, then trimmed after a successful
            // call.
            pPlainBuffer = (pEncryptedBuffer == null) ? null : new byte[pEncryptedBuffer.Length];
            eStatus = (Status_t)phCryptoSym_Decrypt(m_pDataParams, wOption, pEncryptedBuffer, wBufferLength, pPlainBuffer);
            //For DeCiphering The Tag_Len is removed from the DeCipher Buffer.
            if (eStatus.Error.Equals(Error_Gen.SUCCESS))
                Array.Resize(ref pPlainBuffer, wBufferLength - iTag_Len);
            // On success the result length is the input minus the tag; for example, 40 bytes with
            // an 8-byte tag give 32 plain bytes.
            return eStatus;
        }

        /// <summary>
        /// Calculate Message authentication Code using previously loaded key.
        /// </summary>
        /// <param name="MacMode">CryptoSym Mac Mode</param>
        /// <param name="Flags">Option to Switch On or Off Flags associated with Particular MacMode</param>
        /// <param name="pData">Consecutive address space containing message data</param>
        /// <param name="pMac">Pointer used to store the Message authentication code</param>
        /// <returns>Status Code</returns>
        public Status_t CalculateMac(MacMode MacMode, OptionFlags Flags, byte[] pData, out byte[] pMac)
        {
            ushort wOption = (ushort)((ushort)Flags | (ushort)MacMode);
            ushort wBufferLength = (ushort)((pData == null) ? 0 : pData.Length);
            // MACs up to 16 bytes fit; the buffer is then cut to the length the native call
            // reports.
            pMac = new byte[16];
            byte bMacLength = 0;
            // The resize below runs whatever the status, so on failure pMac can end up empty.
            Status_t eStatus = (Status_t)phCryptoSym_CalculateMac(m_pDataParams, wOption, pData, wBufferLength, pMac, ref bMacLength);
            // Truncate the Unwanted bytes
            Array.Resize(ref pMac, bMacLength);
            return eStatus;
        }

        /// <summary>
        /// This function loads an IV to be used for an upcoming encrypt and/or decrypt command.
        /// </summary>
        /// <param name="pIV">IV value to be used</param>
        /// <returns>Status Code</returns>
        public Status_t LoadIv(byte[] pIV)
        {
            // A null IV is sent with length 0; the length is cast to a byte, so IVs longer than
            // 255 bytes wrap.
            return (Status_t)phCryptoSym_LoadIv(m_pDataParams, pIV, (byte)((pIV == null) ? 0 : pIV.Length));
        }

        /// <summary>
        /// This function Load Nonce used for Ciphering.
        /// </summary>
        /// <param name="bCipher">CCM or CCM* cipher (Constants.CRYPTOSYM_CIPHER_CCM_ / CRYPTOSYM_CIPHER_CCM_STAR)</param>
        /// <param name="aNonce">Nonce value to be used by CCM or CCM* cipher</param>
        /// <returns>Status Code</returns>
        public Status_t LoadNonce(byte bCipher, byte[] aNonce)
        {
            // The nonce length is cast to a byte, and a null nonce is sent with length 0.
            return (Status_t)phCryptoSym_LoadNonce(m_pDataParams, bCipher, aNonce, (byte)((aNonce == null) ? 0 : aNonce.Length));
        }

        /// <summary>
        /// This function is use to load the Additional_Data required for
        /// Authenticating all selected header fields. This Additional_Data is sent by
        /// Reader in advanced with expectation that it will  be only processed by selected 
        /// Cipher & MAC mode.
        /// </summary>
        /// <param name="aAddData">Header data.</param>
        /// <returns>Status Code</returns>
        public Status_t LoadAdditionalData(byte[] aAddData)
        {
            // The length is cast to ushort; null additional data is sent with length 0.
            return (Status_t)phCryptoSym_LoadAdditionalData(m_pDataParams, aAddData, (ushort)((aAddData == null) ? 0 : aAddData.Length));
        }

        /// <summary>
        /// This function loads a key from key store which will be used for an upcoming enrypt, decrypt, mac and/or diversification operation
        /// </summary>
        /// <param name="wKeyNo">An valid entry number of key store component</param>
        /// <param name="wKeyVersion">An valid key version for key selected in wKeyNo</param>
        /// <param name="wKeyType">Value indicating the key type</param>
        /// <returns>Status Code</returns>
        public Status_t LoadKey(int wKeyNo, int wKeyVersion, KeyType wKeyType)
        {
            // Key numbers and versions are truncated to 16 bits when cast.
            return (Status_t)phCryptoSym_LoadKey(m_pDataParams, (ushort)wKeyNo, (ushort)wKeyVersion, (ushort)wKeyType);
        }

        /// <summary>
        /// This function directly load Key to CryptoSym Memory
        /// </summary>
        /// <param name="pKey">Pointer to a consecutive address space holding the new key</param>
        /// <param name="wKeyType">Value indicating the key type</param>
        /// <returns>Status Code</returns>
        public Status_t LoadKeyDirect(byte[] pKey, KeyType wKeyType)
        {
            // No key length is passed; the native side takes the size from wKeyType.
            return (Status_t)phCryptoSym_LoadKeyDirect(m_pDataParams, pKey, (ushort)wKeyType);
        }

        /// <summary>
        /// This function generate derived key using halStore diversification functions
        /// </summary>
        /// <param name="wOption">Diversification option</param>
        /// <param name="wKeyNo">An valid entry number of key store component</param>
        /// <param name="wKeyVersion">Version of the key storing, used for storing multiple keys in a single key entry</param>
        /// <param name="pDivInput">Data used custom diversifaction of the session key</param>
        /// <param name="pDiversifiedKey">Derived Key</param>
        /// <returns>Status Code</returns>
        public Status_t DiversifyKey(DiversificationOption wOption, int wKeyNo, int wKeyVersion, byte[] pDivInput, out byte[] pDiversifiedKey)
        {
            // Room for keys up to 32 bytes; the buffer is trimmed to the component's current key
            // length on success.
            pDiversifiedKey = new byte[32];

            Status_t eStatus =
                (Status_t)phCryptoSym_DiversifyKey(m_pDataParams, (ushort)wOption, (ushort)wKeyNo, (ushort)wKeyVersion,
                pDivInput, (byte)((pDivInput == null) ? 0 : pDivInput.Length), pDiversifiedKey);

            if (eStatus.Equals(new Status_t()))
            {
                ushort wKeylength = 0;

                // The derived key size is read from the keylength config rather than returned by
                // the call, so it reflects the component state after diversification.
                Status_t eStatus1 = (Status_t)phCryptoSym_GetConfig(m_pDataParams, (ushort)Config.KEY_SIZE, ref wKeylength);
                // If reading the length fails, the full 32-byte buffer is returned even though
                // diversification succeeded.
                if (eStatus1.Equals(new Status_t()))
                    Array.Resize(ref pDiversifiedKey, wKeylength);
            }
            return eStatus;
        }

        /// <summary>
        /// This function generate derived key using halStore diversification functions
        /// </summary>
        /// <param name="wOption">Diversification option</param>
        /// <param name="pKey">Actual Key</param>
        /// <param name="wKeyType">Type of Key</param>
        /// <param name="pDivInput">Data used custom diversifaction of the session key</param>
        /// <param name="pDiversifiedKey">Derived Key</param>
        /// <returns>Status Code</returns>
        public Status_t DiversifyDirectKey(DiversificationOption wOption, byte[] pKey, KeyType wKeyType, byte[] pDivInput, out byte[] pDiversifiedKey)
        {
            // Same sizing as DiversifyKey: up to 32 bytes, then trimmed on success.
            pDiversifiedKey = new byte[32];

            Status_t eStatus =
                (Status_t)phCryptoSym_DiversifyDirectKey(m_pDataParams, (ushort)wOption, pKey, (ushort)wKeyType,
                pDivInput, (byte)((pDivInput == null) ? 0 : pDivInput.Length), pDiversifiedKey);

            if (eStatus.Equals(new Status_t()))
            {
                ushort wKeylength = 0;

                // The output length comes from the keylength config after the call.
                Status_t eStatus1 = (Status_t)phCryptoSym_GetConfig(m_pDataParams, (ushort)Config.KEY_SIZE, ref wKeylength);
                if (eStatus1.Equals(new Status_t()))
                    Array.Resize(ref pDiversifiedKey, wKeylength);
            }
            return eStatus;
        }

        /// <summary>
        /// This function apply the required bytes of padding to intended data
        /// </summary>
        /// <param name="bOption">Padding Method</param>
        /// <param name="pDataIn">Data</param>
        /// <param name="bBlockSize">Block Size</param>
        /// <param name="wDataOutBufSize">Size of the Output Buffer</param>
        /// <param name="pDataOut">Output Buffer</param>
        /// <returns>Status Code</returns>
        public Status_t ApplyPadding(PaddingMode bOption, byte[] pDataIn, byte bBlockSize, int wDataOutBufSize, out byte[] pDataOut)
        {
            ushort wDataOutLen = 0;

            // The caller sets the capacity, which must cover the input plus the largest padding
            // the mode can add; for example, 13 bytes with a 16-byte block need at least 16.
            pDataOut = new byte[wDataOutBufSize];

            // pDataIn must not be null, because its Length is read directly.
            Status_t eStatus = (Status_t)phCryptoSym_ApplyPadding((byte)bOption, pDataIn, (ushort)pDataIn.Length, bBlockSize,
                (ushort)wDataOutBufSize, pDataOut, ref wDataOutLen);

            // The trim runs even on failure, so the output is then as long as whatever length the
            // native call reported.
            Array.Resize(ref pDataOut, wDataOutLen);
            return eStatus;
        }

        /// <summary>
        /// This function remove the padding bytes applied in the data
        /// </summary>
        /// <param name="bOption">Padding Method</param>
        /// <param name="pDataIn">Data</param>
        /// <param name="bBlockSize">Block Size</param>
        /// <param name="wDataOutBufSize">Size of the Output Buffer</param>
        /// <param name="pDataOut">Output Buffer</param>
        /// <returns>Status Code</returns>
        public Status_t RemovePadding(PaddingMode bOption, byte[] pDataIn, byte bBlockSize, int wDataOutBufSize, out byte[] pDataOut)
        {
            ushort wDataOutLen = 0;

            // The capacity comes from the caller; the input length is usually enough.
            pDataOut = new byte[wDataOutBufSize];

            // A null pDataIn throws here, unlike the other wrappers, which pass null with length
            // 0.
            Status_t eStatus = (Status_t)phCryptoSym_RemovePadding((byte)bOption, pDataIn, (ushort)pDataIn.Length, bBlockSize,
                (ushort)wDataOutBufSize, pDataOut, ref wDataOutLen);

            Array.Resize(ref pDataOut, wDataOutLen);
            return eStatus;
        }

        /// <summary>
        /// This function configures cryptoSym component.
        /// </summary>
        /// <param name="wConfig">CryptoSym component configuration option</param>
        /// <param name="wValue">Configuration value</param>
        /// <returns>Status Code</returns>
        public Status_t SetConfig(int wConfig, int wValue)
        {
            // Both arguments are truncated to 16 bits.
            return (Status_t)phCryptoSym_SetConfig(m_pDataParams, (ushort)wConfig, (ushort)wValue);
        }

        /// <summary>
        /// This function sets an Authentication Tag used for Authenticating Encrypted Data
        /// using CCM or CCM* Cipher.
        /// </summary>
        /// <param name="aTag">Authentication tag value. Set to empty to use auto generated value</param>
        /// <returns>Status Code</returns>
        public Status_t SetAuthenticationTag(byte[] aTag)
        {
            return (Status_t)phCryptoSym_SetAuthenticationTag(m_pDataParams, aTag, (byte)((aTag == null) ? 0 : aTag.Length));
        }

        /// <summary>
        /// This function retrieves Authentication Tag used for Authenticating Encrypted
        /// Data using CCM or CCM* Cipher.
        /// </summary>
        /// <param name="aTag">Authentication tag value</param>
        /// <returns>Status Code</returns>
        public Status_t GetAuthenticationTag(out byte[] aTag)
        {
            byte pTag_Len = 0;
            // Tags up to 16 bytes fit; on failure the caller gets null rather than a buffer.
            aTag = new byte[16];
            Status_t eStatus = (Status_t)phCryptoSym_GetAuthenticationTag(m_pDataParams, aTag, ref pTag_Len);
            if (eStatus.Equals(new Status_t()))
            {
                Array.Resize(ref aTag, pTag_Len);
            }
            else
                aTag = null;
            return eStatus;
        }

        /// <summary>
        /// This function retrieves a configuration parameter from cryptoSym component..
        /// </summary>
        /// <param name="wConfig">Specifies which cryptoSym component parameter is requested</param>
        /// <param name="pValue">Pointer to the return value</param>
        /// <returns>Status Code</returns>
        public Status_t GetConfig(int wConfig, out int pValue)
        {
            Status_t eStatus;
            ushort wValue = 0;
            // The native value is unsigned 16-bit, so pValue always lies between 0 and 65535.
            eStatus = (Status_t)phCryptoSym_GetConfig(m_pDataParams, (ushort)wConfig, ref wValue);
            pValue = wValue;
            return eStatus;
        }

        /// <summary>
        /// Retrieves informations related to the last error that happened in CryptoSym component
        /// </summary>
        /// <param name="sStatusMsg">Status message.</param>
        /// <param name="dwStatusCode">Status code.</param>
        /// <returns>Status Code</returns>
        public Status_t GetLastStatus(out string sStatusMsg, out int dwStatusCode)
        {
            // Messages up to 500 bytes can be returned, including the terminating zero the scan
            // below looks for.
            byte[] pStatusMsg = new byte[500];
            dwStatusCode = 0;
            sStatusMsg = String.Empty;
            Status_t eStatus = (Status_t)phCryptoSym_GetLastStatus(m_pDataParams, (ushort)pStatusMsg.Length, pStatusMsg, ref dwStatusCode);

            if (eStatus.Equals(new Status_t()))
            {
                int iStringLength = 0;

                while (pStatusMsg[iStringLength] != 0) iStringLength++;

                // An empty message leaves sStatusMsg as String.Empty.
                if (iStringLength > 0)
                {
                    Array.Resize(ref pStatusMsg, iStringLength);
                    // Bytes are decoded as ASCII, so non-ASCII bytes turn into '?'.
                    sStatusMsg = Encoding.ASCII.GetString(pStatusMsg);
                }
            }
            return eStatus;
        }
        #endregion

        #region INTERNAL VARIABLES

        /// <summary>
        /// Handle of the pinned data parameter structure
        /// </summary>
        protected System.Runtime.InteropServices.GCHandle m_pDataParamsInt;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Pointer to the CryptoSym component comp data structure
        /// </summary>
        public IntPtr m_pDataParams
        {
            // AddrOfPinnedObject gives the address of the array's first element, which is the
            // struct itself, so it is only valid while the handle is allocated.
            get { return m_pDataParamsInt.AddrOfPinnedObject(); }
        }

        public abstract byte[] pKey
        {
            get;
        }

        public abstract byte[] pIV
        {
            get;
        }

        public abstract byte[] Additional_Data
        {
            get;
        }
        #endregion
    }
}
