/*
 * xUnit tests that build a software contactless reader stack and check that each card application
 * layer initialises on it, and that its commands succeed and hand back outputs of the expected
 * shape (null, empty, or a given length). Each test makes its own Stack, so no reader or crypto
 * state is shared between tests. The Stack constructor initialises the components in dependency
 * order, because each Init takes the pinned data of components initialised before it. The last
 * three tests check managed helpers directly: value-block byte order, certificate wrapping reached
 * by reflection, and checksum length per CRC type.
 */
using System;
using System.Reflection;
using BraviNor;
using Xunit;

namespace BraviNor.Tests
{
    public class AlTests
    {
        /// <summary>
        /// A new Status_t holds 0, i.e. success. Assert.Equal lands in Status_t.Equals(object),
        /// which compares the whole 16-bit value, so a failure from any component and any error
        /// code fails the assertion.
        /// </summary>
        private static readonly Status_t Ok = new Status_t();

        /// <summary>
        /// The software contactless stack a card layer sits on: Bal.MultiSocket → Hal.Rc523 →
        /// palI14443p4a.Sw → palI14443p4.Sw → palMifare.Sw, with KeyStore.Sw, CryptoSym.Sw ×2,
        /// CryptoRng.Sw and TMIUtils.
        /// </summary>
        private class Stack
        {
            /// <summary>
            /// Field initialisers run before the constructor body, so every component object exists
            /// before any Init receives it.
            /// </summary>
            public readonly Bal.MultiSocket Bal = new Bal.MultiSocket();
            public readonly Hal.Rc523 Hal = new Hal.Rc523();
            public readonly palI14443p4a.Sw P4a = new palI14443p4a.Sw();
            public readonly palI14443p4.Sw P4 = new palI14443p4.Sw();
            public readonly palMifare.Sw Mifare = new palMifare.Sw();
            public readonly KeyStore.Sw KeyStore = new KeyStore.Sw();
            public readonly CryptoSym.Sw Enc = new CryptoSym.Sw(), Mac = new CryptoSym.Sw();
            public readonly CryptoRng.Sw Rng = new CryptoRng.Sw();
            public readonly TMIUtils Tmi = new TMIUtils();

            public Stack()
            {
                // KeyStore comes first because Enc, Mac and Hal take it. Enc must precede Rng,
                // which is built on it.
                Assert.Equal(Ok, KeyStore.Init(4, 2, 2));
                Assert.Equal(Ok, Enc.Init(KeyStore));
                Assert.Equal(Ok, Mac.Init(KeyStore));
                Assert.Equal(Ok, Rng.Init(Enc));
                // Pins a 256-byte TMI buffer for the layers that take Tmi; a repeated Init unpins
                // the earlier buffer first.
                Assert.Equal(Ok, Tmi.Init(256));
                Assert.Equal(Ok, Bal.Init());
                // Hal.Init takes Bal and KeyStore, so both are initialised above it.
                Assert.Equal(Ok, Hal.Init(Bal, KeyStore, 256, 256));
                Assert.Equal(Ok, P4a.Init(Hal));
                Assert.Equal(Ok, P4.Init(Hal));
                // palMifare takes Hal and the ISO14443-4 layer, so it must come after both.
                Assert.Equal(Ok, Mifare.Init(Hal, P4));
            }

            /// <summary>
            /// A SAM AV3 over the same bus and reader (X or non-X mode).
            /// </summary>
            public Hal.SamAV3 NewSamAV3(Hal.SamAV3.OpMode eMode)
            {
                Hal.SamAV3 oSam = new Hal.SamAV3();
                // The SAM shares the stack's bus, reader, key store and crypto components; only
                // the operating mode varies between calls.
                Assert.Equal(Ok, oSam.Init(Bal, Hal, KeyStore, Enc, Mac, Rng, null, null, eMode, BraviNor.Hal.SamAV3.LogicalChannel.LC0));
                return oSam;
            }
        }

        [Fact]
        public void I18000p3m3_RequestsHandleAndReadsWords()
        {
            palI18000p3m3.Sw oPal = new palI18000p3m3.Sw();
            // The Stack is built only to supply its initialised Hal to the ISO18000-3M3 protocol
            // layer.
            Assert.Equal(Ok, oPal.Init(new Stack().Hal));
            alI18000p3m3.Sw oAl = new alI18000p3m3.Sw();
            Assert.Equal(Ok, oAl.Init(oPal));

            byte[] aRx;
            int iRxBits;
            // On this stack the commands report success while the out arrays stay null and the bit
            // count stays 0.
            Assert.Equal(Ok, oAl.ReqRn(0, out aRx));
            Assert.Null(aRx);
            Assert.Equal(Ok, oAl.Read(3, new byte[] { 0x00 }, 2, out aRx, out iRxBits));
            Assert.Null(aRx);
            Assert.Equal(0, iRxBits);
            Assert.Equal(Ok, oAl.Write(0, 3, new byte[] { 0x00 }, new byte[] { 0x12, 0x34 }));
        }

        [Fact]
        public void ICode_InventoriesAndReadsBlocksAndSystemInformation()
        {
            Stack oStack = new Stack();
            palSli15693.Sw oPal = new palSli15693.Sw();
            Assert.Equal(Ok, oPal.Init(oStack.Hal));
            alICode.Sw oAl = new alICode.Sw();
            Assert.Equal(Ok, oAl.Init(oPal, oStack.Enc, oStack.Rng, oStack.KeyStore));

            byte bDsfid;
            byte[] aUid, aData;
            Assert.Equal(Ok, oAl.Inventory(0x26, 0, null, 0, out bDsfid, out aUid));
            // Inventory yields an 8-byte UID of zeros, and InventoryReadExtended a 2-byte zero
            // CDID.
            Assert.Equal(new byte[8], aUid);
            Assert.Equal(Ok, oAl.InventoryRead(0x26, 0, null, 0, 0, 2, out aUid, out aData));
            Assert.Equal(new byte[8], aUid);
            byte[] aCdid;
            Assert.Equal(Ok, oAl.InventoryReadExtended(0x26, 0, null, 0, 0, null, 0, 2, out aCdid, out aUid, out aData));
            Assert.Equal(new byte[2], aCdid);
            Assert.Equal(Ok, oAl.ReadSingleBlock(0, 4, out aData));
            Assert.Null(aData);
            Assert.Equal(Ok, oAl.ReadMultipleBlocks(1, 0, 3, out aData));
            Assert.Null(aData);
            Assert.Equal(Ok, oAl.GetSystemInformation(out aData));
            Assert.Null(aData);
        }

        [Fact]
        public void Mful_ReadsPagesCountersAndVersion()
        {
            Stack oStack = new Stack();
            alMful.Sw oAl = new alMful.Sw();
            Assert.Equal(Ok, oAl.Init(oStack.Mifare, oStack.KeyStore, oStack.Enc, oStack.Rng));

            byte[] aData;
            Assert.Equal(Ok, oAl.Read(4, out aData));
            // Read gives 16 bytes, ReadCnt 3, GetVersion 8, while FastRead leaves its output null.
            Assert.Equal(16, aData.Length);
            Assert.Equal(Ok, oAl.ReadCnt(0, out aData));
            Assert.Equal(3, aData.Length);
            Assert.Equal(Ok, oAl.GetVersion(out aData));
            Assert.Equal(8, aData.Length);
            Assert.Equal(Ok, oAl.FastRead(4, 7, out aData));
            Assert.Null(aData);
        }

        [Fact]
        public void Mfp_ReadsBlocksAndValues()
        {
            Stack oStack = new Stack();
            alMfp.Sw oAl = new alMfp.Sw();
            Assert.Equal(Ok, oAl.Init(oStack.Mifare, oStack.KeyStore, oStack.Enc, oStack.Mac, oStack.Rng, oStack.Enc));

            byte[] aBlocks;
            // The outputs are 16 bytes per block: reading 2 blocks yields 32 bytes, and
            // MultiBlockRead of 3 blocks yields 48.
            Assert.Equal(Ok, oAl.Read(1, 1, 1, 4, 2, out aBlocks));
            Assert.Equal(32, aBlocks.Length);
            Assert.Equal(Ok, oAl.MultiBlockRead(4, 3, out aBlocks));
            Assert.Equal(48, aBlocks.Length);
            int iValue;
            byte bAddr;
            Assert.Equal(Ok, oAl.ReadValueDw(1, 1, 1, 5, out iValue, out bAddr));
            Assert.Equal(0, iValue);
            Assert.Equal(Ok, oAl.IncrementDw(1, 5, 100));
        }

        [Fact]
        public void MfpEVx_InitsOnTheSoftwareStack()
        {
            Stack oStack = new Stack();
            alVca.Sw oVca = new alVca.Sw();
            // The VCA layer is initialised first because alMfpEVx.Init takes it as an argument.
            Assert.Equal(Ok, oVca.Init(oStack.Mifare, oStack.KeyStore, oStack.Enc, oStack.Rng, 2, 2));

            Assert.Equal(Ok, new alMfpEVx.Sw().Init(oStack.Mifare, oStack.KeyStore, oStack.Enc, oStack.Mac, oStack.Rng, oStack.Enc, oStack.Tmi, oVca));
        }

        [Fact]
        public void Mfdf_InitsOnSamAV3InXAndNonXMode()
        {
            Stack oStack = new Stack();

            // The X-mode SAM is the only argument SamAV3_X needs. The non-X variant also takes
            // palMifare, and its properties must return the very objects given to Init.
            Assert.Equal(Ok, new alMfdf.SamAV3_X().Init(oStack.NewSamAV3(Hal.SamAV3.OpMode.X_RC523)));
            alMfdf.SamAV3_NonX oNonX = new alMfdf.SamAV3_NonX();
            Hal.SamAV3 oSam = oStack.NewSamAV3(Hal.SamAV3.OpMode.NON_X);
            Assert.Equal(Ok, oNonX.Init(oSam, oStack.Mifare));
            Assert.Same(oSam, oNonX.HalSamDataParams);
            Assert.Same(oStack.Mifare, oNonX.PalMifareDataParams);
        }

        [Fact]
        public void MfdfEVx_InitsOnTheSoftwareStack()
        {
            Stack oStack = new Stack();
            alVca.Sw oVca = new alVca.Sw();
            Assert.Equal(Ok, oVca.Init(oStack.Mifare, oStack.KeyStore, oStack.Enc, oStack.Rng, 2, 2));

            Assert.Equal(Ok, new alMfdfEVx.Sw().Init(oStack.Mifare, oStack.KeyStore, oStack.Enc, oStack.Mac, oStack.Rng, oStack.Tmi, oVca, oStack.Hal));
        }

        [Fact]
        public void MfdfLight_ReadsVersionUidAndSignature()
        {
            Stack oStack = new Stack();
            alMfdfLight.Sw oAl = new alMfdfLight.Sw();
            Assert.Equal(Ok, oAl.Init(oStack.Mifare, oStack.KeyStore, oStack.Enc, oStack.Mac, oStack.Rng, oStack.Tmi, oStack.Hal));

            byte[] aData;
            Assert.Equal(Ok, oAl.GetVersion(out aData));
            // GetVersion and GetCardUID return empty arrays here, not null; ReadSign returns a
            // zero-filled array of SIG_LENGTH bytes.
            Assert.Empty(aData);
            Assert.Equal(Ok, oAl.GetCardUID(out aData));
            Assert.Empty(aData);
            Assert.Equal(Ok, oAl.ReadSign(0, out aData));
            Assert.Equal(new byte[alMfdfLight.Generic.SIG_LENGTH], aData);
        }

        [Fact]
        public void MifarePrimeNtag_ReadsVersionAndData()
        {
            Stack oStack = new Stack();
            alMifarePrimeNtag.Sw oAl = new alMifarePrimeNtag.Sw();
            Assert.Equal(Ok, oAl.Init(oStack.Mifare, oStack.KeyStore, oStack.Enc, oStack.Mac, oStack.Rng, oStack.Tmi, oStack.Hal));

            byte[] aData;
            Assert.Equal(Ok, oAl.GetVersion(out aData));
            Assert.Equal(28, aData.Length);
            Assert.Equal(Ok, oAl.ReadData(0, 1, 2, new byte[3], new byte[3], out aData));
            Assert.Null(aData);
        }

        [Fact]
        public void MfNtag42XDna_InitsOnTheSoftwareStack()
        {
            Stack oStack = new Stack();

            Assert.Equal(Ok, new alMfNtag42XDna.Sw().Init(oStack.Mifare, oStack.KeyStore, oStack.Enc, oStack.Mac, oStack.Rng, oStack.Hal));
        }

        [Fact]
        public void NtagXDna_ReadsVersionUidAndRunsSigmaAuthentication()
        {
            Stack oStack = new Stack();
            // The asymmetric crypto component must be initialised on the stack's KeyStore before
            // alNtagXDna.Init, which takes its pinned address as the third argument.
            CryptoASym.mBedTLS oASym = new CryptoASym.mBedTLS();
            Assert.Equal(Ok, oASym.Init(oStack.KeyStore));
            alNtagXDna.Sw oAl = new alNtagXDna.Sw();
            Assert.Equal(Ok, oAl.Init(oStack.Mifare, oStack.KeyStore, oASym, oStack.Enc, oStack.Mac, oStack.Rng, oStack.Tmi, oStack.Hal));

            byte[] aData;
            Assert.Equal(Ok, oAl.GetVersion(out aData));
            Assert.Null(aData);
            Assert.Equal(Ok, oAl.GetCardUID(out aData));
            Assert.Null(aData);
            // aEndLeaf is passed by ref, so it must be assigned before the call; it goes in null
            // and is expected to come back null.
            byte[] aEndLeaf = null, aParent, aGrandParent;
            Assert.Equal(Ok, oAl.ISOGeneralAuthenticate(0, 0, 0, 2, 0, 16, 1, 0, 2, 0, new byte[] { 0x00 },
                new byte[32], new byte[32], null, ref aEndLeaf, out aParent, out aGrandParent));
            Assert.Null(aEndLeaf);
            Assert.Null(aParent);
            Assert.Null(aGrandParent);
        }

        [Fact]
        public void Vca_SelectsAndReadsIidInfo()
        {
            Stack oStack = new Stack();
            alVca.Sw oAl = new alVca.Sw();
            Assert.Equal(Ok, oAl.Init(oStack.Mifare, oStack.KeyStore, oStack.Enc, oStack.Rng, 2, 2));

            // Selection is opened with StartCardSelection and closed with FinalizeCardSelection,
            // which reports 0 IIDs here. GetIidInfo still returns an empty VC UID and 2 bytes of
            // PD capabilities.
            Assert.Equal(Ok, oAl.StartCardSelection());
            int iNumIids;
            Assert.Equal(Ok, oAl.FinalizeCardSelection(out iNumIids));
            Assert.Equal(0, iNumIids);
            int iIidIndex;
            byte bInfo;
            byte[] aVcUid, aPdCaps, aFci;
            Assert.Equal(Ok, oAl.GetIidInfo(0, out iIidIndex, out aVcUid, out bInfo, out aPdCaps));
            Assert.Empty(aVcUid);
            Assert.Equal(2, aPdCaps.Length);
            Assert.Equal(Ok, oAl.IsoSelect(0x04, 0x00, new byte[] { 0xA0, 0x00, 0x00 }, out aFci));
            Assert.Null(aFci);
        }

        [Fact]
        public void P40CmdPub_ReadsVersionAndChallenge()
        {
            Stack oStack = new Stack();
            alP40CmdPub.Sw oAl = new alP40CmdPub.Sw();
            Assert.Equal(Ok, oAl.Init(oStack.Mifare, oStack.KeyStore, oStack.Hal, oStack.Enc, oStack.Rng));

            alP40CmdPub.VersionInfo oVersion;
            Assert.Equal(Ok, oAl.GetVersion(3, out oVersion));
            // The version structure's reserved field holds 9 bytes.
            Assert.Equal(9, oVersion.Data.bReserve.Length);
            byte[] aChallenge;
            Assert.Equal(Ok, oAl.GetChallenge(3, 8, out aChallenge));
            Assert.Equal(8, aChallenge.Length);
        }

        [Fact]
        public void P40CmdPriv_ReadsMemoryAndExecutes()
        {
            Stack oStack = new Stack();
            alP40CmdPriv.Sw oAl = new alP40CmdPriv.Sw();
            Assert.Equal(Ok, oAl.Init(oStack.Hal, oStack.KeyStore));

            alP40CmdPriv.VersionInfo oVersion;
            Assert.Equal(Ok, oAl.GetVersionP(out oVersion));
            Assert.Equal(9, oVersion.Data.bReserve.Length);
            byte[] aData;
            // ReadMemoryP returns an empty array, while ExecuteP returns exactly as many bytes as
            // its last argument asks for (10).
            Assert.Equal(Ok, oAl.ReadMemoryP(0x0100, out aData, 16));
            Assert.Empty(aData);
            Assert.Equal(Ok, oAl.ExecuteP(0x2000, 0xA5, new byte[] { 1, 2 }, out aData, 10));
            Assert.Equal(10, aData.Length);
        }

        [Fact]
        public void Mfp_ValueBlocksAreLittleEndian()
        {
            ValueProbe oMfp = new ValueProbe();

            // Value bytes are little-endian: 0x12345678 becomes 78 56 34 12, -1 becomes four 0xFF,
            // and int.MinValue puts its sign bit in the last byte (0x80). The last assertion
            // checks that a negative value survives a round trip.
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, oMfp.ToBytes(0x12345678));
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, oMfp.ToBytes(-1));
            Assert.Equal(new byte[] { 0x00, 0x00, 0x00, 0x80 }, oMfp.ToBytes(int.MinValue));
            Assert.Equal(0x12345678, oMfp.ToInt(new byte[] { 0x78, 0x56, 0x34, 0x12 }));
            Assert.Equal(-1, oMfp.ToInt(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }));
            Assert.Equal(int.MinValue, oMfp.ToInt(new byte[] { 0x00, 0x00, 0x00, 0x80 }));
            Assert.Equal(-123456, oMfp.ToInt(oMfp.ToBytes(-123456)));
        }

        [Fact]
        public void NtagXDna_CertificateIsWrappedIn7F21Or7F22WithA16BitLength()
        {
            // EncodeCertificate is a non-public instance method of alNtagXDna.Generic, so it is
            // found by reflection; if it is renamed, GetMethod returns null and Invoke throws.
            MethodInfo oEncode = typeof(alNtagXDna.Generic).GetMethod("EncodeCertificate", BindingFlags.NonPublic | BindingFlags.Instance);
            alNtagXDna.Sw oAl = new alNtagXDna.Sw();
            byte[] aCert = new byte[300];
            aCert[0] = 0x30;
            aCert[299] = 0xEE;

            // Type 0 gives tag 7F 21, then 0x82 and a big-endian 16-bit length. For 300 bytes the
            // length is 01 2C, so the result is 2 + 1 + 2 + 300 = 305 bytes, with the
            // certificate's last byte at index 304.
            byte[] aPlain = (byte[])oEncode.Invoke(oAl, new object[] { (byte)0, aCert });
            Assert.Equal(305, aPlain.Length);
            Assert.Equal(new byte[] { 0x7F, 0x21, 0x82, 0x01, 0x2C, 0x30 }, aPlain[..6]);
            Assert.Equal(0xEE, aPlain[304]);
            // Type 2 gives tag 7F 22, and the 0x82 form with two length bytes is kept even for a
            // 1-byte or empty certificate; the empty case is just the 5-byte header with length 00
            // 00.
            byte[] aCompressed = (byte[])oEncode.Invoke(oAl, new object[] { (byte)2, new byte[] { 0xAB } });
            Assert.Equal(new byte[] { 0x7F, 0x22, 0x82, 0x00, 0x01, 0xAB }, aCompressed);
            Assert.Equal(new byte[] { 0x7F, 0x21, 0x82, 0x00, 0x00 }, (byte[])oEncode.Invoke(oAl, new object[] { (byte)0, new byte[0] }));
        }

        [Fact]
        public void P40CmdPriv_ChecksumIsSizedByCrcType()
        {
            alP40CmdPriv.Sw oAl = new alP40CmdPriv.Sw();
            // Only the Hal is supplied; the key store argument is null.
            Assert.Equal(Ok, oAl.Init(new Stack().Hal, null));

            byte[] aCrc;
            // The checksum length follows the CRC type: 1 byte for Crc8, 2 for Crc16, 4 for Crc32.
            Assert.Equal(Ok, oAl.CalculateChecksumP(0x0000, 0x100, alP40CmdPriv.CrcType.Crc8, 0x0200, out aCrc));
            Assert.Single(aCrc);
            Assert.Equal(Ok, oAl.CalculateChecksumP(0x0000, 0x100, alP40CmdPriv.CrcType.Crc16, 0x0200, out aCrc));
            Assert.Equal(2, aCrc.Length);
            Assert.Equal(Ok, oAl.CalculateChecksumP(0x0000, 0x100, alP40CmdPriv.CrcType.Crc32, 0x0200, out aCrc));
            Assert.Equal(4, aCrc.Length);
            // A rejected CRC type yields component AL_P40CMDPRIV in the high byte and
            // INVALID_PARAMETER in the low byte. Both bytes are compared, and the out array is
            // empty rather than null.
            Assert.Equal(new Status_t(Error_CompCode.AL_P40CMDPRIV, Error_Param.INVALID_PARAMETER),
                oAl.CalculateChecksumP(0x0000, 0x100, (alP40CmdPriv.CrcType)0x02, 0x0200, out aCrc));
            Assert.Empty(aCrc);
        }

        /// <summary>
        /// Reaches alMfp's protected value-block conversions.
        /// </summary>
        private class ValueProbe : alMfp.Sw
        {
            /// <summary>
            /// Deriving from alMfp.Sw runs its constructor, but Init is never called; these
            /// conversions work on their arguments without it.
            /// </summary>
            public byte[] ToBytes(int dwValue) { return ConvertIntToByteArray(dwValue); }
            public int ToInt(byte[] aValue) { return ConvertByteArrayToInt(aValue); }
        }
    }
}
