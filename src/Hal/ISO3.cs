/*
 * Wraps a native reader library's ISO3 hardware layer: it allocates and pins the transmit,
 * receive, internal and waveshape buffers and the parameter struct, then forwards register,
 * configuration, signal and version calls to exported native functions. Init must run before the
 * other native calls, because it hands the native side the buffer addresses and fills the
 * parameter struct that every later call receives through m_pDataParams. Waveshapes come from raw
 * arrays, from line-per-value text files or from a binary file with records; file samples are
 * scaled to 16-bit values and separated by delimiters by PrepareWaveshape before loading. The
 * binary loader also decodes oversampling filter coefficients, reorders them and enables or
 * disables the slot's filter depending on whether all coefficient fields were found.
 */
using System;
using System.Runtime.InteropServices;

using System.IO;
using System.Collections.Generic;


namespace BraviNor.Hal
{
    public class ISO3 : BraviNor.Hal.Generic
    {
        /// <summary>
        /// Element counts of the two fixed ushort arrays in DataParams_t; changing them changes the
        /// struct size that Init reports to the native side.
        /// </summary>
        private const int SHADOW_COUNT = 32;
        private const int SHADOW_COUNT_CUSTOM = 48;
        /// <summary>
        /// Extra bytes added to the requested sizes in Init: 32 for the transmit and internal
        /// buffers, 2 for the receive buffer.
        /// </summary>
        private const int RESERVED_BUFFER_LEN = 32;
        private const int RESERVED_BUFFER_CRC_LEN = 2;
        /// <summary>
        /// Length of DataParams_t.wWaveShapeBufferConfigs, matching the six WaveBufConfig indices 0
        /// to 5.
        /// </summary>
        private const int WAVESHAPE_BUF_CONFIG_COUNT = 6;

        /// <summary>
        /// Written after each prepared waveshape and between two combined envelopes; because scaled
        /// samples are clamped to WAVESHAPE_MAX_VALUE, no sample can equal it.
        /// </summary>
        private const ushort WAVESHAPE_DELIMITER = 0xFFFF;
        /// <summary>
        /// Upper clamp for scaled samples, one below the delimiter so data and delimiter stay
        /// distinct.
        /// </summary>
        private const ushort WAVESHAPE_MAX_VALUE = 0xFFFE;
        private const ushort MAX_NUMB_WAVESHAPES_SLOTS = 30;

        private const ushort OVS_FILTER_MAX_SLOT_NUM = 8;

        public const int WAVESHAPE_PRESCALE_PERCENT_FILTER_OFF = 80;
        public const int WAVESHAPE_PRESCALE_PERCENT_FILTER_ON = 45;

        /// <summary>
        /// Byte positions in the binary waveshape file: the signature starts at 0 and the
        /// modulation marker spans 74 to 77, so a file needs at least 74 + 4 = 78 bytes.
        /// </summary>
        private const int HEADER_OFFSET = 0;
        private const int MOD_TYPE_OFFSET = 74;
        private const int MOD_TYPE_LENGTH = 4;
        /// <summary>
        /// One-element gap inserted between two envelopes; its Length (1) is the number of slots
        /// reserved for the separator.
        /// </summary>
        private readonly ushort[] ENVELOPE_SEPARATOR = { WAVESHAPE_DELIMITER };

        /// <summary>
        /// Each byte array is pinned by its GCHandle so the address passed to the native InitAll
        /// stays fixed while the handle is allocated.
        /// </summary>
        private byte[] m_bTxBuffer;
        private GCHandle m_pTxBuffer;
        private byte[] m_bRxBuffer;
        private GCHandle m_pRxBuffer;
        private byte[] m_bIntBuffer;
        private GCHandle m_pIntBuffer;
        private byte[] m_bWaveShapeShadowBuffer;
        private GCHandle m_pWaveShapeShadowBuffer;

        /// <summary>
        /// One-element array so the struct can be pinned by a GCHandle and so PlaySeq8 can pass
        /// element 0 by reference.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Pins the parameter array right away and keeps the handle in m_pDataParamsInt; the
        /// buffers are pinned later, in Init.
        /// </summary>
        public ISO3() : base()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Releases only the parameter struct handle, and only if it is still allocated, so a
        /// second release is not attempted.
        /// </summary>
        ~ISO3()
        {
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        /// <summary>
        /// DataParams_t is a struct, so the getter returns a copy; changing a field of the returned
        /// value does not change the stored parameters unless the whole struct is assigned back.
        /// </summary>
        public DataParams_t DataParams { get { return m_DataParamsInt[0]; } set { m_DataParamsInt[0] = value; } }

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_InitAll(
          IntPtr pDataParams,
          ushort wSizeOfDataParams,
          IntPtr pBalDirectDataParams,
          IntPtr pBalDispatchDataParams,
          IntPtr pTxBuffer,
          ushort wTxBufSize,
          IntPtr pRxBuffer,
          ushort wRxBufSize,
          IntPtr pInternalBuffer,
          uint wInternalBufferLen,
          IntPtr pWaveShapeShadowBuffer,
          uint dwWaveShapeBufferSizeByte);

        /// <summary>
        /// Derives buffer sizes from the requested ones, replaces any buffers left from an earlier
        /// call, pins the new ones and passes all addresses and sizes to the native InitAll,
        /// returning its status.
        /// </summary>
        public Status_t Init(BraviNor.Bal.Generic pBalDirect, BraviNor.Bal.Generic pBalDispatch, int wTxBufferSize, int wRxBufferSize)
        {
            int maxIntBufferSize = 0;

            // Internal buffer is twice the larger of the two sizes plus 32, capped at 65535; for
            // Tx 256 and Rx 512 it is 2 * 512 + 32 = 1056.
            if (2 * Math.Max(wTxBufferSize, wRxBufferSize) + RESERVED_BUFFER_LEN > 65535)
            {
                maxIntBufferSize = 65535;
            }
            else
            {
                maxIntBufferSize = 2 * Math.Max(wTxBufferSize, wRxBufferSize) + RESERVED_BUFFER_LEN;
            }

            // Receive size grows by 2 bytes (512 becomes 514), capped at 65535 so the later ushort
            // cast cannot wrap.
            if (wRxBufferSize + RESERVED_BUFFER_CRC_LEN > 65535)
            { // check possible overflow
                wRxBufferSize = 65535;
            }
            else
            {
                wRxBufferSize += RESERVED_BUFFER_CRC_LEN;
            }

            // Transmit size grows by 32 bytes (256 becomes 288), with the same 65535 cap.
            if (wTxBufferSize + RESERVED_BUFFER_LEN > 65535)
            { // check possible overflow
                wTxBufferSize = 65535;
            }
            else
            {
                wTxBufferSize += RESERVED_BUFFER_LEN;
            }

            // A repeated Init frees the previous pins before the arrays are replaced, so the old
            // arrays are no longer held by handles.
            if (m_pTxBuffer.IsAllocated)
            {
                m_pTxBuffer.Free();
            }
            if (m_pRxBuffer.IsAllocated)
            {
                m_pRxBuffer.Free();
            }
            if (m_pIntBuffer.IsAllocated)
            {
                m_pIntBuffer.Free();
            }
            if (m_pWaveShapeShadowBuffer.IsAllocated)
            {
                m_pWaveShapeShadowBuffer.Free();
            }
            m_bTxBuffer = new byte[wTxBufferSize];
            m_bRxBuffer = new byte[wRxBufferSize];
            m_bIntBuffer = new byte[maxIntBufferSize];

            // The waveshape shadow buffer is always 65535 bytes, independent of the requested
            // sizes, and its full length is reported to the native side.
            m_bWaveShapeShadowBuffer = new byte[0xFFFF];

            for (int i = 0; i < m_bTxBuffer.Length; i++)
            {
                m_bTxBuffer[i] = 0;
            }
            for (int i = 0; i < m_bRxBuffer.Length; i++)
            {
                m_bRxBuffer[i] = 0;
            }
            for (int i = 0; i < m_bIntBuffer.Length; i++)
            {
                m_bIntBuffer[i] = 0;
            }
            for (int i = 0; i < m_bWaveShapeShadowBuffer.Length; i++)
            {
                m_bWaveShapeShadowBuffer[i] = 0;
            }

            // Pinning must come before the AddrOfPinnedObject calls below, which are only valid on
            // pinned handles.
            m_pTxBuffer = GCHandle.Alloc(m_bTxBuffer, GCHandleType.Pinned);
            m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
            m_pIntBuffer = GCHandle.Alloc(m_bIntBuffer, GCHandleType.Pinned);
            m_pWaveShapeShadowBuffer = GCHandle.Alloc(m_bWaveShapeShadowBuffer, GCHandleType.Pinned);

            // The struct size from Marshal.SizeOf lets the native side check the layout of
            // DataParams_t; both bus layers must already be initialised, since their m_pDataParams
            // are passed through.
            return (Status_t)phhalHw_ISO3_InitAll(
              m_pDataParams,
              (ushort)Marshal.SizeOf(typeof(DataParams_t)),
              pBalDirect.m_pDataParams,
              pBalDispatch.m_pDataParams,
              m_pTxBuffer.AddrOfPinnedObject(),
              (ushort)wTxBufferSize,
              m_pRxBuffer.AddrOfPinnedObject(),
              (ushort)wRxBufferSize,
              m_pIntBuffer.AddrOfPinnedObject(),
              (uint)maxIntBufferSize,
              m_pWaveShapeShadowBuffer.AddrOfPinnedObject(),
              (uint)m_bWaveShapeShadowBuffer.Length);
        }


        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_WriteFpgaRegister(IntPtr pDataParams, uint dwAddr, byte[] dwValue, uint size);

        /// <summary>
        /// The byte count sent is value.Length, so value must not be null.
        /// </summary>
        public Status_t WriteFpgaRegister(uint addr, byte[] value)
        {
            return (Status_t)phhalHw_ISO3_Cmd_WriteFpgaRegister(m_pDataParams, addr, value, (uint)value.Length);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_ReadFpgaRegister(IntPtr pDataParams, uint dwAddr, byte[] pValue, uint size);

        /// <summary>
        /// Always reads exactly 4 bytes into a new array, whatever the register.
        /// </summary>
        public Status_t ReadFpgaRegister(uint addr, out byte[] value)
        {
            value = new byte[4];
            return (Status_t)phhalHw_ISO3_Cmd_ReadFpgaRegister(m_pDataParams, addr, value, 4);
        }


        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_WriteFpgaOutBuffer(IntPtr pDataParams, byte[] pValue, ushort wSize, byte[] pResp);

        /// <summary>
        /// Allocates the response with the same length as the sent size, so the native call may
        /// fill at most size bytes.
        /// </summary>
        public Status_t CmdWriteFpgaOutBuffer(byte[] value, ushort size, out byte[] response)
        {
            response = new byte[size];
            return (Status_t)phhalHw_ISO3_Cmd_WriteFpgaOutBuffer(m_pDataParams, value, size, response);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_InitFpga(IntPtr pDataParams);

        public Status_t InitFpga()
        {
            return (Status_t)phhalHw_ISO3_Cmd_InitFpga(m_pDataParams);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_LoadOVSCoefficients(IntPtr pDataParams, uint[] pCoefficients, ushort wCoefficientsSize, byte CoefficientsSlot);

        /// <summary>
        /// Reorders 20 coefficients in file order into the 17 register words the native loader
        /// takes. Register word i takes the file value at the position where i appears in
        /// DataRegToApfOrder; positions 3, 9 and 15 hold -1, so file coefficients 3, 9 and 15 are
        /// never used. osf_data_apf needs at least 20 entries.
        /// </summary>
        public Status_t LoadOVSCoefficients(int[] osf_data_apf, byte slot)
        {
            // Other order has to be set in order to write to registers: 4, 5, 6, -1, 2, 3, 9, 10, 11, -1, 7, 8, 14, 15, 16, -1, 12, 13, 0, 1
            uint[] osf_data_reg = new uint[17];
            int[] DataRegToApfOrder = new int[20] { 4, 5, 6, -1, 2, 3, 9, 10, 11, -1, 7, 8, 14, 15, 16, -1, 12, 13, 0, 1 };

            // Trace: for i = 0 the index of 0 in the table is 18, so word 0 = osf_data_apf[18];
            // for i = 4 the index is 0, so word 4 = osf_data_apf[0].
            for (int i = 0; i < 17; i++)
            {
                osf_data_reg[i] = (uint)osf_data_apf[Array.IndexOf(DataRegToApfOrder, i)];
            }

            // Size is passed in bytes: 17 words * 4 = 68.
            return (Status_t)phhalHw_ISO3_Cmd_LoadOVSCoefficients(m_pDataParams, osf_data_reg, (ushort)(osf_data_reg.Length * 4), slot);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_LoadWaveShape(IntPtr pDataParams, ushort[] pWaveShape, ushort wWaveShapeSize, byte bWaveShapeType);

        /// <summary>
        /// Passes the array unchanged with its size in bytes (Length * 2); nothing is scaled or
        /// delimited, unlike the file loaders.
        /// </summary>
        public Status_t LoadWaveShape(ushort[] waveshape, byte slot)
        {
            return (Status_t)phhalHw_ISO3_Cmd_LoadWaveShape(m_pDataParams, waveshape, (ushort)(waveshape.Length * 2), slot);
        }

        /// <summary>
        /// Reads a falling and an optional rising envelope from text files, joins them, scales them
        /// via PrepareWaveshape, loads the result into the slot and disables the slot's
        /// oversampling filter. File-not-found gives INVALID_PARAMETER; any other exception, such
        /// as a line that is not a number, gives INTERNAL_ERROR.
        /// </summary>
        public Status_t LoadWaveShapeTxt(string waveShapeFileFall, string waveShapeFileRise, byte slot)
        {
            Status_t statusVal = new Status_t();
            int shapeSeparatorOffset = 0;

            try
            {
                List<double> fall = new List<double>();
                List<double> rise = new List<double>();
                double[] envelope;
                ushort[] waveshape;

                using (StreamReader sr = new StreamReader(waveShapeFileFall))
                {
                    while (!sr.EndOfStream)
                    {
                        String line = sr.ReadLine();
                        fall.Add(Convert.ToDouble(line, System.Globalization.CultureInfo.InvariantCulture));
                    }
                }

                // A null or empty rise path skips the second file and leaves rise empty.
                if (!string.IsNullOrEmpty(waveShapeFileRise))
                {
                    using (StreamReader sr = new StreamReader(waveShapeFileRise))
                    {
                        while (!sr.EndOfStream)
                        {
                            String line = sr.ReadLine();
                            rise.Add(Convert.ToDouble(line, System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }

                envelope = null;

                // With no rise data the fall values are used alone and shapeSeparatorOffset stays
                // 0, which PrepareWaveshape treats as no separator.
                if (rise.Count == 0)
                {
                    envelope = fall.ToArray();
                }
                else
                {
                    int offsetTmp = 0;
                    // The fall part is padded to an even count by repeating its last value, so the
                    // separator always lands on an even index.
                    if (fall.Count % 2 == 1)
                    {
                        offsetTmp = 1;
                    }

                    shapeSeparatorOffset = fall.Count + offsetTmp;  // staring index of separator

                    // Trace with 5 fall and 4 rise values: offset 1, separator at 6, length 5 + 1
                    // + 1 + 4 = 11; index 5 repeats index 4, index 6 stays 0 until
                    // PrepareWaveshape writes the delimiter there, and rise fills 7 to 10.
                    envelope = new double[fall.Count + offsetTmp + ENVELOPE_SEPARATOR.Length + rise.Count];

                    Array.Copy(fall.ToArray(), 0, envelope, 0, fall.Count);

                    if (offsetTmp == 1)
                    {
                        envelope[fall.Count] = envelope[fall.Count - 1];
                    }

                    Array.Copy(rise.ToArray(), 0, envelope, fall.Count + offsetTmp + ENVELOPE_SEPARATOR.Length, rise.Count);
                }

                // A default Status_t counts as success; any other status from preparing or loading
                // is returned at once, before the filter is touched.
                statusVal = PrepareWaveshape(envelope, shapeSeparatorOffset, out waveshape);

                if (!statusVal.Equals(new Status_t()))
                    return statusVal;

                statusVal = (Status_t)phhalHw_ISO3_Cmd_LoadWaveShape(m_pDataParams, waveshape, (ushort)(waveshape.Length * 2), slot);

                if(!statusVal.Equals(new Status_t()))
                    return statusVal;

                // Runs only after a successful load.
                SetConfig((BraviNor.Hal.Config)ISO3.Config.CONFIG_OVS_FILTER_SLOT_DISABLE, slot);
            }
            catch (FileNotFoundException)
            {
                // Raised by the StreamReader constructors when a path does not exist.
                statusVal = new Status_t(Error_CompCode.HAL, Error_Param.INVALID_PARAMETER);
            }
            catch (Exception)
            {
                statusVal = new Status_t(Error_CompCode.HAL, Error_Comm.INTERNAL_ERROR);
            }

            return statusVal;
        }

        /// <summary>
        /// Custom configuration IDs from 0xE010 to 0xE02E; they are cast to the base Config type
        /// for SetConfig and GetConfig and to ushort for the 32-bit calls, and every value fits in
        /// 16 bits.
        /// </summary>
        public enum Config : int
        {
            CONFIG_FIELD_STATE = 0xE010,
            CONFIG_WAVESHAPE_SLOTS_NUMB = 0xE011,
            CONFIG_WAVESHAPE_SLOTS_SIZE = 0xE012,
            CONFIG_WAVESHAPE_SLOT_FIELD_ON = 0xE013,
            CONFIG_WAVESHAPE_SLOT_FIELD_OFF = 0xE014,
            CONFIG_WAVESHAPE_SLOT_EXCHANGE = 0xE015,
            CONFIG_FPGA_VERSION = 0xE016,
            CONFIG_BIT_BOUNDARY = 0xE017,
            CONFIG_EGT = 0xE018,
            CONFIG_DUTY_CYCLE = 0xE019,
            CONFIG_RX_NOISE_POWER_TH = 0xE01A,
            CONFIG_IIR_FILTER_CONTROL = 0xE01C,
            CONFIG_DOUBLE_DATA_RATE = 0xE01D,
            CONFIG_SEQ8_MODE = 0xE01E,
            CONFIG_FIELD_OFF_TIME_US = 0xE01F,
            CONFIG_DISABLE_AGC = 0xE020,
            CONFIG_IIR_FILTER_OVERFLOW = 0xE021,
            CONFIG_FIELD_RECOVERY_TIME_US = 0xE022,
            CONFIG_DEBUG_OUTPUT0 = 0xE023,
            CONFIG_DEBUG_OUTPUT1 = 0xE024,
            CONFIG_DEBUG_OUTPUT2 = 0xE025,
            CONFIG_DEBUG_OUTPUT3 = 0xE026,
            CONFIG_WAVESHAPE_PRESCALE_PERCENT = 0xE027,
            CONFIG_TX_LAST_BIT = 0xE028,
            CONFIG_PEAK_SENS_SIGNAL = 0xE029,
            CONFIG_PEAK_CAL_SIGNAL = 0xE02A,
            CONFIG_OVS_FILTER_SLOT_ENABLE = 0xE02B,
            CONFIG_OVS_FILTER_SLOT_DISABLE = 0xE02C,
            CONFIG_MILLER_OFFSET = 0xE02D,
            CONFIG_FIELD_OFF_TIME_CYCLES = 0xE02E,
        }

        /// <summary>
        /// Indices into the six-entry wWaveShapeBufferConfigs array of DataParams_t.
        /// </summary>
        public enum WaveBufConfig : int
        {
            WAVESHAPE_SLOT_SIZE = 0,
            WAVESHAPE_SLOT_NUMB = 1,
            WAVESHAPE_SLOT_FIELD_ON = 2,
            WAVESHAPE_SLOT_FIELD_OFF = 3,
            WAVESHAPE_SLOT_EXCHANGE = 4,
            WAVESHAPE_SLOT_RFU = 5,
        }

        /// <summary>
        /// Loads a binary waveshape file: checks size and signature, reads one or two envelopes by
        /// record name depending on the modulation type, scales and loads them, then loads and
        /// enables the oversampling filter when all coefficient fields are present or disables it
        /// otherwise. Error mapping is the same as in LoadWaveShapeTxt, and exceptions thrown here
        /// become INTERNAL_ERROR.
        /// </summary>
        public Status_t LoadWaveShape(string waveShapeFile, byte slot)
        {
            Status_t statusVal = new Status_t();
            int shapeSeparatorOffset = 0;

            try
            {
                FileStream fs = new FileStream(waveShapeFile, FileMode.Open, FileAccess.Read);
                BinaryReader binRdr = new BinaryReader(fs);
                byte[] fileContent = binRdr.ReadBytes((int)fs.Length);

                // 78 covers the signature and the modulation marker read by GetModulationType.
                if (fileContent.Length < 78)
                {
                    throw new Exception("Wrong file size");
                }

                // The first four bytes must match a fixed signature; anything else is rejected
                // before any record is parsed.
                if (fileContent[HEADER_OFFSET + 0] != 0x41 || fileContent[HEADER_OFFSET + 1] != 0x50 || fileContent[HEADER_OFFSET + 2] != 0x46 ||
                  fileContent[HEADER_OFFSET + 3] != 0x23)
                {
                    throw new Exception("Unknown file format");
                }

                ModulationType_e modType = GetModulationType(ref fileContent);
                double[] envelope = null;
                ushort[] waveshape;
                int[] fileData;
                int osf;

                if (modType == ModulationType_e.A || modType == ModulationType_e.I)
                {
                    GetStructFromAPF("envelope", ref fileContent, out envelope);
                }
                else if (modType == ModulationType_e.B || modType == ModulationType_e.F)
                {
                    // Types B and F join two records with the same even padding and one-slot
                    // separator gap as the text loader.
                    double[] envelope1, envelope2;
                    int offsetTmp = 0;

                    GetStructFromAPF("envelope1", ref fileContent, out envelope1);
                    GetStructFromAPF("envelope2", ref fileContent, out envelope2);

                    if (envelope1.Length % 2 == 1)
                    {
                        offsetTmp = 1;
                    }

                    shapeSeparatorOffset = envelope1.Length + offsetTmp;    // starting index of envelope 2

                    envelope = new double[envelope1.Length + offsetTmp + ENVELOPE_SEPARATOR.Length + envelope2.Length];

                    Array.Copy(envelope1, 0, envelope, 0, envelope1.Length);

                    if (offsetTmp == 1)
                    {
                        envelope[envelope1.Length] = envelope[envelope1.Length - 1];
                    }

                    Array.Copy(envelope2, 0, envelope, envelope1.Length + offsetTmp + ENVELOPE_SEPARATOR.Length, envelope2.Length);
                }

                // Same scaling, capacity check and early return as in the text loader.
                statusVal = PrepareWaveshape(envelope, shapeSeparatorOffset, out waveshape);

                if (!statusVal.Equals(new Status_t()))
                    return statusVal;

                statusVal = (Status_t)phhalHw_ISO3_Cmd_LoadWaveShape(m_pDataParams, waveshape, (ushort)(waveshape.Length * 2), slot);

                if (!statusVal.Equals(new Status_t()))
                    return statusVal;

                // Returns -1 if any of the five coefficient fields is missing; missing fields
                // leave their coefficients at 0.
                osf = GetOsfCoefsFromAPF(ref fileContent, out fileData);

                if (osf != 0 || fileData.Length < 17)    // file does have wrong osf setting --> so set filter off
                {
                    SetConfig((BraviNor.Hal.Config)ISO3.Config.CONFIG_OVS_FILTER_SLOT_DISABLE, slot);
                }
                else
                {
                    // Passes all 20 decoded values; LoadOVSCoefficients picks and reorders 17 of
                    // them.
                    LoadOVSCoefficients(fileData, slot);

                    SetConfig((BraviNor.Hal.Config)ISO3.Config.CONFIG_OVS_FILTER_SLOT_ENABLE, slot);
                }
                // Closing the stream also closes the file handle held by the BinaryReader, which
                // wraps the same stream.
                fs.Close();
            }
            catch (FileNotFoundException)
            {
                statusVal = new Status_t(Error_CompCode.HAL, Error_Param.INVALID_PARAMETER);
            }
            catch (Exception)
            {
                statusVal = new Status_t(Error_CompCode.HAL, Error_Comm.INTERNAL_ERROR);
            }

            return statusVal;
        }

        /// <summary>
        /// Scales envelope values by the configured prescale percent into 16-bit samples, pads odd
        /// lengths, appends a delimiter and a trailing copy of the last sample, and writes the
        /// separator at shapeSeparatorOffset when it is not 0. Fails with INVALID_PARAMETER and a
        /// null waveshape when the result, at two bytes per entry, exceeds the configured slot
        /// size.
        /// </summary>
        private Status_t PrepareWaveshape(double[] envelope, int shapeSeparatorOffset, out ushort[] waveshape)
        {
            int totalWaveShapeSize, currentPrePercent;
            ushort waveDelimeter, waveMaxVal;
            ushort currentIndex;
            uint capacityWaveShape;

            GetConfig((BraviNor.Hal.Config)ISO3.Config.CONFIG_WAVESHAPE_PRESCALE_PERCENT, out currentPrePercent);

            // The percent comes from the current configuration, so the same file can load at
            // different amplitudes; 80 gives 0.8.
            double prescalePercent = currentPrePercent / 100.0;

            waveDelimeter = WAVESHAPE_DELIMITER;
            waveMaxVal = WAVESHAPE_MAX_VALUE;
            // Trace: 65534 * 0.8 = 52427.2, truncated to 52427; with 45 it is 29490.
            ushort shapeMaxVal = (ushort)(waveMaxVal * prescalePercent);

            capacityWaveShape = 0;

            // Even length needs 2 extra entries (delimiter and trailing value); odd needs 3,
            // adding the duplicate that makes the data part even. An 11-value envelope gives 14.
            if (envelope.Length % 2 == 0)
            {
                capacityWaveShape = (uint)(envelope.Length + 2); // +delimiter +trailing max value
            }
            else
            {
                capacityWaveShape = (uint)(envelope.Length + 3); // +delimiter +2x trailing max value
            }

            GetConfig((BraviNor.Hal.Config)ISO3.Config.CONFIG_WAVESHAPE_SLOTS_SIZE, out totalWaveShapeSize);

            // Each entry is two bytes, matching the Length * 2 byte count used when loading, so 14
            // entries need a slot size of at least 28.
            if ((capacityWaveShape) > (uint)(totalWaveShapeSize) / 2)
            {
                waveshape = null;
                return new Status_t(Error_CompCode.HAL, Error_Param.INVALID_PARAMETER);
            }
            else
            {
                waveshape = new ushort[capacityWaveShape];

                currentIndex = 0;

                // only x% of the max value is used --> transform everything to shortened first half of waveshape
                for (uint iWave = 0; iWave < envelope.Length; iWave++)
                {
                    // Values above 65534 / shapeMaxVal (1.25 at 80 percent) clamp to 65534;
                    // negatives become 0; otherwise 0.5 gives (ushort)26213.5 = 26213.
                    if (envelope[iWave] * shapeMaxVal > waveMaxVal)
                    {
                        waveshape[currentIndex++] = waveMaxVal;
                    }
                    else if (envelope[iWave] < 0)
                    {
                        waveshape[currentIndex++] = 0; // avoid negative numbers
                    }
                    else
                    {
                        waveshape[currentIndex++] = (ushort)(envelope[iWave] * shapeMaxVal);
                    }
                }

                // The index envelope.Length - 1 points at the last scaled sample; with an empty
                // envelope it is -1 and throws, which the calling loaders turn into
                // INTERNAL_ERROR.
                if (envelope.Length % 2 == 1)
                {
                    // This duplicate repeats the clamped last value from the loop above.
                    waveshape[currentIndex++] = waveshape[envelope.Length - 1]; // only one part of Wave --> duplicate last byte
                }

                // Delimiter and trailing copy of the last sample close the shape, filling exactly
                // the capacity computed above.
                waveshape[currentIndex++] = waveDelimeter;
                waveshape[currentIndex++] = waveshape[envelope.Length - 1];

                // Overwrites the placeholder left in the joined envelope (scaled 0) with the
                // delimiter, splitting the two parts.
                if (shapeSeparatorOffset != 0)
                {
                    Array.Copy(ENVELOPE_SEPARATOR, 0, waveshape, shapeSeparatorOffset, ENVELOPE_SEPARATOR.Length);
                }
                return new Status_t();
            }
        }

        /// <summary>
        /// Selected from one character following a fixed marker in the file; None is only the
        /// starting value in GetModulationType, since any other character throws.
        /// </summary>
        private enum ModulationType_e
        {
            None,
            A,
            B,
            F,
            I
        }

       

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_PiccRequest(IntPtr pDataParams, ushort[] pwSig1Data, ushort[] pwSig2Data, ushort[] pwSize);

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_PlaySeq8(ref DataParams_t pDataParams);

        /// <summary>
        /// Unlike the other wrappers, passes the parameter struct by reference through marshalling
        /// instead of the pinned m_pDataParams pointer.
        /// </summary>
        public Status_t PlaySeq8()
        {
            return (Status_t)phhalHw_ISO3_Cmd_PlaySeq8(ref m_DataParamsInt[0]);
        }

        /// <summary>
        /// Checks three fixed bytes at offset 74 and maps the character at offset 77 to a type; a
        /// missing marker or an unknown character throws, which LoadWaveShape reports as
        /// INTERNAL_ERROR.
        /// </summary>
        private ModulationType_e GetModulationType(ref byte[] content)
        {
            ModulationType_e checkType = ModulationType_e.None;

            if (content[MOD_TYPE_OFFSET] == 0x50 && content[MOD_TYPE_OFFSET + 1] == 0x54 && content[MOD_TYPE_OFFSET + 2] == 0x5F)
            {
                switch ((char)content[MOD_TYPE_OFFSET + 3])
                {
                    case 'A':
                        checkType = ModulationType_e.A;
                        break;
                    case 'B':
                        checkType = ModulationType_e.B;
                        break;
                    case 'F':
                        checkType = ModulationType_e.F;
                        break;
                    case 'I':
                        checkType = ModulationType_e.I;
                        break;
                    default:
                        throw new Exception("Unknown modulation type " + (char)content[MOD_TYPE_OFFSET + 3] + " found");
                }
            }
            else
            {
                throw new Exception("No modulation type found");
            }

            return checkType;
        }

        /// <summary>
        /// Finds named fields in the file and decodes each as one or more 18-character strings of
        /// '0' and '1' into integers, filling 20 values: 0 to 5, 6 to 11 and 12 to 17 from three
        /// coefficient groups, 18 from the down-sampling factor and 19 from the delay. Returns -1
        /// if any field name is missing, otherwise 0.
        /// </summary>
        private int GetOsfCoefsFromAPF(ref byte[] content, out int[] coefs_out)
        {
            int retVal = 0;
            byte[] strGen1 = System.Text.Encoding.ASCII.GetBytes("filter_cofs_g1");
            byte[] strGen2 = System.Text.Encoding.ASCII.GetBytes("filter_cofs_g2");
            byte[] strGen3 = System.Text.Encoding.ASCII.GetBytes("filter_cofs_g3");

            // Distance from the end of the field name to its bit string, as added by CofsPos; the
            // delay field below uses 0x36 instead.
            int binaryOffset = 0x38;

            int[] coefs = new int[20];

            // Each group holds 6 strings of 18 characters, 108 bytes in all; Array.Copy throws if
            // fewer remain.
            int startPosG1 = CofsPos(content, strGen1, binaryOffset);
            if (startPosG1 != -1)
            {
                byte[] found = new byte[18 * 6];
                Array.Copy(content, startPosG1, found, 0, 18 * 6);

                // The first character is the highest bit: "000000000000000101" sets bits 0 and 2,
                // giving 5. Any byte other than '1' counts as 0.
                for (int iG1 = 0; iG1 < 6; iG1++)
                {

                    for (int iC1 = 0; iC1 < 18; iC1++)
                    {
                        // all coefficents are stored with addresses in descending order
                        if (found[(iG1 * 18) + 17 - iC1] == '1') coefs[iG1] += 1 << iC1;
                    }
                }
            }
            else retVal = -1; ;

            // Same decoding, stored at indices 6 to 11.
            int startPosG2 = CofsPos(content, strGen2, binaryOffset);
            if (startPosG2 != -1)
            {
                byte[] found = new byte[18 * 6];
                Array.Copy(content, startPosG2, found, 0, 18 * 6);

                for (int iG2 = 6; iG2 < 6 + 6; iG2++)
                {
                    for (int iC2 = 0; iC2 < 18; iC2++)
                    {
                        // all coefficents are stored with addresses in descending order
                        if (found[((iG2 - 6) * 18) + 17 - iC2] == '1') coefs[iG2] += 1 << iC2;
                    }
                }
            }
            else retVal = -1; ;

            // Same decoding, stored at indices 12 to 17.
            int startPosG3 = CofsPos(content, strGen3, binaryOffset);
            if (startPosG3 != -1)
            {
                byte[] found = new byte[18 * 6];
                Array.Copy(content, startPosG3, found, 0, 18 * 6);

                for (int iG3 = 12; iG3 < 12 + 6; iG3++)
                {
                    for (int iC3 = 0; iC3 < 18; iC3++)
                    {
                        // all coefficents are stored with addresses in descending order
                        if (found[((iG3 - 12) * 18) + 17 - iC3] == '1') coefs[iG3] += 1 << iC3;
                    }
                }
            }
            else retVal = -1; ;

            // A single 18-character value stored at index 18.
            byte[] strDown = System.Text.Encoding.ASCII.GetBytes("filter_ds_fact");
            int binOffsetDown = 0x38;
            int startPosDown = CofsPos(content, strDown, binOffsetDown);
            if (startPosDown != -1)
            {
                byte[] found = new byte[18];
                Array.Copy(content, startPosDown, found, 0, 18);

                for (int iC4 = 0; iC4 < 18; iC4++)
                {
                    if (found[17 - iC4] == '1') coefs[18] += 1 << iC4;
                }
            }
            else retVal = -1; ;

            // A single 18-character value stored at index 19, found with a smaller offset than the
            // other fields.
            byte[] strDelay = System.Text.Encoding.ASCII.GetBytes("filter_g23_delay");
            int binOffsetDelay = 0x36;
            int startPosDelay = CofsPos(content, strDelay, binOffsetDelay);
            if (startPosDelay != -1)
            {
                byte[] found = new byte[18];
                Array.Copy(content, startPosDelay, found, 0, 18);

                for (int iC5 = 0; iC5 < 18; iC5++)
                {
                    if (found[17 - iC5] == '1') coefs[19] += 1 << iC5;
                }
            }
            else retVal = -1; ;

            // The array is returned even when retVal is -1, with zeros for every field not found.
            coefs_out = coefs;
            return retVal;
        }

        /// <summary>
        /// Scans for the pattern and returns the index of its last matching byte plus offset, or -1
        /// if not found. A pattern of 14 bytes ending at index 100 with offset 0x38 returns 156.
        /// </summary>
        public static int CofsPos(byte[] array, byte[] bytes, int offset)
        {
            int k = 0;
            for (int i = 0; i < array.Length; i++)
            {
                // A mismatch resets the count to zero, and the mismatching byte itself is not
                // compared with the first pattern byte.
                if (array[i] == bytes[k])
                    k++;
                else
                    k = 0;
                // The first complete match wins, so only the earliest occurrence is used.
                if (bytes.Length == k)
                    return i + offset;
            }
            return -1;
        }

        /// <summary>
        /// Walks the record table to find the first record whose name starts with the given name
        /// and reads its data as doubles; data is null when no record matches.
        /// </summary>
        private void GetStructFromAPF(string name, ref byte[] content, out double[] data)
        {
            // Byte 4 holds the record count and records start at offset 5, each a 65-byte header
            // holding the name, a 4-byte size, then that many data bytes.
            int arrLength = content[4];
            int offset = 5;
            int totalSize = 0;
            byte foundEnvelope = 0;
            int StructSize = 65;

            // Only the first name.Length bytes are compared, so this is a prefix match.
            for (int i = 0; i < arrLength; i++)
            {
                int j = 0;
                for (; j < name.Length; j++)
                {
                    if (name[j] != content[offset + j])
                        break;
                }

                // The size is read before the match is decided, so after the break it belongs to
                // the matched record.
                totalSize = BitConverter.ToInt32(content, offset + StructSize);

                if (j == name.Length)
                {
                    foundEnvelope = 1;
                    break;
                }

                // Trace: a record at 5 with size 80 puts the next one at 5 + 4 + 80 + 65 = 154.
                offset += 4 + totalSize + StructSize;
            }

            if (foundEnvelope == 0)
            {
                data = null;
            }
            else
            {
                // Size / 8 doubles, starting 69 bytes into the record; with size 80 and the record
                // at 5, ten values from offset 74. A size not divisible by 8 drops the remaining
                // bytes.
                data = new double[totalSize / 8];

                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = BitConverter.ToDouble(content, offset + StructSize + 4 + (i * 8));
                }
            }
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_ReadFpgaSignalData(IntPtr pDataParams, ushort[] pwSig1Data, ushort[] pwSig2Data, ushort[] pwSize);

        public Status_t ReadFpgaSignalData(ushort[] sig1, ushort[] sig2, ushort[] size)
        {
            return (Status_t)phhalHw_ISO3_Cmd_ReadFpgaSignalData(m_pDataParams, sig1, sig2, size);
        }

        /// <summary>
        /// Codes 0 to 6 selecting the duty cycles named by each member.
        /// </summary>
        public enum TxDutyCycle : uint
        {
            DUTY_CYCLE_25 = 0x00,
            DUTY_CYCLE_33 = 0x01,
            DUTY_CYCLE_42 = 0x02,
            DUTY_CYCLE_50 = 0x03,
            DUTY_CYCLE_58 = 0x04,
            DUTY_CYCLE_67 = 0x05,
            DUTY_CYCLE_75 = 0x06
        }

        /// <summary>
        /// Signal choices for two trigger channels; value 0 selects the ADC input in both.
        /// </summary>
        public enum Trigger1SignalId : uint
        {
            ADC_INPUT = 0,
            I_CHANNEL_DEMOD = 1,
        }

        public enum Trigger2SignalId : uint
        {
            ADC_INPUT = 0,
            Q_CHANNEL_DEMOD = 1,
        }

        /// <summary>
        /// Trigger mode codes; transmit modes run 0x00 to 0x06 and receive modes 0x0C to 0x0F.
        /// </summary>
        public enum TriggerMode : uint
        {
            TRIG_MODE_TX_FIELD_OFF = 0x00,
            TRIG_MODE_TX_IDLE = 0x01,
            TRIG_MODE_TX_SOC = 0x02,
            TRIG_MODE_TX_LAST_BIT = 0x03,
            TRIG_MODE_TX_RX_AFTER_LAST_TX_BIT = 0x04,
            TRIG_MODE_TX_SOC_RX = 0x05,
            TRIG_MODE_TX_LMA_RX_EVENT = 0x06,
            TRIG_MODE_RX_1ST_MOD = 0x0C,
            TRIG_MODE_RX_SOC = 0x0D,
            TRIG_MODE_RX_BIT_NUM = 0x0E,
            TRIG_MODE_RX_EOC = 0x0F,
        }
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_GetPLSVersion(IntPtr pDataParams, ref ushort pwVersion, ref ushort pwRevision);

        /// <summary>
        /// Copies the native ref results into the out parameters; they stay 0 if the native call
        /// does not write them.
        /// </summary>
        public Status_t Cmd_GetPLSVersion(out ushort version, out ushort revision)
        {
            ushort intVersion = 0, intRevision = 0;
            Status_t stVal = (Status_t)phhalHw_ISO3_Cmd_GetPLSVersion(m_pDataParams, ref intVersion, ref intRevision);
            version = intVersion;
            revision = intRevision;
            return stVal;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_GetDeviceDna(IntPtr pDataParams, ref ulong pdna);

        /// <summary>
        /// The identifier is returned as one 64-bit value, 0 if not written.
        /// </summary>
        public Status_t Cmd_GetDeviceDna(out ulong dna)
        {
            ulong dnaInt = 0;
            Status_t stVal = (Status_t)phhalHw_ISO3_Cmd_GetDeviceDna(m_pDataParams, ref dnaInt);
            dna = dnaInt;
            return stVal;
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_GetAgcStatistic(IntPtr pDataParams, byte bReset, ref uint pdwMinAgc, ref uint pdwMaxAgc);

        /// <summary>
        /// The bool is sent as byte 1 or 0; both outputs start at 0 before the call.
        /// </summary>
        public Status_t Cmd_GetAgcStatistic(bool reset, out uint minAgc, out uint maxAgc)
        {
            minAgc = 0;
            maxAgc = 0;
            return (Status_t)phhalHw_ISO3_Cmd_GetAgcStatistic(m_pDataParams, (byte)( reset ? 1 : 0 ), ref minAgc, ref maxAgc);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_SetConfig32(IntPtr pDataParams, ushort wConfig, uint wValue);

        /// <summary>
        /// The Config value is truncated to ushort, which holds every defined ID.
        /// </summary>
        public Status_t SetConfig32(Config wConfig, uint wValue)
        {
            return (Status_t)phhalHw_ISO3_Cmd_SetConfig32(m_pDataParams, (ushort)wConfig, wValue);
        }

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phhalHw_ISO3_Cmd_GetConfig32(IntPtr pDataParams, ushort wConfig, ref uint pValue);

        /// <summary>
        /// The output is 0 unless the native call writes it.
        /// </summary>
        public Status_t GetConfig32(Config wConfig, out uint pValue)
        {
            Status_t result;
            uint intValue = 0;
            result = (Status_t)phhalHw_ISO3_Cmd_GetConfig32(m_pDataParams, (ushort)wConfig, ref intValue);
            pValue = intValue;
            return result;
        }

        /// <summary>
        /// FPGA register addresses as uint values.
        /// </summary>
        public enum Iso3Reg : uint
        {
            FPGA_VERSION_REG = 0x9,
            VENUS_CLIF_RX_CONFIG_REG = 0x16,
            VENUS_CLIF_SIGPRO_RM_CONFIG_REG = 0x17,
            VENUS_CLIF_SIGPRO_RM_PATTERN_REG = 0x18,
            VENUS_CLIF_SIGPRO_RM_ENABLES_REG = 0x19,
            VENUS_CLIF_SIGPRO_RM_TECH_REG = 0x1A,
            VENUS_RM_REG = 0x1B,
            RX_MATCH_REG = 0x48,
            RX_MATCH_MASK_REG = 0x49,
            TX_MATCH_REG = 0x4a,
            TX_MATCH_MASK_REG = 0x4b,
            TRIGGER_INPUT_REG = 0x4C,
            TRIGGER1_RISE_MASK_REG = 0x4d,
            TRIGGER1_FALL_MASK_REG = 0x4e,
            TRIGGER1_RISE_EXPECTED_REG = 0x4f,
            TRIGGER1_FALL_EXPECTED_REG = 0x50,
            TRIGGER1_MODE_REG = 0x51,
            TRIGGER2_RISE_MASK_REG = 0x52,
            TRIGGER2_FALL_MASK_REG = 0x53,
            TRIGGER2_RISE_EXPECTED_REG = 0x54,
            TRIGGER2_FALL_EXPECTED_REG = 0x55,
            TRIGGER2_MODE_REG = 0x56,
            TRIGGER3_RISE_MASK_REG = 0x57,
            TRIGGER3_FALL_MASK_REG = 0x58,
            TRIGGER3_RISE_EXPECTED_REG = 0x59,
            TRIGGER3_FALL_EXPECTED_REG = 0x5A,
            TRIGGER3_MODE_REG = 0x5B,
            TRIGGER4_RISE_MASK_REG = 0x5c,
            TRIGGER4_FALL_MASK_REG = 0x5d,
            TRIGGER4_RISE_EXPECTED_REG = 0x5e,
            TRIGGER4_FALL_EXPECTED_REG = 0x5f,
            TRIGGER4_MODE_REG = 0x60,
            TRIGGER5_RISE_MASK_REG = 0x61,
            TRIGGER5_FALL_MASK_REG = 0x62,
            TRIGGER5_RISE_EXPECTED_REG = 0x63,
            TRIGGER5_FALL_EXPECTED_REG = 0x64,
            TRIGGER5_MODE_REG = 0x65,
            RX_EOF_TIMEOUT_CONFIG_REG = 0x66, //RxEofTimeoutConfig
        }

        /// <summary>
        /// Sequential layout with Pack = 1: no padding between fields, so field order and types
        /// alone set the size Init reports via Marshal.SizeOf; reordering, adding or retyping a
        /// field changes what the native side receives.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public unsafe struct DataParams_t
        {
            public ushort wId;
            public IntPtr pBalDirectDataParams;
            public IntPtr pBalDispatchDataParams;
            public IntPtr pTxBuffer;
            public ushort wTxBufSize;
            public ushort wTxBufLen;
            public IntPtr pRxBuffer;
            public ushort wRxBufSize;
            public ushort wRxBufLen;
            public ushort wRxBufStartPos;
            public ushort wTxBufStartPos;
            public ushort wRxExpectedInputBytes;
            public IntPtr pIntBuffer;
            public ushort wIntNumValidBytes;
            public ushort wIntNumValidRxBytes;
            public ushort wMaxIntBufferSizeBytes;
            public byte bCardType;
            /// <summary>
            /// Fixed inline arrays of 32 and 48 ushorts, sized by the constants at the top of the
            /// class.
            /// </summary>
            public fixed ushort wCfgShadow[SHADOW_COUNT];
            public fixed ushort wCfgShadowCustom[SHADOW_COUNT_CUSTOM];
            public ushort wTimingMode;
            public byte bLastBit;
            public ushort wCurrentFieldStrength;
            public uint dwTxCtrl;
            public uint dwTxCtrl1;
            public uint dwRxCtrl2;
            public uint dwVenusClifRxConfigReg;
            public uint dwExchangeCounter;
            public uint dwNextTxBufferAddress;
            public uint dwCurrentWaveShape;
            public ushort wLastFdtValueT1;
            public ushort wLastFdtValueT2;
            public uint dwDacGain;
            /// <summary>
            /// Six entries indexed by WaveBufConfig, followed by a 4-byte slot array.
            /// </summary>
            public fixed ushort wWaveShapeBufferConfigs[WAVESHAPE_BUF_CONFIG_COUNT];
            public fixed byte bWaveShapeBufferSlots[4];
            public byte bCurrentWaveshapeSlot;
            public uint dwIIRFilterCtrl;
            public uint dwMlsWhiteNoiseCtrlReg;
            public uint dwRxStatReg;
            public uint dwDgrmSigDetTh;
            public uint dwPicc2PcdDelay;
            public ushort wAdditionalInfo;
            public byte bRfResetAfterTo;
            public uint dwFieldOffTimeCycles;
            public byte bDisableAGC;
            public uint dwFieldRecoveryTimeCycles;
            public IntPtr pWaveShapeShadowBuffer;
            public uint dwWaveShapeBufferSizeByte;
            public uint dwPcd2PiccTimeout;
            public ushort wDebugConfig0;
            public ushort wDebugConfig1;
            public ushort wDebugConfig2;
            public ushort wDebugConfig3;
            public byte bTimeoutUnit;
            public ushort WaveShapePrescalePercent;
            public uint dwPeakSensSignal;
            public uint dwPeakCalSignal;
            /// <summary>
            /// OVS_FILTER_MAX_SLOT_NUM / 8 = 8 / 8 = 1 byte, enough for one bit per each of the 8
            /// slots.
            /// </summary>
            public fixed byte pbOvsFilterSlotsBitmap[OVS_FILTER_MAX_SLOT_NUM / 8];
        }
    }
}
