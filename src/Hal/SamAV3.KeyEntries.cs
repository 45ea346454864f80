using System;
using System.Runtime.InteropServices;

namespace BraviNor.Hal {
  /// <summary>
  /// Class for handling SAM of Type AV3.<br/>
  /// note: This classes main purpose is to calculate and transfer
  ///       APDU commands from the host to the SAM.<br/>
  ///       Be aware, NOT to use any of those commands in another instance
  ///       of this class or related classes!<br/>
  ///       You can use those functions inside this project either without any restriction.
  /// </summary>
  public partial class SamAV3 : Hal.Generic {
    /// <summary>
    /// ISO/IEC 14443 Type A - Activates a PICC in the field or wake up already activated PICC.<br/>
    /// </summary><remarks>
    /// note: Before calling this function RC663 must have been set up to transmit
    ///       REQA or WUPA.
    /// </remarks><param name="aUid">It will hold all UID bytes of the PICC activated.
    /// </param><returns>
    /// Status success (Error_Gen.SUCCESS) if a PICC is activated.<br/>
    /// Status success with chaining (Error_Gen.SUCCESS_CHAINING) if a 7-Byte PICC is activated.<br/>
    /// Otherwise ObsariaRdLib error code.
    /// </returns>
    public Status_t Cmd_X_ISO14443_3_ActivateWakeUp(byte[] aUid) {
      // A null aUid is passed with length 0.
      return (Status_t)phhalHw_SamAV3_Cmd_X_ISO14443_3_ActivateWakeUp (ref m_DataParamsInt[0], aUid, (byte)((aUid == null) ? 0 : aUid.Length));
    }

    /// <summary>
    /// ISO/IEC 14443 Type A - Puts activated PICC into idle state.
    /// </summary><remarks>
    /// note: Before calling this function RC663 must have been set up
    ///       to transmit ISO 14443A protocol data.
    /// </remarks><returns>
    /// Status success (Error_Gen.SUCCESS) if a PICC is activated.<br/>
    /// Otherwise ObsariaRdLib error code.
    /// </returns>
    public Status_t Cmd_X_ISO14443_3_HaltA() {
      return (Status_t)phhalHw_SamAV3_Cmd_X_ISO14443_3_HaltA (ref m_DataParamsInt[0]);
    }

    /// <summary>
    /// ISO/IEC 14443 Type A - Tag exchange in the cryptography less communication.
    /// </summary><remarks>
    /// note: Before calling this function RC663 must have been set up 
    ///       to transmit ISO 14443A protocol data.
    /// </remarks><param name="aTxBuffer">It holds the data to be transmitted.</param>
    /// <param name="bTxBitLen">Valid bit length of the data to be transmitted.<br/>
    /// For most protocols this value should be at maximum (8*number of bytes in <i>aTxBuffer</i>).</param>
    /// <param name="aRxBuffer">It returns the data received.</param>
    /// <param name="bRxBitLen">Valid bit length of the data received.<br/>
    /// For most protocols this value should be at maximum (8*number of bytes in <i>aRxBuffer</i>).</param><returns>
    /// Status success (Error_Gen.SUCCESS) if operation was successful.<br/>
    /// Otherwise ObsariaRdLib error code.
    /// </returns>
    public Status_t Cmd_X_ISO14443_3_TransparentExchange(
      byte[] aTxBuffer,
      byte bTxBitLen,
      out byte[] aRxBuffer,
      out byte bRxBitLen
    ) {
      Status_t statusTmp;
      UInt16 wRxBufferSize = 0;
      IntPtr pRxBuffer = IntPtr.Zero;

      bRxBitLen = 0x00;

      ref DataParams_t p = ref m_DataParamsInt[0];
      statusTmp = (Status_t)phhalHw_SamAV3_Cmd_X_ISO14443_3_TransparentExchange(
        ref p,
        aTxBuffer,
        (byte)((aTxBuffer == null) ? 0 : aTxBuffer.Length),
        bTxBitLen,
        ref pRxBuffer,
        ref wRxBufferSize,
        ref bRxBitLen
      );

      // MarshalCopy returns null unless the status is one of the success codes it accepts and at
      // least one byte came back. A partial last byte (SUCCESS_INCOMPLETE_BYTE) still yields data;
      // bRxBitLen then tells how many bits of it count.
      aRxBuffer = MarshalCopy(statusTmp, pRxBuffer, wRxBufferSize);
      return statusTmp;
    }

    /// <summary>
    /// ISO/IEC 14443 Type A - Activates a T4T PICC.
    /// </summary><remarks>
    /// note: Before calling this function RC663 must have been set up to transmit
    ///       ISO 14443A protocol data.
    ///       <br/><br/>
    ///       Since the bit rate capability is not coded within the ATS Ack response
    ///       of the SAM, the data transfer rate selection at all has js to be done
    ///       by the host (main controller):<br/>
    ///       The default value is 106 kBit/s in either direction.
    ///       A PPS request is sent separately in case the user wishes to change this
    ///       rate (106, 212, 424 or 848 kBit/s). The bit rate the user wants select
    ///       automatically sets the corresponding values for the parameters
    ///       <i>bDriIn</i> and <i>bDsiIn</i>.
    ///       Note that both the parameters bDriIn and bDsiIn have a value domain of
    ///       {0kBit/s, 106kBit/s, 212kBit/s, 424kBit/s, 848kBit/s}.
    ///       <br/><br/>
    ///       Note also that according to the standard and although it is allowed through
    ///       setting its value domain the value 0kBit/s shall not be used for DRI and DSI
    ///       parameter settings!
    /// </remarks><param name="bCidIn">Logical number set by the user, if caller is
    /// interested in creating a Card ID (values 1-14).</param>
    /// <param name="bDsiIn">Data transfer rate PICC to reader.<br/>
    /// {0kBit/s, 106kBit/s, 212kBit/s, 424kBit/s, 848kBit/s}</param>
    /// <param name="bDriIn">Data transfer rate reader to PICC.<br/>
    /// {0kBit/s, 106kBit/s, 212kBit/s, 424kBit/s, 848kBit/s}</param>
    /// <param name="bCidOut">Logical number of the Card ID assigned by the PCD.<br/>
    /// Otherwise 0 value.</param>
    /// <param name="bDsiOut">Data transfer rate PICC to reader.<br/>
    /// {0kBit/s, 106kBit/s, 212kBit/s, 424kBit/s, 848kBit/s}</param>
    /// <param name="bDriOut">Data transfer rate reader to PICC.<br/>
    /// {0kBit/s, 106kBit/s, 212kBit/s, 424kBit/s, 848kBit/s}</param>
    /// <param name="aAts">It will hold all ATS bytes (maximum 256 Byte).</param><returns>
    /// Status success (Error_Gen.SUCCESS) if operation was successful.<br/>
    /// Otherwise ObsariaRdLib error code.</returns>
    public Status_t Cmd_X_ISO14443_4_RATS_PPS(
      byte bCidIn,
      byte bDsiIn,
      byte bDriIn,

      out byte bCidOut,
      out byte bDsiOut,
      out byte bDriOut,
      out byte[] aAts
    ) {
      // The buffer is sized for the largest ATS. On success it is cut to aAts[0], the ATS length
      // byte, which counts itself. On failure the caller gets null, and the CID, DSI and DRI
      // outputs stay 0 unless the call set them.
      aAts = new byte[256];
      bCidOut = 0x00;
      bDsiOut = 0x00;
      bDriOut = 0x00;

      Status_t status = (Status_t)phhalHw_SamAV3_Cmd_X_ISO14443_4_RATS_PPS (
        ref m_DataParamsInt[0],
        bCidIn,
        bDsiIn, bDriIn,
        ref bCidOut, ref bDsiOut, ref bDriOut,
        aAts
      );

      // Array.Resize with a first byte of 0 leaves an empty array, not null.
      if (status.Equals(Error_Gen.SUCCESS)) Array.Resize<byte>(ref aAts, aAts[0]);
      else aAts = null;

      return status;
    }

    /// <summary>
    /// ISO/IEC 14443 Type A - Initializes SAM ISO 14443 T4T stack.
    /// </summary><remarks>
    /// note: This function sets up memory to be used for further communication.
    /// </remarks><param name="bCid">Card ID (valid values 1-14).</param>
    /// <param name="bDri">Data transfer rate reader to PICC.<br/>
    /// {0kBit/s, 106kBit/s, 212kBit/s, 424kBit/s, 848kBit/s}</param>
    /// <param name="bDsi">Data transfer rate PICC to reader.<br/>
    /// {0kBit/s, 106kBit/s, 212kBit/s, 424kBit/s, 848kBit/s}</param>
    /// <param name="bFwi">Frame wait time integer.<br/>
    /// FWI defines the maximum PCD-PICC frame delay.<br/>
    /// Valid range {0..8}; otherwise, or if Null, will be used default 4 (value).</param>
    /// <param name="bFsci">Frame size card integer.<br/>
    /// Valid range {0..8}; otherwise, or if Null, will be used default 8.<br/>
    /// FSC is used to code the maximum EMD frame size which can be
    /// received by the PICC. The PCD can initiate a PPS command.<br/>
    /// If the maximum frame size of the PCD is already known, there is no need for the PCD to initiate PPS unless PPS is needed to select baud-rates.</param><returns>
    /// Status success (Error_Gen.SUCCESS) if operation was successful.<br/>
    /// If default values are used success with Info (?, Info_FWI_Default
    /// or Info_FSCI_Default or Info_FWI_FSCI_Default) will be set.<br/>
    /// Otherwise ObsariaRdLib error code.</returns>
    public Status_t Cmd_X_ISO14443_4_Init(byte bCid, byte bDri, byte bDsi, byte bFwi, byte bFsci) {
      return (Status_t)phhalHw_SamAV3_Cmd_X_ISO14443_4_Init (ref m_DataParamsInt[0], bCid, bDri, bDsi, bFwi, bFsci);
    }

    /// <summary>
    /// ISO/IEC 14443 Type A - Excanges data with PICC.
    /// </summary><remarks>
    /// note: Command supports chaining (framing at lower level)
    ///       on both the transmission as well as reception.
    ///       <br/><br/>
    /// note: Before this function SAM must have been initialized, e.g. by calling
    ///       Cmd_X_ISO14443_4_Init() and the RC663 must have been set
    ///       up to transmit ISO 14443A protocol data (Config.Mode.ISO14443P4A).
    /// </remarks><param name="wOption">Component Pre-processing options.<br/>
    /// No bits have the same meaning for transmitting and receiving operations.</param>
    /// <param name="aAppDataIn">It holds the data to be transmitted.</param>
    /// <param name="aAppDataOut">It returns the data received.</param>
    /// <returns>Status success (Error_Gen.SUCCESS) if PICC returns OK.<br/>
    /// Otherwise ObsariaRdLib error code.
    /// or if PICC returns NOT OK error the status is a combination of the ObsariaRdLib error code (higher byte) and the PICC error code (lower byte).</returns>
    public Status_t Cmd_X_ISO14443_4_Exchange(ushort wOption, byte[] aAppDataIn, out byte[] aAppDataOut) {
      ushort wAppDataOut = 0x00;
      IntPtr pAppDataOut = IntPtr.Zero;

      ref DataParams_t p = ref m_DataParamsInt[0];
      Status_t status = (Status_t)phhalHw_SamAV3_Cmd_X_ISO14443_4_Exchange (
        ref p,
        wOption,
        aAppDataIn, (byte)((aAppDataIn == null) ? 0 : aAppDataIn.Length),
        ref pAppDataOut, ref wAppDataOut
      );

      // The received bytes are copied into a managed array before returning. pAppDataOut points
      // into memory held by the native layer.
      aAppDataOut = MarshalCopy(status, pAppDataOut, wAppDataOut);
      return status;
    }

    /// <summary>
    /// ISO/IEC 14443 Type A - Performs ISO 14443-4 PICC presence check command<br/>
    /// </summary><remarks>
    /// note: The command sends an empty PCB after the card is activated using "Cmd_ISO14443_4_015693_Activate" function.<br/>
    ///       The number of attempts and the initial guard time depends on the initial FWT value used.
    /// note: Before testing presence check should be done within the delay given by SFGT plus delta SFDT!<br/>
    /// note: If SFGI is equals 0, GuardTime parameter value is used as final guard time otherwise if GuardTime
    ///       parameter value is equals 0, SFGT value is used as final guard time. If GuardTime parameter
    ///       value is not equals 0 and SFGI is not equals 0, GuardTime parameter value is used as final guard
    ///       time. 
    /// note: Before this function SAM must have been initialized, e.g. by calling
    ///       Cmd_X_ISO14443_4_Init() and the RC663 must have been set
    ///       up to transmit ISO 14443A protocol data (Config.Mode.ISO14443P4A.
    /// </remarks><returns>
    /// Status success (Error_Gen.SUCCESS) if PICC returns an ACK.<br/>
    /// Otherwise ObsariaRdLib error code.<br/>
    /// or if PICC returns NOT OK error the status is a combination of the ObsariaRdLib error code (higher byte) and the PICC error code (lower byte)
    /// </returns>
    public Status_t Cmd_X_ISO14443_4_PresenceCheck() {
      return (Status_t)phhalHw_SamAV3_Cmd_X_ISO14443_4_PresenceCheck (ref m_DataParamsInt[0]);
    }

    /// <summary>
    /// ISO/IEC 14443 Type A - Deselects activated PICC.
    /// </summary><remarks>
    /// note: Currently the SAM is not taking any response. So whether DESELECT has succeeded is updated in the global status of the SAM.
    /// </remarks><param name="bFreeCid">TRUE : To free CID resource.<br/>
    /// FALSE: To keep CID resource to use it later.</param>
    /// <returns>
    /// Status success (Error_Gen.SUCCESS) if PICC returns OK.<br/>
    /// Otherwise ObsariaRdLib error code.
    /// </returns>
    public Status_t Cmd_X_ISO14443_4_Deselect(byte bFreeCid) {
      return (Status_t)phhalHw_SamAV3_Cmd_X_ISO14443_4_Deselect (ref m_DataParamsInt[0], bFreeCid);
    }

    /// <summary>
    /// ISO/IEC 14443 Type A - Frees the Card ID from the CIDManager.
    /// </summary><remarks>
    /// This command will free the Card ID from the CIDManager, through which the star will be removed.<br/>
    /// This can be used later for the new activation.
    /// </remarks><param name="aCid">List of Card ID's.</param><returns>
    /// Status success (Error_Gen.SUCCESS) if operation was successful.<br/>
    /// Otherwise ObsariaRdLib error code.
    /// </returns>
    public Status_t Cmd_X_ISO14443_4_FreeCid(byte[] aCid) {
      // Each byte of aCid is one Card ID. A null or empty list is passed with length 0.
      return (Status_t)phhalHw_SamAV3_Cmd_X_ISO14443_4_FreeCid (ref m_DataParamsInt[0], aCid, (byte)((aCid == null) ? 0 : aCid.Length));
    }

    /// <summary>
    /// ISO/IEC 14443 Type A - Checks the response of the SAM AV3.
    /// </summary><remarks>
    /// This function detects whether SAM AV3 is in T==0 or T==1 Protocol mode and accordingly
    /// checks the response before updating the mode information.
    /// </remarks><returns>
    /// Status success (Error_Gen.SUCCESS) if operation was successful.<br/>
    /// Otherwise ObsariaRdLib error code.
    /// </returns>
    public Status_t DetectMode() {
      return (Status_t)phhalHw_SamAV3_DetectMode (ref m_DataParamsInt[0]);
    }

    /// <summary>
    /// Unlike the other commands, this one passes m_pDataParams rather than m_DataParamsInt[0]. It
    /// also copies the response whatever the status is, so aRxBuffer can be filled even when the
    /// status is an error.
    /// </summary>
    public Status_t Cmd_SAM_AV3_7816Exchange(int wOption, byte[] aTxBuffer, out byte[] aRxBuffer) {
      ushort wRxBufferLen = 0;
      IntPtr pRxBuffer = IntPtr.Zero;

      Status_t statusTmp = (Status_t)phhalHw_SamAV3_Cmd_7816Exchange (
        m_pDataParams,
        (ushort)wOption,
        aTxBuffer, (ushort)((aTxBuffer == null) ? 0 : aTxBuffer.Length),
        ref pRxBuffer, ref wRxBufferLen
      );

      // A null pointer or a zero length gives a null aRxBuffer, never an empty array.
      if (pRxBuffer != IntPtr.Zero && wRxBufferLen > 0) {
        aRxBuffer = new byte[wRxBufferLen];
        Marshal.Copy(pRxBuffer, aRxBuffer, 0, wRxBufferLen);
      } else {
        aRxBuffer = null;
      }

      return statusTmp;
    }


    public Status_t SetConfig(Config wConfig, Int32 wValue) {
      // Widens this class's Config to the base Hal.Config. The numeric values must line up for the
      // cast to mean the same setting.
      return base.SetConfig ((Hal.Config)wConfig, wValue);
    }
    public Status_t GetConfig(Config wConfig, out Int32 wValue) {
      return base.GetConfig ((Hal.Config)wConfig, out wValue);
    }


    /// <summary>
    /// Copies native response data into a managed array. Only the success statuses listed below
    /// count. Any other status, a length of 0 or a null pointer returns null, so callers must
    /// handle null even on success.
    /// </summary>
    private Byte[] MarshalCopy(Status_t oStatus, IntPtr pBuffer, Int32 dwLength) {
      if ((
        oStatus.Equals(Error_Gen.SUCCESS) ||
        oStatus.Equals(Error_Gen.SUCCESS_CHAINING) ||
        oStatus.Equals(Error_Gen.SUCCESS_INCOMPLETE_BYTE) ||
        oStatus.Equals(new Status_t(Error_CompCode.HAL, Error.OK_CHAINING_ACTIVE))
      ) && dwLength > 0) {
        Byte[] aCopy = null;
        // A zero pointer with a positive length also gives null, so callers cannot tell it apart
        // from an empty response.
        if (pBuffer != IntPtr.Zero) {
          aCopy = new Byte[dwLength];
          Marshal.Copy(pBuffer, aCopy, 0, dwLength);
        }
        return aCopy;
      } else return null;
    }

    /// <summary>
    /// DESFire EV2/EV3 KUC entry.
    /// </summary>
    public class KucEntry {
      /// <summary>
      /// maximum number of (free) bytes of the key usage counter
      /// </summary>
      public uint Limit;

      /// <summary>
      /// Number of the AES128 key to change the key used for overwriting the limit (more secure)
      /// </summary>
      public byte KeyNoCKUC;
      /// <summary>
      /// Version of the AES128 key to change the key used for overwriting the limit (more secure)
      /// </summary>
      public byte KeyVCKUC;

      /// <summary>
      /// use by the function GetKeyUsageCounterEntry to retrieve information
      /// </summary>
      public uint Value;

      /// <summary>
      /// The defaults are Limit UInt32.MaxValue and KeyNoCKUC 254. The Value field stays 0.
      /// </summary>
      public KucEntry() {
        Limit = UInt32.MaxValue;
        KeyNoCKUC = 254;
        KeyVCKUC = 0;
      }
      /// <summary>
      /// Reads the 10-byte layout: Limit in little-endian order at 0..3, KeyNoCKUC at 4, KeyVCKUC
      /// at 5, and Value in little-endian order at 6..9. For example, bytes 10 27 00 00 give Limit
      /// 10000. A null or shorter array leaves every field 0, not at the defaults of the
      /// parameterless constructor.
      /// </summary>
      public KucEntry(byte[] aKuc) {
        if (aKuc == null) return;
        if (aKuc.Length < 10) return;

        Limit = (UInt32)((aKuc[3] << 24) | (aKuc[2] << 16) | (aKuc[1] << 8) | aKuc[0]);
        KeyNoCKUC = aKuc[4];
        KeyVCKUC = aKuc[5];
        Value = (UInt32)((aKuc[9] << 24) | (aKuc[8] <<16) | (aKuc[7] << 8) | aKuc[6]);
      }

      /// <summary>
      /// Writes only the 6 configurable bytes, in the same little-endian order as the reader. Value
      /// is read back from the SAM but is never sent, so a round trip drops it.
      /// </summary>
      public byte[] ToByteArray() {
        byte[] aKuc = new byte[6];

        aKuc[0] = (byte)(Limit);
        aKuc[1] = (byte)(Limit >> 8);
        aKuc[2] = (byte)(Limit >> 16);
        aKuc[3] = (byte)(Limit >> 24);
        aKuc[4] = KeyNoCKUC;
        aKuc[5] = KeyVCKUC;

        return aKuc;
      }
    }

    /// <summary>
    /// Holds one key entry: up to three key slots with their versions, the DF binding, the change,
    /// usage and access key references, and the SET and ExtSET option words.
    /// </summary>
    public class KeyEntry {
      public Byte[] KeyA;
      public Byte[] KeyB;
      public Byte[] KeyC;
      public Byte[] DF_AID;
      public byte DF_KeyNo;
      public byte KeyNoCEK;
      public byte KeyVCEK;
      public byte RefNoKUC;
      public Set SET;
      public byte VersionA;
      public byte VersionB;
      public byte VersionC;
      public ExtSet ExtSET;
      public byte KeyNoAEK;
      public byte KeyVAEK;

      /// <summary>
      /// DF_AID is allocated but the key arrays stay null. ToByteArray on this instance throws
      /// until KeyA, KeyB and KeyC are set to match SET.KeyType.
      /// </summary>
      public KeyEntry() {
        SET = new Set();
        ExtSET = new ExtSet();
        DF_AID = new Byte[3];

        RefNoKUC = 255;
        KeyNoCEK = 254;
        KeyNoAEK = 254;
      }
      /// <summary>
      /// Sizes the key slots from the key type: one 48-byte key for AES_256, two 24-byte keys for
      /// AES_192 or three-key 3DES, and three 16-byte keys otherwise. Versions for slots that do
      /// not exist are forced to 0.
      /// </summary>
      public KeyEntry(KeyType eKeyType, SamAV3.KeyEntry.KeyClass eKeyClass, bool boIsRamKey = false) {
        SET = new Set();
        SET.KeyType = eKeyType;
        ExtSET = new ExtSet();
        ExtSET.KeyClass = eKeyClass;
        // Host-class keys always get the AuthKey flag set in SET.
        if (eKeyClass.Equals(SamAV3.KeyEntry.KeyClass.HOST)) SET.AuthKey = true;
        VersionA = 0x00;
        // Non-RAM entries start with versions 0, 1 and 2 for A, B and C. RAM entries start with
        // all versions at 0.
        VersionB = (byte)(boIsRamKey ? 0x00 : 0x01);
        VersionC = (byte)(boIsRamKey ? 0x00 : 0x02);

        if(eKeyType.Equals(SamAV3.KeyEntry.KeyType.AES_256)) {
          KeyA = new Byte[1*48];
          VersionB = VersionC = 0x00;
        } else if(SET.KeyType.Equals(SamAV3.KeyEntry.KeyType.AES_192) || SET.KeyType.Equals(SamAV3.KeyEntry.KeyType.THREE_KEY_TRIPLE_DES)) {
          KeyA = new Byte[1*24];
          KeyB = new Byte[1*24];
          VersionC = 0x00;
        } else {
          KeyA = new Byte[1*16];
          KeyB = new Byte[1*16];
          KeyC = new Byte[1*16];
        }

        DF_AID = new Byte[3];

        RefNoKUC = 255;
        KeyNoCEK = 254;
        KeyNoAEK = 254;
      }
      /// <summary>
      /// Parses a key-info response. SET and ExtSET are located from the end of the buffer, and the
      /// other fields are read from the front.
      /// </summary>
      public KeyEntry(byte[] aKeyInfoBuffer, bool boIsAV3, bool boIsRamKey = false) {
        byte bOffset = 0x00;

        SET = new Set();
        // For AV3, SET is the 2 bytes at Length-6 and ExtSET the 2 bytes at Length-4, both low
        // byte first. Otherwise SET sits at Length-3 and ExtSET is one byte at Length-1. Example:
        // a 16-byte AV3 buffer has SET at 10..11 and ExtSET at 12..13.
        bOffset = (byte)(boIsAV3 ? aKeyInfoBuffer.Length - 6 : aKeyInfoBuffer.Length - 3);
        // SET must be decoded before the key arrays are sized, because the size depends on
        // SET.KeyType.
        SET = (Set)((aKeyInfoBuffer[bOffset + 1] << 8) | (aKeyInfoBuffer[bOffset]));

        ExtSET = new ExtSet();
        bOffset = (byte)(boIsAV3 ? aKeyInfoBuffer.Length - 4 : aKeyInfoBuffer.Length - 1);
        ExtSET = (ExtSet)((boIsAV3 ? (aKeyInfoBuffer[bOffset + 1] << 8) : 0) | (aKeyInfoBuffer[bOffset]));

        DF_AID = new Byte[3];

        if (SET.KeyType.Equals(SamAV3.KeyEntry.KeyType.AES_256))
          KeyA = new Byte[1*48];
        else if(SET.KeyType.Equals(SamAV3.KeyEntry.KeyType.AES_192) || SET.KeyType.Equals(SamAV3.KeyEntry.KeyType.THREE_KEY_TRIPLE_DES)) {
          KeyA = new Byte[1*24];
          KeyB = new Byte[1*24];
        } else {
          KeyA = new Byte[1*16];
          KeyB = new Byte[1*16];
          KeyC = new Byte[1*16];
        }

        // Non-RAM layout: 2 or 3 version bytes, then DF_AID (3 bytes), then DF_KeyNo. The third
        // version byte is present only for key types with three key slots.
        if(!boIsRamKey) {
          bOffset = 0x00;
          VersionA = aKeyInfoBuffer[bOffset++];
          VersionB = aKeyInfoBuffer[bOffset++];
          if (!SET.KeyType.Equals(SamAV3.KeyEntry.KeyType.AES_256) && !SET.KeyType.Equals(SamAV3.KeyEntry.KeyType.AES_192) && !SET.KeyType.Equals(SamAV3.KeyEntry.KeyType.THREE_KEY_TRIPLE_DES)) VersionC = aKeyInfoBuffer[bOffset++];
          Array.Copy(aKeyInfoBuffer, bOffset, DF_AID, 0x00, 3);
          bOffset += 3;
          DF_KeyNo = aKeyInfoBuffer[bOffset++];
        }

        // RAM keys have no version or DF fields, so parsing restarts at 0 with KeyNoCEK.
        if(boIsRamKey) bOffset = 0x00;
        KeyNoCEK = aKeyInfoBuffer[bOffset++];
        KeyVCEK = aKeyInfoBuffer[bOffset++];
        RefNoKUC = aKeyInfoBuffer[bOffset++];

        // Skips the 4 bytes of SET and ExtSET, already read above, to reach KeyNoAEK and KeyVAEK.
        // Example for AV3 non-RAM with 3 versions: CEK at 7, VCEK at 8, KUC at 9, AEK at 14, VAEK
        // at 15.
        if(boIsAV3) {
          bOffset += 4;
          KeyNoAEK = aKeyInfoBuffer[bOffset++];
          KeyVAEK = aKeyInfoBuffer[bOffset++];
        }
      }

      /// <summary>
      /// Layout: key bytes 0..47, DF_AID 48..50, DF_KeyNo 51, KeyNoCEK 52, KeyVCEK 53, RefNoKUC 54,
      /// SET 55..56, versions 57..59, ExtSET low byte 60. AV3 adds the ExtSET high byte at 61,
      /// KeyNoAEK at 62 and KeyVAEK at 63, for 64 bytes in total; otherwise the result is 61 bytes.
      /// </summary>
      public byte[] ToByteArray(bool boIsAV3) {
        byte bOffset = 0x00;
        byte[] aKeyInfoBuffer = new Byte[boIsAV3 ? 64 : 61];

        // The key arrays must be at least as long as the copy for the current SET.KeyType, or
        // Array.Copy throws. Unused key bytes stay 0.
        if (SET.KeyType.Equals(SamAV3.KeyEntry.KeyType.AES_256))
          Array.Copy(KeyA, 0x00, aKeyInfoBuffer, 0x00, 48);
        else if(SET.KeyType.Equals(SamAV3.KeyEntry.KeyType.AES_192) || SET.KeyType.Equals(SamAV3.KeyEntry.KeyType.THREE_KEY_TRIPLE_DES)) {
          Array.Copy(KeyA, 0x00, aKeyInfoBuffer, 0x00, 24);
          Array.Copy(KeyB, 0x00, aKeyInfoBuffer, 24, 24);
        } else {
          Array.Copy(KeyA, 0x00, aKeyInfoBuffer, 0x00, 16);
          Array.Copy(KeyB, 0x00, aKeyInfoBuffer, 16, 16);
          Array.Copy(KeyC, 0x00, aKeyInfoBuffer, 32, 16);
        }

        bOffset = 48;
        Array.Copy(DF_AID, 0x00, aKeyInfoBuffer, bOffset, 3);
        bOffset += 3;
        aKeyInfoBuffer[bOffset++] = this.DF_KeyNo;
        aKeyInfoBuffer[bOffset++] = this.KeyNoCEK;
        aKeyInfoBuffer[bOffset++] = this.KeyVCEK;
        aKeyInfoBuffer[bOffset++] = this.RefNoKUC;

        // SET is written low byte first; only its low 16 bits are sent.
        aKeyInfoBuffer[bOffset++] = (byte)(int)this.SET;
        aKeyInfoBuffer[bOffset++] = (byte)((int)this.SET >> 8);
        aKeyInfoBuffer[bOffset++] = this.VersionA;
        aKeyInfoBuffer[bOffset++] = this.VersionB;
        // VersionC is always written, even for key types with fewer slots.
        aKeyInfoBuffer[bOffset++] = this.VersionC;
        aKeyInfoBuffer[bOffset++] = (byte)(int)this.ExtSET;

        if (boIsAV3) {
          aKeyInfoBuffer[bOffset++] = (byte)((int)this.ExtSET >> 8);
          aKeyInfoBuffer[bOffset++] = this.KeyNoAEK;
          aKeyInfoBuffer[bOffset++] = this.KeyVAEK;
        }

        return aKeyInfoBuffer;
      }

      /// <summary>
      /// Wraps the 16-bit SET word. Each flag property reads or writes a single bit and leaves the
      /// other bits untouched.
      /// </summary>
      public class Set {
        private UInt32 dwSet;
        /// <summary>
        /// Converting from Int32 keeps all 32 bits, but only the low 16 are ever serialized.
        /// </summary>
        public static implicit operator Set(Int32 dwSet) {
          Set oSet = new Set ();
          oSet.dwSet = (UInt32)dwSet;
          return oSet;
        }
        public static implicit operator Int32(Set oSet) { return (Int32)oSet.dwSet; }

        public bool AllowDumpSessionKey {
          get { if ((dwSet & 0x0001) != 0) return true; else return false; }
          set { if (value) { dwSet |= 0x0001; } else { dwSet &= ~0x0001U; } }
        }
        public bool KeepIV {
          get { if ((dwSet & 0x0004) != 0) return true; else return false; }
          set { if (value) { dwSet |= 0x0004; } else { dwSet &= ~0x0004U; } }
        }
        public bool PLKey {
          get { if ((dwSet & 0x0080) != 0) return true; else return false; }
          set { if (value) { dwSet |= 0x0080; } else { dwSet &= ~0x0080U; } }
        }
        public KeyType KeyType {
          // The result is the raw masked bits. Combinations not listed in KeyType come back as
          // undefined enum values.
          get { return (KeyType)(dwSet & 0x0078); }
          set {
            // 0xFF87 clears bits 3..6, which hold the key type (mask 0x78), before the new value
            // is ORed in. It also drops anything above bit 15. Example: AES_128 gives 0x20 in
            // those bits.
            dwSet &= 0xFF87;
            dwSet |= (byte)value;
          }
        }
        public bool AuthKey {
          get { if ((dwSet & 0x0100) != 0) return true; else return false; }
          set { if (value) { dwSet |= 0x0100; } else { dwSet &= ~0x0100U; } }
        }
        public bool DisableKeyEntry {
          get { if ((dwSet & 0x0200) != 0) return true; else return false; }
          set { if (value) { dwSet |= 0x0200; } else { dwSet &= ~0x0200U; } }
        }
        public bool LockKey {
          get { if ((dwSet & 0x0400) != 0) return true; else return false; }
          set { if (value) { dwSet |= 0x400; } else { dwSet &= ~0x0400U; } }
        }
        public bool DisableChangeKeyPICC {
          get { if ((dwSet & 0x0800) != 0) return true; else return false; }
          set { if (value) { dwSet |= 0x0800; } else { dwSet &= ~0x0800U; } }
        }
        public bool DisableDecryption {
          get { if ((dwSet & 0x1000) != 0) return true; else return false; }
          set { if (value) { dwSet |= 0x1000; } else { dwSet &= ~0x1000U; } }
        }
        public bool DisableEncryption {
          get { if ((dwSet & 0x2000) != 0) return true; else return false; }
          set { if (value) { dwSet |= 0x2000; } else { dwSet &= ~0x2000U; } }
        }
        public bool DisableVerifyMac {
          get { if ((dwSet & 0x4000) != 0) return true; else return false; }
          set { if (value) { dwSet |= 0x4000; } else { dwSet &= ~0x4000U; } }
        }
        public bool DisableGenerateMac {
          get { if ((dwSet & 0x8000) != 0) return true; else return false; }
          set { if (value) { dwSet |= 0x8000; } else { dwSet &= ~0x8000U; } }
        }
      }
      /// <summary>
      /// Wraps the ExtSET word. Bits 0..2 hold the key class and the higher bits are single flags.
      /// Only the low byte is serialized for non-AV3.
      /// </summary>
      public class ExtSet {
        private UInt32 dwExtSet;
        public static implicit operator ExtSet(Int32 dwExtSet) {
          ExtSet oExtSet = new ExtSet ();
          oExtSet.dwExtSet = (UInt32)dwExtSet;
          return oExtSet;
        }
        public static implicit operator Int32(ExtSet oExtSet) { return (Int32)oExtSet.dwExtSet; }

        public KeyClass KeyClass {
          get { return (KeyClass)(dwExtSet & 0x0007); }
          set {
            // 0xFFF8 clears the three key-class bits and anything above bit 15. The value is cast
            // to byte, so only its low 3 bits should be set.
            dwExtSet &= 0xFFF8;
            dwExtSet |= (byte)value;
          }
        }
        public bool AllowDumpSecret {
          get { if ((dwExtSet & 0x0008) != 0) return true; else return false; }
          set { if (value) { dwExtSet |= 0x0008; } else { dwExtSet &= ~0x0008U; } }
        }
        public bool DiversifiedRestriction {
          get { if ((dwExtSet & 0x0010) != 0) return true; else return false; }
          set { if (value) { dwExtSet |= 0x0010; } else { dwExtSet &= ~0x0010U; } }
        }
        public bool PersonalizeSAM {
          get { if ((dwExtSet & 0x0020) != 0) return true; else return false; }
          set { if (value) { dwExtSet |= 0x0020; } else { dwExtSet &= ~0x0020U; } }
        }
        /// <summary>
        /// Flags from bit 8 upward exist only in the ExtSET high byte, which ToByteArray writes for
        /// AV3 only.
        /// </summary>
        public bool ForceKeyUsageInternalHost {
          get { if ((dwExtSet & 0x0100) != 0) return true; else return false; }
          set { if (value) { dwExtSet |= 0x0100; } else { dwExtSet &= ~0x0100U; } }
        }
        public bool ForceKeyChangeInternalHost {
          get { if ((dwExtSet & 0x0200) != 0) return true; else return false; }
          set { if (value) { dwExtSet |= 0x0200; } else { dwExtSet &= ~0x0200U; } }
        }
        public bool ForceSessionKeyUsageInternalHost {
          get { if ((dwExtSet & 0x0400) != 0) return true; else return false; }
          set { if (value) { dwExtSet |= 0x0400; } else { dwExtSet &= ~0x0400U; } }
        }
        public bool AllowDumpSecretKeyInternalHost {
          get { if ((dwExtSet & 0x0800) != 0) return true; else return false; }
          set { if (value) { dwExtSet |= 0x0800; } else { dwExtSet &= ~0x0800U; } }
        }
        public bool AllowDumpSessionKeyInternalHost {
          get { if ((dwExtSet & 0x1000) != 0) return true; else return false; }
          set { if (value) { dwExtSet |= 0x1000; } else { dwExtSet &= ~0x1000U; } }
        }
      }

      public enum KeyClass : int {
        HOST                     = 0x00,
        PICC                     = 0x01,
        OFFLINE_CHANGE           = 0x02,
        OFFLINE_CRYPTO           = 0x04,
        OFFLINE_UPLOAD           = 0x05,
        OFFLINE_PERSO            = 0x06
      }
      public enum KeyType : int {
        DESFIRE                  = 0x00,
        ISO_10116                = 0x08,
        MIFARE                   = 0x10,
        THREE_KEY_TRIPLE_DES     = 0x18,
        AES_128                  = 0x20,
        AES_192                  = 0x28,
        DES_ISO_CRC32            = 0x30,
        AES_256                  = 0x38,
        AES128_LRP               = 0x40
      }
    }


    /// <summary>
    /// Program mask byte for changing a key entry. Each bit selects which part of the entry gets
    /// updated, from bit 7 (version A) down to bit 0.
    /// </summary>
    public class ChangeKeyEntry_ProMas {
      private UInt32 dwProMask;
      public static implicit operator ChangeKeyEntry_ProMas(Byte promas) {
        ChangeKeyEntry_ProMas p = new ChangeKeyEntry_ProMas ();
        p.dwProMask = promas;
        return p;
      }
      /// <summary>
      /// Only the low 8 bits survive the conversion back to Byte.
      /// </summary>
      public static implicit operator Byte(ChangeKeyEntry_ProMas promas) { return (Byte)promas.dwProMask; }

      public bool UpdateKeyVa {
        get { if ((dwProMask & 0x80) != 0) return true; else return false; }
        set { if (value) { dwProMask |= 0x80; } else { dwProMask &= ~0x80U; } }
      }
      public bool UpdateKeyVb {
        get { if ((dwProMask & 0x40) != 0) return true; else return false; }
        set { if (value) { dwProMask |= 0x40; } else { dwProMask &= ~0x40U; } }
      }
      public bool UpdateKeyVc {
        get { if ((dwProMask & 0x20) != 0) return true; else return false; }
        set { if (value) { dwProMask |= 0x20; } else { dwProMask &= ~0x20U; } }
      }
      public bool UpdateDFAid_DFKeyNo {
        get { if ((dwProMask & 0x10) != 0) return true; else return false; }
        set { if (value) { dwProMask |= 0x10; } else { dwProMask &= ~0x10U; } }
      }
      public bool UpdateKeyNoCEK_KeyVCEK {
        get { if ((dwProMask & 0x08) != 0) return true; else return false; }
        set { if (value) { dwProMask |= 0x08; } else { dwProMask &= ~0x08U; } }
      }
      public bool UpdateRefNoKUC {
        get { if ((dwProMask & 0x04) != 0) return true; else return false; }
        set { if (value) { dwProMask |= 0x04; } else { dwProMask &= ~0x04U; } }
      }
      public bool UpdateSET_ExtSET {
        get { if ((dwProMask & 0x02) != 0) return true; else return false; }
        set { if (value) { dwProMask |= 0x02; } else { dwProMask &= ~0x02U; } }
      }
      public bool KeyVersionsSentSeparately {
        get { if ((dwProMask & 0x01) != 0) return true; else return false; }
        set { if (value) { dwProMask |= 0x01; } else { dwProMask &= ~0x01U; } }
      }
    }
    public class ChangeKeyEntry_Option {
      private UInt32 dwOption;
      public static implicit operator ChangeKeyEntry_Option(Byte bOption) {
        ChangeKeyEntry_Option o = new ChangeKeyEntry_Option ();
        o.dwOption = bOption;
        return o;
      }
      public static implicit operator Byte(ChangeKeyEntry_Option oOption) { return (Byte)oOption.dwOption; }

      public bool SentPlain {
        get { if ((dwOption & 0x01) != 0) return true; else return false; }
        set { if (value) { dwOption |= 0x01; } else { dwOption &= ~0x01U; } }
      }
    }
    /// <summary>
    /// Program mask for changing a KUC entry. Only bits 7..5 are defined here; the lower bits stay
    /// as given.
    /// </summary>
    public class ChangeKUCEntry_ProMas {
      private UInt32 dwProMask;
      public static implicit operator ChangeKUCEntry_ProMas(Byte bProMask) {
        ChangeKUCEntry_ProMas p = new ChangeKUCEntry_ProMas ();
        p.dwProMask = bProMask;
        return p;
      }
      public static implicit operator Byte(ChangeKUCEntry_ProMas oProMask) { return (Byte)oProMask.dwProMask; }

      public bool UpdateLimit {
        get { if ((dwProMask & 0x80) != 0) return true; else return false; }
        set { if (value) { dwProMask |= 0x80; } else { dwProMask &= ~0x80U; } }
      }
      public bool UpdateKeyNoCKUC {
        get { if ((dwProMask & 0x40) != 0) return true; else return false; }
        set { if (value) { dwProMask |= 0x40; } else { dwProMask &= ~0x40U; } }
      }
      public bool UpdateKeyVCKUC {
        get { if ((dwProMask & 0x20) != 0) return true; else return false; }
        set { if (value) { dwProMask |= 0x20; } else { dwProMask &= ~0x20U; } }
      }
    }
    public class ChangeKUCEntry_Option {
      private UInt32 dwOption;
      public static implicit operator ChangeKUCEntry_Option(Byte bOption) {
        ChangeKUCEntry_Option o = new ChangeKUCEntry_Option ();
        o.dwOption = bOption;
        return o;
      }
      public static implicit operator Byte(ChangeKUCEntry_Option oOption) { return (Byte)oOption.dwOption; }

      public bool SentPlain {
        get { if ((dwOption & 0x01) != 0) return true; else return false; }
        set { if (value) { dwOption |= 0x01; } else { dwOption &= ~0x01U; } }
      }
    }
    /// <summary>
    /// Bit 0 selects encryption and bits 1..2 hold the logical channel. Other bits pass through
    /// unchanged.
    /// </summary>
    public class DumpSessionKey_Crypto {
      private UInt32 wCrypto;
      public static implicit operator DumpSessionKey_Crypto(Byte bCrypto) {
        DumpSessionKey_Crypto c = new DumpSessionKey_Crypto ();
        c.wCrypto = bCrypto;
        return c;
      }
      public static implicit operator Byte(DumpSessionKey_Crypto oCrypto) { return (Byte)oCrypto.wCrypto; }

      public bool Encrypt {
        get { if ((wCrypto & 0x01) != 0) return true; else return false; }
        set { if (value) { wCrypto |= 0x01; } else { wCrypto &= ~0x01U; } }
      }
      public byte LogicalChannelNo {
        get { return (byte)((wCrypto & 0x06) >> 1); }
        set {
          wCrypto &= ~0x06U;
          // The channel is masked to 2 bits, so values 0..3 are kept and 4 wraps to 0. Example:
          // channel 3 gives 0x06.
          wCrypto |= (byte)((value & 0x03) << 1);
        }
      }
    }
    public class DumpSecretKey_Crypto {
      private UInt32 dwCrypto;
      public static implicit operator DumpSecretKey_Crypto(Byte bCrypto) {
        DumpSecretKey_Crypto c = new DumpSecretKey_Crypto ();
        c.dwCrypto = bCrypto;
        return c;
      }
      public static implicit operator Byte(DumpSecretKey_Crypto oCrypto) { return (Byte)oCrypto.dwCrypto; }

      public bool EncryptedDump {
        get { if ((dwCrypto & 0x01) != 0) return true; else return false; }
        set { if (value) { dwCrypto |= 0x01; } else { dwCrypto &= ~0x01U; } }
      }
      public bool DiversifiedDump {
        get { if ((dwCrypto & 0x02) != 0) return true; else return false; }
        set { if (value) { dwCrypto |= 0x02; } else { dwCrypto &= ~0x02U; } }
      }
    }
    /// <summary>
    /// Bit 7 selects MFP truncation and bits 0..4 give the MAC length.
    /// </summary>
    public class VerifyGenerateMAC_Num {
      private UInt32 Num;
      public static implicit operator VerifyGenerateMAC_Num(Byte Num) {
        VerifyGenerateMAC_Num v = new VerifyGenerateMAC_Num();
        v.Num = Num;
        return v;
      }
      public static implicit operator Byte(VerifyGenerateMAC_Num Num) { return (Byte)Num.Num; }

      public bool useMFPTruncation {
        get { if((Num & 0x80) != 0) return true; else return false; }
        set {
          if (value) {
            Num |= 0x80;
          } else { 
            Num &= ~0x80U;
          }
        }
      }

      public byte numMACBytes {
        get { return (byte)(Num & 0x1F); }
        set {
          Num &= ~0x1FU;
          // The length is masked to 5 bits (0..31). Example: 32 becomes 0.
          Num |= (byte)(value & 0x1F);
        }
      }
    }
    /// <summary>
    /// Option word for DecipherData. Bits 0..2 are set directly. The buffering mode is kept in
    /// separate flags and merged into bits 14..15 only when the object is converted to int.
    /// </summary>
    public class DecipherData_Option {
      private int Option;
      private bool first, cont, last;
      public static implicit operator DecipherData_Option(int Option) {
        DecipherData_Option o = new DecipherData_Option();
        o.Option = Option;
        return o;
      }
      /// <summary>
      /// The conversion changes the stored Option. Bits 14 and 15 are cleared first, then first
      /// gives 0x8000, cont 0xC000 and last 0x4000. With none of them set, both bits stay 0.
      /// </summary>
      public static implicit operator int(DecipherData_Option Option) {
        Option.Option &= ~0x4000;
        Option.Option &= ~0x8000;
        if (Option.first) Option.Option |= 0x8000;
        else if (Option.cont) Option.Option |= 0xC000;
        else if (Option.last) Option.Option |= 0x4000;
        return Option.Option;
      }

      public bool setTXChaining {
        get { if ((Option & 0x0001) != 0) return true; else return false; }
        set { if (value) { Option |= 0x0001; } else { Option &= ~0x0001; } }
      }
      public bool setRXChaining {
        get { if ((Option & 0x0002) != 0) return true; else return false; }
        set { if (value) { Option |= 0x0002; } else { Option &= ~0x0002; } }
      }
      public bool setBufferFirst {
        get { return first; }
        set {
          // Setting one of first, cont or last to true clears the other two, so at most one
          // buffering mode is ever active.
          first = value;
          if (value) { cont = last = false; }
        }
      }
      public bool setBufferCont {
        get { return cont; }
        set {
          cont = value;
          if (value) { first = last = false; }
        }
      }
      public bool setBufferLast {
        get { return last; }
        set {
          last = value;
          if (value) { first = cont = false; }
        }
      }
      public bool withEncDataLength {
        get { if ((Option & 0x0004) != 0) return true; else return false; }
        set { if (value) { Option |= 0x0004; } else { Option &= ~0x0004; } }
      }
    }
  }
}
