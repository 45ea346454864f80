/*
 * Exercises the contact-card HAL wrappers: three reader classes set up over one RdScr2 BAL, the
 * Micropross test commands, and the Callback HAL, which hands each call to a managed IHalContact.
 * FakeReader is that managed reader. It records every call as a string in Calls, keeps the Tx, Atr
 * and config values it is given, and answers with its Status field, so tests can check both how
 * arguments pass and in what order calls arrive.
 */
using System;
using System.Collections.Generic;
using BraviNor;
using BraviNor.HalContact;
using Xunit;

namespace BraviNor.Tests
{
    public class HalContactTests
    {
        [Fact]
        public void ContactReaders_InitActivateExchange()
        {
            Bal.RdScr2 oBal = new Bal.RdScr2();
            oBal.Init(256);
            Keolabs oKeolabs = new Keolabs();
            HalContact.RdScr01 oRdScr01 = new HalContact.RdScr01();
            Micropross oMicropross = new Micropross();
            // All three readers share the one BAL, and a default Status_t is the success value
            // that every assertion compares with.
            Assert.Equal(new Status_t(), oKeolabs.Init(oBal, 261, 261));
            Assert.Equal(new Status_t(), oRdScr01.Init(oBal, 40000, 40000));
            Assert.Equal(new Status_t(), oMicropross.Init(oBal, 261, 261));

            foreach (HalContact.Generic oHal in new HalContact.Generic[] { oKeolabs, oRdScr01, oMicropross })
            {
                byte[] aAtr, aRx;
                Assert.Equal(new Status_t(), oHal.Activate(out aAtr));
                // Activation succeeds but leaves the ATR null, and the exchange below likewise
                // succeeds with a null reply.
                Assert.Null(aAtr);
                Assert.Equal(new Status_t(), oHal.Exchange(0, new byte[] { 0x00, 0xA4, 0x04, 0x00 }, out aRx));
                Assert.Null(aRx);
                // The Keolabs bitrate id is cast to the shared Config type and read through the
                // base-class indexer on each of the three readers; every one reads 0.
                Assert.Equal(0u, oHal[(Config)Keolabs.Config.BITRATE]);
            }
        }

        [Fact]
        public void MicroprossTestFeatures_Marshal()
        {
            Bal.RdScr2 oBal = new Bal.RdScr2();
            oBal.Init(256);
            Micropross oMicropross = new Micropross();
            oMicropross.Init(oBal, 261, 261);

            Assert.Equal(new Status_t(), oMicropross.Cmd_EnableSpy(0xFFFFFFFF, "spy.mpspy", (ushort)Micropross.DateFormat.INTERNAL_CLOCK));
            Assert.Equal(new Status_t(), oMicropross.Cmd_AddToScenario("TCL_SetVcc", "3000"));
            byte[] aRx;
            Assert.Equal(new Status_t(), oMicropross.Cmd_GetRxBuffer(out aRx));
            Assert.Null(aRx);
            int iValid;
            Assert.Equal(new Status_t(), oMicropross.Cmd_CouplerCheckLicense(Micropross.License.LICENSE_I2C, out iValid));
            Assert.Equal(0, iValid);
            // The handler is a lambda that always returns success, and the test object itself is
            // passed as the context argument.
            Assert.Equal(new Status_t(), oMicropross.Cmd_SetBalTimeoutHandler((pContext, bCoupler) => new Status_t(), this));
        }

        [Fact]
        public void CallbackReader_RoundTripsThroughNative()
        {
            FakeReader oFake = new FakeReader();
            Callback oCallback = new Callback();
            // 64 is the receive buffer size; the overflow test below shows that a reply longer
            // than this is refused.
            Assert.Equal(new Status_t(), oCallback.Init(oFake, 64));

            byte[] aRx;
            Assert.Equal(new Status_t(), oCallback.Exchange(2, new byte[] { 0x00, 0xB0 }, out aRx));
            Assert.Equal(new byte[] { 0x90, 0x00 }, aRx);
            // The transmit bytes and the option value 2, logged in Calls, reach the managed reader
            // intact.
            Assert.Equal(new byte[] { 0x00, 0xB0 }, oFake.Tx);
            Assert.Equal(new Status_t(), oCallback.ApplyProtocolSettings(Protocol.T1, new byte[] { 0x3B, 0x00 }));
            Assert.Equal(new byte[] { 0x3B, 0x00 }, oFake.Atr);
            // FakeReader logs the config id as its ushort value, so 0xE000 appears as 57344 in the
            // call log checked below.
            Assert.Equal(new Status_t(), oCallback.SetConfig32((Config)0xE000, 9600));
            uint dwValue;
            Assert.Equal(new Status_t(), oCallback.GetConfig32((Config)0xE000, out dwValue));
            // 9600 comes back only because the fake stores the set value and returns it from
            // GetConfig32, which checks that the value crosses the boundary in both directions.
            Assert.Equal(9600u, dwValue);
            byte[] aAtr;
            Assert.Equal(new Status_t(), oCallback.Activate(out aAtr));
            Assert.Equal(new byte[] { 0x3B, 0x02, 0x14, 0x50 }, aAtr);
            Assert.Equal(new Status_t(), oCallback.Wait(1, 300));
            Assert.Equal(new Status_t(), oCallback.ClockStop(10, 20, 1));
            Assert.Equal(new Status_t(), oCallback.Deactivate());
            Assert.Equal(new Status_t(), oCallback.InitContactReader());
            // Each call appears once and in the order made, which shows that every Callback method
            // reaches its own FakeReader method.
            Assert.Equal(new[] { "Exchange 2", "Apply T1", "Set 57344", "Get 57344", "Activate", "Wait 1 300", "ClockStop 10 20 1", "Deactivate", "Init" }, oFake.Calls);
        }

        [Fact]
        public void CallbackExchange_ReplyOverRxBuffer_GivesBufferOverflow()
        {
            FakeReader oFake = new FakeReader();
            Callback oCallback = new Callback();
            oCallback.Init(oFake, 64);
            byte[] aRx;

            oFake.Reply = new byte[64];
            // A reply exactly as long as the 64-byte buffer passes through whole.
            Assert.Equal(new Status_t(), oCallback.Exchange(0, new byte[1], out aRx));
            Assert.Equal(64, aRx.Length);

            oFake.Reply = new byte[65];
            // One byte over the buffer turns the fake's successful reply into a HAL
            // BUFFER_OVERFLOW, and no partial reply is returned.
            Assert.Equal(new Status_t(Error_CompCode.HAL, Error_Comm.BUFFER_OVERFLOW), oCallback.Exchange(0, new byte[1], out aRx));
            Assert.Null(aRx);

            oFake.Reply = null;
            oFake.Status = new Status_t(Error_CompCode.HAL, Error_Comm.IO_TIMEOUT);
            // A failing status from the managed reader comes back unchanged, with a null reply.
            Assert.Equal(oFake.Status, oCallback.Exchange(0, new byte[1], out aRx));
            Assert.Null(aRx);
        }

        private class FakeReader : IHalContact
        {
            /// <summary>
            /// Every method appends one entry here, worded as the call-log assertion expects.
            /// </summary>
            public List<string> Calls = new List<string>();
            public byte[] Tx, Atr;
            public byte[] Reply = { 0x90, 0x00 };
            public Status_t Status = new Status_t();
            /// <summary>
            /// This one field serves all config ids, so the last SetConfig32 wins whatever id it
            /// was given.
            /// </summary>
            private uint m_dwConfig;

            public Status_t Exchange(int wOption, byte[] pTxBuffer, out byte[] pRxBuffer)
            {
                Calls.Add("Exchange " + wOption);
                Tx = pTxBuffer;
                pRxBuffer = Reply;
                return Status;
            }

            public Status_t ApplyProtocolSettings(Protocol bProtocol, byte[] aAtr = null)
            {
                Calls.Add("Apply " + bProtocol);
                Atr = aAtr;
                return Status;
            }

            public Status_t SetConfig32(Config wConfig, uint wValue)
            {
                Calls.Add("Set " + (ushort)wConfig);
                m_dwConfig = wValue;
                return Status;
            }

            public Status_t GetConfig32(Config wConfig, out uint pValue)
            {
                Calls.Add("Get " + (ushort)wConfig);
                pValue = m_dwConfig;
                return Status;
            }

            public Status_t Wait(byte bUnit, int wTimeout)
            {
                Calls.Add("Wait " + bUnit + " " + wTimeout);
                return Status;
            }

            public Status_t Activate(out byte[] pATRBuffer)
            {
                Calls.Add("Activate");
                // A fixed four-byte ATR lets Activate be checked by content after it crosses the
                // native boundary.
                pATRBuffer = new byte[] { 0x3B, 0x02, 0x14, 0x50 };
                return Status;
            }

            public Status_t Deactivate()
            {
                Calls.Add("Deactivate");
                return Status;
            }

            public Status_t ClockStop(ushort wTgClockCount, ushort wThClockCount, uint dwPinState)
            {
                Calls.Add("ClockStop " + wTgClockCount + " " + wThClockCount + " " + dwPinState);
                return Status;
            }

            public Status_t InitContactReader()
            {
                Calls.Add("Init");
                return Status;
            }
        }
    }
}
