using System;
using System.Runtime.InteropServices;

namespace BraviNor.palFelica {
  /// <summary>
  /// Felica Pal layer that supports all the card based operations.
  /// </summary>
  public abstract class Generic {
    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalFelica_ReqC")]
    static extern ushort phpalFelica_ReqC(IntPtr pDataParams,
                                       [In] byte[] pSystemCode,
                                       byte bTimeSlot,
                                       [Out] byte[] pRxBuffer);
    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalFelica_ActivateCard")]
    static extern ushort phpalFelica_ActivateCard(IntPtr pDataParams,
                                       [In] byte[] pIDmPMm,
                                       byte bIDmPMmLen,
                                       [In] byte[] pSystemCode,
                                       byte bTimeSlot,
                                       [Out] byte[] pRxBuffer,
                                       ref byte pRxLength,
                                       ref byte pMoreCardsAvailable);
    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalFelica_Exchange")]
    static extern ushort phpalFelica_Exchange(IntPtr pDataParams,
                                        UInt16 wOption,
                                       UInt16 wN,
                                       [In] byte[] pTxBuffer,
                                       UInt16 wTxLength,
                                        ref IntPtr ppRxBuffer,
                                        ref UInt16 pRxLength);
    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalFelica_GetSerialNo")]
    static extern ushort phpalFelica_GetSerialNo(IntPtr pDataParams,
                                      [Out] byte[] pIDmPMmOut,
                                      ref byte pLenIDmPMmOut);

    /// <summary>
    ///  Sends the REQC (System code) directive.the should be previously set byte the initiator(HAL) is operating
    ///  as poller)
    /// </summary>
    /// <param name="pSystemCode"> Pointer to a 2 byte array that contains system code </param>
    /// <param name="bNumTimeSlots">Number of time slots available for the peer card</param>
    /// <param name="pRxBuffer"> Card response to the REQC command. This is Felica card's PMm (Parameter) </param>
    /// <returns> Status code </returns>
    public Status_t ReqC(Byte[] pSystemCode, Slots bNumTimeSlots, out Byte[] pRxBuffer) {
      // REQC has no length out-parameter, so the buffer is handed back at its full 16 bytes
      // whatever the card actually sent.
      pRxBuffer = new byte[16];
      return (Status_t)phpalFelica_ReqC(m_pDataParams, pSystemCode, (Byte)bNumTimeSlots, pRxBuffer);
    }

    /// <summary>
    /// Activates with the card with polling operation
    /// </summary>
    /// <param name="pIDmPMm"> This is optional. Initiator will set this in RF for commnication. If null is
    /// provided, you will get teh static IDm and PMm from the tag.</param>
    /// <param name="pSystemCode">Peers system code</param>
    /// <param name="bNumTimeSlots">Number of time slots available for the peer card</param>
    /// <param name="pRxBuffer">Felica card's more precise Parameter PN532 response(IDm(8 bytes) + PMm(8bytes))</param>
    /// <param name="pMoreCardsAvailable">Lets you know, if there are many such cards in the field</param>
    /// <returns>Status code</returns>
    public Status_t ActivateCard(byte[] pIDmPMm, byte[] pSystemCode, Slots bNumTimeSlots, out Byte[] pRxBuffer, out byte pMoreCardsAvailable) {
      Status_t status;
      Byte bRxLength = 0;
      pRxBuffer = new byte[16];
      pMoreCardsAvailable = 0;

      // A null pIDmPMm is passed with length 0, which the summary describes as the request to read
      // the card's static IDm and PMm.
      status = (Status_t)phpalFelica_ActivateCard(m_pDataParams, pIDmPMm, (Byte)(pIDmPMm == null ? 0 : pIDmPMm.Length), pSystemCode, (Byte)bNumTimeSlots, pRxBuffer, ref bRxLength, ref pMoreCardsAvailable);
      // The buffer is cut to the length the native call reports; a reported length of 0 leaves an
      // empty array rather than null.
      Array.Resize(ref pRxBuffer, bRxLength);
      return status;
    }

    /// <summary>
    /// Exchange (applicative) APDUs
    /// </summary>
    /// <param name="wOption">Needed to preappend command set with optional parameters</param>
    /// <param name="wN">Number of optional command codes in the command set</param>
    /// <param name="pTxBuffer">Command set for card operation</param>
    /// <param name="pRxBuffer">Command Set response</param>
    /// <returns>Status code</returns>
    public Status_t Exchange(int wOption, int wN, Byte[] pTxBuffer, out Byte[] pRxBuffer) {
      Status_t status;
      UInt16 pRxLength = 0;
      IntPtr ppRxBuffer = IntPtr.Zero;

      // The native layer hands back a pointer into its own receive buffer rather than filling a
      // managed array, and pTxBuffer must not be null because its Length is read here.
      status = (Status_t)phpalFelica_Exchange(m_pDataParams, (UInt16)wOption, (UInt16)wN, pTxBuffer, (UInt16)pTxBuffer.Length, ref ppRxBuffer, ref pRxLength);
      // A zero length means there is no response, so the caller gets null; otherwise the bytes are
      // copied at once, before the next exchange can reuse the native buffer.
      if (pRxLength > 0) {
        pRxBuffer = new byte[pRxLength];
        Marshal.Copy(ppRxBuffer, pRxBuffer, 0, (int)pRxLength);
      } else {
        pRxBuffer = null;
      }
      return status;
    }
    /// <summary>
    ///  Read UID of a Felica tag
    /// </summary>
    /// <param name="pIDmPMm">Felica tag's static IDm and PMm</param>
    /// <returns>Status code</returns>
    public Status_t GetSerialNumber(out Byte[] pIDmPMm) {
      Status_t status;
      Byte bIdLength = 0;
      // The native call writes into this 16-byte buffer, and the array is then trimmed to the
      // length it reports.
      pIDmPMm = new byte[16];
      status = (Status_t)phpalFelica_GetSerialNo(m_pDataParams, pIDmPMm, ref bIdLength);
      Array.Resize(ref pIDmPMm, bIdLength);
      return status;
    }
    protected GCHandle m_pDataParamsInt;
    /// <summary>
    /// The address is only valid while the handle is allocated; it is passed as the first argument
    /// of every native call, so a subclass must pin its data before any method here is used.
    /// </summary>
    public IntPtr m_pDataParams { get { return m_pDataParamsInt.AddrOfPinnedObject(); } }
  }
}
