using System;
using System.Runtime.InteropServices;

namespace BraviNor.palMifare {
  /// <summary>
  /// Mifare PAL layer(s)
  /// </summary>
  public abstract class Generic {
    /// <summary>
    /// Length of the key
    /// </summary>
    public const byte KEY_LENGTH = 6;

    /// <summary>
    /// Writes (Tx) and reads (Rx) raw L3 data by transmitting the data pointed to by pTxBuffer
    /// and the number of bytes specified by wTxLength give in bytes.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_ExchangeL3")]
    static extern UInt16 phpalMifare_ExchangeL3(
        IntPtr pDataParams,
        UInt16 wOption,
        byte[] pTxBuffer,
        UInt16 wTxLength,
        ref IntPtr ppRxBuffer,
        ref UInt16 pRxLength);

    /// <summary>
    /// Writes (Tx) and reads (Rx) raw L4 data by transmitting the data pointed to by pTxBuffer
    /// and the number of bytes specified by wTxLength given in bytes.
    /// </summary>

    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_ExchangeL4")]
    static extern UInt16 phpalMifare_ExchangeL4(
        IntPtr pDataParams,
        UInt16 wOption,
        byte[] pTxBuffer,
        UInt16 wTxLength,
        ref IntPtr ppRxBuffer,
        ref UInt16 pRxLength);

    /// <summary>
    /// Writes (Tx) and reads (Rx) synchronous raw data by transmitting the data pointed to by pTxBuffer
    /// and the number of bytes specified by wTxLength give in bytes.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_ExchangePc")]
    static extern UInt16 phpalMifare_ExchangePc(
        IntPtr pDataParams,
        UInt16 wOption,
        byte[] pTxBuffer,
        UInt16 wTxLength,
        ref IntPtr ppRxBuffer,
        ref UInt16 pRxLength);

    /// <summary>
    /// Writes (Tx) and reads (Rx) raw data by transmitting the data pointed to by pTxBuffer
    /// and the number of bytes specified by wTxLength give in bytes.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_ExchangeRaw")]
    static extern UInt16 phpalMifare_ExchangeRaw(
        IntPtr pDataParams,
        UInt16 wOption,
        [In] byte[] pTxBuffer, UInt16 wTxLength,
        byte bTxLastBits, ref IntPtr ppRxBuffer,
        ref UInt16 pRxLength,
        ref byte pRxLastBits);

    /// <summary>
    /// Performs a MIFARE authentication using the Mifare Key Container crypto scheme.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_MfcAuthenticateKeyNo")]
    static extern UInt16 phpalMifare_MfcAuthenticateKeyNo(IntPtr pDataParams, Byte bBlockNo, Byte bKeyType, UInt16 wKeyNo, UInt16 wKeyVersion, Byte[] pUid);

    /// <summary>
    /// Perform MIFARE authentication. Not preferred as it needs key.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_MfcAuthenticate")]
    static extern UInt16 phpalMifare_MfcAuthenticate(IntPtr pDataParams, Byte bBlockNo, Byte bKeyType, Byte[] pKey, Byte[] pUid);


    
    /// <summary>
    /// wConfig is a UInt16 in the native call, so a larger value passed as int is silently
    /// truncated.
    /// </summary>
    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_SetConfig")]
    static extern UInt16 phpalMifare_SetConfig(IntPtr pDataParams, UInt16 wConfig, UInt16 wValue);


    /// <summary>
    ///Writes (Tx) and reads (Rx) raw L3 data by transmitting the data pointed to by pTxBuffer
    /// and the number of bytes specified by wTxLength give in bytes.
    /// </summary>
    /// <param name="wOption">Needed to prepend command set with optional parameters</param>
    /// <param name="pTxBuffer">Command set for card operation</param>
    /// <param name="pRxBuffer">Command Set response</param>
    /// <returns>Status Code</returns>
    public Status_t ExchangeL3(int wOption, Byte[] pTxBuffer, out Byte[] pRxBuffer) {
      Status_t status;
      UInt16 pRxLength = 0;
      IntPtr ppRxBuffer = IntPtr.Zero;

      // The response points into native memory and is copied straight away; zero length gives
      // null, and pTxBuffer must not be null.
      status = (Status_t)phpalMifare_ExchangeL3(m_pDataParams, (UInt16)wOption, pTxBuffer, (UInt16)pTxBuffer.Length, ref ppRxBuffer, ref pRxLength);
      if (pRxLength > 0) {
        pRxBuffer = new byte[pRxLength];
        Marshal.Copy(ppRxBuffer, pRxBuffer, 0, (int)pRxLength);
      } else {
        pRxBuffer = null;
      }
      return status;
    }

    /// <summary>
    /// Writes (Tx) and reads (Rx) raw L4 data by transmitting the data pointed to by pTxBuffer
    /// and the number of bytes specified by wTxLength give in bytes.
    /// </summary>
    /// <param name="wOption">Needed to prepend command set with optional parameters</param>
    /// <param name="pTxBuffer">Command set for card operation</param>
    /// <param name="pRxBuffer">Command Set response</param>
    public Status_t ExchangeL4(int wOption, Byte[] pTxBuffer, out Byte[] pRxBuffer) {
      Status_t status;
      UInt16 pRxLength = 0;
      IntPtr ppRxBuffer = IntPtr.Zero;

      // Same pattern as ExchangeL3: the native buffer is copied at once, zero length gives null,
      // and pTxBuffer must not be null.
      status = (Status_t)phpalMifare_ExchangeL4(m_pDataParams, (UInt16)wOption, pTxBuffer, (UInt16)pTxBuffer.Length, ref ppRxBuffer, ref pRxLength);
      if (pRxLength > 0) {
        pRxBuffer = new byte[pRxLength];
        Marshal.Copy(ppRxBuffer, pRxBuffer, 0, (int)pRxLength);
      } else {
        pRxBuffer = null;
      }
      return status;
    }

    /// <summary>
    /// Writes (Tx) and reads (Rx) synchronous raw data by transmitting the data pointed to by pTxBuffer
    /// and the number of bytes specified by wTxLength give in bytes.
    /// </summary>
    /// <param name="wOption">Needed to prepend command set with optional parameters</param>
    /// <param name="pTxBuffer">Command set for card operation</param>
    /// <param name="pRxBuffer">Command Set response</param>
    /// <returns>Status code</returns>
    public Status_t ExchangePc(int wOption, Byte[] pTxBuffer, out Byte[] pRxBuffer) {
      Status_t status;
      UInt16 pRxLength = 0;
      IntPtr ppRxBuffer = IntPtr.Zero;

      // Same pattern as ExchangeL3: the native buffer is copied at once, zero length gives null,
      // and pTxBuffer must not be null.
      status = (Status_t)phpalMifare_ExchangePc(m_pDataParams, (UInt16)wOption, pTxBuffer, (UInt16)pTxBuffer.Length, ref ppRxBuffer, ref pRxLength);
      if (pRxLength > 0) {
        pRxBuffer = new byte[pRxLength];
        Marshal.Copy(ppRxBuffer, pRxBuffer, 0, (int)pRxLength);
      } else {
        pRxBuffer = null;
      }
      return status;
    }

    /// <summary>
    /// Writes (Tx) and reads (Rx) raw data by transmitting the data pointed to by pTxBuffer
    /// and the number of bytes specified by wTxLength from the byte number specified by
    /// bTxLastBits, the last bits of the last byte are transmitted. It is also possible to receive
    /// bit wise RX data.
    /// For a TX only frame the response will never be copied to pRxBuffer. pRxBuffer can be
    /// set to NULL. After this function is finished the RF Layer will be switched off, therefore it is only
    /// usefull for example in Case of WakeUp 
    /// </summary>
    /// <param name="wOption">Needed to prepend command set with optional parameters</param>
    /// <param name="pTxBuffer">Command set for card operation</param>
    /// <param name="bTxLastBits">No of bits from last byte</param>
    /// <param name="pRxBuffer">Command Set response</param>
    /// <param name="pRxLastBits">No of bits from last byte response</param>
    public Status_t ExchangeRaw(int wOption, Byte[] pTxBuffer, Byte bTxLastBits, out Byte[] pRxBuffer, out Byte pRxLastBits) {
      Status_t status;
      UInt16 pRxLength = 0;
      IntPtr ppRxBuffer = IntPtr.Zero;
      pRxLastBits = 0;

      // pRxLastBits is zeroed first so the out-parameter is always set even when the native call
      // does not write it.
      status = (Status_t)phpalMifare_ExchangeRaw(m_pDataParams, (UInt16)wOption, pTxBuffer, (UInt16)pTxBuffer.Length, bTxLastBits, ref ppRxBuffer, ref pRxLength, ref pRxLastBits);
      // A frame that only sends and expects no reply returns zero length here, so pRxBuffer comes
      // back null.
      if (pRxLength > 0) {
        pRxBuffer = new byte[pRxLength];
        Marshal.Copy(ppRxBuffer, pRxBuffer, 0, (int)pRxLength);
      } else {
        pRxBuffer = null;
      }
      return status;
    }

    /// <summary>
    /// Performs a MIFARE authentication using a key from the Mifare Key Container crypto scheme.
    /// </summary>
    /// <param name="bBlockNo">Block no whose access is needed</param>
    /// <param name="bKeyType">KEY A or KEY B, which one is needed</param>
    /// <param name="wKeyNo">Key no pointer</param>
    /// <param name="wKeyVersion">Key version</param>
    /// <param name="pUid">Tag UID</param>
    /// <returns>Status Code</returns>
    public Status_t MfcAuthenticateKeyNo(Byte bBlockNo, KeyType bKeyType, UInt16 wKeyNo, UInt16 wKeyVersion, Byte[] pUid) {
      Byte bKey = (Byte)bKeyType;
      // The key is chosen by its number and version in the key store, so no key bytes cross into
      // managed code.
      return (Status_t)phpalMifare_MfcAuthenticateKeyNo(m_pDataParams, bBlockNo, bKey, wKeyNo, wKeyVersion, pUid);
    }

    /// <summary>
    /// Performs a MIFARE authentication.
    /// </summary>
    /// <param name="bBlockNo">Block no whose access is needed</param>
    /// <param name="bKeyType">KEY A or KEY B, which one is needed</param>
    /// <param name="pKey">Key bytes</param>
    /// <param name="pUid">Tag UID</param>
    /// <returns>Status Code</returns>
    public Status_t MfcAuthenticate(Byte bBlockNo, KeyType bKeyType, Byte[] pKey, Byte[] pUid) {
      Byte bKey = (Byte)bKeyType;
      // pKey is expected to be KEY_LENGTH (6) bytes; only the array is passed, with no length, so
      // the native side reads that fixed count.
      return (Status_t)phpalMifare_MfcAuthenticate(m_pDataParams, bBlockNo, bKey, pKey, pUid);
    }

    /// <summary>
    /// Configures the PAL Mifare layer according to the given key and value.
    /// </summary>
    /// <param name="wConfig">Configuration option</param>
    /// <param name="wValue">Configuration value</param>
    /// <returns>Status Code</returns>
    public Status_t SetConfig(Config wConfig, int wValue) {
      // Both values are narrowed to UInt16, so for example a wValue of 65536 arrives as 0.
      return (Status_t)phpalMifare_SetConfig(m_pDataParams, (UInt16)wConfig, (UInt16)wValue);
    }


    /// <summary>
    /// Pointer to data parameter
    /// </summary>
    protected GCHandle m_pDataParamsInt;
    /// <summary>Pointer to data</summary>
    public IntPtr m_pDataParams { get { return m_pDataParamsInt.AddrOfPinnedObject(); } }
  }
}
