namespace BraviNor.palMifare
{
    public enum Config
    {
        BLOCKNO = 0x00,		/* current block no (Read/Write) */
        CID = 0x01,		/* current CID (Read/Write) */
        NAD = 0x02,		/* maximum NAD (Read/Write) */
        FWI = 0x03,		/* Frame waiting Time Integer (Mifare Only) (Read/Write) */
        FSI = 0x04,		/* Frame Size for Proximity Card (FSCI) (Read only) */
        RETRYCOUNT = 0x05,		/* Block Retry count */
        /// <summary>
        /// Set in the high bits (0xE000) so it stays clear of the small protocol keys 0 to 5.
        /// </summary>
        ExchangeMode = 0xE000	/* corresponds to expected Exchange return mode */
    }

    public enum Error : byte
    {
        /// <summary>
        /// Names follow NAK codes but the values are consecutive from 0x80, so they cannot be sent
        /// or compared as raw NAK bytes.
        /// </summary>
        NAK0 = 0x80,
        NAK1 = 0x81,
        NAK4 = 0x82,
        NAK5 = 0x83,
        NAK6 = 0x84,
        NAK7 = 0x85,
        NAK9 = 0x86
    }

    /* ENUM for Sect type */
    public enum KeyType : byte
    {
        /// <summary>
        /// Values 0x0A and 0x0B are the key type bytes themselves, not indexes.
        /// </summary>
        KEYA = 0x0A,
        KEYB = 0x0B
    }

    /* ENUM for PCSC type */
    public enum PCSCExchangeType : byte
    {
        PCSC_TRANSPARENT = 0x00,   /* Transparent access */
        PCSC_NORMAL = 0x01,   /* Standard PCSC mode */
        /// <summary>
        /// 0xFF marks an unset mode and is never a valid exchange type.
        /// </summary>
        UNKNOWN = 0xFF    /* unknown */
    }
}
