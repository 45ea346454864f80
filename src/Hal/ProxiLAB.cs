/*
 * Binds a managed object to a native hardware-abstraction layer that takes no key store. The
 * two-size Init overloads cap each size at 0xFFFF and allocate fresh arrays. The six-argument
 * overload only pins the arrays it receives and calls the native init. In each case the
 * data-parameter struct is passed by reference from a pinned one-element array. The constructor
 * creates and pins that array, and the finalizer frees it together with the buffer handles.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.Hal 
{ 
using phStatus_t = System.UInt16;
   
using phTmr_StopWatch_t = System.Int64;
  

public class ProxiLAB : Generic
{
 public const int DEFAULT_TIMEOUT_MS = 5;
                     
 /// <summary>
 /// 0x0F = 15 UInt16 slots of 2 bytes each make 30 = 0x1e bytes, the size given to CfgShadowBuffer
 /// below.
 /// </summary>
 private const int SHADOW_COUNT  = 0x0F;
  	
  public enum Config : ushort
  {
   DEMODULATORINPUT    =              0xE000,   
   POWERLEVEL          =              0xE001,   
   DISPLAY_VERBOSE     =              0xE002,
   CLOCK_SOURCE        =              0xE003,
   MODULATOR_OUTPUT    =              0xE004,
   DEMODULATOR_AUTO_THRESHOLD =       0xE005,
   DEMODULATOR_THRESHOLD      =       0xE006,
  }//End Enum 
     
  /// <summary>
  /// Values are explicit and not sequential (SMA2 is 4, BRIDGE_SSB is 5), so use the names or these
  /// numbers, never positions.
  /// </summary>
  public enum Demodulator : ushort
  {
   RF_OUT              =              0x0000,
   RF_IN               =              0x0001,
   BRIDGE              =              0x0003,
   BRIDGE_SSB          =              0x0005,
   SMA2                =              0x0004,
  }//End Enum

  public enum ModulatorOutput : ushort
  {
   RF_OUT              =              0x0000,
   AWG_OUT             =              0x0001,
   RF_OUT_DUAL         =              0x0002,
   AWG_CARRIER_RF_OUT  =              0x0003
  }//End Enum

  public enum ClockSource : ushort
  {
   INT                 =              0x0000,
   EXT_DIG             =              0x0001,
   EXT_ANA             =              0x0002
  }//End Enum
     
  private byte[] m_bTxBuffer;
  private GCHandle m_pTxBuffer;
  private byte[] m_bRxBuffer;
  private GCHandle m_pRxBuffer;
  
   #pragma warning disable 169
  /// <summary>
  /// Pack = 1 removes padding, so field order and types must match the native structure exactly.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]    
   public struct DataParams_t
  {
   public UInt16          wId;                
   public System.IntPtr  pBalDataParams;      
   
   public System.IntPtr  pTxBuffer;            
   public UInt16         wTxBufSize;          
   public UInt16         wTxBufLen;            
   
   public System.IntPtr  pRxBuffer;            
   public UInt16         wRxBufSize;          
   public UInt16         wRxBufLen;          
   public UInt16         wRxBufStartPos;    
   public UInt16         wTxBufStartPos;    
   
   public byte           bCardType;          
   
   public byte           bTimeoutUnit;    
    
   /// <summary>
   /// Size = 0x1e forces 30 bytes inline although one UInt16 is declared; the other 14 slots exist
   /// only as bytes after it.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Size=0x1e)]
   [System.Runtime.CompilerServices.UnsafeValueType]  
   public struct CfgShadowBuffer
   {
    public UInt16 FixedElementField;
   }
   public CfgShadowBuffer              wCfgShadow;
   public UInt16          wAdditionalInfo;      
   public UInt16          wFieldOffTime;       
   public UInt16          wFieldRecoveryTime;   
   
   /* HAL specific DataParams */
   public UInt32           dwPowerLevel;         
  }	
  #pragma warning restore 169

   
  [DllImport("ObsariaRdLib.dll", EntryPoint = "phhalHw_ProxiLAB_Init")]
  static extern phStatus_t phhalHw_ProxiLAB_Init(ref DataParams_t pDataParams, UInt16 wSizeOfDataParams, IntPtr pBalDataParams,
                IntPtr pTxBuffer, UInt16 wTxBufSize, 
                IntPtr pRxBuffer, UInt16 wRxBufSize);
  /// <summary>
  /// No reserved bytes are added here. New arrays are allocated before the old handles are freed,
  /// and the old arrays stay pinned until then.
  /// </summary>
  public Status_t Init(BraviNor.Bal.ProxiLAB pBal, int wTxBufferSize, int wRxBufferSize)
  {   
   if (wTxBufferSize > 0xFFFF)
    wTxBufferSize = 0xFFFF;
   if (wRxBufferSize > 0xFFFF)
    wRxBufferSize = 0xFFFF;
   
   // realloc
   m_bTxBuffer = new byte[wTxBufferSize];
   m_bRxBuffer = new byte[wRxBufferSize];
   
   // unpin
   if (m_pTxBuffer.IsAllocated)
     m_pTxBuffer.Free();
   if (m_pRxBuffer.IsAllocated)
     m_pRxBuffer.Free();
   // pin
   m_pTxBuffer = GCHandle.Alloc(m_bTxBuffer, GCHandleType.Pinned);
   m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
   
   // The struct goes by reference as element 0 of the pinned array, and its size comes from
   // Marshal.SizeOf, not from the caller.
   return (Status_t)phhalHw_ProxiLAB_Init(ref m_DataParamsInt[0], (ushort) Marshal.SizeOf(typeof(DataParams_t)), pBal.m_pDataParams,
           m_pTxBuffer.AddrOfPinnedObject(), (ushort) wTxBufferSize,
           m_pRxBuffer.AddrOfPinnedObject(), (ushort) wRxBufferSize);
  }
  
  /// <summary>
  /// Accepts any Generic bus layer and a caller-chosen struct size; a negative buffer size throws
  /// OverflowException at array creation.
  /// </summary>
  public Status_t Init(int wDataParamSize, BraviNor.Bal.Generic pBal, int wTxBufferSize, int wRxBufferSize)
  {
   if (wTxBufferSize > 0xFFFF)
    wTxBufferSize = 0xFFFF;
   if (wRxBufferSize > 0xFFFF)
    wRxBufferSize = 0xFFFF;
   
   // realloc
   m_bTxBuffer = new byte[wTxBufferSize];
   m_bRxBuffer = new byte[wRxBufferSize];
   
   return Init(wDataParamSize, pBal, wTxBufferSize, m_bTxBuffer, wRxBufferSize, m_bRxBuffer);
  }
  
  /// <summary>
  /// Pins the given arrays and passes the sizes unchanged, so each size must not exceed its array's
  /// length; called directly, it leaves the m_bTxBuffer and m_bRxBuffer fields unchanged.
  /// </summary>
  public Status_t Init(int wDataParamSize, BraviNor.Bal.Generic pBal, int wTxBufferSize, byte[] bTxBuffer, int wRxBufferSize, byte[] bRxBuffer)
  {
   // unpin
   if (m_pTxBuffer.IsAllocated)
     m_pTxBuffer.Free();
   if (m_pRxBuffer.IsAllocated)
     m_pRxBuffer.Free();
   // pin
   m_pTxBuffer = GCHandle.Alloc(bTxBuffer, GCHandleType.Pinned);
   m_pRxBuffer = GCHandle.Alloc(bRxBuffer, GCHandleType.Pinned);
   
   return (Status_t)phhalHw_ProxiLAB_Init(ref m_DataParamsInt[0], (ushort) wDataParamSize, pBal.m_pDataParams,
           m_pTxBuffer.AddrOfPinnedObject(), (ushort) wTxBufferSize,
           m_pRxBuffer.AddrOfPinnedObject(), (ushort) wRxBufferSize);
  }
  
  public ProxiLAB()
  {
   m_DataParamsInt = new DataParams_t[1];
   m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
  }
  
  /// <summary>
  /// The IsAllocated guards are needed because a buffer handle stays unallocated until an Init
  /// runs, and freeing it would throw.
  /// </summary>
  ~ProxiLAB()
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
  /// The getter returns a copy of the struct; edits reach the stored element only when assigned
  /// back through the setter.
  /// </summary>
  public DataParams_t DataParams
  {
   get { return m_DataParamsInt[0]; }
   set { m_DataParamsInt[0] = value; }
  }  
 }//End Class
} //End Namespace
