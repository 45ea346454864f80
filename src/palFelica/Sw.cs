using System;
using System.Runtime.InteropServices;

namespace BraviNor.palFelica {
  /// <summary>
  /// Software FElica layer.
  /// </summary>
  public class Sw : Generic {
    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalFelica_Sw_Init")]
    static extern UInt16 phpalFelica_Sw_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams);
    /// <summary>
    /// Initializes the datastructures with the HAL layer pointer
    /// </summary>
    /// <param name="pHal">Initialized HAL</param>
    /// <returns>Status Code</returns>
    public Status_t Init(BraviNor.Hal.Generic pHal) {
      // The size is taken from the managed struct so the native side can check it against its own
      // layout.
      return (Status_t)phpalFelica_Sw_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
    }

    /// <summary>
    /// Overloaded Init function.
    /// </summary>
    /// <param name="wDataParamSize">Data structure size</param>
    /// <param name="pHal">Herence called as per the size of data structure set</param>
    /// <returns>Status code</returns>
    public Status_t Init(int wDataParamSize, BraviNor.Hal.Generic pHal) {
      // The size given here goes to the native side unchecked, so it must match the layout the
      // native code expects.
      return (Status_t)phpalFelica_Sw_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize, pHal.m_pDataParams);
    }

    /// <summary>
    /// Pal Element structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DataParams_t {
      /// <summary>Component ID of PAL Felica</summary>
      public ushort wId;
      ///<summary>Hal Object Pointer</summary>
      public IntPtr pHalDataParams;
      /// <summary>IDm</summary>
      public IDm_t pIDm;
      /// <summary>PMm</summary>
      public PMm_t pPMm;
      /// <summary>Is IDm_PMM pair valid</summary>
      public byte bIDmPMmValid;
      /// <summary>Length of the command buffer</summary>
      public byte bLength;

      /// <summary>
      /// Size = 8 makes this struct an 8-byte inline field, matching the length of an IDm.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Size = 8)]
      unsafe public struct IDm_t {
        public byte FixedElementField;
      }

      /// <summary>
      /// Size = 8 makes this an 8-byte inline field, matching the length of a PMm.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Size = 8)]
      unsafe public struct PMm_t {
        public byte FixedElementField;
      }

    }

    ///<summary> palFelica Init Constructor</summary>
    public Sw() {
      // A one-element array is used so it can be pinned; its address then stays fixed for the
      // native layer, which keeps it between calls.
      m_DataParamsInt = new palFelica.Sw.DataParams_t[1];
      m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
    }

    /// <summary>
    /// The pinned handle is released only on finalisation, so the native parameters stay valid for
    /// the whole life of this object.
    /// </summary>
    ~Sw() {
      if (m_pDataParamsInt.IsAllocated)
        m_pDataParamsInt.Free();
    }

    private DataParams_t[] m_DataParamsInt;


    /// <summary>
    /// Software layer Pal.
    /// </summary>
    public DataParams_t DataParams {
      get {
        // Because the struct is copied out, changing the returned value has no effect until it is
        // assigned back through the setter.
        return m_DataParamsInt[0];
      }
      set { m_DataParamsInt[0] = value; }
    }


  }
}
