/*
 * Tests the three SAM HAL wrappers (Sam, SamAV2, SamAV3) and their key-entry, KUC-entry, RSA-entry
 * and option-bit helper types. The constructor builds a bus, reader, key store and crypto
 * components, then initialises all three HALs in non-X mode on logical channel 0, so each test
 * starts from that shared setup. Command tests check the returned status and whether each out
 * array comes back null, empty or of a given length. Entry and option tests parse fixed byte
 * arrays, check the fields and compare the serialised bytes with an expected frame.
 */
using System;
using System.Linq;
using BraviNor;
using BraviNor.Hal;
using Xunit;

namespace BraviNor.Tests
{
    public class SamTests
    {
        // KUC entry: Limit (LE, unlimited), KeyNoCKUC, KeyVCKUC, current value (LE).
        private static readonly byte[] KUC_ENTRY = { 0xFF, 0xFF, 0xFF, 0xFF, 0x21, 0x02, 0x10, 0x27, 0x00, 0x80 };

        // RSA key entry: SET (private key included), KeyNoCEK, KeyVCEK, RefNoKUC, KeyNoAEK, KeyVAEK,
        // NLen, eLen, pLen, qLen, N, e, p, q, dP, dQ, ipq; dP and dQ carry leading zeros.
        private static readonly byte[] RSA_ENTRY = { 0x00, 0x01, 0x11, 0x12, 0x13, 0x14, 0x15, 0x00, 0x08, 0x00, 0x03, 0x00, 0x04, 0x00, 0x04,
                                                     0xC1, 0xC2, 0xC3, 0xC4, 0xC5, 0xC6, 0xC7, 0xC8, 0x01, 0x00, 0x01, 0xB1, 0xB2, 0xB3, 0xB4,
                                                     0xD1, 0xD2, 0xD3, 0xD4, 0x00, 0x00, 0x12, 0x34, 0x00, 0xAB, 0xCD, 0xEF, 0x11, 0x22, 0x33, 0x44 };

        /// <summary>
        /// Each field is created per test instance; xUnit builds a new class instance for every
        /// fact, so no test sees another test's changes to these objects.
        /// </summary>
        private readonly Bal.MultiSocket m_oBal = new Bal.MultiSocket();
        private readonly Rc523 m_oReader = new Rc523();
        private readonly KeyStore.Sw m_oKeyStore = new KeyStore.Sw();
        private readonly CryptoSym.Sw m_oEnc = new CryptoSym.Sw();
        private readonly CryptoSym.Sw m_oMac = new CryptoSym.Sw();
        private readonly CryptoRng.Sw m_oRng = new CryptoRng.Sw();
        /// <summary>
        /// All three HAL generations share the same bus, reader, key store and crypto objects, so a
        /// test can call any of them without its own setup.
        /// </summary>
        private readonly Sam m_oSam = new Sam();
        private readonly SamAV2 m_oSamAV2 = new SamAV2();
        private readonly SamAV3 m_oSamAV3 = new SamAV3();

        // The collaborators a caller builds, then the three SAM HALs in non-X mode, fresh for each test.
        public SamTests()
        {
            // The order matters: every Init receives only components already initialised above it,
            // such as the reader taking the bus and key store, and the random generator taking
            // m_oEnc.
            Assert.Equal(new Status_t(), m_oBal.Init());
            Assert.Equal(new Status_t(), m_oKeyStore.Init(2, 1, 1));
            Assert.Equal(new Status_t(), m_oReader.Init(m_oBal, m_oKeyStore, 256, 256));
            Assert.Equal(new Status_t(), m_oEnc.Init(m_oKeyStore));
            Assert.Equal(new Status_t(), m_oMac.Init(m_oKeyStore));
            Assert.Equal(new Status_t(), m_oRng.Init(m_oEnc));
            Assert.Equal(new Status_t(), m_oSam.Init(m_oBal, m_oReader, m_oKeyStore, m_oEnc, m_oMac, m_oRng, Sam.OpMode.NON_X, Sam.LogicalChannel.LC0));
            Assert.Equal(new Status_t(), m_oSamAV2.Init(m_oBal, m_oReader, m_oKeyStore, m_oEnc, m_oMac, m_oRng, SamAV2.OpMode.NON_X, SamAV2.LogicalChannel.LC0));
            // The two nulls fill the AV3 slots that UploadsAndRunsProgrammableLogic fills with its
            // own pair of CryptoSym components.
            Assert.Equal(new Status_t(), m_oSamAV3.Init(m_oBal, m_oReader, m_oKeyStore, m_oEnc, m_oMac, m_oRng, null, null, SamAV3.OpMode.NON_X, SamAV3.LogicalChannel.LC0));
        }

        [Fact]
        public void SetsUpHostSession()
        {
            // The I2C timeout written as 150 must read back as 150 through GetConfig.
            Assert.Equal(new Status_t(), m_oSam.DetectMode());
            Assert.Equal(new Status_t(), m_oSam.SetConfig(Sam.Config.I2C_TIMEOUT_MS, 150));
            Assert.Equal(new Status_t(), m_oSam.GetConfig(Sam.Config.I2C_TIMEOUT_MS, out int dwValue));
            Assert.Equal(150, dwValue);
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_GetVersion(out byte[] aVersion));
            // GetVersion is expected to give an empty array, while the exchange below is expected
            // to give null; switching either between empty and null breaks these assertions.
            Assert.Empty(aVersion);
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_GetRandom(8, out byte[] aRnd));
            Assert.Equal(8, aRnd.Length);
            byte[] aRndA = new byte[8];
            // aRndA is passed by ref as 8 bytes and must still be 8 bytes long after the call.
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_ISOInternalAuthenticate(0, null, ref aRndA, out byte[] aAuth));
            Assert.Equal(8, aRndA.Length);
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_7816Exchange(0, new byte[] { 0x80, 0x60, 0x00, 0x00, 0x00 }, out byte[] aResponse));
            Assert.Null(aResponse);

            Assert.Equal(new Status_t(), m_oSamAV2.Cmd_SAM_SelectApplication(new byte[] { 0x01, 0x02, 0x03 }));
            // A three-byte AID is accepted, but a two-byte AID must fail with the HAL component
            // code and INVALID_DATA_PARAMS.
            Assert.Equal(new Status_t(Error_CompCode.HAL, Error_Param.INVALID_DATA_PARAMS), m_oSamAV2.Cmd_SAM_SelectApplication(new byte[] { 0x01, 0x02 }));

            Assert.Equal(new Status_t(), m_oSamAV3.DetectMode());
            Assert.Equal(new Status_t(), m_oSamAV3.Cmd_SAM_AV3_7816Exchange(0, new byte[] { 0x80, 0x60, 0x00, 0x00, 0x00 }, out aResponse));
            Assert.Null(aResponse);
        }

        [Fact]
        public void ChangesAndReadsKeyEntriesAndCounters()
        {
            // The serialised AES-128 PICC entry is written to entry 1; 0xFF is passed as the
            // change-key-entry option byte.
            Sam.KeyEntry oEntry = new Sam.KeyEntry(Sam.KeyEntry.KeyType.AES_128, Sam.KeyEntry.KeyClass.PICC);
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_ChangeKeyEntry(1, 0xFF, oEntry.ToByteArray()));
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_GetKeyEntry(1, 0, out byte[] aEntry));
            Assert.Null(aEntry);
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_ChangeKUCEntryOffline(0, 0xE0, 1, new byte[16], 0, out byte[] aAck));
            Assert.Null(aAck);
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_GetKUCEntry(0, out byte[] aKuc));
            Assert.Null(aKuc);

            // On AV2, GetKeyEntry for the same entry is expected to return an empty array, unlike
            // the null from the Sam call above.
            Assert.Equal(new Status_t(), m_oSamAV2.Cmd_SAM_GetKeyEntry(1, out aEntry));
            Assert.Empty(aEntry);
            Assert.Equal(new Status_t(), m_oSamAV2.Cmd_SAM_DumpSecretKey(0, 1, 0, null, out byte[] aSecret));
            Assert.Empty(aSecret);

            // This key store reads keys through m_oSam; GetKey for entry 1, version 0 must succeed
            // and give an empty key.
            KeyStore.Sam oSamKeyStore = new KeyStore.Sam();
            Assert.Equal(new Status_t(), oSamKeyStore.Init(m_oSam));
            Assert.Equal(new Status_t(), oSamKeyStore.GetKey(1, 0, out byte[] aKey, out CryptoSym.KeyType eType));
            Assert.Empty(aKey);
        }

        [Fact]
        public void MacsAndCiphersHostData()
        {
            // MAC generation over 16 zero bytes with key 0 and 8 as the length argument; no MAC
            // array is expected back.
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_GenerateMAC(0, 8, new byte[16], out byte[] aMac));
            Assert.Null(aMac);
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_DecipherData(0, new byte[16], 16, out byte[] aPlain));
            Assert.Null(aPlain);

            Assert.Equal(new Status_t(), m_oSamAV2.Cmd_SAM_EncipherData(0, new byte[16], 0, out byte[] aEnc));
            Assert.Null(aEnc);
            // VerifyMAC takes 24 bytes of input and returns only a status.
            Assert.Equal(new Status_t(), m_oSamAV2.Cmd_SAM_VerifyMAC(0, 8, new byte[24]));
        }

        [Fact]
        public void KeepsSamFiles()
        {
            // Creates file 1 with a three-byte argument; the write and read below address the same
            // file number 1.
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_CreateFile(1, 0, 0, 0, 0, 0, new byte[] { 0x40, 0x00, 0x00 }, 0, 0, 0));
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_WriteFile(0, 1, 0, new byte[3], new byte[] { 0x11, 0x22 }));
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_ReadFile(0, 1, new byte[3], new byte[] { 0x02, 0x00, 0x00 }, out byte[] aData));
            Assert.Null(aData);
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_GetFileSettings(1, out byte[] aSettings));
            Assert.Null(aSettings);
        }

        [Fact]
        public void RunsPkiCommands()
        {
            // The input is the three bytes 0x61 0x62 0x63; the Sam call expects a null hash, the
            // AV2 call an empty one.
            Assert.Equal(new Status_t(), m_oSam.Cmd_PKI_GenerateHash(0, 0, 3, new byte[] { 0x61, 0x62, 0x63 }, out byte[] aHash));
            Assert.Null(aHash);
            Assert.Equal(new Status_t(), m_oSam.Cmd_PKI_ExportPublicKey(0, 1, out byte[] aKey));
            Assert.Null(aKey);

            Assert.Equal(new Status_t(), m_oSamAV2.Cmd_PKI_GenerateHash(0, SamAV2.PKI_HashAlgorithm.SHA_256, 3, new byte[] { 0x61, 0x62, 0x63 }, out aHash));
            Assert.Empty(aHash);

            // Every ECC key field is returned through an out parameter; only the coordinate array
            // aXY is checked.
            Assert.Equal(new Status_t(), m_oSamAV3.Cmd_PKI_ExportEccPublicKey(1, out ushort wSet, out byte bKeyNoCEK, out byte bKeyVCEK,
                out byte bRefNoKUC, out byte bKeyNoAEK, out byte bKeyVAEK, out ushort wLen, out byte[] aXY));
            Assert.Null(aXY);
            Assert.Equal(new Status_t(), m_oSamAV3.Cmd_EMVCo_EncipherPin(new byte[8], new byte[8], out byte[] aEncPin));
            Assert.Null(aEncPin);
        }

        [Fact]
        public void RelaysCardAuthenticationNonX()
        {
            // Part 1 sends a 16-byte buffer and expects no SAM response array.
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_AuthenticatePICC_Part1(0, 1, 0, 0, null, 0, new byte[16], out byte[] aSamResponse));
            Assert.Null(aSamResponse);
            Assert.Equal(new Status_t(), m_oSam.Cmd_SAM_AuthenticatePICC_Part2(0, new byte[32], out byte[] aPDcap2, out byte[] aPCDcap2, out byte bStatus));
            // Part 2 must hand back PDcap2 and PCDcap2 as 6-byte arrays each.
            Assert.Equal(6, aPDcap2.Length);
            Assert.Equal(6, aPCDcap2.Length);

            // The AV3 MIFARE Plus and Ultralight password steps of the same relay are expected to
            // return null.
            Assert.Equal(new Status_t(), m_oSamAV3.Cmd_SAM_AuthenticateMFP_Part1(0, 1, 0, new byte[16], 16, null, 0, out byte[] aChalResp));
            Assert.Null(aChalResp);
            Assert.Equal(new Status_t(), m_oSamAV3.Cmd_SAM_PwdAuthUL_Part1(1, 0, null, 0, out byte[] aPwd));
            Assert.Null(aPwd);
        }

        [Fact]
        public void DrivesReaderInXMode()
        {
            // Re-initialising the same Sam object switches it to X mode with the RC523, after
            // which the X_ISO14443 commands are called.
            Assert.Equal(new Status_t(), m_oSam.Init(m_oBal, m_oReader, m_oKeyStore, m_oEnc, m_oMac, m_oRng, Sam.OpMode.X_RC523, Sam.LogicalChannel.LC0));
            Assert.Equal(new Status_t(), m_oSam.Cmd_X_ISO14443_3_ActivateIdle(0, 1, 100, null, null, out Sam.ActivateIdleParams[] aCards));
            Assert.Null(aCards);
            Assert.Equal(new Status_t(), m_oSam.Cmd_X_ISO14443_4_RATS_PPS(0, 0, 0, out byte bCid, out byte bDsi, out byte bDri, out byte[] aAts));
            Assert.Empty(aAts);
            Assert.Equal(new Status_t(), m_oSam.Cmd_X_ISO14443_4_Exchange(0, new byte[] { 0x90, 0x60, 0x00, 0x00, 0x00 }, out byte[] aResponse));
            Assert.Null(aResponse);

            // AV3 is re-initialised for X mode with the RC663 before the reader register and
            // MIFARE Classic commands.
            Assert.Equal(new Status_t(), m_oSamAV3.Init(m_oBal, m_oReader, m_oKeyStore, m_oEnc, m_oMac, m_oRng, null, null, SamAV3.OpMode.X_RC663, SamAV3.LogicalChannel.LC0));
            Assert.Equal(new Status_t(), m_oSamAV3.Cmd_RC_ReadRegister(new byte[] { 0x01, 0x02 }, out byte[] aValues));
            // Reading two register addresses must yield exactly two values.
            Assert.Equal(2, aValues.Length);
            Assert.Equal(new Status_t(), m_oSamAV3.Cmd_MF_Read(new byte[] { 4 }, out byte[] aData));
            Assert.Null(aData);
        }

        [Fact]
        public void UploadsAndRunsProgrammableLogic()
        {
            CryptoSym.Sw oPLEnc = new CryptoSym.Sw();
            CryptoSym.Sw oPLMac = new CryptoSym.Sw();
            Assert.Equal(new Status_t(), oPLEnc.Init(m_oKeyStore));
            Assert.Equal(new Status_t(), oPLMac.Init(m_oKeyStore));
            // This Init overload adds a second CryptoSym pair and a 256-byte buffer, both created
            // here rather than in the constructor.
            Assert.Equal(new Status_t(), m_oSamAV3.Init(m_oBal, m_oReader, m_oKeyStore, m_oEnc, m_oMac, m_oRng, oPLEnc, oPLMac, SamAV3.OpMode.NON_X, SamAV3.LogicalChannel.LC0, new byte[256]));
            // The upload passes three code bytes and 16 as a further length argument, with null
            // and 0 in the last two positions.
            Assert.Equal(new Status_t(), m_oSamAV3.Cmd_SAM_PLUpload(1, 1, 0, 2, 0, new byte[] { 0x01, 0x02, 0x03 }, 16, null, 0));
            Assert.Equal(new Status_t(), m_oSamAV3.Cmd_SAM_PLExec(0, new byte[] { 0x10 }, 1, out byte[] aResponse));
            Assert.Null(aResponse);
        }

        [Fact]
        public void KeyEntriesParsedFromGetKeyEntryLandInTheChangeKeyEntryFrame()
        {
            // GetKeyEntry answer of an AES-128 entry: versions A-C, DF_AID, DF_KeyNo, KeyNoCEK,
            // KeyVCEK, RefNoKUC, SET (LE), ExtSET (LE), KeyNoAEK, KeyVAEK.
            byte[] aAnswer = { 0x10, 0x11, 0x12, 0xA1, 0xA2, 0xA3, 0x05, 0x06, 0x07, 0x08, 0x20, 0x01, 0x09, 0x01, 0x0A, 0x0B };
            // ChangeKeyEntry frame: 48 key bytes, DF_AID, DF_KeyNo, KeyNoCEK, KeyVCEK, RefNoKUC, SET,
            // versions A-C, ExtSET, KeyNoAEK, KeyVAEK.
            byte[] aFrame = new byte[48].Concat(new byte[] { 0xA1, 0xA2, 0xA3, 0x05, 0x06, 0x07, 0x08, 0x20, 0x01, 0x10, 0x11, 0x12, 0x09, 0x01, 0x0A, 0x0B }).ToArray();

            // The answer lists versions first, but the frame places them after the two SET bytes
            // 0x20 0x01; the 48 leading zero bytes stand for the unset key bytes.
            Sam.KeyEntry oSam = new Sam.KeyEntry(aAnswer);
            Assert.Equal(Sam.KeyEntry.KeyType.AES_128, oSam.SET.KeyType);
            Assert.True(oSam.SET.AuthKey);
            Assert.Equal(Sam.KeyEntry.KeyClass.PICC, oSam.ExtSET.KeyClass);
            Assert.True(oSam.ExtSET.AllowDumpSecret);
            Assert.True(oSam.ExtSET.ForceKeyUsageInternalHost);
            // The whole 64-byte frame must match, so field order in ToByteArray matters as much as
            // the values.
            Assert.Equal(aFrame, oSam.ToByteArray());

            // The AV3 entry takes a flag in both its constructor and ToByteArray, and with true it
            // must produce the same frame as Sam.
            SamAV3.KeyEntry oAV3 = new SamAV3.KeyEntry(aAnswer, true);
            Assert.Equal(SamAV3.KeyEntry.KeyType.AES_128, oAV3.SET.KeyType);
            Assert.Equal(SamAV3.KeyEntry.KeyClass.PICC, oAV3.ExtSET.KeyClass);
            Assert.Equal(aFrame, oAV3.ToByteArray(true));

            // AV2 answer and frame: one ExtSET byte, no AEK.
            SamAV2.KeyEntry oAV2 = new SamAV2.KeyEntry(aAnswer[..10].Concat(new byte[] { 0x20, 0x01, 0x09 }).ToArray(), true);
            // AV2 names its properties in lower camel case, unlike Sam and SamAV3.
            Assert.Equal(SamAV2.KeyEntry.KeyType.AES_128, oAV2.SET.keyType);
            Assert.Equal(SamAV2.KeyEntry.KeyClass.PICC, oAV2.ExtSET.keyClass);
            Assert.True(oAV2.ExtSET.allowDumpSecret);
            // The three keys are set to 16 zero bytes each so the frame starts with the same 48
            // zero bytes as aFrame.
            oAV2.KeyA = oAV2.KeyB = oAV2.KeyC = new byte[16];
            // 61 bytes are 48 key bytes plus 13 fields: the AV2 frame ends after the first ExtSET
            // byte 0x09 and lacks 0x01 0x0A 0x0B.
            Assert.Equal(aFrame[..61], oAV2.ToByteArray(true, true));

            // A 3DES entry has two keys, so its answer carries no version C.
            Sam.KeyEntry oTwoKeys = new Sam.KeyEntry(new byte[] { 0x10, 0x11, 0xA1, 0xA2, 0xA3, 0x05, 0x06, 0x07, 0x08, 0x18, 0x00, 0x01, 0x00, 0x0A, 0x0B });
            // The 15-byte answer has only versions A and B, so DF_AID starts at the third byte and
            // VersionC must read 0.
            Assert.Equal(Sam.KeyEntry.KeyType.TDEA3, oTwoKeys.SET.KeyType);
            Assert.Equal(0x11, oTwoKeys.VersionB);
            Assert.Equal(0, oTwoKeys.VersionC);
            Assert.Equal(new byte[] { 0xA1, 0xA2, 0xA3 }, oTwoKeys.DF_AID);
            // KeyVAEK is still the last byte, 0x0B, though the answer is one byte shorter than the
            // AES one.
            Assert.Equal(0x0B, oTwoKeys.KeyVAEK);
        }

        [Fact]
        public void KucEntriesParseAndWriteTheirSixConfigurableBytes()
        {
            // The first six bytes are the limit and the two CKUC key bytes; the last four are the
            // current value.
            Sam.KucEntry oSam = new Sam.KucEntry(KUC_ENTRY);
            Assert.Equal(0xFFFFFFFFu, oSam.Limit);
            Assert.Equal(0x80002710u, oSam.CurrentValue);
            // ToByteArray writes only the six configurable bytes; the current value is not written
            // back.
            Assert.Equal(KUC_ENTRY[..6], oSam.ToByteArray());

            SamAV3.KucEntry oAV3 = new SamAV3.KucEntry(KUC_ENTRY);
            Assert.Equal(0xFFFFFFFFu, oAV3.Limit);
            Assert.Equal(0x80002710u, oAV3.Value);
            Assert.Equal(KUC_ENTRY[..6], oAV3.ToByteArray());

            // AV2 exposes the CKUC key number and version as 0x21 and 0x02, taken from the fifth
            // and sixth bytes.
            SamAV2.KucEntry oAV2 = new SamAV2.KucEntry(KUC_ENTRY);
            Assert.Equal(0x21, oAV2.KeyNoCKUC);
            Assert.Equal(0x02, oAV2.KeyVCKUC);
            Assert.Equal(KUC_ENTRY[..6], oAV2.ToByteArray());
        }

        [Fact]
        public void RsaKeyEntriesParseFieldsStripCrtPaddingAndRoundTrip()
        {
            // NLen 0x00 0x08 gives 8, so N is bytes 15 to 22 of the entry, matching
            // RSA_ENTRY[15..23].
            Sam.PKI_RSA_KeyEntry oSam = new Sam.PKI_RSA_KeyEntry(RSA_ENTRY, true);
            Assert.True(oSam.SET.IncludePrivateKey);
            Assert.Equal(0x13, oSam.RefNoKUC);
            Assert.Equal(0x15, oSam.KeyVAEK);
            Assert.Equal(RSA_ENTRY[15..23], oSam.N);
            // dP is stored as 0x00 0x00 0x12 0x34 and must come back as 0x12 0x34 with its leading
            // zeros dropped.
            Assert.Equal(new byte[] { 0x12, 0x34 }, oSam.dP);

            SamAV3.PKI_RSA_KeyEntry oAV3 = new SamAV3.PKI_RSA_KeyEntry(RSA_ENTRY, true);
            Assert.Equal(0x13, oAV3.RefNoKUC);
            // dQ 0x00 0xAB 0xCD 0xEF loses its single leading zero; ipq is the last four bytes of
            // the entry.
            Assert.Equal(new byte[] { 0xAB, 0xCD, 0xEF }, oAV3.dQ);
            Assert.Equal(RSA_ENTRY[^4..], oAV3.ipq);

            // AV2 has no AEK bytes.
            byte[] aAV2Entry = RSA_ENTRY[..5].Concat(RSA_ENTRY[7..]).ToArray();
            // The AV2 entry drops bytes 5 and 6 (KeyNoAEK, KeyVAEK), leaving 44 bytes, and
            // converts from and to byte[] implicitly.
            SamAV2.PKI_KeyEntry oAV2 = aAV2Entry;
            Assert.True(oAV2.PKISet.privateKeyIncluded);
            Assert.Equal(0x13, oAV2.RefNoKUC);
            Assert.Equal(new byte[] { 0x12, 0x34 }, oAV2.DP);
            // Converting back must give the 44 bytes unchanged, so the stripped zeros of DP and DQ
            // must be written out again.
            Assert.Equal(aAV2Entry, (byte[])oAV2);
        }

        [Fact]
        public void RsaAndKucEntriesKeepRefNoKucAndUnsignedCounters()
        {
            // ToByteArray(true) must rebuild all 46 bytes, including the leading zeros removed
            // from dP and dQ.
            Assert.Equal(RSA_ENTRY, new Sam.PKI_RSA_KeyEntry(RSA_ENTRY, true).ToByteArray(true));
            Assert.Equal(RSA_ENTRY, new SamAV3.PKI_RSA_KeyEntry(RSA_ENTRY, true).ToByteArray(true));

            SamAV2.KucEntry oAV2 = new SamAV2.KucEntry(KUC_ENTRY);
            // Both values exceed int.MaxValue (2147483647), so they are compared as long; read as
            // signed 32-bit they would be negative.
            Assert.Equal(0xFFFFFFFFL, oAV2.Limit);
            Assert.Equal(0x80002710L, oAV2.Value);
        }
    
        [Fact]
        public void OptionBitsSetOneFlagWithoutClearingTheOthers()
        {
            // Each option type converts implicitly from and to byte, so the setters must change
            // only their own bit.
            Sam.VerifyGenerateMAC_Num oNum = (byte)0x08;
            oNum.UseMFPTruncation = true;
            Assert.True(oNum.UseMFPTruncation);
            // The preset 0x08 bit stays set: 0x08 plus the truncation flag gives 0x88.
            Assert.Equal(0x88, (byte)oNum);

            SamAV2.VerifyGenerateMAC_Num oNumAV2 = (byte)0x08;
            oNumAV2.useMFPTruncation = true;
            Assert.Equal(0x88, (byte)oNumAV2);

            SamAV2.DumpSecretKey_Crypto oCrypto = (byte)0;
            oCrypto.encryptedDump = true;
            oCrypto.diversifiedDump = true;
            // The two dump flags set together must give 0x03 and not overwrite each other.
            Assert.Equal(0x03, (byte)oCrypto);

            Sam.PKI_RSA_GenerateKeyPair_Option oGenerate = (byte)0;
            oGenerate.ExponentProvidedByHost = true;
            oGenerate.IncludeAEK = true;
            Assert.Equal(0x03, (byte)oGenerate);

            Sam.MFUL_AuthenticateOption oUltralight = (byte)0;
            oUltralight.IncludeLE = true;
            oUltralight.UseKeyDiversification = true;
            Assert.Equal(0x03, (byte)oUltralight);

            Sam.Plus_ChangeKeyOption oPlus = (byte)0;
            oPlus.UseDiversification = true;
            oPlus.CommandType = Sam.MFP_PayloadType.RESPONSE;
            oPlus.CommandType = Sam.MFP_PayloadType.COMMAND;
            // After setting RESPONSE and then COMMAND with diversification on, the byte must be
            // 0x02, so only the last CommandType counts.
            Assert.Equal(0x02, (byte)oPlus);

            // New-key and current-key diversification are separate bits, as on AV2 and AV3.
            Sam.DESFire_ChangeKeyCompilationOption oChangeKey = (byte)0;
            oChangeKey.DiversifyNewKey = true;
            oChangeKey.UseNewKeyDiversificationOneRound = true;
            Assert.False(oChangeKey.DiversifyCurrentKey);
            Assert.False(oChangeKey.UseCurrentKeyDiversificationOneRound);
            // Setting the two new-key flags gives 0x0A (0x08 plus 0x02) and must leave both
            // current-key flags false.
            Assert.Equal(0x0A, (byte)oChangeKey);
        }
}
}
