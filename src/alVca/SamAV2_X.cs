using System;
using System.Runtime.InteropServices;

namespace BraviNor
{ 
	namespace alVca
	{      

/// <summary>
/// Wrapper that pins three tables for the native side: the card table, and key and Iid tables that
/// share one entry count.
/// </summary>
public class SamAV2_X
	:Generic
{ 
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public unsafe struct CardTableEntry_t
	{
		public ushort wIidIndex;
		public byte bNumKeyDuos;
		public fixed byte bCardData[10];
	};
	/// <summary>
	/// Each Iid entry is a fixed 16 byte block, so n entries use 16 times n bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public unsafe struct IidTable_t
	{
		public fixed byte bIid[16];
	};
	/// <summary>
	/// Each keys entry is a fixed 4 byte block, one per Iid entry at the same index.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public unsafe struct KeysTable_t
	{
		public fixed byte bKeys[4];
	};
	/// <summary>
	/// Pack=1 and the field order must match the native structure, since the native Init writes
	/// into it directly.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
    public unsafe struct DataParams_t
	{	
		public ushort   wId;
        public IntPtr	pPalMifareDataParams;	
        public IntPtr	pSamHal;		
        public IntPtr	pCardTable;
		public IntPtr	pIidTable;
		public IntPtr	pKeysTable ;
        public ushort   wCurrentCardTablePos;
        public ushort   wNumCardTableEntries;
        public ushort   wCurrentIidKeysTablePos;
        public ushort   wNumIidKeysTableEntries;

		public fixed byte bPcdCaps[4];
	};

    CardTableEntry_t[] m_CardTable;
    GCHandle m_pCardTable;

    KeysTable_t[] m_KeysTable;
    GCHandle m_pKeysTable;

    IidTable_t[] m_IidTable;
    GCHandle m_pIidTable;

    DataParams_t[] m_DataParamsInt;
[DllImport("ObsariaRdLib.dll", EntryPoint = "phalVca_SamAV2_X_Init")]
	private static extern ushort phalVca_SamAV2_X_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, 
		IntPtr pSamHal, IntPtr pIMifareDataParams,  IntPtr pIidTable, IntPtr pKeysTable, ushort wNumIidKeysTableEntries, IntPtr pCardTableStorage, ushort wNumCardTableStorageEntries);

	/**
	* \brief Initialize the ALVCA dataparams.
	*
	* This function initializes the VCA data parameters.
	*
	* The VCA implementation inherits attributes from the parameter structures.
	* The storages for the VCA are automatically allocated. They are bounded to the object's life.
    * \param[in] pSamHal The handle to the HAL data parameter.
    * \param[in] pMifare The handle to the MIFARE data parameter.
	* \param[in] wNumIidKeysTableEntries Size of the Iid table and the key table.
    * \param[in] wNumCardTableEntries The size of the card table.
	* \return
	* - #PH_ERR_SUCCESS Operation successful.
	* - #PH_ERR_INVALID_PARAMETER One or more of the supplied parameters could not be properly interpreted.
	* - #PH_ERR_USE_CONDITION Something is wrong with the suppliedparameters e.g. wrong PCD Capabilities.
	* - #PH_ERR_INTERNAL_ERROR Some unexpected error occurred please check the return codes of underlaying functions.
	*/		
	public Status_t  Init(Hal.SamAV2 pSamHal, palMifare.SamAV2_X pMifare, ushort wNumIidKeysTableEntries, ushort wNumCardTableEntries)
	{
		// Tables pinned by an earlier Init are released before new ones are made, so a repeated
		// Init does not leak pinned handles.
		if(m_pCardTable.IsAllocated) m_pCardTable.Free();
		if(m_pKeysTable.IsAllocated) m_pKeysTable.Free();
		if(m_pIidTable.IsAllocated) m_pIidTable.Free();

		m_CardTable = new CardTableEntry_t[wNumCardTableEntries];
        m_pCardTable = GCHandle.Alloc(m_CardTable, GCHandleType.Pinned); 
		// The keys table and the Iid table are both sized by wNumIidKeysTableEntries, so they
		// always have equal length; for 8 entries that is 32 and 128 bytes.
		m_KeysTable = new KeysTable_t[wNumIidKeysTableEntries];
        m_pKeysTable = GCHandle.Alloc(m_KeysTable, GCHandleType.Pinned);
		m_IidTable = new IidTable_t[wNumIidKeysTableEntries];
        m_pIidTable = GCHandle.Alloc(m_IidTable, GCHandleType.Pinned);

        // The addresses stay valid after the call because the arrays remain pinned until the next
        // Init or finalization.
        return (Status_t)phalVca_SamAV2_X_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), 
            (pSamHal==null)? IntPtr.Zero :  pSamHal.m_pDataParams, 
            (pMifare==null)? IntPtr.Zero :  pMifare.m_pDataParams, 
            m_pIidTable.AddrOfPinnedObject(), 
            m_pKeysTable.AddrOfPinnedObject(),
            wNumIidKeysTableEntries, 
            m_pCardTable.AddrOfPinnedObject(), 
            wNumCardTableEntries);
	}  

	/**
	* \brief Initialize the ALVCA dataparams.
	*
	* This function initializes the VCA data parameters.
	*
	* The VCA implementation inherits attributes from the parameter structures.
	* The storages for the VCA are automatically allocated. They are bounded to the object's life.
	* \param[in] wDataParamSize The size of the data parameter structure.
    * \param[in] pSamHal The handle to the HAL data parameter.
    * \param[in] pMifare The handle to the MIFARE data parameter.
	* \param[in] wNumIidKeysTableEntries Size of the Iid table and the key table.
    * \param[in] wNumCardTableEntries The size of the card table.
	* \return
	* - #PH_ERR_SUCCESS Operation successful.
	* - #PH_ERR_INVALID_PARAMETER One or more of the supplied parameters could not be properly interpreted.
	* - #PH_ERR_USE_CONDITION Something is wrong with the suppliedparameters e.g. wrong PCD Capabilities.
	* - #PH_ERR_INTERNAL_ERROR Some unexpected error occurred please check the return codes of underlaying functions.
	*/		
	public Status_t  Init(UInt16 wDataParamSize, Hal.SamAV2 pSamHal, palMifare.SamAV2_X pMifare, ushort wNumIidKeysTableEntries, ushort wNumCardTableEntries)
	{
		// As in the other overload, old pins are freed first so the tables can be replaced safely.
		if(m_pCardTable.IsAllocated) m_pCardTable.Free();
		if(m_pKeysTable.IsAllocated) m_pKeysTable.Free();
		if(m_pIidTable.IsAllocated) m_pIidTable.Free();

		m_CardTable = new CardTableEntry_t[wNumCardTableEntries];
        m_pCardTable = GCHandle.Alloc(m_CardTable, GCHandleType.Pinned); 
		m_KeysTable = new KeysTable_t[wNumIidKeysTableEntries];
        m_pKeysTable = GCHandle.Alloc(m_KeysTable, GCHandleType.Pinned);
		m_IidTable = new IidTable_t[wNumIidKeysTableEntries];
        m_pIidTable = GCHandle.Alloc(m_IidTable, GCHandleType.Pinned);

        // The caller supplied size is passed through unchecked so the native Init can verify it.
        return (Status_t)phalVca_SamAV2_X_Init(ref m_DataParamsInt[0], wDataParamSize, 
            (pSamHal==null)? IntPtr.Zero :  pSamHal.m_pDataParams, 
            (pMifare==null)? IntPtr.Zero :  pMifare.m_pDataParams, 
            m_pIidTable.AddrOfPinnedObject(), 
            m_pKeysTable.AddrOfPinnedObject(), 
            wNumIidKeysTableEntries, 
            m_pCardTable.AddrOfPinnedObject(), 
            wNumCardTableEntries);
	}  
	  
    /// <summary>
    /// The data parameter array is pinned for the object life because native code keeps its
    /// address.
    /// </summary>
    public SamAV2_X()
    {
        m_DataParamsInt = new DataParams_t[1];
        m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned); 
    }

    /// <summary>
    /// Each handle is freed only when allocated, since Init may never have run.
    /// </summary>
    ~SamAV2_X()
    {
         if(m_pCardTable.IsAllocated) 
        { 
            m_pCardTable.Free();
        }
        if(m_pKeysTable.IsAllocated) 
        { 
            m_pKeysTable.Free();
        }
        if(m_pIidTable.IsAllocated) 
        { 
            m_pIidTable.Free();
        }
        if(m_pDataParamsInt.IsAllocated) 
        { 
            m_pDataParamsInt.Free();
        }
    }

    /// <summary>
    /// The getter returns a copy; assign the full struct back to change native state.
    /// </summary>
    public DataParams_t DataParams
    {
        get {return m_DataParamsInt[0]; }
        set { m_DataParamsInt[0] = value; }
    }

}

} // namespace alVca

} // namespace BraviNor
