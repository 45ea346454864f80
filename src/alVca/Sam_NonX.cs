using System;
using System.Runtime.InteropServices;

namespace BraviNor
{ 
	namespace alVca
	{      

/// <summary>
/// Wrapper whose parameters hold only handles and mode bytes, so no extra tables are pinned.
/// </summary>
public class Sam_NonX
	:Generic
{ 
	/// <summary>
	/// Pack=1 makes the managed layout match the native structure exactly; the size check in Init
	/// depends on it.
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

[DllImport("ObsariaRdLib.dll", EntryPoint = "phalVca_Sam_NonX_Init")]
	private static extern ushort phalVca_Sam_NonX_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, 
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
	public Status_t  Init(Hal.Sam pSamHal, palMifare.Generic pMifare)
	{
		// The size comes from Marshal.SizeOf so it follows the declared layout, not the managed
		// in-memory size.
		return (Status_t) phalVca_Sam_NonX_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), 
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
	public Status_t  Init(UInt16 wDataParamSize, Hal.Sam pSamHal, palMifare.Generic pMifare)
	{
		// The caller chooses the size here, and the native Init can refuse one that does not match
		// its structure.
		return (Status_t) phalVca_Sam_NonX_Init(ref m_DataParamsInt[0], wDataParamSize, 
            (pSamHal==null)? IntPtr.Zero :  pSamHal.m_pDataParams, 
            (pMifare == null) ? IntPtr.Zero : pMifare.m_pDataParams);
	}  

    /// <summary>
    /// Pinning at construction keeps the data parameter address stable for native code that stores
    /// it.
    /// </summary>
    public Sam_NonX()
    {
        m_DataParamsInt = new DataParams_t[1];
        m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned); 
    }

    /// <summary>
    /// Frees the pin only once, guarded by IsAllocated.
    /// </summary>
    ~Sam_NonX()
    {
        if(m_pDataParamsInt.IsAllocated) 
        { 
            m_pDataParamsInt.Free();
        }
    }

    /// <summary>
    /// Reads and writes the whole struct by value; partial edits on the returned copy are lost.
    /// </summary>
    public DataParams_t DataParams
    {
        get {return m_DataParamsInt[0]; }
        set { m_DataParamsInt[0] = value; }
    }       
}

} // namespace alVca

} // namespace BraviNor
