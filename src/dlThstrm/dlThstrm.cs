/*
 * Defines identifiers for a thermal stream unit. Configuration keys run 0x0000 through 0x000E
 * without gaps, and error codes run 0x80 through 0x97 without gaps. It also holds two head states
 * and three set point ids numbered from zero.
 */
using System;

namespace BraviNor.dlThstrm
{
    /// <summary>
    /// The values are 16-bit, and the next free key after TEMPERATURE_PERFORMANCE_MODE is 0x000F.
    /// </summary>
    public enum Config : UInt16
    {
        SELECT_SETP = 0x0000,
        SETP_TEMP = 0x0001,
        SETP_SOAKTIME = 0x0002,
        SETP_WINDOW = 0x0003,
        HEAD = 0x0004,
        FLOW = 0x0005,
        FLOWRATE = 0x0006,
        SETP_TEMP_REACHED = 0x0007,
        CURR_TEMP = 0x0008,
        COMPRESSOR = 0x0009,
        HEADLOCKED = 0x000A,
        WAITTEMP_TIMEOUT_SEC = 0x000B,
        CANCELLATION_TOKEN = 0x000C,
        EDIT_MODE = 0x000D,
        TEMPERATURE_PERFORMANCE_MODE = 0x000E,
    };

    /// <summary>
    /// Codes begin at 0x80, like every Error enum in these files, and the next free code after
    /// TEMP_FORMAT is 0x98.
    /// </summary>
    public enum Error : Byte
    {
        NOT_READY = 0x80,
        QUERY_ERROR = 0x81,
        EXECUTION_ERROR = 0x82,
        COMMAND_ERROR = 0x83,
        DDE_OVERHEAT = 0x84,
        DDE_AIR_OPEN_LOOP = 0x85,
        DDE_SETP_OUT_OF_RANGE = 0x86,
        DDE_LOW_FLOW = 0x87,
        DDE_LOW_AIR_PRESSURE = 0x88,
        DDE_NO_PURGE_FLOW = 0x89,
        DDE_OPEN_PURGE_TEMP_SENSOR = 0x8A,
        DDE_INTERNAL_ERROR = 0x8B,
        DDE_DUT_OPEN_LOOP = 0x8C,
        DDE_FLOW_SENSOR_HARDWARE_ERROR = 0x8D,
        DDE_PURGE_HEAT_FAILURE = 0x8E,
        DDE_IMPROPER_SOFTWARE_VERSION = 0x8F,
        DDE_NO_DUT_SENSOR_SELECTED = 0x90,
        SP_WRONG_TEMP = 0x91,
        HEAD_IS_STILL_UP = 0x92,
        INVALID_SETPOINT = 0x93,
        SP_INVALID_SOAK_TIME = 0x94,
        INVALID_WINDOW = 0x95,
        INVALID_FLOWRATE = 0x96,
        TEMP_FORMAT = 0x97
    };

    /// <summary>
    /// Thermo stream portal head states
    /// </summary>
    public enum Head : Byte
    {
        UP = 0x00,
        DOWN = 0x01
    }

    /// <summary>
    /// Thermo stream temperature set point identifiers
    /// </summary>
    public enum SetPoint : Byte
    {
        HOT = 0,
        AMBIENT = 1,
        COLD = 2,
    }
}
