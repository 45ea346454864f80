namespace BraviNor.palSli15693
{
    public enum Config
	{
        FLAGS = 0x00,				/* Flags Associated with Tx request over-wriiting Path-LayerInternal Flags*/
        ADD_INFO = 0x01,			/* Additional information */
        TIMEOUT_US = 0x02,			/* Timeout microseconds */
        TIMEOUT_MS = 0x03,			/* Timeout milliseconds */
        TXDATARATE = 0x04,			/* Bitrate for Tx */
        /// <summary>
        /// Must be set before activation, since it only takes effect then.
        /// </summary>
        RXDATARATE = 0x05,			/* Bitrate for Rx. configure before activate card */
        T1_PARAMETER = 0x06,		/* T1 Parameter is to be sent to PICC or not */
        ENABLE_BUFFERING = 0x07,	/* Buffereing mode Enable or Disbale */
        MAX_RETRYCOUNT = 0x08,		/* Retry count for exchange */
        IC_MFGCODE = 0x09,			/* Manufacturer Code */
        TRANSPARENT = 0x10			/* Transparent Tx and Rx */
	}

	public enum DataRate : byte
	{
        KBPS_26 = 0x1A,
        KBPS_53 = 0x1B,
        KBPS_106 = 0x1C,
        KBPS_212 = 0x1D
    }

	public enum Error : byte
	{
		/// <summary>
		/// Base error 0x80; the card's own error code is reported separately through I15693Errors.
		/// </summary>
		ISO15693 						= 0x80,
		IN_PROCESS_REPLY_PART1_ERROR 	= 0x81,
		IN_PROCESS_REPLY_PART2_ERROR 	= 0x82
	}

	public enum ExtendedFlags : byte
	{
        /// <summary>
        /// Shares 0x80 with RFU3, so the two cannot be told apart by value.
        /// </summary>
        INVENTORY_READ_EXTENSION = 0x80,
        EAS_MODE = 0x01,
        UID_MODE = 0x02,
        CID_COMPARE = 0x04,
        CID_RESPONSE = 0x08,
        SKIP_DATA = 0x10,
        GOTO_QUIET = 0x20,
        GOTO_PERSISTENT_QUIET = 0x40,
        RFU3 = 0x80
    }

    public enum I15693Errors : byte
	{
		NOT_SUPPORTED 	= 0x01,
		FORMAT 			= 0x02,
		OPTION			= 0x03,
		GENERIC 		= 0x0F,
		BLOCK_NA 		= 0x10,
		BLOCK_LOCKED1 	= 0x11,
		BLOCK_LOCKED2 	= 0x12,
		BLOCK_WRITE1 	= 0x13,
		BLOCK_WRITE2 	= 0x14
	}

	public enum OptionsActivate
	{
        DEFAULT = 0x00,
        /// <summary>
        /// Equal to DEFAULT; addressed mode is the default.
        /// </summary>
        ADDRESSED = 0x00,
        SELECTED = 0x01
    }

	public enum OptionsEof
	{
        NEXT_SLOT = 0x00,
        NEXT_SLOT_INV_READ = 0x01,
        WRITE_ALIKE = 0x02,
        WRITE_ALIKE_WITH_WAIT = 0x03
    }

	/// <summary>
	/// Request flag bits; 0x10 and 0x20 mean different things depending on INVENTORY, so use
	/// ReqFlagsInv or ReqFlagsNoInv for them.
	/// </summary>
	public enum ReqFlags : byte
	{
        TWO_SUB_CARRIERS = 0x01,
        DATA_RATE = 0x02,
        INVENTORY = 0x04,
        PROTOCOL_EXTENSION = 0x08,
        OPTION = 0x40,
        FAST_DATA_RATE = 0x80
    }

	public enum ReqFlagsInv : byte
	{
        AFI = 0x10,
        NBSLOTS = 0x20,
        OPTION = 0x40,
        FAST_DATA_RATE = 0x80
    }

	public enum ReqFlagsNoInv : byte
	{
        SELECTED = 0x10,
        ADDRESSED = 0x20,
        OPTION = 0x40,
        FAST_DATA_RATE = 0x80
    }

	public enum RespFlags : byte
	{
        ERROR = 0x01,
        EXTENSION = 0x08
    }

	public enum Timeout : ushort
	{
        /// <summary>
        /// In microseconds; 309 us from 4.833 x 2 x 32, raised to 324 for slower tags.
        /// </summary>
        SHORT_US = 324,			/* 4.833*2*32 = 309.312uS, increased to 324 to cover response timing variations of tags */
        DELTA_US = 50000,		/* add some */
        NTAG5_I2C_US = 162,		/* 4.833*4*8 = 154.656u Manually */
        NTAG5_I2C_81_US = 81,	/* 4.833*4*4 = 77.328u Manually */
        /// <summary>
        /// Upper bound for one wait; larger values are not handled well by the layer.
        /// </summary>
        LONG_US = 20000,		/* longer is not supported by PAL much */
        EOF_US = 16850,			/* EOF delay */
        MAX2_US = 19950			/* MAX2 address System interrupt register */
    }
}
