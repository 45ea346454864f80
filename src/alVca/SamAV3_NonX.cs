using System;
using System.Runtime.InteropServices;

namespace BraviNor
{ 
	namespace alVca
	{      

/// <summary>
/// Wrapper whose parameter block needs no separate tables; all state lives in the single pinned
/// data parameter array.
/// </summary>
public class SamAV3_NonX
	:Generic
{ 
	/// <summary>
	/// Pack=1 keeps the field layout byte for byte with the native structure; a field change here
	/// must match the native side.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct DataParams_t
	{	
		public ushort   wId;
        public IntPtr pPalMifareDataParams;	
        public IntPtr	pSamHal;		
		public byte     bWrappedMode;
		public byte     bExtendedLenApdu;
		public byte     bOption;
		public ushort   wAdditionalInfo;
	};

	DataParams_t[] m_DataParamsInt;
[DllImport("ObsariaRdLib.dll", EntryPoint = "phalVca_SamAV3_NonX_Init")]
	private static extern ushort phalVca_SamAV3_NonX_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, 
		IntPtr pSamHal, IntPtr pIMifareDataParams);
	/**
	* \brief Initialize the ALVCA dataparams.
	*
	* This function initializes the VCA data parameters.
	*
	* The VCA implementation inherits attributes from the parameter structures.
	* \param[in] pSamHal The handle to the HAL.
	* \param[in] pMifare The handle to the mifare data parameter.
	* \return
	* - #PH_ERR_SUCCESS Operation successful.
	* - #PH_ERR_INVALID_PARAMETER One or more of the supplied parameters could not be properly interpreted.
	* - #PH_ERR_USE_CONDITION Something is wrong with the suppliedparameters e.g. wrong PCD Capabilities.
	* - #PH_ERR_INTERNAL_ERROR Some unexpected error occurred please check the return codes of underlaying functions.
	*/		
	public Status_t  Init(Hal.SamAV3 pSamHal, palMifare.Generic pMifare)
	{
		// The size is taken from the managed layout so the native Init can check it against its
		// own structure size.
		return (Status_t) phalVca_SamAV3_NonX_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), 
            (pSamHal==null)? IntPtr.Zero :  pSamHal.m_pDataParams, 
            (pMifare == null) ? IntPtr.Zero : pMifare.m_pDataParams);
	}  

	/**
	* \brief Initialize the ALVCA dataparams.
	*
	* This function initializes the VCA data parameters.
	*
	* The VCA implementation inherits attributes from the parameter structures.
	* \param[in] wDataParamSize The size of the data parameter structure.
	* \param[in] pSamHal The handle to the HAL.
	* \param[in] pMifare The handle to the mifare data parameter.
	* \return
	* - #PH_ERR_SUCCESS Operation successful.
	* - #PH_ERR_INVALID_PARAMETER One or more of the supplied parameters could not be properly interpreted.
	* - #PH_ERR_USE_CONDITION Something is wrong with the suppliedparameters e.g. wrong PCD Capabilities.
	* - #PH_ERR_INTERNAL_ERROR Some unexpected error occurred please check the return codes of underlaying functions.
	*/		
	public Status_t  Init(UInt16 wDataParamSize, Hal.SamAV3 pSamHal, palMifare.Generic pMifare)
	{
		// This overload passes the caller's size unchecked, which lets the native Init reject a
		// size that does not match.
		return (Status_t) phalVca_SamAV3_NonX_Init(ref m_DataParamsInt[0], wDataParamSize, 
            (pSamHal==null)? IntPtr.Zero :  pSamHal.m_pDataParams, 
            (pMifare == null) ? IntPtr.Zero : pMifare.m_pDataParams);
	}  	

    /// <summary>
    /// The array is pinned at construction so its address stays fixed across all native calls.
    /// </summary>
    public SamAV3_NonX()
    {
        m_DataParamsInt = new DataParams_t[1];
        m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned); 
    }

    /// <summary>
    /// The pinned handle is released only when allocated, which also covers a constructor that
    /// failed before pinning.
    /// </summary>
    ~SamAV3_NonX()
    {
        if(m_pDataParamsInt.IsAllocated) 
        { 
            m_pDataParamsInt.Free();
        }
    }

    /// <summary>
    /// The getter yields a copy; write changes back through the setter to affect the native block.
    /// </summary>
    public DataParams_t DataParams
    {
        get {return m_DataParamsInt[0]; }
        set { m_DataParamsInt[0] = value; }
    }	
}

} // namespace alVca

} // namespace BraviNor
