/*
 * Exposes card commands as managed methods, each forwarding to a native function in the native
 * library and casting its UInt16 result to Status_t. Every method passes m_pDataParams, the
 * address of the parameter block pinned through m_pDataParamsInt, which a derived class must
 * allocate before any command is issued. Most data-returning methods allocate a buffer sized by
 * the length constants for the native side to fill, then swap it for an empty array when the
 * status is not success. FastRead and ReadSign instead receive a native pointer and copy from it.
 * Diversification lengths come from the array, with 0 for null.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.alMful
{
    [ObsariaRdLib(new string[] { "Ultralight","Ultralight C","Ultralight EV1","Ultralight AES",
                              "NTAG I2C","NTAG 210","NTAG 210u","NTAG 212","NTAG 213","NTAG 213 TagTamper",
                              "NTAG 215","NTAG 216","NTAG 223 DNA","NTAG 223 DNA Status Detect","NTAG 224 DNA",
                              "NTAG 224 DNA Status Detect"
                            },
                Message = "Commands to communicate with MIFARE Ultralight or NTAG product families." + 
                          "Products that support Password Authentication. Products that support 16 byte DES Authentication. "+
                          "Products that support 16 byte AES Authentication. Products that do not support authentication. ",
                OtherInfo = "Backward compatible to Previous version of MIFARE Ultralight / NTAG Products.")]
    public abstract class Generic
    {
        // Byte lengths. The read, counter, PACK, version and tag-tamper values size the buffers
        // allocated below before the native call writes into them, so each must cover what the
        // native side writes.
        public const byte READ_BLOCK_LENGTH = 0x10;
        public const byte WRITE_BLOCK_LENGTH = 0x04;
        public const byte COMPWRITE_BLOCK_LENGTH = 0x10;
        public const byte COUNTER_VALUE_LENGTH = 0x03;
        public const byte PACK_LENGTH = 0x02;
        public const byte VERSION_LENGTH = 0x08;
        public const byte TT_STATUS_LENGTH = 0x05;
        public const byte SIG_LENGTH = 0x20;
        public const byte DES_BLOCK_SIZE = 0x08;
        public const byte DES_KEY_LENGTH = 0x10;

        // The base never allocates this handle. A derived class must pin its struct here before
        // any command runs, or reading m_pDataParams throws.
        protected GCHandle m_pDataParamsInt;

        // Leaves m_pDataParamsInt unallocated; setting it up is left to the derived class.
        protected Generic(){
        }

        // Each import returns a UInt16 status. A byte[] argument is pinned for the duration of the
        // call, so the native side writes straight into the managed array the wrapper allocated.
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_UlcAuthenticate(IntPtr pDataParams,byte bOption,UInt16 wKeyNo,UInt16 wKeyVer,byte[] pDivInput,byte bDivInputLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_AuthenticateAES(IntPtr pDataParams, Byte bOption, UInt16 wKeyNo, UInt16 wKeyVer, Byte bRamKeyNo, Byte bRamKeyVer, Byte bKeyNoCard, byte[] pDivInput, Byte bDivInputLen);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_Read(IntPtr pDataParams,byte bAddress,byte[] pData);
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_Write(IntPtr pDataParams, byte bAddress,byte[] pData);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_FastWrite(IntPtr pDataParams, byte[] pData);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_CompatibilityWrite(IntPtr pDataParams, byte bAddress, byte[] pData);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_IncrCnt(IntPtr pDataParams, byte bCntNum,byte[] pCnt);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_ReadCnt(IntPtr pDataParams, byte bCntNum, byte[] pCntValue);

	    [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_PwdAuth(IntPtr pDataParams, byte bOption, byte bKeyNo, byte bKeyVer, byte[] pDivInput, byte bDivInputLen, byte[] pPwd, byte[] pPack);
	 
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_GetVersion(IntPtr pDataParams, byte[] pVersion);

        // The native side supplies its own buffer pointer and byte count through the ref
        // parameters. FastRead copies out of that buffer instead of passing one in.
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_FastRead(IntPtr pDataParams, byte bStartAddr, byte bEndAddr, ref IntPtr pData, ref UInt16 wNumBytes);
	
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_SectorSelect(IntPtr pDataParams, byte bSecNo);
	 
	 
        // Only a pointer comes back, with no length, so ReadSign obtains the length separately
        // through GetConfig.
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_ReadSign(IntPtr pDataParams, byte bAddr, ref IntPtr pSignature);
	
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_ChkTearingEvent(IntPtr pDataParams, byte bCntNum, byte[] pValidFlag);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_WriteSign(IntPtr pDataParams, byte bAddress, byte[] pSignature);
	
	    [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_LockSign(IntPtr pDataParams, byte bLockMode);
			 
        // The single result byte is returned through a ref parameter rather than an array.
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_VirtualCardSelect(IntPtr pDataParams, byte[] pVCIID, byte bVCIIDLen, ref byte pVCTID);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_ReadTTStatus(IntPtr pDataParams, byte bAddr, byte[] pData);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_GetConfig(IntPtr pDataParams, UInt16 wConfig, ref UInt16 pValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_SetConfig(IntPtr pDataParams, UInt16 wConfig, UInt16 wValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phalMful_CalculateSunCMAC(IntPtr pDataParams, UInt16 wKeyNo, UInt16 wKeyVer, byte[] pIndata, UInt16 wInDataLen, byte[] pRespMac);

        [ObsariaRdLib(new string[] { "Ultralight C" },
                    Message = "Method to perform Authentication for MIFARE Ultralight C product without key diversification.",
                    OtherInfo = "Support Authentication using 16 byte DES Key.")]
        public Status_t UlcAuthenticate(Int32 wKeyNo,Int32 wKeyVer)
        {
            // Option 0 with a null diversification input of length 0 means no diversification. The
            // Int32 key number and version are cast to UInt16, so only their low 16 bits are sent.
            return (Status_t)phalMful_UlcAuthenticate(m_pDataParams,0,(UInt16)wKeyNo,(UInt16)wKeyVer,null,(Byte)0);
        }

        [ObsariaRdLib(new string[] { "Ultralight C" },
                    Message = "Method to perform Authentication for MIFARE Ultralight C product with key diversification.",
                    OtherInfo = "Support Authentication using 16 byte DES Key.")]
	    public Status_t UlcAuthenticate(byte bOption,UInt16 wKeyNo,UInt16 wKeyVer,byte[] aDivInput)
        {
            // The length byte is the array length cast to Byte, or 0 for null. For example, a
            // 300-byte array would be sent with length 44.
            return (Status_t)phalMful_UlcAuthenticate(m_pDataParams,bOption,wKeyNo,wKeyVer,aDivInput,(Byte)((aDivInput == null)? 0:aDivInput.Length));
        }

        [ObsariaRdLib(new string[] { "Ultralight AES", "NTAG 224 DNA", "NTAG 224 DNA Status Detect"},
                    Message = "Method to perform AES Authentication for MIFARE(R) Ultralight / NTAG product with key diversification.",
                    OtherInfo = "Support Authentication using 16 byte AES Key.")]
        public Status_t AuthenticateAES(byte bOption, UInt16 wKeyNo, UInt16 wKeyVer, byte bKeyNoCard, byte[] aDivInput)
        {
            // Passes 0 for the RAM key number and version. The seven-argument overload below
            // forwards the caller's values for those two instead.
            return (Status_t)phalMful_AuthenticateAES(m_pDataParams, bOption, wKeyNo, wKeyVer, 0x00, 0x00, bKeyNoCard, aDivInput, (Byte)((aDivInput == null) ? 0 : aDivInput.Length));
        }

        [ObsariaRdLib(new string[] { "Ultralight AES", "NTAG 224 DNA", "NTAG 224 DNA Status Detect" },
                    Message = "Method to perform AES Authentication for MIFARE(R) Ultralight / NTAG product with key diversification.",
                    OtherInfo = "Support Authentication using 16 byte AES Key. This method supports Authentication via SAM module.")]
        public Status_t AuthenticateAES(byte bOption, UInt16 wKeyNo, UInt16 wKeyVer, byte bRamKeyNo, byte bRamKeyVer, byte bKeyNoCard, byte[] aDivInput)
        {
            return (Status_t)phalMful_AuthenticateAES(m_pDataParams, bOption, wKeyNo, wKeyVer, bRamKeyNo, bRamKeyVer, bKeyNoCard, aDivInput, (Byte)((aDivInput == null) ? 0 : aDivInput.Length));
        }

        [ObsariaRdLib(new string[] { "Ultralight","Ultralight C","Ultralight EV1","Ultralight AES",
                              "NTAG I2C","NTAG 210","NTAG 210u","NTAG 212","NTAG 213","NTAG 213 TagTamper",
                              "NTAG 215","NTAG 216","NTAG 223 DNA","NTAG 223 DNA Status Detect","NTAG 224 DNA",
                              "NTAG 224 DNA Status Detect"
                            },
                    Message = "Perform MIFARE(R) Ultralight / NTAG Read command with PICC.",
                    OtherInfo = "Returns 16 byte of data starting from the address provided.")]
        public Status_t Read(byte bAddress, out byte[] aData)
        {
            // Always 16 bytes (READ_BLOCK_LENGTH); the native call fills it in place.
            aData = new byte[Generic.READ_BLOCK_LENGTH];
            Status_t status = (Status_t)phalMful_Read(m_pDataParams,bAddress,aData);
            // On any non-success status the caller gets an empty array, not null, so Length is 0
            // after a failure.
            if (!status.Equals(Error_Gen.SUCCESS))
            {
                aData = new byte[0];
            }
            return status;
        }

        [ObsariaRdLib(new string[] { "Ultralight","Ultralight C","Ultralight EV1","Ultralight AES",
                              "NTAG I2C","NTAG 210","NTAG 210u","NTAG 212","NTAG 213","NTAG 213 TagTamper",
                              "NTAG 215","NTAG 216","NTAG 223 DNA","NTAG 223 DNA Status Detect","NTAG 224 DNA",
                              "NTAG 224 DNA Status Detect"
                            },
                    Message = "Perform MIFARE(R) Ultralight / NTAG Write command with PICC.",
                    OtherInfo = "Data to be written should be 4 bytes in length.")]
        public Status_t Write(byte bAddress, byte[] aData)
        {
            // aData goes through unchanged with no length argument, so how many bytes are read
            // from it is decided on the native side.
            return (Status_t)phalMful_Write(m_pDataParams, bAddress, aData);
        }

        [ObsariaRdLib(new string[] { "NTAG I2C" },
                    Message = "Perform MIFARE(R) Ultralight / NATG Fast Write command which writes 64 bytes from 0xF0 to 0xFF address blocks.",
                    OtherInfo = "The FAST_WRITE allows writing data in ACTIVE state to the complete SRAM (64 bytes) in pass-through mode.\r\n" +
                                "                              It requires the start block address (F0h), end address (FFh) and writes 64 bytes of data into the NTAG I2C\r\n" +
                                "                              plus SRAM ")]
        public Status_t FastWrite(byte[] aData)
        {
            // No length is passed, so the array must hold at least as many bytes as the native
            // side reads from it.
            return (Status_t)phalMful_FastWrite(m_pDataParams, aData);
        }

        [ObsariaRdLib(new string[] { "Ultralight","Ultralight C","Ultralight EV1",
                              "NTAG 210","NTAG 210u","NTAG 212","NTAG 213","NTAG 213 TagTamper",
                              "NTAG 215","NTAG 216","NTAG 223 DNA","NTAG 223 DNA Status Detect","NTAG 224 DNA",
                              "NTAG 224 DNA Status Detect"
                            },
                    Message = "Perform MIFARE(R) Ultralight / NATG Compatibility-Write command with PICC.",
                    OtherInfo = "The COMPATIBILITY WRITE command was implemented to accommodate the established MIFARE PCD infrastructure.\r\n" +
                                "                              It requires 16 bytes of data to be transmitted to be PICC but only 4 bytes will be written.")]
        public Status_t CompatiblityWrite(byte bAddress, byte[] aData)
        {
            // Forwarded as is; the size of aData is not checked here.
            return (Status_t)phalMful_CompatibilityWrite(m_pDataParams, bAddress,aData);
        }

        [ObsariaRdLib(new string[] { "Ultralight EV1","Ultralight AES" },
            Message = "Perform MIFARE(R) Ultralight Increment count command with PICC.",
            OtherInfo = "The INCR_CNT command is used to increment one of the 3x one-way counters.")]
        public Status_t IncrCnt(byte bCntNum,byte[] aCnt)
        {
            // aCnt is forwarded without a length, so its size must match what the native side
            // reads.
            return (Status_t)phalMful_IncrCnt(m_pDataParams, bCntNum,aCnt);
        }
 
        [ObsariaRdLib(new string[] { "Ultralight EV1", "Ultralight AES",
                                 "NTAG 213","NTAG 213 TagTamper",
                              "NTAG 215","NTAG 216","NTAG 223 DNA","NTAG 223 DNA Status Detect","NTAG 224 DNA",
                              "NTAG 224 DNA Status Detect"
                                },
                    Message = "Perform MIFARE(R) Ultralight / NATG Read count command with PICC.",
                    OtherInfo = "The READ_CNT command is used to read out the current value of one of the 3 one-way counters.")]
        public Status_t ReadCnt(byte bCntNum, out byte[] aCntValue)
        {
            // Three bytes (COUNTER_VALUE_LENGTH), replaced by an empty array below on failure.
            aCntValue = new byte[Generic.COUNTER_VALUE_LENGTH];
            Status_t status = (Status_t)phalMful_ReadCnt(m_pDataParams, bCntNum, aCntValue);
            if (!status.Equals(Error_Gen.SUCCESS))
            {
                aCntValue = new byte[0];
            }
            return status;
        }

        [ObsariaRdLib(new string[] { "Ultralight EV1","NTAG I2C", 
                                "NTAG 210","NTAG 212","NTAG 213","NTAG 213 TagTamper",
                              "NTAG 215","NTAG 216","NTAG 223 DNA","NTAG 223 DNA Status Detect",
                              
                              },
                    Message = "Perform MIFARE(R) Ultralight / NATG Password auth command with PICC.",
                    OtherInfo = "To access a protected memory area configured in AUTH0 configuration. Do not support diversification.")]
        public Status_t PwdAuth(byte[] aPwd,out byte[] aPack)
        {
            aPack = new byte[Generic.PACK_LENGTH];
            // Option, key number and version are all 0 and no diversification input is sent, so
            // only aPwd is used. The native side writes the 2-byte PACK into aPack.
            Status_t status = (Status_t)phalMful_PwdAuth(m_pDataParams,0x00,0x00,0x00,null,0x00,aPwd,aPack);
            if (!status.Equals(Error_Gen.SUCCESS))
            {
                aPack = new byte[0];
            }
            return status;
        }
		 
        [ObsariaRdLib(new string[] { "Ultralight EV1","NTAG I2C", 
                                "NTAG 210","NTAG 212","NTAG 213","NTAG 213 TagTamper",
                               "NTAG 215","NTAG 216","NTAG 223 DNA","NTAG 223 DNA Status Detect",

                              },
                    Message = "Perform MIFARE(R) Ultralight / NATG Password auth command with PICC.",
                    OtherInfo = "To access a protected memory area configured in AUTH0 configuration. Support diversification.")]
        public Status_t PwdAuth(byte bOption, byte bKeyNo, byte bKeyVer,byte[] aDivInput, byte[] aPwd,out byte[] aPack)
        {
            aPack = new byte[Generic.PACK_LENGTH];
            // Same native call, but with the caller's key selection. The diversification length is
            // derived from aDivInput as in UlcAuthenticate.
            Status_t status = (Status_t)phalMful_PwdAuth(m_pDataParams,bOption,bKeyNo,bKeyVer, aDivInput, (Byte)((aDivInput == null) ? 0 : aDivInput.Length), aPwd, aPack);
            if (!status.Equals(Error_Gen.SUCCESS))
            {
                aPack = new byte[0];
            }
            return status;
        }

        [ObsariaRdLib(new string[] { "Ultralight EV1","Ultralight AES",
                              "NTAG I2C","NTAG 210","NTAG 210u","NTAG 212","NTAG 213","NTAG 213 TagTamper",
                              "NTAG 215","NTAG 216","NTAG 223 DNA","NTAG 223 DNA Status Detect","NTAG 224 DNA",
                              "NTAG 224 DNA Status Detect"
                            },
                    Message = "Perform MIFARE(R) Ultralight / NATG get version command with PICC.")]

        public Status_t GetVersion(out byte[] aVersion)
        {
            // Eight-byte buffer (VERSION_LENGTH), emptied on failure like Read.
            aVersion = new byte[Generic.VERSION_LENGTH];
            Status_t status = (Status_t)phalMful_GetVersion(m_pDataParams,aVersion);
            if (!status.Equals(Error_Gen.SUCCESS))
            {
                aVersion = new byte[0];
            }
            return status;
        }

        [ObsariaRdLib(new string[] { "Ultralight AES",
                              "NTAG I2C","NTAG 210","NTAG 212","NTAG 213","NTAG 213 TagTamper",
                              "NTAG 215","NTAG 216","NTAG 223 DNA","NTAG 223 DNA Status Detect","NTAG 224 DNA",
                              "NTAG 224 DNA Status Detect"
                            },
                    Message = "Perform MIFARE(R) Ultralight / NATG Fast read command with PICC.",
                    OtherInfo = "Reads data starting from start address until end address. This is next version of Read command where only 16 bytes are read.")]
        public Status_t FastRead(byte bStartAddr, byte bEndAddr, out byte[] aData)
        {
            // Starts at 0 so that no copy is made if the native call leaves the count untouched.
            UInt16 wLength = 0x00;
            IntPtr pBufferPtr = IntPtr.Zero;
            Status_t status = (Status_t)phalMful_FastRead(m_pDataParams,bStartAddr,bEndAddr,ref pBufferPtr,ref wLength);
            // The copy depends only on the returned count, not on the status, so data can come
            // back together with a non-success status. A count of 0 yields null rather than an
            // empty array.
            if (wLength != 0)
            {
                aData = new byte[(int)wLength];
                // Copies wLength bytes into a new managed array, so the result no longer refers to
                // the native buffer.
                System.Runtime.InteropServices.Marshal.Copy(pBufferPtr, aData, 0, (int)wLength);
            }
            else
            {
                aData = null;
            }
            return status;
        }

        [ObsariaRdLib(new string[] { "NTAG I2C" },
                    Message = "Perform NTAG Sector Select with PICC.",
                    OtherInfo = "Selects the block / sector of memory to access.")]
        public Status_t SectorSelect(byte bSecNo)
        {
            return (Status_t)phalMful_SectorSelect(m_pDataParams, bSecNo);
        }

        [ObsariaRdLib(new string[] { "Ultralight EV1","Ultralight AES",
                              "NTAG I2C","NTAG 210","NTAG 210u","NTAG 212","NTAG 213","NTAG 213 TagTamper",
                              "NTAG 215","NTAG 216","NTAG 223 DNA","NTAG 223 DNA Status Detect","NTAG 224 DNA",
                              "NTAG 224 DNA Status Detect"
                            },
                     Message = "Perform MIFARE(R) Ultralight / NATG read signature command with PICC.",
                     OtherInfo = "The READ_SIG retrieves the originality signature based on Elliptic Curve Cryptography Digital Signature Algorithm (ECDSA).\r\n" +
                                 "                              The purpose of originality check signature is to protect the product from mass copying")]
        public Status_t ReadSign(byte bAddr, out byte[] aSignature)
        {
          
            IntPtr pBufferPtr = IntPtr.Zero;
            // This 32 never reaches the copy, because GetConfig's out parameter overwrites len
            // before it is used.
            UInt16 len = 32;
            Status_t status = (Status_t)phalMful_ReadSign(m_pDataParams,bAddr,ref pBufferPtr);
            if (status.Equals(Error_Gen.SUCCESS))
            {
                // The status of this query is ignored. GetConfig zeroes its output first, so if
                // the native query writes nothing, len is 0 and the signature array is empty.
                GetConfig((byte)0xA2,out len);
                aSignature = new byte[(int)len];
                System.Runtime.InteropServices.Marshal.Copy(pBufferPtr, aSignature, 0, (int)len);
            }
            else
            {
                // On failure the result is null, unlike the empty arrays returned by Read and
                // similar methods.
                aSignature = null;
            }
            return status;
        }

        [ObsariaRdLib(new string[] { "Ultralight EV1"},
                    Message = "Perform MIFARE(R) Ultralight EV1 check tearing event command with PICC.",
                    OtherInfo = "The CHECK_TEARING_EVENT command enables the application to identify if a tearing event happened on a specified counter element.\r\n" +
                                "                              It takes the counter number as single argument and returns a specified valid flag for this counter. If the returned valid flag is\r\n" +
                                "                              not equal to the predefined value, a tearing event happened.")]
        public Status_t ChkTearingEvent(byte bCntNum, out byte[] aValidFlag)
        {
           // A one-byte valid flag written by the native side; emptied on failure.
           aValidFlag = new byte[1];
           Status_t status = (Status_t)phalMful_ChkTearingEvent(m_pDataParams,bCntNum,aValidFlag);
            if (!status.Equals(Error_Gen.SUCCESS))
            {
                aValidFlag = new byte[0];
            }
            return status;
        }


        [ObsariaRdLib(new string[] { "Ultralight AES",
                              "NTAG 210u","NTAG 213 TagTamper",
                              "NTAG 223 DNA","NTAG 223 DNA Status Detect","NTAG 224 DNA",
                              "NTAG 224 DNA Status Detect"
                            },
                    Message = "Perform MIFARE(R) Ultralight / NATG Write Signature command with PICC.",
                    OtherInfo = "The WRITE_SIG command allows the writing of a customized originality signature into the dedicated originality signature memory.")]
        public Status_t WriteSign(byte bAddress, byte[] aSignature)
        {
            // The signature bytes are forwarded without a length argument.
            return (Status_t)phalMful_WriteSign(m_pDataParams,bAddress,aSignature);
        }

        [ObsariaRdLib(new string[] { "Ultralight AES",
                              "NTAG 210u","NTAG 213 TagTamper",
                              "NTAG 223 DNA","NTAG 223 DNA Status Detect","NTAG 224 DNA",
                              "NTAG 224 DNA Status Detect"
                            },
                    Message = "Perform MIFARE(R) Ultralight / NATG Lock Signature command with PICC.",
                    OtherInfo = "The LOCK_SIG command allows the user to unlock, lock or permanently lock the dedicated originality signature memory.\r\n" +
                                "                              The originality signature can only be unlocked, if the originality signature is not permanently locked.")]
        public Status_t LockSign(byte bLockMode)
        {
            // bLockMode is passed through unchanged; no range check is made here.
            return (Status_t)phalMful_LockSign(m_pDataParams,bLockMode);
        }

        [ObsariaRdLib(new string[] { "Ultralight EV1","Ultralight AES" },
                    Message = "Perform MIFARE(R) Ultralight Virtual Card Select command with PICC.",
                    OtherInfo = "The VCSL command is used to enable a unique identification and selection process across different physical \r\n" +
                                "                              MIFARE product-based cards and virtual MIFARE implementations. The command requires a 16-byte installation \r\n" +
                                "                              identifier IID and a 4-byte PCD capability value as parameters")]
        public Status_t VirtualCardSelect(byte[] aVCIID,out byte aVCTID)
        {
            // Assigned first because an out parameter must be set, and the native call takes it by
            // ref.
            aVCTID = 0;
            // aVCIID.Length is read directly, so a null array throws NullReferenceException before
            // the native call. The length is cast to byte.
            Status_t status =(Status_t)phalMful_VirtualCardSelect(m_pDataParams,aVCIID,(byte)aVCIID.Length,ref aVCTID);
            return status;
        }

        [ObsariaRdLib(new string[] { "NTAG 213 TagTamper","NTAG 223 DNA Status Detect","NTAG 224 DNA Status Detect" },
                    Message = "Perform NTAG Tag Temper Status Read.",
                    OtherInfo = "The READ_TT_Status command provides the information about the tag tamper status which is detected when\r\n" +
                                "                              the product is powered by an RF field.")]
        public Status_t ReadTTStatus(byte bAddr,out byte[] aData)
        {
            // Five-byte buffer (TT_STATUS_LENGTH), emptied on failure.
            aData = new byte[Generic.TT_STATUS_LENGTH];
            Status_t status = (Status_t)phalMful_ReadTTStatus(m_pDataParams,bAddr,aData);
            if (!status.Equals(Error_Gen.SUCCESS))
            {
                aData = new byte[0];
            }
            return status;
        }

        [ObsariaRdLib(new string[] { "Ultralight AES" },
                    Message = "Get the configuration like CMAC Status and to retrieve additional information.",
                    OtherInfo = "This is an utility method for internal purpose of the library.")]
        public Status_t GetConfig(UInt16 wConfig, out UInt16 wValue)
        {
            // Zeroed so that a native call that writes nothing leaves 0. ReadSign depends on this
            // when it sizes the signature.
            wValue = 0x0000;
            return (Status_t)phalMful_GetConfig(m_pDataParams, wConfig, ref wValue);
        }

        [ObsariaRdLib(new string[] { "Ultralight AES" },
                    Message = "Set the configuration like CMAC Status and to retrieve additional information.",
                    OtherInfo = "This is an utility method for internal purpose of the library.")]
        public Status_t SetConfig(UInt16 wConfig, UInt16 wValue)
        {
            // Both values are passed through without validation.
            return (Status_t)phalMful_SetConfig(m_pDataParams, wConfig, wValue);
        }

        [ObsariaRdLib(new string[] { "NTAG 223 DNA","NTAG 223 DNA Status Detect","NTAG 224 DNA",
                              "NTAG 224 DNA Status Detect" },
                    Message = "Compute SUNCMAC.",
                    OtherInfo = "Input for SUNCAMC computation will be the data in hex values (not mirrored ASCII values) of the UID, \r\n" +
                    "                              NFC counter and Status Detect (if applicable).")]
        public Status_t CalculateSUNCMAC(UInt16 wKeyNo, UInt16 wKeyVer, byte[] pIndata, out byte[] pRespMac)
        {
            // An eight-byte MAC buffer. Unlike the read methods, it is returned at full length
            // even when the status is not success.
            pRespMac = new byte[8];

            // The input length comes from the array, or 0 for null, and is cast to UInt16.
            return (Status_t)phalMful_CalculateSunCMAC(m_pDataParams, wKeyNo, wKeyVer, pIndata, (pIndata != null)?(UInt16)pIndata.Length:(UInt16)0, pRespMac);
        }

        public IntPtr m_pDataParams
        {
            get
            {
                // Pinning keeps this address the same for every call while the handle is
                // allocated. AddrOfPinnedObject throws InvalidOperationException if the handle was
                // never allocated.
                return m_pDataParamsInt.AddrOfPinnedObject();
            }
        }
    }
}
