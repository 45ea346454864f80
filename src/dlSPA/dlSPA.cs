using System;

namespace BraviNor.dlSPA
{
    public enum ActiveProbeConfiguration : UInt16
    {
        /// <summary>
        /// NOT_CONNECTED and NOT_QUERIED are states the device reports back, alongside the on/off
        /// settings.
        /// </summary>
        DEACTIVATED = 0x0,
        ACTIVATED = 0x1,
        NOT_CONNECTED = 0x2,
        NOT_QUERIED = 0x3,
    }

    /// <summary>
    /// agilent spectrum analyzer averaging type
    /// </summary>
    public enum AveragingType : UInt16
    {
        VIDEO = 0x0,
        LINEAR = 0x1,
        POWER = 0x2,
    }

    /// <summary>
    /// agilent spectrum analyzer bandwidth filter
    /// </summary>
    public enum BandwidthFilter : UInt16
    {
        NORMAL = 0x0,
        CHANNEL = 0x1,
        RRC = 0x2,
        P5 = 0x3,
    }

    /// <summary>
    /// Config for U2531A DACC, RSA or N9020A MXA spectrum analyzer
    /// </summary>
    public enum Config : UInt16
    {
        /*  DACC, RSA or MXA  */
        TRIGGER_SOURCE = 0x0000,
        /// <summary>
        /// The "For only" notes mark IDs that only the named analyzer type accepts.
        /// </summary>
        TRIGGER_SLOPE = 0x0001,
        TRIGGER_LEVEL_IFPOWER = 0x0002,   /* For only MXA type */
        TRIGGER_LEVEL_AMABS = 0x0003,   /* For only MXA type */
        TRIGGER_LEVEL_AMREL = 0x0004,   /* For only MXA type */
        TRIGGER_LEVEL_EXTERNAL = 0x0005,   /* For only MXA type */
        TRIGGER_LEVEL_FMPOWER = 0x0006,   /* For only MXA type */
        TRIGGER_LEVEL_PMPOWER = 0x0007,   /* For only MXA type */
        TRIGGER_LEVEL_RFPOWER = 0x0008,
        TRIGGER_LEVEL_VIDEO = 0x0009,   /* For only MXA type */
        TRIGGER_CONDITION_MASKCOND = 0x000A,   /* For only MXA type */
        /// <summary>
        /// IDs 0x000B, 0x000F to 0x0013, 0x001F, 0x0021, 0x0025, 0x0027 and 0x002B are missing here
        /// because they belong to Config64 in the same ID space.
        /// </summary>
        MODE = 0x000C,
        OUTPUT_FORMAT = 0x000D,
        FREQUENCY_MODE = 0x000E,
        SWEEP_MODE = 0x0014,
        SWEEP_TYPE = 0x0015,
        SWEEP_COUNT = 0x0016,
        SWEEP_POINTS = 0x0017,
        AVERAGE_STATE = 0x0018,
        AVERAGE_COUNT = 0x0019,
        AVERAGE_TYPE = 0x001A,
        INPUT_COUPLING = 0x001B,   /* For only DACC type */
        INPUT_IMPEDANCE = 0x001C,   /* For only DACC type */
        INPUT_ATTENUATION_VALUE = 0x001D,
        INPUT_ATTENUATION_AUTO = 0x001E,
        BANDWIDTH_FILTER_TYPE = 0x0020,   /* For only MXA type */
        TRACE_DETECTOR = 0x0022,
        TRACE_MODE = 0x0023,
        POWER_UNIT = 0x0024,
        RUN_MODE = 0x0026,
        CONTINUE_MEAS = 0x0028,   /* For only RSA type */
        OPERATION_COMPLETED_STATE = 0x0029,   /* For only N9020A MXA type */
        PRESET_SPA = 0x002A,
        MEASURE_CONFIGURATION = 0x002C,   /* For only N9020A MXA type */
    }

    public enum Config64 : UInt16
    {
        /// <summary>
        /// Each value here fills a gap in Config, so IDs must stay unique across both enums. The
        /// members are not listed in numeric order (0x0027 comes before 0x0025).
        /// </summary>
        TRIGGER_OFFSET = 0x000B,
        CENTER_FREQUENCY = 0x000F,
        FREQUENCY_SPAN = 0x0010,
        FREQUENCY_OFFSET = 0x0011,
        FREQUENCY_START = 0x0012,
        FREQUENCY_STOP = 0x0013,
        BANDWIDTH_RESOLUTION = 0x001F,
        BANDWIDTH_RESOLUTION_VIDEO = 0x0021,
        SWEEP_TIME = 0x0027,
        REFERENCE_LEVEL = 0x0025,
        REFERENCE_LEVEL_OFFSET = 0x002B,
    }

    public enum ConfigFSV : UInt16
    {
        /// <summary>
        /// These analyzer-specific IDs start at 0xE000, far above the shared Config range.
        /// </summary>
        IQ_MEASUREMENT = 0xE000,
        ACTIVE_TRACE = 0xE001,
        ACTIVE_PROBE_CONFIGURATION = 0xE002,
    }

    public enum Error : Byte
    {
        ERR_SELF_TEST_FAIL = 0x80,
        ERR_CALIBRATION_FAIL = 0x81,
        ACTIVE_PROBE_NOT_CONNECTED = 0x82,
    }

    /// <summary>
    /// agilent spectrum analyzer frequency mode
    /// </summary>
    public enum FrequencyMode : UInt16
    {
        CW = 0x0,
        FIXED = 0x1,
        SWEEP = 0x2,
    }

    /// <summary>
    /// agilent spectrum analyzer input coupling type (DACC only #manual page: 2-138)
    /// </summary>
    public enum InputCoupling : UInt16
    {
        AC = 0x0,
        DC = 0x1
    }

    /// <summary>
    /// Agilent spectrum analyzer measure configuration
    /// </summary>
    public enum MeasureConfiguration : UInt16
    {
        /// <summary>
        /// Major trace data is from the detector having the maximum signal in that measurement interval. (default value)
        /// </summary>
        PEAK = 0,

        /// <summary>
        /// Major trace data is the average of input power in that measurement interval (in W).
        /// </summary>
        MEAN = 1,

        /// <summary>
        /// Major trace data is the root-mean square of input power in that measurement interval (in W).
        /// </summary>
        RMS = 2,

        /// <summary>
        /// Major trace data is the standard deviation of input power in that measurement interval (in W).
        /// </summary>
        SDEVIATION = 3
    }

    public enum Mode : UInt16
    {
        SPECTRUM = 0x0,
        REALTIME = 0x1,
        ANALOGDEMOD = 0x2,
    }

    /// <summary>
    /// agilent spectrum analyzer output format
    /// </summary>
    public enum OutputFormat : UInt16
    {
        ASCII = 0x0,
        REAL = 0x1,
        REAL_HEADER = 0x2
    }

    /// <summary>
    /// agilent spectrum analyzer unit setting
    /// </summary>
    public enum PowerUnit : UInt16
    {
        DBM = 0x0,
        DBMV = 0x1,
        DBUV = 0x2,
        DBUA = 0x3,
        DBPW = 0x4,
        VOLT = 0x5,
        AMPERE = 0x6,
        WATT = 0x7,
    }

    /// <summary>
    /// agilent spectrum analyzer run mode
    /// </summary>
    public enum RunMode : UInt16
    {
        /// <summary>
        /// SINGLE runs once and ABORT stops the run.
        /// </summary>
        CONTINOUSE = 0x0,
        SINGLE = 0x1,
        ABORT = 0x2,
    }

    /// <summary>
    /// agilent spectrum analyzer sweep mode
    /// </summary>
    public enum SweepMode : UInt16
    {
        AUTO = 0x0,
        SPECTRUM_EMMISION_MASK = 0x1,
        SPURIOS_EMMISION = 0x2,
    }

    /// <summary>
    /// agilent spectrum analyzer sweep types
    /// </summary>
    public enum SweepType : UInt16
    {
        SWEEPLIST = 0x0,
        AUTO = 0x1,
        FFT = 0x2,
    }

    /// <summary>
    /// agilent spectrum analyzer trace detector (see P.2-146 excel sheet)
    /// </summary>
    public enum TraceDetector : UInt16
    {
        APEAK = 0x0,
        NEGATIVE = 0x1,
        POSITIVE = 0x2,
        SAMPLE = 0x3,
        RMS = 0x4,
        AVERAGE = 0x5,
        QPEAK = 0x6,
        CAVERAGE = 0x7,
        CRMS = 0x8,
    }

    /// <summary>
    /// agilent spectrum analyzer traces
    /// </summary>
    public enum TraceMode : UInt16
    {
        WRITE = 0x0,
        VIEW = 0x1,
        AVERAGE = 0x2,
        MAXHOLD = 0x3,
        MINHOLD = 0x4,
        BLANK = 0x5,
    }

    /// <summary>
    /// agilent spectrum analyzer trigger (for mask trigger mode only)
    /// </summary>
    public enum TriggerMaskCond : UInt16
    {
        ENTER = 0x0,
        LEAVE = 0x1,
        IN = 0x2,
        OUT = 0x3,
    }

    /// <summary>
    /// agilent spectrum analyzer trigger slope type (TriggerType.EXTERNAL only (act. two type)
    /// </summary>
    public enum TriggerSlope : UInt16
    {
        POSITIVE = 0x0,
        NEGATIVE = 0x1,
    }

    /// <summary>
    /// agilent spectrum analyzer trigger type
    /// </summary>
    public enum TriggerSource : UInt16
    {
        //DACC & MXA
        EXTERNAL = 0x0,

        //MXA
        IFPOWER = 0x1,
        FREERUN = 0x2,
        MASK = 0x3,
        TIMEDOMAIN = 0x4,
        TIME = 0x5,
        VIDEO = 0x6,
        AFPOWER = 0x7,
        FMPOWER = 0x8,
        AMPOWER = 0x9,
        AMRELATIV = 0xA,
        PMPOWER = 0xB,
    }
}
