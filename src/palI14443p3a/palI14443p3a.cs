using Enum = System.Enum;

namespace BraviNor.palI14443p3a
{
    /// <summary>
    /// CascadeLevel: the cascade level
    /// </summary>
    public enum CascadeLevel : byte
    {
        /// <summary>
        /// Cascade Level 1
        /// </summary>
        LEVEL_1 = 0x93,

        /// <summary>
        /// Cascade Level 2
        /// </summary>
        LEVEL_2 = 0x95,

        /// <summary>
        /// Cascade Level 3
        /// </summary>
        LEVEL_3 = 0x97,
    }

    /// <summary>
    /// Config: the configurations/user parameters
    /// </summary>
    public enum Config : int
    {
        /// <summary>
        /// the current slient mode setting
        /// </summary>
        /// <remarks>
        /// - <see cref="SlientMode.DISABLED"/> disabled
        /// - <see cref="SlientMode.ENABLED"/> enabled
        /// </remarks>
        SILENT_MODE = 0xA1,
    }

    /// <summary>
    /// ISO/IEC 14443-3A protocol layer
    /// </summary>
    public interface IPalI14443p3a
    {
        /// <summary>
        /// Each call returns a Status_t, and the out arrays are outputs of that call.
        /// </summary>
        Status_t RequestA(out byte[] pAtqa);
        Status_t RequestS(out byte[] pAtqs);
        Status_t WakeUpA(out byte[] pAtqa);
        Status_t WakeUpS(out byte[] pAtqs);
        Status_t HaltA();
        /// <summary>
        /// bNvbUidIn gives the number of valid UID bits sent, and pNvbUidOut gives the number after
        /// collision handling.
        /// </summary>
        Status_t Anticollision(byte bCascadeLevel, byte[] pUidIn, byte bNvbUidIn, out byte[] pUidOut, out byte pNvbUidOut);
        /// <summary>
        /// bCascadeLevel expects one of the CascadeLevel codes (0x93, 0x95 or 0x97).
        /// </summary>
        Status_t Select(byte bCascadeLevel, byte[] pUidIn, out byte pSak);
        /// <summary>
        /// ActivateCard runs request, anticollision and select, and pMoreCardsAvailable reports
        /// whether other cards answered.
        /// </summary>
        Status_t ActivateCard(byte[] pUidIn, out byte[] pUidOut, out byte pSak, out byte pMoreCardsAvailable);
        Status_t Exchange(int wOption, byte[] pTxBuffer, out byte[] pRxBuffer);
        Status_t GetSerialNo(out byte[] pUidOut);
        Status_t GetConfig(Config wConfig, out ushort pValue);
        /// <summary>
        /// Only SILENT_MODE (0xA1) is defined as a Config key.
        /// </summary>
        Status_t SetConfig(Config wConfig, ushort wValue);
    }

    /// <summary>
    /// SlientMode: Setting for Silent Mode temporary
    /// </summary>
    public enum SlientMode : int
    {
        /// <summary>
        /// Disable Silent Mode
        /// </summary>
        DISABLED = 0x00,

        /// <summary>
        /// Enable Silent Mode
        /// </summary>
        ENABLED = 0x001,
    }
}
