using System;

namespace BraviNor.alP40CmdPriv
{
    public enum Error : Byte
    {
        /// <summary>
        /// Card error codes start at 0x80, which keeps them above the low range.
        /// </summary>
        CMD = 0x80,    /* One or more invalid parameters */
        PARAM = 0x81,    /* A parameter value is unacceptable */
        FORMAT = 0x82,    /* The PDU was incorrectly formatted */
        EXECUTION = 0x83,    /* Execution failure */
        NOT_AUTH = 0x84,    /* Permission denied */
        RESP = 0x85,    /* No response from issuer */
        UNKNOWN = 0x86,    /* Error not identified */
    }

    public enum CrcType : Byte
    {
        Crc8 = 0x00,
        Crc16 = 0x01,
        /// <summary>
        /// 0x10 does not follow the 0x00, 0x01 pattern, so Crc32 must not be derived from an index.
        /// </summary>
        Crc32 = 0x10,
    }

    public enum KeyType : Byte
    {
        WaferTest = 0x00,
        FinalTest = 0x01,
    }

    public enum Random : Byte
    {
        OFF = 0x00,
        /// <summary>
        /// 0xFF means on, while only 0x00 means off.
        /// </summary>
        ON = 0xFF,
    }
}
