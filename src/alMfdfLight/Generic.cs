namespace BraviNor.alMfdfLight
{
    using System;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// Generic class providing all phalMfdfLight functions
    /// </summary>
    public abstract class Generic
    {
    		/* Generic defines */    
        public const byte READ_BLOCK_LENGTH = (byte)(16U);

        public const byte WRITE_BLOCK_LENGTH = (byte)(4U);

        public const byte COMPWRITE_BLOCK_LENGTH = (byte)(16U);

        public const byte SIG_LENGTH = (byte)(56U);

        public const byte DES_BLOCK_SIZE = (byte)(8U);

        public const byte DES_KEY_LENGTH = (byte)(16U);
       
        /// <summary>
        /// pDataParamsInt
        /// </summary>
        protected GCHandle m_pDataParamsInt;
        
        /// <summary>
        /// Authenticate with key type ev2
        /// </summary>
        /// <param name="bFirstAuth">Disable rollback mechanism</param>
        /// <param name="wOption">Option for MSB Replacement and reader ID usage</param>
        /// <param name="wKeyNo">KeyNo on the VCPD of the selected file</param>
        /// <param name="wKeyVer">KeyVer on the VCPD of the selected file</param>
        /// <param name="bKeyNoCard">KeyNo which shall be used for authentication process</param>
        /// <param name="pDivInput">Diversification input</param>
        /// <param name="bPcdCapsIn">6 Bytes: PCD capability 0:configuration byte 0 1:configuration byte 1 2~5: configuration data</param>
        /// <param name="bPcdCapsOut">6 Bytes: PCD capability 0:configuration byte 0 1:configuration byte 1 2~5: configuration data</param>
        /// <param name="bPdCapsOut">6 Bytes: PD capability 0:configuration byte 0 1 1:configuration byte 1 2~5: configuration data</param>
        public Status_t AuthenticateEv2(
                    byte bFirstAuth, 
                    ushort wOption, 
                    ushort wKeyNo, 
                    ushort wKeyVer, 
                    byte bKeyNoCard, 
                    byte[] pDivInput, 
                    byte[] bPcdCapsIn,
                    out byte[] bPcdCapsOut,
                    out byte[] bPdCapsOut)
        {
            // Both capability outputs are 6 bytes, matching the SizeConst of the native
            // out-parameters.
            bPcdCapsOut = new byte [6];
            bPdCapsOut = new byte [6];
            // The lengths are computed from the arrays and cast to byte. A null array is sent with
            // length 0, and arrays longer than 255 bytes would wrap.
            return (Status_t)phalMfdfLight_AuthenticateEv2(this.m_pDataParams, bFirstAuth, wOption, wKeyNo, wKeyVer, bKeyNoCard, pDivInput, ((byte)((pDivInput == null) ? 0 : pDivInput.Length)), ((byte)((bPcdCapsIn == null) ? 0 : bPcdCapsIn.Length)), bPcdCapsIn, bPcdCapsOut, bPdCapsOut);
        }

        /// <summary>
        /// Activate or deactivate ISO 14443-4 standard.
        /// </summary>
        /// <param name="bOption">M+F DF selection</param>
        /// <param name="pData">Configuration parameter</param>
        public Status_t SetConfiguration(byte bOption, byte[] pData)
        {
            if ((pData != null))
            {
                // The configuration data is copied so the native call never receives the caller's
                // array. Its length is sent as a byte.
                byte[] tmpPData = new byte [pData.Length];
                pData.CopyTo(tmpPData, 0);
                return (Status_t)phalMfdfLight_SetConfiguration(this.m_pDataParams, bOption, tmpPData, ((byte)(tmpPData.Length)));
            }
            else
            {
                // A null pData is passed through as a null pointer with length 0.
                return (Status_t)phalMfdfLight_SetConfiguration(this.m_pDataParams, bOption, null, ((byte)(0)));
            }
        }

        /// <summary>
        /// This command directly reads out the manufacturing related data of the connected D
        /// </summary>
        /// <param name="pVerInfo">Version Information</param>
        public Status_t GetVersion(out byte[] pVerInfo)
        {
            Status_t wStatus, wStatus1;
            // 33 bytes matches the SizeConst in the native import. The native side writes into
            // this fixed buffer and reports the real length through configuration 0xA1.
            byte[] versionInfo = new byte [33];
            ushort verInfoSize = 0;
            ushort wSavedAddInfo = 0;
            // pVerInfo stays null when the native call fails.
            pVerInfo = null;
            // Configuration 0xA1 is read before the native call so the value it holds can be put
            // back afterwards, because the same configuration is read again below to learn the
            // response length.
            wStatus1 = this.GetConfig((ushort)CONFIG.PHAL_MFDFLIGHT_ADDITIONAL_INFO, ref wSavedAddInfo);
            wStatus = (Status_t)phalMfdfLight_GetVersion(this.m_pDataParams, versionInfo);
            if (wStatus.Equals(Error_Gen.SUCCESS))
            {
                // After a successful read, configuration 0xA1 holds the number of valid bytes in
                // versionInfo, so only that many bytes are copied out.
                wStatus1 = this.GetConfig((ushort)CONFIG.PHAL_MFDFLIGHT_ADDITIONAL_INFO, ref verInfoSize);
                pVerInfo = new byte [verInfoSize];
                Array.Copy(versionInfo, pVerInfo, verInfoSize);
            }
            // The saved 0xA1 value is restored whether or not the version read succeeded. The
            // status of this restore is not returned; only the GetVersion status is.
            wStatus1 = this.SetConfig((ushort)CONFIG.PHAL_MFDFLIGHT_ADDITIONAL_INFO, wSavedAddInfo);
            return wStatus;
        }

        /// <summary>
        /// Read the card UID
        /// </summary>
        /// <param name="pUid">Card UID</param>
        public Status_t GetCardUID(out byte[] pUid)   
        {
            // 10 bytes matches the SizeConst in the native import and is the largest UID this
            // buffer can hold.
            pUid = new byte[10];
            ushort tagUidLen = 0;
            Status_t wStatus = (Status_t)phalMfdfLight_GetCardUID(m_pDataParams, pUid);
            if (wStatus == new Status_t())
            {
                // After a successful UID read, configuration 0xA1 gives the UID length used to
                // trim the 10-byte buffer. For example, a length of 7 leaves the first 7 bytes.
                wStatus = this.GetConfig((ushort)CONFIG.PHAL_MFDFLIGHT_ADDITIONAL_INFO, ref tagUidLen);
            }
            // If the native call fails, tagUidLen is still 0, so pUid is resized to an empty array
            // rather than set to null.
            Array.Resize(ref pUid, tagUidLen);
            return wStatus;
        }

        /// <summary>
        /// Change a key
        /// </summary>
        /// <param name="wOption">Options for diversification and NoMasterKeyVersionCheck</param>
        /// <param name="wKeyNo">Number of the authentication key</param>
        /// <param name="wKeyVer">Version of the authentication key</param>
        /// <param name="wNewKeyNo">number of the new key (to be changed)</param>
        /// <param name="wNewKeyVer">version of the new key (to be changed)</param>
        /// <param name="bKeyNoCard">Number of the authentication key on the card</param>
        /// <param name="pDivInput">Diversification Input</param>
        public Status_t ChangeKey(
                    ushort wOption, 
                    ushort wKeyNo, 
                    ushort wKeyVer, 
                    ushort wNewKeyNo, 
                    ushort wNewKeyVer, 
                    byte bKeyNoCard, 
                    byte[] pDivInput)
        {
            // A null diversification input is sent with length 0. The length is cast to byte.
            return (Status_t)phalMfdfLight_ChangeKey(this.m_pDataParams, wOption, wKeyNo, wKeyVer, wNewKeyNo, wNewKeyVer, bKeyNoCard, pDivInput, ((byte)((pDivInput == null) ? 0 : pDivInput.Length)));
        }

        /// <summary>
        /// This command reads out the version of the selected key
        /// </summary>
        /// <param name="bKeyNo">Key number</param>
        /// <param name="bKeySetNo">Key set number</param>
        /// <param name="pResponse">Key Version</param>
        public Status_t GetKeyVersion(byte bKeyNo, byte bKeySetNo, out byte[] pResponse)
        {
            pResponse = new byte[16];
            byte recvLen = 0;
            Status_t wStatus = (Status_t)phalMfdfLight_GetKeyVersion(m_pDataParams, bKeyNo, bKeySetNo, pResponse, ref recvLen);
            // The 16-byte buffer is trimmed to the reported response length. recvLen starts at 0,
            // so a call that writes no length leaves an empty array.
            Array.Resize(ref pResponse, recvLen);
            return wStatus;
        }

        /// <summary>
        /// Create a new Transaction MAC file in MIM or in MFM
        /// </summary>
        /// <param name="bFileNo">File Number</param>
        /// <param name="bCommMode">Communication Mode</param>
        /// <param name="pAccessRights">Access rights</param>
        /// <param name="bTMKeyOption">Value of Transaction MAC _Input option</param>
        /// <param name="bTMKey">Transaction MAC key</param>
        /// <param name="wKeyNo">KeyNo for Dynamic Transaction MAC</param>
        /// <param name="bKeyVer">KeyVer for Dynamic Transaction MAC</param>
        /// <param name="aDivInput">Diversification Input</param>
        public Status_t CreateTransactionMacFile(
                    byte bFileNo, 
                    byte bCommMode, 
                    byte[] pAccessRights, 
                    byte bTMKeyOption, 
                    byte[] bTMKey, 
                    ushort wKeyNo, 
                    byte bKeyVer, 
                    byte[] aDivInput)
        {
            // Both bTMKey and pAccessRights are dereferenced without a null check, so passing null
            // throws NullReferenceException before any native call.
            byte[] tmpTMKey = new byte [bTMKey.Length];
            byte[] tmpAccessRights = new byte[pAccessRights.Length];
            
            bTMKey.CopyTo(tmpTMKey, 0);
            pAccessRights.CopyTo(tmpAccessRights, 0);

            return (Status_t)phalMfdfLight_CreateTransactionMacFile(this.m_pDataParams, bFileNo, bCommMode, tmpAccessRights, bTMKeyOption, tmpTMKey, wKeyNo, bKeyVer, aDivInput, ((byte)((aDivInput == null) ? 0 : aDivInput.Length)));
        }

        /// <summary>
        /// Overloaded function to create a new Transaction MAC file without Key Diversification
        /// </summary>
        /// <param name="bFileNo">File Number</param>
        /// <param name="bCommMode">Communication Mode</param>
        /// <param name="pAccessRights">Access rights</param>
        /// <param name="bTMKeyOption">Value of Transaction MAC _Input option</param>
        /// <param name="bTMKey">Transaction MAC key</param>
        /// <param name="bTMKeyVer">KeyVer for Static Transaction MAC</param>
        public Status_t CreateTransactionMacFile(
                    byte bFileNo,
                    byte bCommMode, 
                    byte[] pAccessRights, 
                    byte bTMKeyOption, 
                    byte[] bTMKey, 
                    byte bTMKeyVer)
        {                
			// This overload always passes key number 0 and no diversification input. The static
			// key version goes in the key-version slot.
			return this.CreateTransactionMacFile(bFileNo, bCommMode, pAccessRights, bTMKeyOption, bTMKey, 0, bTMKeyVer, null);
		}

        /// <summary>
        /// Permanently delete the file and the related data file depending on communication mode
        /// </summary>
        /// <param name="bFileNo">File Number</param>
        public Status_t DeleteFile(byte bFileNo)
        {
            return (Status_t)phalMfdfLight_DeleteFile(m_pDataParams, bFileNo);
        }

        /// <summary>
        /// Get existed primary file ID file list
        /// </summary>
        /// <param name="pFid">File list</param>
        public Status_t GetFileIDs(out byte[] pFid)
        {
            byte bNoFIDs = 0;
            // 32 bytes matches the SizeConst of the native import.
            pFid = new byte [32];
            Status_t wStatus = (Status_t)phalMfdfLight_GetFileIDs(m_pDataParams, pFid, ref bNoFIDs);
            // bNoFIDs is used directly as a byte length here, one byte per file ID. On failure it
            // is usually still 0, which leaves an empty array.
            Array.Resize(ref pFid, bNoFIDs);
            return wStatus;
        }

        /// <summary>
        /// Get existed ISO file ID list
        /// </summary>
        /// <param name="pFidBuffer">Return existed file ID list (SFIDs + DF-Names)</param>
        public Status_t GetISOFileIDs(out byte[] pFidBuffer)
        {
            byte bNumFIDs = 0;
            // 64 bytes matches the SizeConst of the native import.
            pFidBuffer = new byte[64];
            Status_t wStatus = (Status_t)phalMfdfLight_GetISOFileIDs(m_pDataParams, pFidBuffer, ref bNumFIDs);
            // The native call returns a count of IDs, not of bytes. Each ID takes two bytes, so
            // the buffer is trimmed to count × 2. For example, 5 IDs leave 10 bytes. The 64-byte
            // buffer allows at most 32 such IDs.
            Array.Resize(ref pFidBuffer, bNumFIDs * 2);
            return wStatus;
        }

        /// <summary>
        /// Returns the settings of the specified file
        /// </summary>
        /// <param name="bFileNo">File number</param>
        /// <param name="pFSBuffer">Buffer holding the settings</param>
        public Status_t GetFileSettings(byte bFileNo, out byte[] pFSBuffer)
        {
            byte bFsBufferLen = 0;
            pFSBuffer = new byte[35];
            Status_t wStatus = (Status_t)phalMfdfLight_GetFileSettings(this.m_pDataParams, bFileNo, pFSBuffer, ref bFsBufferLen);
            // The 35-byte buffer is trimmed to the length the native call reports. It becomes
            // empty if no length is written back.
            Array.Resize(ref pFSBuffer, bFsBufferLen);
            return wStatus;
        }
       
        /// <summary>
        /// Change the settings of the existed primary file
        /// </summary>
        /// <param name="bCommMode">Communication setting with Denote that the command is MACed</param>
        /// <param name="bFileNo">File number</param>
        /// <param name="bFileOption">Denote the others of Option handling</param>
        /// <param name="pAccessRights">Access Rights</param>
        /// <param name="bTmcLimitLen">length of limit value</param>
        /// <param name="pTmcLimit">Dynamic TMC limit value</param>
        public Status_t ChangeFileSettings(byte bCommMode, byte bFileNo, byte bFileOption, byte[] pAccessRights, byte bTmcLimitLen, byte[] pTmcLimit)
        {
            // The four branches cover every null combination. An array is copied only when it is
            // non-null, and a null array is passed to the native call as null.
            if (pAccessRights == null && pTmcLimit == null)
            {
                return (Status_t)phalMfdfLight_ChangeFileSettings(this.m_pDataParams, bCommMode, bFileNo, bFileOption, null, 0, null);
            }
            else if(pAccessRights == null)
            {
                byte[] tmpTmcLimit = new byte[pTmcLimit.Length];
                pTmcLimit.CopyTo(tmpTmcLimit, 0);
                // bTmcLimitLen is taken from the caller, not from pTmcLimit.Length, so the two
                // must agree.
                return (Status_t)phalMfdfLight_ChangeFileSettings(this.m_pDataParams, bCommMode, bFileNo, bFileOption, null, bTmcLimitLen, tmpTmcLimit); 
            }
            else if(pTmcLimit == null)
            {
                byte[] tmpAccessRights = new byte[pAccessRights.Length];
                pAccessRights.CopyTo(tmpAccessRights, 0);
                // bTmcLimitLen is passed through unchanged even though no limit data is sent.
                // Callers are expected to pass 0 in that case.
                return (Status_t)phalMfdfLight_ChangeFileSettings(this.m_pDataParams, bCommMode, bFileNo, bFileOption, tmpAccessRights, bTmcLimitLen, null); 
            }
            else
            {
                byte[] tmpAccessRights = new byte[pAccessRights.Length];
                byte[] tmpTmcLimit = new byte[pTmcLimit.Length];
                pAccessRights.CopyTo(tmpAccessRights, 0);
                pTmcLimit.CopyTo(tmpTmcLimit, 0);
                return (Status_t)phalMfdfLight_ChangeFileSettings(this.m_pDataParams, bCommMode, bFileNo, bFileOption, tmpAccessRights, bTmcLimitLen, pTmcLimit);
            }
        }

        /// <summary>
        /// Overloaded function to Change the settings of the existed ISO file...
        /// Selects the file specified by bFileNo as active file
        /// </summary>
        /// <param name="bCommMode">Communication setting with Denote that the command is MACed</param>
        /// <param name="bMfm">Selects the file specified by bFileNo as active file</param>
        /// <param name="bFileNo">File number</param>
        /// <param name="bFileOption">Denote the others of Option handling</param>
        /// <param name="pAccessRights">Access Rights</param>
        /// <param name="bTmcLimitLen">length of limit value</param>
        /// <param name="pTmcLimit">Dynamic TMC limit value</param>
        public Status_t ChangeFileSettings(byte bCommMode, byte bMfm, byte bFileNo, byte bFileOption, byte[] pAccessRights, byte bTmcLimitLen, byte[] pTmcLimit)
        {
            if (bMfm == 1)
            {
                // When bMfm is 1, bit 0 of the communication mode is forced on before delegating.
                // Other bMfm values leave bCommMode unchanged.
                bCommMode |= 0x01;
            }
            return this.ChangeFileSettings(bCommMode, bFileNo, bFileOption, pAccessRights, bTmcLimitLen, pTmcLimit);
        }

        /// <summary>
        /// Permanently reads user defined data from a Standard or Backup Data File.
        /// </summary>
        /// <param name="bOption">Options for Read Data: 
        ///                                 PH_EXCHANGE_DEFAULT : Only Status part of the command is applied 
        ///                                 PH_EXCHANGE_LEAVE_BUFFER_BIT : Any buffer control for ImBuilding the frame will be left
        ///                                 PH_NEXCHANGE_FIRST_FRAME : This part of the command is done before actual transfer
        ///                                 PH_EXCHANGE_LAST_FRAME : This part of the command is done after the actual transfer
        ///        </param>
        /// <param name="bIns">Instruction to execute, Possible commands FULL command is : 0xAD, CMD + ADDITIONAL_FRAME: 0xAF</param>
        /// <param name="bFileNo">File Number of the file to read data from.</param>
        /// <param name="pOffset">Offset. A 3-byte unsigned offset within the file where the read operation is supposed to start. If no offset is given, the read operation will be started at the beginning of the file.</param>
        /// <param name="pLength">Amount of Bytes to read. A 3-byte unsigned value representing the number of bytes to read from the specified offset. There are 2 special cases:
        ///                                 If the given number of bytes is 0, all data within the file starting from the specified offset and reaching to the end of file will be retrieved.
        ///                                 If no length is specified, all data from the given offset to the end of file will be read.> 
        ///        </param>
        /// <param name="pRxdata">Data read</param>
        public Status_t ReadData(
                    byte bOption, 
                    byte bIns, 
                    byte bFileNo,
                    byte[] pOffset, 
                    byte[] pLength,
                    out byte[] pRxdata)
        {
            // pRxdataInt starts at IntPtr.Zero. If the call reports a length of 0, the pointer is
            // never dereferenced.
            IntPtr pRxdataInt = IntPtr.Zero;
            ushort RxDataLen = 0;
            Status_t wStatus = (Status_t)phalMfdfLight_ReadData(this.m_pDataParams, bOption, bIns, bFileNo, pOffset, pLength, ref pRxdataInt, ref RxDataLen);
            // The native side returns a pointer into memory it owns, together with a length. The
            // bytes are copied into a managed array at once, so the caller never holds the native
            // pointer. A zero length gives null, not an empty array.
            if (RxDataLen != 0)
            {
                pRxdata = new byte[RxDataLen];
                Marshal.Copy(pRxdataInt, pRxdata, 0, RxDataLen);
            }
            else
            {
                pRxdata = null;
            }
            return wStatus; 
        }

        /// <summary>
        /// Writes byte string into a std/backup data file
        /// </summary>
        /// <param name="bOption">Options for Write Data: 
        ///                             PH_EXCHANGE_DEFAULT : Only Status part of the command is applied 
        ///                             PH_EXCHANGE_LEAVE_BUFFER_BIT : Any buffer control for ImBuilding the frame will be left
        ///                             PH_NEXCHANGE_FIRST_FRAME : This part of the command is done before actual transfer
        ///                             PH_EXCHANGE_LAST_FRAME : This part of the command is done after the actual transfer
        ///        </param>
        /// <param name="bIns">Instruction to execute, Possible commands FULL command is : 0xA0, CMD + ADDITIONAL_FRAME: 0xAF</param>
        /// <param name="bFileNo">File Number of file to write data to.</param>
        /// <param name="pOffset">A 3-byte value representing the offset from start of the file. By default,
        ///                             the write operation is started at the beginning of the file
        ///                             (= Offset Zero). As an option, the data to write can be placed anywhere
        ///                             within the file by specifiing an offset to this function</param>
        /// <param name="pTxData">Holds all data that is to be written</param>
        /// <param name="pTxDataLen">The number of bytes to write to the given file.</param>
        public Status_t WriteData(
                    byte bOption, 
                    byte bIns, 
                    byte bFileNo, 
                    byte[] pOffset, 
                    byte[] pTxData,
                    byte[] pTxDataLen)
        {
            // Each input array is copied only when non-null, and null inputs reach the native call
            // as null pointers. Offset and length are declared as 3-byte arrays in the import.
            byte[] TxData = null;
            byte[] tmpOffset = null;
            byte[] tmpTxDataLen = null;
            
            if (pTxData != null)
            {
                TxData = new byte[pTxData.Length];
                pTxData.CopyTo(TxData, 0);
            }
            if (pOffset != null)
            {
                tmpOffset = new byte[pOffset.Length];
                pOffset.CopyTo(tmpOffset, 0);
            }
            if (pTxDataLen != null)
            {
                tmpTxDataLen = new byte[pTxDataLen.Length];
                pTxDataLen.CopyTo(tmpTxDataLen, 0);
            }
            else
            {
                tmpTxDataLen = null;
            }
            return (Status_t)phalMfdfLight_WriteData(this.m_pDataParams, bOption, bIns, bFileNo, tmpOffset, TxData, tmpTxDataLen);
        }

        /// <summary>
        /// Reads the actual content of the value file referenced by bFileNo
        /// </summary>
        /// <param name="bCommOption">Communication mode that shall be applied for the command execution</param>
        /// <param name="bFileNo">File no. of the value file</param>
        /// <param name="pValue">Variable that will receive the value of the value file</param>
        public Status_t GetValue(byte bCommOption, byte bFileNo, out byte[] pValue)
        {
            // The value is returned in a 4-byte buffer, matching the SizeConst of the native
            // parameter. Its byte order is decided by the native library.
            pValue = new byte[4];
            return (Status_t)phalMfdfLight_GetValue(this.m_pDataParams, bCommOption, bFileNo, pValue);
        }

        /// <summary>
        /// Increases the value of the specified value file by the amount given in pValue
        /// </summary>
        /// <param name="bCommOption">Communication mode that shall be applied for the command execution</param>
        /// <param name="bFileNo">File no. of the value file</param>
        /// <param name="pValue">Amount of credit to consider</param>
        public Status_t Credit(byte bCommOption, byte bFileNo, byte[] pValue)
        {
            // A null amount is passed as a null pointer. A non-null amount is copied first. The
            // import expects 4 bytes.
            if (pValue == null)
            {
                return (Status_t)phalMfdfLight_Credit(this.m_pDataParams, bCommOption, bFileNo, null);
            }
            else
            {
                byte[] tmpValue = new byte[pValue.Length];
                pValue.CopyTo(tmpValue, 0);
                return (Status_t)phalMfdfLight_Credit(this.m_pDataParams, bCommOption, bFileNo, tmpValue);
            }
        }

        /// <summary>
        /// Decreases the value of the specified value file by the amount given in pValue
        /// </summary>
        /// <param name="bCommOption">Communication mode that shall be applied for the command execution</param>
        /// <param name="bFileNo">File no. of the value file</param>
        /// <param name="pValue">Amount of credit to consider</param>
        public Status_t Debit(byte bCommOption, byte bFileNo, byte[] pValue)
                {
            // Same rule as Credit: null is passed through, and anything else is copied and must
            // hold the 4 bytes the import expects.
            if (pValue == null)
            {
                return (Status_t)phalMfdfLight_Debit(this.m_pDataParams, bCommOption, bFileNo, null);
            }
            else
            {
                byte[] tmpValue = new byte[pValue.Length];
                pValue.CopyTo(tmpValue, 0);
                return (Status_t)phalMfdfLight_Debit(this.m_pDataParams, bCommOption, bFileNo, tmpValue);
            }
        }

        /// <summary>
        /// Increases the values of the value file by the given amount but clamps the value 
        /// if the TMmax value is reached
        /// </summary>
        /// <param name="bCommOption">Communication mode that shall be applied for the command execution</param>
        /// <param name="bFileNo">File no. of the value file</param>
        /// <param name="pValue">Amount of credit to consider</param>
        public Status_t LimitedCredit(byte bCommOption, byte bFileNo, byte[] pValue)
        {
            // Same rule as Credit: null is passed through, and anything else is copied and must
            // hold the 4 bytes the import expects.
            if (pValue == null)
            {
                return (Status_t)phalMfdfLight_LimitedCredit(this.m_pDataParams, bCommOption, bFileNo, null);
            }
            else
            {
                byte[] tmpValue = new byte[pValue.Length];
                pValue.CopyTo(tmpValue, 0);
                return (Status_t)phalMfdfLight_LimitedCredit(this.m_pDataParams, bCommOption, bFileNo, tmpValue);
            }
        }

        /// <summary>
        /// Permanently writes a data record to a cyclic record file
        /// </summary>
        /// <param name="bCommOption">Options for Write Record: 
        ///                             PH_EXCHANGE_DEFAULT : Only Status part of the command is applied 
        ///                             PH_EXCHANGE_LEAVE_BUFFER_BIT : Any buffer control for ImBuilding the frame will be left
        ///                             PH_NEXCHANGE_FIRST_FRAME : This part of the command is done before actual transfer
        ///                             PH_EXCHANGE_LAST_FRAME : This part of the command is done after the actual transfer</param>
        /// <param name="bIns">Instruction to execute, Possible commands FULL command is : 0x3B, CMD + ADDITIONAL_FRAME: 0xBF</param>
        /// <param name="bFileNo">File number of the cyclic record file to write data to.</param>
        /// <param name="pOffset">Offset. A 3-byte unsigned offset relative to the beginning of the record data containaing in the file where the write operation is supposed to start</param>
        /// <param name="pData">Record data</param>
        /// <param name="pDataLen">Amount of Bytes to write. A 3-byte unsigned value representing the number of bytes to write to the specified offset. If no length is specified, the complete record data will be written</param>
        public Status_t WriteRecord(
                    byte bCommOption, 
                    byte bIns, 
                    byte bFileNo, 
                    byte[] pOffset, 
                    byte[] pData, 
                    byte[] pDataLen)
        {
            // If pData is null, nothing is copied and pDataLen is still forwarded as given.
            if (pData == null)
            {
                return (Status_t)phalMfdfLight_WriteRecord(this.m_pDataParams, bCommOption, bIns, bFileNo, pOffset, null, pDataLen);
            }
            else if (pDataLen == null)
            {
                return (Status_t)phalMfdfLight_WriteRecord(this.m_pDataParams, bCommOption, bIns, bFileNo, pOffset, pData, null);
            }
            else
            {
                byte[] tmpData = new byte[pData.Length];
                pData.CopyTo(tmpData, 0);
                return (Status_t)phalMfdfLight_WriteRecord(this.m_pDataParams, bCommOption, bIns, bFileNo, pOffset, tmpData, pDataLen);
            }
        }

        /// <summary>
        /// Reads data records from either a linear or cyclic record file
        /// </summary>
        /// <param name="bCommOption">Options for Read Records: 
        ///                                 PH_EXCHANGE_DEFAULT : Only Status part of the command is applied 
        ///                                 PH_EXCHANGE_LEAVE_BUFFER_BIT : Any buffer control for ImBuilding the frame will be left
        ///                                 PH_NEXCHANGE_FIRST_FRAME : This part of the command is done before actual transfer
        ///                                 PH_EXCHANGE_LAST_FRAME : This part of the command is done after the actual transfer</param>
        /// <param name="bIns">Instruction to execute, Possible commands FULL command is : 0xBB, CMD + ADDITIONAL_FRAME: 0xBF</param>
        /// <param name="bFileId">File Number of the file to read data from.</param>
        /// <param name="pRecNo">Record no. Selects the index of the record that shall be read first in case of a linear record file. Currently the PN512 does not support the use of loop
        ///                                 indexes for cyclic record files. This functionality may be added in future releases.
        ///                                 If omitted, the index is automatically set to the first record beginning with the first record (= 0x000000).
        ///                                 The length of the parameter shall be 3 byte</param>
        /// <param name="pRecCount">No. of records. Number of records to read. If given as zero, all records starting at the specified record number will be read</param>
        /// <param name="pRecSize">Size of each record in bytes</param>
        /// <param name="pRxdata">Record</param>
        public Status_t ReadRecords(
                    byte bCommOption, 
                    byte bIns, 
                    byte bFileId, 
                    byte[] pRecNo, 
                    byte[] pRecCount, 
                    byte[] pRecSize, 
                    out byte[] pRxdata)
        {
            IntPtr pRxdataInt = IntPtr.Zero;
            ushort RxDataLen = 0;
            Status_t wStatus = (Status_t)phalMfdfLight_ReadRecords(this.m_pDataParams, bCommOption, bIns, bFileId, pRecNo, pRecCount, pRecSize, ref pRxdataInt, ref RxDataLen);
            // Same handling as ReadData: the native buffer is copied out only when a non-zero
            // length is reported, and otherwise the output is null.
            if (RxDataLen != 0)
            {
                pRxdata = new byte[RxDataLen];
                Marshal.Copy(pRxdataInt, pRxdata, 0, RxDataLen);
            }
            else
            {
                pRxdata = null;
            }
            return wStatus; 
        }

        /// <summary>
        /// Permanently updates a specified bytes of a specified Record of a record file
        /// </summary>
        /// <param name="bCommOption">Communication mode that shall be applied for the command execution</param>
        /// <param name="bIns">Instruction</param>
        /// <param name="bFileNo">File number of the cyclic record file to write data to.</param>
        /// <param name="pRecNo">Record no. Selects the index of the record that shall be updated first in case of a linear record file. Currently the PN512 does not support the use of loop
        ///                             indexes for cyclic record files. This functionality may be added in future releases.
        ///                             If omitted, the index is automatically set to the first record beginning with the first record (= 0x000000). 
        ///                             The length of the parameter shall be 3 byte</param>
        /// <param name="pOffset">Offset. A 3-byte unsigned offset within the file record where the write operation is supposed to start.</param>
        /// <param name="pData">Data that to be written to the Record</param>
        /// <param name="pDataLen">Amount of Bytes to write. A 3-byte unsigned value representing the number of bytes to write to the specified offset.</param>
        public Status_t UpdateRecord(
                    byte bCommOption, 
                    byte bIns, 
                    byte bFileNo,
                    byte[] pRecNo, 
                    byte[] pOffset, 
                    byte[] pData, 
                    byte[] pDataLen)
        {
            // The first two branches follow the same rules as WriteRecord. The last two differ
            // only in whether pRecNo is sent as null.
            if (pData == null)
            {
                return (Status_t)phalMfdfLight_UpdateRecord(this.m_pDataParams, bCommOption, bIns, bFileNo, pRecNo, pOffset, null, pDataLen);
            }
            else if (pDataLen == null)
            {
                return (Status_t)phalMfdfLight_UpdateRecord(this.m_pDataParams, bCommOption, bIns, bFileNo, pRecNo, pOffset, pData, null);
            }
            else if (pRecNo == null)
            {
                byte[] tmpData = new byte[pData.Length];
                pData.CopyTo(tmpData, 0);
                return (Status_t)phalMfdfLight_UpdateRecord(this.m_pDataParams, bCommOption, bIns, bFileNo, null, pOffset, tmpData, pDataLen);
            }
            else
            {
                byte[] tmpData = new byte[pData.Length];
                pData.CopyTo(tmpData, 0);
                return (Status_t)phalMfdfLight_UpdateRecord(this.m_pDataParams, bCommOption, bIns, bFileNo, pRecNo, pOffset, tmpData, pDataLen);
            }
        }

        /// <summary>
        /// Permanently clears (deletes) all records within the specified record file
        /// </summary>
        /// <param name="bFileNo">File number of cyclic record file to clear.</param>
        public Status_t ClearRecordFile(byte bFileNo)
        {
            return (Status_t)phalMfdfLight_ClearRecordFile(this.m_pDataParams, bFileNo);
        }


        /// <summary>
        /// Permanently commits pending transaction in the selected PICC/MF
        /// </summary>
        /// <param name="bOption">Option for Commit Transaction</param>
        /// <param name="bTMC">Transaction Mac Counter, output only if the option is 0x01</param>
        /// <param name="bTMAC">Transaction MAC, output only if the option is 0x01</param>
        public Status_t CommitTransaction(byte bOption, out byte[] bTMC, out byte[] bTMAC)
        {
            // 4 and 8 bytes match the SizeConst values of the native TMC and TMV parameters.
            bTMC = new byte[4];
            bTMAC = new byte[8];
            Status_t wStatus = (Status_t)phalMfdfLight_CommitTransaction(this.m_pDataParams, bOption, bTMC, bTMAC);
            // The TMC and TMAC are only meaningful when bit 0 of bOption is set. Otherwise both
            // outputs are replaced with null, even though the buffers were passed to the native
            // call.
            if ((bOption & 0x01) == 0)
            {
                bTMC = null;
                bTMAC = null;
            }
            return wStatus;
        }

        /// <summary>
        /// Discards pending transaction
        /// </summary>
        public Status_t AbortTransaction()
        {
            return (Status_t)phalMfdfLight_AbortTransaction(m_pDataParams);
        }

        /// <summary>
        /// Permanenty commit the pending reader ID in the selected Mifare_Plus card/MF
        /// </summary>
        /// <param name="bTMRI">Transaction MAC reader ID</param>
        /// <param name="bEncTMRI">ENCTMRI Output</param>
        public Status_t CommitReaderID(byte[] bTMRI, out byte[] bEncTMRI)
        {
            Status_t wStatus = null;
            Status_t wStatus1;
            // 16 bytes matches the SizeConst of the native out-buffer. Only the first wEncTMRILen
            // bytes are handed back.
            byte[] encTMRI = new byte[16];
            ushort wEncTMRILen = 0;
            ushort oldCfg = 0;
            // The current 0xA1 value is saved because after a successful commit the same
            // configuration reports how many encrypted reader-ID bytes came back. It is restored
            // below.
            wStatus1 = this.GetConfig((ushort)CONFIG.PHAL_MFDFLIGHT_ADDITIONAL_INFO, ref oldCfg);
            wStatus = (Status_t)phalMfdfLight_CommitReaderID(this.m_pDataParams, bTMRI, encTMRI);
            if (wStatus.Equals(Error_Gen.SUCCESS))
            {
                // A value of 0 here means no encrypted TMRI was returned, so bEncTMRI is set to
                // null rather than to an empty array.
                wStatus1 = this.GetConfig((ushort)CONFIG.PHAL_MFDFLIGHT_ADDITIONAL_INFO, ref wEncTMRILen);
                if (wEncTMRILen.Equals((ushort)0x00))
                {
                    bEncTMRI = null;
                }
                else
                {
                    bEncTMRI = new byte[wEncTMRILen];
                    Array.Copy(encTMRI, bEncTMRI, wEncTMRILen);
                }
            }
            else
            {
                bEncTMRI = null;
            }
            // The saved 0xA1 value is restored on both the success path and the failure path. The
            // restore status is dropped.
            wStatus1 = this.SetConfig((ushort)CONFIG.PHAL_MFDFLIGHT_ADDITIONAL_INFO, oldCfg);
            return wStatus;
        }

        /// <summary>
        /// Implements the ISO Select File command.
        /// </summary>
        /// <param name="bOption">File occurrence within the Directory Hierarchy</param>
        /// <param name="bSelector">File identification within the File structure: 
        ///                                 0 : Select MF, no FID
        ///                                 1 : Select DF, FID refers to DF
        ///                                 2 : Select EF under the current DF, FID refers to EF
        ///                                 3 : Select the parent DF of the current DF, No FID field
        ///                                 4 : DF name is included in CmdData field as data bytes.
        ///
        ///                                 It is FSD/FSC dependent in which range the selection takes place:
        ///                                 00h=>within current PPS-ed card application (mandatory behaviour in ISO14443-4).
        ///                                 08h=>within all ISO-compatible applications (optional only in Type B mode).
        ///                                 01 h by PPS 106kbit/s: selection of a Application within a Type A card.
        ///                                 02h by PPS 212kbit/s: selection of a Application within a Type A card.
        ///                                 03h by PPS 424kbit/s: selection of a Application within a Type A card.
        ///                                 0Ch by PPS 106 kbit/s: selection of a Application within a potential Type B card.
        ///        </param>
        /// <param name="pFid">File ID (FID)</param>
        /// <param name="pDFname">ISO DF Name, only used for bSelector = 4</param>
        /// <param name="pFCI">Miscellaneous data stored in File Control Information (FCI)</param>
        public Status_t IsoSelectFile(
                    byte bOption, 
                    byte bSelector, 
                    byte[] pFid, 
                    byte[] pDFname, 
                    out byte[] pFCI)
        {
            byte tmpBExtendedLenApdu = 0;
            // An extended-length APDU value of 0 is used for this shorter overload.
            return this.IsoSelectFile(bOption, bSelector, pFid, pDFname, tmpBExtendedLenApdu, out pFCI);
        }

        /// <summary>
        /// Overloaded function of IsoSelectFile
        /// </summary>
        /// <param name="bOption">File occurrence within the Directory Hierarchy</param>
        /// <param name="bSelector">File identification within the File structure: 
        ///                                 0 : Select MF, no FID
        ///                                 1 : Select DF, FID refers to DF
        ///                                 2 : Select EF under the current DF, FID refers to EF
        ///                                 3 : Select the parent DF of the current DF, No FID field
        ///                                 4 : DF name is included in CmdData field as data bytes.
        ///
        ///                                 It is FSD/FSC dependent in which range the selection takes place:
        ///                                 00h=>within current PPS-ed card application (mandatory behaviour in ISO14443-4).
        ///                                 08h=>within all ISO-compatible applications (optional only in Type B mode).
        ///                                 01 h by PPS 106kbit/s: selection of a Application within a Type A card.
        ///                                 02h by PPS 212kbit/s: selection of a Application within a Type A card.
        ///                                 03h by PPS 424kbit/s: selection of a Application within a Type A card.
        ///                                 0Ch by PPS 106 kbit/s: selection of a Application within a potential Type B card.
        ///        </param>
        /// <param name="pFid">File ID (FID)</param>
        /// <param name="pDFname">ISO DF Name, only used for bSelector = 4</param>
        /// <param name="bExtendedLenApdu">Enable/Disable double length frame support (>= 256 bytes)</param>
        /// <param name="pFCI">Miscellaneous data stored in File Control Information (FCI)</param>
        public Status_t IsoSelectFile(
                    byte bOption, 
                    byte bSelector, 
                    byte[] pFid, 
                    byte[] pDFname,
                    byte bExtendedLenApdu,
                    out byte[] pFCI)
        {
            IntPtr fileInfo = IntPtr.Zero;
            ushort sFileInfoLen = 0;
            byte bDFnameLen = 0;
            if (pDFname != null)
            {
                // The DF name length is sent as a byte, so a name longer than 255 bytes would be
                // cut to its low 8 bits.
                bDFnameLen = (byte)pDFname.Length;
            }
            Status_t wStatus = (Status_t)phalMfdfLight_IsoSelectFile(this.m_pDataParams, bOption, bSelector, pFid, pDFname, bDFnameLen, bExtendedLenApdu, ref fileInfo, ref sFileInfoLen);
            // Both the pointer and the length are checked, so a null FCI pointer with a stale
            // length is never passed to Marshal.Copy.
            if (fileInfo != IntPtr.Zero && sFileInfoLen != 0)
            {
                pFCI = new byte[sFileInfoLen];
                Marshal.Copy(fileInfo, pFCI, 0, sFileInfoLen);
            }
            else
            {
                pFCI = null;
            }
            return wStatus; 
        }

        /// <summary>
        /// Reads data of currently selected EF.
        /// </summary>
        /// <param name="wOption">Type of addressing PH_INTFFL_ISOREAD_ADDR_RELATIVE: Relative addressing (default) PH_INTFFL_ISOREAD_ADDR_ABSOLUTE: Absolute addressing</param>
        /// <param name="bOffset">dressing offset</param>
        /// <param name="bSfid">Short File Identifier (SFI). Value range: 00-30, but only certain values are possible</param>
        /// <param name="bBytesToRead">Amount of byte to read</param>
        /// <param name="pRxBuffer">Data</param>
        public Status_t IsoReadBinary(
                    ushort wOption,
                    byte bOffset, 
                    byte bSfid, 
                    byte bBytesToRead, 
                    out byte[] pRxBuffer)
        {
            byte tmpBExtendedLenApdu = 0;
            // An extended-length APDU value of 0 is used here. The byte count is widened to uint
            // for the overload.
            return this.IsoReadBinary(wOption, bOffset, bSfid, bBytesToRead, tmpBExtendedLenApdu, out pRxBuffer);
        }

        /// <summary>
        /// Overloaded function of IsoReadBinary
        /// </summary>
        /// <param name="wOption">Type of addressing PH_INTFFL_ISOREAD_ADDR_RELATIVE: Relative addressing (default) PH_INTFFL_ISOREAD_ADDR_ABSOLUTE: Absolute addressing</param>
        /// <param name="bOffset">dressing offset</param>
        /// <param name="bSfid">Short File Identifier (SFI). Value range: 00-30, but only certain values are possible</param>
        /// <param name="bBytesToRead">Amount of byte to read</param>
        /// <param name="pRxBuffer">Data</param>
        /// <param name="bExtendedLenApdu">Enable/Disable double length frame support (>= 256 bytes)</param>
        public Status_t IsoReadBinary(
                    ushort wOption, 
                    byte bOffset, 
                    byte bSfid, 
                    uint bBytesToRead, 
                    byte bExtendedLenApdu,
                    out byte[] pRxBuffer)
        {
            IntPtr rxBuffer = IntPtr.Zero;
            uint bytesRead = 0;
            Status_t wStatus = (Status_t)phalMfdfLight_IsoReadBinary(this.m_pDataParams, wOption, bOffset, bSfid, bBytesToRead, bExtendedLenApdu, ref rxBuffer, ref bytesRead);
            // bytesRead is a uint but Marshal.Copy takes an int. The cast would turn negative
            // above int.MaxValue, well beyond any frame size here.
            if (rxBuffer != IntPtr.Zero && bytesRead != 0)
            {
                pRxBuffer = new byte[bytesRead];
                Marshal.Copy(rxBuffer, pRxBuffer, 0, (int)bytesRead);
            }
            else
            {
                pRxBuffer = null;
            }
            return wStatus;
        }

        /// <summary>
        /// Writes data to currently selected EF
        /// </summary>
        /// <param name="bOffset">Addressing offset</param>
        /// <param name="bSfid">Short File Identifier (SFI). Value range: 00-30, but only certain values are possible</param>
        /// <param name="pData">Data that will be written</param>
        public Status_t IsoUpdateBinary(byte bOffset, byte bSfid, byte[] pData)
        {
            byte tmpBExtendedLenApdu = 0;
            // An extended-length APDU value of 0 is used here.
            return this.IsoUpdateBinary(bOffset, bSfid, tmpBExtendedLenApdu, pData);
        }

        /// <summary>
        /// Overloaded function of IsoUpdateBinary
        /// </summary>
        /// <param name="bOffset">Addressing offset</param>
        /// <param name="bSfid">Short File Identifier (SFI). Value range: 00-30, but only certain values are possible</param>
        /// <param name="pData">Data that will be written</param>
        /// <param name="bExtendedLenApdu">Enable/Disable double length frame support (>= 256 bytes)</param>
        public Status_t IsoUpdateBinary(byte bOffset, byte bSfid, byte bExtendedLenApdu, byte[] pData)
        {
            // A null pData is sent with length 0. Otherwise the full array length is sent as a
            // uint.
            return (Status_t)phalMfdfLight_IsoUpdateBinary(this.m_pDataParams, bOffset, bSfid, bExtendedLenApdu, pData, ((uint)((pData != null) ? pData.Length : 0)));
        }

        /// <summary>
        /// Reads out of Originality signature
        /// </summary>
        /// <param name="bAddr">Address of the ECC-Signature</param>
        /// <param name="pSignature">Data</param>
        public Status_t ReadSign(byte bAddr, out byte[] pSignature)
        {
            IntPtr sig = IntPtr.Zero;
            Status_t wStatus = (Status_t)phalMfdfLight_ReadSign(this.m_pDataParams, bAddr, ref sig);
            // The signature is copied only on success, and always as exactly SIG_LENGTH (56) bytes
            // from the native pointer. The native side must provide at least that many bytes.
            if (wStatus.Equals(Error_Gen.SUCCESS))
            {
                pSignature = new byte[SIG_LENGTH];
                Marshal.Copy(sig, pSignature, 0, SIG_LENGTH);
            }
            else
            {
                pSignature = null;
            }
            return wStatus;
        }

        /// <summary>
        /// Reset the authentication status to "Not yet authenticated", unconditionally for 
        /// PICC of type MF.
        /// </summary>
        public Status_t ResetAuthentication()
        {
            return (Status_t)phalMfdfLight_ResetAuthentication(this.m_pDataParams);
        }

        /// <summary>
        /// Overloaded function of ResetAuthentication for Reset the authentication 
        /// status to "Not yet authenticated" 
        /// </summary>
        /// <param name="bval">Reset authentication status "not yet authenticated"/"Not to reset authentication"/"Reset the keys to the last key and protocol used"</param>
        public Status_t ResetAuthentication(byte bval)
        {
            Status_t wStatus1, wStatus;
            ushort wSavedAddInfo = 0;
            // 0xFFFF is written to configuration 0xA1 before the reset only when bval is 1. For
            // any other bval, 0xA1 is not read first, so wSavedAddInfo stays 0.
            ushort wAddInfoResetValue = 0xFFFF;
            if(bval == 1)
            {
                // The current 0xA1 value is saved so it can be written back after the reset.
                wStatus1 = this.GetConfig((ushort)CONFIG.PHAL_MFDFLIGHT_ADDITIONAL_INFO, ref wSavedAddInfo);
                wStatus1 = this.SetConfig((ushort)CONFIG.PHAL_MFDFLIGHT_ADDITIONAL_INFO, wAddInfoResetValue);
            }
            wStatus = this.ResetAuthentication();
            // This runs for every bval. When bval is not 1, it writes 0 to configuration 0xA1
            // instead of a previously read value.
            wStatus1 = this.SetConfig((ushort)CONFIG.PHAL_MFDFLIGHT_ADDITIONAL_INFO, wSavedAddInfo);
            return wStatus;
        }

        /// <summary>
        /// Read a configuration value
        /// </summary>
        /// <param name="wConfig">Configuration identifier</param>
        /// <param name="pValue">Pointer to the configuration value</param>
        public Status_t GetConfig(ushort wConfig, ref ushort pValue)
        {
            // pValue is overwritten only if the native side writes it. Callers that ignore the
            // status should start it at a known value.
            return (Status_t)phalMfdfLight_GetConfig(this.m_pDataParams, wConfig, ref pValue);
        }

        /// <summary>
        /// Set a configuration value
        /// </summary>
        /// <param name="wConfig">Configuration identifier</param>
        /// <param name="wValue">Configuration value</param>
        public Status_t SetConfig(ushort wConfig, ushort wValue)
        {
            return (Status_t)phalMfdfLight_SetConfig(this.m_pDataParams, wConfig, wValue);
        }

        /// <summary>
        /// Calculates the Transaction MAC value.
        /// </summary>
        /// <param name="wOption">Option for MSB byte replacement for Encipher Transaction identifier</param>
        /// <param name="wKeyNoTMACKey">Key number for deriving the Transaction MAC session key</param>
        /// <param name="wKeyVerTMACKey">Key version for deriving the Transaction MAC session key</param>
        /// <param name="pDivInput">Diversification input</param>
        /// <param name="pTMC">TMC of the original file</param>
        /// <param name="pUid">UID of the operated card/tag</param>
        /// <param name="pTMI">Transaction MAC input: TMC/value of TDL, TDL, RestOfTData, PadByte (mandatory)</param>
        /// <param name="pTMV">Computed TMV</param>
        public Status_t CalculateTMV(
                    ushort wOption, 
                    ushort wKeyNoTMACKey, 
                    ushort wKeyVerTMACKey, 
                    byte[] pDivInput,
                    byte[] pTMC, 
                    byte[] pUid, 
                    byte[] pTMI, 
                    out byte[] pTMV)
        {
            
            // The 8-byte output matches the SizeConst of the native pTMV parameter. The RAM key
            // number and version are passed as 0 in this overload.
            pTMV = new byte[8];
            // pTMC is passed without a length, so its size is fixed by the native side. UID and
            // TMI lengths are derived from the arrays, with 0 for null.
            return (Status_t)phalMfdfLight_CalculateTMV(this.m_pDataParams, wOption, wKeyNoTMACKey, wKeyVerTMACKey, 0, 0, pDivInput, ((byte)((pDivInput == null) ? 0 : pDivInput.Length)), pTMC, pUid, ((byte)((pUid == null) ? 0 : pUid.Length)), pTMI, ((uint)((pTMI == null) ? 0 : pTMI.Length)), pTMV);
        }

        /// <summary>
        /// Overloaded function of CalculateTMV.
        /// </summary>
        /// <param name="wKeyNoTMACKey">Key number for deriving the Transaction MAC session key</param>
        /// <param name="wKeyVerTMACKey">Key version for deriving the Transaction MAC session key</param>
        /// <param name="wRamKeyNo">The RAM key number to be used</param>
        /// <param name="wRamKeyVer">The RAM key version to be used</param>
        /// <param name="aTMC">TMC of the original file</param>
        /// <param name="aUid">UID of the operated card/tag</param>
        /// <param name="aTMI">Transaction MAC input: TMC/value of TDL, TDL, RestOfTData, PadByte (mandatory)</param>
        /// <param name="aTMV">Computed TMV</param>
        public Status_t CalculateTMV(
            ushort wKeyNoTMACKey,
            ushort wKeyVerTMACKey, 
            ushort wRamKeyNo, 
            ushort wRamKeyVer,
            byte []aTMC,
            byte []aUid,
            byte []aTMI,
            out byte []aTMV)
        {
            aTMV = new byte[8];
            // This overload always sends option 0xFFFF with no diversification input, and uses the
            // caller's RAM key number and version instead.
            return (Status_t)phalMfdfLight_CalculateTMV(this.m_pDataParams, (ushort)0xFFFF, wKeyNoTMACKey, wKeyVerTMACKey, wRamKeyNo, wRamKeyVer, null, 0, aTMC, aUid, (byte)((aUid == null) ? 0 : aUid.Length), aTMI, (uint)((aTMI == null) ? 0 : aTMI.Length), aTMV);
        }

        /// <summary>
        /// Prepare the pending reader ID based on the input parameters and return the encrypted TMRI
        /// </summary>
        /// <param name="wOption">Option for MSB byte replacement for Encipher Transaction identifier</param>
        /// <param name="wKeyNoTMACKey">Key number for deriving the Transaction MAC session key</param>
        /// <param name="wKeyVerTMACKey">Key version for deriving the Transaction MAC session key</param>
        /// <param name="pDivInput">Diversification input</param>
        /// <param name="pTMC">TMC of the original file</param>
        /// <param name="pUid">UID of the operated card/tag</param>
        /// <param name="pEncTMRI">Encrypted TMRI</param>
        /// <param name="pTMRIPrev">Previous decrypted TMRI</param>
        public Status_t DecryptReaderID(
                    ushort wOption, 
                    ushort wKeyNoTMACKey, 
                    ushort wKeyVerTMACKey,
                    byte[] pDivInput,
                    byte[] pTMC, 
                    byte[] pUid, 
                    byte[] pEncTMRI, 
                    out byte[] pTMRIPrev)
        {
            // The 16-byte output matches the SizeConst of the native pTMRIPrev parameter. The RAM
            // key number and version are 0 here.
            pTMRIPrev = new byte[16];
            return (Status_t)phalMfdfLight_DecryptReaderID(this.m_pDataParams, wOption, wKeyNoTMACKey, wKeyVerTMACKey, 0, 0, pDivInput, ((byte)((pDivInput == null) ? 0 : pDivInput.Length)), pTMC, pUid, ((byte)((pUid == null) ? 0 : pUid.Length)), pEncTMRI, pTMRIPrev);
        }

        /// <summary>
        /// Prepare the pending reader ID based on the input parameters and return the encrypted TMRI
        /// </summary>
        /// <param name="wKeyNoTMACKey">Key number for deriving the Transaction MAC session key</param>
        /// <param name="wKeyVerTMACKey">Key version for deriving the Transaction MAC session key</param>
        /// <param name="wRamKeyNo">The RAM key number to be used</param>
        /// <param name="wRamKeyVer">The RAM key version to be used</param>
        /// <param name="pTMC">TMC of the original file</param>
        /// <param name="pUid">UID of the operated card/tag</param>
        /// <param name="pEncTMRI">Encrypted TMRI</param>
        /// <param name="pTMRIPrev">Previous decrypted TMRI</param>
        public Status_t DecryptReaderID(
                    ushort wKeyNoTMACKey, 
                    ushort wKeyVerTMACKey, 
                    ushort wRamKeyNo, 
                    ushort wRamKeyVer, 
                    byte[] pTMC, 
                    byte[] pUid, 
                    byte[] pEncTMRI, 
                    out byte[] pTMRIPrev)
        {
            pTMRIPrev = new byte[16];
            // This overload always sends option 0xFFFF with no diversification input, and uses the
            // caller's RAM key number and version.
            return (Status_t)phalMfdfLight_DecryptReaderID(this.m_pDataParams, (ushort)0xFFFF, wKeyNoTMACKey, wKeyVerTMACKey, wRamKeyNo, wRamKeyVer, null, ((byte)(0)), pTMC, pUid, ((byte)((pUid == null) ? 0 : pUid.Length)), pEncTMRI, pTMRIPrev);
        }

        #region m_pDataParams
        /// <summary>
        /// Returns the pDataParams<para/>
        /// pDataParamsInt is pinned so it cannot be re located by the GC.
        /// Converted to IntPtr to for use by the managed side
        /// </summary>
        public IntPtr m_pDataParams
        {
            get
            {
                // AddrOfPinnedObject requires m_pDataParamsInt to be an allocated, pinned handle.
                // Every native call goes through this property, so calling any method before a
                // derived class pins the handle throws.
                return m_pDataParamsInt.AddrOfPinnedObject();
            }
        }
        #endregion
        
        
#region ImportFunction_Definition
        /// <summary>
        /// Every import returns a ushort status that the public methods cast to Status_t. SizeConst
        /// = 0 marks arrays whose length is passed in a separate argument, or fixed by the native
        /// side.
        /// </summary>
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_AuthenticateEv2")]
        private static extern ushort phalMfdfLight_AuthenticateEv2(
                    IntPtr  pDataParams, 
                    byte  bFirstAuth,
                    ushort  wOption, 
                    ushort  wKeyNo, 
                    ushort  wKeyVer, 
                    byte  bKeyNoCard, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  pDivInput, 
                    byte  bDivLen, 
                    byte  bLenPcdCapsIn, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  bPcdCapsIn, 
                    [OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 6)] byte[]  bPcdCapsOut, 
                    [OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 6)] byte[]  bPdCapsOut);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_SetConfiguration")]
        private static extern ushort phalMfdfLight_SetConfiguration(
                    IntPtr  pDataParams, 
                    byte  bOption, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  pData, 
                    byte  bDataSize);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_GetVersion")]
        private static extern ushort phalMfdfLight_GetVersion(
                    IntPtr  pDataParams, 
                    [OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 33)] byte[]  pVerInfo);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_GetCardUID")]
        private static extern ushort phalMfdfLight_GetCardUID(
                    IntPtr  pDataParams, 
                    [OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 10)] byte[]  pUid);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_ChangeKey")]
        private static extern ushort phalMfdfLight_ChangeKey(
                    IntPtr  pDataParams, 
                    ushort  wOption, 
                    ushort  wKeyNo, 
                    ushort  wKeyVer, 
                    ushort  wNewKeyNo, 
                    ushort  wNewKeyVer, 
                    byte  bKeyNoCard, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  pDivInput, 
                    byte  bDivLen);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_GetKeyVersion")]
        private static extern ushort phalMfdfLight_GetKeyVersion(
                    IntPtr pDataParams, 
                    byte bKeyNo, 
                    byte bKeySetNo, 
                    [InAttribute(), Out()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 16)] byte[] pResponse , 
                    ref byte bRxLen);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_CreateTransactionMacFile")]
        private static extern ushort phalMfdfLight_CreateTransactionMacFile(
                    IntPtr  pDataParams, 
                    byte  bFileNo, 
                    byte  bCommMode, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  pAccessRights, 
                    byte  bKeyType, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  bTMKey, 
                    ushort  wKeyNo, 
                    byte  bTMKeyVer, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  pDivInput, 
                    byte  bDivInputLen);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_DeleteFile")]
        private static extern ushort phalMfdfLight_DeleteFile(
                    IntPtr  pDataParams, 
                    byte  bFileNo);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_GetFileIDs")]
        private static extern ushort phalMfdfLight_GetFileIDs(
                    IntPtr pDataParams, 
                    [InAttribute(), OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 32)] byte[] pFid, 
                    ref byte bNumFIDs);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_GetISOFileIDs")]
        private static extern ushort phalMfdfLight_GetISOFileIDs(
                    IntPtr pDataParams, 
                    [InAttribute(), OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 64)] byte[] pFidBuffer, 
                    ref byte bNumFIDs);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_GetFileSettings")]
        private static extern ushort phalMfdfLight_GetFileSettings(
                    IntPtr pDataParams, 
                    byte bFileNo, 
                    [InAttribute(), OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 35)] byte[] pFSBuffer, 
                    ref byte bBufferLen);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_ChangeFileSettings")]
        private static extern ushort phalMfdfLight_ChangeFileSettings(
                    IntPtr pDataParams, 
                    byte bCommMode, 
                    byte bFileNo, 
                    byte bFileOption,
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[] pAccessRights, 
                    byte bAdditionalInfoLen, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[] bAdditionalInfo);
        
        /// <summary>
        /// The read buffer comes back as a pointer owned by the native library, together with a
        /// separate length. The offset and length are 3-byte arrays.
        /// </summary>
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_ReadData")]
        private static extern ushort phalMfdfLight_ReadData(
                    IntPtr pDataParams, 
                    byte bOption, 
                    byte bIns, 
                    byte bFileNo, 
                    [InAttribute(), Out()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 3)] byte[] pOffset, 
                    [InAttribute(), Out()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 3)] byte[] pLength, 
                    ref IntPtr ppRxdata, 
                    ref ushort pRxdataLen);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_WriteData")]
        private static extern ushort phalMfdfLight_WriteData(
                    IntPtr  pDataParams, 
                    byte  bOption, 
                    byte  bIns, 
                    byte  bFileNo, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 3)] byte[]  pOffset, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  pTxData, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 3)] byte[]  pTxDataLen);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_GetValue")]
        private static extern ushort phalMfdfLight_GetValue(
                    IntPtr pDataParams, 
                    byte bCommOption, 
                    byte bFileNo, 
                    [InAttribute(), OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 4)] byte[] pValue);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_Credit")]
        private static extern ushort phalMfdfLight_Credit(
                    IntPtr  pDataParams, 
                    byte  bCommOption, 
                    byte  bFileNo, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 4)] byte[]  pValue);

        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint = "phalMfdfLight_Debit")]
        private static extern ushort phalMfdfLight_Debit(
                    IntPtr pDataParams, 
                    byte bCommOption, 
                    byte bFileNo, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 4)] byte[] pValue);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_LimitedCredit")]
        private static extern ushort phalMfdfLight_LimitedCredit(
                    IntPtr  pDataParams, 
                    byte  bCommOption, 
                    byte  bFileNo, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 4)] byte[]  pValue);

        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint = "phalMfdfLight_ReadRecords")]
        private static extern ushort phalMfdfLight_ReadRecords(IntPtr pDataParams, byte bCommOption, byte bIns, byte bFileId, [InAttribute(), OutAttribute()] [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 3)] byte[] pRecNo, [InAttribute(), OutAttribute()] [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 3)] byte[] pRecCount, [InAttribute(), OutAttribute()] [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 3)] byte[] pRecSize, ref IntPtr ppRxdata, ref ushort pRxdataLen);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_WriteRecord")]
        private static extern ushort phalMfdfLight_WriteRecord(
                    IntPtr pDataParams, 
                    byte  bCommOption, 
                    byte  bIns, 
                    byte  bFileNo, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 3)] byte[]  pOffset, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  pData, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 3)] byte[]  pDataLen);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_UpdateRecord")]
        private static extern ushort phalMfdfLight_UpdateRecord(
                    IntPtr  pDataParams, 
                    byte  bCommOption, 
                    byte  bIns, 
                    byte  bFileNo, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 3)] byte[]  pRecNo, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 3)] byte[]  pOffset, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  pData, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 3)] byte[]  pDataLen);

        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint = "phalMfdfLight_ClearRecordFile")]
        private static extern ushort phalMfdfLight_ClearRecordFile(IntPtr pDataParams, byte bFileNo);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_CommitTransaction")]
        private static extern ushort phalMfdfLight_CommitTransaction(
                    IntPtr pDataParams, 
                    byte bOption, 
                    [InAttribute(), OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 4)] byte[] bTMC, 
                    [InAttribute(), OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 8)] byte[] bTMV);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint = "phalMfdfLight_AbortTransaction")]
        private static extern ushort phalMfdfLight_AbortTransaction(IntPtr pDataParams);

        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_CommitReaderID")]
        private static extern ushort phalMfdfLight_CommitReaderID(
                    IntPtr pDataParams, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[] bTMRI, 
                    [InAttribute(), OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 16)] byte[] bEncTMRI);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_IsoSelectFile")]
        private static extern ushort phalMfdfLight_IsoSelectFile(
                    IntPtr  pDataParams, 
                    byte  bOption, 
                    byte  bSelector, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  pFid, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  pDFname, 
                    byte  bDFnameLen, 
                    byte  bExtendedLenApdu, 
                    ref IntPtr ppFCI, 
                    ref ushort pwFCILen);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_IsoReadBinary")]
        private static extern ushort phalMfdfLight_IsoReadBinary(
                    IntPtr pDataParams, 
                    ushort wOption, 
                    byte bOffset, 
                    byte bSfid, 
                    uint dwBytesToRead, 
                    byte bExtendedLenApdu, 
                    ref IntPtr pRxBuffer, 
                    ref uint pBytesRead);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_IsoUpdateBinary")]
        private static extern ushort phalMfdfLight_IsoUpdateBinary(
                    IntPtr  pDataParams, 
                    byte  bOffset, 
                    byte  bSfid, 
                    byte  bExtendedLenApdu, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[]  pData,
                    uint  dwDataLen);
        
        /// <summary>
        /// Only a pointer is returned. The managed side assumes SIG_LENGTH bytes are readable from
        /// it.
        /// </summary>
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_ReadSign")]
        private static extern ushort phalMfdfLight_ReadSign(
                    IntPtr pDataParams, 
                    byte bAddr, 
                    ref IntPtr pSignature);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_ResetAuthentication")]
        private static extern ushort phalMfdfLight_ResetAuthentication(IntPtr pDataParams);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_GetConfig")]
        private static extern ushort phalMfdfLight_GetConfig(
                    IntPtr  pDataParams, 
                    ushort  wConfig, 
                    ref ushort pValue);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_SetConfig")]
        private static extern ushort phalMfdfLight_SetConfig(
                    IntPtr  pDataParams, 
                    ushort  wConfig, 
                    ushort  wValue);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_CalculateTMV")]
        private static extern ushort phalMfdfLight_CalculateTMV(
                    IntPtr pDataParams, 
                    ushort wOption, 
                    ushort wKeyNoTMACKey, 
                    ushort wKeyVerTMACKey, 
                    ushort wRamKeyNo, 
                    ushort wRamKeyVer,
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[] pDivInput, 
                    byte bDivInputLen,
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[] pTMC, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[] pUid, 
                    byte bUidLen,
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[] pTMI, 
                    uint dwTMILen,
                    [OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 8)] byte[] pTMV);
        
        [DllImportAttribute("ObsariaRdLib.dll", EntryPoint="phalMfdfLight_DecryptReaderID")]
        private static extern ushort phalMfdfLight_DecryptReaderID(
                    IntPtr pDataParams, 
                    ushort wOption, 
                    ushort wKeyNoTMACKey, 
                    ushort wKeyVerTMACKey, 
                    ushort wRamKeyNo, 
                    ushort wRamKeyVer,
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[] pDivInput, 
                    byte bDivInputLen,
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[] pTMC, 
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[] pUid, 
                    byte bUidLen,
                    [InAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 0)] byte[] pEncTMRI, 
                    [OutAttribute()] 
                    [MarshalAsAttribute(UnmanagedType.LPArray, SizeConst = 16)] byte[] pTMRIPrev);
#endregion

    }
}
