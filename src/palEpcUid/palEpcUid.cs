using System;

namespace BraviNor.palEpcUid
{
    /// <summary>
    /// enum for CloseSlot Option, set true to specify Label to close its RF session by EPC UID Close Slot command.
    /// </summary>
    public enum CloseSlotOption : Byte
    {
        /// <summary>
        /// LAST ends the label's session.
        /// </summary>
        NON_LAST = 0x00,
        LAST = 0x01,
    }

    /// <summary>
    /// LableType enum to specify the type of required Label.
    /// </summary>
    public enum LabelType : Byte
    {
        LABEL_EPC = 0x00,     /* To get/set configuration for type EPC */
        LABEL_UID = 0x01,     /* To get/set configuration for type UID */
    }

    /// <summary>
    /// EPC UID Number of Slots
    /// </summary>
    public enum NumSlots : Byte
    {
        /// <summary>
        /// Each value is the slot count minus one with the low bits set; for example, 16 slots
        /// gives 0x0F, and 512 gives 0xFF, which fits only because slot 1 maps to 0.
        /// </summary>
        VALUE_1 = 0x00,      /* EPC UID Number of Slots equals 1 */
        VALUE_4 = 0x01,      /* EPC UID Number of Slots equals 4 */
        VALUE_8 = 0x03,      /* EPC UID Number of Slots equals 8 */
        VALUE_16 = 0x07,      /* EPC UID Number of Slots equals 16 */
        VALUE_32 = 0x0F,      /* EPC UID Number of Slots equals 32 */
        VALUE_64 = 0x1F,      /* EPC UID Number of Slots equals 64 */
        VALUE_128 = 0x3F,      /* EPC UID Number of Slots equals 128 */
        VALUE_256 = 0x7F,      /* EPC UID Number of Slots equals 256 */
        VALUE_512 = 0xFF,      /* EPC UID Number of Slots equals 512 */
    }
}
