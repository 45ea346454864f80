/*
 * Exercises the KeyStore.Sw store, which the constructor sets up anew for each test with Init(4,
 * 2, 2), along with the Rc663 and DUT key stores built over reader HALs. The tests store symmetric
 * keys by version and position, asymmetric keys with their curve, usage counters and config
 * values, then read them back and compare them with slices of AES_KEYS. With these Init arguments,
 * key numbers 0 to 3 and counters 0 and 1 are accepted, while key 4 or counter 2 gives a KEYSTORE
 * INVALID_PARAMETER.
 */
using System;
using BraviNor;
using Xunit;
using KeyType = BraviNor.CryptoSym.KeyType;

namespace BraviNor.Tests
{
    public class KeyStoreTests
    {
        /// <summary>
        /// These 48 bytes are sliced in each test into keys of the length each key type takes.
        /// </summary>
        private static readonly byte[] AES_KEYS = { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F,
                                                    0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18, 0x19, 0x1A, 0x1B, 0x1C, 0x1D, 0x1E, 0x1F,
                                                    0x20, 0x21, 0x22, 0x23, 0x24, 0x25, 0x26, 0x27, 0x28, 0x29, 0x2A, 0x2B, 0x2C, 0x2D, 0x2E, 0x2F };

        private readonly KeyStore.Sw m_oKeyStore = new KeyStore.Sw();

        public KeyStoreTests()
        {
            // xUnit constructs the class anew for each test, so every test starts from a freshly
            // initialised store.
            Assert.Equal(new Status_t(), m_oKeyStore.Init(4, 2, 2));
        }

        [Fact]
        public void StoresAndFetchesKeyEntriesAndConfig()
        {
            // Version 4, the second of two, reads back as bytes 16 to 31, so the entry takes its
            // keys 16 bytes at a time in version order.
            Assert.Equal(new Status_t(), m_oKeyStore.SetFullKeyEntry(2, 1, 1, KeyType.AES128, AES_KEYS, new[] { 3, 4 }));

            Assert.Equal(new Status_t(), m_oKeyStore.GetKeyEntry(1, out int[] aVersions, out KeyType eType));
            Assert.Equal(new[] { 3, 4 }, aVersions);
            Assert.Equal(KeyType.AES128, eType);
            Assert.Equal(new Status_t(), m_oKeyStore.GetKey(1, 4, out byte[] aKey, out eType));
            Assert.Equal(AES_KEYS[16..32], aKey);

            Assert.Equal(new Status_t(), m_oKeyStore.SetConfig(0x10, 0xBEEF));
            Assert.Equal(new Status_t(), m_oKeyStore.GetConfig(0x10, out int dwValue));
            Assert.Equal(0xBEEF, dwValue);
            Assert.Equal(new Status_t(), m_oKeyStore.SetConfigStr(0x11, new byte[] { 0xCA, 0xFE }));
            Assert.Equal(new Status_t(), m_oKeyStore.GetConfigStr(0x11, out byte[] aValue));
            Assert.Equal(new byte[] { 0xCA, 0xFE }, aValue);
            // A config string that was never set reads back empty, not null, with a success
            // status.
            Assert.Equal(new Status_t(), m_oKeyStore.GetConfigStr(0x12, out aValue));
            Assert.Empty(aValue);

            // A key store kept by a reader chip: the stand-in answers without writing anything.
            Bal.MultiSocket oBal = new Bal.MultiSocket();
            Hal.Rc523 oHal = new Hal.Rc523();
            KeyStore.Rc663 oReaderStore = new KeyStore.Rc663();
            Assert.Equal(new Status_t(), oBal.Init());
            Assert.Equal(new Status_t(), oHal.Init(oBal, null, 64, 64));
            Assert.Equal(new Status_t(), oReaderStore.Init(oHal));
            // The Rc663 store returns empty arrays, not null, for both the key and the config
            // string.
            Assert.Equal(new Status_t(), oReaderStore.GetKey(0, 0, out aKey, out eType));
            Assert.Empty(aKey);
            Assert.Equal(new Status_t(), oReaderStore.GetConfigStr(0, out aValue));
            Assert.Empty(aValue);
        }

        [Fact]
        public void ProvisionsDutKeys()
        {
            Bal.MultiSocket oBal = new Bal.MultiSocket();
            Hal.DUT oHal = new Hal.DUT();
            KeyStore.DUT oStore = new KeyStore.DUT();
            Assert.Equal(new Status_t(), oBal.Init());
            Assert.Equal(new Status_t(), oHal.Init(oBal, 0, 64, 64));
            Assert.Equal(new Status_t(), oStore.Init(oHal));

            // The provisioning keys are overlapping 16- and 32-byte slices of AES_KEYS, followed
            // by three zero-filled 16-byte arrays.
            Assert.Equal(new Status_t(), oStore.Provision_Init(oHal, 0, AES_KEYS[..16], AES_KEYS[..32], AES_KEYS[16..32], AES_KEYS[16..48],
                new byte[16], new byte[16], new byte[16]));
            Assert.Equal(new Status_t(), oStore.Provision_AppFixedKeys(1, (ushort)KeyType.AES128, AES_KEYS[..16]));
            Assert.Equal(new Status_t(), oStore.GetConfig_Ext(0, out byte[] aValue));
            Assert.Empty(aValue);
            oStore.Provision_DeInit(oHal);
            Assert.Equal(new Status_t(), oStore.DeInit(oHal));
        }

        [Fact]
        public void SetKeyThenGetKeyByVersionAndPositionTrimmedToKeyType()
        {
            Assert.Equal(new Status_t(), m_oKeyStore.FormatKeyEntry(0, KeyType.AES192));
            // Version 7 takes the first 24 bytes, and SetKeyAtPos puts version 9 at position 1
            // from bytes 24 to 47; GetKey then finds each key by its version.
            Assert.Equal(new Status_t(), m_oKeyStore.SetKey(0, 0, KeyType.AES192, AES_KEYS, 7));
            Assert.Equal(new Status_t(), m_oKeyStore.SetKeyAtPos(0, 1, KeyType.AES192, AES_KEYS[24..], 9));
            Assert.Equal(new Status_t(), m_oKeyStore.GetKey(0, 7, out byte[] aKey, out KeyType eType));
            Assert.Equal(KeyType.AES192, eType);
            Assert.Equal(AES_KEYS[..24], aKey);
            Assert.Equal(new Status_t(), m_oKeyStore.GetKey(0, 9, out aKey, out eType));
            Assert.Equal(AES_KEYS[24..48], aKey);

            (KeyType, int)[] aTypes = { (KeyType.AES256, 32), (KeyType.DES, 8), (KeyType.MIFARE, 12) };
            for (int i = 0; i < aTypes.Length; i++)
            {
                Assert.Equal(new Status_t(), m_oKeyStore.FormatKeyEntry(i + 1, aTypes[i].Item1));
                Assert.Equal(new Status_t(), m_oKeyStore.SetKeyAtPos(i + 1, 0, aTypes[i].Item1, AES_KEYS, 1));
                // Each key is set from all 48 bytes and read with a 48-byte size, yet comes back
                // trimmed to its type's length: 32 for AES256, 8 for DES, 12 for MIFARE.
                Assert.Equal(new Status_t(), m_oKeyStore.GetKey(i + 1, 1, 48, out aKey, out eType));
                Assert.Equal(aTypes[i].Item1, eType);
                Assert.Equal(AES_KEYS[..aTypes[i].Item2], aKey);
            }
        }

        [Fact]
        public void AsymmetricKeysRoundTripWithTheirCurve()
        {
            KeyType eEcc = (KeyType)CryptoASym.KeyType.ECC;
            Status_t oInvalid = new Status_t(Error_CompCode.KEYSTORE, Error_Param.INVALID_PARAMETER);
            // aPublic is 65 bytes: the leading 0x04, then AES_KEYS copied into bytes 1 to 48,
            // leaving bytes 49 to 64 zero.
            byte[] aPrivate = AES_KEYS[..32], aPublic = new byte[65];
            aPublic[0] = 0x04;
            AES_KEYS.CopyTo(aPublic, 1);
            Assert.Equal(new Status_t(), m_oKeyStore.SetKeyASym(2, 1, eEcc, CryptoASym.Key.PRIVATE_KEY, CryptoASym.CurveID.SECP_256R1, aPrivate));
            // Only the private half is stored at this point, so reading the public half fails.
            Assert.Equal(oInvalid, m_oKeyStore.GetKeyASym(2, 1, CryptoASym.Key.PUBLIC_KEY, out KeyType eType, out CryptoASym.CurveID eCurve, out byte[] aKey));
            Assert.Equal(new Status_t(), m_oKeyStore.SetKeyASym(2, 1, eEcc, CryptoASym.Key.PUBLIC_KEY, CryptoASym.CurveID.SECP_256R1, aPublic));

            Assert.Equal(new Status_t(), m_oKeyStore.GetKeyASym(2, 1, CryptoASym.Key.PRIVATE_KEY, out eType, out eCurve, out aKey));
            Assert.Equal(aPrivate, aKey);
            // The key type and curve come back as they were stored with the private key.
            Assert.Equal((eEcc, CryptoASym.CurveID.SECP_256R1), (eType, eCurve));
            Assert.Equal(new Status_t(), m_oKeyStore.GetKeyASym(2, 1, CryptoASym.Key.PUBLIC_KEY, out eType, out eCurve, out aKey));
            Assert.Equal(aPublic, aKey);
            Assert.Equal(new Status_t(), m_oKeyStore.GetCurveID(2, 1, out eCurve));
            Assert.Equal(CryptoASym.CurveID.SECP_256R1, eCurve);

            // A key longer than its buffer, one that doesn't fit its curve, a position past the store.
            Assert.Equal(new Status_t(Error_CompCode.KEYSTORE, Error_Comm.BUFFER_OVERFLOW),
                m_oKeyStore.SetKeyASym(2, 1, eEcc, CryptoASym.Key.PRIVATE_KEY, CryptoASym.CurveID.SECP_384R1, new byte[49]));
            Assert.Equal(oInvalid, m_oKeyStore.SetKeyASym(2, 1, eEcc, CryptoASym.Key.PRIVATE_KEY, CryptoASym.CurveID.SECP_384R1, aPrivate));
            Assert.Equal(oInvalid, m_oKeyStore.GetCurveID(2, 2, out eCurve));
        }

        [Fact]
        public void KeyUsageCounterSetChangeAndGet()
        {
            Assert.Equal(new Status_t(), m_oKeyStore.SetKUC(3, 1));
            // The limit is a long; 0xFFFFFFF0 lies above the int range, reads back exactly, and
            // the current value stays 0.
            Assert.Equal(new Status_t(), m_oKeyStore.ChangeKUC(1, 0xFFFFFFF0L));
            Assert.Equal(new Status_t(), m_oKeyStore.GetKUC(1, out long qwLimit, out long qwCurVal));
            Assert.Equal(0xFFFFFFF0L, qwLimit);
            Assert.Equal(0L, qwCurVal);
        }

        [Fact]
        public void OutOfRangeKeyNumberVersionOrCounterGivesKeyStoreError()
        {
            Status_t oInvalid = new Status_t(Error_CompCode.KEYSTORE, Error_Param.INVALID_PARAMETER);
            Assert.Equal(new Status_t(), m_oKeyStore.FormatKeyEntry(0, KeyType.AES128));

            Assert.Equal(oInvalid, m_oKeyStore.FormatKeyEntry(4, KeyType.AES128));
            Assert.Equal(oInvalid, m_oKeyStore.GetKey(4, 0, out byte[] aKey, out KeyType eType));
            // A failed GetKey still sets the type output, to KeyType.INAVLID.
            Assert.Equal(KeyType.INAVLID, eType);
            // Key 0 was only formatted and never given version 5, so the lookup fails.
            Assert.Equal(oInvalid, m_oKeyStore.GetKey(0, 5, out aKey, out eType));
            Assert.Equal(oInvalid, m_oKeyStore.GetKeyEntry(4, out int[] aVersions, out eType));
            // A failed GetKeyEntry gives an empty versions array, not null.
            Assert.Empty(aVersions);
            // Counter 2 lies past the two counters, and both setting and reading it fail.
            Assert.Equal(oInvalid, m_oKeyStore.SetKUC(0, 2));
            Assert.Equal(oInvalid, m_oKeyStore.GetKUC(2, out long qwLimit, out long qwCurVal));
        }
    }
}
