using System;
using System.Runtime.InteropServices;
using BraviNor.HalContact;

namespace BraviNor.palI7816p4a {
  /// <summary>
  /// ISO7816_4A PAL layer instance
  /// </summary>
  public abstract class Generic {
    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalI7816p4a_IfsRequest")]
    static extern UInt16 phpalI7816p4a_IfsRequest(IntPtr pDataParams, byte bIfsd);

    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalI7816p4a_Pps")]
    static extern UInt16 phpalI7816p4a_Pps(IntPtr pDataParams, byte bProtocol, byte bFValue, byte bDValue);

    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalI7816p4a_ActivateCard")]
    static extern UInt16 phpalI7816p4a_ActivateCard(IntPtr pDataParams, byte bProtocol, byte bIfsd, byte bFValue, byte bDValue, byte[] pAtr, ref UInt16 pwATRLength);

    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalI7816p4a_GetConfig")]
    static extern UInt16 phpalI7816p4a_GetConfig(IntPtr pDataParams, UInt16 wConfig, ref UInt16 pValue);

    /// <summary>
    /// Request negotiation of maximum I-Field size from the card.
    /// </summary>
    /// <param name="bIfsd">I-Field size</param>
    /// <returns>Status code</returns>
    public Status_t IfsRequest(Byte bIfsd) {
      return (Status_t)phpalI7816p4a_IfsRequest(m_pDataParams, bIfsd);
    }

    /// <summary>
    /// Negotiate protocol speed.
    /// </summary>
    /// <param name="bProtocol">Protocol to use</param>
    /// <param name="bFValue">F value</param>
    /// <param name="bDValue">D value</param>
    /// <returns>Status code</returns>
    public Status_t Pps(BraviNor.HalContact.Protocol bProtocol, Byte bFValue, Byte bDValue) {
      return (Status_t)phpalI7816p4a_Pps(m_pDataParams, (Byte)bProtocol, bFValue, bDValue);
    }

    /// <summary>
    /// Activate a card according to ISO/IEC 7816-4Add command activate the card.
    /// </summary>
    /// <returns>Status Code</returns>
    public Status_t ActivateCard(Protocol bProtocol, byte bFValue, byte bDValue, out Byte[] pAtr, Byte bIfsd = 0) {
      Status_t status;
      UInt16 bRxLength = 0;
      // 33 bytes is the buffer given for the ATR, the largest one the native call is expected to
      // return.
      pAtr = new byte[33];
      status = (Status_t)phpalI7816p4a_ActivateCard(m_pDataParams, (Byte)bProtocol, bIfsd, bFValue, bDValue, pAtr, ref bRxLength);
      // The array is trimmed only on success; on failure the caller gets the whole untrimmed
      // 33-byte buffer.
      if (status.Equals(Error_Gen.SUCCESS))
        Array.Resize(ref pAtr, bRxLength);
      return status;
    }

    /// <summary>
    /// Retrieve configuration setting for ActivateCard().
    /// </summary>
    /// <param name="wConfig">config option</param>
    /// <param name="pValue">value for mentioned config</param>
    /// <returns>Status Code</returns>
    public Status_t GetConfig(Config wConfig, out int pValue) {
      Status_t status;
      UInt16 pParam = 0;
      status = (Status_t)phpalI7816p4a_GetConfig(m_pDataParams, (UInt16)wConfig, ref pParam);
      // The UInt16 always fits in an int, so widening it here loses nothing.
      pValue = pParam;
      return status;
    }

    /// <summary>
    /// pointer to paldataparams structure
    /// </summary>
    protected GCHandle m_pDataParamsInt;
    /// <summary>
    /// Pointer to data.
    /// </summary>
    public IntPtr m_pDataParams { get { return m_pDataParamsInt.AddrOfPinnedObject(); } }
  }
}
