/*
 * Checks device-layer drivers built on bus or HAL objects: amplifiers, scopes, a reader FPGA,
 * steppers, temperature units, a spectrum analyser, field-strength loops and filter calibration.
 * Most tests initialise a bus first, pass it to each driver's Init, and then call shared methods
 * through the drivers' Generic base type. Each call's Status_t is asserted, and several values
 * read back are checked to be zero. One test reads a private spline table by reflection to see
 * which gain table Mp300 picks, and another writes filter files to a temporary directory to check
 * how their binary lines map onto coefficient fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BraviNor;
using Xunit;

namespace BraviNor.Tests
{
    public class DlTests
    {
        [Fact]
        public void Amplifiers_InitPowerAndGain()
        {
            Bal.Visa oBal = new Bal.Visa();
            oBal.Init();

            dlAmp.AR75A250 oAr = new dlAmp.AR75A250();
            dlAmp.BBA100 oBba100 = new dlAmp.BBA100();
            dlAmp.BBA150 oBba150 = new dlAmp.BBA150();
            dlAmp.MPRFA oMprfa = new dlAmp.MPRFA();
            // All four amplifiers share one Visa bus object, which was initialised before any of
            // them.
            Assert.Equal(new Status_t(), oAr.Init(oBal));
            Assert.Equal(new Status_t(), oBba100.Init(oBal));
            Assert.Equal(new Status_t(), oBba150.Init(oBal));
            Assert.Equal(new Status_t(), oMprfa.Init(oBal));

            // The loop goes through the Generic base, so every driver gets the same calls;
            // GetConfig(0) still reads 0 after the gain was set to 2000.
            foreach (dlAmp.Generic oAmp in new dlAmp.Generic[] { oAr, oBba100, oBba150, oMprfa })
            {
                Assert.Equal(new Status_t(), oAmp.SetPower(1));
                Assert.Equal(new Status_t(), oAmp.SetGain(2000));
                ushort wValue;
                Assert.Equal(new Status_t(), oAmp.GetConfig(0, out wValue));
                Assert.Equal(0, wValue);
            }
        }

        [Fact]
        public void Scopes_InitAndMeasure()
        {
            Bal.Visa oBal = new Bal.Visa();
            oBal.Init();
            dlOsci.DSO7052A oDso = new dlOsci.DSO7052A();
            dlOsci.LW64Xi oLw = new dlOsci.LW64Xi();
            dlOsci.PicoScope6000 oPico = new dlOsci.PicoScope6000();
            Assert.Equal(new Status_t(), oDso.Init(oBal));
            Assert.Equal(new Status_t(), oLw.Init(oBal));
            Bal.Ps6000Usb oUsb = new Bal.Ps6000Usb();
            oUsb.Init();
            // This scope sits on the USB port class rather than Visa, and that port gets its own
            // Init first.
            Assert.Equal(new Status_t(), oPico.Init(oUsb));

            foreach (dlOsci.Generic oScope in new dlOsci.Generic[] { oDso, oLw, oPico })
            {
                ushort wFieldStrength;
                Assert.Equal(new Status_t(), oScope.GetFieldStrength(1, out wFieldStrength));
                Assert.Equal(0, wFieldStrength);
                byte[] aWave = new byte[1024];
                uint dwLength = 0;
                byte bHeaderOffset = 0;
                // GetWaveForm takes the buffer size and a ref to the first byte, so it writes into
                // aWave from there; dwLength and bHeaderOffset come back by ref, and dwLength
                // reports 0 here.
                Assert.Equal(new Status_t(), oScope.GetWaveForm(1, (uint)aWave.Length, ref dwLength, ref aWave[0], ref bHeaderOffset));
                Assert.Equal(0u, dwLength);
            }
            ushort wAverage;
            // Cmd_GetAverage is called on the concrete type, outside the loop over the base type.
            Assert.Equal(new Status_t(), oDso.Cmd_GetAverage(1, out wAverage));
        }

        [Fact]
        public void ScopeSetups_SaveAndRecall()
        {
            Bal.Visa oBal = new Bal.Visa();
            oBal.Init();
            dlOsci.DSO7052A oDso = new dlOsci.DSO7052A();
            dlOsci.LW64Xi oLw = new dlOsci.LW64Xi();
            oDso.Init(oBal);
            oLw.Init(oBal);
            // File names are passed as ASCII bytes ending in a NUL byte.
            byte[] aFile = Encoding.ASCII.GetBytes("setup1.scp\0");

            // Each scope gets one setup call by slot number and one by file name, so both saving
            // and recalling are exercised across the two drivers.
            Assert.Equal(new Status_t(), oDso.Cmd_SaveSetupSlotNumber(1));
            Assert.Equal(new Status_t(), oDso.Cmd_RecallSetupFileName(aFile));
            Assert.Equal(new Status_t(), oLw.Cmd_RecallSetupSlotNumber(1));
            Assert.Equal(new Status_t(), oLw.Cmd_SaveSetupFileName(aFile));
        }

        [Fact]
        public void SoftScope_CaptureOnIso3()
        {
            // Built on the HAL from HalTests through the SoftScope helper, which already asserts
            // Init.
            dlOsci.ISO3SoftScope oScope = SoftScope(HalTests.Iso3());

            Assert.Equal(new Status_t(), oScope.Cmd_Reset());
            uint dwRise, dwFall;
            Assert.Equal(new Status_t(), oScope.Cmd_GetTriggerCounter(1, out dwRise, out dwFall));
            // Right after Cmd_Reset, the rising and falling trigger counts for index 1 add up to
            // 0.
            Assert.Equal(0u, dwRise + dwFall);
            byte bOverflow;
            Assert.Equal(new Status_t(), oScope.Cmd_IsSignalInRange(0, out bOverflow));
        }

        [Fact]
        public void FieldStrengthLoops_InitAndCalibrate()
        {
            Bal.Visa oBal = new Bal.Visa();
            Bal.RdFpga oBalFpga = new Bal.RdFpga();
            oBal.Init();
            oBalFpga.Init();
            dlAmp.AR75A250 oAmp = new dlAmp.AR75A250();
            dlOsci.DSO7052A oScope = new dlOsci.DSO7052A();
            dlRdFpga.V6 oFpga = new dlRdFpga.V6();
            oAmp.Init(oBal);
            oScope.Init(oBal);
            oFpga.Init(oBalFpga);

            dlMstAmpOsc.AR75A250 oAr = new dlMstAmpOsc.AR75A250();
            dlMstAmpOsc.ISOSetup oIsoSetup = new dlMstAmpOsc.ISOSetup();
            dlMstAmpOsc.Mp300 oMp300 = new dlMstAmpOsc.Mp300();
            dlMstAmpOsc.ISO3 oIso3 = new dlMstAmpOsc.ISO3();
            Assert.Equal(new Status_t(), oAr.Init(oAmp, oScope, 1));
            // The ISOSetup loop takes the amplifier, scope and FPGA followed by four numbers,
            // while Mp300 takes the same three devices and one number.
            Assert.Equal(new Status_t(), oIsoSetup.Init(oAmp, oScope, oFpga, 1, 1000, 7500, 1));
            Assert.Equal(new Status_t(), oMp300.Init(oAmp, oScope, oFpga, 1));
            // Unlike the other three loops, this one is built from the HAL alone, with no
            // amplifier or scope.
            Assert.Equal(new Status_t(), oIso3.Init(HalTests.Iso3()));
            foreach (dlMstAmpOsc.Generic oLoop in new dlMstAmpOsc.Generic[] { oAr, oIsoSetup, oMp300, oIso3 })
            {
                // Cal is called before SetFieldStrength(1500) on each loop.
                Assert.Equal(new Status_t(), oLoop.Cal());
                Assert.Equal(new Status_t(), oLoop.SetFieldStrength(1500));
            }
            uint dwRatio;
            // The ratio is set to 1000 and read back through an out argument, with 0 as the
            // trailing argument in both calls.
            Assert.Equal(new Status_t(), oIso3.Cmd_SetFieldStrengthRatio(1000, 0));
            Assert.Equal(new Status_t(), oIso3.Cmd_GetFieldStrengthRatio(out dwRatio, 0));
            // After Init with the FPGA as gain object, GainValues is empty.
            Assert.Empty(oMp300.GainValues);
        }

        [Fact]
        public void Mp300Init_PicksGainTableAndGainObject()
        {
            Bal.Visa oBal = new Bal.Visa();
            Bal.RdFpga oBalFpga = new Bal.RdFpga();
            oBal.Init();
            oBalFpga.Init();
            dlOsci.DSO7052A oScope = new dlOsci.DSO7052A();
            oScope.Init(oBal);
            dlAmp.AR75A250 oAr75 = new dlAmp.AR75A250();
            dlAmp.BBA150 oBba = new dlAmp.BBA150();
            oAr75.Init(oBal);
            oBba.Init(oBal);
            Hal.Mp300 oHalMp300 = new Hal.Mp300();
            oHalMp300.Init(oBal);
            dlRdFpga.V6 oFpga = new dlRdFpga.V6();
            oFpga.Init(oBalFpga);
            // The spline table is private, so its length is read by reflection after each Init; it
            // holds 18 doubles per point.
            FieldInfo oStorage = typeof(dlMstAmpOsc.Mp300).GetField("m_bSplineParameterStorage", BindingFlags.NonPublic | BindingFlags.Instance);
            dlMstAmpOsc.Mp300 oMp300 = new dlMstAmpOsc.Mp300();

            // built-in 13-point table only for the AR75A250 amplifier, else 11 points: 18 doubles a point
            Assert.Equal(new Status_t(), oMp300.Init(oAr75, oScope, oHalMp300, 1));
            // oAr75 with oHalMp300 gets 13 points: 18 × 13 = 234 doubles.
            Assert.Equal(18 * 13, ((double[])oStorage.GetValue(oMp300)).Length);
            Assert.Equal(new Status_t(), oMp300.Init(oBba, oScope, oFpga, 1));
            // oBba with oFpga gets 11 points: 18 × 11 = 198 doubles.
            Assert.Equal(18 * 11, ((double[])oStorage.GetValue(oMp300)).Length);
            Assert.Equal(new Status_t(), oMp300.Init(new Ar75Variant(), oScope, new Hal.ProxiLAB(), 1));
            // An empty subclass of oAr75's type, paired with a different HAL object, also gets 11
            // points, not 13.
            Assert.Equal(18 * 11, ((double[])oStorage.GetValue(oMp300)).Length);
            Assert.Equal(new Status_t(), oMp300.Init(oAr75, oScope, "no gain object", 2, new double[] { 0, 4095 }));
            // A string gain object with the explicit two-value table { 0, 4095 } leaves 18 × 2 =
            // 36 doubles in the storage.
            Assert.Equal(18 * 2, ((double[])oStorage.GetValue(oMp300)).Length);

            // Tables of different lengths, 2 and 3, give INVALID_PARAMETER tagged DL_OSCI, and so
            // does a null second table.
            Assert.Equal(new Status_t(Error_CompCode.DL_OSCI, Error_Param.INVALID_PARAMETER), oMp300.Init(oAr75, oScope, oFpga, 1, new double[2], new double[3]));
            Assert.Equal(new Status_t(Error_CompCode.DL_OSCI, Error_Param.INVALID_PARAMETER), oMp300.Init(oAr75, oScope, oFpga, 1, new double[2], null));
            // Neither failed call replaced the storage, which still holds the 36 doubles from the
            // last good Init.
            Assert.Equal(18 * 2, ((double[])oStorage.GetValue(oMp300)).Length);
        }

        [Fact]
        public void ReaderFpga_PotiAndFiles()
        {
            Bal.RdFpga oBal = new Bal.RdFpga();
            oBal.Init();
            dlRdFpga.V6 oFpga = new dlRdFpga.V6();
            Assert.Equal(new Status_t(), oFpga.Init(oBal));

            // SetPotiPos(512) succeeds, yet GetPotiPos reads 0 afterwards.
            Assert.Equal(new Status_t(), oFpga.SetPotiPos(512));
            ushort wPos;
            Assert.Equal(new Status_t(), oFpga.GetPotiPos(out wPos));
            Assert.Equal(0, wPos);
            byte[] aFile = Encoding.ASCII.GetBytes("joiner.ini\0");
            // The file name goes in as a ref to the first byte of a NUL-terminated ASCII array.
            Assert.Equal(new Status_t(), oFpga.LoadJoinerIniFile(ref aFile[0]));
        }

        [Fact]
        public void Steppers_InitAndMove()
        {
            Bal.Visa oBal = new Bal.Visa();
            oBal.Init();
            dlStepper.V1 oV1 = new dlStepper.V1();
            dlStepper.HighZ oHighZ = new dlStepper.HighZ();
            dlStepper.Microbot oMicrobot = new dlStepper.Microbot();
            dlStepper.Robot oRobot = new dlStepper.Robot();
            dlStepper.Wachler oWachler = new dlStepper.Wachler();
            Assert.Equal(new Status_t(), oV1.Init(oBal));
            Assert.Equal(new Status_t(), oHighZ.Init(oBal));
            Assert.Equal(new Status_t(), oMicrobot.Init(oBal));
            Assert.Equal(new Status_t(), oRobot.Init(oBal));
            Assert.Equal(new Status_t(), oWachler.Init(oBal));

            foreach (dlStepper.Generic oStepper in new dlStepper.Generic[] { oV1, oHighZ, oMicrobot, oRobot, oWachler })
            {
                // Each stepper gets the same MoveSteps(100, 1, 2000, 1) call through the Generic
                // base, and GetConfig32(0) reads 0.
                Assert.Equal(new Status_t(), oStepper.MoveSteps(100, 1, 2000, 1));
                uint dwValue;
                Assert.Equal(new Status_t(), oStepper.GetConfig32(0, out dwValue));
                Assert.Equal(0u, dwValue);
            }
            // Cmd_WaitUntilMoveFinished is called on the concrete type, outside the loop over the
            // base type.
            Assert.Equal(new Status_t(), oWachler.Cmd_WaitUntilMoveFinished());
        }

        [Fact]
        public void DensoRobot_PortAndSpline()
        {
            dlStepper.DensoVS60 oRobot = new dlStepper.DensoVS60();
            // This robot's Init takes no bus; its port is given afterwards, by name, with
            // Cmd_SetPort.
            Assert.Equal(new Status_t(), oRobot.Init());

            Assert.Equal(new Status_t(), oRobot.Cmd_SetPort("COM3"));
            // A path point at index 0 with three coordinates, one of them negative, is added
            // before Cmd_SplineExecuteMove(0, 1).
            Assert.Equal(new Status_t(), oRobot.Cmd_SplineAddPathPoint(0, 100, 200, -50));
            Assert.Equal(new Status_t(), oRobot.Cmd_SplineExecuteMove(0, 1));
        }

        [Fact]
        public void Thermostreams_InitAndConfig()
        {
            Bal.Visa oBal = new Bal.Visa();
            oBal.Init();
            dlThstrm.ATS545 oAts = new dlThstrm.ATS545();
            dlThstrm.TP04030 oTp = new dlThstrm.TP04030();
            Assert.Equal(new Status_t(), oAts.Init(oBal));
            Assert.Equal(new Status_t(), oTp.Init(oBal));

            foreach (dlThstrm.Generic oThstrm in new dlThstrm.Generic[] { oAts, oTp })
            {
                // SetConfig(0, 25) is followed by GetConfig(0), which reads 0, so the read does
                // not echo the written 25 here.
                Assert.Equal(new Status_t(), oThstrm.SetConfig(0, 25));
                ushort wValue;
                Assert.Equal(new Status_t(), oThstrm.GetConfig(0, out wValue));
                Assert.Equal(0, wValue);
            }
        }

        [Fact]
        public void SpectrumAnalyzer_TraceAndMeasure()
        {
            Bal.Visa oBal = new Bal.Visa();
            oBal.Init();
            dlSPA.FSV oSpa = new dlSPA.FSV();
            Assert.Equal(new Status_t(), oSpa.Init(oBal));

            byte[] aTrace = new byte[512];
            uint dwLength = 0;
            byte bHeaderOffset = 0;
            // GetTrace follows the GetWaveForm pattern: the buffer size, a ref to the first byte,
            // and dwLength and bHeaderOffset returned by ref.
            Assert.Equal(new Status_t(), oSpa.GetTrace(1, (uint)aTrace.Length, ref dwLength, ref aTrace[0], ref bHeaderOffset));
            double dValue = 0;
            Assert.Equal(new Status_t(), oSpa.GetMeasurement(0, ref dValue));
            long qwValue;
            // GetConfig64 returns a long through out, where the other drivers' GetConfig forms
            // return ushort or uint.
            Assert.Equal(new Status_t(), oSpa.GetConfig64(0, out qwValue));
        }

        [Fact]
        public void FilterCalibration_CoefficientsAndBuffers()
        {
            Hal.ISO3 oHal = HalTests.Iso3();
            dlISO3.FilterCalibration oCal = new dlISO3.FilterCalibration();
            // The HAL and the soft scope passed to Init share one Hal.ISO3 instance.
            Assert.Equal(new Status_t(), oCal.Init(oHal, SoftScope(oHal)));

            Assert.Equal(new Status_t(), oCal.Cmd_StoreInRemoteBuffer(1, new byte[64]));
            dlISO3.FilterCalibration.IIRFilterCoefficients oCoeffs;
            long qwStamp;
            // Coefficients come back as a struct with a long timestamp; gain reads 0, and the same
            // struct is then written back with Cmd_SetFilterCoefficients.
            Assert.Equal(new Status_t(), oCal.Cmd_GetFilterCoefficients(dlISO3.FilterCalibration.AntennaType.PCD1, out oCoeffs, out qwStamp));
            Assert.Equal(0u, oCoeffs.gain);
            Assert.Equal(new Status_t(), oCal.Cmd_SetFilterCoefficients(dlISO3.FilterCalibration.AntennaType.PCD1, oCoeffs, 1));
        }

        [Fact]
        public void FilterFile_ParsesBinaryLinesGroupedByTerm()
        {
            // A fresh temporary directory holds the filter file, and the finally block deletes it
            // recursively even when an assertion fails.
            string strDir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // line i holds i + 1, the last (gain) also the top bit: MSB first, 25 digits
                string strLines = string.Join("\r\n", Enumerable.Range(1, 25).Select(i => Convert.ToString(i == 25 ? (1 << 24) | i : i, 2).PadLeft(25, '0')));
                string strFile = Path.Combine(strDir, "filter.ini");
                // The coefficient lines follow the [IIR Filter Coefficients] line, and every line
                // ends with CRLF.
                File.WriteAllText(strFile, "[General]\r\nAntenna=PCD1\r\n[IIR Filter Coefficients]\r\n" + strLines + "\r\n");
                dlISO3.FilterCalibration oCal = new dlISO3.FilterCalibration();
                dlISO3.FilterCalibration.IIRFilterCoefficients oCoeffs = new dlISO3.FilterCalibration.IIRFilterCoefficients();

                Assert.Equal(new Status_t(), oCal.ReadFilterFile(strFile, ref oCoeffs));
                Assert.Equal(new uint[] { 1, 5, 9, 17, 21 }, new[] { oCoeffs.sec1.b0, oCoeffs.sec1.b1, oCoeffs.sec1.b2, oCoeffs.sec1.a1, oCoeffs.sec1.a2 });
                Assert.Equal(new uint[] { 4, 8, 12, 20, 24 }, new[] { oCoeffs.sec4.b0, oCoeffs.sec4.b1, oCoeffs.sec4.b2, oCoeffs.sec4.a1, oCoeffs.sec4.a2 });
                Assert.Equal(2u, oCoeffs.sec2.b0);
                Assert.Equal(19u, oCoeffs.sec3.a1);
                // The 25th line becomes gain, top bit included.
                Assert.Equal((1u << 24) | 25u, oCoeffs.gain);

                Status_t oInvalid = new Status_t(Error_CompCode.DL_ISO3, Error_Param.INVALID_PARAMETER);
                // The same lines without the [IIR Filter Coefficients] header are rejected.
                File.WriteAllText(strFile, strLines);
                Assert.Equal(oInvalid, oCal.ReadFilterFile(strFile, ref oCoeffs));
                // A header ending in a bare LF, followed by a last line one digit short, is also
                // rejected.
                File.WriteAllText(strFile, "[IIR Filter Coefficients]\n" + strLines.Substring(0, strLines.Length - 1));
                Assert.Equal(oInvalid, oCal.ReadFilterFile(strFile, ref oCoeffs));
                // A missing file gives the same INVALID_PARAMETER tagged DL_ISO3.
                Assert.Equal(oInvalid, oCal.ReadFilterFile(Path.Combine(strDir, "none.ini"), ref oCoeffs));
                // After the three failed reads, gain still holds the value from the good read, so
                // the failures did not overwrite it.
                Assert.Equal((1u << 24) | 25u, oCoeffs.gain);
            }
            finally
            {
                Directory.Delete(strDir, true);
            }
        }

        /// <summary>
        /// Adds no members; it lets the Mp300 test pass an object whose type derives from the
        /// amplifier class instead of being exactly that class.
        /// </summary>
        private class Ar75Variant : dlAmp.AR75A250
        {
        }

        /// <summary>
        /// Creates a soft scope on the given HAL and asserts its Init, so callers receive a scope
        /// that is already initialised.
        /// </summary>
        private static dlOsci.ISO3SoftScope SoftScope(Hal.ISO3 oHal)
        {
            dlOsci.ISO3SoftScope oScope = new dlOsci.ISO3SoftScope();
            Assert.Equal(new Status_t(), oScope.Init(oHal));
            return oScope;
        }
    }
}
