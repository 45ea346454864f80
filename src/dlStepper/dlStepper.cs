using System;

namespace BraviNor.dlStepper
{
    public enum Error : Byte
    {
        /// <summary>
        /// Limit and position errors start at 0x80.
        /// </summary>
        UPPER_LIMIT_INDICATOR = 0x80, 
        LOWER_LIMIT_INDICATOR = 0x81, 
        POS_OUT_OF_LIMITS     = 0x82, 
        DRIVE_FAILURE         = 0x83, 
    }

    /// <summary>
    /// stepper user configuration ID's
    /// </summary>
    /// <remarks>
    /// - unit32 <see cref="Config32"/>
    /// </remarks>
    public enum Config : UInt16
    {
        /// <summary>
        /// uses ftdi read command to delay thread for at least the chosen param in [ms]
        /// </summary>
        RAMP_DELAY = 0x00,       /* delay between stepper motor steps in ms [R/W] */
        
        /// <summary>
        /// These IDs carry 16-bit values; the 32-bit position values use the separate Config32
        /// range from 0x10.
        /// </summary>
        RAMP_ON_OFF = 0x01,      /* enable/disable ramping start and end speed [R/W] */
        DIR = 0x02,              /* sets rotation direction relative to linear way [R/W] */
        START_SPEED = 0x03,      /* start (and auto move end) speed in [R/W] */
        MAX_SPEED = 0x04,        /* maximum (positioning) travel speed [R/W] */
        STEPS_WAY_RATIO = 0x05,  /* motor steps per profile way distance ratio [R/W] */
        
        DISTANCE = 0x06,         /* distance of way [R/W] */
        MAX_CURRENT = 0x07,      /* motor max. current [R/W] */
        STDBY_CURRENT = 0x08,    /* motor stdby. current [R/W] */
        /// <summary>
        /// Config stops at 0x09, and Config32 continues from 0x10 without overlapping it.
        /// </summary>
        STDBY_CURRENT_FLAG = 0x09/* motor set stdby. current after move flag [R/W] */
    }

    /// <summary>
    /// stepper user configuration ID's
    /// </summary>
    /// <remarks>
    /// - unit8 <see cref="Dir"/>
    /// </remarks>
    public enum Config32 : UInt16
    {
        /// <summary>
        /// This counter counts up or down depending on Dir.
        /// </summary>
        POSITION_COUNTER = 0x10,  /* counting up/down depending [R/W] */
        MAX_POSITION     = 0x11,  /* maximum possible position [R/W] */
    }

    /// <summary>
    /// Stepper Direction Constances
    /// </summary>
    public enum Dir : UInt16
    {
        DOWN = 0x0,
        UP = 0x1,
    }
}
