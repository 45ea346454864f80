using System;
using System.Runtime.InteropServices;
using BraviNor.Hal;
using BraviNor.palI14443p4;

namespace BraviNor.palMifare {

  /// <summary>
  /// Mifare PAL Sam AV3 layer implementation.
  /// </summary>
  public class SamAV3_X : Generic {

    /// <summary>
    /// This structure contains the PAL SAMAV3 layer data and is called within the internal native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct DataParams_t {
			///<summary>
			/// Pal Sam AV3 Id
			///</summary>
			private ushort wId;
			/// <summary>
			/// HAL 14p3 Layer pointer.
			/// </summary>
			private IntPtr pHalDataParams;
			/// <summary>
			/// HAL  14p4 Layer pointer 
			/// </summary>
			private IntPtr pI14443p4DataParams;
    }
        
		/// <summary>
		/// Pal layer(s) data structure.
		/// </summary>
		private DataParams_t DataParams
		{
			get
			{
				return m_DataParamsInt[0];
			}
			set { m_DataParamsInt[0] = value; }
		}

		DataParams_t[] m_DataParamsInt;

		/// <summary>
		/// Init function accepts HAL SAM AV3 data and HAL 14443p4 data structures as inputs.
		/// </summary>
		/// <param name="pHal">Pointer to Hal layer.</param>
		/// <param name="pI14443p4">Pointer to 14443p4 hal</param>
		/// <returns>Status Code</returns>
		public Status_t Init(BraviNor.Hal.SamAV3 pHal, BraviNor.palI14443p4.Generic pI14443p4) {
			IntPtr pI14443p4DataParams = IntPtr.Zero;
			if (pI14443p4 != null) pI14443p4DataParams = pI14443p4.m_pDataParams;
			// The size comes from the private struct, and a null 14443-4 layer becomes a zero
			// pointer.
			return (Status_t)phpalMifare_SamAV3_X_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams, pI14443p4DataParams);
		}

		[DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_SamAV3_X_Init")]
		static extern UInt16 phpalMifare_SamAV3_X_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams, IntPtr pI14443p4DataParams);

    /// <summary>
    /// Constructor.
    /// </summary>
    public SamAV3_X() {
			m_DataParamsInt = new DataParams_t[1];
			// The array is pinned so the native layer can keep a fixed pointer to it after Init.
			m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    ~SamAV3_X() {
			// The handle is freed only on finalisation, and after that the native pointer must not
			// be used.
			if (m_pDataParamsInt.IsAllocated)
					m_pDataParamsInt.Free();
    }
  }
}
