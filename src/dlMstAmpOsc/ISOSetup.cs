using System;
using System.Runtime.InteropServices;

namespace BraviNor.dlMstAmpOsc;

/// <summary>
///     <see cref="Generic" /> Object for ISO Setup<br />
///     The objects lifetime depends from this object. Do not dispose this object as long the object below are in use.
/// </summary>
public class ISOSetup : Generic
{
    /// <summary>
    ///     Number of field strength and gain entries.
    /// </summary>
    public const byte PHDL_MSTAMPOSC_ID_CNT = 4;

    /// <summary>
    ///     Config values for ISOSetup
    /// </summary>
    public enum Config : ushort
    {
        /// <summary>
        ///     Called after finding the Rx Path Gain Values, you can read the Gain Values with this function.
        ///     <para>Default value is PH_ON.</para>
        /// </summary>
        FIND_GAIN_VALS = 0xe000,

        /// <summary>
        ///     Set Max Gain Setting for the Mp300 path in Calibration and in field find operations.
        ///     <para>Default value is PH_ON.</para>
        /// </summary>
        USE_MAX_GAIN = 0xe001,

        /// <summary>
        ///     Returns GAIN_0.
        ///     <para>If Param is wValue = 0 Returns the GAIN_0 Value.</para>
        /// </summary>
        GAIN_0 = 0xe002,

        /// <summary>
        ///     Returns GAIN_1.
        ///     <para>If Param is wValue = 1 Returns the GAIN_1 Value.</para>
        /// </summary>
        GAIN_1 = 0xe003,

        /// <summary>
        ///     Returns GAIN_2.
        ///     <para>If Param is wValue = 2 Returns the GAIN_2 Value.</para>
        /// </summary>
        GAIN_2 = 0xe004,

        /// <summary>
        ///     Returns GAIN_3.
        ///     <para>If Param is wValue = 3 Returns the GAIN_3 Value.</para>
        /// </summary>
        GAIN_3 = 0xe005,

        /// <summary>
        ///     Fs value for finding fieldstrength.
        ///     <para>Default value is PH_AR75ASP250_MAX_FS.</para>
        /// </summary>
        MAX_FIELD_FIND = 0xe006,

        /// <summary>
        ///     Varies wMinOverlap to stop min field opration if channels overlap
        ///     <para>Default value is PH_AR75ASP250_FRONTEND_MIN_OVERLAP.</para>
        /// </summary>
        MIN_FIELD_OVERLAP = 0xe007
    }

    /// <summary>
    ///     Structure containig all parameter for this object
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DataParams_t
    {
        /// <summary>{ PH_COMP_DLMSTAMPOSC | PH_COMP_DLMSTAMPOSC_AR75A250 }</summary>
        public ushort wId;

        /// <summary>Pointer to Amp DataParams</summary>
        public IntPtr pDlAmpDataParams;

        /// <summary>Pointer to Osci DataParams</summary>
        public IntPtr pDlOsciDataParams;

        /// <summary>Pointer to RdFpga DataParams</summary>
        public IntPtr pDlRdFpgaDataParams;

        /// <summary>Minimum HF Fieldstrength</summary>
        public ushort wMinFieldStrengthLowField;

        /// <summary>
        ///     <para>Buffer containing the fieldstrength settings of the min field channel.</para>
        ///     <para>Size must be according to the dependent device in PH_AR75ASP250_LOWFIELD_COUNT.</para>
        /// </summary>
        public unsafe fixed ushort wMinFieldStrength[4];

        /// <summary>
        ///     <para>Buffer containing the fieldstrength settings of the max field channel.</para>
        ///     <para>Size must be according to the dependent device in PH_AR75ASP250_HIGHFIELD_COUNT.</para>
        /// </summary>
        public unsafe fixed ushort wMaxFieldStrength[4];

        /// <summary>
        ///     <para>Buffer containing the fieldstrength settings of the max field channel.</para>
        ///     <para>Size must be according to the dependent device in PH_AR75ASP250_GAIN_COUNT.</para>
        /// </summary>
        public unsafe fixed ushort wGainValue[4];

        /// <summary>Stores the current gain Id</summary>
        public byte bCurrGainId;

        /// <summary>
        ///     Max Power Mode enabled or disabled.
        ///     <para>If your chip supports Min field it is allways set to false and cannot be changed.</para>
        /// </summary>
        public byte bUseMaxGain;

        /// <summary>Default channel used</summary>
        public byte bChannel;

        /// <summary>Precision</summary>
        public byte bPrecision;

        /// <summary>CheckPrecision</summary>
        public byte bCheckPrecision;

        /// <summary>Fast Recalibration</summary>
        public byte bCal;

        /// <summary>Lower threshold Fs left from sweet spot</summary>
        public ushort wFieldRxGainLowerThresh;

        /// <summary>Upper threshold Fs right from sweet spot</summary>
        public ushort wFieldRxGainUpperThresh;

        /// <summary>Standard of Lesser Setup = 1, Greater Setup = 2</summary>
        public byte bRxGainStandard;

        /// <summary>Option to disable the fitting gain ratio fitting</summary>
        public byte bFindGainVals;

        /// <summary>Minimal potentiometer settings for Gain boards</summary>
        public ushort wMinPotiVal;

        /// <summary>Maximum potentiometer Settings for Gain boards</summary>
        public ushort wMaxPotiVal;

        /// <summary>Potentiometer settings for SNR limit</summary>
        public ushort wSNRLimitPotiVal;

        /// <summary>Minimum Gain Value</summary>
        public ushort wMinGainVal;

        /// <summary>Maximum Gain Value</summary>
        public ushort wMaxGainVal;

        /// <summary>Value to setted when trying to find the Rx path gain values</summary>
        public ushort wMaxFindFieldStrength;

        /// <summary>Minimum required channel overlap, if the overlap drops below set value, this value is cut off</summary>
        public ushort wMinOverlap;
    }

    /// <summary>
    ///     Struct to access paramters in C#
    /// </summary>
    private readonly DataParams_t[] m_DataParamsInt;

    /// <summary>
    ///     Construct ISO Setup and allocate enough Memory
    /// </summary>
    public ISOSetup()
    {
        m_DataParamsInt = new DataParams_t[1];
        m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
    }

    /// <summary>
    ///     Destruct ISO Setup and deallocate enough Memory
    /// </summary>
    ~ISOSetup()
    {
        if(m_pDataParamsInt.IsAllocated)
            m_pDataParamsInt.Free();
    }

    /// <summary>
    ///     Get/ Set DataParams of ISO Setup
    /// </summary>
    public DataParams_t DataParams
    {
        get => m_DataParamsInt[0];
        set => m_DataParamsInt[0] = value;
    }

    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlMstAmpOsc_ISOSetup_Init(ref DataParams_t m_pDataParams,
        ushort wSizeOfDataParams, IntPtr pAlAmpDataParams,
        IntPtr pAlOsciDataParams, IntPtr pDlRdFpgaDataParams,
        byte bChannel, ushort wFieldRxGainLowerThresh,
        ushort wFieldRxGainUpperThresh,
        byte bRxGainStandard);

    /// <summary>Call external C function to initialize parameters</summary>
    /// <param name="pDlAmp">The Amp object to use.</param>
    /// <param name="pDlOsci">The Oscillator object to use.</param>
    /// <param name="pDLRdFpga">The RdFpga object to use.</param>
    /// <param name="bChannel">The channel to use due antipohase detection.</param>
    /// <param name="wFieldRxGainLowerThresh">The lower threshold Fs left from sweet spot.</param>
    /// <param name="wFieldRxGainUpperThresh">The upper threshold Fs right from sweet spot.</param>
    /// <param name="bRxGainStandard">The standard of Lesser Setup = 1, Greater Setup = 2.</param>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t Init(dlAmp.Generic pDlAmp, dlOsci.Generic pDlOsci, dlRdFpga.Generic pDLRdFpga,
        byte bChannel, ushort wFieldRxGainLowerThresh, ushort wFieldRxGainUpperThresh, byte bRxGainStandard)
    {
        return phdlMstAmpOsc_ISOSetup_Init(ref m_DataParamsInt[0], (ushort) Marshal.SizeOf(typeof(DataParams_t)),
            pDlAmp.m_pDataParams, pDlOsci.m_pDataParams, pDLRdFpga.m_pDataParams, bChannel,
            wFieldRxGainLowerThresh, wFieldRxGainUpperThresh, bRxGainStandard);
    }
}
