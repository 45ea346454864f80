/*
 * Checks that each protocol layer initializes on a reader stack and that its calls return success
 * with the expected output shapes. It also checks that the callback layers pass every call through
 * to a C# card object and back. Reader stacks are built bottom-up, a socket layer first and a HAL
 * on top, and every Init is asserted, so a failed setup stops the test at that layer. Sw layers
 * run on a reader with no card answering, so the tests pin which outputs come back null, empty or
 * at a fixed length. Callback tests share the ManagedCard double, whose Result, Reply, Ats and
 * recorded arguments each test sets or reads between calls.
 */
using System;
using BraviNor;
using Xunit;

namespace BraviNor.Tests
{
    public class PalTests
    {
        /// <summary>
        /// Default status, used as the success value in every assertion; StatusTests shows that it
        /// converts to 0.
        /// </summary>
        private static readonly Status_t Ok = new Status_t();

        /// <summary>
        /// The reader a protocol layer sits on: Bal.MultiSocket → Hal.Rc523 (no key store).
        /// </summary>
        private static Hal.Rc523 NewReader()
        {
            // Each call builds a fresh socket and HAL, so tests sharing this helper do not share
            // reader state.
            Bal.MultiSocket oBal = new Bal.MultiSocket();
            Assert.Equal(Ok, oBal.Init());
            Hal.Rc523 oHal = new Hal.Rc523();
            // No key store is passed to this HAL, unlike the PCSC and Sam stacks in the next test.
            Assert.Equal(Ok, oHal.Init(oBal, null, 256, 256));
            return oHal;
        }

        [Fact]
        public void I14443p3a_InitsOnPcscReaderAndOnSamX()
        {
            Bal.MultiSocket oBal = new Bal.MultiSocket();
            Assert.Equal(Ok, oBal.Init());
            // One key store feeds the PCSC HAL and both symmetric crypto objects, and the random
            // generator is built on the encryption object, so these are set up before the HALs
            // that take them.
            KeyStore.Sw oKeyStore = new KeyStore.Sw();
            Assert.Equal(Ok, oKeyStore.Init(2, 1, 1));
            CryptoSym.Sw oEnc = new CryptoSym.Sw(), oMac = new CryptoSym.Sw();
            Assert.Equal(Ok, oEnc.Init(oKeyStore));
            Assert.Equal(Ok, oMac.Init(oKeyStore));
            CryptoRng.Sw oRng = new CryptoRng.Sw();
            Assert.Equal(Ok, oRng.Init(oEnc));

            Hal.PCSC oPcsc = new Hal.PCSC();
            Assert.Equal(Ok, oPcsc.Init(oBal, oKeyStore, 256, 256));
            Assert.Equal(Ok, new palI14443p3a.PCSC().Init(oPcsc));

            // The Sam HAL takes the already-initialized PCSC HAL plus the key store and crypto
            // objects, so the same ISO14443-3A layer type is checked on both a PCSC and a Sam HAL.
            Hal.Sam oSam = new Hal.Sam();
            Assert.Equal(Ok, oSam.Init(oBal, oPcsc, oKeyStore, oEnc, oMac, oRng, Hal.Sam.OpMode.X_RC523, Hal.Sam.LogicalChannel.LC0));
            Assert.Equal(Ok, new palI14443p3a.Sam_X().Init(oSam));
        }

        [Fact]
        public void I14443p3a_CallbackInitRegistersTheManagedLayer()
        {
            // Init is called twice on the same instance, first without and then with an IntPtr
            // context, and both calls must return success.
            palI14443p3a.Callback oPal = new palI14443p3a.Callback();

            Assert.Equal(Ok, oPal.Init(new ManagedCard(), 64));
            Assert.Equal(Ok, oPal.Init(new ManagedCard(), 64, new IntPtr(0x1234)));
        }

        [Fact]
        public void I14443p4a_ActivatesOnTheReaderAndTrimsTheAts()
        {
            palI14443p4a.Sw oPal = new palI14443p4a.Sw();
            Assert.Equal(Ok, oPal.Init(NewReader()));

            byte[] aAts;
            // With no card on the reader the call still returns success, and the ATS comes back as
            // an empty array rather than the full receive buffer.
            Assert.Equal(Ok, oPal.Rats(8, 0, out aAts));
            Assert.Empty(aAts);
            Assert.Equal(Ok, oPal.ActivateCard(8, 0, 0, 0, out aAts));
            Assert.Empty(aAts);
            byte bCidEnabled, bCid, bNad, bFwi, bFsdi, bFsci;
            Assert.Equal(Ok, oPal.GetProtocolParams(out bCidEnabled, out bCid, out bNad, out bFwi, out bFsdi, out bFsci));
            // All six parameters are bytes and cannot be negative, so a zero sum means each one is
            // zero.
            Assert.Equal(0, bCidEnabled + bCid + bNad + bFwi + bFsdi + bFsci);
        }

        [Fact]
        public void I14443p4a_CallbackActivatesThroughTheManagedLayer()
        {
            // ManagedCard hands this array back as the ATS; the assertion below expects the same
            // bytes.
            ManagedCard oCard = new ManagedCard { Ats = new byte[] { 0x05, 0x78, 0x80, 0x70, 0x02 } };
            palI14443p4a.Callback oPal = new palI14443p4a.Callback();
            Assert.Equal(Ok, oPal.Init(oCard));

            byte[] aAts;
            Assert.Equal(Ok, oPal.ActivateCard(8, 1, 0, 0, out aAts));
            Assert.Equal(oCard.Ats, aAts);
            // ActivateCard's four arguments are recorded in call order, here FSDI 8, CID 1, DRI 0
            // and DSI 0 by the parameter names.
            Assert.Equal(new byte[] { 8, 1, 0, 0 }, oCard.LastArgs);
            byte bCidEnabled, bCid, bNad, bFwi, bFsdi, bFsci;
            Assert.Equal(Ok, oPal.GetProtocolParams(out bCidEnabled, out bCid, out bNad, out bFwi, out bFsdi, out bFsci));
            // These are the fixed values ManagedCard.GetProtocolParams writes, returned unchanged
            // through the callback layer.
            Assert.Equal(new byte[] { 1, 1, 0, 4, 8, 2 }, new[] { bCidEnabled, bCid, bNad, bFwi, bFsdi, bFsci });
        }

        [Fact]
        public void I14443p4_ExchangesOnTheReaderAndKeepsItsConfig()
        {
            palI14443p4.Sw oPal = new palI14443p4.Sw();
            Assert.Equal(Ok, oPal.Init(NewReader()));

            Assert.Equal(Ok, oPal.SetProtocol(0, 0, 0, 0, 4, 8, 8));
            byte[] aRx;
            // The exchanged bytes reach no card, so the receive buffer is null, not empty.
            Assert.Equal(Ok, oPal.Exchange(ExchangeOptions.DEFAULT, new byte[] { 0x90, 0x60, 0x00, 0x00, 0x00 }, out aRx));
            Assert.Null(aRx);
            // The assertion expects CID to read back 0 after writing 1 through the indexer on this
            // reader.
            oPal[palI14443p4.Config.CID] = 1;
            Assert.Equal(0, oPal[palI14443p4.Config.CID]);
            Assert.Equal(Ok, oPal.PresCheck());
        }

        [Fact]
        public void I14443p4_CallbackExchangesThroughTheManagedLayer()
        {
            ManagedCard oCard = new ManagedCard { Reply = new byte[] { 0x91, 0x00 } };
            palI14443p4.Callback oPal = new palI14443p4.Callback();
            // The second Init argument bounds the reply size, as the overlong-reply test below
            // shows with 4.
            Assert.Equal(Ok, oPal.Init(oCard, 64));

            byte[] aRx;
            Assert.Equal(Ok, oPal.Exchange(ExchangeOptions.DEFAULT, new byte[] { 0x90, 0x60, 0x00, 0x00, 0x00 }, out aRx));
            // The transmit bytes reach the managed layer unchanged, and its Reply comes back as
            // the receive buffer.
            Assert.Equal(new byte[] { 0x90, 0x60, 0x00, 0x00, 0x00 }, oCard.LastTx);
            Assert.Equal(new byte[] { 0x91, 0x00 }, aRx);
            Assert.Equal(Ok, oPal.SetProtocol(1, 2, 0, 0, 4, 8, 8));
            // All seven SetProtocol arguments are forwarded in their original order.
            Assert.Equal(new byte[] { 1, 2, 0, 0, 4, 8, 8 }, oCard.LastArgs);
        }

        [Fact]
        public void Mifare_ExchangesAndAuthenticatesOnTheP4Stack()
        {
            // One HAL instance is shared by the ISO14443-4 layer and the Mifare layer, and the
            // Mifare layer is given both, so the P4 layer is initialized first.
            Hal.Rc523 oHal = NewReader();
            palI14443p4.Sw oP4 = new palI14443p4.Sw();
            Assert.Equal(Ok, oP4.Init(oHal));
            palMifare.Sw oPal = new palMifare.Sw();
            Assert.Equal(Ok, oPal.Init(oHal, oP4));

            byte[] aRx;
            // Both ExchangeL4 and ExchangeRaw yield a null receive buffer on a reader with no
            // card, and the raw exchange reports zero last bits.
            Assert.Equal(Ok, oPal.ExchangeL4(ExchangeOptions.DEFAULT, new byte[] { 0x60 }, out aRx));
            Assert.Null(aRx);
            byte bRxLastBits;
            Assert.Equal(Ok, oPal.ExchangeRaw(ExchangeOptions.DEFAULT, new byte[] { 0x26 }, 7, out aRx, out bRxLastBits));
            Assert.Null(aRx);
            Assert.Equal(0, bRxLastBits);
            // Authentication is only checked for a success status here.
            Assert.Equal(Ok, oPal.MfcAuthenticate(4, palMifare.KeyType.KEYA, new byte[6], new byte[4]));
        }

        [Fact]
        public void Sli15693_InventoriesAndReadsWithTrimmedBuffers()
        {
            palSli15693.Sw oPal = new palSli15693.Sw();
            Assert.Equal(Ok, oPal.Init(NewReader()));

            byte bDsfid;
            byte[] aUid, aData;
            Assert.Equal(Ok, oPal.Inventory(0x26, 0, null, 0, out bDsfid, out aUid));
            // Inventory's UID is not trimmed: its length equals Generic.UID_LENGTH, while the
            // InventoryRead outputs below come back empty.
            Assert.Equal(palSli15693.Generic.UID_LENGTH, aUid.Length);
            Assert.Equal(Ok, oPal.InventoryRead(0x26, 0, null, 0, 0, 2, out aUid, out aData));
            Assert.Empty(aUid);
            Assert.Empty(aData);
            Assert.Equal(Ok, oPal.Exchange(ExchangeOptions.DEFAULT, new byte[] { 0x20, 0x00 }, out aData));
            Assert.Empty(aData);
            byte[] aResponse1, aResponse2;
            Assert.Equal(Ok, oPal.InProcessReply_ASync(new byte[] { 0x21 }, out aResponse1, out aResponse2));
            // The async reply outputs are null rather than empty arrays.
            Assert.Null(aResponse1);
            Assert.Null(aResponse2);
        }

        [Fact]
        public void EpcUid_ActivatesAndReadsTheSerialTrimmed()
        {
            palEpcUid.Sw oPal = new palEpcUid.Sw();
            Assert.Equal(Ok, oPal.Init(NewReader()));

            byte[] aRx;
            byte bMore;
            // With a 16-slot EPC activation and no label answering, the activation data, the
            // more-cards flag and the serial read afterwards are all empty or zero.
            Assert.Equal(Ok, oPal.ActivateCard(palEpcUid.LabelType.LABEL_EPC, palEpcUid.NumSlots.VALUE_16, null, 0, 0, out aRx, out bMore));
            Assert.Empty(aRx);
            Assert.Equal(0, bMore);
            Assert.Equal(Ok, oPal.GetSerialNo(out aRx));
            Assert.Empty(aRx);
        }

        [Fact]
        public void I18000p3m3_BuildsCommandsAndAcks()
        {
            palI18000p3m3.Sw oPal = new palI18000p3m3.Sw();
            Assert.Equal(Ok, oPal.Init(NewReader()));

            byte[] aBeginRound, aSelect, aValidBits, aRx;
            ushort wLen;
            int iRxBits;
            Assert.Equal(Ok, oPal.CreateBeginRoundCmd(0, 0, 0, 0, 0, 0, 4, out aBeginRound));
            // The built commands have lengths the assertions pin: 3 bytes for BeginRound and, for
            // this Select with a one-byte mask, 39 bytes plus a 2-byte valid-bits array.
            Assert.Equal(3, aBeginRound.Length);
            Assert.Equal(Ok, oPal.CreateSelectCmd(4, 0, 1, new byte[] { 0x20 }, new byte[] { 0xE2 }, 8, 0, out aSelect, out wLen, out aValidBits));
            Assert.Equal(39, aSelect.Length);
            Assert.Equal(2, aValidBits.Length);
            // Ack with no handle returns null data and zero received bits.
            Assert.Equal(Ok, oPal.Ack(palI18000p3m3.AckOption.USE_CRC, null, out aRx, out iRxBits));
            Assert.Null(aRx);
            Assert.Equal(0, iRxBits);
        }

        [Fact]
        public void Felica_PollsAndActivates()
        {
            palFelica.Sw oPal = new palFelica.Sw();
            Assert.Equal(Ok, oPal.Init(NewReader()));

            byte[] aRx;
            byte bMore;
            // ReqC returns a full 16-byte array here, while ActivateCard with the same arguments
            // returns an empty one and Exchange returns null.
            Assert.Equal(Ok, oPal.ReqC(new byte[] { 0xFF, 0xFF }, palFelica.Slots.NUMSLOTS_1, out aRx));
            Assert.Equal(16, aRx.Length);
            Assert.Equal(Ok, oPal.ActivateCard(null, new byte[] { 0xFF, 0xFF }, palFelica.Slots.NUMSLOTS_1, out aRx, out bMore));
            Assert.Empty(aRx);
            Assert.Equal(Ok, oPal.Exchange(ExchangeOptions.DEFAULT, 1, new byte[] { 0x06 }, out aRx));
            Assert.Null(aRx);
        }

        [Fact]
        public void I18092mPI_SendsAtrAndExchanges()
        {
            palI18092mPI.Sw oPal = new palI18092mPI.Sw();
            Assert.Equal(Ok, oPal.Init(NewReader()));

            byte[] aAtrRes, aRx;
            // The NFCID3 passed to Atr is a zero-filled array of NFCID3_LENGTH bytes, and the
            // ATR_RES comes back empty.
            Assert.Equal(Ok, oPal.Atr(new byte[palI18092mPI.Sw.NFCID3_LENGTH], 0, 3, 0, 0, null, out aAtrRes));
            Assert.Empty(aAtrRes);
            Assert.Equal(Ok, oPal.Exchange(ExchangeOptions.DEFAULT, new byte[] { 0x00 }, out aRx));
            Assert.Null(aRx);
            Assert.Equal(Ok, oPal.GetSerialNumber(out aRx));
            // GetSerialNumber returns NFCID3_LENGTH bytes, not a trimmed array.
            Assert.Equal(palI18092mPI.Sw.NFCID3_LENGTH, aRx.Length);
        }

        [Fact]
        public void I7816p4_ExchangesApdusOnAContactReader()
        {
            palI7816p4.Sw oPal = new palI7816p4.Sw();
            // These ISO7816 layers sit on the contact HAL from NewContactReader, not on the
            // contactless reader.
            Assert.Equal(Ok, oPal.Init(NewContactReader()));

            byte[] aRx;
            // The transmit bytes form an ISO 7816-4 SELECT command header; no card answers, so the
            // reply is null.
            Assert.Equal(Ok, oPal.Exchange(ExchangeOptions.DEFAULT, new byte[] { 0x00, 0xA4, 0x04, 0x00, 0x00 }, out aRx));
            Assert.Null(aRx);
            // The S-block type is passed as its byte value.
            Assert.Equal(Ok, oPal.Cmd_SendI2CSBlock((byte)palI7816p4.Sw.I2C_SBlock.Ifs, new byte[] { 0xFE }, out aRx));
            Assert.Null(aRx);
            oPal[palI7816p4.Config.IFSC] = 0xFE;
            // As with the ISO14443-4 CID, the IFSC written through the indexer is expected to read
            // back 0.
            Assert.Equal(0, oPal[palI7816p4.Config.IFSC]);
        }

        [Fact]
        public void I7816p4a_ActivatesAndTrimsTheAtr()
        {
            palI7816p4a.Sw oPal = new palI7816p4a.Sw();
            Assert.Equal(Ok, oPal.Init(NewContactReader()));

            byte[] aAtr;
            Assert.Equal(Ok, oPal.ActivateCard(HalContact.Protocol.T1, 0x11, 0x01, out aAtr));
            // The ATR is trimmed to an empty array, and IFSD reads 0.
            Assert.Empty(aAtr);
            int iIfsd;
            Assert.Equal(Ok, oPal.GetConfig(palI7816p4a.Config.IFSD, out iIfsd));
            Assert.Equal(0, iIfsd);
        }

        [Fact]
        public void I14443p4Callback_ForwardsEveryCallAndRefusesAnOverlongReply()
        {
            ManagedCard oCard = new ManagedCard();
            palI14443p4.Callback oPal = new palI14443p4.Callback();
            // Init with 4 caps replies at four bytes, which the overflow check below relies on.
            Assert.Equal(Ok, oPal.Init(oCard, 4));

            // The managed statuses come back unchanged.
            oCard.Result = new Status_t(Error_CompCode.PAL_ISO14443P4, Error_Comm.IO_TIMEOUT);
            // Each of the three calls must return exactly the status the managed layer set, here a
            // timeout error.
            Assert.Equal(oCard.Result, oPal.PresCheck());
            Assert.Equal(oCard.Result, oPal.Deselect());
            Assert.Equal(oCard.Result, oPal.ResetProtocol());
            // Reset to success so that the following calls are not judged against the timeout
            // status.
            oCard.Result = Ok;

            // Config round trip through the native calls.
            Assert.Equal(Ok, oPal.SetConfig(palI14443p4.Config.FWI, 7));
            int iValue;
            // FWI 7 is stored in ManagedCard's dictionary by SetConfig and read back by GetConfig.
            Assert.Equal(Ok, oPal.GetConfig(palI14443p4.Config.FWI, out iValue));
            Assert.Equal(7, iValue);

            // S(PARAMETERS): the managed layer writes into the boxed out-values.
            byte? bF1 = 0, bF2 = 0, bO1 = 0, bO2 = 0;
            // The nullable values are passed by ref and start at 0; after the call they hold the
            // managed layer's 1, 2, 4, 0.
            Assert.Equal(Ok, oPal.phpalI14443p4_SParamFrameFormat((byte)palI14443p4.SParamMode.GET, ref bF1, ref bF2, ref bO1, ref bO2));
            Assert.Equal(new byte?[] { 1, 2, 4, 0 }, new[] { bF1, bF2, bO1, bO2 });
            ushort? wRate1 = 0, wRate2 = 0;
            byte? bOpt = 0;
            // Bit rates work the same way: 0x0100, 0x0400 and framing options 4 come back from the
            // managed layer.
            Assert.Equal(Ok, oPal.phpalI14443p4_SParamBitRates((byte)palI14443p4.SParamMode.GET, ref wRate1, ref wRate2, ref bOpt));
            Assert.Equal(new ushort?[] { 0x0100, 0x0400 }, new[] { wRate1, wRate2 });
            Assert.Equal((byte?)4, bOpt);

            // A reply that fits the 4-byte buffer passes; one byte more is an overflow with no data.
            byte[] aRx;
            oCard.Reply = new byte[] { 1, 2, 3, 4 };
            Assert.Equal(Ok, oPal.Exchange(ExchangeOptions.DEFAULT, new byte[] { 0xAA }, out aRx));
            Assert.Equal(oCard.Reply, aRx);
            oCard.Reply = new byte[] { 1, 2, 3, 4, 5 };
            // Five bytes exceed the four-byte limit by one, giving BUFFER_OVERFLOW under the
            // ISO14443-4 component code and a null receive buffer.
            Assert.Equal(new Status_t(Error_CompCode.PAL_ISO14443P4, Error_Comm.BUFFER_OVERFLOW), oPal.Exchange(ExchangeOptions.DEFAULT, new byte[] { 0xAA }, out aRx));
            Assert.Null(aRx);
            oCard.Reply = null;
            // An empty transmit buffer with a null reply still returns success and a null receive
            // buffer.
            Assert.Equal(Ok, oPal.Exchange(ExchangeOptions.DEFAULT, new byte[0], out aRx));
            Assert.Null(aRx);
        }

        [Fact]
        public void I14443p4aCallback_ForwardsRatsAndPpsAndRefusesAnOverlongAts()
        {
            ManagedCard oCard = new ManagedCard { Ats = new byte[] { 0x03, 0x11, 0x22 } };
            palI14443p4a.Callback oPal = new palI14443p4a.Callback();
            Assert.Equal(Ok, oPal.Init(oCard));

            byte[] aAts;
            // Rats forwards FSDI 8 and CID 3 and returns the three-byte ATS as given.
            Assert.Equal(Ok, oPal.Rats(8, 3, out aAts));
            Assert.Equal(oCard.Ats, aAts);
            Assert.Equal(new byte[] { 8, 3 }, oCard.LastArgs);
            oCard.Result = new Status_t(Error_CompCode.PAL_ISO14443P4A, Error_Comm.PROTOCOL_ERROR);
            // Pps forwards DRI and DSI and returns the managed status unchanged, here a protocol
            // error.
            Assert.Equal(oCard.Result, oPal.Pps(2, 2));
            Assert.Equal(new byte[] { 2, 2 }, oCard.LastArgs);

            // More ATS bytes than Generic's 254-byte buffer holds: refused before anything is
            // written, so nothing is trimmed.
            oCard.Result = Ok;
            oCard.Ats = new byte[255];
            // A non-zero first byte gives the check below its meaning: the returned first byte
            // stays 0, so the card's bytes were not copied.
            oCard.Ats[0] = 0x10;
            Assert.Equal(new Status_t(Error_CompCode.PAL_ISO14443P4A, Error_Comm.BUFFER_OVERFLOW), oPal.Rats(8, 0, out aAts));
            Assert.Equal(254, aAts.Length);
            Assert.Equal(0, aAts[0]);
        }

        private static HalContact.Keolabs NewContactReader()
        {
            // Follows the NewReader pattern, but with a contact HAL whose Init takes no key store
            // argument.
            Bal.MultiSocket oBal = new Bal.MultiSocket();
            Assert.Equal(Ok, oBal.Init());
            HalContact.Keolabs oHal = new HalContact.Keolabs();
            Assert.Equal(Ok, oHal.Init(oBal, 256, 256));
            return oHal;
        }

        /// <summary>
        /// An ISO14443 card layer written in C#: it records what it is given and answers with
        /// the fields below.
        /// </summary>
        private class ManagedCard : palI14443p3a.IPalI14443p3a, palI14443p4.IPalI14443p4, palI14443p4a.IPalI14443p4a
        {
            /// <summary>
            /// Status returned by every ManagedCard method; tests change it to make all forwarded
            /// calls fail or succeed together.
            /// </summary>
            public Status_t Result = new Status_t();
            /// <summary>
            /// LastTx and LastArgs are overwritten on each forwarding call, so tests see only the
            /// latest call's inputs.
            /// </summary>
            public byte[] Reply, Ats, LastTx, LastArgs;
            /// <summary>
            /// Backs SetConfig and GetConfig for the ISO14443-4 config round trip.
            /// </summary>
            private readonly System.Collections.Generic.Dictionary<palI14443p4.Config, ushort> m_Config = new System.Collections.Generic.Dictionary<palI14443p4.Config, ushort>();

            public Status_t Exchange(int wOption, byte[] pTxBuffer, out byte[] pRxBuffer) { LastTx = pTxBuffer; pRxBuffer = Reply; return Result; }

            public Status_t SetProtocol(byte bCidEnable, byte bCid, byte bNadEnable, byte bNad, byte bFwi, byte bFsdi, byte bFsci) { LastArgs = new[] { bCidEnable, bCid, bNadEnable, bNad, bFwi, bFsdi, bFsci }; return Result; }
            public Status_t ResetProtocol() { return Result; }
            public Status_t Deselect() { return Result; }
            public Status_t PresCheck() { return Result; }
            public Status_t SetConfig(palI14443p4.Config wConfig, ushort wValue) { m_Config[wConfig] = wValue; return Result; }
            /// <summary>
            /// TryGetValue leaves pValue at 0 for a config that was never set, and the status is
            /// returned either way.
            /// </summary>
            public Status_t GetConfig(palI14443p4.Config wConfig, out ushort pValue) { m_Config.TryGetValue(wConfig, out pValue); return Result; }
            public Status_t SParamFrameFormat(byte bMode, ref byte pbFramePcd2Picc, ref byte pbFramePicc2Pcd, ref byte pbFramingOptionsPcd2Picc, ref byte pbFramingOptionsPicc2Pcd)
            {
                // These values are written regardless of bMode.
                pbFramePcd2Picc = 1; pbFramePicc2Pcd = 2; pbFramingOptionsPcd2Picc = 4; pbFramingOptionsPicc2Pcd = 0;
                return Result;
            }
            public Status_t SParamBitRates(byte bMode, ref ushort pwBitRatePcd2Picc, ref ushort pwBitRatePicc2Pcd, ref byte pbFramingOptions)
            {
                pwBitRatePcd2Picc = 0x0100; pwBitRatePicc2Pcd = 0x0400; pbFramingOptions = 4;
                return Result;
            }

            public Status_t Rats(byte bFsdi, byte bCid, out byte[] pAts) { LastArgs = new[] { bFsdi, bCid }; pAts = Ats; return Result; }
            public Status_t Pps(byte bDri, byte bDsi) { LastArgs = new[] { bDri, bDsi }; return Result; }
            public Status_t ActivateCard(byte bFsdi, byte bCid, byte bDri, byte bDsi, out byte[] pAts) { LastArgs = new[] { bFsdi, bCid, bDri, bDsi }; pAts = Ats; return Result; }
            public Status_t GetProtocolParams(out byte pCidEnabled, out byte pCid, out byte pNadSupported, out byte pFwi, out byte pFsdi, out byte pFsci)
            {
                pCidEnabled = 1; pCid = 1; pNadSupported = 0; pFwi = 4; pFsdi = 8; pFsci = 2;
                return Result;
            }

            /// <summary>
            /// The ISO14443-3A members answer with null or zero outputs; the tests only use them so
            /// the object can be registered as a 3A layer.
            /// </summary>
            public Status_t RequestA(out byte[] pAtqa) { pAtqa = null; return Result; }
            public Status_t RequestS(out byte[] pAtqs) { pAtqs = null; return Result; }
            public Status_t WakeUpA(out byte[] pAtqa) { pAtqa = null; return Result; }
            public Status_t WakeUpS(out byte[] pAtqs) { pAtqs = null; return Result; }
            public Status_t HaltA() { return Result; }
            public Status_t Anticollision(byte bCascadeLevel, byte[] pUidIn, byte bNvbUidIn, out byte[] pUidOut, out byte pNvbUidOut) { pUidOut = null; pNvbUidOut = 0; return Result; }
            public Status_t Select(byte bCascadeLevel, byte[] pUidIn, out byte pSak) { pSak = 0; return Result; }
            public Status_t ActivateCard(byte[] pUidIn, out byte[] pUidOut, out byte pSak, out byte pMoreCardsAvailable) { pUidOut = null; pSak = 0; pMoreCardsAvailable = 0; return Result; }
            public Status_t GetSerialNo(out byte[] pUidOut) { pUidOut = null; return Result; }
            public Status_t GetConfig(palI14443p3a.Config wConfig, out ushort pValue) { pValue = 0; return Result; }
            public Status_t SetConfig(palI14443p3a.Config wConfig, ushort wValue) { return Result; }
        }
    }
}
