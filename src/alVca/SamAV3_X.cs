using System;
using System.Runtime.InteropServices;

namespace BraviNor
{ 
	namespace alVca
	{      

/// <summary>
/// Wrapper without separate tables; all state lives in the pinned data parameter block.
/// </summary>
public class SamAV3_X
	:Generic
{ 
	/// <summary>
	/// Pack=1 keeps the layout identical to the native structure for the size check and direct
	/// writes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct DataParams_t
	{	
		public ushort   wId;
        public IntPtr pPalMifareDataParams;	
        public IntPtr	pSamHal;		
		public byte     bWrappedMode;
		public ushort   wAdditionalInfo;
	};

	DataParams_t[] m_DataParamsInt;
[DllImport("ObsariaRdLib.dll", EntryPoint = "phalVca_SamAV3_X_Init")]
	private static extern ushort phalVca_SamAV3_X_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, 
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
	public Status_t  Init(Hal.SamAV3 pSamHal, palMifare.SamAV3_X pMifare)
	{
		// The size follows the declared layout through Marshal.SizeOf, matching what the native
		// Init checks.
		return (Status_t) phalVca_SamAV3_X_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), 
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
	public Status_t  Init(UInt16 wDataParamSize, Hal.SamAV3 pSamHal, palMifare.SamAV3_X pMifare)
	{
		// This overload sends the caller's size as given, letting the native side reject a
		// mismatch.
		return (Status_t) phalVca_SamAV3_X_Init(ref m_DataParamsInt[0], wDataParamSize, 
            (pSamHal==null)? IntPtr.Zero :  pSamHal.m_pDataParams, 
            (pMifare == null) ? IntPtr.Zero : pMifare.m_pDataParams);
	}  	

    /// <summary>
    /// The array is pinned at construction so its address stays fixed between native calls.
    /// </summary>
    public SamAV3_X()
    {
        m_DataParamsInt = new DataParams_t[1];
        m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned); 
    }

    /// <summary>
    /// Releases the pin only if it was taken.
    /// </summary>
    ~SamAV3_X()
    {
        if(m_pDataParamsInt.IsAllocated) 
        { 
            m_pDataParamsInt.Free();
        }
    }

    /// <summary>
    /// The value is copied in and out; edits on the returned copy are not seen by native code.
    /// </summary>
    public DataParams_t DataParams
    {
        get {return m_DataParamsInt[0]; }
        set { m_DataParamsInt[0] = value; }
    }
}

} // namespace alVca

} // namespace BraviNor
