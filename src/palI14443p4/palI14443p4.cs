using System;

namespace BraviNor.palI14443p4
{
    /// <summary>
    /// CID: some codes
    /// </summary>
    public enum CidNad : int
    {
        /// <summary>
        /// The next (exchange) supports a CID
        /// </summary>
        ENABLE  = 0x1 << 8,

        /// <summary>
        /// The next (exchange) doesn't support a CID
        /// </summary>
        DISABLE = 0x0 << 8,
    }

    /// <summary>
    /// Config: the configurations/user parameters
    /// </summary>
    public enum Config : int
    {
        /// <summary>
        /// the block no
        /// </summary>
        BLOCKNO = 0x00,

        /// <summary>
        /// the card identifier
        /// </summary>
        CID = 0x01,

        /// <summary>
        /// the node address
        /// </summary>
        NAD = 0x02,

        /// <summary>
        /// the frame wait integer
        /// </summary>
        FWI = 0x03,

        /// <summary>
        /// the maximum frame size (format byte) of the PCD capacity of the PICC that supports NAD
        /// </summary>
        FSI = 0x04,

        /// <summary>
        /// These IDs run from 0x00 to 0x05 with no gaps.
        /// </summary>
        RETRYCOUNT = 0x05,
    }

    public enum Error : Byte
    {
        /// <summary>
        /// This is the only code here, and it is reported when protocol error recovery fails.
        /// </summary>
        ERR_RECOVERY_FAILED = 0x80,  /* PROTOCOL RECOVERY FAILED */
    }
}
