namespace BraviNor.alMfNtag42XDna
{
    /// <summary>
    /// MIFARE DNA authentication types.
    /// </summary>
    public enum AuthType : byte
    {
        /// <summary>
        /// Even values are non-first and odd values are first authentication; bit 0x02 selects LRP
        /// over EV2.
        /// </summary>
        EV2_NON_FIRST_AUTH = 0x00, // EV2 authentication using Application/PICC Master Key.
        EV2_FIRST_AUTH = 0x01, // EV2 First authentication using Application/PICC Master Key.
        LRP_NON_FIRST_AUTH = 0x02, // LRP authentication using Application/PICC Master Key.
        LRP_FIRST_AUTH = 0x03, // LRP First authentication using Application/PICC Master Key.
    }
}
