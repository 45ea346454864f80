using System;
using System.Runtime.InteropServices;

namespace BraviNor
{ 
	namespace alVca
	{      

public class SamAV2
	:Generic
{ 
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public unsafe struct CardTableEntry_t
	{
		public ushort wIidIndex;
		public byte bNumKeyDuos;	
        public fixed byte bCardData[10];
	};	
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct KeyDuos_t
	{		
        public byte bKeyEncNumber;
        public byte bKeyEncVersion;
        public byte bKeyMacNumber;
        public byte bKeyMacVersion;
	};

	[StructLayout(LayoutKind.Sequential, Pack=1)]
    public unsafe struct DataParams_t
	{	
		public ushort   wId;
        public IntPtr pPalMifareDataParams;	
        public IntPtr	pSamHal;		
        public IntPtr	pCardTable;
        public ushort   wCurrentCardTablePos;
        public ushort   wNumCardTableEntries;
        public IntPtr	pRndq;        
        public IntPtr	pKeyDuos;        
        public byte     bNumKeyDuos;

		public fixed byte pPcdCaps[4];
	};

    CardTableEntry_t[] m_CardTable;
    GCHandle m_pCardTable;

    byte[] m_Rndq;
    GCHandle m_pRndq;

    KeyDuos_t[] m_KeyDuos;
    GCHandle m_pKeyDuos;

    DataParams_t[] m_DataParamsInt;

[DllImport("ObsariaRdLib.dll", EntryPoint = "phalVca_SamAV2_NonX_Init")]
	private static extern ushort phalVca_SamAV2_NonX_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, 
		IntPtr pSamHal, IntPtr pIMifareDataParams, 
		IntPtr pRndq, IntPtr pKeyDuos, byte bNumKeyDuos, IntPtr pCardTableStorage, ushort wNumCardTableStorageEntries); 
		
	/**
	* \brief Initialize the ALVCA dataparams.
	*
	* This function initializes the VCA data parameters.
	*
	* The VCA implementation inherits attributes from the parameter structures.
	* The storages for the VCA are automatically allocated. They are bounded to the object's life.
    * \param[in] pSamHal The handle to the HAL data parameter.
    * \param[in] pMifare The handle to the MIFARE data parameter.
    * \param[in] bNumKeyDuos Size of the key duos table.
    * \param[in] wNumCardTableEntries The size of the card table.
	* \return
	* - #PH_ERR_SUCCESS Operation successful.
	* - #PH_ERR_INVALID_PARAMETER One or more of the supplied parameters could not be properly interpreted.
	* - #PH_ERR_USE_CONDITION Something is wrong with the suppliedparameters e.g. wrong PCD Capabilities.
	* - #PH_ERR_INTERNAL_ERROR Some unexpected error occurred please check the return codes of underlaying functions.
	*/		
	public Status_t  Init(Hal.SamAV2 pSamHal, palMifare.Generic pMifare, byte bNumKeyDuos, ushort wNumCardTableEntries)
	{
        // Any storage pinned by an earlier Init is released first, so calling Init again does not
        // leak pinned handles; the native side must no longer use the old tables after this point.
        if(m_pRndq.IsAllocated) 
        { 
            m_pRndq.Free();
        }
        if(m_pCardTable.IsAllocated) 
        { 
            m_pCardTable.Free();
        }
        if(m_pKeyDuos.IsAllocated) 
        { 
            m_pKeyDuos.Free();
        }
        

        // Twelve bytes of random number storage are reserved per card table entry, so 4 entries
        // give a 48 byte buffer; the native side gets only the pointer and the entry count.
        m_Rndq = new Byte[12*wNumCardTableEntries];
        // The buffers are pinned because the native library keeps their addresses in the data
        // parameters after Init returns, so they must not move while this object lives.
        m_pRndq = GCHandle.Alloc(m_Rndq, GCHandleType.Pinned);
        m_CardTable = new CardTableEntry_t[wNumCardTableEntries];
        m_pCardTable = GCHandle.Alloc(m_CardTable, GCHandleType.Pinned); 
        // A zero count still allocates and pins an empty array, so a valid address is always
        // handed over.
        m_KeyDuos = new KeyDuos_t[bNumKeyDuos];
        m_pKeyDuos = GCHandle.Alloc(m_KeyDuos, GCHandleType.Pinned); 

        // The data parameter block is passed by reference into the single pinned array element, so
        // the native side fills the same memory that DataParams later reads.
        return (Status_t)phalVca_SamAV2_NonX_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), 
            (pSamHal==null)? IntPtr.Zero :  pSamHal.m_pDataParams, 
            (pMifare==null)? IntPtr.Zero :  pMifare.m_pDataParams, 
            m_pRndq.AddrOfPinnedObject(), 
            m_pKeyDuos.AddrOfPinnedObject(), 
            bNumKeyDuos, 
            m_pCardTable.AddrOfPinnedObject(), 
            wNumCardTableEntries);
	}  

    /// <summary>
    /// The data parameter array is pinned for the whole object life because native calls may keep
    /// its address.
    /// </summary>
    public SamAV2()
    {
        m_DataParamsInt = new DataParams_t[1];
        m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned); 
    }

    /// <summary>
    /// Every handle is freed only if allocated, since Init may never have run and the table handles
    /// would then be default.
    /// </summary>
    ~SamAV2()
    {
         if(m_pCardTable.IsAllocated) 
        { 
            m_pCardTable.Free();
        }
        if(m_pRndq.IsAllocated) 
        { 
            m_pRndq.Free();
        }
        if(m_pKeyDuos.IsAllocated) 
        { 
            m_pKeyDuos.Free();
        }
        if(m_pDataParamsInt.IsAllocated) 
        { 
            m_pDataParamsInt.Free();
        }
    }

    /// <summary>
    /// The getter returns a copy of the struct, so changing a field on the returned value does not
    /// reach native memory; assign the whole struct back instead.
    /// </summary>
    public DataParams_t DataParams
    {
        get {return m_DataParamsInt[0]; }
        set { m_DataParamsInt[0] = value; }
    }
}

} // namespace alVca

} // namespace BraviNor
