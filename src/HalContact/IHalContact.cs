using System;

namespace BraviNor.HalContact
{
    /// <summary>
    /// Configuration identifiers of a contact reader, passed to the native side as 16 bits.
    /// The readers' own settings are in their nested Config enums.
    /// </summary>
    public enum Config : ushort
    {
    }

    /// <summary>
    /// The ISO/IEC 7816-3 transmission protocol, passed to the native side as one byte.
    /// </summary>
    public enum Protocol : byte
    {
        T0 = 0x00,  /**< T=0, the character protocol. */
        T1 = 0x01   /**< T=1, the block protocol. */
    }

    /// <summary>
    /// A contact reader: what HalContact.Generic offers, and what HalContact.Callback hands
    /// to the native stack for a reader written in C#.
    /// </summary>
    public interface IHalContact
    {
        Status_t Exchange(int wOption, byte[] pTxBuffer, out byte[] pRxBuffer);

        Status_t ApplyProtocolSettings(Protocol bProtocol, byte[] Atr = null);

        Status_t SetConfig32(Config wConfig, UInt32 wValue);

        Status_t GetConfig32(Config wConfig, out UInt32 pValue);

        Status_t Wait(byte bUnit, int wTimeout);

        Status_t Activate(out byte[] pATRBuffer);

        Status_t Deactivate();

        Status_t ClockStop(UInt16 wTgClockCount, UInt16 wThClockCount, UInt32 dwPinState);

        Status_t InitContactReader();
    }
}
