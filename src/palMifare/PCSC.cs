using System;
using System.Runtime.InteropServices;
using BraviNor.Hal;
using BraviNor.palI14443p4;

namespace BraviNor.palMifare {

  /// <summary>
  /// Mifare PAL layer PCSC 
  /// </summary>
  public class PCSC : Generic {

    /// <summary>
    /// Pal layer(s) data structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DataParams_t {
      ///<summary>
      /// Mifare PCSC Id
      ///</summary>
      public ushort wId;
      /// <summary>
      /// Pointer to Hal PCD layer.
      /// </summary>
      public IntPtr pHalDataParams;
      /// <summary>
      /// Pointer to p14443p4 
      /// </summary>
      public IntPtr pPalI14443p4DataParams;
      /// <summary>
      /// flag for write command when allowed to write (True)
      /// </summary>
      public byte bWaitForWriteData;
      /// <summary>
      /// Flag for increment value
      /// </summary>
      public byte bWaitForIncrementValue;
      /// <summary>
      /// Flag for decrement value. 
      /// </summary>
      public byte bWaitForDecrementValue;
      /// <summary>
      /// Exchange buffer type. RX, RXL3 etc
      /// </summary>
      public byte bExchangeType;
      /// <summary>
      /// Write address.
      /// </summary>
      public ushort wWriteAddress;
    }

    /// <summary>
    /// Mifare PCSC data.
    /// </summary>
    public DataParams_t DataParams
    {
      get
      {
        return m_DataParamsInt[0];
      }
      set { m_DataParamsInt[0] = value; }
    }

    DataParams_t[] m_DataParamsInt;

    /// <summary>
    /// Initialize PCSC pal layer.
    /// </summary>
    /// <param name="pHal">HAL</param>
    /// <param name="pI14443p4">ISO 14443 4 layer</param>
    /// <returns>Status Code</returns>
    public Status_t Init(BraviNor.Hal.Generic  pHal, BraviNor.palI14443p4.Generic  pI14443p4) {
      // Unlike the other backends, pI14443p4 is dereferenced without a null check, so it must not
      // be null.
      return (Status_t)phpalMifare_Pcsc_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams, pI14443p4.m_pDataParams);
    }

    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_Pcsc_Init")]
    static extern UInt16 phpalMifare_Pcsc_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams, IntPtr pPalI14443p4DataParams);

    /// <summary>
    /// Init, overloaded.
    /// </summary>
    /// <param name="wDataParamSize">Data structure size</param>
    /// <param name="pHal">Pcsc Hal</param>
    /// <param name="pI14443p4">14443p4 hal instance</param>
    /// <returns>Status code</returns>
    public Status_t Init(int wDataParamSize, BraviNor.Hal.PCSC pHal, BraviNor.palI14443p4.Generic  pI14443p4) {
      // This overload needs a PCSC HAL, and pI14443p4 must not be null here either.
      return (Status_t)phpalMifare_Pcsc_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize, pHal.m_pDataParams, pI14443p4.m_pDataParams);
    }


    /// <summary>
    /// Constructor.
    /// </summary>
    public PCSC() {
      m_DataParamsInt = new DataParams_t[1];
      // The array is pinned so the native layer can keep a fixed pointer to it after Init.
      m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    ~PCSC() {
      // The handle is freed only on finalisation, and after that the native pointer must not be
      // used.
      if (m_pDataParamsInt.IsAllocated)
        m_pDataParamsInt.Free();
    }
  }
}
