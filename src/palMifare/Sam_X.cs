using System;
using System.Runtime.InteropServices;
using BraviNor.Hal;
using BraviNor.palI14443p4;

namespace BraviNor.palMifare {
	/// <summary>
	/// Mifare Pal layer implemetnation for Sam X
	/// </summary>
	public class Sam_X : Generic {
		/// <summary>
		/// Pack = 1 must match the native struct; a mismatched layout makes the size check in Init
		/// fail or the fields get read at the wrong offsets.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		struct DataParams_t {
			///<summary>
			/// PAL Element sturucture discription.
			/// </summary>
			private ushort wId;
			///<summary>
			///  PCD Layer 
			/// </summary>
			private IntPtr pHalDataParams;
			/// <summary>
			/// HAL Pal
			/// </summary>
			private IntPtr pI14443p4DataParams;
		}
        
    /// <summary>
    /// Pal layer(s) data structure.
    /// </summary>
    private DataParams_t DataParams
    {
		get {
			return m_DataParamsInt[0];
		}
		set { m_DataParamsInt[0] = value; }
	}

    DataParams_t[] m_DataParamsInt;

    [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_Sam_X_Init")]
    static extern UInt16 phpalMifare_Sam_X_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams, IntPtr pI14443p4DataParams);

    /// <summary>
    /// Initialize the data parameters for SAM
    /// </summary>
    /// <param name="oHal">Pointer to Hal data structure</param>
    /// <param name="oI14443p4">I 14443-4 pointer</param>
    /// <returns>Status Code</returns>
    public Status_t Init(BraviNor.Hal.Sam oHal,BraviNor.palI14443p4.Generic oI14443p4) {
			IntPtr pI14443p4DataParams = IntPtr.Zero;
			if (oI14443p4 != null) pI14443p4DataParams = oI14443p4.m_pDataParams;
			// Only a SAM HAL type is accepted here, and a null 14443-4 layer becomes a zero
			// pointer.
			return (Status_t)phpalMifare_Sam_X_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), oHal.m_pDataParams, pI14443p4DataParams);
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public Sam_X() {
			m_DataParamsInt = new DataParams_t[1];
			// The array is pinned so the native layer can keep a fixed pointer to it after Init.
			m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    ~Sam_X() {
			// The handle is freed only by the finaliser; after that, m_pDataParams no longer
			// points to valid memory.
			if (m_pDataParamsInt.IsAllocated)
					m_pDataParamsInt.Free();
    }
  }
}
