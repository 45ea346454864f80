using System;
using System.Runtime.InteropServices;
using BraviNor.Hal;
using BraviNor.palI14443p4;

namespace BraviNor.palMifare {
  /// <summary>
  /// Software Mifare layer
  /// </summary>
  public class Sw : Generic {

    /// <summary>
    /// Initialize the data structures.
    /// </summary>
    /// <param name="pHal">HAL pointer</param>
    /// <param name="pI14443p4">I 14443 p4 pointer</param>
    /// <returns>Status code</returns>
    public Status_t Init(BraviNor.Hal.Generic pHal, BraviNor.palI14443p4.Generic pI14443p4) {
      IntPtr pI14443p4DataParams = IntPtr.Zero;
      // Passing no 14443-4 layer sends a zero pointer, so only the HAL is used for the exchanges.
      if (pI14443p4 != null) pI14443p4DataParams = pI14443p4.m_pDataParams;
      return (Status_t)phpalMifare_Sw_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams, pI14443p4DataParams);
    }

    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_Sw_Init")]
    static extern UInt16 phpalMifare_Sw_Init(ref DataParams_t m_pDataParams,
                                            UInt16 wSizeOfDataParams,
                                            IntPtr pHalDataParams,
                                            IntPtr pI14443p4DataParams);

    /// <summary>
    /// Overloaded Init()
    /// </summary>
    /// <param name="pHal">Preferred as per the size of data structure sent as input parameter</param>
    /// <returns>Status Code</returns>
    public Status_t Init(int wDataParamSize, BraviNor.Hal.Generic pHal, BraviNor.palI14443p4.Generic pI14443p4) {
      IntPtr pI14443p4DataParams = IntPtr.Zero;
      if (pI14443p4 != null) pI14443p4DataParams = pI14443p4.m_pDataParams;
      return (Status_t)phpalMifare_Sw_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize, pHal.m_pDataParams, pI14443p4DataParams);
    }

    public void SetPalWId(UInt16 val) {
        // This changes only the managed copy of the struct, which is pinned and shared with the
        // native side.
        m_DataParamsInt[0].wId = val;
    }


    ///<summary>
    /// Pal Element structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DataParams_t {
      /// <summary>
      /// Component ID of HalA
      /// </summary>
      public ushort wId;
      ///<summary>
      ///  18 + 6 bytes,
      /// Pointer to the channel layer above this layer. This can either
      /// be a 18013, 18050, 18052, Pcd layer or a ISO/IEC14443-3A, ISO/IEC14443-3B, ISO/IEC14443-4A,
      /// ISO/IEC14443-4B protocol layer or a 
      /// </summary>
      public IntPtr pHalDataParams;
      ///<summary>
      /// Hal Object Pointer
      /// </summary>
      public IntPtr pI14443p4DataParams;
    }

    /// <summary>
    ///Constructor 
    /// </summary>
    public Sw() {
      m_DataParamsInt = new DataParams_t[1];
      m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
    }

    ~Sw() {
      if (m_pDataParamsInt.IsAllocated)
        m_pDataParamsInt.Free();
    }

    private DataParams_t[] m_DataParamsInt;

    /// <summary>
    /// Data property.
    /// </summary>
    public DataParams_t DataParams
    {
      get
      {
        return m_DataParamsInt[0];
      }
      set { m_DataParamsInt[0] = value; }
    }

  }
}
