/*
 * Main builds three stacks in dependency order, calling each constructor and then its Init before
 * handing the object to the next layer. The first is a software key store under two CryptoSym
 * objects and a random generator. The second is a contactless chain: bus, reader HAL, protocol
 * layers, then a card application layer. The third is a contact chain over the in-process
 * ManagedReader. Objects are shared, not duplicated: oKeyStore reaches CryptoSym, the Rc523 HAL
 * and the card layer, and oHal goes to every contactless protocol layer.
 */
using System;
using BraviNor;
using CipherMode = BraviNor.CryptoSym.CipherMode;
using KeyType = BraviNor.CryptoSym.KeyType;
using MacMode = BraviNor.CryptoSym.MacMode;
using OptionFlags = BraviNor.CryptoSym.OptionFlags;

namespace BraviNor.Example
{
    /// <summary>
    /// Builds the object graph a caller builds and runs a few jobs on each layer, printing
    /// every status and the data that comes back.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // 1. Software crypto: a key store with two AES keys and a DES key, CryptoSym over it.
            KeyStore.Sw oKeyStore = new KeyStore.Sw();
            Show("KeyStore.Sw.Init", oKeyStore.Init(4, 2, 2));
            byte[] aAesKey = Hex("2B96DC16D895EAC5D16AA9E46EF442DD");
            Show("FormatKeyEntry 0 AES128", oKeyStore.FormatKeyEntry(0, KeyType.AES128));
            // Entry 0 is formatted for AES128 before its key is written. Entries 1 and 2 repeat
            // the same format-then-set pair, each with a key length that matches its type: 16
            // bytes for AES128 and 8 for DES.
            Show("SetKey 0 AES128", oKeyStore.SetKey(0, 0, KeyType.AES128, aAesKey, 0));
            Show("FormatKeyEntry 1 AES128", oKeyStore.FormatKeyEntry(1, KeyType.AES128));
            Show("SetKey 1 AES128", oKeyStore.SetKey(1, 0, KeyType.AES128, new byte[16], 0));
            Show("FormatKeyEntry 2 DES", oKeyStore.FormatKeyEntry(2, KeyType.DES));
            Show("SetKey 2 DES", oKeyStore.SetKey(2, 0, KeyType.DES, Hex("0123456789ABCDEF"), 0));

            CryptoSym.Sw oCryptoEnc = new CryptoSym.Sw();
            CryptoSym.Sw oCryptoMac = new CryptoSym.Sw();
            // Both CryptoSym objects are initialised over the same key store, but LoadKey is
            // called only on oCryptoEnc. The two are passed separately to the card layer below.
            Show("CryptoSym.Sw.Init (enc)", oCryptoEnc.Init(oKeyStore));
            Show("CryptoSym.Sw.Init (mac)", oCryptoMac.Init(oKeyStore));
            Show("LoadKey 0", oCryptoEnc.LoadKey(0, 0, KeyType.AES128));
            byte[] aPlain = Hex("6BC1BEE22E409F96E93D7E117393172A");
            byte[] aCipher, aBack, aMac;
            Show("Encrypt ECB", oCryptoEnc.Encrypt(CipherMode.ECB, OptionFlags.DEFAULT, aPlain, out aCipher), aCipher);
            // Decrypt takes the ciphertext from the previous step, so the printed aBack can be
            // compared with aPlain.
            Show("Decrypt ECB", oCryptoEnc.Decrypt(CipherMode.ECB, OptionFlags.DEFAULT, aCipher, out aBack), aBack);
            Show("CalculateMac CMAC", oCryptoEnc.CalculateMac(MacMode.CMAC, OptionFlags.DEFAULT, aPlain, out aMac), aMac);

            CryptoRng.Sw oCryptoRng = new CryptoRng.Sw();
            Show("CryptoRng.Sw.Init", oCryptoRng.Init(oCryptoEnc));

            // 2. A contactless stack down to a MIFARE DESFire Light card.
            Bal.MultiSocket oBal = new Bal.MultiSocket();
            Show("Bal.MultiSocket.Init", oBal.Init());
            Hal.Rc523 oHal = new Hal.Rc523();
            Show("Hal.Rc523.Init", oHal.Init(oBal, oKeyStore, 256, 256));
            palI14443p4a.Sw oPalI14443p4a = new palI14443p4a.Sw();
            Show("palI14443p4a.Sw.Init", oPalI14443p4a.Init(oHal));
            palI14443p4.Sw oPalI14443p4 = new palI14443p4.Sw();
            Show("palI14443p4.Sw.Init", oPalI14443p4.Init(oHal));
            palMifare.Sw oPalMifare = new palMifare.Sw();
            // palMifare takes both the HAL and the ISO 14443-4 layer, so it is set up after both
            // of them.
            Show("palMifare.Sw.Init", oPalMifare.Init(oHal, oPalI14443p4));
            TMIUtils oTMIUtils = new TMIUtils();
            Show("TMIUtils.Init", oTMIUtils.Init(256));
            alMfdfLight.Sw oMfdfLight = new alMfdfLight.Sw();
            Show("alMfdfLight.Sw.Init", oMfdfLight.Init(oPalMifare, oKeyStore, oCryptoEnc, oCryptoMac, oCryptoRng, oTMIUtils, oHal));
            byte[] aVersion, aUid;
            Show("alMfdfLight.GetVersion", oMfdfLight.GetVersion(out aVersion), aVersion);
            Show("alMfdfLight.GetCardUID", oMfdfLight.GetCardUID(out aUid), aUid);
            int wValue;
            Show("Hal.SetConfig TXCRC 1", oHal.SetConfig(Hal.Config.TXCRC, 1));
            // The status is stored first because C# evaluates arguments left to right. Passing the
            // call inline would build the label before GetConfig assigns wValue, and definite
            // assignment rejects that.
            Status_t oStatus = oHal.GetConfig(Hal.Config.TXCRC, out wValue);
            Show("Hal.GetConfig TXCRC = " + wValue, oStatus);

            // 3. A contact stack through a reader written in C#.
            HalContact.Callback oHalContact = new HalContact.Callback();
            Show("HalContact.Callback.Init", oHalContact.Init(new ManagedReader(), 256));
            palI7816p4a.Sw oPalI7816p4a = new palI7816p4a.Sw();
            Show("palI7816p4a.Sw.Init", oPalI7816p4a.Init(oHalContact));
            palI7816p4.Sw oPalI7816p4 = new palI7816p4.Sw();
            Show("palI7816p4.Sw.Init", oPalI7816p4.Init(oHalContact));
            byte[] aAtr, aResponse;
            Show("HalContact.Activate", oHalContact.Activate(out aAtr), aAtr);
            Show("HalContact.Exchange SELECT", oHalContact.Exchange(ExchangeOptions.DEFAULT, Hex("00A4040000"), out aResponse), aResponse);

            // 4. A bad input: a key number past the key store's four entries.
            Show("SetKey 9 (no such entry)", oKeyStore.SetKey(9, 0, KeyType.AES128, aAesKey, 0));
        }

        /// <summary>
        /// A contact reader in C#: it answers Activate with a fixed ATR and every APDU with
        /// the APDU's header followed by 90 00.
        /// </summary>
        private class ManagedReader : HalContact.IHalContact
        {
            public Status_t Exchange(int wOption, byte[] pTxBuffer, out byte[] pRxBuffer)
            {
                // The response is the first up-to-four command bytes plus two status bytes. The
                // five-byte SELECT gives 4 + 2 = 6 bytes, 00 A4 04 00 90 00, and an empty command
                // gives just 90 00.
                pRxBuffer = new byte[Math.Min(4, pTxBuffer.Length) + 2];
                Array.Copy(pTxBuffer, pRxBuffer, pRxBuffer.Length - 2);
                // Only the first status byte is set; the last stays 0x00 because a new array
                // starts zeroed.
                pRxBuffer[pRxBuffer.Length - 2] = 0x90;
                return new Status_t();
            }

            public Status_t Activate(out byte[] pATRBuffer)
            {
                pATRBuffer = Hex("3B8F8001804F0CA000000306030001000000006A");
                return new Status_t();
            }

            /// <summary>
            /// Each remaining member returns a fresh Status_t without acting on its arguments, and
            /// GetConfig32 reports 0 for any setting.
            /// </summary>
            public Status_t ApplyProtocolSettings(HalContact.Protocol bProtocol, byte[] Atr = null) { return new Status_t(); }
            public Status_t SetConfig32(HalContact.Config wConfig, UInt32 wValue) { return new Status_t(); }
            public Status_t GetConfig32(HalContact.Config wConfig, out UInt32 pValue) { pValue = 0; return new Status_t(); }
            public Status_t Wait(byte bUnit, int wTimeout) { return new Status_t(); }
            public Status_t Deactivate() { return new Status_t(); }
            public Status_t ClockStop(UInt16 wTgClockCount, UInt16 wThClockCount, UInt32 dwPinState) { return new Status_t(); }
            public Status_t InitContactReader() { return new Status_t(); }
        }

        private static void Show(string strStep, Status_t oStatus, byte[] aData = null)
        {
            // Step names are left-aligned in a 34-character column. Null data adds nothing, empty
            // data prints (empty), and any other data follows two spaces as uppercase hex.
            Console.WriteLine("{0,-34} {1}{2}", strStep, oStatus,
                aData == null ? "" : "  " + (aData.Length == 0 ? "(empty)" : Convert.ToHexString(aData)));
        }

        private static byte[] Hex(string strHex)
        {
            // This throws FormatException for odd-length or non-hex input, so every literal in
            // Main needs an even number of hex digits.
            return Convert.FromHexString(strHex);
        }
    }
}
