using System;
using System.Runtime.InteropServices;

namespace BraviNor
{ 
	namespace alVca
	{      

/// <summary>
/// Wrapper without separate tables; its only state is the pinned data parameter block.
/// </summary>
public class Sam_X
	:Generic
{ 
	/// <summary>
	/// Pack=1 keeps the field layout byte for byte with the native structure.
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
[DllImport("ObsariaRdLib.dll", EntryPoint = "phalVca_Sam_X_Init")]
	private static extern ushort phalVca_Sam_X_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, 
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
	public Status_t  Init(Hal.Sam pSamHal, palMifare.Sam_X pMifare)
	{
		// The size comes from the declared layout so the native Init can verify the structure.
		return (Status_t) phalVca_Sam_X_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), 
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
	public Status_t  Init(UInt16 wDataParamSize, Hal.Sam pSamHal, palMifare.Sam_X pMifare)
	{
		// The caller's size is passed on unchanged, and the native Init may reject it.
		return (Status_t) phalVca_Sam_X_Init(ref m_DataParamsInt[0], wDataParamSize, 
            (pSamHal==null)? IntPtr.Zero :  pSamHal.m_pDataParams, 
            (pMifare == null) ? IntPtr.Zero : pMifare.m_pDataParams);
	}  

    /// <summary>
    /// Pinned at construction because native code may keep the block's address.
    /// </summary>
    public Sam_X()
    {
        m_DataParamsInt = new DataParams_t[1];
        m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned); 
    }

    /// <summary>
    /// Frees the pinned handle once, guarded by IsAllocated.
    /// </summary>
    ~Sam_X()
    {
        if(m_pDataParamsInt.IsAllocated) 
        { 
            m_pDataParamsInt.Free();
        }
    }

    /// <summary>
    /// Works on whole struct copies; write back through the setter to take effect.
    /// </summary>
    public DataParams_t DataParams
    {
        get {return m_DataParamsInt[0]; }
        set { m_DataParamsInt[0] = value; }
    }

}

} // namespace alVca

} // namespace BraviNor
