using System;

namespace BraviNor.palI14443p4
{
    /// <summary>
    /// Protocol layer for ISO 14443-4 cards; every call returns a Status_t rather than throwing, so
    /// callers must check it before using any out or ref value.
    /// </summary>
    public interface IPalI14443p4
    {
        /* Set Protocol Parameters */
        Status_t SetProtocol(Byte bCidEnable,
                             Byte bCid,
                             Byte bNadEnable,
                             Byte bNad,
                             Byte bFwi,
                             Byte bFsdi,
                             Byte bFsci);

        /* perform ResetProtocol */
        Status_t ResetProtocol();

        /* Send DESELECT command and checks deselction has been performed correctly */
        Status_t Deselect();

        /* Send Active PCD Presence Cheque */
        Status_t PresCheck();

        /* Exchange command to send & receive data */
        Status_t Exchange(int wOption, byte[] pTxBuffer, out byte[] pRxBuffer);

        /* To set confuguration*/
        Status_t SetConfig(Config wConfig, UInt16 wValue);


        /* To get configuration*/
        Status_t GetConfig(Config wConfig, out UInt16 pValue);

        /* To set or get frame format parameters*/
        Status_t SParamFrameFormat(Byte bMode, ref byte pbFramePcd2Picc, ref byte pbFramePicc2Pcd, ref byte pbFramingOptionsPcd2Picc, ref byte pbFramingOptionsPicc2Pcd);

        /* To set of get bitrate  parameters*/
        Status_t SParamBitRates(Byte bMode, ref UInt16 pwBitRatePcd2Picc, ref UInt16 pwBitRatePicc2Pcd, ref byte pbFramingOptions);
    }

    /* Defines SParam Mode*/
    public enum SParamMode : byte
    {
        /// <summary>
        /// Values match the bMode byte passed to SParamFrameFormat and SParamBitRates; GET fills
        /// the ref arguments, the other modes read them.
        /// </summary>
        CHECK = 0x00,       /* Check parameter can be used */
        FORCE = 0x01,       /* Force SParam parameters */
        AUTO = 0x02,        /* Set SParam parameters  to best Supported value */
        GET = 0x03,         /* Retrieve current PAL layer Sparam value */
        ACTIVATE = 0x04     /* Set activate the S Block request */
    }

    /* Defines SParam Frame */
    [Flags]
    public enum SParamFrame : byte
    {
        STANDARD_FRAME = 0x01,                   /* To indicate support of Standard Frame */
        FRAME_WITH_ERROR_CORRECTION = 0x02,      /* To indicate support of Standard Frame with Error Correction */
        /// <summary>
        /// Flags enum, so this bit can be OR-ed with a frame bit, e.g. 0x81 asks for standard
        /// frames in both directions.
        /// </summary>
        SAME_FOR_BOTH_DIRECTION = 0x80           /* To indicate direction PICC to PCD and PCD to PICC same for CHECK */
    }

    /* Defines supported framing options */
    [Flags]
    public enum SParamFrameFormat : byte
    {
        START_STOP_BIT_SUPPRESSION = 0x01,      /* To indicate support of START STOP  BIT SUPRESSION */ //PCDPICCtype-BPSK-only
        SOF_EOF_SUPPRESSION = 0x02,             /* To indicate support of SOF EOF suppression */         //picc-type-BPSK-only
        SYNC_SUPPRESSION = 0x04,                /* To indicate support of SYNC suppression */            //PCDPICC-type-NRZ
        /// <summary>
        /// Zero is the empty flag set, so test it with equality rather than HasFlag, which is
        /// always true for zero.
        /// </summary>
        NO_SUPPRESSION = 0x00                   /* To indicate no suppression */
    }

    /* Defines supported Bit Rates */
    [Flags]
    public enum SParamBitRate : ushort
    {
        /// <summary>
        /// Speed flags occupy the high byte (0x0100 to 0x4000) and PSK flags the low byte, so one
        /// UInt16 can carry several rates at once.
        /// </summary>
        BitRate_106 = 0x0100,           /* Bit Rate 106 Kbps */
        BitRate_212 = 0x0200,           /* Bit Rate 212 Kbps */
        BitRate_424 = 0x0400,           /* Bit Rate 424 Kbps */
        BitRate_848 = 0x0800,           /* Bit Rate 848 Kbps */
        BitRate_1695 = 0x1000,           /* Bit Rate 1695 Kbps */
        BitRate_3390 = 0x2000,           /* Bit Rate 3390 Kbps */
        BitRate_6780 = 0x4000,          /* Bit Rate 6780 Kbps */
        /// <summary>
        /// Low-byte PSK options; they do not overlap any speed bit.
        /// </summary>
        BitRate_PSK_3FC4 = 0x0001,
        BitRate_PSK_FC = 0x0002,
        BitRate_PSK_3FC2 = 0x0004,
        BitRate_PSK_2FC = 0x0008
    }


}
