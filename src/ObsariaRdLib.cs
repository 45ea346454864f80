using System;

namespace BraviNor
{
    /// <summary>
    /// The native reader library all wrappers call.
    /// </summary>
    public static class Dll
    {
        public const string ObsariaRdLibDll = "ObsariaRdLib.dll";
    }

    /// <summary>
    /// Names the products a class or command serves, with a message and further information.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ObsariaRdLibAttribute : Attribute
    {
        public ObsariaRdLibAttribute(params string[] products)
        {
            Products = products;
        }

        public string[] Products { get; private set; }

        public string Message { get; set; }

        public string OtherInfo { get; set; }
    }

    /// <summary>
    /// Single bits and masks used to build option bytes.
    /// </summary>
    public enum Bits : int
    {
        Bit_0 = 0x0001,
        Bit_1 = 0x0002,
        Bit_2 = 0x0004,
        Bit_3 = 0x0008,
        Bit_4 = 0x0010,
        Bit_5 = 0x0020,
        Bit_6 = 0x0040,
        Bit_7 = 0x0080,
        Bit_8 = 0x0100,
        Bit_9 = 0x0200,
        Bit_14 = 0x4000,
        Bit_15 = 0x8000,

        /// <summary>
        /// The low nibble: a DESFire key number takes the low 4 bits.
        /// </summary>
        _4Bits = 0x0F
    }
}
