using System;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;
using BraviNor.Bal;

namespace BraviNor.Hal
{
    /// <summary>
    /// Defines a generic MIFARE Reader device interface.
    /// </summary>
    public class Rd710 : Generic
    {
        /// <summary>
        /// The reserve is added to both buffer sizes in Init(Bal.Generic, ...), unless doing so
        /// would go past ushort.MaxValue.
        /// </summary>
        private const int RESERVED_BUFFER_LEN = 8;    // to avoid wrong overflow detection by double protocol processing improveable
        private byte[] m_bTxBuffer;
        private GCHandle m_pTxBuffer;
        private byte[] m_bRxBuffer;
        private GCHandle m_pRxBuffer;
        private readonly DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Configuration source of the Reader IC.
        /// </summary>
        public enum PcscMode
        {
            /// <summary>
            /// Does not care and works as before.
            /// </summary>
            DEFAULT = 0,
            /// <summary>
            /// Forcing the Dynamic and RF Protocol/Bitrate Settings defined up to now to be used by the
            /// Reader Device Driver until the next activation.
            /// </summary>
            DIRECT = 1
        }

        /// <summary>
        /// CSC Reader IC Specific Parameters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            // Public data buffers

            /// <summary>
            /// Id of this component, [RW].
            /// </summary>
            public ushort wId;
            /// <summary>
            /// Pointer to BAL component to be used.
            /// </summary>
            public IntPtr pBalDataParams;
            /// <summary>
            /// Slot number.
            /// </summary>
            public byte bSlotNumber;
            /// <summary>
            /// Storing valid bits information during bit transmit.
            /// </summary>
            public byte bTxLastBits;
            /// <summary>
            /// Pointer to transmit buffer.
            /// </summary>
            public IntPtr pTxBuffer;
            /// <summary>
            /// Size of the transmit buffer.
            /// </summary>
            public ushort wTxBufSize;
            /// <summary>
            /// Length information of the transmit buffer.
            /// </summary>
            public ushort wTxBufLen;
            /// <summary>
            /// Start index for transmit buffer access.
            /// </summary>
            public ushort wTxBufStart;
            /// <summary>
            /// Pointer to receive buffer.
            /// </summary>
            public IntPtr pRxBuffer;
            /// <summary>
            /// Size of the receive buffer.
            /// </summary>
            public ushort wRxBufSize;
            /// <summary>
            /// Length information of the receive buffer.
            /// </summary>
            public ushort wRxBufLen;
            /// <summary>
            /// Start index for receive buffer access.
            /// </summary>
            public ushort wRxBufStartPos;
            /// <summary>
            /// Start index for transmit buffer access.
            /// </summary>
            public ushort wTxBufStartPos;
            /// <summary>
            /// Frame Delay Time for PCD in [us].
            /// </summary>
            public ushort wFdtPc;
            /// <summary>
            /// Save the type of card activated
            /// </summary>
            public byte bCardType;
        }

        /// <summary>
        /// This Function calls the initialization function of the Reader IC Specific Parameters.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Init(IntPtr pDataParams, UInt16 wSizeOfDataParams, IntPtr pBalDataParams, byte bSlotNumber,
            IntPtr pTxBuffer, UInt16 wTxBufSize, IntPtr pRxBuffer, UInt16 wRxBufSize);

        /// <summary>
        /// This command resets the internal state machine of the Reader IC and the attached parameters within the data structure.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_InitReader(IntPtr pDataParams);

        /// <summary>
        /// This command switches Off the wanted LEDs. (Control between high and low nibbles is done on Type JA only)
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_RD_LedOff(IntPtr pDataParams, byte bLeds);

        /// <summary > 
        /// This command switches On the wanted LEDs. (Control between high and low nibbles is done on Type JA only)
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_RD_LedOn(IntPtr pDataParams, byte bLeds);

        /// <summary>
        /// This command creates a reset condition that resembles an chip reset for the device connected to the USB port. 
        /// After the reset the Reader has to be re-connected to the USB port of the PC.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_RD_ResetReader(IntPtr pDataParams);

        /// <summary>
        /// This command restores Reader's default settings
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_RD_ResetFactoryDefaults(IntPtr pDataParams);

        /// <summary>
        /// This command stores the Config Options.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_RD_SetConfigOption(IntPtr pDataParams, byte[] pConfig, byte[] pData, UInt16 wDataLength);

        /// <summary>
        /// This command returns one of the stored settings. 
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_RD_GetConfigOption(IntPtr pDataParams, byte[] pConfig, IntPtr pData, ref ushort wDataLength);

        /// <summary>
        /// This command returns the overall status of LEDs and Buzzer, if these are or will be used by an application. 
        /// Beyond that it provides the overall status of printer if one is attached.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_RD_GetReaderStatus(IntPtr pDataParams, IntPtr pReaderStatus);

        /// <summary>
        /// This command switches the driver mode to take away the main control ability away from the DLL.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_RD_SetPcscMode(IntPtr pDataParams, PcscMode bMode);

        /// <summary>
        /// This command activates the card inserted in the Reader, including the power supply and provides the ATR according to ISO/IEC 7816-3. 
        /// It handles all supported card types.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_CC_Activate(IntPtr pDataParams, IntPtr pAtr, ref UInt16 usAtrLen);

        /// <summary>
        /// This command powers down the card, sets up the power supply and all other necessary parameters and provides the ATR according to ISO/IEC 7816-3.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_CC_ColdReset(IntPtr pDataParams, IntPtr pAtr, ref UInt16 usAtrLen);

        /// <summary>
        /// This command doesn't power down the card, however it triggers a RST on the I/O interface.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_CC_WarmReset(IntPtr pDataParams, IntPtr pAtr, ref UInt16 usAtrLen);

        /// <summary>
        /// This command FIXES the contact state of the clock line to its actual level and stops the clock.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_CC_StopClock(IntPtr pDataParams);

        /// <summary>
        /// This command starts a clock on the previously fixed CLOCK line.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_CC_StartClock(IntPtr pDataParams);

        /// <summary>
        /// This command deactivates the card in the correct sequence and switches off the card's power supply.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_CC_Deactivate(IntPtr pDataParams);

        /// <summary>
        /// This command serves to check the presence of a smart card. The card insertion state is returned.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_CC_PresenceCheck(IntPtr pDataParams, ref byte pCardInserted);

        /// <summary>
        /// This command sends/receives transparent data to/from the card.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_CC_TransmitData(IntPtr pDataParams, byte[] pTxBuffer, UInt16 wTxLength, ref IntPtr ppRxBuffer, ref UInt16 pRxLength);

        /// <summary>
        /// This command executes the PPS exchange according to ISO/IEC7816-3 to switch protocol type and/or to negotiated the communication speed.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_CC_SendPPS(IntPtr pDataParams, byte bOption, byte[] pPPS, IntPtr pRxBuffer);

        /// <summary>
        /// This command formats the key entry for magic authentication. This is used for mifare classic based COS cards.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16
        phhalHw_Rd710_Cmd_KS_FormatKeyEntry(IntPtr pDataParams, UInt16 wKeyNo, UInt16 wNewKeyType);

        /// <summary>
        /// This command pre-stores a key for deciphering and authentication within the Reader. 
        /// This command is used for mifare classic based COS cards.
        /// Key Type supported is Mifare Type keys. Original Master key is not supported.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_KS_SetKey(IntPtr pDataParams, UInt16 wKeyType, UInt16 wKeyNo, UInt16 wKeyVersion, UInt16 wNewKeyVersion, ushort wNewKeyLen, byte[] pNewKey);

        /// <summary>
        /// This command sets a (partial) AES/3DES key into the specified position of the key store.
        /// This shall be used to set PIN code within the key store
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_KS_SetKeyAtPos(IntPtr pDataParams, UInt16 wKeyType, UInt16 wKeyNo, UInt16 wNewKeyVersion, UInt16 wPos, ushort wNewKeyLen, byte[] pNewKey);

        /// <summary>
        /// This sets Reference to KUC value. This is used for mifare classic based COS cards.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_KS_SetKUC(IntPtr pDataParams, UInt16 wKeyNr, UInt16 wRefNrKUC);

        /// <summary>
        /// This command sets a complete entry within the key store.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_KS_SetFullKeyEntry(IntPtr pDataParams, UInt16 wNewKeyType, UInt16 wNrOfKeys, UInt16 wKeyNr, UInt16 wNewRefNoKUC, ushort wSingleKeyLen, byte[] pNewKeys, UInt16[] pNewKeyVersionList);

        /// <summary>
        /// This command returns complete key information from the keystore identified by the key number and key version number.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_KS_GetKeyEntry(IntPtr pDataParams, UInt16 wKeyNr, UInt16 wKeyVersionBufSize, IntPtr wKeyVersion, ref UInt16 wKeyVersionLength, ref UInt16 pKeyType);

        /// <summary>
        /// This command retrieves the values of the specified key and the key type that is stored in the COS
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_KS_GetKey(IntPtr pDataParams, UInt16 wKeyNr, UInt16 wKeyVersion, byte bKeyBufSize, IntPtr pKey, ref UInt16 pKeyType);

        /// <summary>
        /// This affects Key store parameter settings.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_KS_SetConfig(IntPtr pDataParams, UInt16 wConfig, UInt16 wValue);

        /// <summary>
        /// This affects Key store parameter settings.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_KS_SetConfigStr(IntPtr pDataParams, UInt16 wConfig, byte[] pBuffer, UInt16 wBufferLength);

        /// <summary>
        /// This returns Key store parameter settings.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_KS_GetConfig(IntPtr pDataParams, UInt16 wConfig, ref UInt16 pValue);

        /// <summary>
        /// This returns Key store parameter settings.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_KS_GetConfigStr(IntPtr pDataParams, UInt16 wConfig, ref IntPtr ppBuffer, ref UInt16 pBufferLength);

        /// <summary>
        /// Change The KUC.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_KS_ChangeKUC(IntPtr pDataParams, UInt16 wRefNoKUC, uint dwLimit);

        /// <summary>
        /// This returns Key Usage counter. These are used by mifare classic based COS cards.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_KS_GetKUC(IntPtr pDataParams, UInt16 wRefNoKUC, ref uint pdwLimit, ref uint pdwCurVal);

        /// <summary>
        /// This command transmits any mifare classic command to the MF card and handles encryption/decryption on the fly.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        static extern UInt16 phhalHw_Rd710_Cmd_MIFARE_ExchangeRaw(IntPtr pDataParams, UInt16 wOption, byte[] pTxBuffer, UInt16 wTxLength, byte bTxLastBits, ref IntPtr ppRxBuffer, ref UInt16 pRxLength, ref byte pRxLastBits);

        /// <summary>
        /// This command resets the internal state machine of the Reader IC and the attached parameters within the data structure.
        /// </summary>
        public Status_t Cmd_InitReader()
        {
            return (Status_t)phhalHw_Rd710_Cmd_InitReader(m_pDataParams);
        }

        /// <summary>
        /// This command switches Off the wanted LEDs. (Control between high and low nibbles is done on Type JA only)
        /// <param name="bLeds">Specifies the LED/Buzzer number to be switched off</param>
        /// </summary>
        public Status_t Cmd_RD_LedOff(byte bLeds)
        {
            return (Status_t)phhalHw_Rd710_Cmd_RD_LedOff(m_pDataParams, bLeds);
        }

        /// <summary>
        /// This command switches On the wanted LEDs. (Control between high and low nibbles is done on Type JA only)
        /// <param name="bLeds">Specifies the LED/Buzzer number to be switched on</param>
        /// </summary>
        public Status_t Cmd_RD_LedOn(byte bLeds)
        {
            return (Status_t)phhalHw_Rd710_Cmd_RD_LedOn(m_pDataParams, bLeds);
        }

        /// <summary>
        /// This command creates a reset condition that resembles an chip reset for the device connected to the USB port. 
        /// After the reset the Reader has to be re-connected to the USB port of the PC.
        /// </summary>
        public Status_t Cmd_RD_ResetReader()
        {
            return (Status_t)phhalHw_Rd710_Cmd_RD_ResetReader(m_pDataParams);
        }

        /// <summary>
        /// This command restores Reader's default settings
        /// </summary>
        public Status_t Cmd_RD_ResetFactoryDefaults()
        {
            return (Status_t)phhalHw_Rd710_Cmd_RD_ResetFactoryDefaults(m_pDataParams);
        }

        /// <summary>
        /// This command stores the Config Options.
        /// </summary>
        /// <param name="pConfig">BYTE 64 configuration options selector</param>
        /// <param name="pData">The settings to store</param>
        public Status_t Cmd_RD_SetConfigOption(byte[] pConfig, byte[] pData)
        {
            // pData must not be null, since its Length is read, and its length is truncated to
            // ushort.
            return (Status_t)phhalHw_Rd710_Cmd_RD_SetConfigOption(m_pDataParams, pConfig, pData, (ushort)pData.Length);
        }

        /// <summary>
        /// This command returns one of the stored settings. 
        /// </summary>
        /// <param name="pConfig">BYTE 64 configuration options selector</param>
        /// <param name="pData">The setting returned</param>
        public Status_t Cmd_RD_GetConfigOption(byte[] pConfig, out byte[] pData)
        {
            // A 4-byte output buffer is pinned for the native call. After the call the array is
            // trimmed to the length the native side reports, so callers get exactly the bytes
            // written. If the reported length is 0, the result is an empty array.
            pData = new byte[4];
            ushort pDataLen = 0;
            GCHandle pReaderData = GCHandle.Alloc(pData, GCHandleType.Pinned);
            Status_t retvar = (Status_t)phhalHw_Rd710_Cmd_RD_GetConfigOption(m_pDataParams, pConfig, pReaderData.AddrOfPinnedObject(), ref pDataLen);
            // Array.Resize only allocates a new array; it does not move the pinned one. That makes
            // it safe to do before Free, because the native call has already returned.
            Array.Resize(ref pData, pDataLen);
            pReaderData.Free();
            return retvar;
        }

        /// <summary>
        /// This command returns the overall status of LEDs and Buzzer, if these are or will be used by an application. 
        /// Beyond that it provides the overall status of printer if one is attached.
        /// The status is returned in the pReaderStatus parameter as follows:  
        /// Beep-LED | LED 1 | LED 2 | LED 3|LED 4 |Beep-Frequency |Beep - Duration | Printed - Characters
        ///    1     |   1   |   1   |   1  |   1  |     1     |       1     |     4
        /// </summary>
        /// <param name="pReaderStatus">BYTE 9 (of which 8 will be used)- returns reader and PSM definition</param>
        public Status_t Cmd_RD_GetReaderStatus(out byte[] pReaderStatus)
        {
            // Nine bytes are allocated because the status layout in the summary adds up to 8 bytes
            // (1+1+1+1+1+1+1+4 = 11 fields by name, 8 by the documented count), and one extra byte
            // is kept as spare.
            pReaderStatus = new byte[9];
            GCHandle pStatus = GCHandle.Alloc(pReaderStatus, GCHandleType.Pinned);
            Status_t retvar = (Status_t)phhalHw_Rd710_Cmd_RD_GetReaderStatus(m_pDataParams, pStatus.AddrOfPinnedObject());
            pStatus.Free();
            return retvar;
        }

        /// <summary>
        /// This command switches the driver mode to take away the main control ability away from the DLL.
        /// <param name="bMode">PCSCMDFLT or PCSCMODE_DIRECT</param>
        /// </summary>
        public Status_t Cmd_RD_SetPcscMode(PcscMode bMode)
        {
            return (Status_t)phhalHw_Rd710_Cmd_RD_SetPcscMode(m_pDataParams, bMode);
        }

        /// <summary>
        /// This command activates the card inserted in the Reader, including the power supply and provides the ATR according to ISO/IEC 7816-3. 
        /// It handles all supported card types.
        /// </summary>
        /// <param name="pAtr">ATR information</param>
        /// <param name="wAtrLen">Length of the ATR information</param>
        public Status_t Cmd_CC_Activate(out byte[] pAtr, out ushort wAtrLen)
        {
            // The ATR is written into a fixed 32-byte pinned array and then trimmed to the length
            // returned. A length of 0 gives an empty array, not null.
            pAtr = new byte[32];
            wAtrLen = 0;
            GCHandle pData = GCHandle.Alloc(pAtr, GCHandleType.Pinned);
            Status_t retvar = (Status_t)phhalHw_Rd710_Cmd_CC_Activate(m_pDataParams, pData.AddrOfPinnedObject(), ref wAtrLen);
            Array.Resize(ref pAtr, wAtrLen);
            pData.Free();
            return retvar;
        }

        /// <summary>
        /// This command powers down the card, sets up the power supply and all other necessary parameters and provides the ATR according to ISO/IEC 7816-3.
        /// </summary>
        /// <param name="pAtr">ATR information</param>
        /// <param name="wAtrLen">Length of the ATR information</param>
        public Status_t Cmd_CC_ColdReset(out byte[] pAtr, out ushort wAtrLen)
        {
            // This uses the same fixed 32-byte pinned buffer and trim-to-returned-length rule as
            // Cmd_CC_Activate.
            pAtr = new byte[32];
            wAtrLen = 0;
            GCHandle pData = GCHandle.Alloc(pAtr, GCHandleType.Pinned);
            Status_t retvar = (Status_t)phhalHw_Rd710_Cmd_CC_ColdReset(m_pDataParams, pData.AddrOfPinnedObject(), ref wAtrLen);
            Array.Resize(ref pAtr, wAtrLen);
            pData.Free();
            return retvar;
        }

        /// <summary>
        /// This command doesn't power down the card, however it triggers a RST on the I/O interface.
        /// </summary>
        /// <param name="pAtr">ATR information</param>
        /// <param name="wAtrLen">Length of the ATR information</param>
        public Status_t Cmd_CC_WarmReset(out byte[] pAtr, out ushort wAtrLen)
        {
            // This also uses the same fixed 32-byte pinned buffer and trim rule as the other
            // ATR-returning commands.
            pAtr = new byte[32];
            wAtrLen = 0;
            GCHandle pData = GCHandle.Alloc(pAtr, GCHandleType.Pinned);
            Status_t retvar = (Status_t)phhalHw_Rd710_Cmd_CC_WarmReset(m_pDataParams, pData.AddrOfPinnedObject(), ref wAtrLen);
            Array.Resize(ref pAtr, wAtrLen);
            pData.Free();
            return retvar;
        }

        /// <summary>
        /// This command FIXES the contact state of the clock line to its actual level and stops the clock.
        /// </summary>
        public Status_t Cmd_CC_StopClock()
        {
            return (Status_t)phhalHw_Rd710_Cmd_CC_StopClock(m_pDataParams);
        }

        /// <summary>
        /// This command starts a clock on the previously fixed CLOCK line.
        /// </summary>
        public Status_t Cmd_CC_StartClock()
        {
            return (Status_t)phhalHw_Rd710_Cmd_CC_StartClock(m_pDataParams);
        }

        /// <summary>
        /// This command deactivates the card in the correct sequence and switches off the card's power supply.
        /// </summary>
        public Status_t Cmd_CC_Deactivate()
        {
            return (Status_t)phhalHw_Rd710_Cmd_CC_Deactivate(m_pDataParams);
        }

        /// <summary>
        /// This command serves to check the presence of a smart card. The card insertion state is returned.
        /// </summary>
        /// <param name="CardInserted">Insertion state of io-card</param>
        public Status_t Cmd_CC_PresenceCheck(out byte CardInserted)
        {
            // The out value is preset to 0 so it is always assigned, even if the native call fails
            // and writes nothing.
            CardInserted = 0;
            return (Status_t)phhalHw_Rd710_Cmd_CC_PresenceCheck(m_pDataParams, ref CardInserted);
        }

        /// <summary>
        /// This command sends/receives transparent data to/from the card.
        /// </summary>
        /// <param name="pTxBuffer">Buffer holding the data to be exchanged with the card</param>
        /// <param name="pRxBuffer">Buffer filled with bytes returned by the card</param>
        /// <param name="wRxBufferSize">Size of receive buffer in bytes</param>
        public Status_t Cmd_CC_TransmitData(byte[] pTxBuffer, out byte[] pRxBuffer,
            ushort wRxBufferSize)
        {
            // The native side returns a pointer into memory it owns, not into a caller array. The
            // bytes are copied out right away, because that memory can be reused by the next
            // native call.
            IntPtr responseBuffer = IntPtr.Zero;
            ushort bufferLen = 0;
            // pTxBuffer must not be null, since its Length is read. The length is cast to ushort,
            // so anything over 65535 bytes would be truncated.
            Status_t retvar = (Status_t)phhalHw_Rd710_Cmd_CC_TransmitData(m_pDataParams, pTxBuffer, (ushort)pTxBuffer.Length, ref responseBuffer, ref bufferLen);
            // Null is returned, not an empty array, when there is no response pointer or the
            // length is zero. Callers must check for null before using pRxBuffer.
            if (responseBuffer != IntPtr.Zero && bufferLen > 0)
            {
                pRxBuffer = new byte[bufferLen];
                Marshal.Copy(responseBuffer, pRxBuffer, 0, bufferLen);
            }
            else
            {
                pRxBuffer = null;
            }
            return retvar;
        }

        /// <summary>
        /// This command executes the PPS exchange according to ISO/IEC7816-3 to switch protocol type and/or to negotiated the communication speed.
        /// </summary>
        /// <param name="Option">selects whether the PPSS start byte is defined by the PD or PCD</param>
        /// <param name="pPPS">The first to third bytes of the PPS exchange</param>
        /// <param name="pRxBuffer">The card's response to the PPS request as defined in ISO</param>
        public Status_t Cmd_CC_SendPPS(byte Option, byte[] pPPS, out byte[] pRxBuffer)
        {
            // The PPS response is written into a fixed 4-byte pinned array that is never trimmed,
            // so callers always get 4 bytes whatever the card actually sent.
            pRxBuffer = new byte[4];
            GCHandle pData = GCHandle.Alloc(pRxBuffer, GCHandleType.Pinned);
            Status_t retvar = (Status_t)phhalHw_Rd710_Cmd_CC_SendPPS(m_pDataParams, Option, pPPS, pData.AddrOfPinnedObject());
            pData.Free();
            return retvar;
        }

        /// <summary>
        /// This command formats the key entry for magic authentication. This is used for mifare classic based COS cards.
        /// </summary>
        /// <param name="wKeyNo">Key entry number to be formated</param>
        /// <param name="wNewKeyType">type of the Key</param>
        public Status_t Cmd_KS_FormatKeyEntry(ushort wKeyNo, ushort wNewKeyType)
        {
            return (Status_t)phhalHw_Rd710_Cmd_KS_FormatKeyEntry(m_pDataParams, wKeyNo, wNewKeyType);
        }

        /// <summary>
        /// This command pre-stores a key for deciphering and authentication within the Reader. 
        /// This command is used for mifare classic based COS cards.
        /// Key Type supported is Mifare Type keys. Original Master key is not supported.
        /// </summary>
        /// <param name="wKeyType">Type of the key to load</param>
        /// <param name="wKeyNr">Key number of the key to load</param>
        /// <param name="wKeyVersion">Existing key version (for authentication)</param>
        /// <param name="wNewKeyVersion">Update key version</param>
        /// <param name="pNewKey">Key values</param>
        public Status_t Cmd_KS_SetKey(ushort wKeyType, ushort wKeyNr, ushort wKeyVersion, ushort wNewKeyVersion, byte[] pNewKey)
        {
            // pNewKey must not be null; its Length is sent as the key length, cast to ushort.
            return (Status_t)phhalHw_Rd710_Cmd_KS_SetKey(m_pDataParams, wKeyType, wKeyNr, wKeyVersion, wNewKeyVersion, (ushort)pNewKey.Length, pNewKey);
        }

        /// <summary>
        /// This command sets a (partial) AES/3DES key into the specified position of the key store.
        /// This shall be used to set PIN code within the key store
        /// </summary>
        /// <param name="wKeyType">Type of the key to load</param>
        /// <param name="wKeyNr">Key number of the key to load</param>
        /// <param name="wNewKeyVersion">Update key version</param>
        /// <param name="wPos">Position within the key</param>
        /// <param name="pNewKey">Key values</param>
        public Status_t Cmd_KS_SetKeyAtPos(ushort wKeyType, ushort wKeyNr, ushort wNewKeyVersion, ushort wPos, byte[] pNewKey)
        {
            // pNewKey must not be null; its Length becomes the partial key length written at wPos.
            return (Status_t)phhalHw_Rd710_Cmd_KS_SetKeyAtPos(m_pDataParams, wKeyType, wKeyNr, wNewKeyVersion, wPos, (ushort)pNewKey.Length, pNewKey);
        }

        /// <summary>
        /// This sets Reference to KUC value. This is used for mifare classic based COS cards.
        /// </summary>
        /// <param name="wKeyNr">Number of existing AES/DES/MIFARE key to be used by the COS</param>
        /// <param name="wRefNrKUC">Reference number of existing KUC entry in the COS</param>
        public Status_t Cmd_KS_SetKUC(ushort wKeyNr, ushort wRefNrKUC)
        {
            return (Status_t)phhalHw_Rd710_Cmd_KS_SetKUC(m_pDataParams, wKeyNr, wRefNrKUC);
        }

        /// <summary>
        /// This command sets a complete entry within the key store.
        /// </summary>
        /// <param name="wNewKeyType">Type of the new Key</param>
        /// <param name="wNrOfKeys">Number of keys to create (max 8)</param>
        /// <param name="wKeyNr">Key number of last key (used as start key)</param>
        /// <param name="wNewRefNrKUC">new Reference number of new KUC entry in the COS</param>
        /// <param name="wSingleKeyLen">Length of each key in bytes</param>
        /// <param name="pNewKeys">Key values (Key 1, then Key 2)</param>
        /// <param name="pNewKeyVersionList">relative Key versions of each key</param>
        public Status_t Cmd_KS_SetFullKeyEntry(ushort wNrOfKeys, ushort wNewKeyType, ushort wKeyNr, ushort wNewRefNrKUC, ushort wSingleKeyLen, byte[] pNewKeys, ushort[] pNewKeyVersionList)
        {
            // This method takes wNrOfKeys first and wNewKeyType second, while the native signature
            // lists wNewKeyType first and wNrOfKeys second, so the two are reordered here.
            return (Status_t)phhalHw_Rd710_Cmd_KS_SetFullKeyEntry(m_pDataParams, wNewKeyType, wNrOfKeys, wKeyNr, wNewRefNrKUC, wSingleKeyLen, pNewKeys, pNewKeyVersionList);
        }

        /// <summary>
        /// This command returns complete key information (i.e. its key type identifier, key version number, KUC preferred setting) 
        /// from the keystore identified by the key number and key version number.
        /// </summary>
        /// <param name="wKeyNr">Number of key to be returned</param>
        /// <param name="wKeyVersionBufSize">size of the key version buffer provided in bytes</param>
        /// <param name="wKeyVersion">array of buffers to store version buffers (1 buffer per key)</param>
        /// <param name="wKeyVersionLen">Number of key versions found (i.e. indicate how many buffers were used).</param>
        /// <param name="wKeyType">type of the AES/DES key</param>
        public Status_t Cmd_KS_GetKeyEntry(ushort wKeyNr, ushort wKeyVersionBufSize, out ushort[] wKeyVersion, out ushort wKeyVersionLen, out ushort wKeyType)
        {
            // The version array is sized from the caller's count and pinned for the call. Only the
            // first wKeyVersionLen entries are meaningful afterwards; the rest stay 0.
            wKeyVersion = new ushort[(int)wKeyVersionBufSize];
            wKeyVersionLen = 0;
            wKeyType = 0;
            GCHandle pData = GCHandle.Alloc(wKeyVersion, GCHandleType.Pinned);
            Status_t retvar = (Status_t)phhalHw_Rd710_Cmd_KS_GetKeyEntry(m_pDataParams, wKeyNr, wKeyVersionBufSize, pData.AddrOfPinnedObject(), ref wKeyVersionLen, ref wKeyType);
            pData.Free();
            return retvar;
        }

        /// <summary>
        /// This command retrieves the values of the specified key and the key type that is stored in the COS
        /// for future use by other commands (e.g. ISO authentication).
        /// </summary>
        /// <param name="wKeyNo">Key number of the key to be retrieved</param>
        /// <param name="wKeyVersion">Version of the key to be retrieved from the COS</param>
        /// <param name="bKeyBufSize">Length of the key buffer (array) in bytes</param>
        /// <param name="pKey">One general connection key for the AES, DES3 KEY and MIFARE key types</param>
        /// <param name="wKeyType">Type of key received, such as mifare. This is returned from the COS</param>
        public Status_t Cmd_KS_GetKey(ushort wKeyNo, ushort wKeyVersion, byte bKeyBufSize, out byte[] pKey, out ushort wKeyType)
        {
            // The key buffer is sized from bKeyBufSize, so the largest key that can be returned is
            // 255 bytes. The array is not trimmed to the actual key length.
            pKey = new byte[(int)bKeyBufSize];
            wKeyType = 0;
            GCHandle pData = GCHandle.Alloc(pKey, GCHandleType.Pinned);
            Status_t retvar = (Status_t)phhalHw_Rd710_Cmd_KS_GetKey(m_pDataParams, wKeyNo, wKeyVersion, bKeyBufSize, pData.AddrOfPinnedObject(), ref wKeyType);
            pData.Free();
            return retvar;
        }

        /// <summary>
        /// This affects Key store parameter settings.
        /// </summary>
        /// <param name="wConfig">C_TYPE_KEY_DEF_RFU (for future use)</param>
        /// <param name="wValue">C_TYPE_KEY_DEF_RFU (for future use)</param>
        public Status_t Cmd_KS_SetConfig(ushort wConfig, ushort wValue)
        {
            return (Status_t)phhalHw_Rd710_Cmd_KS_SetConfig(m_pDataParams, wConfig, wValue);
        }

        /// <summary>
        /// This affects Key store parameter settings.
        /// </summary>
        /// <param name="wConfig">C_TYPE_KEY_DEF_RFU (for future use)</param>
        /// <param name="pBuffer">C_TYPE_KEY_DEF_RFU </param>
        /// <param name="wBufferLength">C_TYPE_KEY_DEF_RFU</param>
        public Status_t Cmd_KS_SetConfigStr(ushort wConfig, byte[] pBuffer, ushort wBufferLength)
        {
            return (Status_t)phhalHw_Rd710_Cmd_KS_SetConfigStr(m_pDataParams, wConfig, pBuffer, wBufferLength);
        }

        /// <summary>
        /// This returns Key store parameter settings. 
        /// </summary>
        /// <param name="wConfig">C_TYPE_KEY_DEF_RFU (for future use)</param>
        /// <param name="pValue">C_TYPE_KEY_DEF_RFU </param>
        public Status_t Cmd_KS_GetConfig(ushort wConfig, out ushort pValue)
        {
            // pValue is preset to 0 so a failed call still leaves a defined result.
            pValue = 0;
            return (Status_t)phhalHw_Rd710_Cmd_KS_GetConfig(m_pDataParams, wConfig, ref pValue);
        }

        /// <summary>
        /// This returns Key store parameter settings. 
        /// </summary>
        /// <param name="wConfig">C_TYPE_KEY_DEF_RFU (for future use)</param>
        /// <param name="pRxBuffer">C_TYPE_KEY_DEF_RFU</param>
        /// <param name="wRxLength">C_TYPE_KEY_DEF_RFU</param>
        public Status_t Cmd_KS_GetConfigStr(ushort wConfig, out byte[] pRxBuffer, out ushort wRxLength)
        {
            // As with transmit, the returned pointer refers to memory owned by the native side. It
            // is copied immediately, and null is returned when there is no data.
            var responseBuffer = IntPtr.Zero;
            wRxLength = 0;
            Status_t retvar = (Status_t)phhalHw_Rd710_Cmd_KS_GetConfigStr(m_pDataParams, wConfig, ref responseBuffer, ref wRxLength);
            if (responseBuffer != IntPtr.Zero && wRxLength > 0)
            {
                pRxBuffer = new byte[wRxLength];
                Marshal.Copy(responseBuffer, pRxBuffer, 0, wRxLength);
            }
            else
            {
                pRxBuffer = null;
            }
            return retvar;
        }

        /// <summary>
        /// This command updates a KUC with a new preset value.
        /// </summary>
        /// <param name="wRefNoKUC">Reference number of KUC to be modified</param>
        /// <param name="dwLimit">Limit of the Key Usage Counter</param>
        public Status_t Cmd_KS_ChangeKUC(ushort wRefNoKUC, uint dwLimit)
        {
            return (Status_t)phhalHw_Rd710_Cmd_KS_ChangeKUC(m_pDataParams, wRefNoKUC, dwLimit);
        }

        /// <summary>
        /// This command returns the key usage counter (KUC) and its presets that are stored in the COS.
        /// </summary>
        /// <param name="wRefNoKUC">Reference number of the KUC to be returned</param>
        /// <param name="pdwCurVal">Current value of the Key Usage Counter</param>
        /// <param name="pdwLimit">Limit of the Key Usage Counter</param>
        public Status_t Cmd_KS_GetKUC(ushort wRefNoKUC, out uint pdwLimit, out uint pdwCurVal)
        {
            // Both counters are preset to 0 so they are always assigned whatever status the native
            // call returns.
            pdwLimit = 0;
            pdwCurVal = 0;
            return (Status_t)phhalHw_Rd710_Cmd_KS_GetKUC(m_pDataParams, wRefNoKUC, ref pdwLimit, ref pdwCurVal);
        }

        /// <summary>
        /// This command transmits any mifare classic command to the MF card and handles encryption/decryption on the fly.
        /// </summary>
        /// <param name="wOption">Processing option. Please use defines as follows : PH_EXCHANGE_DEFAULT, PH_EXCHANGE_LEAVE_BUFFER_BIT, PH_EXCHANGE_BUFFERED_BIT</param>
        /// <param name="pTxBuffer">Transmit buffer</param>
        /// <param name="bTxLastBits">Valid bits in last transmit byte</param>
        /// <param name="pRxBuffer">Receive buffer</param>
        /// <param name="pRxLastBits">Valid bits in last receive byte</param>
        public Status_t Cmd_MIFARE_ExchangeRaw(int wOption, byte[] pTxBuffer, byte bTxLastBits, out byte[] pRxBuffer, out byte pRxLastBits)
        {
            Status_t statusTmp;
            ushort wRxLength = 0;
            IntPtr ppRxBuffer = IntPtr.Zero;
            pRxLastBits = 0;

            // wOption is an int narrowed to ushort, so only its low 16 bits reach the native call.
            statusTmp = (Status_t)phhalHw_Rd710_Cmd_MIFARE_ExchangeRaw(m_pDataParams, (ushort)wOption, pTxBuffer, (ushort)pTxBuffer.Length, bTxLastBits, ref ppRxBuffer, ref wRxLength, ref pRxLastBits);

            // Here only the length is checked, not the pointer. A non-zero length is trusted to
            // come with a valid pointer, and a zero length gives null.
            if (wRxLength > 0)
            {
                pRxBuffer = new byte[wRxLength];
                Marshal.Copy(ppRxBuffer, pRxBuffer, 0, wRxLength);
            }
            else
            {
                pRxBuffer = null;
            }

            return statusTmp;
        }


        /// <summary>
        /// Places the Reader IC specific parameter-, as well as the communication buffers(Tx-/Rx-Buffer) into the specified data area
        /// </summary>
        /// <param name="pBal">Pointer to BAL component to be used</param>
        /// <param name="bSlotNumber">Slot number</param>
        /// <param name="wTxBufferSize">Size of the transmit buffer</param>
        /// <param name="wRxBufferSize">Size of the receive buffer</param>
        public Status_t Init(Bal.Generic pBal, byte bSlotNumber, int wTxBufferSize, int wRxBufferSize)
        {
            // The buffer sizes handed to the native Init are ushort, so each requested size plus
            // RESERVED_BUFFER_LEN is clamped to ushort.MaxValue instead of being allowed to wrap.
            // For example, 65530 + 8 = 65538 would wrap to 2 as a ushort; the clamp keeps it at
            // 65535. Below the limit the reserve is simply added, so a request of 256 becomes 264.
            if (wTxBufferSize + RESERVED_BUFFER_LEN > ushort.MaxValue)
            {
                wTxBufferSize = ushort.MaxValue;
            }
            else { wTxBufferSize += RESERVED_BUFFER_LEN; }

            // The receive size gets the same clamp-or-add treatment as the transmit size, so both
            // buffers carry the same 8-byte reserve unless they hit the ushort limit.
            if (wRxBufferSize + RESERVED_BUFFER_LEN > ushort.MaxValue)
            {
                wRxBufferSize = ushort.MaxValue;
            }
            else { wRxBufferSize += RESERVED_BUFFER_LEN; }

            // Calling Init again would otherwise leave the earlier pinned buffers pinned for good.
            // The old handles are released before new arrays replace them, so at most one pinned
            // Tx and one pinned Rx buffer belong to this instance at a time.
            if (m_pTxBuffer.IsAllocated)
            {
                m_pTxBuffer.Free();
            }

            if (m_pRxBuffer.IsAllocated)
            {
                m_pRxBuffer.Free();
            }

            // The arrays are kept in fields as well as pinned, because the native layer keeps the
            // addresses passed to Init and uses them in later calls. The arrays must stay
            // allocated and pinned for as long as the native component may use them.
            m_bTxBuffer = new byte[wTxBufferSize];
            m_bRxBuffer = new byte[wRxBufferSize];

            // Pinning keeps the garbage collector from moving the arrays, so the addresses from
            // AddrOfPinnedObject stay valid after this method returns. Each handle is freed only
            // by a later Init or by the finalizer.
            m_pTxBuffer = GCHandle.Alloc(m_bTxBuffer, GCHandleType.Pinned);
            m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
            // The size handed over is the marshalled size of DataParams_t, which is sequential
            // with Pack = 1, so it must match the native structure field for field. The casts to
            // ushort are exact here because both sizes were clamped above.
            return (Status_t)phhalHw_Rd710_Init(m_pDataParams, (ushort)Marshal.SizeOf(typeof(DataParams_t)),
                                         pBal.m_pDataParams, bSlotNumber, m_pTxBuffer.AddrOfPinnedObject(), (ushort)wTxBufferSize,
                                         m_pRxBuffer.AddrOfPinnedObject(), (ushort)wRxBufferSize);
        }

        /// <summary>
        /// Places the Reader IC specific parameter-, as well as the communication buffers(Tx-/Rx-Buffer) into the specified data area
        /// </summary>
        /// <param name="wDataParamSize">sizeof datastructure</param>
        /// <param name="pBal">Pointer to BAL component to be used</param>
        /// <param name="bSlotNumber">Slot number</param>
        /// <param name="wTxBufferSize">Size of the transmit buffer</param>
        /// <param name="m_bTxBuffer">Pass M_bTxBuffer</param>
        /// <param name="wRxBufferSize">Size of the receive buffer</param>
        /// <param name="m_bRxBuffer">Pass M_bRxBuffer</param>
        public Status_t Init(int wDataParamSize, Bal.Generic pBal, byte bSlotNumber,
            int wTxBufferSize, byte[] m_bTxBuffer, int wRxBufferSize, byte[] m_bRxBuffer)
        {
            // This overload pins buffers the caller supplies and passes the caller's sizes
            // unchanged, with no reserve and no clamp. The caller must make sure each size is no
            // larger than its array, and that it fits in a ushort, because the cast truncates
            // silently.
            if (m_pTxBuffer.IsAllocated)
            {
                m_pTxBuffer.Free();
            }

            if (m_pRxBuffer.IsAllocated)
            {
                m_pRxBuffer.Free();
            }

            // GCHandle.Alloc throws if a buffer is null. This happens after the previous handles
            // were freed, so a failure here leaves the instance with no pinned buffers at all.
            m_pTxBuffer = GCHandle.Alloc(m_bTxBuffer, GCHandleType.Pinned);
            m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
            // wDataParamSize is forwarded as given, so the caller is responsible for it matching
            // the native structure size.
            return (Status_t)phhalHw_Rd710_Init(m_pDataParams, (ushort)wDataParamSize,
                                         pBal.m_pDataParams, bSlotNumber, m_pTxBuffer.AddrOfPinnedObject(), (ushort)wTxBufferSize,
                                         m_pRxBuffer.AddrOfPinnedObject(), (ushort)wRxBufferSize);
        }

        public Rd710()
        {
            // A one-element array is used so the structure can be pinned and handed to native code
            // by address. The DataParams property reads and writes this same element, so both
            // sides share one storage.
            m_DataParamsInt = new DataParams_t[1];
            // The handle is kept for the lifetime of the object and is freed only in the
            // finalizer.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// The finalizer releases all three pinned handles. Each is checked with IsAllocated first,
        /// because Init may never have been called.
        /// </summary>
        ~Rd710()
        {
            if (m_pTxBuffer.IsAllocated)
            {
                m_pTxBuffer.Free();
            }

            if (m_pRxBuffer.IsAllocated)
            {
                m_pRxBuffer.Free();
            }

            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }

        public DataParams_t DataParams
        {
            get
            {
                // This returns a copy of the struct, so changing the returned value does not reach
                // native memory; writing back must go through the setter.
                return m_DataParamsInt[0];
            }
            set
            {
                // Assigning here overwrites the pinned element in place, so the native side sees
                // the new values on its next call.
                m_DataParamsInt[0] = value;
            }
        }
    }
}
