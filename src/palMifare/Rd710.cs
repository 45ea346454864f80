using System;
using System.Runtime.InteropServices;
using BraviNor.Hal;
using BraviNor.palI14443p4;

namespace BraviNor.palMifare {
	/// <summary>
	/// Mifare Pal layer implemetnation for Rd710
	/// </summary>
	public class Rd710 : Generic {

    /// <summary>
    /// This structure contains the PAL RD710 layer data and is called within the internal native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DataParams_t {
			///<summary>
			/// Pal 10 RD Id.
			///</summary>
			public ushort wId;
			/// <summary>
			/// HAL 14p3 Layer pointer.
			/// </summary>
			public IntPtr pHalDataParams;
    }
        
    /// <summary>
    /// Pal layer(s) data structure.
    /// </summary>
    public DataParams_t DataParams
    {
			get {
					return m_DataParamsInt[0];
			}
		set { m_DataParamsInt[0] = value; }
	}

	DataParams_t[] m_DataParamsInt;

    /// <summary>
    /// Init function accepts HAL Rd710 data structure as input.
    /// </summary>
    /// <param name="pHal">Pointer to Hal layer.</param>
    /// <returns>Status Code</returns>
    public Status_t Init(BraviNor.Hal.Rd710 pHal ) {
			// The Rd710 native init takes only the HAL, so the struct has no 14443-4 pointer.
			return (Status_t)phpalMifare_Rd710_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)), pHal.m_pDataParams);
		}

    /// <summary>
    /// Overloderd Init function
    /// </summary>
    /// <param name="wDataParamSize">Size of data structure</param>
    /// <param name="pHal">Hal pointer</param>
    /// <param name="pI14443p4">Please added 14443 p4 pointer as input parameter as per size of data structure</param>
    /// <returns>Status Code</returns>
 
    public Status_t Init(int wDataParamSize, BraviNor.Hal.Rd710 pHal,BraviNor.palI14443p4.Generic pI14443p4) {
      // pI14443p4 is accepted to match the other overloads but is never passed to the native call.
      return (Status_t)phpalMifare_Rd710_Init(ref m_DataParamsInt[0], (UInt16)wDataParamSize, pHal.m_pDataParams);
    }

		[DllImport("ObsariaRdLib.dll", EntryPoint = "phpalMifare_Rd710_Init")]
		static extern UInt16 phpalMifare_Rd710_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pHalDataParams);

    /// <summary>
    /// Constructor 
    /// </summary>
    public Rd710() {
			m_DataParamsInt = new DataParams_t[1];
			// The array is pinned so the native layer can keep a fixed pointer to it after Init.
			m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
    }

    /// <summary>
    /// Destructor
    /// </summary>
    ~Rd710() {
			if (m_pDataParamsInt.IsAllocated)
					m_pDataParamsInt.Free();
    }

  }
}
