/*
 * Checks the Bal port classes by creating each one, calling Init and comparing the result with a
 * default-constructed Status_t. The Visa port is then driven with transmit calls to find where its
 * length limit lies. Sam is layered on a lower port after that lower port's own Init, and
 * reflection reads Sam's private buffers to check their sizes after each Init.
 */
using System.Reflection;
using BraviNor;
using Xunit;

namespace BraviNor.Tests
{
    public class BalTests
    {
        [Fact]
        public void BusPorts_InitEachVariant()
        {
            Assert.Equal(new Status_t(), new Bal.ContactLAB().Init());
            Assert.Equal(new Status_t(), new Bal.ProxiLAB().Init());
            Assert.Equal(new Status_t(), new Bal.Smartware().Init());
            Assert.Equal(new Status_t(), new Bal.MultiSocket().Init());
            Assert.Equal(new Status_t(), new Bal.RdFpga().Init());
            Assert.Equal(new Status_t(), new Bal.Visa().Init());
            // RdScr01 and RdScr2 take arguments to Init here; the other variants are initialised
            // with none.
            Assert.Equal(new Status_t(), new Bal.RdScr01().Init(3300, 4000));
            Assert.Equal(new Status_t(), new Bal.RdScr2().Init(256));

            Bal.Ps6000Usb oScope = new Bal.Ps6000Usb();
            Assert.Equal(new Status_t(), oScope.Init());
            // The expected string pairs each version label with an empty value, and every label is
            // preceded by a space.
            Assert.Equal(" DriverVersion: USBVersion: HardwareVersion: KernelVersion: DigitalHardwareVersion:"
                + " AnalogueHardwareVersion: FirmwareVersion1: FirmwareVersion2:", oScope.VersionString);
        }

        [Fact]
        public void VisaCommands_TransmitSmallAndLarge()
        {
            Bal.Visa oVisa = new Bal.Visa();
            Assert.Equal(new Status_t(), oVisa.Init());

            Assert.Equal(new Status_t(), oVisa.Cmd_Transmit((int)Bal.Visa.EndMode.VI_ASRL_END_TERMCHAR, System.Text.Encoding.ASCII.GetBytes("*IDN?\n")));
            // Cmd_TransmitLarge accepts 70000 bytes, more than Cmd_Transmit allows.
            Assert.Equal(new Status_t(), oVisa.Cmd_TransmitLarge(0, new byte[70000]));
        }

        [Fact]
        public void VisaTransmit_OverUshortLength_GivesParameterOverflow()
        {
            Bal.Visa oVisa = new Bal.Visa();
            oVisa.Init();

            // 65535 is the largest length a ushort holds, so it passes, while 65536 gives
            // PARAMETER_OVERFLOW tagged with the BAL component.
            Assert.Equal(new Status_t(), oVisa.Cmd_Transmit(0, new byte[65535]));
            Assert.Equal(new Status_t(Error_CompCode.BAL, Error_Param.PARAMETER_OVERFLOW), oVisa.Cmd_Transmit(0, new byte[65536]));
        }

        [Fact]
        public void SamBus_InitOverLowerBus()
        {
            Bal.RdScr2 oLower = new Bal.RdScr2();
            oLower.Init(256);
            Bal.Sam oSam = new Bal.Sam();

            byte[] aAtr;
            // Sam takes the lower port and then the TX and RX sizes, and it returns the ATR
            // through the out argument, 254 bytes long.
            Assert.Equal(new Status_t(), oSam.Init(oLower, 256, 256, out aAtr));
            Assert.Equal(254, aAtr.Length);
        }

        [Fact]
        public void SamBusInit_AddsReservesCapsAndRepins()
        {
            Bal.Sam oSam = new Bal.Sam();
            Bal.MultiSocket oLower = new Bal.MultiSocket();
            oLower.Init();
            byte[] aAtr1, aAtr2;

            Assert.Equal(new Status_t(), oSam.Init(oLower, 256, 100, out aAtr1));
            // Init adds a fixed reserve to each requested size: 256 + 13 = 269 bytes for TX and
            // 100 + 8 = 108 for RX.
            Assert.Equal(256 + 13, Buffer(oSam, "aTxBuffer").Length);
            Assert.Equal(100 + 8, Buffer(oSam, "aRxBuffer").Length);

            Assert.Equal(new Status_t(), oSam.Init(oLower, 65530, 65530, out aAtr2));
            // At 65530 the reserves would give 65543 and 65538, so both buffers are capped at
            // 65535.
            Assert.Equal(65535, Buffer(oSam, "aTxBuffer").Length);
            Assert.Equal(65535, Buffer(oSam, "aRxBuffer").Length);
            Assert.Equal(254, aAtr2.Length);
            // A second Init hands out a new ATR array rather than reusing the first one.
            Assert.NotSame(aAtr1, aAtr2);
        }

        /// <summary>
        /// Init keeps the buffers it pins only in private fields (the stand-in fills no DataParams).
        /// </summary>
        private static byte[] Buffer(Bal.Sam oSam, string strField)
        {
            // Reads a private instance field by name; a misspelt name makes GetField return null,
            // and the GetValue call then throws.
            return (byte[])typeof(Bal.Sam).GetField(strField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oSam);
        }
    }
}
