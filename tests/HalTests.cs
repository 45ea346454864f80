/*
 * Drives the HAL reader wrappers over freshly initialised BALs and checks what each call returns:
 * a success status and the exact null, empty or sized output arrays. The helpers Rd710, Dut and
 * Iso3 each build a new MultiSocket BAL and an initialised reader, so no two tests share a reader.
 * The ISO3 tests write wave-shape input into a temporary directory, either as text sample lists or
 * as APF files built by Apf. They load that input into slots sized through SetConfig, then read
 * back which slot the OVS filter config marks enabled or disabled.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BraviNor;
using Xunit;

namespace BraviNor.Tests
{
    public class HalTests
    {
        [Fact]
        public void Readers_InitAndKeepConfig()
        {
            Bal.MultiSocket oBal = new Bal.MultiSocket();
            Bal.MultiSocket oBalDispatch = new Bal.MultiSocket();
            Bal.ProxiLAB oBalProxiLab = new Bal.ProxiLAB();
            Bal.RdFpga oBalFpga = new Bal.RdFpga();
            KeyStore.Sw oKeyStore = new KeyStore.Sw();
            // Each BAL is initialised before any HAL takes it. The ProxiLAB and RdFpga readers get
            // BALs of their own types, and ISO3 takes a second MultiSocket.
            oBal.Init();
            oBalDispatch.Init();
            oBalProxiLab.Init();
            oBalFpga.Init();
            // Only Rc523 is handed this key store.
            oKeyStore.Init(4, 2, 2);

            Hal.Rc523 oRc523 = new Hal.Rc523();
            Hal.Rd710 oRd710 = new Hal.Rd710();
            Hal.PCSC oPcsc = new Hal.PCSC();
            Hal.ProxiLAB oProxiLab = new Hal.ProxiLAB();
            Hal.RdFpga oFpga = new Hal.RdFpga();
            Hal.RdCardSim oCardSim = new Hal.RdCardSim();
            Hal.DUT oDut = new Hal.DUT();
            Hal.ISO3 oIso3 = new Hal.ISO3();
            Assert.Equal(new Status_t(), oRc523.Init(oBal, oKeyStore, 256, 256));
            Assert.Equal(new Status_t(), oRd710.Init(oBal, 0, 256, 256));
            Assert.Equal(new Status_t(), oPcsc.Init(oBal, null, 256, 256));
            Assert.Equal(new Status_t(), oProxiLab.Init(oBalProxiLab, 256, 256));
            Assert.Equal(new Status_t(), oFpga.Init(oBalFpga, 256, 256));
            Assert.Equal(new Status_t(), oCardSim.Init(oBal, null, 256, 256, 64));
            Assert.Equal(new Status_t(), oDut.Init(oBal, 0, 256, 256));
            Assert.Equal(new Status_t(), oIso3.Init(oBal, oBalDispatch, 256, 256));

            // The same TXCRC set-then-get round trip runs on all eight readers through the shared
            // Hal.Generic base, so each reader must keep the value it was given.
            foreach (Hal.Generic oHal in new Hal.Generic[] { oRc523, oRd710, oPcsc, oProxiLab, oFpga, oCardSim, oDut, oIso3 })
            {
                int wValue;
                Assert.Equal(new Status_t(), oHal.SetConfig(Hal.Config.TXCRC, 1));
                Assert.Equal(new Status_t(), oHal.GetConfig(Hal.Config.TXCRC, out wValue));
                Assert.Equal(1, wValue);
            }
        }

        [Fact]
        public void Rd710Device_MarshalAndTrim()
        {
            Hal.Rd710 oRd710 = Rd710();

            Assert.Equal(new Status_t(), oRd710.Cmd_RD_LedOn(1));
            byte[] aData;
            Assert.Equal(new Status_t(), oRd710.Cmd_RD_GetConfigOption(new byte[] { 0x40 }, out aData));
            // The config option comes back as an empty array, while the raw exchange below returns
            // null, so callers must handle both.
            Assert.Empty(aData);
            byte[] aStatus;
            Assert.Equal(new Status_t(), oRd710.Cmd_RD_GetReaderStatus(out aStatus));
            // The reader status arrives exactly 9 bytes long.
            Assert.Equal(9, aStatus.Length);
            byte[] aRx;
            byte bRxLastBits;
            Assert.Equal(new Status_t(), oRd710.Cmd_MIFARE_ExchangeRaw(0, new byte[] { 0x30, 0x04 }, 0, out aRx, out bRxLastBits));
            Assert.Null(aRx);
        }

        [Fact]
        public void ContactSlots_MarshalAndTrim()
        {
            Hal.Rd710 oRd710 = Rd710();
            byte[] aAtr;
            ushort wAtrLen;
            Assert.Equal(new Status_t(), oRd710.Cmd_CC_Activate(out aAtr, out wAtrLen));
            // Rd710 returns an empty ATR array where DUT's CC_Activate below returns null.
            Assert.Empty(aAtr);
            byte[] aRx;
            Assert.Equal(new Status_t(), oRd710.Cmd_CC_TransmitData(new byte[] { 0x00, 0xA4, 0x04, 0x00 }, out aRx, 256));
            Assert.Null(aRx);

            Hal.DUT oDut = Dut();
            Assert.Equal(new Status_t(), oDut.CC_Activate(out aAtr));
            Assert.Null(aAtr);
            Assert.Equal(new Status_t(), oDut.CC_ColdReset(out aAtr));
            // A cold reset returns a 128-byte ATR array, unlike the null from activation.
            Assert.Equal(128, aAtr.Length);
        }

        [Fact]
        public void Rd710KeyStore_Marshal()
        {
            Hal.Rd710 oRd710 = Rd710();

            Assert.Equal(new Status_t(), oRd710.Cmd_KS_SetKey(0, 1, 0, 0, new byte[16]));
            byte[] aKey;
            ushort wKeyType;
            Assert.Equal(new Status_t(), oRd710.Cmd_KS_GetKey(1, 0, 16, out aKey, out wKeyType));
            // The key array length follows the requested size, 16 here.
            Assert.Equal(16, aKey.Length);
            ushort[] aVersions;
            ushort wVersionLen;
            Assert.Equal(new Status_t(), oRd710.Cmd_KS_GetKeyEntry(1, 3, out aVersions, out wVersionLen, out wKeyType));
            // Asking for 3 versions yields exactly 3 entries.
            Assert.Equal(3, aVersions.Length);
            byte[] aConfig;
            ushort wConfigLen;
            Assert.Equal(new Status_t(), oRd710.Cmd_KS_GetConfigStr(0, out aConfig, out wConfigLen));
            Assert.Null(aConfig);
        }

        [Fact]
        public void DutService_MarshalAndTrim()
        {
            Hal.DUT oDut = Dut();
            Assert.Equal(new Status_t(), oDut.DUT_InitReader(Hal.DUT.Init_Reader.CONTACTLESS));

            byte bProduct, bMinor;
            ushort wMajor, wPatch;
            byte[] aVersion;
            Assert.Equal(new Status_t(), oDut.GetVersion(out bProduct, out wMajor, out bMinor, out wPatch, out aVersion));
            // The version text arrives as a 255-byte array.
            Assert.Equal(255, aVersion.Length);
            byte[] aStatus;
            Assert.Equal(new Status_t(), oDut.RdOps_GetReaderStatus(out aStatus));
            Assert.Null(aStatus);
            Assert.Equal(new Status_t(), oDut.RdOps_Write_EEPROM(0x10, 0, new byte[0xFFFF]));
            // The EEPROM write length must fit in 16 bits: 0xFFFF (65535) bytes are accepted, but
            // 0x10000 (65536) gives a HAL PARAMETER_SIZE error.
            Assert.Equal(new Status_t(Error_CompCode.HAL, Error_Param.PARAMETER_SIZE), oDut.RdOps_Write_EEPROM(0x10, 0, new byte[0x10000]));
        }

        [Fact]
        public void DutRemoteHal_Marshal()
        {
            Hal.DUT oDut = Dut();

            byte[] aRx;
            // Raw option and config values are passed straight to the remote HAL calls; the reply
            // comes back null and the config value 0.
            Assert.Equal(new Status_t(), oDut.HAL_Exchange(0x8CAA, new byte[] { 0x26 }, out aRx));
            Assert.Null(aRx);
            ushort wValue;
            Assert.Equal(new Status_t(), oDut.HAL_GetConfig(0x2001, out wValue));
            Assert.Equal(0, wValue);
        }

        [Fact]
        public void DutI2C_Marshal()
        {
            Hal.DUT oDut = Dut();

            Assert.Equal(new Status_t(), oDut.I2C_Transmit(0, 0x28, new byte[] { 0x01, 0x02 }));
            byte[] aRx;
            // Exchange accepts a null transmit buffer together with a receive length of 4.
            Assert.Equal(new Status_t(), oDut.I2C_Exchange(1, 0x28, null, 4, out aRx));
            Assert.Null(aRx);
        }

        [Fact]
        public void Rc523Commands_MarshalAndTrim()
        {
            Bal.MultiSocket oBal = new Bal.MultiSocket();
            oBal.Init();
            Hal.Rc523 oRc523 = new Hal.Rc523();
            // Here Rc523 is initialised with null in place of a key store.
            Assert.Equal(new Status_t(), oRc523.Init(oBal, null, 64, 64));

            byte[] aMem;
            Assert.Equal(new Status_t(), oRc523.Cmd_Mem(new byte[25], 25, out aMem));
            // Cmd_Mem returns as many bytes as its length argument, 25.
            Assert.Equal(25, aMem.Length);
            Assert.Equal(new Status_t(), oRc523.Cmd_Transmit(0, new byte[] { 0x26 }));
            byte[] aRx;
            Assert.Equal(new Status_t(), oRc523.Cmd_Receive(0, out aRx));
            Assert.Null(aRx);
        }

        [Fact]
        public void CardSimulator_Marshal()
        {
            Bal.MultiSocket oBal = new Bal.MultiSocket();
            oBal.Init();
            Hal.RdCardSim oSim = new Hal.RdCardSim();
            Assert.Equal(new Status_t(), oSim.Init(oBal, null, 256, 256, 64));

            Assert.Equal(new Status_t(), oSim.DownloadImage(0, 1, 4, new byte[4]));
            byte[] aRx;
            Assert.Equal(new Status_t(), oSim.WaferTestExchange(0, new byte[] { 0x01 }, out aRx));
            Assert.Null(aRx);
        }

        [Fact]
        public void Iso3Fpga_Marshal()
        {
            Hal.ISO3 oIso3 = Iso3();

            Assert.Equal(new Status_t(), oIso3.InitFpga());
            byte[] aValue;
            Assert.Equal(new Status_t(), oIso3.ReadFpgaRegister((uint)Hal.ISO3.Iso3Reg.FPGA_VERSION_REG, out aValue));
            // A register read yields 4 bytes, and writing 8 bytes to the out buffer yields an
            // 8-byte response.
            Assert.Equal(4, aValue.Length);
            byte[] aResponse;
            Assert.Equal(new Status_t(), oIso3.CmdWriteFpgaOutBuffer(new byte[8], 8, out aResponse));
            Assert.Equal(8, aResponse.Length);
        }

        [Fact]
        public void Iso3WaveShapes_LoadArraysIntoSlots()
        {
            Hal.ISO3 oIso3 = Iso3();

            // Four 16-bit samples are loaded into slot 1, and the next call loads the 20
            // coefficients 0 to 19 into the same slot number.
            Assert.Equal(new Status_t(), oIso3.LoadWaveShape(new ushort[] { 0, 0x8000, 0xFFFF, 0x8000 }, 1));
            Assert.Equal(new Status_t(), oIso3.LoadOVSCoefficients(Enumerable.Range(0, 20).ToArray(), 1));
        }

        [Fact]
        public void Iso3WaveShapeTxt_SizesSlotAndDisablesFilter()
        {
            string strDir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                string strFall = Path.Combine(strDir, "fall.txt");
                string strRise = Path.Combine(strDir, "rise.txt");
                File.WriteAllText(strFall, "1\n2\n-1\n");
                File.WriteAllText(strRise, "0\n1\n");
                Hal.ISO3 oIso3 = Iso3();
                oIso3.SetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_WAVESHAPE_PRESCALE_PERCENT, Hal.ISO3.WAVESHAPE_PRESCALE_PERCENT_FILTER_OFF);
                int wValue;

                // fall 3 + pad 1 + separator 1 + rise 2 = 7 samples, + delimiter + 2 trailers = 10 words
                oIso3.SetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_WAVESHAPE_SLOTS_SIZE, 19);
                // The limits match two bytes per word: 10 words fit a slot size of 20 but not 19,
                // and the 6-word case below fits 12 but not 11. A refused load leaves
                // OVS_FILTER_SLOT_DISABLE at 0.
                Assert.Equal(new Status_t(Error_CompCode.HAL, Error_Param.INVALID_PARAMETER), oIso3.LoadWaveShapeTxt(strFall, strRise, 3));
                oIso3.GetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_OVS_FILTER_SLOT_DISABLE, out wValue);
                Assert.Equal(0, wValue);

                oIso3.SetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_WAVESHAPE_SLOTS_SIZE, 20);
                Assert.Equal(new Status_t(), oIso3.LoadWaveShapeTxt(strFall, strRise, 3));
                oIso3.GetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_OVS_FILTER_SLOT_DISABLE, out wValue);
                // After a successful load, the disable config holds the number of the slot just
                // loaded, 3.
                Assert.Equal(3, wValue);

                // fall alone: 3 samples + 3 = 6 words
                oIso3.SetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_WAVESHAPE_SLOTS_SIZE, 11);
                Assert.Equal(new Status_t(Error_CompCode.HAL, Error_Param.INVALID_PARAMETER), oIso3.LoadWaveShapeTxt(strFall, null, 4));
                oIso3.SetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_WAVESHAPE_SLOTS_SIZE, 12);
                Assert.Equal(new Status_t(), oIso3.LoadWaveShapeTxt(strFall, null, 4));

                // A missing file gives a parameter error, while the unparsable "x" sample below
                // gives an internal error.
                Assert.Equal(new Status_t(Error_CompCode.HAL, Error_Param.INVALID_PARAMETER), oIso3.LoadWaveShapeTxt(Path.Combine(strDir, "none.txt"), null, 4));
                File.WriteAllText(strRise, "0\nx\n");
                Assert.Equal(new Status_t(Error_CompCode.HAL, Error_Comm.INTERNAL_ERROR), oIso3.LoadWaveShapeTxt(strFall, strRise, 4));
            }
            finally
            {
                // The recursive delete removes the sample files along with the directory, even
                // after an assertion has thrown.
                Directory.Delete(strDir, true);
            }
        }

        [Fact]
        public void Iso3WaveShapeApf_ChecksHeaderSizesSlotAndSetsFilter()
        {
            string strDir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // Each sample is an 8-byte double in BitConverter byte order, so the four samples
                // of aEnv take 32 bytes.
                byte[] aEnv = new double[] { 0, 0.5, 1, 0.5 }.SelectMany(BitConverter.GetBytes).ToArray();
                byte[] aEnv1 = new double[] { 1, 0.5, 0 }.SelectMany(BitConverter.GetBytes).ToArray();
                byte[] aEnv2 = new double[] { 0, 1 }.SelectMany(BitConverter.GetBytes).ToArray();
                // Each coefficient group is 108 ASCII digits, six repeats of 17 zeros and a 1.
                // Each factor is 18 digits.
                byte[] aGroup = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat(new string('0', 17) + "1", 6)));
                byte[] aFactor = Encoding.ASCII.GetBytes(new string('0', 16) + "10");
                // File A has magic APF#, type PT_A, one envelope, all three coefficient groups and
                // both factors. File B has type PT_B and two envelopes with no coefficients.
                string strA = Apf(strDir, "a.apf", "APF#PT_A", ("envelope", aEnv), ("filter_cofs_g1", aGroup), ("filter_cofs_g2", aGroup),
                    ("filter_cofs_g3", aGroup), ("filter_ds_fact", aFactor), ("filter_g23_delay", aFactor));
                string strB = Apf(strDir, "b.apf", "APF#PT_B", ("envelope1", aEnv1), ("envelope2", aEnv2));
                Hal.ISO3 oIso3 = Iso3();
                oIso3.SetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_WAVESHAPE_PRESCALE_PERCENT, Hal.ISO3.WAVESHAPE_PRESCALE_PERCENT_FILTER_ON);
                int wEnabled, wDisabled;

                // 4 samples + delimiter + trailer = 6 words; all coefficient groups present: filter on
                oIso3.SetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_WAVESHAPE_SLOTS_SIZE, 12);
                // With every coefficient entry present, the load enables the filter on slot 5 and
                // leaves the disable config at 0.
                Assert.Equal(new Status_t(), oIso3.LoadWaveShape(strA, 5));
                oIso3.GetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_OVS_FILTER_SLOT_ENABLE, out wEnabled);
                oIso3.GetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_OVS_FILTER_SLOT_DISABLE, out wDisabled);
                Assert.Equal(5, wEnabled);
                Assert.Equal(0, wDisabled);

                // envelope1 3 + pad 1 + separator 1 + envelope2 2 = 7 samples -> 10 words; no coefficients: filter off
                oIso3.SetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_WAVESHAPE_SLOTS_SIZE, 19);
                Assert.Equal(new Status_t(Error_CompCode.HAL, Error_Param.INVALID_PARAMETER), oIso3.LoadWaveShape(strB, 6));
                oIso3.SetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_WAVESHAPE_SLOTS_SIZE, 20);
                // Two bytes per word again: B's 10 words need a slot size of 20, so 19 is refused.
                Assert.Equal(new Status_t(), oIso3.LoadWaveShape(strB, 6));
                oIso3.GetConfig((Hal.Config)Hal.ISO3.Config.CONFIG_OVS_FILTER_SLOT_DISABLE, out wDisabled);
                Assert.Equal(6, wDisabled);

                Status_t oInternal = new Status_t(Error_CompCode.HAL, Error_Comm.INTERNAL_ERROR);
                // A wrong magic, an unknown modulation type and a file cut off after the magic
                // each give HAL INTERNAL_ERROR; only the missing file gives INVALID_PARAMETER.
                Assert.Equal(oInternal, oIso3.LoadWaveShape(Apf(strDir, "m.apf", "APX#PT_A", ("envelope", aEnv)), 6));
                Assert.Equal(oInternal, oIso3.LoadWaveShape(Apf(strDir, "t.apf", "APF#PT_X", ("envelope", aEnv)), 6));
                File.WriteAllBytes(Path.Combine(strDir, "s.apf"), Encoding.ASCII.GetBytes("APF#"));
                Assert.Equal(oInternal, oIso3.LoadWaveShape(Path.Combine(strDir, "s.apf"), 6));
                Assert.Equal(new Status_t(Error_CompCode.HAL, Error_Param.INVALID_PARAMETER), oIso3.LoadWaveShape(Path.Combine(strDir, "none.apf"), 6));
            }
            finally
            {
                Directory.Delete(strDir, true);
            }
        }

        [Fact]
        public void LicenseeHal_InitAndTerm()
        {
            Hal.LicenseeWrapper oHal = new Hal.LicenseeWrapper();

            Assert.Equal(new Status_t(), oHal.Init(256, 256, "LicenseeHal.dll"));
            // Term follows a successful Init on the same wrapper object.
            Assert.Equal(new Status_t(), oHal.Term());
        }

        /// <summary>
        /// Builds an Rd710 on a new, initialised MultiSocket BAL, passing 0 and two sizes of 256,
        /// and fails the calling test unless Init succeeds.
        /// </summary>
        private static Hal.Rd710 Rd710()
        {
            Bal.MultiSocket oBal = new Bal.MultiSocket();
            oBal.Init();
            Hal.Rd710 oRd710 = new Hal.Rd710();
            Assert.Equal(new Status_t(), oRd710.Init(oBal, 0, 256, 256));
            return oRd710;
        }

        /// <summary>
        /// Follows the same pattern for DUT, with a fresh BAL on every call so tests never share a
        /// reader.
        /// </summary>
        private static Hal.DUT Dut()
        {
            Bal.MultiSocket oBal = new Bal.MultiSocket();
            oBal.Init();
            Hal.DUT oDut = new Hal.DUT();
            Assert.Equal(new Status_t(), oDut.Init(oBal, 0, 256, 256));
            return oDut;
        }

        /// <summary>
        /// ISO3 needs two separately initialised MultiSocket BALs, passed as direct first and
        /// dispatch second.
        /// </summary>
        internal static Hal.ISO3 Iso3()
        {
            Bal.MultiSocket oDirect = new Bal.MultiSocket();
            Bal.MultiSocket oDispatch = new Bal.MultiSocket();
            oDirect.Init();
            oDispatch.Init();
            Hal.ISO3 oIso3 = new Hal.ISO3();
            Assert.Equal(new Status_t(), oIso3.Init(oDirect, oDispatch, 256, 256));
            return oIso3;
        }

        /// <summary>
        /// Writes an APF file: the 4-byte magic, the entry count, then per entry a 65-byte name,
        /// its data length and data. The first entry's data is the modulation type at offset 74.
        /// </summary>
        private static string Apf(string strDir, string strName, string strMagicAndType, params (string Name, byte[] Data)[] aEntries)
        {
            string strPath = Path.Combine(strDir, strName);
            using (BinaryWriter oWriter = new BinaryWriter(File.Create(strPath)))
            {
                oWriter.Write(Encoding.ASCII.GetBytes(strMagicAndType.Substring(0, 4)));
                // The count byte includes the modulation entry added below, so it is one more than
                // aEntries.Length; the byte cast keeps only the low 8 bits.
                oWriter.Write((byte)(aEntries.Length + 1));
                // The modulation entry is written first and holds the characters after the
                // four-byte magic, for example "PT_A" from "APF#PT_A".
                foreach ((string Name, byte[] Data) oEntry in aEntries.Prepend(("modulation", Encoding.ASCII.GetBytes(strMagicAndType.Substring(4)))))
                {
                    // Names are zero-padded to 65 bytes, and a name longer than 65 ASCII bytes
                    // makes CopyTo throw.
                    byte[] aName = new byte[65];
                    Encoding.ASCII.GetBytes(oEntry.Name).CopyTo(aName, 0);
                    oWriter.Write(aName);
                    // BinaryWriter writes the length as a 4-byte little-endian Int32 ahead of the
                    // data, so the first entry's data starts at 4 + 1 + 65 + 4 = 74.
                    oWriter.Write(oEntry.Data.Length);
                    oWriter.Write(oEntry.Data);
                }
            }
            return strPath;
        }
    }
}
