using System;

namespace BraviNor.dlAmp
{
    /// <summary>
    /// Configuration parameters to warmup fpga loadable logic   
    /// </summary>
    public enum Config : UInt16
    {
        /// <summary>
        /// MIN_GAIN and MAX_GAIN give the range that a gain value is expected to fall within.
        /// </summary>
        WAIT     = 0x00,     /* Warm up time in ms when fpga logic is loaded */
        MIN_GAIN = 0x01,     /* lower border for amplifier gain level values */
        MAX_GAIN = 0x02      /* upper border for amplifier gain level values */
    }
}
