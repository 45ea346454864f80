/*
 * Exercises symmetric crypto against published known-answer vectors and checks Init on the
 * asymmetric, random-number, TMI and CID classes. xUnit builds a new class instance for every
 * test, so each test gets a fresh key store and CryptoSym.Sw from the constructor, and key, IV and
 * config changes never carry between tests. Keys reach the crypto object in two ways: from the key
 * store by entry and version, or directly through LoadKeyDirect. The loaded IV and the KEEP_IV
 * setting then decide how successive CBC calls chain.
 */
using System;
using BraviNor;
using BraviNor.CryptoSym;
using Xunit;

namespace BraviNor.Tests
{
    public class CryptoTests
    {
        // FIPS-197 C.1 and the SP 800-38A / SP 800-38B AES-128 key and plain blocks.
        private static readonly byte[] FIPS_KEY = Convert.FromHexString("000102030405060708090A0B0C0D0E0F");
        private static readonly byte[] NIST_KEY = Convert.FromHexString("2B7E151628AED2A6ABF7158809CF4F3C");
        /// <summary>
        /// 48 bytes, three AES blocks; the tests slice it into single blocks or into a 40-byte span
        /// for buffered CMAC.
        /// </summary>
        private static readonly byte[] NIST_PLAIN = Convert.FromHexString(
            "6BC1BEE22E409F96E93D7E117393172AAE2D8A571E03AC9C9EB76FAC45AF8E5130C81C46A35CE411E5FBC1191A0A52EF");

        private readonly KeyStore.Sw m_oKeyStore = new KeyStore.Sw();
        private readonly CryptoSym.Sw m_oCrypto = new CryptoSym.Sw();

        public CryptoTests()
        {
            // The crypto object is bound to this key store, so keys written into the store later
            // in a test are visible to LoadKey and DiversifyKey.
            Assert.Equal(new Status_t(), m_oKeyStore.Init(2, 1, 1));
            Assert.Equal(new Status_t(), m_oCrypto.Init(m_oKeyStore));
        }

        [Fact]
        public void LoadsStoredKeyAndEncrypts()
        {
            // The entry is formatted for the key type first, and then SetKeyAtPos writes position
            // 0 of entry 1 with version 2.
            Assert.Equal(new Status_t(), m_oKeyStore.FormatKeyEntry(1, KeyType.AES128));
            Assert.Equal(new Status_t(), m_oKeyStore.SetKeyAtPos(1, 0, KeyType.AES128, FIPS_KEY, 2));

            // LoadKey finds the key by entry 1 and version 2, the pair stored above, and KEY_SIZE
            // then reports 16 bytes for AES-128.
            Assert.Equal(new Status_t(), m_oCrypto.LoadKey(1, 2, KeyType.AES128));
            Assert.Equal(new Status_t(), m_oCrypto.GetConfig((int)Config.KEY_SIZE, out int dwKeySize));
            Assert.Equal(16, dwKeySize);
            Assert.Equal(new Status_t(), m_oCrypto.Encrypt(CipherMode.ECB, OptionFlags.DEFAULT,
                Convert.FromHexString("00112233445566778899AABBCCDDEEFF"), out byte[] aCipher));
            Assert.Equal(Convert.FromHexString("69C4E0D86A7B0430D8CDB78070B4C55A"), aCipher);
            // After the successful encryption, the last-status message is an empty string.
            Assert.Equal(new Status_t(), m_oCrypto.GetLastStatus(out string sMessage, out int dwCode));
            Assert.Equal(string.Empty, sMessage);

            Assert.Equal(new Status_t(), m_oCrypto.InvalidateKey());
            // Once the key is invalidated, Encrypt fails with USE_CONDITION tagged CRYPTOSYM
            // instead of using the old key.
            Assert.Equal(new Status_t(Error_CompCode.CRYPTOSYM, Error_Param.USE_CONDITION),
                m_oCrypto.Encrypt(CipherMode.ECB, OptionFlags.DEFAULT, new byte[16], out aCipher));

            // The Stub variant is initialised with no key store at all.
            CryptoSym.Stub oStub = new CryptoSym.Stub();
            Assert.Equal(new Status_t(), oStub.Init());
        }

        [Fact]
        public void InitsAsymmetricCrypto()
        {
            CryptoASym.mBedTLS oECC = new CryptoASym.mBedTLS();
            // Uses the same key store as the symmetric object, and it is released with DeInit
            // after Init.
            Assert.Equal(new Status_t(), oECC.Init(m_oKeyStore));
            Assert.Equal(new Status_t(), oECC.DeInit());
            Assert.Equal(new Status_t(), new CryptoASym.Stub().Init());
        }

        [Fact]
        public void InitsRandomGeneratorOnCryptoSym()
        {
            CryptoRng.Sw oRng = new CryptoRng.Sw();
            // The random generator is initialised on top of the symmetric crypto object, not on
            // the key store.
            Assert.Equal(new Status_t(), oRng.Init(m_oCrypto));
        }

        [Fact]
        public void InitsTransactionMacCollector()
        {
            TMIUtils oTMI = new TMIUtils();
            Assert.Equal(new Status_t(), oTMI.Init(256));
        }

        [Fact]
        public void AllocatesAndFreesCids()
        {
            CidManager.Sw oCids = new CidManager.Sw();
            Assert.Equal(new Status_t(), oCids.Init());
            // A CID handed out by GetFreeCid is given back with FreeCid.
            Assert.Equal(new Status_t(), oCids.GetFreeCid(out byte bCid));
            Assert.Equal(new Status_t(), oCids.FreeCid(bCid));

            Bal.MultiSocket oBal = new Bal.MultiSocket();
            Hal.Rd710 oHal = new Hal.Rd710();
            CidManager.Rd710 oReaderCids = new CidManager.Rd710();
            Assert.Equal(new Status_t(), oBal.Init());
            Assert.Equal(new Status_t(), oHal.Init(oBal, 0, 64, 64));
            // The reader-side CID manager is built on an initialised HAL, which itself sits on an
            // initialised MultiSocket bus, so the calls go in that order: bus, then HAL, then CID
            // manager.
            Assert.Equal(new Status_t(), oReaderCids.Init(oHal));
            Assert.Equal(new Status_t(), oReaderCids.GetFreeCid(out bCid));
        }

        [Fact]
        public void AesAnd2K3DesEncryptDecryptKnownVectors()
        {
            Assert.Equal(new Status_t(), m_oCrypto.LoadKeyDirect(NIST_KEY, KeyType.AES128));
            // ECB turns one 16-byte block into one 16-byte block, which is checked against the
            // known answer.
            Assert.Equal(new Status_t(), m_oCrypto.Encrypt(CipherMode.ECB, OptionFlags.DEFAULT, NIST_PLAIN[..16], out byte[] aCipher));
            Assert.Equal(Convert.FromHexString("3AD77BB40D7A3660A89ECAF32466EF97"), aCipher);

            byte[] aCbc = Convert.FromHexString("7649ABAC8119B246CEE98E9B12E9197D5086CB9B507219EE95DB113A917678B273BED6B8E3C1743B7116E69E22229516");
            // The IV reuses the FIPS_KEY bytes, and it is loaded again before Decrypt so that both
            // directions start from the same IV, whatever Encrypt left behind.
            Assert.Equal(new Status_t(), m_oCrypto.LoadIv(FIPS_KEY));
            Assert.Equal(new Status_t(), m_oCrypto.Encrypt(CipherMode.CBC, OptionFlags.DEFAULT, NIST_PLAIN, out aCipher));
            Assert.Equal(aCbc, aCipher);
            Assert.Equal(new Status_t(), m_oCrypto.LoadIv(FIPS_KEY));
            Assert.Equal(new Status_t(), m_oCrypto.Decrypt(CipherMode.CBC, OptionFlags.DEFAULT, aCbc, out byte[] aPlain));
            Assert.Equal(NIST_PLAIN, aPlain);

            // DES2K3 takes a 16-byte key and works on 8-byte blocks: one block encrypts to one
            // block and decrypts back to the same plaintext.
            Assert.Equal(new Status_t(), m_oCrypto.LoadKeyDirect(Convert.FromHexString("0123456789ABCDEFFEDCBA9876543210"), KeyType.DES2K3));
            Assert.Equal(new Status_t(), m_oCrypto.Encrypt(CipherMode.ECB, OptionFlags.DEFAULT, Convert.FromHexString("0123456789ABCDE7"), out aCipher));
            Assert.Equal(Convert.FromHexString("7F1D0A77826B8AFF"), aCipher);
            Assert.Equal(new Status_t(), m_oCrypto.Decrypt(CipherMode.ECB, OptionFlags.DEFAULT, aCipher, out aPlain));
            Assert.Equal(Convert.FromHexString("0123456789ABCDE7"), aPlain);
        }

        [Fact]
        public void CbcKeepsIvAcrossCallsWhenAsked()
        {
            Assert.Equal(new Status_t(), m_oCrypto.LoadKeyDirect(NIST_KEY, KeyType.AES128));
            // With KEEP_IV set to ON, two one-block CBC calls give the same output as one
            // two-block call: aFirst and aSecond equal the first two blocks of aCbc in the
            // previous test.
            Assert.Equal(new Status_t(), m_oCrypto.SetConfig((int)Config.KEEP_IV, (int)KeepIv.ON));
            Assert.Equal(new Status_t(), m_oCrypto.LoadIv(FIPS_KEY));
            Assert.Equal(new Status_t(), m_oCrypto.Encrypt(CipherMode.CBC, OptionFlags.DEFAULT, NIST_PLAIN[..16], out byte[] aFirst));
            Assert.Equal(new Status_t(), m_oCrypto.Encrypt(CipherMode.CBC, OptionFlags.DEFAULT, NIST_PLAIN[16..32], out byte[] aSecond));
            Assert.Equal(Convert.FromHexString("7649ABAC8119B246CEE98E9B12E9197D"), aFirst);
            Assert.Equal(Convert.FromHexString("5086CB9B507219EE95DB113A917678B2"), aSecond);
            // pIV is left holding the last ciphertext block, aSecond, ready to chain a third call.
            Assert.Equal(aSecond, m_oCrypto.pIV);
        }

        [Fact]
        public void CmacMatchesSp800_38BExamplesWholeAndBuffered()
        {
            Assert.Equal(new Status_t(), m_oCrypto.LoadKeyDirect(NIST_KEY, KeyType.AES128));
            // An empty message still produces a full 16-byte MAC.
            Assert.Equal(new Status_t(), m_oCrypto.CalculateMac(MacMode.CMAC, OptionFlags.DEFAULT, new byte[0], out byte[] aMac));
            Assert.Equal(Convert.FromHexString("BB1D6929E95937287FA37D129B756746"), aMac);
            Assert.Equal(new Status_t(), m_oCrypto.CalculateMac(MacMode.CMAC, OptionFlags.DEFAULT, NIST_PLAIN[..16], out aMac));
            Assert.Equal(Convert.FromHexString("070A16B46B4D4144F79BDD9DD04A287C"), aMac);

            // BUFFER_FIRST only collects the data and returns an empty MAC; BUFFER_LAST adds the
            // next 24 bytes and finishes, so the MAC covers 16 + 24 = 40 bytes of NIST_PLAIN.
            Assert.Equal(new Status_t(), m_oCrypto.CalculateMac(MacMode.CMAC, OptionFlags.BUFFER_FIRST, NIST_PLAIN[..16], out aMac));
            Assert.Empty(aMac);
            Assert.Equal(new Status_t(), m_oCrypto.CalculateMac(MacMode.CMAC, OptionFlags.BUFFER_LAST, NIST_PLAIN[16..40], out aMac));
            Assert.Equal(Convert.FromHexString("DFA66747DE9AE63030CA32611497C827"), aMac);
        }

        [Fact]
        public void PaddingAppliedThenRemoved()
        {
            byte[] aData = NIST_PLAIN[..13];
            // MODE_2 appends 0x80 and then zeros up to the 16-byte block: 13 data bytes + 0x80 +
            // two zeros = 16, within the 32-byte limit.
            Assert.Equal(new Status_t(), m_oCrypto.ApplyPadding(PaddingMode.MODE_2, aData, 16, 32, out byte[] aPadded));
            Assert.Equal(16, aPadded.Length);
            Assert.Equal(aData, aPadded[..13]);
            Assert.Equal(new byte[] { 0x80, 0x00, 0x00 }, aPadded[13..]);
            // Removing the MODE_2 padding gives back exactly the original 13 bytes.
            Assert.Equal(new Status_t(), m_oCrypto.RemovePadding(PaddingMode.MODE_2, aPadded, 16, 32, out byte[] aUnpadded));
            Assert.Equal(aData, aUnpadded);

            // MODE_1 pads with zeros up to the next multiple of the 8-byte block: 13 rounds up to
            // 16, which fits the 16-byte limit.
            Assert.Equal(new Status_t(), m_oCrypto.ApplyPadding(PaddingMode.MODE_1, aData, 8, 16, out aPadded));
            Assert.Equal(aData, aPadded[..13]);
            Assert.Equal(new byte[3], aPadded[13..]);
            // With a 16-byte block and an 8-byte limit, the padded length of 16 cannot fit, so the
            // call returns BUFFER_OVERFLOW and an empty output array rather than null.
            Assert.Equal(new Status_t(Error_CompCode.CRYPTOSYM, Error_Comm.BUFFER_OVERFLOW),
                m_oCrypto.ApplyPadding(PaddingMode.MODE_2, aData, 16, 8, out aPadded));
            Assert.Empty(aPadded);
        }

        [Fact]
        public void AesDiversificationIsCmacOfOneAndInput()
        {
            byte[] aDivInput = Convert.FromHexString("04782E21801D803042F54E585020416275");
            // The MAC input is one byte longer than the 17-byte diversification input: 0x01 first,
            // then the input, 18 bytes in all.
            byte[] aMacInput = new byte[aDivInput.Length + 1];
            aMacInput[0] = 0x01;
            aDivInput.CopyTo(aMacInput, 1);
            Assert.Equal(new Status_t(), m_oCrypto.LoadKeyDirect(NIST_KEY, KeyType.AES128));
            // A plain CMAC of that input under NIST_KEY gives the value that both diversification
            // calls below must match.
            Assert.Equal(new Status_t(), m_oCrypto.CalculateMac(MacMode.CMAC, OptionFlags.DEFAULT, aMacInput, out byte[] aExpected));

            // The direct form takes the master key as bytes. DiversifyKey below takes the same key
            // from the key store by entry 0 and version 5, and both give the same derived key.
            Assert.Equal(new Status_t(), m_oCrypto.DiversifyDirectKey(DiversificationOption.MIFARE_PLUS, NIST_KEY, KeyType.AES128, aDivInput, out byte[] aKey));
            Assert.Equal(aExpected, aKey);

            Assert.Equal(new Status_t(), m_oKeyStore.FormatKeyEntry(0, KeyType.AES128));
            Assert.Equal(new Status_t(), m_oKeyStore.SetKeyAtPos(0, 0, KeyType.AES128, NIST_KEY, 5));
            Assert.Equal(new Status_t(), m_oCrypto.DiversifyKey(DiversificationOption.DESFIRE, 0, 5, aDivInput, out aKey));
            Assert.Equal(aExpected, aKey);

            // Under 32 bytes, 0x01 || input is padded to 32 bytes first.
            Assert.Equal(new Status_t(), m_oCrypto.DiversifyDirectKey(DiversificationOption.MIFARE_PLUS, Convert.FromHexString("5A1F03C4E2B79D6081F4A2C3B5D7E9F0"),
                KeyType.AES128, Convert.FromHexString("04112233445566A1B2C3"), out aKey));
            Assert.Equal(Convert.FromHexString("566CA3DE6D7469A6844BA9719AEFE13D"), aKey);
        }
    }
}
