using System;
using System.Runtime.InteropServices;

namespace BraviNor.Hal
{
 using phStatus_t = System.UInt16;
 using phTmr_StopWatch_t = System.Int64;
 
 using RC523_DATA_PARAMS = Rc523.DataParams_t;
 
 
 /// <summary>
 /// This component is used to control the behavior of the
 /// RC_523 contactless reader IC which is
 /// connected to an embedded host thru an SPI or RS232 interface
 /// (+BAL).
 /// </summary>
 public class Rc523 : Generic
 {	
  /// <summary>
  /// FIFOSIZE is the chip's 64-byte FIFO; the Init overload that allocates buffers adds one byte to
  /// each for it.
  /// </summary>
  public const Byte FIFOSIZE          =  64;    
  
  public const int DEFAULT_TIMEOUT    =  150;
  public const int SHADOW_COUNT       =      15;
   
  /// <summary>
  /// Specifies Transmission and Reception Options.
  /// </summary>
  public enum RxTxOption : byte
  {
   /// <summary>
   /// DEFAULT and TIMER_NOSTART share 0x00, so they cannot be told apart once passed.
   /// </summary>
   DEFAULT        = 0x00,    // Default : no Timer Start, Do not wait for IRQ
   TIMER_NOSTART  = 0x00,    // Don't start Timer
   TIMER_START    = 0x10     // Start Timer
  } //End Enum
  
  private byte[] m_bTxBuffer;
  private GCHandle m_pTxBuffer;
  private byte[] m_bRxBuffer;
  private GCHandle m_pRxBuffer;

  
  /// <summary>
  /// Layout and packing must mirror the native struct, because Marshal.SizeOf of this type is
  /// passed to Init.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]  
  public struct DataParams_t
  {
   /* public's */
   public UInt16 wId;  	 
    
   public IntPtr pBalDataParams;  
   
   public IntPtr pKeyStoreDataParams;
   
   public IntPtr pTxBuffer;          
   public UInt16 wTxBufSize;         
   public UInt16 wTxBufLen;          
   
   public IntPtr pRxBuffer;          
   public UInt16 wRxBufSize;         
   public UInt16 wRxBufLen;          
   public UInt16 wRxBufStartPos;       
   public UInt16 wMaxPrecachedBytes; 
   
   public byte  bCardType;

   /// <summary>
   /// The shadow block is 0x1e bytes, fifteen UInt16 values, matching SHADOW_COUNT.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Size=0x1e)]
   [System.Runtime.CompilerServices.UnsafeValueType]  
   public struct CfgShadowBuffer
   {
    public UInt16 FixedElementField;
   }
   public CfgShadowBuffer  wCfgShadow;
   
   public UInt16   wTimingMode;          /*!< Currently selected method for timing measurements*/
   public byte     bTimeoutUnit;         /*!< Unit to specify timeout value */

   public uint     dwTimingUs;           /*!< TimeOut delay in micro-seconds*/
       
   public UInt16   wFieldOffTime;        /*!< Delay to apply after the RF field has been turned off [ms, min 6ms] */
   public UInt16   wFieldRecoveryTime;   /*!< Delay to apply after the RF field has been restored [ms, min 5ms] */

   public UInt16   wAdditionalInfo;    /*!< Integrity Fix up for version 3.6 */
   
   public byte    bBalConnectionType; /*!< Used to identify the physical communication interface: SPI or RS232 */
   public byte    bRfResetAfterTo;    /*!< Internal flag to determine if a timeout occured and the mifare crypto has to be stopped */
   
   public UInt16  wFdtPc;             /*!< Fdt delay used for Tag Polling */
   }
  [DllImport("ObsariaRdLib.dll", EntryPoint = "phhalHw_Rc523_Init")]
  private static extern phStatus_t phhalHw_Rc523_Init(ref DataParams_t pDataParams, UInt16 wSizeOfDataParams, IntPtr pBalDataParams, IntPtr pKeyStoreDataParams, /// <param name="pTxBuffer">Pointer the a Transmit buffer</param>
               IntPtr pTxBuffer, UInt16 wTxBufSize, // /// <param name="wTxBufSize">Size of the Transmit buffer in bytes</param>
               IntPtr pRxBuffer, UInt16 wRxBufSize /// <param name="wRxBufSize">Size of the Receive buffer in bytes</param>
               );
  
  
  [DllImport("ObsariaRdLib.dll", EntryPoint = "phhalHw_Rc523_Cmd_Mem")]
  private static extern phStatus_t phhalHw_Rc523_Cmd_Mem(IntPtr pDataParams, byte[] pDataIn, byte bDataLength, byte[] pDataOut);
  
  /// <Summary>Configures the reader for a specific protocol.</Summary>
  [DllImport("ObsariaRdLib.dll", EntryPoint = "phhalHw_Rc523_Cmd_Config")]
  private static extern phStatus_t phhalHw_Rc523_Cmd_Config(IntPtr pDataParams, Byte[] pSensRes, Byte[] pNfcId1, /// <param name="pNfcId1">0 or 4 bytes of NFCID1</param>
               Byte SelRes, Byte[] pPollingResp, Byte bNfcId3); /// <param name="bNfcId3">NFCID3 byte [optional] </param>

  [DllImport("ObsariaRdLib.dll", EntryPoint = "phhalHw_Rc523_Cmd_GenerateRandomId")]
  private static extern phStatus_t phhalHw_Rc523_Cmd_GenerateRandomId(IntPtr pDataParams);
  
  [DllImport("ObsariaRdLib.dll", EntryPoint = "phhalHw_Rc523_Cmd_CalcCrc")]
  private static extern phStatus_t phhalHw_Rc523_Cmd_CalcCrc(IntPtr pDataParams, Byte[] pData, UInt16 wDataLength, ref UInt16 pCrcResult);

   
  [DllImport("ObsariaRdLib.dll", EntryPoint = "phhalHw_Rc523_Cmd_Transmit")]
  private static extern phStatus_t phhalHw_Rc523_Cmd_Transmit(IntPtr pDataParams, UInt16 wOption, Byte[] pTxBuffer, UInt16 wTxLength);

  
  [DllImport("ObsariaRdLib.dll", EntryPoint = "phhalHw_Rc523_Cmd_Receive")]
  private static extern phStatus_t phhalHw_Rc523_Cmd_Receive(IntPtr pDataParams, UInt16 wOption, ref IntPtr ppRxBuffer, ref UInt16 pRxLength);
  
  [DllImport("ObsariaRdLib.dll", EntryPoint = "phhalHw_Rc523_Cmd_Autocoll")]
  private static extern phStatus_t phhalHw_Rc523_Cmd_Autocoll(IntPtr pDataParams, ref IntPtr ppRxBuffer, ref UInt16 pRxLength);

  
  [DllImport("ObsariaRdLib.dll", EntryPoint = "phhalHw_Rc523_Cmd_SoftReset")]
  private static extern phStatus_t phhalHw_Rc523_Cmd_SoftReset(IntPtr pDataParams);
  
  public Status_t Init(BraviNor.Bal.Generic pBal, BraviNor.KeyStore.Generic pKeyStore, int wTxBufferSize, int wRxBufferSize)
   {
    IntPtr pKeyStoreDataParams;
    if (pKeyStore != null)
     pKeyStoreDataParams = pKeyStore.m_pDataParams;
    else
     pKeyStoreDataParams = IntPtr.Zero;
    
    // RC-IC datasheet requires for 64 Byte FIFO buffer, 1 additional byte:
    if (wTxBufferSize < 0xFFFF)
     wTxBufferSize++;
    if (wRxBufferSize < 0xFFFF)
     wRxBufferSize++;
    
    // unpin
    if (m_pTxBuffer.IsAllocated)
     m_pTxBuffer.Free();
    if (m_pRxBuffer.IsAllocated)
     m_pRxBuffer.Free();
    // realloc
    m_bTxBuffer = new byte[wTxBufferSize];
    m_bRxBuffer = new byte[wRxBufferSize];
    // pin
    m_pTxBuffer = GCHandle.Alloc(m_bTxBuffer, GCHandleType.Pinned);
    m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
    
    // Both buffers stay pinned after this returns, because the native layer keeps their addresses.
    return (Status_t)phhalHw_Rc523_Init(ref m_DataParamsInt[0], (ushort) Marshal.SizeOf(typeof(DataParams_t)), pBal.m_pDataParams, pKeyStoreDataParams,
           m_pTxBuffer.AddrOfPinnedObject(), (ushort) wTxBufferSize,
           m_pRxBuffer.AddrOfPinnedObject(), (ushort) wRxBufferSize);
   }
  
  /// <summary>
  /// The parameter names hide the fields of the same name, so the arrays pinned here are the
  /// caller's; their lengths must cover the sizes given, which get no extra byte or limit.
  /// </summary>
  public Status_t Init(int wDataParamSize, BraviNor.Bal.Generic pBal, BraviNor.KeyStore.Generic pKeyStore, int wTxBufferSize,byte[] m_bTxBuffer, int wRxBufferSize, byte[] m_bRxBuffer)
  {
    IntPtr pKeyStoreDataParams;
    if (pKeyStore != null)
     pKeyStoreDataParams = pKeyStore.m_pDataParams;
    else
     pKeyStoreDataParams = IntPtr.Zero;
    // unpin
    if (m_pTxBuffer.IsAllocated)
     m_pTxBuffer.Free();
    if (m_pRxBuffer.IsAllocated)
     m_pRxBuffer.Free();
    
    m_pTxBuffer = GCHandle.Alloc(m_bTxBuffer, GCHandleType.Pinned);
    m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
    
    return (Status_t)phhalHw_Rc523_Init(ref m_DataParamsInt[0], (ushort) wDataParamSize, pBal.m_pDataParams, pKeyStoreDataParams,
           m_pTxBuffer.AddrOfPinnedObject(), (ushort) wTxBufferSize,
           m_pRxBuffer.AddrOfPinnedObject(), (ushort) wRxBufferSize);
  }
   
   /// <summary>
   /// The output is always a fresh 25-byte array, whatever bDataLength is, and is returned even
   /// when the status signals failure.
   /// </summary>
   public Status_t Cmd_Mem(Byte[] pDataIn, byte bDataLength, out Byte[] pDataOut)
  {
   Status_t rStatus; 
   Byte[] pDataOutInt = new Byte[25];
	  
   rStatus = (Status_t)phhalHw_Rc523_Cmd_Mem(m_pDataParams, pDataIn, bDataLength, pDataOutInt);
   
   pDataOut = pDataOutInt;
   return rStatus;
  }
  
   public Status_t Cmd_Config(Byte[] pSensRes, Byte[] pNfcId1, Byte SelRes, Byte[] pPollingResp, Byte bNfcId3)
  {
   return (Status_t)phhalHw_Rc523_Cmd_Config(m_pDataParams, pSensRes, pNfcId1, SelRes, pPollingResp, bNfcId3);
  }
  
   public Status_t Cmd_GenerateRandomId()
  {
    return (Status_t)phhalHw_Rc523_Cmd_GenerateRandomId(m_pDataParams);
  }
  
   public Status_t Cmd_CalcCrc(Byte[] pData, UInt16 wDataLength, ref UInt16 pCrcResult)
  {
   return (Status_t)phhalHw_Rc523_Cmd_CalcCrc(m_pDataParams, pData, wDataLength, ref pCrcResult);
  }

   /// <summary>
   /// A null buffer is sent with length zero; an array longer than 65535 bytes has its length
   /// truncated by the UInt16 cast.
   /// </summary>
   public Status_t Cmd_Transmit(int wOption, Byte[] pTxBuffer)
  {
   UInt16 wTxLength = 0;
    if (pTxBuffer != null)
     wTxLength = (UInt16)pTxBuffer.Length;
    return (Status_t)phhalHw_Rc523_Cmd_Transmit(m_pDataParams, (UInt16) wOption, pTxBuffer, wTxLength);
  }

  
   /// <summary>
   /// The native call returns a pointer into its own receive buffer; the bytes are copied out at
   /// once because a later command may overwrite them.
   /// </summary>
   public Status_t Cmd_Receive(int wOption, out byte[] pRxBuffer)
  {
   Status_t phStatus;
      
   UInt16 dwRxLength = 0;
   IntPtr pBuffer = new IntPtr();
   
   phStatus = (Status_t)phhalHw_Rc523_Cmd_Receive(m_pDataParams, (UInt16) wOption, ref pBuffer, ref dwRxLength);
   // A null pointer or zero length yields a null array, not an empty one, so callers must check
   // for null.
   if (pBuffer != IntPtr.Zero && dwRxLength > 0)
   {
    pRxBuffer = new byte[dwRxLength];
    Marshal.Copy(pBuffer, pRxBuffer, 0, dwRxLength);
   }
   else
    pRxBuffer = null;
   return phStatus;
  }
  
   public Status_t Cmd_Autocoll(out byte[] pRxBuffer)
  {
   Status_t phStatus;
      
   UInt16 dwRxLength = 0;
   IntPtr pBuffer = new IntPtr();
   
   // The response is copied out of native memory just as in Cmd_Receive, and a null array means no
   // data.
   phStatus = (Status_t)phhalHw_Rc523_Cmd_Autocoll(m_pDataParams, ref pBuffer, ref dwRxLength);
   if (pBuffer != IntPtr.Zero && dwRxLength > 0)
   {
    pRxBuffer = new byte[dwRxLength];
    Marshal.Copy(pBuffer, pRxBuffer, 0, dwRxLength);
   }
   else
    pRxBuffer = null;
   return phStatus;
  }
  
   public Status_t Cmd_SoftReset()
  {
   return (Status_t)phhalHw_Rc523_Cmd_SoftReset(m_pDataParams);
  }
  
  public Rc523()
  {
   m_DataParamsInt = new DataParams_t[1];
   m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
  }
  
  ~Rc523()
  {
   if (m_pTxBuffer.IsAllocated)
    m_pTxBuffer.Free();
   if (m_pRxBuffer.IsAllocated)
    m_pRxBuffer.Free();
   if (m_pDataParamsInt.IsAllocated)
    m_pDataParamsInt.Free();
  }
  
  private DataParams_t[] m_DataParamsInt;
  /// <summary>
  /// The getter returns a copy of the data params; write the whole struct back through the setter
  /// to change it.
  /// </summary>
  public DataParams_t DataParams
  {
   get { return m_DataParamsInt[0]; }
   set { m_DataParamsInt[0] = value; }
  }
 }//End Class
}
