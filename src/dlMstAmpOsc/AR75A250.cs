using System;
using System.Runtime.InteropServices;

namespace BraviNor.dlMstAmpOsc;

/// <summary>
///     Amplifier AR75A250.
///     dlAmp and dlOsci object needles to be initialized.
///     The objects lifetime depends from this object. Do not dispose this object as long the object below are in use.
/// </summary>
public class AR75A250 : Generic
{
    /// <summary>
    ///     Struct of the AR75A250 part of the configuration file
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

        /// <summary>Minimum Amplifier FieldStrength</summary>
        public ushort wMinFieldStrengthAmp;

        /// <summary>Maximum Amplifier Fieldstrength</summary>
        public ushort wMaxFieldStrengthAmp;

        /// <summary>Channel of Osci(CH0 or CH1)</summary>
        public byte bChannel;

        /// <summary>Precision</summary>
        public byte bPrecision;

        /// <summary>CheckPrecision</summary>
        public byte bCheckPrecision;

        /// <summary>Fast Calibrate</summary>
        public byte bCal;

        /// <summary>Minimum Gain Value (Mp300)</summary>
        public ushort wMinGainVal;

        /// <summary>Maximum Gain Value (Mp300)</summary>
        public ushort wMaxGainVal;
    }

    /// <summary>
    ///     Array to access Data Params in C#
    /// </summary>
    private readonly DataParams_t[] m_DataParamsInt;

    /// <summary>
    ///     Get/ Set Data Params
    /// </summary>
    public DataParams_t DataParams
    {
        get => m_DataParamsInt[0];
        set => m_DataParamsInt[0] = value;
    }

    /// <summary>
    ///     Construct Object from AR75A250 and allocate Memory for parameters
    /// </summary>
    public AR75A250()
    {
        m_DataParamsInt = new DataParams_t[1];
        m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
    }

    /// <summary>
    ///     Desctruct Object form AR75A250 and deallocate Memory for parameters
    /// </summary>
    ~AR75A250()
    {
        if(m_pDataParamsInt.IsAllocated)
            m_pDataParamsInt.Free();
    }

    /// <summary>External C Function to init AR75A250</summary>
    /// <param name="m_pDataParams">Class to initalize</param>
    /// <param name="wSizeOfDataParams">Size of Data Params</param>
    /// <param name="pAlAmpDataParams">Pointer to Amp Data Params</param>
    /// <param name="pAlOsciDataParams">Pointer to Osci Params</param>
    /// <param name="bChannel">Channel of oscillt</param>
    /// <returns><see cref="Status_t" /></returns>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlMstAmpOsc_AR75A250_Init(ref DataParams_t m_pDataParams,
        ushort wSizeOfDataParams, IntPtr pAlAmpDataParams,
        IntPtr pAlOsciDataParams, byte bChannel);

    /// <summary>Call external C function <see cref="phdlMstAmpOsc_AR75A250_Init" /> with parameters to init AR75A250</summary>
    /// <param name="pDlAmp">Object of an Amplifier</param>
    /// <param name="pDlOsci">Object of an Oscillator</param>
    /// <param name="bChannel">Channel of Oscillator</param>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t Init(dlAmp.Generic pDlAmp, dlOsci.Generic pDlOsci, byte bChannel)
    {
        return phdlMstAmpOsc_AR75A250_Init(ref m_DataParamsInt[0], (ushort) Marshal.SizeOf(typeof(DataParams_t)),
            pDlAmp.m_pDataParams, pDlOsci.m_pDataParams, bChannel);
    }
}
