using System;
using System.Runtime.InteropServices;

namespace BraviNor.dlMstAmpOsc;

/// <summary>
///     Serpent object based on Mp300
///     <para>Object is depended on RdGainDataParams, NL2HParam and H2NLParams</para>
///     <para>WARNING: The lifetime of these objects MUST be equal to this one.</para>
/// </summary>
public class Mp300 : Generic
{
    /// <summary>
    ///     Config Values for MP300<br />
    ///     Values in Comments are default Values for MP300 ISO15 Driver<br />
    ///     <para>Use by function <see cref="Generic.SetConfig" /></para>
    /// </summary>
    public enum Config : ushort
    {
        /// <summary>Changes internally calculated maximum fieldstrength used and gain values.</summary>
        MAX_FIELDSTRENGTH_USED = 0xe000,

        /// <summary>
        ///     Set extra fine control for the MP300 gain and overshoot prevention. The fieldstrength setting must be aligned to
        ///     the else fine steps called MP300 "big steps" (wBigStepSize * 256).
        ///     At the moment the PN512 amplifier only supports these extra sweet spot finetuning features:
        ///     - Extrafine amp gain control by using byFineGain and byFineGainHighNibble
        ///     - Overshoot prevention by using byFinePrevent INCREASE_MP300
        ///     <para>Default value is PH_ON.</para>
        /// </summary>
        USE_FINE_CONTROL = 0xe001,

        /// <summary>
        ///     Defines the value (gain setting of MP300 -2dB=255) which the MP300 is set to when it is initialized wit
        ///     (InitMsMp300)
        ///     <para>Default value is PH_MP300_MP300_GAIN_NEG4P0dB.</para>
        /// </summary>
        DEFAULT_MP300_GAIN = 0xe002,

        /// <summary>
        ///     Sets / Gets the level of user gain target adjustment (Hardware independent)
        ///     <para>Allowed values 0-5. For possible values see <see cref="RxGainTargetMode" /></para>
        ///     <para>Default value is PH_OFF.</para>
        /// </summary>
        RX_GAIN_TARGET_MODE = 0xe003,

        /// <summary>
        ///     Sets/ Gets minimum Power Limit of Rx channel
        ///     <para>Valid only when <see cref="RX_GAIN_TARGET_MODE" /> is greater than 0.</para>
        /// </summary>
        RX_GAIN_TARGET_MIN_FS = 0xe004,

        /// <summary>
        ///     Sets/ Gets maximum Power Limit of Rx channel
        ///     <para>Valid only when <see cref="RX_GAIN_TARGET_MODE" /> is greater than 0.</para>
        /// </summary>
        RX_GAIN_TARGET_MAX_FS = 0xe005,

        /// <summary>
        ///     Sets/ Gets minimum Gain used to lower the Rx power
        ///     <para>Valid only when RX_GAIN_TARGET_MODE is greater than 0.</para>
        ///     <para>Unit for setter and getter: Port gain factor of AR75ASP250 (0 -> 13)</para>
        /// </summary>
        RX_GAIN_TARGET_MIN = 0xe006,

        /// <summary>
        ///     Sets/ Gets Maximum Gain used to Upper Rx Power.
        ///     <para>Valid only when RX_GAIN_TARGET_MODE is greater than 0.</para>
        ///     <para>Unit for setter and getter: Port gain factor of AR75ASP250 (0 -> 13)</para>
        /// </summary>
        RX_GAIN_TARGET_MAX = 0xe007,

        /// <summary>Sets/ Gets if a fast recalibration should be used (Hardware independet)</summary>
        FAST_RECALIBRATE = 0xe008,

        /// <summary>
        ///     <para>Use the normal calibration instead of the fast recalibrate if a error occurs. (Hardware independet)</para>
        ///     <para>Default is PH_ON.</para>
        /// </summary>
        USE_NORMAL_CAL_IF_FAST_FAIL = 0xe009,

        /// <summary>
        ///     <para>
        ///         Overwrites the sense coil channel used to measure the fieldstrength, use the first Channel ONE (1) or the
        ///         second channel TWO (2).
        ///     </para>
        ///     <para>Use to fallback to old coil balance channel (set in config file).</para>
        /// </summary>
        SENSE_COIL_BALANCE_CHANNEL = 0xe00A,

        /// <summary>
        ///     Sets / Gets Cancellation Token.<br />
        ///     Throws Exception if Input is out of range(0-1)<br />
        ///     <para>Set to 0 to switch off, to 1 to switch on.</para>
        ///     <para>If it is on, a <see cref="CancellationToken" /> Exception is thrown when a <br />
        ///         cancel signal is received
        ///     </para>
        /// </summary>
        CANCELLATION_TOKEN = 0xe00b
    }

    /// <summary>
    ///     Gain mode for RX Target modes
    /// </summary>
    public enum RxGainTargetMode : ushort
    {
        /// <summary>Use manual gain setting values (0-15) from autostartup file and do not overwrite.</summary>
        DISABLED = 0,

        /// <summary>Use most performent settings</summary>
        CONSTANT = 1,

        /// <summary>Use a linearily extrapolated function from the current amp gain.</summary>
        LINEAR = 2,

        /// <summary>Use a limited linear extrapolation betwen top Gain and the lowest mp300 gain used.</summary>
        LINEAR_LIMIT = 3,

        /// <summary>
        ///     Use a limited linear extrapolation betwen DAC gain and this setting as maximum. <br />
        ///     (parameter MP300_RXGAINTARGET_MINGAIN).
        /// </summary>
        LINEAR_LIMIT_UP = 4,

        /// <summary>
        ///     Use a limited linear extrapolation betwen top Gain and this setteing as minimum. <br />
        ///     (parameter MP300_RXGAINTARGET_MAXGAIN).
        /// </summary>
        LINEAR_LIMIT_DOWN = 5
    }

    /// <summary>
    ///     Struct Containing all parameters for MP300
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DataParams_t
    {
        /// <summary>{ PH_COMP_DLMSTAMPOSC | PH_COMP_DLMSTAMPOSC_MP300 }</summary>
        public ushort wId;

        /// <summary>The pointer to the corresponding Amp part structure.</summary>
        public IntPtr pDlAmpDataParams;

        /// <summary>The pointer to the corresponding Osci part structure.</summary>
        public IntPtr pDlOsciDataParams;

        /// <summary>The pointer to the corresponding Rdgain DataParams</summary>
        public IntPtr pDlRdGainDataParams;

        /// <summary>reference to internal buffer used to store the gain values used.</summary>
        public IntPtr pdGainValues;

        /// <summary>reference to internal buffer used to store the fieldstrength values used.</summary>
        public IntPtr pdFieldstrength;

        /// <summary>pointer to object where the H to nonlinearity fit parameter set is stored.</summary>
        public IntPtr pdbH2Gain;

        /// <summary>pointer to object where the H to nonlinearity fit parameter set is stored.</summary>
        public IntPtr pdcH2Gain;

        /// <summary>pointer to object where the H to nonlinearity fit parameter set is stored.</summary>
        public IntPtr pddH2Gain;

        /// <summary>pointer to object where the nonlinearity to H fit parameter set is stored.</summary>
        public IntPtr pdbGain2H;

        /// <summary>pointer to object where the nonlinearity to H fit parameter set is stored.</summary>
        public IntPtr pdcGain2H;

        /// <summary>pointer to object where the nonlinearity to H fit parameter set is stored.</summary>
        public IntPtr pddGain2H;

        /// <summary>pointer to object where the nonlinearity to H fit parameter set is stored.</summary>
        public IntPtr pdTempBuffer;

        /// <summary>Maximum fieldstrength supported by device(2200 - AL serpent hardwaredependent).</summary>
        public ushort wMaxFieldstrengthUsed;

        /// <summary>Number of table entries for the fitting</summary>
        public byte bNumberPoints;

        /// <summary>Number of table max entries for the fitting</summary>
        public byte bMaxPoints;

        /// <summary>if set to PH_ON fieldstrength values from TABLE_GAIN_2_UT are used instead of the hardcoded ones.</summary>
        public byte bFieldstrengthValuesSupplied;

        /// <summary>Max measured interpolation point</summary>
        public byte bMaxMeasuredInterpolationPoint;

        /// <summary>Channel of Output</summary>
        public byte bChannel;

        /// <summary>{ PH_CHANNEL_1_ONLY(0), PH_CHANNEL_BOTH(1), PH_CHANNEL_2_ONLY(2) }</summary>
        public byte bPrecision;

        /// <summary>{ PH_CHANNEL_1_ONLY(0), PH_CHANNEL_BOTH(1), PH_CHANNEL_2_ONLY(2) }</summary>
        public byte bCheckPrecision;

        /// <summary>Setting if fast recallibarate is enabled in {PH_OFF, PH_ON};</summary>
        public byte bFastRecalibrateEnabled;

        /// <summary>Setting if fast recalibrate should use normal cal if one step fails.</summary>
        public byte bUseNormalCalIfFastFail;

        /// <summary>setting whether fine control is enabled. {PH_OFF, PH_ON};</summary>
        public byte bFineControl;

        /// <summary>
        ///     <para>Cal Mode: { PH_OFF(0), PH_ON(1), PH_ON_ONLY_COAXNORM(2) }</para>
        /// </summary>
        public byte bCal;

        /// <summary>Default MP300 gain</summary>
        public ushort wDefaultMp300Gain;

        /// <summary>Current amploss in the gain setting in relation to the maximum possible gain.</summary>
        public ushort wCurrAmpGain;

        /// <summary>The minimum amp gain possible on the channel</summary>
        public ushort wMinAmpGain;

        /// <summary>Setting of Rx gain mode</summary>
        public byte wRxGainMode;

        /// <summary>Minimum field the Rx gain target control will limit</summary>
        public ushort wMinMp300RxGainFS;

        /// <summary>Maximum fieldstrength the Rx gain target control will limit</summary>
        public ushort wMaxMp300RxGainFS;

        /// <summary>Minimum gain the Rx gain target control will limit</summary>
        public ushort wMinMp300RxGain;

        /// <summary>Maximum gain the Rx gain target control will limit</summary>
        public ushort wMaxMp300RxGain;

        /// <summary>Sense coil balance Channel used</summary>
        public byte bSenseCoilBalanceChannel;

        /// <summary>Limit used to determine if log delta is too high</summary>
        public ushort bSenseCoilBalanceCheckLimit;

        /// <summary>Value of Cancellation token</summary>
        public byte bCancellationToken;
    }

    /// <summary>
    ///     Array to access Data Params in C#
    /// </summary>
    private readonly DataParams_t[] m_DataParamsInt;

    /// <summary>Internal storage for spline parameters of size: 18*bNumberPoints</summary>
    private double[] m_bSplineParameterStorage;

    /// <summary>phandled internal storage for spline parameters of size: 18*bNumberPoints</summary>
    private GCHandle m_pSplineParameterStorage;

    /// <summary>handle keeping the gain array passed to Init pinned while the native side refers to it</summary>
    private GCHandle m_pGainValues;

    /// <summary>
    ///     Construct mp300 object
    /// </summary>
    public Mp300()
    {
        m_DataParamsInt = new DataParams_t[1];
        m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
    }

    /// <summary>
    ///     Destruct mp300 Object and deallocate memory
    /// </summary>
    ~Mp300()
    {
        if(m_pSplineParameterStorage.IsAllocated)
            m_pSplineParameterStorage.Free();
        if(m_pGainValues.IsAllocated)
            m_pGainValues.Free();
        if(m_pDataParamsInt.IsAllocated)
            m_pDataParamsInt.Free();
    }

    /// <summary>
    ///     Get/ Set Data Params of Mp300
    /// </summary>
    public DataParams_t DataParams
    {
        get => m_DataParamsInt[0];
        set => m_DataParamsInt[0] = value;
    }

    /// <summary>
    ///     Get/ Set Gain Values<br />
    /// </summary>
    /// <value>The gain values.</value>
    public unsafe ushort[] GainValues
    {
        // Reads bNumberPoints entries of native doubles at pdGainValues and truncates each one to
        // ushort, so fractional parts are lost and values above 65535 wrap. If pdGainValues is
        // null, which Init allows when no gain array is given, dereferencing it fails.
        get
        {
            // The length comes from DataParams.bNumberPoints, which Init set; with 0 points the
            // result is an empty array.
            var gainValues = new ushort[DataParams.bNumberPoints];

            var p = (double*) DataParams.pdGainValues.ToPointer();
            // Only the pinned struct is fixed here; the doubles themselves live in native memory
            // or in the gain array that Init keeps pinned.
            fixed (DataParams_t* pb = &m_DataParamsInt[0])
            {
                for(var i = 0; i < DataParams.bNumberPoints; i++)
                    gainValues[i] = (ushort) p[i];
            }

            return gainValues;
        }
        // Writes value[i] for every i below bNumberPoints, so value must have at least that many
        // entries or an IndexOutOfRangeException is thrown part-way through the copy.
        set
        {
            var p = (double*) DataParams.pdGainValues.ToPointer();
            fixed (DataParams_t* pb = &m_DataParamsInt[0])
            {
                for(var i = 0; i < DataParams.bNumberPoints; i++)
                    p[i] = value[i];
            }
        }
    }

    /// <summary>
    ///     Get/ Set Field Strength values
    /// </summary>
    /// <value>The field strength values.</value>
    public unsafe ushort[] FieldStrengthValues
    {
        // Same pattern as GainValues, but over pdFieldstrength; it truncates to ushort and needs a
        // non-null pointer.
        get
        {
            var fsValues = new ushort[DataParams.bNumberPoints];

            var p = (double*) DataParams.pdFieldstrength.ToPointer();
            fixed (DataParams_t* pb = &m_DataParamsInt[0])
            {
                for(var i = 0; i < DataParams.bNumberPoints; i++)
                    fsValues[i] = (ushort) p[i];
            }

            return fsValues;
        }
        // value must hold at least bNumberPoints entries; the values are widened to double as they
        // are written.
        set
        {
            var p = (double*) DataParams.pdFieldstrength.ToPointer();
            fixed (DataParams_t* pb = &m_DataParamsInt[0])
            {
                for(var i = 0; i < DataParams.bNumberPoints; i++)
                    p[i] = value[i];
            }
        }
    }


    /// <summary>External C Function to init object Mp300</summary>
    /// <param name="m_pDataParams">Data params</param>
    /// <param name="wSizeOfDataParams">size of data params</param>
    /// <param name="pAlAmpDataParams">Amp Data Params</param>
    /// <param name="pAlOsciDataParams">Osci data params</param>
    /// <param name="pDlRdGainDataParams">Gain data params</param>
    /// <param name="bChannel">Channel to use</param>
    /// <param name="bNumberPoints"> number points</param>
    /// <param name="pGainValues">Gain Values</param>
    /// <param name="pFieldstrengthValues">Field strength values</param>
    /// <param name="pSplineParameterStorage">Spline parameter storage</param>
    /// <param name="wSizeOfSplineParameterStorage">Size of storage for parametes</param>
    /// <returns><see cref="Status_t" /></returns>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlMstAmpOsc_Mp300_Init(ref DataParams_t m_pDataParams,
        ushort wSizeOfDataParams, IntPtr pAlAmpDataParams,
        IntPtr pAlOsciDataParams, IntPtr pDlRdGainDataParams,
        byte bChannel, byte bNumberPoints,
        IntPtr pGainValues, IntPtr pFieldstrengthValues,
        IntPtr pSplineParameterStorage, ushort wSizeOfSplineParameterStorage);

    /// <summary>Call external C Function <see cref="phdlMstAmpOsc_Mp300_Init" /> for AR75A250</summary>
    /// <param name="pDlAmp">Amplifier</param>
    /// <param name="pDlOsci">Oscillator</param>
    /// <param name="pMp300">Serpent hardware component</param>
    /// <param name="bChannel">Channel to use</param>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t Init(dlAmp.Generic pDlAmp, dlOsci.Generic pDlOsci, object pMp300,
        byte bChannel)
    {
        // Only an exact dlAmp.AR75A250 gets the fixed 13-point gain table; subclasses, other
        // amplifiers and a null amplifier fall through to the 11-point overload, in which the
        // native side picks the gain values itself.
        if(pDlAmp != null && pDlAmp.GetType() == typeof(dlAmp.AR75A250))
        {
            // The table rises to 4095 and gets denser near the top, with steps of 500 at first and
            // only 70 to 150 toward the end. Its 13 entries become bNumberPoints and size the
            // spline storage as 18 * 13 = 234 doubles.
            double[] gainValues =
            {
                0,
                500,
                1000,
                1500,
                2000,
                2500,
                3000,
                3500,
                3700,
                3850,
                3950,
                4025,
                4095
            };
            return Init(pDlAmp, pDlOsci, pMp300, bChannel, gainValues);
        }

        return Init(pDlAmp, pDlOsci, pMp300, bChannel, 11);
    }

    /// <summary>Call external C Function <see cref="phdlMstAmpOsc_Mp300_Init" /> for AR75A125</summary>
    /// <param name="pDlAmp">Amplifier</param>
    /// <param name="pDlOsci">Oscillator</param>
    /// <param name="pMp300">Serpent hardware component</param>
    /// <param name="bChannel">Channel to use</param>
    /// <param name="bNumberPoints">Number of points to use</param>
    /// <returns><see cref="Status_t"></see></returns>
    public Status_t Init(dlAmp.Generic pDlAmp, dlOsci.Generic pDlOsci, object pMp300,
        byte bChannel, byte bNumberPoints)
    {
        // Any earlier spline storage is unpinned before it is replaced, so repeated Init calls do
        // not leak pinned handles. The native side must no longer use the old buffer after this
        // point.
        if(m_pSplineParameterStorage.IsAllocated) m_pSplineParameterStorage.Free();
        // Sized 18 doubles per point; for example, 11 points give 198 doubles, which is 1584
        // bytes. The byte size is passed as a ushort, so more than 455 points would overflow it,
        // but the byte type of bNumberPoints caps the count at 255.
        m_bSplineParameterStorage = new double[18 * bNumberPoints];
        // This storage stays pinned until the next Init or until finalisation, because the native
        // side keeps its address in DataParams for later calculations.
        m_pSplineParameterStorage = GCHandle.Alloc(m_bSplineParameterStorage, GCHandleType.Pinned);

        var pDlRdGainDataParams = IntPtr.Zero;

        // Only these three types supply the gain data-params pointer; any other object, or null,
        // leaves IntPtr.Zero and the native side runs without it.
        if(pMp300 is Hal.Mp300) pDlRdGainDataParams = ((Hal.Mp300) pMp300).m_pDataParams;
        else if(pMp300 is Hal.ProxiLAB) pDlRdGainDataParams = ((Hal.ProxiLAB) pMp300).m_pDataParams;
        else if(pMp300 is dlRdFpga.Generic) pDlRdGainDataParams = ((dlRdFpga.Generic) pMp300).m_pDataParams;

        // Null gain and field-strength pointers let the native side use its own built-in tables. A
        // null amplifier or oscillator is passed on as IntPtr.Zero rather than throwing.
        return phdlMstAmpOsc_Mp300_Init(ref m_DataParamsInt[0],
            (ushort) Marshal.SizeOf(typeof(DataParams_t)), pDlAmp != null ? pDlAmp.m_pDataParams : IntPtr.Zero,
            pDlOsci != null ? pDlOsci.m_pDataParams : IntPtr.Zero,
            pDlRdGainDataParams, bChannel, bNumberPoints, IntPtr.Zero, IntPtr.Zero,
            m_pSplineParameterStorage.AddrOfPinnedObject(),
            (ushort) (Marshal.SizeOf(typeof(double)) * m_bSplineParameterStorage.Length));
    }

    /// <summary>Call external C Function <see cref="phdlMstAmpOsc_Mp300_Init" /> for AL Serpent Board</summary>
    /// <param name="pDlAmp">Amplifier</param>
    /// <param name="pDlOsci">Oscillator</param>
    /// <param name="pMp300">Serpent hardware component</param>
    /// <param name="bChannel">Channel to use</param>
    /// <param name="pGainValues">Gain array</param>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t Init(dlAmp.Generic pDlAmp, dlOsci.Generic pDlOsci, object pMp300,
        byte bChannel, double[] pGainValues)
    {
        if(m_pSplineParameterStorage.IsAllocated) m_pSplineParameterStorage.Free();
        // A null pGainValues throws here, because this overload does not check for it.
        m_bSplineParameterStorage = new double[18 * pGainValues.Length];
        m_pSplineParameterStorage = GCHandle.Alloc(m_bSplineParameterStorage, GCHandleType.Pinned);
        // The gain array stays pinned until the next Init of this kind or until finalisation,
        // because pdGainValues keeps pointing at it after Init.
        if(m_pGainValues.IsAllocated) m_pGainValues.Free();
        m_pGainValues = GCHandle.Alloc(pGainValues, GCHandleType.Pinned);

        var pDlRdGainDataParams = IntPtr.Zero;
        Status_t bStatus;

        if(pMp300 is Hal.Mp300) pDlRdGainDataParams = ((Hal.Mp300) pMp300).m_pDataParams;
        else if(pMp300 is Hal.ProxiLAB) pDlRdGainDataParams = ((Hal.ProxiLAB) pMp300).m_pDataParams;
        else if(pMp300 is dlRdFpga.Generic) pDlRdGainDataParams = ((dlRdFpga.Generic) pMp300).m_pDataParams;


        // The point count is pGainValues.Length cast to byte, so more than 255 entries wrap, and
        // the count no longer matches the size of the spline storage.
        bStatus = phdlMstAmpOsc_Mp300_Init(ref m_DataParamsInt[0],
            (ushort) Marshal.SizeOf(typeof(DataParams_t)), pDlAmp != null ? pDlAmp.m_pDataParams : IntPtr.Zero,
            pDlOsci != null ? pDlOsci.m_pDataParams : IntPtr.Zero,
            pDlRdGainDataParams, bChannel, (byte) pGainValues.Length,
            m_pGainValues.AddrOfPinnedObject(), IntPtr.Zero,
            m_pSplineParameterStorage.AddrOfPinnedObject(),
            (ushort) (Marshal.SizeOf(typeof(double)) * m_bSplineParameterStorage.Length));
        // The pin is kept whatever the status is; it is released by the next Init of this kind
        // or by the finaliser.
        return bStatus;
    }

    /// <summary>Call external C Function <see cref="phdlMstAmpOsc_Mp300_Init" /> for MP300 AR75ASP250 Driver</summary>
    /// <param name="pDlAmp">Amplifier</param>
    /// <param name="pDlOsci">Oscillator</param>
    /// <param name="pMp300">Serpent hardware component</param>
    /// <param name="bChannel">Channel to use</param>
    /// <param name="pGainValues">Gain array</param>
    /// <param name="pFieldstrengthValues">Field strength array</param>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t Init(dlAmp.Generic pDlAmp, dlOsci.Generic pDlOsci, object pMp300,
        byte bChannel, double[] pGainValues, double[] pFieldstrengthValues)
    {
        // Unlike the other overloads, this one rejects null arrays with INVALID_PARAMETER before
        // allocating anything, so a failure here leaves the earlier spline storage in place.
        if(pGainValues == null || pFieldstrengthValues == null)
            return new Status_t(Error_CompCode.DL_OSCI, Error_Param.INVALID_PARAMETER);
        // Both arrays describe the same points, so their lengths must match; the single count
        // passed to the native side comes from pGainValues.Length.
        if(pGainValues.Length != pFieldstrengthValues.Length)
            return new Status_t(Error_CompCode.DL_OSCI, Error_Param.INVALID_PARAMETER);

        if(m_pSplineParameterStorage.IsAllocated) m_pSplineParameterStorage.Free();
        m_bSplineParameterStorage = new double[18 * pGainValues.Length];
        m_pSplineParameterStorage = GCHandle.Alloc(m_bSplineParameterStorage, GCHandleType.Pinned);
        var pGainHandled = GCHandle.Alloc(pGainValues, GCHandleType.Pinned);
        // Both input arrays are pinned only across the native call; the spline storage is the only
        // buffer that stays pinned afterwards.
        var pFieldStrengthHandled = GCHandle.Alloc(pFieldstrengthValues, GCHandleType.Pinned);

        var pDlRdGainDataParams = IntPtr.Zero;
        Status_t bStatus;

        if(pMp300 is Hal.Mp300) pDlRdGainDataParams = ((Hal.Mp300) pMp300).m_pDataParams;
        else if(pMp300 is Hal.ProxiLAB) pDlRdGainDataParams = ((Hal.ProxiLAB) pMp300).m_pDataParams;
        else if(pMp300 is dlRdFpga.Generic) pDlRdGainDataParams = ((dlRdFpga.Generic) pMp300).m_pDataParams;

        bStatus = phdlMstAmpOsc_Mp300_Init(ref m_DataParamsInt[0],
            (ushort) Marshal.SizeOf(typeof(DataParams_t)), pDlAmp != null ? pDlAmp.m_pDataParams : IntPtr.Zero,
            pDlOsci != null ? pDlOsci.m_pDataParams : IntPtr.Zero,
            pDlRdGainDataParams, bChannel, (byte) pGainValues.Length,
            pGainHandled.AddrOfPinnedObject(), pFieldStrengthHandled.AddrOfPinnedObject(),
            m_pSplineParameterStorage.AddrOfPinnedObject(),
            (ushort) (Marshal.SizeOf(typeof(double)) * m_bSplineParameterStorage.Length));

        // Both temporary pins are freed after the call on every return path that reaches this
        // point.
        if(pGainHandled.IsAllocated) pGainHandled.Free();
        if(pFieldStrengthHandled.IsAllocated) pFieldStrengthHandled.Free();

        return bStatus;
    }
}
