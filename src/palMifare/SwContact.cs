using System;
using System.Runtime.InteropServices;
using BraviNor.HalContact;

namespace BraviNor.palMifare {


  /// <summary>
  /// Software Mifare contact layer used for implementing contact tag operations like SEP16, SecSEP etc.
  /// </summary>
  public class SwContact : Generic {
    byte[] m_bRxBuffer;
    GCHandle m_pRxBuffer;
    /// <summary>
    /// Initialize the data structures for Contact Mifare.
    /// </summary>
    /// <param name="pHalContact">Contact Hal layer interface</param>
    /// <param name="pI7816p4">I7816 P4 layer pointer</param>
    /// <param name="wRxBufferSize">Rx buffer size. Max allowed is 64k</param>
    /// <returns>Status code</returns>
    public Status_t Init(BraviNor.HalContact.Generic pHalContact, BraviNor.palI7816p4.Generic pI7816p4, int wRxBufferSize = 65535) {
      IntPtr pI7816p4DataParams = IntPtr.Zero;
      // The size is capped at 65535 because the native call takes it as a UInt16.
      if (wRxBufferSize > 65535) wRxBufferSize = 65535;
      //setup rx buffer
      if (m_pRxBuffer.IsAllocated)
        m_pRxBuffer.Free();
      // Any earlier buffer is freed before this one is allocated, so calling Init again does not
      // leak pinned memory; the native side keeps a pointer to this buffer.
      m_bRxBuffer = new byte[wRxBufferSize];
      m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
      if (pI7816p4 != null) pI7816p4DataParams = pI7816p4.m_pDataParams;
      // Keeping the buffer in a field keeps it alive and pinned after Init returns, while the
      // native layer still uses it.
      return (Status_t)phpalMifare_SwContact_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHalContact.m_pDataParams, pI7816p4DataParams, m_pRxBuffer.AddrOfPinnedObject(), (UInt16)wRxBufferSize);
    }

    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_SwContact_Init")]
    static extern UInt16 phpalMifare_SwContact_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalContactDataParams, IntPtr pI7816p4DataParams, IntPtr pRxBuffer, UInt16 wRxBufSize);

    /// <summary>
    /// Overloaded Init.
    /// </summary>
    /// <param name="wDataParamSize">Data Structure Size</param>
    /// <param name="pHalContact">Hal Contact Interface</param>
    /// <param name="pI7816p4">I7816 p4 pointer</param>
    /// <param name="wRxBufferSize">Rx buffer size. Max is 64k</param>
    /// <returns>Status code</returns>

    public Status_t Init(int wDataParamSize, BraviNor.HalContact.Generic pHalContact, BraviNor.palI7816p4.Generic pI7816p4, int wRxBufferSize = 65535) {
      IntPtr pI7816p4DataParams = IntPtr.Zero;
      // The same 65535 cap applies, because the size is passed to the native call as a UInt16.
      if (wRxBufferSize > 65535) wRxBufferSize = 65535;
      //setup rx buffer
      if (m_pRxBuffer.IsAllocated)
        m_pRxBuffer.Free();
      m_bRxBuffer = new byte[wRxBufferSize];
      m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
      if (pI7816p4 != null) pI7816p4DataParams = pI7816p4.m_pDataParams;
      return (Status_t)phpalMifare_SwContact_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize, pHalContact.m_pDataParams, pI7816p4DataParams, m_pRxBuffer.AddrOfPinnedObject(), (UInt16)wRxBufferSize);
    }

    /// <summary>
    /// Pal Element structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DataParams_t {
      /// <summary>
      /// Component ID of PAL Mifare Contact
      /// </summary>
      public ushort wId;
      ///<summary>
      ///  18 + 6 bytes,
      /// Pointer to the HalContact layer interface below this layer. This can either
      /// be a Sal Layer, Pal Layer or a Hal Layer (like Hal Sw)
      /// </summary>
      public IntPtr pHalContactDataParams;
      ///<summary>
      /// Pointer to p4_7816 data interface
      /// </summary>
      public IntPtr pI7816p4DataParams;
      /// <summary>
      /// Transceive Rx Buffer
      /// </summary>
      public IntPtr pRxBuffer;
      /// <summary>
      /// Rx Buffer size.
      /// </summary>
      public ushort wRxBufSize;
    }

    /// <summary>
    /// Constructor 
    /// </summary>
    public SwContact() {
      m_DataParamsInt = new DataParams_t[1];
      m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
    }

    ~SwContact() {
      // The receive buffer is freed along with the parameters, since the native layer may still
      // point at both until this object goes away.
      if (m_pRxBuffer.IsAllocated)
        m_pRxBuffer.Free();
      if (m_pDataParamsInt.IsAllocated)
        m_pDataParamsInt.Free();
    }

    DataParams_t[] m_DataParamsInt;

    /// <summary>
    /// Pal layer data.
    /// </summary>
    public DataParams_t DataParams { 
        get { 
            return m_DataParamsInt[0]; 
        } 
        set { 
            m_DataParamsInt[0] = value; 
        } 
    }

  }
}
