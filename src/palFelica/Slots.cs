using System;

namespace BraviNor.palFelica
{
    /// <summary>
    /// FeliCa number of slots
    /// </summary>
    public enum Slots : Byte
    {
        /// <summary>
        /// Each value is a mask: 15 &gt;&gt; 4 = 0 for one slot, 15 &gt;&gt; 1 = 7 for eight slots,
        /// which is the slot count minus one.
        /// </summary>
        NUMSLOTS_1 = (15 >> 4),
        NUMSLOTS_2 = (15 >> 3),
        NUMSLOTS_4 = (15 >> 2),
        NUMSLOTS_8 = (15 >> 1),
        NUMSLOTS_16 = (15 >> 0),
    }
}
