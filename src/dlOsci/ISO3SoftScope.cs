using System;
using System.Runtime.InteropServices;

namespace BraviNor.dlOsci;

/// <summary>
///     <para>SoftScope for ISO3.</para>
/// </summary>
public class ISO3SoftScope : Generic
{
    /// <summary>
    ///     Config Numbers for ISO3 SoftScope.
    ///     Used with <see cref="Generic.SetConfig" /> resp. <see cref="Generic.GetConfig" />.
    /// </summary>
    public enum Config : ushort
    {
        /// <summary>
        ///     <para>Raw ADC values, IQ values, internal processing values.</para>
        ///     <para>This can be settet to <see cref="DataSrc.RX" />, <see cref="DataSrc.CAL" />, ...</para>
        ///     <para> Default value is <see cref="DataSrc.IQ" />.</para>
        /// </summary>
        DATA_SRC = 0xe000,

        /// <summary>
        ///     <para>Rising edge of programmed selected transceiver event.</para>
        ///     <para>This can be set to <see cref="TriggerCond" />.</para>
        ///     <para>Default value is <see cref="TriggerCond.RX_SOC" />.</para>
        /// </summary>
        TRIGGER_1_COND_RISE = 0xe001,

        /// <summary>
        ///     <para>Falling edge of programmed selected transceiver event.</para>
        ///     <para>This can be set to <see cref="TriggerCond" />.</para>
        ///     <para>Default value is <see cref="TriggerCond.TX_FIELD_OFF" />.</para>
        /// </summary>
        TRIGGER_1_COND_FALL = 0xe002,

        /// <summary>
        ///     <para>Programmable second rising edge of transceiver event.</para>
        ///     <para>This could be set to <see cref="TriggerCond" />.</para>
        ///     <para>Default value is <see cref="TriggerCond.RX_SOC" />.</para>
        /// </summary>
        TRIGGER_2_COND_RISE = 0xe003,

        /// <summary>
        ///     <para>Programmable second falling edge of transceiver event.</para>
        ///     <para>This could be set to <see cref="TriggerCond" />.</para>
        ///     <para>Default value is <see cref="TriggerCond.TX_LMA_RX_EVENT" />.</para>
        /// </summary>
        TRIGGER_2_COND_FALL = 0xe004,

        /// <summary>
        ///     <para>Enable or disable programmable first transceiver event. This event can be used to check for correct exchange
        ///     sequence.</para>
        ///     <para>Default value is PH_ON (Trigger condition 1 enabled).</para>
        /// </summary>
        TRIGGER_1_EXTERN_ENABLE = 0xe005,

        /// <summary>
        ///     <para>Enable or disable programmable second transceiver event. This event can be used to check for correct exchange
        ///     sequence.</para>
        ///     <para>Default value is PH_ON (Trigger condition 2 enabled).</para>
        /// </summary>
        TRIGGER_2_EXTERN_ENABLE = 0xe006,

        /// <summary>
        ///     <para>Selects the big buffer trigger source. This two bit number consists of the field TRIG2EN and TRIG1EN.</para>
        ///     <para>This could be set to <see cref="TriggerSrc" />.</para>
        ///     <para>Default value is <see cref="TriggerSrc.MLS" />.</para>
        /// </summary>
        BIG_BUFFER_TRIGGER_SRC = 0xe007,

        /// <summary>
        ///     <para>Size of the big buffer in number of samples.</para>
        ///     <para>Valid values are all unsigned 16 Bit values greater 2.</para>
        ///     <para>Default value is 1024.</para>
        /// </summary>
        BIG_BUFFER_SAMPLE_SIZE = 0xe008,

        /// <summary>
        ///     <para>Size of the ring buffer edge1 in number of samples.</para>
        ///     <para>This value represents the number of samples to record after the first trigger edge.</para>
        ///     <para>Valid values are all unsigned 16 Bit values greater 2.</para>
        ///     <para>Default value is 1024.</para>
        /// </summary>
        RING_BUFFER_TRG1_SAMPLE_SIZE = 0xe009,

        /// <summary>
        ///     <para>Size of the ring buffer edge2 in number of samples.</para>
        ///     <para>This value represents the number of samples to record before/after the second trigger edge.</para>
        ///     <para>Valid values are all unsigned 16 Bit values greater 2.</para>
        ///     <para>Default value is 1024.</para>
        /// </summary>
        RING_BUFFER_TRG2_SAMPLE_SIZE = 0xe00a,

        /// <summary>
        ///     <para>Selects the rising trigger bit number used for BIG_BUFFER_TRG1/2_RISE channel.</para>
        ///     <para>To turnoff the rising trigger use 16 as value.</para>
        ///     <para>Valid values are 0 .. 16.</para>
        ///     <para>Default value is 16.</para>
        /// </summary>
        TRIGGER_RISE_BIT_NUMB = 0xe00b,

        /// <summary>
        ///     <para>Selects the falling trigger bit number used for BIG_BUFFER_TRG1/2_RISE channel.</para>
        ///     <para>To turnoff the falling trigger use 16 as value.</para>
        ///     <para>Valid values are 0 .. 16.</para>
        ///     <para>Default value is 16.</para>
        /// </summary>
        TRIGGER_FALL_BIT_NUMB = 0xe00c,

        /// <summary>
        ///     <para>Enables or Disables the waveform header which is inserted when using
        ///     <see cref="Generic.GetWaveFormBlocking(byte, uint, ref uint, ref byte, ref byte)" />.</para>
        ///     <para>A waveform header consits of the following values</para>
        ///     <para>16 bit fixed to 0xAFFE</para>
        ///     <para>32 bit "size of waveform in bytes"</para>
        ///     <para>16 bit "sample size, usually pow(2, ceil(log2(totaAdcBits / 8)))</para>
        ///     <para>16 bit fixed to 0xFFFF</para>
        ///     <para>Default value is PH_ON.</para>
        /// </summary>
        WAVEFORM_HEADER_ENABLED = 0xe00d,

        /// <summary>
        ///     <para>The size of the waveform in bytes.</para>
        ///     <para>This value must be equal to our redefined sample size.</para>
        ///     <para>Valid values are 16, 32.</para>
        ///     <para>Default value is 16.</para>
        /// </summary>
        WAVEFORM_SAMPLE_SIZE = 0xe00e,

        /// <summary>
        ///     FDT calibration mode. The out of FDT measurements is autmoatically calibrated if set to PH_ON.
        ///     <para>Default value is PH_ON.</para>
        /// </summary>
        FDT_MEASUREMENT = 0xe00f,

        /// <summary>
        ///     Signal ID of Trigger1.
        ///     Default value is <see cref="Channel.RING_BUFFER_TRIGGER1" />
        /// </summary>
        TRIG1_SIGNAL_ID = 0xe010,

        /// <summary>
        ///     Signal ID of Trigger2.
        ///     Default value is <see cref="Channel.RING_BUFFER_TRIGGER2" />
        /// </summary>
        TRIG2_SIGNAL_ID = 0xe011
    }

    /// <summary>
    ///     <para>Channels to get Waveform from.</para>
    ///     <para>WAVEFORM_SAMPLE_SIZE macro must be modified for smaller sample sizes!</para>
    /// </summary>
    public enum Channel : byte
    {
        /// <summary>
        ///     <para>The big buffer is a static FIFO buffer with size BIG_BUFFER_SAMPLE_SIZE (default 1024).</para>
        ///     <para>
        ///         In the default configuration (trigger1 on RX_SOC and trigger2 on TX_LMA_RX_EVENT) it will buffer a
        ///         complete transaction.
        ///     </para>
        /// </summary>
        BIG_BUFFER = 1,

        /// <summary>
        ///     <para>
        ///         Ring-FIFO buffer with size RING_BUFFER_TRG1_SAMPLE_SIZE (default 1024) triggered by
        ///         TRIGGER_1_COND_RISE (default RX_SOC).
        ///     </para>
        /// </summary>
        RING_BUFFER_TRIGGER1 = 2,

        /// <summary>
        ///     <para>
        ///         Ring-FIFO buffer with size RING_BUFFER_TRG1_SAMPLE_SIZE (default 1024) triggered by
        ///         TRIGGER_2_COND_FALL (default TX_LMA_RX_EVENT).
        ///     </para>
        /// </summary>
        RING_BUFFER_TRIGGER2 = 3,

        /// <summary>
        ///     <para>
        ///         Big-FIFO buffer that contains data around the trigger 1. The trigger position is equal to
        ///         BIG_BUFFER_SAMPLE_SIZE / 8 * 1.
        ///         The trigger function can be configured using the TRIGGER_RISE_BIT_NUMB config.
        ///     </para>
        /// </summary>
        BIG_BUFFER_TRG1_RISE = 4,

        /// <summary>
        ///     <para>
        ///         Big-FIFO buffer that contains data around the trigger 2. The trigger position is equal to
        ///         BIG_BUFFER_SAMPLE_SIZE / 8 * 1.
        ///     </para>
        ///     <para>The trigger function can be configured using the TRIGGER_RISE_BIT_NUMB config.</para>
        /// </summary>
        BIG_BUFFER_TRG2_RISE = 5,

        /// <summary>
        ///     <para>
        ///         Big-FIFO buffer that contains data around the trigger 1. The trigger position is equal to
        ///         BIG_BUFFER_SAMPLE_SIZE / 8 * 1.
        ///     </para>
        ///     <para>
        ///         The trigger function can be configured using the TRIGGER_FALL_BIT_NUMB config. With these values there is
        ///         also some postprocessing processing which always sets the 0 (falling) or the 15 bit (rising) when
        ///         the selected bit is resetted (must be reset).
        ///     </para>
        /// </summary>
        BIG_BUFFER_TRG1_FALL = 6,

        /// <summary>
        ///     <para>
        ///         Big-FIFO buffer that contains data around the trigger 2. The trigger position is equal to
        ///         BIG_BUFFER_SAMPLE_SIZE / 8 * 1.
        ///     </para>
        ///     <para>
        ///         The trigger function can be configured using the TRIGGER_FALL_BIT_NUMB config. With these values there is
        ///         also some postprocessing processing which always sets the 0 (falling) or the 15 bit (rising) when
        ///         the selected bit is resetted (must be reset).
        ///     </para>
        /// </summary>
        BIG_BUFFER_TRG2_FALL = 7
    }

    /// <summary>
    ///     <see cref="TriggerCond" /> for ISO3 SoftScope.
    /// </summary>
    public enum TriggerCond : uint
    {
        /// <summary>NCL_TX_FieldOff=1, Sequence End</summary>
        TX_FIELD_OFF = 0x00000000,

        /// <summary>CLIF_TX_WaitPrevData=1(active after CLIF_RC_WR_R)</summary>
        TX_IDLE = 0x00000001,

        /// <summary>CLIF_TX_SendWait2=1(active after CLIF_RC_WR_S)</summary>
        TX_SOC = 0x00000002,

        /// <summary>CLIF_TX_ClearTypeASignalEnd=1 (normal, parity)</summary>
        TX_LAST_BIT = 0x00000003,

        /// <summary>RCT_RX_AfterSignalEnd=1</summary>
        TX_RX_AFTER_LAST_TX_BIT = 0x00000004,

        /// <summary>CLIF_TX_SendWait2=1 || CLIF_TX_DebugStateRx</summary>
        TX_SOC_RX = 0x00000005,

        /// <summary>CLIF_TX_LMAFlagForRx=1</summary>
        TX_LMA_RX_EVENT = 0x00000006,

        /// <summary>CLIF_TX_DebugStateRx=1</summary>
        RX_FIRST_STATE_AFTER_IDLE = 0x00000009,

        /// <summary>CLIF_TX_ifd4=1</summary>
        RX_FIFTH_BIT = 0x0000000A,

        /// <summary>RCT_Rx_1stSamplCapt=1 && RCT_RX_1stSamplCapt_CoilEn=1</summary>
        RX_1ST_MOD = 0x0000000C,

        /// <summary>RCT_Rx_SOC=1</summary>
        RX_SOC = 0x0000000D,

        /// <summary>CLIF_TX_ifd2=1</summary>
        RX_BIT_NUM = 0x0000000E,

        /// <summary>RCT_Rx_EOC=1</summary>
        RX_EOC = 0x0000000B
    }

    /// <summary>
    ///     <see cref="TriggerSrc" /> for ISO3 SoftScope
    /// </summary>
    public enum TriggerSrc : ushort
    {
        /// <summary>
        ///     Disable all triggers. Is the default behaviour when ReSetting the big buffer. For ISO3ReSoftScope Measurements you
        ///     have to set a rising event in this function
        ///     Default Value on Pinvoke definition
        /// </summary>
        MLS = 0x0001,

        /// <summary>Force event which sets the big buffer in ready to trigger mode.</summary>
        FORCE = 0x0004,

        /// <summary>Trigger events are 0->1, 1->0, 0->2 and 2->0.</summary>
        TRIGGER_1 = 0x0008,

        /// <summary>Trigger events are 0->1, 1->0, 0->3, 3->0.</summary>
        TRIGGER_2 = 0x0010
    }

    /// <summary>
    ///     <see cref="DataSrc" /> for ISO3 Software Oscilloscope
    /// </summary>
    public enum DataSrc : ushort
    {
        /// <summary>Raw ADC value if card is in receive mode.</summary>
        RX = 0xe000,

        /// <summary>Voltage on calibration Pin</summary>
        CAL = 0xe001,

        /// <summary>In phase component</summary>
        COS = 0xe002,

        /// <summary>In quadrature</summary>
        SIN = 0xe003,

        /// <summary>Demodulated sinus and cosine value</summary>
        AGC = 0xe004,

        /// <summary>IQ phase angle representation</summary>
        IQ = 0xe005,

        /// <summary>Raw DAC value</summary>
        DAC = 0xe006
    }

    /// <summary>
    ///     <para>Structure containing all parameters needed for ISO3 SoftScope</para>
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DataParams_t
    {
        /// <summary>{ PH_COMP_DLOSCI | PH_COMP_DLOSCI_ISO3SOFTSCOPE }</summary>
        public ushort wId;

        /// <summary>Pointer to the ISO3 DataParams.</summary>
        public IntPtr pHalISO3DataParams;

        /// <summary>Stores copy of CLIF_LOG_CTRL_REG register configuration.</summary>
        public uint dwLogCtrlReg;

        /// <summary>Store copy of the CLIF_LOG_SZ_REG register configuaration.</summary>
        public uint dwLogSizeReg;

        /// <summary>Stores copy of CLIF_TRG_CTRL_REG register configuration.</summary>
        public uint dwTriggerCtrl0Reg;

        /// <summary>
        ///     <para>Stores copy of CLIF_TRG_CTRL1_REG register configuration.</para>
        ///     <para>CAUTION: CLIF_TRG_CTRL1_REG is NOT reset automatically when using ISO3SoftScope_ResetBigBuffer!</para>
        /// </summary>
        public uint dwTriggerCtrl1Reg;

        /// <summary>
        ///     Temporary buffer to store ring buffer copy.
        /// </summary>
        public unsafe fixed uint pdwRingBuffer[RING_BUFFER_COUNT];
        /// <summary>
        ///     <para>Counter of last exchange to detect if a new packet was recorded.</para>
        ///     <para>WARNING: For ISO3 this can occur twice on one exchange.</para>
        ///     <para>WARNING: For ISO3 Extern Protocol Version this can occur only once on one exchange!</para>
        /// </summary>
        public uint dwLastExchangeCounter;

        /// <summary>
        ///     <para>Uses the Sample Size Mentioned below as Waveform sample size</para>
        ///     <para>
        ///         If Enabled, The 32 bit value "wSampleSize" of <see cref="DataParams_t" /> is added to the front of the
        ///         data.
        ///     </para>
        ///     <para>
        ///         Else, Size of the waveform  must match the already set wSampleSize.
        ///         TO disable this feature call
        ///         ISO3SoftScope_Cmd_SetSoftScopeConfig(pDataParams, ISO3SoftScope_Config_t.PHDLOSCI_CONFIG_BIGBUF_USE_HEADER,
        ///         PH_OFF);
        ///     </para>
        /// </summary>
        public byte bWaveFormHeaderEnabled;

        /// <summary>
        ///     <para>
        ///         CAUTION: This vlue most not exceed BIG_BUFFER_SAMPLE_SIZE in <see cref="Config" /> when using
        ///         <see cref="Channel.BIG_BUFFER" />
        ///     </para>
        ///     <para>
        ///         CAUTION: This vlue most not exceed RING_BUFFER_SAMPLE_SIZE (default 1024) in <see cref="Config" /> when
        ///         using <see cref="Channel.RING_BUFFER_TRIGGER1" /> or
        ///         <see cref="Channel.RING_BUFFER_TRIGGER2" />.
        ///     </para>
        /// </summary>
        public uint dwWaveFormSampleSize;
    }


    /// <summary>
    ///     Struct to access Data Params in C#
    /// </summary>
    private readonly DataParams_t[] m_DataParamsInt;

    /// <summary>
    ///     Constructs and allocates Memory for Data Params
    /// </summary>
    public ISO3SoftScope()
    {
        // The data params live in a one-element array so that the struct can be pinned as a whole
        // with a GCHandle; a bare struct field could not be pinned, and native code keeps the
        // address it receives.
        m_DataParamsInt = new DataParams_t[1];
        // Pinning keeps the struct at a fixed address for the lifetime of this object, because the
        // native library stores m_pDataParams and writes through it on every later call; moving it
        // would leave the native side with a stale pointer.
        m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
    }

    /// <summary>
    ///     Destructs and deallocates the Memory for the Data Params
    /// </summary>
    ~ISO3SoftScope()
    {
        // The handle is only freed if it was allocated, so a finalizer running on a partly
        // constructed object does nothing instead of throwing. After it is freed, m_pDataParams
        // must not be used again, and any native object that was given this address is left
        // holding a dangling pointer.
        if(m_pDataParamsInt.IsAllocated)
            m_pDataParamsInt.Free();
    }

    /// <summary>
    ///     <para>Size of data items in bytes.</para>
    /// </summary>
    public const int SAMPLE_SIZE = 2;

    /// <summary>
    ///     <para>Size of the ring buffer in number of samples.</para>
    /// </summary>
    private const int RING_BUFFER_COUNT = 2048;

    /// <summary>
    ///     <para>Extern C import for phdlOsci_ISO3SoftScope_Init</para>
    ///     <para>Function to Init ISO3 SoftScope</para>
    /// </summary>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlOsci_ISO3SoftScope_Init(ref DataParams_t m_pDataParams,
        ushort wSizeOfDataParams, IntPtr pHalISO3DataParams);

    /// <summary>
    ///     <para>Extern C import for phdlOsci_ISO3SoftScope_Cmd_GetTriggerCounter</para>
    ///     <para>Function to get TriggerCounter</para>
    /// </summary>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlOsci_ISO3SoftScope_Cmd_GetTriggerCounter(IntPtr pDataParams, byte trigger,
        ref uint riseCounter, ref uint fallCounter);

    /// <summary>
    ///     <para>Extern C import for phdlOsci_ISO3SoftScope_Cmd_Reset</para>
    ///     <para>
    ///         Function to reset the counter, the ring and the big buffer and sets the arm bit.
    ///         The trigger outputs TRIGGER 1 and TRIGGER 2 are cleared.
    ///     </para>
    /// </summary>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlOsci_ISO3SoftScope_Cmd_Reset(IntPtr pDataParams);

    /// <summary>
    ///     <para>Extern C import for phdlOsci_ISO3SoftScope_Cmd_ForceTrigger</para>
    ///     <para>Function to force trigger event.</para>
    /// </summary>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlOsci_ISO3SoftScope_Cmd_ForceTrigger(IntPtr pDataParams);

    /// <summary>
    ///     <para>Determine if a signal is in range on a scope with only five input bits.</para>
    ///     <para>This function sets a trigger on veach value and counts the iccuring number on each value.</para>
    /// </summary>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlOsci_ISO3SoftScope_Cmd_IsSignalInRange(IntPtr pDataParams, uint signalSrc,
        out byte overflow);

    /// <summary>
    ///     <para>Extern C import for phdlOsci_ISO3SoftScope_Cmd_GetWaveFormBlocking</para>
    ///     <para>Function to get data from ISO3 Software oscilloscope.</para>
    /// </summary>
    [DllImport("ObsariaRdLib.dll")]
    private static extern ushort phdlOsci_ISO3SoftScope_Cmd_GetWaveFormBlocking(IntPtr pDataParams, byte bChannel,
        uint dwWaveFormBufferSize, ref uint pdwWaveFormLength, ref byte pWaveFormBuffer, ref byte pbHeaderOffset);


    /// <summary>
    ///     Calls external C function to Initialize parameters containing <see cref="DataParams_t" />
    /// </summary>
    /// <param name="pHalISO3">Pointer to Hal ISO 3 object</param>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t Init(Hal.ISO3 pHalISO3)
    {
        // The struct is passed by ref to the pinned array element, so Init writes straight into
        // the memory whose address m_pDataParams reports. The size argument lets the native side
        // check that the managed layout matches its own; with Pack = 1 and RING_BUFFER_COUNT uints
        // inline, the ring buffer alone takes 2048 * 4 = 8192 bytes of that size. pHalISO3 must
        // not be null, because its m_pDataParams is read here, and it has to outlive this scope.
        return phdlOsci_ISO3SoftScope_Init(ref m_DataParamsInt[0], (ushort) Marshal.SizeOf(typeof(DataParams_t)),
            pHalISO3.m_pDataParams);
    }

    /// <summary>
    ///     Calls external C function to get TriggerCounter
    /// </summary>
    /// <param name="channel">Channel</param>
    /// <param name="riseCounter">Rising TriggerCounter</param>
    /// <param name="fallCounter">Falling TriggerCounter</param>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t Cmd_GetTriggerCounter(byte channel, out uint riseCounter, out uint fallCounter)
    {
        // The native call takes ref parameters, so local copies are used and then assigned to the
        // out parameters; that way they are always set, even when the status reports an error.
        Status_t bRetVal;
        uint wRiseCounter = 0;
        uint wFallCounter = 0;

        bRetVal = phdlOsci_ISO3SoftScope_Cmd_GetTriggerCounter(m_pDataParams, channel,
            ref wRiseCounter, ref wFallCounter);

        // If the native call fails and does not write them, both counters come back as 0, so a
        // caller must check the status before trusting them.
        riseCounter = wRiseCounter;
        fallCounter = wFallCounter;
        return bRetVal;
    }

    /// <summary>Calls external C function to reset the counter, the ring and the big buffer and sets the arm bit.</summary>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t Cmd_Reset()
    {
        // This goes through m_pDataParams, so Init must have run first; otherwise the native side
        // sees an uninitialised struct.
        return phdlOsci_ISO3SoftScope_Cmd_Reset(m_pDataParams);
    }

    /// <summary>Calls external C function to force trigger event</summary>
    /// <returns><see cref="Status_t" />></returns>
    public Status_t Cmd_ForceTrigger()
    {
        // Like every Cmd_ method here, this relies on the pinned struct and a successful Init.
        return phdlOsci_ISO3SoftScope_Cmd_ForceTrigger(m_pDataParams);
    }

    /// <summary>Calls external C function is signal is in range in data params</summary>
    /// <param name="dataSrc">Data</param>
    /// <param name="overflow">Overflow</param>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t Cmd_IsSignalInRange(uint dataSrc, out byte overflow)
    {
        // overflow is an out parameter, so the native side is expected to write it on every path.
        // dataSrc is passed as a raw uint and is not checked against DataSrc here.
        return phdlOsci_ISO3SoftScope_Cmd_IsSignalInRange(m_pDataParams, dataSrc, out overflow);
    }

    /// <summary>
    ///     <para>Get Wave Form from specified channel and fill buffer given in parameters</para>
    /// </summary>
    /// <param name="bChannel">
    ///     Channel name from <see cref="Channel" />
    /// </param>
    /// <param name="dwWaveFormBufferSize">Buffersize for waveform <see cref="Channel" />
    /// </param>
    /// <param name="pdwWaveFormLength">length of waveform filled in pWaveFormBuffer</param>
    /// <param name="pWaveFormBuffer">
    ///     Buffer for Waveform to write to. <see cref="Channel" /> for
    ///     possible Channels to capture.
    /// </param>
    /// <param name="pbHeaderOffset">HeaderOffset if WaveFormHeader is enabled(<see cref="Config" />)</param>
    /// <returns><see cref="Status_t" /></returns>
    public Status_t Cmd_GetWaveFormBlocking(byte bChannel,
        uint dwWaveFormBufferSize,
        ref uint pdwWaveFormLength,
        ref byte pWaveFormBuffer,
        ref byte pbHeaderOffset)
    {
        // pWaveFormBuffer is the first byte of the caller's buffer, passed by ref, so the native
        // side writes up to dwWaveFormBufferSize bytes starting there. The caller must pass a
        // buffer at least that large, for example through ref buffer[0], or memory beyond it is
        // overwritten. When the waveform header is enabled, pbHeaderOffset tells where the sample
        // data starts inside the buffer.
        return (Status_t) phdlOsci_ISO3SoftScope_Cmd_GetWaveFormBlocking(m_pDataParams, bChannel,
            dwWaveFormBufferSize, ref pdwWaveFormLength, ref pWaveFormBuffer, ref pbHeaderOffset);
    }

    /// <summary>
    ///     Getter/ Setter for Data Params
    /// </summary>
    public DataParams_t DataParams
    {
        // This returns a copy of the struct, so changing fields on the result does not reach
        // native memory; the whole struct has to be assigned back through the setter.
        get => m_DataParamsInt[0];
        // Assigning overwrites the pinned element in place, including pHalISO3DataParams and the
        // stored register copies, so a value that was not first read from this getter can break
        // the native state.
        set => m_DataParamsInt[0] = value;
    }


}
