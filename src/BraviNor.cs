/*
 * Declares the status, option and configuration constants for a reader library, and a managed
 * wrapper over a native library for I18000p3m3 tag commands. The Generic wrappers pass an address
 * from a pinned GCHandle to each native call and copy any reply from native memory into a managed
 * byte array. Sw supplies that handle by pinning a one-element DataParams_t array in its
 * constructor, which Init then fills through a ref to element 0. The expected order is to
 * construct Sw, call Init, and only then call the Generic commands.
 */
using System;
using System.Linq;

namespace BraviNor
{
#region enums

    /// <summary>
    /// Communication error codes stored as a byte. Several members share a value, with each other
    /// or with members of the other enums, so converting a value back to a name can give either
    /// name.
    /// </summary>
    public enum Error_Comm : byte
    {
        IO_TIMEOUT          = 0x01,
        INTEGRITY_ERROR     = 0x02,
        COLLISION_ERROR     = 0x03,
        BUFFER_OVERFLOW     = 0x04,
        FRAMING_ERROR       = 0x05,
        PROTOCOL_ERROR      = 0x06,
        AUTH_ERROR          = 0x07,
        READ_WRITE_ERROR    = 0x08,
        TEMPERATURE_ERROR   = 0x09,
        RF_ERROR            = 0x0A,
        INTERFACE_ERROR     = 0x0B,
        LENGTH_ERROR        = 0x0C,
        EXT_RF_ERROR        = 0x10,
        NOISE_ERROR         = 0x11,
        ABORTED             = 0x12,
        AUTH_NOT_SUPPORTED  = 0x14,
        /// <summary>
        /// AUTH_DELAY and AUTHENTICATION_DELAY below are both 0xAD; comparing either member to a
        /// status byte gives the same result.
        /// </summary>
        AUTH_DELAY          = 0xAD,

        RESOURCE_ERROR      = 0x0D,
        INTERNAL_ERROR      = 0x7F,
        INVALID_PARAMETER   = 0x21,

        // set if UseCondition is violated (usage error)
        USE_CONDITION = 0x25,

        // Error codes
        AUTHENTICATION_DELAY    = 0xAD,
        /// <summary>
        /// 0x72 is also Error_Gen.SUCCESS_INCOMPLETE_BYTE, so the same byte appears in both the
        /// error list and the success list.
        /// </summary>
        INCOMPLETE_BYTE         = 0x72
    }

    /// <summary>
    /// Start values for custom ranges. Bal.Error.ERR_DLL (0x80), the Hal.Error codes (0xB0 to 0xB7)
    /// and the CryptoASym.Error codes (0x80 to 0x83) all sit at or above ERROR_BEGIN.
    /// </summary>
    public enum CustomCodes
    {
        //
        // Error codes
        //

        // default value for PH_ERR_CUSTOM_BEGIN
        ERROR_BEGIN = 0x80,

        //
        // Config codes
        //
        CONFIG_BEGIN = 0xE000          // default value for PH_CONFIG_CUSTOM_BEGIN
    }

    /// <summary>
    /// Parameter error codes in the range 0x20 to 0x31. INVALID_PARAMETER (0x21) and USE_CONDITION
    /// (0x25) repeat the values of the same-named Error_Comm members.
    /// </summary>
    public enum Error_Param : byte
    {
        INVALID_DATA_PARAMS = 0x20,
        INVALID_PARAMETER   = 0x21,
        PARAMETER_OVERFLOW  = 0x22,
        UNSUPPORTED_PARAMETER  = 0x23,
        UNSUPPORTED_COMMAND = 0x24,
        USE_CONDITION       = 0x25,
        KEY                 = 0x26,
        LICENSEE_HAL        = 0x27,
        CANCELED            = 0x28,
        PARAMETER_SIZE = 0x31
    }

    /// <summary>
    /// Success codes. Only SUCCESS is zero, so checking for 0x00 alone misses the chaining (0x71)
    /// and incomplete-byte (0x72) success cases.
    /// </summary>
    public enum Error_Gen : byte
    {
        SUCCESS = 0x00,
        SUCCESS_CHAINING = 0x71,
        SUCCESS_INCOMPLETE_BYTE = 0x72,
    }

    /// <summary>
    /// Component identifiers as a byte, grouped into ranges: 0x01 to 0x0C, 0x10 to 0x28 with gaps,
    /// 0x30 to 0x38, and 0xE0 to 0xEF.
    /// </summary>
    public enum Error_CompCode : byte
    {
        // layer error code identifiers for core components
        GENERIC = 0x00,
        BAL = 0x01,
        HAL = 0x02,
        PAL_ISO14443P3A = 0x03,
        PAL_ISO14443P3B = 0x04,
        PAL_ISO14443P4A = 0x05,
        PAL_ISO14443P4 = 0x06,
        PAL_MIFARE  = 0x07,
        PAL_FELICA = 0x08,
        PAL_EPCUID = 0x09,
        PAL_SLI15693 = 0x0A,
        PAL_I18000P3M3 = 0x0B,
        PAL_I18092MPI = 0x0C,

        // layer error code identifiers for application components
        AL_MFC = 0x10,
        AL_MFUL = 0x11,
        AL_MFP = 0x12,
        AL_VCA = 0x13,
        AL_FELICA = 0x14,
        AL_ICODE = 0x15,
        AL_I18000P3M3 = 0x18,
        AL_MFDF = 0x19,
        AL_P40CMDPRIV = 0x1A,

        AL_MFDFEVX = 0x20,
        AL_MFPEVX = 0x21,
        AL_MFDFLIGHT = 0x23,
        AL_MIFAREPRIMENTAG = 0x24,
        AL_MFIDENTITY = 0x25,
        AL_MFNTAG42XDNA = 0x26,
        AL_MFDUOX = 0x27,

        AL_NTAGXDNA = 0x28,

        DL_AMP = 0x30,
        DL_THSTRM = 0x31,
        DL_OSCI = 0x32,
        DL_RDFPGA = 0x33,
        DL_MSTAMPOSC = 0x34,
        DL_STEPPER = 0x35,
        DL_POWERSUPPLY = 0x36,
        DL_SPA = 0x37,
        DL_ISO3 = 0x38,

        CIDMANAGER = 0xE0,
        CRYPTOSYM = 0xE1,
        KEYSTORE = 0xE2,
        TOOLS = 0xE3,
        CRYPTORNG = 0xE4,
        TMIUTILS = 0xE5,
        CRYPTOASYM = 0xE6,

        LOG = 0xEF
    }

#endregion

#region classes

    /// <summary>
    /// Option words for exchange calls. The low nibble holds a mode number, and bits 14 and 15 hold
    /// buffering flags, so a mode and a buffer flag can be OR'd together without clashing.
    /// </summary>
    public static class ExchangeOptions
    {
        /// <summary>
        /// Value.OFF is 0, so DEFAULT means no mode and no buffering bits.
        /// </summary>
        public const int DEFAULT = (int)Value.OFF;
        public const int TXCHAINING = 0x01;
        public const int RXCHAINING = 0x02;
        public const int RXCHAINING_BUFSIZE = 0x03;
        public const int BYTES_TO_READ = 0x04;

        /// <summary>
        /// Masking an option word with 0x0F gives back the mode. For example, BUFFER_CONT |
        /// RXCHAINING = 0xC002, and 0xC002 &amp; MODE_MASK = 0x02.
        /// </summary>
        public const int MODE_MASK = 0x0F;

        /// <summary>
        /// The two flag bits are independent. The BUFFER_* values below are built from them.
        /// </summary>
        public const int LEAVE_BUFFER_BIT = 0x4000;
        public const int BUFFERED_BIT = 0x8000;

        /// <summary>
        /// BUFFER_FIRST has only BUFFERED_BIT set, BUFFER_LAST has only LEAVE_BUFFER_BIT set, and
        /// BUFFER_CONT has both (0x8000 | 0x4000 = 0xC000).
        /// </summary>
        public const int BUFFER_FIRST = 0x8000;
        public const int BUFFER_CONT = 0xC000;
        public const int BUFFER_LAST = 0x4000;
    }

    /// <summary>
    /// On and off flags. ON and SUPPORTED are both 1, and OFF and UNSUPPORTED are both 0, so the
    /// paired names can be used interchangeably.
    /// </summary>
    public enum Value
    {
        ON = 1,
        OFF = 0,
        SUPPORTED = 1,
        UNSUPPORTED = 0,
    }

#endregion

}

namespace BraviNor.Bal
{
    public enum Config : int
    {
        TIMEOUT_WRITE_MS = 0,
        TIMEOUT_READ_MS = 1
    }

    /// <summary>
    /// 0x80 matches CustomCodes.ERROR_BEGIN.
    /// </summary>
    public enum Error : byte
    {
        ERR_DLL = 0x80
    }
}


namespace BraviNor.Hal
{

    public enum FDTValue : byte
    {
        MINFDT_106_US = 101,
        MINFDT_212_US = 127,
        MINFDT_424_US = 119,
        MINFDT_848_US = 128
    }

    public enum CardType : byte
    {
        CURRENT   = 0,
        ISO14443A = 1,
        ISO14443B = 2,
        FELICA    = 3,
        ISO15693  = 4,
        ICODEEPCUID = 5,
        I18000P3M3   = 6,
        I18092MPI   = 7,
        I18092MPT = 8
    }

    public enum BalConnectionType : int
    {
        RS232   = 0,
        SPI     = 1,
        I2C     = 2
    }

    /// <summary>
    /// I2C is 2 here and in BalConnectionType, but TDA takes 1, while 1 means SPI there, so the two
    /// enums cannot be swapped for each other.
    /// </summary>
    public enum CommunicationType : ushort
    {
        TDA     = 1,
        I2C     = 2
    }

    /// <summary>
    /// Codes in 0xB0 to 0xB7, above CustomCodes.ERROR_BEGIN.
    /// </summary>
    public enum Error : byte
    {
        ISO3_ERR_ISO3                           = 0xB0,
        ISO3_ERR_IIR_FILTER_OVERFLOW            = 0xB1,
        ISO3_ERR_INCOMPATIBLE_SERVER_VERSION    = 0xB2,
        ISO3_ERR_INCOMPATIBLE_FPGA_VERSION      = 0xB3,
        RDFPGAV6_ERR_DLL                        = 0xB4,
        MP300_ERR_MP300                         = 0xB5,
        MP300_ERR_ADJUST_RX_CHANNEL_2           = 0xB6,
        MP300_ERR_FDT_METHODE2_NOT_SUPPORTED    = 0xB7
    }

    /// <summary>
    /// Configuration identifiers stored as int. The numbering skips values (0x19 to 0x20, 0x20 to
    /// 0x2E), so iterating by increment does not visit only defined members.
    /// </summary>
    public enum Config : int
    {
        PARITY                              = 0x00,
        TXCRC                               = 0x01,                   //!< Internal CRC activ for ISO14443A, ISO14443B and ISO15693
        RXCRC                               = 0x02,                  //!< Internal CRC activ for ISO14443A, ISO14443B and ISO15693
        TXLASTBITS                          = 0x03,            //!< Number of bits transferred from the last byte in an ISO14443A frame
        RXLASTBITS                          = 0x04,            //!< Number of bits received in the last received byte in an ISO14443A frame
        RXALIGN                             = 0x05,                 //!< Bit alignment in the first byte of an ISO14443A frame
        RXDEAFBITS                          = 0x06,
        TXWAIT_US                           = 0x07,
        CLEARBITSAFTERCOLL                  = 0x08,
        TXDATARATE                          = 0x09,              //!< set up Transmit-data speed
        RXDATARATE                          = 0x0A,             //!< set up Receive data speed
        MODINDEX                            = 0x0B,                 //!< Modulation index for A- and B-modulation
        ASK100                              = 0x0C,                      //!< Modulation index for ASK100

        TIMEOUT_VALUE_US 					= 0x0D,  //!< Timer reload value in units of MicroSeconds
        TIMEOUT_VALUE_MS 					= 0x0E,  //!< Timer reload value in units of MilliSeconds

        SUBCARRIER                          = 0x0F,               //!< Communication is done on which subcarrier?
        TIMING_MODE                         = 0x10,             //!< Continuous Wave, TimeDomain or Pulse during communication
        TIMING_US                           = 0x11,
        TIMING_MS                           = 0x12,
        FIELD_OFF_TIME                      = 0x13,
        FIELD_RECOVERY_TIME                 = 0x14,
        SYMBOL_START                        = 0x15,              //!< Time domain segment
        SYMBOL_END                          = 0x16,                  //!< Time domain segment
        FRAME_SYNC          				= 0x17,
        TXDATANUM                           = 0x18,                  //!< Only supported by few readers for ISO15693C
        CARD_TYPE                           = 0x19,
        READER_IC                           = 0x20,
        DISABLE_MF_CRYPTO1                  = 0x2E,        //!< Specific for Mifare PHAL

        ADDITIONAL_INFO                     = 0x2F,          //!< contains pointer to 2nd Struct is needed
        RXBUFFER_STARTPOS                   = 0x30,          //!< Sets the start position in the Rx buffer to configured value for next received data
        RXBUFFER_BUFSIZE                    = 0x31,              //!< Returns the Size of the allocated Rx Buffer
        TXBUFFER_BUFSIZE                    = 0x32,              //!< Returns the Size of the allocated Tx Buffer
        TXBUFFER_LENGTH                     = 0x33,                  //!< Returns length of data contained in the Tx Buffer
        TXBUFFER                            = 0x34,                              //!< Returns the Tx Buffer itself
        MAX_PRECACHED_BYTES                 = 0x35,  //!< Max. number of bytes local cached in UART
        BAL_CONNECTION                      = 0x40,		   //!< PHHAL_HW_BAL_CONNECTION_xxx
        SERIAL_BITRATE            	        = 0x41,           //!< for loop initialization only set up serial speed

        // Injection Control Params
        RFRESET_ON_TIMEOUT                  = 0x50,        //!< As long as not reset by client set by protocol specific layers
        SETMINFDT                           = 0x51,

        SAM_COMMUNICATION_TYPE              = 0x60,
        I2C_SLAVE_ADDRESS                   = 0x61,
        I2C_BITRATE                         = 0x62,                             //!< communication bitrate
        I2C_TIMEOUT_MS                      = 0x63,

        /// <summary>
        /// These two identifiers have bit 0x8000 set. They still fit in 16 bits and stay below
        /// CustomCodes.CONFIG_BEGIN (0xE000).
        /// </summary>
        TIMER_DEVIATION_PROXIMITY_CHECK     =  0x8013,   //!<  To select timer deviation. This timer may increase or decrease from predefine FDT timer value.
        IN_REPLY_PROCESS_CMD                =  0x8014         //!<  Additional cmd to process in case of after authentication
    }
}

namespace BraviNor.CryptoSym
{
    /// <summary>
    /// Value 3 is not assigned, and INVALID is 0xFFFF, well above every real mode.
    /// </summary>
    public enum CipherMode : int
    {
        ECB = 0,        //!< crypto library scheme: ECB
        CBC = 1,        //!< crypto library scheme: CBC
        CBC_DF4 = 2,  //!< Reserved for future use. not supported yet.
        CCM     = 4,      //!< Reserved for future use. not supported yet.
        CCM_STAR     = 5,  //!< Reserved for future use. not supported yet.
        INVALID = 0xFFFF
    }

    /// <summary>
    /// Values 4 and 5 are not used, so ADDITIONAL_INFO jumps to 6.
    /// </summary>
    public enum Config : int
    {
        KEY_TYPE            = 0,                  //!< Key type
        KEY_SIZE            = 1,                  //!< size of the key in bytes
        BLOCK_SIZE          = 2,                //!< size of a internal processed block
        KEEP_IV             = 3,
        ADDITIONAL_INFO		= 6,               //!< Additional info for crypto operation
        CCM_TAG_LENGTH      = 7                 //!< TAG Length for CCM Dataset
    }

    /// <summary>
    /// DESFIRE and DESFIRE_2K3DES_FULL are both 0. DESFIRE_2K3DES_HALF sets only bit 0x8000, so it
    /// can be OR'd onto a low option value.
    /// </summary>
    public enum DiversificationOption : int
    {
        INVALID                 = 0xFFFF,
        DESFIRE                 = 0,                            //Use MIFARE DESFire diversification
        MIFARE_PLUS             = 1,                         //Use mifare PLUS diversification
        MIFARE_ULTRALIGHT       = 2,           //Use mifare ultraLight C  diversification
        DESFIRE_2K3DES_FULL = 0,  //Desfire Option for 2K3DES in Seed Length came more then 8 Byte
        /// <summary>
        /// For example, DESFIRE | DESFIRE_2K3DES_HALF = 0x8000, and MIFARE_PLUS |
        /// DESFIRE_2K3DES_HALF = 0x8001.
        /// </summary>
        DESFIRE_2K3DES_HALF = 0x8000  //Desfire Option for 2K3DES in Seed Length came less then 8 Byte
    }

    public enum KeepIv
    {
        OFF = 0,
        ON  = 1
    }

    public enum KeyType : ushort
    {
        AES128    = 0,      //!< The key is of the AES-128 type
        AES192    = 1,      //!< The key is of the AES-192 type
        AES256    = 2,      //!< The key is of the AES-256 type
        DES       = 3,         //!< The key is of the DES type
        DES2K3    = 4,      //!< Option for 2k3DES

        //not supported yet
        DES3K3    = 5,      //!< Option for 3k3DES
        MIFARE    = 6,      //!< 48Bit Mifare key

        /// <summary>
        /// INAVLID (0xffff) is also the largest value a ushort can hold.
        /// </summary>
        INAVLID = 0xffff
    }

    public enum MacMode : int
    {
        CMAC        = 0,          //!< Mode CMAC
        CBCMAC      = 1,        //!< Mode CBCMAC
        /// <summary>
        /// With no initialiser, INVALID takes the next value after CBCMAC, which is 2.
        /// </summary>
        INVALID
    }

    /// <summary>
    /// The BUFFER_* values match those in ExchangeOptions. AUTH_TAG_AVAILABLE (0x80) sits outside
    /// the buffering bits, so it can be combined with them; for example, BUFFER_LAST |
    /// AUTH_TAG_AVAILABLE = 0x4080.
    /// </summary>
    public enum OptionFlags : int
    {
        DEFAULT     = 0,
        BUFFER_FIRST = 0x8000,
        BUFFER_CONT  = 0xC000,
        BUFFER_LAST = 0x4000,

        /// <summary>
        /// AUTH_TAG_NOT_AVAILABLE is 0, the same as DEFAULT, so it adds no bits when OR'd in.
        /// </summary>
        AUTH_TAG_NOT_AVAILABLE =    0x00,    //!< Authenticated crypto Tag addition not available.
        AUTH_TAG_AVAILABLE  =       0x80         //!< Authenticated crypto Tag addition available.
    }

    public enum PaddingMode : byte
    {
        MODE_1 = 0,
        MODE_2 = 1
    }
}

namespace BraviNor.alI18000p3m3
{
    /// <summary>
    /// Base for the I18000p3m3 wrappers. Each method forwards to a native function, passing the
    /// address of the pinned parameter block, and returns the native ushort result cast to
    /// Status_t.
    /// </summary>
    public abstract class Generic
    {
        /// <summary>
        /// A subclass must allocate this as a pinned handle before any wrapper runs, because
        /// m_pDataParams reads the pinned address from it.
        /// </summary>
        protected System.Runtime.InteropServices.GCHandle m_pDataParamsInt;

#region imports

        /// <summary>
        /// The native imports below take the parameter block as an IntPtr. Managed byte arrays are
        /// passed straight through, and replies come back as native pointers set through ref
        /// arguments.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalI18000p3m3_Ack(IntPtr pDataParams,
        ref IntPtr ppRxBuffer,
        ref ushort pRxBitLength);

        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalI18000p3m3_ReqRn(IntPtr pDataParams,
        byte   bOption,
        ref IntPtr ppRxBuffer);
    
        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalI18000p3m3_Read(IntPtr pDataParams,
        byte   bMemBank,
        byte[] pWordPtr,
        byte   bWordPtrLength,
        byte   bWordCount,
        ref IntPtr ppRxBuffer,
        ref ushort pRxBitLength);
    
        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalI18000p3m3_Write(IntPtr pDataParams,
        byte   bOption,
        byte   bMemBank,
        byte[] pWordPtr,
        byte   bWordPtrLength,
        byte[] pData);

        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalI18000p3m3_Kill(IntPtr pDataParams,
        byte   bOption,
        byte[] pPassword,
        byte   bRecom);

        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalI18000p3m3_Lock(IntPtr pDataParams,
        byte[] pMask,
        byte[] pAction);
    
        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalI18000p3m3_Access(IntPtr pDataParams,
        byte   bOption,
        byte[] pPassword);
    
        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalI18000p3m3_BlockWrite(IntPtr pDataParams,
        byte   bMemBank,
        byte[] pWordPtr,
        byte   bWordPtrLength,
        byte   bWordCount,
        byte[] pData);
    
        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalI18000p3m3_BlockErase(IntPtr pDataParams,
        byte   bMemBank,
        byte[] pWordPtr,
        byte   bWordPtrLength,
        byte   bWordCount);

        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalI18000p3m3_BlockPermaLock(IntPtr pDataParams,
        byte   bRFU,
        byte   bReadLock,
        byte   bMemBank,
        byte[] pBlockPtr,
        byte   bBlockPtrLength,
        byte   bBlockRange,
        byte[] pMask,
        ref IntPtr ppRxBuffer,
        ref ushort pRxBitLength);

        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalI18000p3m3_SetHandle(IntPtr pDataParams,
        byte[] pHandle);

#endregion

#region wrappers

        /// <summary>
        /// Sends Ack and returns the reply with its length in bits. The bit count is rounded up to
        /// whole bytes for the copy.
        /// </summary>
        public Status_t Ack(
            out byte[] pRxBuffer,
            out int pRxBitLength)
        {
            Status_t result;
            ushort wRxBitLength = 0;
            int iRxLength;
            IntPtr ppRxBuffer = IntPtr.Zero;

            result = (Status_t)phalI18000p3m3_Ack(m_pDataParams, ref ppRxBuffer, ref wRxBitLength);

            // Copies only when there is both a pointer and a nonzero bit count. Otherwise the
            // outputs are null and 0, while the native status is still returned.
            if (ppRxBuffer != IntPtr.Zero && wRxBitLength > 0)
            {
                pRxBitLength = wRxBitLength;

                // calculate raw length
                iRxLength = pRxBitLength >> 3;
                // Rounds up when the bit count is not a multiple of 8. For example, 21 bits gives
                // 21 >> 3 = 2, and 21 & 7 = 5, so the result is 3 bytes. The ushort count caps the
                // reply at 8192 bytes.
                if ((pRxBitLength & 0x07) != 0)
                {
                    iRxLength += 1;
                }

                // Marshal.Copy copies the bytes into a managed array, so the caller never holds
                // the native pointer.
                pRxBuffer = new byte[iRxLength];
                System.Runtime.InteropServices.Marshal.Copy(ppRxBuffer, pRxBuffer, 0, iRxLength);
            }
            else
            {
                pRxBitLength = 0;
                pRxBuffer = null;
            }

            return result;
        }

        /// <summary>
        /// Sends ReqRn. No length comes back from the native call, so when the pointer is set
        /// exactly 2 bytes are copied.
        /// </summary>
        public Status_t ReqRn(
            byte bOption,
            out byte[] pRxBuffer)
        {
            Status_t result;
            IntPtr ppRxBuffer = IntPtr.Zero;

            result = (Status_t)phalI18000p3m3_ReqRn(m_pDataParams, bOption, ref ppRxBuffer);

            // Unlike the other readers, this checks only the pointer, with no length.
            if(ppRxBuffer != IntPtr.Zero)
            {
                pRxBuffer = new byte[2];
                System.Runtime.InteropServices.Marshal.Copy(ppRxBuffer, pRxBuffer, 0, 2);
            }
            else
            {
                pRxBuffer = null;
            }

            return result;
        }

        /// <summary>
        /// Reads words from a memory bank and returns the reply with its bit length, using the same
        /// rounding and null handling as Ack.
        /// </summary>
        public Status_t Read(
            byte bMemBank,
            byte[] pWordPtr,
            byte bWordCount,
            out byte[] pRxBuffer,
            out int pRxBitLength)
        {
            Status_t result;
            ushort wRxBitLength = 0;
            int iRxLength;
            IntPtr ppRxBuffer = IntPtr.Zero;
            byte bWordPtrLength;

            // The length argument is the pointer array's length minus one. A 1-byte pointer gives
            // 0 and a 4-byte pointer gives 3, and a null or empty array also gives 0.
            if(pWordPtr!=null && pWordPtr.Length>0)
            {
                // The byte cast wraps for arrays longer than 256. For example, a length of 257
                // gives (byte)256 = 0.
                bWordPtrLength = (byte)(pWordPtr.Length - 1);
            }
            else
            {
                bWordPtrLength = 0;
            }

            result = (Status_t)phalI18000p3m3_Read(m_pDataParams, bMemBank, pWordPtr, bWordPtrLength, bWordCount, 
                ref ppRxBuffer, ref wRxBitLength);

            // A null pointer or a zero bit count gives a null buffer and a length of 0.
            if(ppRxBuffer != IntPtr.Zero && wRxBitLength>0)
            {
                pRxBitLength = wRxBitLength;

                // calculate raw length
                iRxLength = pRxBitLength >> 3;
                // Rounds up to whole bytes. For example, 16 bits gives 2 bytes, and 17 bits gives
                // 3 bytes.
                if ((pRxBitLength & 0x07) != 0)
                {
                    iRxLength += 1;
                }

                pRxBuffer = new byte[iRxLength];
                System.Runtime.InteropServices.Marshal.Copy(ppRxBuffer, pRxBuffer, 0, iRxLength);
            }
            else
            {
                pRxBitLength = 0;
                pRxBuffer = null;
            }

            return result;
        }

        /// <summary>
        /// Writes pData to a bank at the given word pointer. The pointer length is encoded as
        /// length minus one, the same as in Read.
        /// </summary>
        public Status_t Write(
            byte bOption,
            byte bMemBank,
            byte[] pWordPtr,
            byte[] pData)
        {
            byte bWordPtrLength;

            if (pWordPtr != null && pWordPtr.Length > 0)
            {
                bWordPtrLength = (byte)(pWordPtr.Length - 1);
            }
            else
            {
                bWordPtrLength = 0;
            }

            return (Status_t)phalI18000p3m3_Write(m_pDataParams, bOption, bMemBank, pWordPtr, bWordPtrLength, pData);
        }

        /// <summary>
        /// Forwards the password and bRecom unchanged, with no length argument for the password
        /// array.
        /// </summary>
        public Status_t Kill(
            byte bOption,
            byte[] pPassword,
            byte bRecom)
        {
            return (Status_t)phalI18000p3m3_Kill(m_pDataParams, bOption, pPassword, bRecom);
        }

        /// <summary>
        /// Passes the mask and action arrays as they are, with no length argument for either.
        /// </summary>
        public Status_t Lock(
            byte[] pMask,
            byte[] pAction)
        {
            return (Status_t)phalI18000p3m3_Lock(m_pDataParams, pMask, pAction);
        }

        /// <summary>
        /// Passes the password array with no length argument.
        /// </summary>
        public Status_t Access(
            byte bOption,
            byte[] pPassword)
        {
            return (Status_t)phalI18000p3m3_Access(m_pDataParams, bOption, pPassword);
        }

        /// <summary>
        /// Block write uses the same length-minus-one encoding for the word pointer and passes
        /// bWordCount and pData through.
        /// </summary>
        public Status_t BlockWrite(
            byte bMemBank,
            byte[] pWordPtr,
            byte bWordCount,
            byte[] pData)
        {
            byte bWordPtrLength;

            if (pWordPtr != null && pWordPtr.Length > 0)
            {
                bWordPtrLength = (byte)(pWordPtr.Length - 1);
            }
            else
            {
                bWordPtrLength = 0;
            }

            return (Status_t)phalI18000p3m3_BlockWrite(m_pDataParams,
                bMemBank,
                pWordPtr,
                bWordPtrLength,
                bWordCount,
                pData);
        }

        /// <summary>
        /// Block erase uses the same word pointer encoding as Read, and no data array.
        /// </summary>
        public Status_t BlockErase(
            byte bMemBank,
            byte[] pWordPtr,
            byte bWordCount)
        {
            byte bWordPtrLength;

            if (pWordPtr != null && pWordPtr.Length > 0)
            {
                bWordPtrLength = (byte)(pWordPtr.Length - 1);
            }
            else
            {
                bWordPtrLength = 0;
            }

            return (Status_t)phalI18000p3m3_BlockErase(m_pDataParams,
                bMemBank,
                pWordPtr,
                bWordPtrLength,
                bWordCount);
        }

        /// <summary>
        /// Sends BlockPermaLock. The block pointer length is encoded as length minus one, and the
        /// reply is returned with its bit length using the same rounding and null handling as Read.
        /// </summary>
        public Status_t BlockPermaLock(
            byte bRFU,
            byte bReadLock,
            byte bMemBank,
            byte[] pBlockPtr,
            byte bBlockRange,
            byte[] pMask,
            out byte[] pRxBuffer,
            out int pRxBitLength)
        {
            Status_t result;
            ushort wRxBitLength = 0;
            int iRxLength;
            IntPtr ppRxBuffer = IntPtr.Zero;
            byte bBlockPtrLength;

            if(pBlockPtr!=null && pBlockPtr.Length>0)
            {
                // A 2-byte block pointer gives 1, and a null or empty array gives 0.
                bBlockPtrLength = (byte)(pBlockPtr.Length - 1);
            }
            else
            {
                bBlockPtrLength = 0;
            }

            result = (Status_t)phalI18000p3m3_BlockPermaLock(m_pDataParams,
                bRFU,
                bReadLock,
                bMemBank,
                pBlockPtr,
                bBlockPtrLength,
                bBlockRange,
                pMask,
                ref ppRxBuffer,
                ref wRxBitLength);

            // The reply is copied only when the native call gave a pointer and a nonzero bit
            // count.
            if(ppRxBuffer != IntPtr.Zero && wRxBitLength>0)
            {
                pRxBitLength = wRxBitLength;

                // calculate raw length
                iRxLength = pRxBitLength >> 3;
                // Rounds up to whole bytes. For example, 9 bits gives 9 >> 3 = 1, and 9 & 7 = 1,
                // so the result is 2 bytes.
                if ((pRxBitLength & 0x07) != 0)
                {
                    iRxLength += 1;
                }

                pRxBuffer = new byte[iRxLength];
                System.Runtime.InteropServices.Marshal.Copy(ppRxBuffer, pRxBuffer, 0, iRxLength);
            }
            else
            {
                pRxBitLength = 0;
                pRxBuffer = null;
            }

            return result;
        }

        /// <summary>
        /// Passes the handle bytes to the native side with no length argument.
        /// </summary>
        public Status_t SetHandle(
            byte[] pHandle)
        {
            return (Status_t)phalI18000p3m3_SetHandle(m_pDataParams, pHandle);
        }

#endregion

#region properties

        /// <summary>
        /// The address of the pinned parameter block that every wrapper passes to the native side.
        /// </summary>
        public IntPtr m_pDataParams
        {
            // AddrOfPinnedObject throws if the handle is not allocated as pinned, for example
            // before a subclass constructor runs or after the finalizer frees it.
            get { return m_pDataParamsInt.AddrOfPinnedObject(); }
        }

#endregion
    }

    /// <summary>
    /// Software variant. It owns the parameter block that Generic's wrappers pass to the native
    /// side.
    /// </summary>
    public class Sw : alI18000p3m3.Generic
    {
        /// <summary>
        /// Pack=1 puts the fields in declared order with no padding. Marshal.SizeOf of this layout
        /// is what the first Init overload reports to the native side.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=1)]
        public unsafe struct DataParams_t
        {
            public ushort wId;
            public IntPtr pPalI18000p3m3DataParams;
            /// <summary>
            /// The fixed buffer is why the struct is declared unsafe. It holds exactly 2 bytes
            /// inline, with no separate array.
            /// </summary>
            public fixed byte abHandle[2];
            public byte bHandleValid;
        }

        /// <summary>
        /// A one-element array, so that it can be pinned as a whole. Element 0 is the struct whose
        /// address m_pDataParams returns.
        /// </summary>
        DataParams_t[] m_DataParamsInt;

#region imports

        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")]
        private static extern ushort phalI18000p3m3_Sw_Init(ref DataParams_t m_pDataParams,
        ushort wSizeOfDataParams,
        IntPtr pPalI18000p3m3DataParams);

#endregion

#region wrappers

        /// <summary>
        /// Initialises the pinned struct through a ref to element 0, which is the same memory
        /// m_pDataParams points to. It also passes the address of the given palI18000p3m3 object's
        /// data, so a null argument throws before the native call.
        /// </summary>
        public Status_t Init(
            BraviNor.palI18000p3m3.Generic pPalI18000p3m3)
        {
            return (Status_t)phalI18000p3m3_Sw_Init(ref m_DataParamsInt[0],
                (ushort)System.Runtime.InteropServices.Marshal.SizeOf(typeof(DataParams_t)),
                pPalI18000p3m3.m_pDataParams);
        }

        /// <summary>
        /// Same as the first Init, but the caller chooses the size. The ushort cast keeps only the
        /// low 16 bits of wDataParamSize.
        /// </summary>
        public Status_t Init(int wDataParamSize, BraviNor.palI18000p3m3.Generic pPalI18000p3m3)
        {
            return (Status_t)phalI18000p3m3_Sw_Init(ref m_DataParamsInt[0], (ushort)wDataParamSize, pPalI18000p3m3.m_pDataParams);
        }

#endregion

        /// <summary>
        /// Pins the array at construction, so the parameter block's address stays fixed for the
        /// object's lifetime and Generic can pass it to native calls.
        /// </summary>
        public Sw() : base()
        {
            m_DataParamsInt = new DataParams_t[1];

            m_pDataParamsInt = System.Runtime.InteropServices.GCHandle.Alloc(m_DataParamsInt, System.Runtime.InteropServices.GCHandleType.Pinned);
        }

        /// <summary>
        /// The finalizer releases the pin. The IsAllocated check avoids freeing a handle that was
        /// never allocated or was already freed.
        /// </summary>
        ~Sw()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }
        
#region properties
  
        /// <summary>
        /// The getter returns a copy of element 0 because DataParams_t is a struct. The setter
        /// writes into the pinned element, so the next native call sees the new values.
        /// </summary>
        public DataParams_t DataParams
        { 
            get { return m_DataParamsInt[0]; } 
            set { m_DataParamsInt[0] = value; }
        }

#endregion
    }
}


namespace BraviNor.alMfDuoX
{

    /// <summary>
    /// GPIO and power option values. Output keeps control codes in 0x00 to 0x02, with
    /// PAUSE_RELEASE_NFC on the separate bit 0x80.
    /// </summary>
    public static class GPIO_Operation
    {

        public enum Output
        {
            GPIO_CONTROL_CLEAR  =   0x00,
            GPIO_CONTROL_SET    =   0x01,
            GPIO_CONTROL_TOGGLE =   0x02,
            PAUSE_RELEASE_NFC   =   0x80
        }

        public static class DownStreamPowerOut
        {
            /// <summary>
            /// The two flags use separate bits (0x01 and 0x02), so both can be set in one byte as
            /// 0x03.
            /// </summary>
            public static readonly byte ENABLE_POWER_HARVEST    =   0x01;
            public static readonly byte EXECUTE_MEASUREMENT     =   0x02;

            /// <summary>
            /// The levels step by 4 from 4 to 36, with CURRENT_MAX_AVAILABLE at 60. All of them
            /// stay below 64.
            /// </summary>
            public enum Voltage_1_8
            {
                CURRENT_100uA       =  4,
                CURRENT_300uA       =  8,
                CURRENT_500uA       =  12,
                CURRENT_1mA         =  16,
                CURRENT_2mA         =  20,
                CURRENT_3mA         =  24,
                CURRENT_5mA         =  28,
                CURRENT_7mA         =  32,
                CURRENT_10mA        =  36,
                CURRENT_MAX_AVAILABLE = 60
            }

            /// <summary>
            /// Each member equals its Voltage_1_8 counterpart plus 64, which is bit 0x40 set. For
            /// example, CURRENT_1mA is 16 + 64 = 80, so the two lists never overlap.
            /// </summary>
            public enum Voltage_2
            {
                CURRENT_100uA       =  68,
                CURRENT_300uA       =  72,
                CURRENT_500uA       =  76,
                CURRENT_1mA         =  80,
                CURRENT_2mA         =  84,
                CURRENT_3mA         =  88,
                CURRENT_5mA         =  92,
                CURRENT_7mA         =  96,
                CURRENT_10mA        =  100,
                CURRENT_MAX_AVAILABLE = 124
            }
        }
    }
}

namespace BraviNor.CryptoASym
{

#region enums

    /// <summary>
    /// Value 5 is not assigned, so the Brainpool members start at 6.
    /// </summary>
    public enum CurveID : byte
    {
        NONE             =          0,
        SECP_192R1       =          1,
        SECP_224R1       =          2,
        SECP_256R1       =          3,
        SECP_384R1       =          4,
        BRAINPOOL_256R1  =          6,
        BRAINPOOL_384R1  =          7
    }
    
    /// <summary>
    /// Codes from 0x80, the value of CustomCodes.ERROR_BEGIN.
    /// </summary>
    public enum Error : byte
    {
        UNSUPPORTED_CURVE_ID = 0x80,
        UNSUPPORTED_KEY_PAIR_TYPE = 0x81,
        UNSUPPORTED_HASH_ALGO = 0x82,
        VERIFICATION_FAILED = 0x83
    }

    /// <summary>
    /// Values 1 and 2 are unused. NOT_APPLICABLE (0) is the only value below SHA224.
    /// </summary>
    public enum HashAlgo : int
    {
        NOT_APPLICABLE = 0,
        SHA224 =     3,
        SHA256 =     4,
        SHA384 =     5,
        SHA512 =     6
    }

    /// <summary>
    /// Key kinds in the high nibble of a ushort: 0x1000, 0x2000, and 0xF000 for INVALID.
    /// </summary>
    public enum Key : ushort
    {
        PRIVATE_KEY  =       0x1000,
        PUBLIC_KEY    =       0x2000,
        INVALID       =       0xF000                         // Invalid
    }

    /// <summary>
    /// INAVLID (0xFFFF) is kept apart from ECC (0x0200).
    /// </summary>
    public enum KeyType : int
    {
        ECC =        0x0200,         // ECC
        INAVLID =    0xFFFF          // Invalid
    }

#endregion

}
