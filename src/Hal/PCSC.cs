/*
 * Binds a managed object to a native hardware-abstraction layer. A packed struct mirrors the
 * native data parameters. Init pins transmit and receive byte arrays, then makes one native init
 * call with their addresses and sizes plus the bus-layer and optional key-store pointers. The
 * constructor pins the struct's one-element array, and the finalizer frees that handle and both
 * buffer handles. Init frees any earlier buffer handles before pinning new ones.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.Hal { 
  using phStatus_t = System.UInt16;
  using phTmr_StopWatch_t = System.Int64;
  using PCSC_DATA_PARAMS = PCSC.DataParams_t;
  
 public class PCSC : Generic
 {
  public enum PcscConfig
  {
   CUSTOM_BEGIN = 0xE000,
   FSDI = 0xE001,
   FSCI = 0xE002,
   FWTI = 0xE003,
   MAX_SPEED = 0xE004,
   CURRENT_SPEED = 0xE005,
   MOD_INDEX = 0xE006,
   PCB = 0xE007,
   CID = 0xE008,
   NAD = 0xE009,
   DATA_CODING = 0xE00B,
   EXCHANGE = 0xE00C,
   STATUS_BYTES = 0xE00D,
   KEY_LOCATION = 0xE00E,
  }
  
  public enum PcscExchangeMode
  {
   TRANSPARENT = 0x0000,
   NORMAL = 0x0001,
   UNKNOWN = 0x00FF,
  }
  
  public enum PcscMode
  {
   DEFAULT = 0x00,
   DIRECT = 0x01,
  }

  public enum PcscKeyLocation
  {
   VOLATILE = 0x00,
   NONVOLATILE = 0x01,
  }

  /// <summary>
  /// Extra bytes added to each requested size in the first Init, so a request of 256 yields a
  /// 264-byte buffer.
  /// </summary>
  private const int RESERVED_BUFFER_LEN = 8;
  
  private byte[] m_bTxBuffer;
  private GCHandle m_pTxBuffer;
  private byte[] m_bRxBuffer;
  private GCHandle m_pRxBuffer;
  
  
  /// <summary>
  /// Pack = 1 with sequential layout leaves no padding, so field order and types must match the
  /// native structure byte for byte.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct DataParams_t
  {
   public UInt16          wId;
   public System.IntPtr   pBalDataParams; 
   public System.IntPtr   pKeyStoreDataParams; 

   public byte  bTxLastBits; 
   
   public System.IntPtr pTxBuffer; 
   public UInt16        wTxBufSize; 
   public UInt16        wTxBufLen; 
   
   public System.IntPtr pRxBuffer; 
   public UInt16        wRxBufSize; 
   public UInt16        wRxBufLen; 
   public UInt16        wRxBufStartPos; 
   public UInt16        wTxBufStartPos; 
   
   public UInt16  dwFdtPc;
   
   public byte  bCardType; 
   public UInt16 wErrorCode; 
   public byte  bRxLastBits; 
   public byte  bCollPos; 
   
   public byte   bTransparentSession;
   public int    dwTimeoutUs; 
   public byte   bSak; 
   public UInt16 wFieldOffTime;
   public UInt16 wFieldRecoveryTime; 
   public UInt16 wTxRxFlag;
   
   public byte   bExchangeType;
   
   public UInt16 wAdditionalInfo;
   
   public byte   bKeyLocation;
   
   public byte   bTxDataRate;
   public byte   bRxDataRate;
  }
  
  [DllImport("ObsariaRdLib.dll", EntryPoint = "phhalHw_Pcsc_Init")]
  static extern phStatus_t phhalHw_Pcsc_Init(IntPtr pDataParams, UInt16 wSizeOfDataParams, IntPtr pBalDataParams, IntPtr pKeyStoreDataParams, 
             IntPtr pTxBuffer, UInt16 wTxBufSize, IntPtr pRxBuffer, UInt16 wRxBufSize);
  public Status_t Init(BraviNor.Bal.Generic pBal, BraviNor.KeyStore.Generic pKeyStore, int wTxBufferSize, int wRxBufferSize)
  {
    IntPtr pKeyStoreDataParams;
    if (pKeyStore != null)
     pKeyStoreDataParams = pKeyStore.m_pDataParams;
    else
     pKeyStoreDataParams = IntPtr.Zero;
    
    // Caps the size so the later ushort cast cannot wrap: 0xFFF7 plus 8 is exactly 0xFFFF and is
    // kept, while 0xFFF8 plus 8 would be 0x10000 and is capped to 0xFFFF.
    if (wTxBufferSize+RESERVED_BUFFER_LEN > 0xFFFF)
     wTxBufferSize = 0xFFFF;
    else
     wTxBufferSize += RESERVED_BUFFER_LEN;
    
    if (wRxBufferSize+RESERVED_BUFFER_LEN > 0xFFFF)
     wRxBufferSize = 0xFFFF;
    else
     wRxBufferSize += RESERVED_BUFFER_LEN;
    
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
    
    // Marshal.SizeOf supplies the packed size of DataParams_t as wSizeOfDataParams; the native
    // status is returned as is, and the new buffers stay pinned whatever it reports.
    return (Status_t)phhalHw_Pcsc_Init(m_pDataParams, (ushort) Marshal.SizeOf(typeof(DataParams_t)), pBal.m_pDataParams, pKeyStoreDataParams, 
           m_pTxBuffer.AddrOfPinnedObject(), (ushort) wTxBufferSize, m_pRxBuffer.AddrOfPinnedObject(), (ushort) wRxBufferSize);
  }
  
  /// <summary>
  /// Uses caller-supplied arrays and sizes as given, with no reserved bytes and no cap, so a size
  /// above 0xFFFF wraps in the ushort cast. The array parameters hide the fields of the same names,
  /// so the fields keep their previous arrays while the handles pin the caller's.
  /// </summary>
  public Status_t Init(int wDataParamSize, BraviNor.Bal.Generic pBal, BraviNor.KeyStore.Generic pKeyStore, int wTxBufferSize, 
           byte[] m_bTxBuffer, int wRxBufferSize, byte[] m_bRxBuffer)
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
    
    return (Status_t)phhalHw_Pcsc_Init(m_pDataParams, (ushort) wDataParamSize, pBal.m_pDataParams, pKeyStoreDataParams, 
           m_pTxBuffer.AddrOfPinnedObject(), (ushort) wTxBufferSize, m_pRxBuffer.AddrOfPinnedObject(), (ushort) wRxBufferSize);
  }
  
  public PCSC()
  {
   m_DataParamsInt = new DataParams_t[1];
   m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
  }
  
  /// <summary>
  /// The IsAllocated checks matter because freeing an unallocated handle throws, and the buffer
  /// handles stay unallocated until an Init runs.
  /// </summary>
  ~PCSC()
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
  /// The getter returns a copy of element 0, so changing its fields has no effect until the copy is
  /// assigned back; the setter writes in place, keeping the pinned address.
  /// </summary>
  public DataParams_t DataParams
  {
   get { return m_DataParamsInt[0]; }
   set { m_DataParamsInt[0] = value; }
  }
 }//End Class
} //End Namespace
