namespace BraviNor.alI18000p3m3
{
    /// <summary>
    /// Options for Req_RN-Command
    /// </summary>
    public enum ReqRnOption : byte
    {
        /// <summary>
        /// Use the CRC
        /// </summary>
        USE_CRC = 0x00,

        /// <summary>
        /// Use the handle
        /// </summary>
        USE_HANDLE = 0x01,
    }
}
