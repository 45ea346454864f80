/*
 * Contact HAL for the native Keolabs component. The constructor pins a one-element data-params
 * array. Init sizes, allocates and pins the transmit, receive and internal buffers, then passes
 * their addresses and the BAL's data params to phhalHwContact_Keolabs_Init. Afterwards all
 * communication goes through the inherited Generic methods, which use the pinned structure. The
 * buffers stay pinned until the next Init or finalization because their addresses are handed to
 * native code.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace BraviNor
{
    namespace HalContact
    {
        public class Keolabs: Generic
        {
            public const int DEFAULT_TIMEOUT_MS = 5;
            public enum DTR
            {
                DTR_LOW = 0,
                DTR_HIGH = 1,
            }

            public enum RTS
            {
                RTS_LOW = 0,
                RTS_HIGH = 1,
            }

            public enum Parity
            {
                NONE = 0,
                ODD = 1,
                EVEN = 2,
            }

            /// <summary>
            /// Config identifiers for this component. Being nested, this enum is a distinct type
            /// from the Config taken by the inherited SetConfig32 and GetConfig32.
            /// </summary>
            public enum Config
            {
                BITRATE = 0xE000,
                STOPBITS = 0xE001,
                DTR = 0xE002,
                RTS = 0xE003,
                PARITY = 0xE004,
                FI = 0xE005,
                DI = 0xE006,
            }

            #region Init
            const int SHADOW_COUNT = 104; // APP_CFG_NUMOF_INSTANCES, int RAM for configuration shadow of instances)
            const int RESERVED_BUFFER_LEN = 32; // Reserve space in internal buffer for one T0 command
            const int RESERVED_BUFFER_CRC_LEN = 2; // 2byte suffix for T=1 RX buffer

            byte[] m_bTxBuffer;
            GCHandle m_pTxBuffer;
            byte[] m_bRxBuffer;
            GCHandle m_pRxBuffer;            
            byte[] m_bIntBuffer;
            GCHandle m_pIntBuffer;

            /// <summary>
            /// Managed mirror of the native data-params block, packed to 1 byte. The fixed arrays
            /// keep it blittable so it can be pinned, and pATR's 33 bytes match MAX_ATR_SIZE. Field
            /// order and sizes must match the native layout, because Init passes this struct's
            /// size.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public unsafe struct DataParams_t
            {
                public UInt16 wId;
                public IntPtr pBalDataParams;
                public IntPtr pTxBuffer;
                public UInt16 wTxBufSize;
                public UInt16 wTxBufLen;
                public IntPtr pRxBuffer;
                public UInt16 wRxBufSize;
                public UInt16 wRxBufLen;
                public UInt16 wRxBufStartPos;
                public UInt32 dwNumExpectedBytes;
                public UInt32 wATRLength;
                public fixed byte pATR[33];
                public IntPtr pIntBuffer;
                public UInt32 dwIntBufferLen;
                public UInt32 dwIntBufferSize;
                public UInt16 wTimingMode;
                public UInt64 qwTiming_ns;
                public byte bProtocolType;
                public fixed UInt32 wCfgShadow[SHADOW_COUNT];
            };

            /// <summary>
            /// Single-element array pinned in the constructor; element 0 is what native init
            /// receives by reference and what m_pDataParams points at.
            /// </summary>
            DataParams_t[] m_DataParamsInt;

            [DllImport("ObsariaRdLib.dll", CallingConvention = CallingConvention.Cdecl)]
            unsafe extern private static UInt16 phhalHwContact_Keolabs_Init(ref DataParams_t pDataParams,
                                                                     UInt16 wSizeOfDataParams,
                                                                     IntPtr pBalDataParams,
                                                                     IntPtr pTxBuffer,
                                                                     UInt16 wTxBufSize,
                                                                     IntPtr pRxBuffer,
                                                                     UInt16 wRxBufSize,
                                                                     IntPtr pInternalBuffer,
                                                                     UInt16 wInternalBufferLen);


            /// <summary>
            /// Sizes the buffers to fit the native 16-bit length parameters before allocating them.
            /// The internal size is computed from the caller's receive size before the T=1 suffix
            /// is added. For example, tx 256 and rx 512 give an internal buffer of 2*512+32 = 1056
            /// bytes and a 514-byte receive buffer.
            /// </summary>
            public Status_t Init(Bal.Generic pBal, int wTxBufferSize, int wRxBufferSize)
            {
                // With rx 40000, 2*40000+32 = 80032 exceeds 0xFFFF, so the 65535 cap is used
                // instead of the formula.
                int internalBufferSize = 0;
                // Compute the size of the internal buffer
                // Internal buffer size is 2* MAX(TxBufferSize, RxBufferSize) + 32
                if (2 * Math.Max(wTxBufferSize, wRxBufferSize) + RESERVED_BUFFER_LEN > 0xFFFF)
                {
                    // Use all the available buffer space
                    internalBufferSize = 0xFFFF;
                }
                else
                {
                    internalBufferSize = 2 * Math.Max(wTxBufferSize, wRxBufferSize) + RESERVED_BUFFER_LEN;
                }

                // For T=1, allocate an extra 2 bytes
                if (wRxBufferSize + RESERVED_BUFFER_CRC_LEN > 0xFFFF)
                {
                    // Use all the available buffer space
                    wRxBufferSize = 0xFFFF;
                }
                else
                {
                    // A receive size of 65534 would become 65536, so the cap branch sets 65535
                    // instead.
                    wRxBufferSize = wRxBufferSize + RESERVED_BUFFER_CRC_LEN;
                }

                // Free memory if necessary
                if (m_pTxBuffer.IsAllocated)
                {
                    // Releasing the old pins before allocating new arrays lets Init be called
                    // again without leaving the previous buffers pinned.
                    m_pTxBuffer.Free();
                }
                if (m_pRxBuffer.IsAllocated)
                {
                    m_pRxBuffer.Free();
                }               
                if (m_pIntBuffer.IsAllocated)
                {
                    m_pIntBuffer.Free();
                }

                // Allocate the buffers
                m_bTxBuffer = new byte[wTxBufferSize];
                m_bRxBuffer = new byte[wRxBufferSize];
                m_bIntBuffer = new byte[internalBufferSize];
                // Pinned so that the addresses passed below stay fixed while native code may use
                // them; the arrays are also kept in fields.
                m_pTxBuffer = GCHandle.Alloc(m_bTxBuffer, GCHandleType.Pinned);
                m_pRxBuffer = GCHandle.Alloc(m_bRxBuffer, GCHandleType.Pinned);
                m_pIntBuffer = GCHandle.Alloc(m_bIntBuffer, GCHandleType.Pinned);

                // Call the init
                Status_t Rdlib_Status; ;
                // m_DataParamsInt[0] is the pinned element, so the structure passed here is the
                // one that every inherited Generic method hands to native code.
                Rdlib_Status = phhalHwContact_Keolabs_Init( ref m_DataParamsInt[0],
                                                      (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
                                                      pBal.m_pDataParams,
                                                      m_pTxBuffer.AddrOfPinnedObject(),                                                                                                           
                                                      (UInt16)wTxBufferSize,
                                                      m_pRxBuffer.AddrOfPinnedObject(),
                                                      (UInt16)wRxBufferSize,
                                                      m_pIntBuffer.AddrOfPinnedObject(),
                                                      (UInt16)internalBufferSize);

                return Rdlib_Status;

            }

            /// <summary>
            /// Pins the data-params array at construction so that the inherited m_pDataParams is
            /// valid before Init runs.
            /// </summary>
            public Keolabs()
            {
                // Allocate the  Data Params for native library us
                m_DataParamsInt = new DataParams_t[1];
                m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
            }
            /// <summary>
            /// Frees every pinned handle that was allocated; the checks cover instances on which
            /// Init never ran.
            /// </summary>
            ~Keolabs()
            {
                if (m_pTxBuffer.IsAllocated)
                {
                    m_pTxBuffer.Free();
                }
                if (m_pRxBuffer.IsAllocated)
                {
                    m_pRxBuffer.Free();
                }              
                if (m_pIntBuffer.IsAllocated)
                {
                    m_pIntBuffer.Free();
                }
                if (m_pDataParamsInt.IsAllocated)
                {
                    m_pDataParamsInt.Free();
                }
            }
             /// <summary>
             /// Returns or replaces a copy of the structure. A modified copy reaches the
             /// native-visible element only when assigned back through the setter.
             /// </summary>
             public DataParams_t DataParams
            {
                get
                {
                    return m_DataParamsInt[0];
                }
                set
                {
                    m_DataParamsInt[0] = value;
                }
            }
            #endregion
        }
    }
}
