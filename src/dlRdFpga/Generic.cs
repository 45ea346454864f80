/*
 * Exposes the native ObsariaRdLib.dll reader-FPGA functions as instance methods of an abstract
 * base whose subclass owns the parameter block. Each public method reads m_pDataParams, which asks
 * the protected pinned handle for its address. It passes that address first to the matching import
 * and casts the returned UInt16 to Status_t without inspecting it. Getters copy a zero-initialised
 * local into their out parameter after the call, and buffer-taking methods hand the caller's ref
 * byte straight to native code. A subclass must allocate m_pDataParamsInt as a pinned handle
 * before any method runs, and no method keeps state of its own between calls.
 */
using System;
using System.Runtime.InteropServices;
using BraviNor.Bal;

namespace BraviNor.dlRdFpga
{
    /// <summary>
    /// Abstract, so only a subclass that supplies the pinned block, such as V6, can be created; the
    /// base neither allocates nor frees the handle.
    /// </summary>
    public abstract class Generic
    {
        /// <summary>
        /// Every import resolves its entry point by name in ObsariaRdLib.dll with default
        /// marshalling, takes pDataParams first and returns a 16-bit status code.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_SetPotiPos(IntPtr pDataParams, UInt16 wPos);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_SetDefaultPotiPos(IntPtr pDataParams, UInt16 wPos);
        /// <summary>
        /// out on a blittable UInt16 lets the native side write straight through a pointer to the
        /// managed local.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetPotiPos(IntPtr pDataParams, out UInt16 pwPos);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_IncPotiPos(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_DecPotiPos(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_SetTimeOutVal(IntPtr pDataParams, UInt32 dwTimeOutVal);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetTimeOutVal(IntPtr pDataParams, out UInt32 pdwTimeOutVal);
        /// <summary>
        /// ref byte passes only the address of the caller's byte, so the native side reads the file
        /// name from the caller's storage starting there; the whole name must sit contiguously
        /// after that byte, as it does when the first element of a byte array is passed.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_LoadJoinerIniFile(IntPtr pDataParams,  ref byte pFilename);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_LoadPattern(IntPtr pDataParams,  ref byte pFilename, byte bId);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_PlayPattern(IntPtr pDataParams, byte bId);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_PlaySeqA(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_PlaySeqB(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_PlaySinus(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_SelectTrigger(IntPtr pDataParams, byte bTriggerSource);
        /// <summary>
        /// The four LabelReset variants share one signature of rising-edge count, sinus value and
        /// HF pause; the wrappers forward all three unchanged and add no checks.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_LabelReset(IntPtr pDataParams, UInt16 wRisingEdgeCnt, UInt32 dwSinus, UInt32 dwHfPause);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_LabelResetCounterReset(IntPtr pDataParams, UInt16 wRisingEdgeCnt, UInt32 dwSinus, UInt32 dwHfPause);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_LabelResetCounterResetSingleShot(IntPtr pDataParams, UInt16 wRisingEdgeCnt, UInt32 dwSinus, UInt32 dwHfPause);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_LabelResetSingleShot(IntPtr pDataParams, UInt16 wRisingEdgeCnt, UInt32 dwSinus, UInt32 dwHfPause);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_LabelResetWithCommand(IntPtr pDataParams, UInt32 dwSinus);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_ActivateFDTMeasurement(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_ActivateFastExchange(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetFDT(IntPtr pDataParams, out UInt32 pdwFdt);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetFDTFast(IntPtr pDataParams, out UInt32 pdwFdt);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_ActivateAntiTearingMode(IntPtr pDataParams, UInt32 dwSinus, UInt32 dwHfPause);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_ResFreqTest(IntPtr pDataParams, UInt32 dwHfPause, byte bRepeatFreqId);
        /// <summary>
        /// pRxExpected is the address of the first expected response byte, with wRxByteCnt and
        /// bRxBitCnt sent by value beside it.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_ActivateFDTMeasurementPICCtoPCD(IntPtr pDataParams, UInt32 dwTime, byte bCheckResp, UInt16 wRxByteCnt, byte bRxBitCnt, ref byte pRxExpected);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_ActivateLMAMeasurement(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_ActivateSequencerMode(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_DeactivateModes(IntPtr pDataParams);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_SetJoinerRxGain(IntPtr pDataParams, byte bValue);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetJoinerRxGain(IntPtr pDataParams, out byte bValue);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_SetFDTPCDforActiveDS(IntPtr pDataParams, UInt32 dwValue);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_SetFDTPCDforDS(IntPtr pDataParams, UInt32 dwValue, byte bId);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetConfig(IntPtr pDataParams, UInt16 wIdentifier, out UInt16 pwValue);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetVersion(IntPtr pDataParams, out byte pwValue);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetRevision(IntPtr pDataParams, out byte pwValue);
        /// <summary>
        /// pbErrors and pbErrorCnt are both passed by address, so the native side can write an
        /// error list into the caller's buffer and a count back into the caller's byte;
        /// bMaxErrorCnt goes by value beside them.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetErrorCodes(IntPtr pDataParams, ref byte pbErrors, byte bMaxErrorCnt, ref byte pbErrorCnt);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_SetClockSource(IntPtr pDataParams, UInt16 wValue);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetIQTimeoutValue(IntPtr pDataParams, out UInt32 pdwValue);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_SetIQTimeoutValue(IntPtr pDataParams, UInt32 pdwValue);
        /// <summary>
        /// GetFirstResponse and GetResponse share this shape: a receive buffer passed by address
        /// with its size by value, and three by-reference counters the native side can update.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetFirstResponse(IntPtr pDataParams, ref byte pbRxBuffer, UInt16 wRxBufferSize,
                                                                                             ref UInt16 pwRxBytes, ref byte pbNumValidRxBits, ref UInt16 pwError);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetResponse(IntPtr pDataParams, ref byte pbRxBuffer, UInt16 wRxBufferSize,
                                                                                         ref UInt16 pwRxBytes, ref byte pbNumValidRxBits, ref UInt16 pwError);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetTerminalId(IntPtr pDataParams, out byte pbValue);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_ResetJoiner(IntPtr pDataParams);
        /// <summary>
        /// SetConfig32 carries a 32-bit identifier and value plus a mode byte; GetConfig32 reads a
        /// 32-bit value back, unlike the 16-bit GetConfig.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_SetConfig32(IntPtr pDataParams, UInt32 dwIdentifier, UInt32 dwValue, byte bParamSetMode);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_GetConfig32(IntPtr pDataParams, UInt32 dwIdentifier, out UInt32 dwValue);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_LoadFilterFile(IntPtr pDataParams,  ref byte pFilename);
        /// <summary>
        /// rxData is a blittable byte passed by address, so the native side writes up to
        /// maxRxLen bytes starting at the caller's storage.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_ExchangeFPGACommand(IntPtr pDataParams, ref byte txData, UInt32 txLen, out byte rxData,
                                                                                                UInt32 maxRxLen, out UInt32 rxLen);
        [DllImport("ObsariaRdLib.dll")] private static extern UInt16 phdlRdFpga_ActivateTypeBMode(IntPtr pDataParams);
        

        /// <summary>
        /// Protected so a subclass can fill it in its constructor. It must pin the array that holds
        /// the native parameter block, because m_pDataParams takes the address from it on every
        /// call.
        /// </summary>
        protected GCHandle m_pDataParamsInt;

        /// <summary>
        /// Each setter-style wrapper fetches m_pDataParams afresh, so the address stays correct for
        /// as long as the handle stays allocated. It returns the native code cast to Status_t.
        /// </summary>
        public Status_t SetPotiPos(UInt16 wPos) { return (Status_t)phdlRdFpga_SetPotiPos(m_pDataParams, wPos); }
        public Status_t SetDefaultPotiPos(UInt16 wPos) { return (Status_t)phdlRdFpga_SetDefaultPotiPos(m_pDataParams, wPos); }
        /// <summary>
        /// Getter pattern: pwPos1 starts at 0, the native call writes through its address, and the
        /// value is copied to pwPos before the status is returned. If native code writes 37, the
        /// caller receives 37 together with the status, which is returned whatever it is.
        /// </summary>
        public Status_t GetPotiPos(out UInt16 pwPos) { Status_t ret; UInt16 pwPos1 = 0; ret = (Status_t)phdlRdFpga_GetPotiPos(m_pDataParams, out pwPos1); pwPos = pwPos1; return ret; }
        public Status_t IncPotiPos() { return (Status_t)phdlRdFpga_IncPotiPos(m_pDataParams); }
        public Status_t DecPotiPos() { return (Status_t)phdlRdFpga_DecPotiPos(m_pDataParams); }
        public Status_t SetTimeOutVal(UInt32 dwTimeOutVal) { return (Status_t)phdlRdFpga_SetTimeOutVal(m_pDataParams, dwTimeOutVal); }
        public Status_t GetTimeOutVal(out UInt32 pdwTimeOutVal) { Status_t ret; UInt32 dwValue1 = 0; ret = (Status_t)phdlRdFpga_GetTimeOutVal(m_pDataParams, out dwValue1); pdwTimeOutVal = dwValue1; return ret; }
        /// <summary>
        /// Forwards the caller's filename byte by reference rather than copying a string, so the
        /// caller decides the buffer's contents and encoding; LoadFilterFile below follows the same
        /// pattern.
        /// </summary>
        public Status_t LoadJoinerIniFile(ref byte pFilename) { return (Status_t)phdlRdFpga_LoadJoinerIniFile(m_pDataParams, ref pFilename); }
        public Status_t LoadFilterFile(ref byte pFilename) { return (Status_t)phdlRdFpga_LoadFilterFile(m_pDataParams, ref pFilename); }
        /// <summary>
        /// txData is passed by address with txLen beside it, so the native side reads the command
        /// from the caller's storage; maxRxLen is forwarded as given, and the returned rxLen is
        /// copied out exactly as the native side reports it.
        /// </summary>
        public Status_t ExchangeFPGACommand(ref byte txData, UInt32 txLen, out byte rxData, UInt32 maxRxLen, out UInt32 rxLen)
        {
            // The length local starts at zero so rxLen is always assigned; rxData is passed through
            // so the response lands in the caller's buffer, which must hold maxRxLen bytes.
            Status_t ret; UInt32 rxLen1 = 0;
            ret = (Status_t)phdlRdFpga_ExchangeFPGACommand(m_pDataParams, ref txData, txLen, out rxData, maxRxLen, out rxLen1);
            rxLen = rxLen1; return ret;
        }

        /// <summary>
        /// bId is forwarded unchanged. This class keeps no record of which ids LoadPattern has
        /// filled, so any check on an id passed to PlayPattern happens only on the native side.
        /// </summary>
        public Status_t LoadPattern(ref byte pFilename, byte bId) { return (Status_t)phdlRdFpga_LoadPattern(m_pDataParams, ref pFilename, bId); }
        public Status_t PlayPattern(byte bId) { return (Status_t)phdlRdFpga_PlayPattern(m_pDataParams, bId); }
        /// <summary>
        /// PlaySeqA, PlaySeqB and PlaySinus take no arguments beyond the parameter block address.
        /// </summary>
        public Status_t PlaySeqA() { return (Status_t)phdlRdFpga_PlaySeqA(m_pDataParams); }
        public Status_t PlaySeqB() { return (Status_t)phdlRdFpga_PlaySeqB(m_pDataParams); }
        public Status_t PlaySinus() { return (Status_t)phdlRdFpga_PlaySinus(m_pDataParams); }


        /// <summary>
        /// The trigger source is a raw byte; V6.Trigger values are passed by casting, so
        /// (byte)V6.Trigger.EXTERN sends 2.
        /// </summary>
        public Status_t SelectTrigger(byte bTriggerSource) { return (Status_t)phdlRdFpga_SelectTrigger(m_pDataParams, bTriggerSource); }
        public Status_t LabelReset(UInt16 wRisingEdgeCnt, UInt32 dwSinus, UInt32 dwHfPause) { return (Status_t)phdlRdFpga_LabelReset(m_pDataParams, wRisingEdgeCnt, dwSinus, dwHfPause); }
        public Status_t LabelResetCounterReset(UInt16 wRisingEdgeCnt, UInt32 dwSinus, UInt32 dwHfPause) { return (Status_t)phdlRdFpga_LabelResetCounterReset(m_pDataParams, wRisingEdgeCnt, dwSinus, dwHfPause); }
        public Status_t LabelResetCounterResetSingleShot(UInt16 wRisingEdgeCnt, UInt32 dwSinus, UInt32 dwHfPause) { return (Status_t)phdlRdFpga_LabelResetCounterResetSingleShot(m_pDataParams, wRisingEdgeCnt, dwSinus, dwHfPause); }
        public Status_t LabelResetSingleShot(UInt16 wRisingEdgeCnt, UInt32 dwSinus, UInt32 dwHfPause) { return (Status_t)phdlRdFpga_LabelResetSingleShot(m_pDataParams, wRisingEdgeCnt, dwSinus, dwHfPause); }
        public Status_t LabelResetWithCommand(UInt32 dwSinus) { return (Status_t)phdlRdFpga_LabelResetWithCommand(m_pDataParams, dwSinus); }
        /// <summary>
        /// Mode switches forward only the parameter block. This class tracks no current mode, so
        /// any required order between activation, measurement and DeactivateModes is left to the
        /// native side.
        /// </summary>
        public Status_t ActivateFDTMeasurement() { return (Status_t)phdlRdFpga_ActivateFDTMeasurement(m_pDataParams); }
        public Status_t ActivateFastExchange() { return (Status_t)phdlRdFpga_ActivateFastExchange(m_pDataParams); }
        /// <summary>
        /// GetFDT and GetFDTFast use the same zero-initialised-local pattern as GetPotiPos, each
        /// copying a 32-bit value.
        /// </summary>
        public Status_t GetFDT(out UInt32 pdwFdt) { Status_t ret; UInt32 dwValue1 = 0; ret = (Status_t)phdlRdFpga_GetFDT(m_pDataParams, out dwValue1); pdwFdt = dwValue1; return ret; }
        public Status_t GetFDTFast(out UInt32 pdwFdt) { Status_t ret; UInt32 dwValue1 = 0; ret = (Status_t)phdlRdFpga_GetFDTFast(m_pDataParams, out dwValue1); pdwFdt = dwValue1; return ret; }
        public Status_t ActivateAntiTearingMode(UInt32 dwSinus, UInt32 dwHfPause) { return (Status_t)phdlRdFpga_ActivateAntiTearingMode(m_pDataParams, dwSinus, dwHfPause); }
        /// <summary>
        /// The UInt32 argument goes to the native call's first value parameter unchanged;
        /// bRepeatFreqId is a plain byte, such as (byte)V6.ResFreqRepRate.RATE_4, which sends 4.
        /// </summary>
        public Status_t ResFreqTest(UInt32 dwSinus, byte bRepeatFreqId) { return (Status_t)phdlRdFpga_ResFreqTest(m_pDataParams, dwSinus, bRepeatFreqId); }
        /// <summary>
        /// pRxExpected is forwarded by reference, so the expected-response bytes are read from the
        /// caller's storage starting at that byte.
        /// </summary>
        public Status_t ActivateFDTMeasurementPICCtoPCD(UInt32 dwTime, byte bCheckResp, UInt16 wRxByteCnt, byte bRxBitCnt, ref byte pRxExpected) { return (Status_t)phdlRdFpga_ActivateFDTMeasurementPICCtoPCD(m_pDataParams, dwTime, bCheckResp, wRxByteCnt, bRxBitCnt, ref pRxExpected); }
        public Status_t ActivateLMAMeasurement() { return (Status_t)phdlRdFpga_ActivateLMAMeasurement(m_pDataParams); }
        public Status_t ActivateSequencerMode() { return (Status_t)phdlRdFpga_ActivateSequencerMode(m_pDataParams); }
        public Status_t DeactivateModes() { return (Status_t)phdlRdFpga_DeactivateModes(m_pDataParams); }
        /// <summary>
        /// Gain is written and read as a single byte; the getter copies through a zeroed local like
        /// the other getters.
        /// </summary>
        public Status_t SetJoinerRxGain(byte bValue) { return (Status_t)phdlRdFpga_SetJoinerRxGain(m_pDataParams, bValue); }
        public Status_t GetJoinerRxGain(out byte bValue) { Status_t ret; byte bValue1 = 0; ret = (Status_t)phdlRdFpga_GetJoinerRxGain(m_pDataParams, out bValue1); bValue = bValue1; return ret; }
        /// <summary>
        /// SetFDTPCDforDS adds an id byte that SetFDTPCDforActiveDS lacks; both forward the 32-bit
        /// value unchanged.
        /// </summary>
        public Status_t SetFDTPCDforActiveDS(UInt32 dwValue) { return (Status_t)phdlRdFpga_SetFDTPCDforActiveDS(m_pDataParams, dwValue); }
        public Status_t SetFDTPCDforDS(UInt32 dwValue, byte bId) { return (Status_t)phdlRdFpga_SetFDTPCDforDS(m_pDataParams, dwValue, bId); }
        public Status_t GetConfig(UInt16 wIdentifier, out UInt16 pwValue) { Status_t ret; UInt16 pwValue1 = 0; ret = (Status_t)phdlRdFpga_GetConfig(m_pDataParams, wIdentifier, out pwValue1); pwValue = pwValue1; return ret; }
        /// <summary>
        /// Version and revision are each read as one byte via a zeroed local.
        /// </summary>
        public Status_t GetVersion(out byte bValue) { Status_t ret; byte pwValue1 = 0; ret = (Status_t)phdlRdFpga_GetVersion(m_pDataParams, out pwValue1); bValue = pwValue1; return ret; }
        public Status_t GetRevision(out byte bValue) { Status_t ret; byte pwValue1 = 0; ret = (Status_t)phdlRdFpga_GetRevision(m_pDataParams, out pwValue1); bValue = pwValue1; return ret; }
        /// <summary>
        /// Both references pass straight through, so pbErrorCnt keeps whatever the caller set
        /// unless the native side writes it.
        /// </summary>
        public Status_t GetErrorCodes(ref byte pbErrors, byte bMaxErrorCnt, ref byte pbErrorCnt) { return (Status_t)phdlRdFpga_GetErrorCodes(m_pDataParams, ref pbErrors, bMaxErrorCnt, ref pbErrorCnt); }
        /// <summary>
        /// The byte argument widens implicitly to the UInt16 the import expects, so V6.ClockSource
        /// values 0 to 2 arrive as 0 to 2.
        /// </summary>
        public Status_t SetClockSource(byte bValue) { return (Status_t)phdlRdFpga_SetClockSource(m_pDataParams, bValue); }

        /// <summary>
        /// Unlike the getters, these pass the caller's counters by reference directly. Their prior
        /// values are therefore visible to the native side and are not reset here.
        /// </summary>
        public Status_t GetFirstResponse(ref byte pbRxBuffer, UInt16 wRxBufferSize, ref UInt16 pwRxBytes, ref byte pbNumValidRxBits, ref UInt16 pwError) { return (Status_t)phdlRdFpga_GetFirstResponse(m_pDataParams, ref pbRxBuffer, wRxBufferSize, ref pwRxBytes, ref pbNumValidRxBits, ref pwError); }
        public Status_t GetResponse(ref byte pbRxBuffer, UInt16 wRxBufferSize, ref UInt16 pwRxBytes, ref byte pbNumValidRxBits, ref UInt16 pwError) { return (Status_t)phdlRdFpga_GetResponse(m_pDataParams, ref pbRxBuffer, wRxBufferSize, ref pwRxBytes, ref pbNumValidRxBits, ref pwError); }
        /// <summary>
        /// The IQ timeout is a 32-bit value; the getter returns it through the parameter named
        /// bValue.
        /// </summary>
        public Status_t SetIQTimeoutValue(UInt32 dwValue) { return (Status_t)phdlRdFpga_SetIQTimeoutValue(m_pDataParams, dwValue); }
        public Status_t GetIQTimeoutValue(out UInt32 bValue) { Status_t ret; UInt32 dwValue1 = 0; ret = (Status_t)phdlRdFpga_GetIQTimeoutValue(m_pDataParams, out dwValue1); bValue = dwValue1; return ret; }
        /// <summary>
        /// Terminal id is a single byte read via a zeroed local.
        /// </summary>
        public Status_t GetTerminalId(out byte bValue) { Status_t ret; byte pwValue1 = 0; ret = (Status_t)phdlRdFpga_GetTerminalId(m_pDataParams, out pwValue1); bValue = pwValue1; return ret; }
        public Status_t ResetJoiner() { return (Status_t)phdlRdFpga_ResetJoiner(m_pDataParams); }
        /// <summary>
        /// bParamSetMode is forwarded unchanged beside the identifier and value.
        /// </summary>
        public Status_t SetConfig32(UInt32 dwIdentifier, UInt32 dwValue, byte bParamSetMode) { return (Status_t)phdlRdFpga_SetConfig32(m_pDataParams, dwIdentifier, dwValue, bParamSetMode); }
        public Status_t GetConfig32(UInt32 dwIdentifier, out UInt32 dwValue) { Status_t ret; UInt32 pwValue1 = 0; ret = (Status_t)phdlRdFpga_GetConfig32(m_pDataParams, dwIdentifier, out pwValue1); dwValue = pwValue1; return ret; }
        public Status_t ActivateTypeBMode() { return (Status_t)phdlRdFpga_ActivateTypeBMode(m_pDataParams); }
        /// <summary>
        /// AddrOfPinnedObject on a handle that pins a one-element array yields that element's
        /// address, which every wrapper passes to native code. If the handle was never allocated or
        /// has been freed, this throws InvalidOperationException, so every wrapper fails before
        /// reaching the library.
        /// </summary>
        public IntPtr m_pDataParams { get { return m_pDataParamsInt.AddrOfPinnedObject(); } }
    }
}
