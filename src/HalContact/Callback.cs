/*
 * Bridges native contact HAL callbacks to a managed IHalContact implementation. Init wraps nine
 * private methods in delegates, turns them into function pointers and registers them with
 * phhalHwContact_Callback_Init, so calls made from native code arrive at the cb methods. Each cb
 * method turns native pointers and lengths into managed arrays, forwards the call to the stored
 * m_ExtHal, and writes results back into native memory or into the pinned receive buffer. The
 * delegate list and the pinned receive buffer are held in fields and replaced only by a later
 * Init, and the pinned data-params array is released only on finalization, because native code
 * holds their addresses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace BraviNor
{
    namespace HalContact
    {
        public class Callback : Generic
        {
            #region STRUCTURED_PARAMETERS

            /// <summary>
            /// Managed mirror of the native callback data-params block, packed to 1 byte. Field
            /// order and sizes must match the native layout, because Init passes this struct's size
            /// and a reference to it to phhalHwContact_Callback_Init. The function-pointer fields
            /// follow the same order as that call's arguments.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            struct DataParams_t
            {
                UInt16 wId;
                IntPtr pExchangeCb;
                IntPtr pApplyProtocolSettingsCb;
                IntPtr pSetConfig32Cb;
                IntPtr pGetConfig32Cb;
                IntPtr pActivateCb;
                IntPtr pDeactivateCb;
                IntPtr pClockStopCb;
                IntPtr pWaitCb;
                IntPtr pInitContactReader;
                IntPtr pCbContext;
            };

            #endregion

            #region Init

            /// <summary>
            /// The nine callback pointers must be passed in exactly this order, and Init builds
            /// them from m_Callbacks by index to match.
            /// </summary>
            [DllImport("ObsariaRdLib.dll", CallingConvention = CallingConvention.Cdecl)]
            extern private static UInt16 phhalHwContact_Callback_Init(ref DataParams_t pDataParams,
                                                                      UInt16 wSizeOfDataParams,
                                                                      IntPtr pExchangeCb,
                                                                      IntPtr pApplyProtocolSettingsCb,
                                                                      IntPtr pSetConfig32Cb,
                                                                      IntPtr pGetConfig32Cb,
                                                                      IntPtr pActivateCb,
                                                                      IntPtr pDeactivateCb,
                                                                      IntPtr pClockStopCb,
                                                                      IntPtr pWaitCb,
                                                                      IntPtr pInitContactReader,
                                                                      IntPtr pCbContext);


            #endregion

            #region CALLBACK_DELEGATES
            //Delegates for callbacks
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate UInt16 ExchangeDelegate(UInt16 wOption,
                                                      IntPtr pTxBuffer,
                                                      UInt16 wTxLength,
                                                      ref IntPtr ppRxBuffer,
                                                      ref UInt16 pRxLength,
                                                      IntPtr pContext);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate UInt16 ApplyProtocolSettingsDelegate(IntPtr Atr,
                                                                   UInt16 wAtrLength,
                                                                   byte bProtocolType,
                                                                   IntPtr pContext);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate UInt16 SetConfig32Delegate(Config wConfig,
                                                        UInt32 wValue,
                                                        IntPtr pContext);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate UInt16 GetConfig32Delegate(Config wConfig,
                                                        ref UInt32 pValue,
                                                        IntPtr pContext);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate UInt16 WaitDelegate(byte bUnit,
                                                 int wTimeout,
                                                 IntPtr pContext);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate UInt16 ActivateDelegate(IntPtr pATRBuffer,
                                                     ref Int16 pwATRLenght,
                                                     IntPtr pContext);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate UInt16 DeactivateDelegate(IntPtr pContext);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate UInt16 ClockStopDelegate(UInt16 wTgClockCount,
                                                      UInt16 wThClockCount,
                                                      UInt32 dwPinState,
                                                      IntPtr pContext);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate UInt16 InitContactReaderDelegate(IntPtr pContext);

            /// <summary>
            /// Holds the delegate objects whose function pointers were given to native code.
            /// Keeping them referenced here stops the garbage collector from collecting them, which
            /// would leave native code calling into freed thunks. The list order is the argument
            /// order Init relies on.
            /// </summary>
            List<Delegate> m_Callbacks;

            /// <summary>
            /// The managed HAL that every callback forwards to. Init assigns it before the native
            /// init call, so it is already set when the registered callbacks can first be reached.
            /// </summary>
            IHalContact m_ExtHal;

            /// <summary>
            /// Native exchange entry point. It copies wTxLength bytes from pTxBuffer into a managed
            /// array (wTxLength 5 reads offsets 0 to 4), then forwards them to m_ExtHal.Exchange. A
            /// non-empty response is copied into the pinned m_RxBuffer, and ppRxBuffer is pointed
            /// at it, so native code reads memory that does not move. The next exchange overwrites
            /// that memory.
            /// </summary>
            UInt16 cbExchange(UInt16 wOption,
                               IntPtr pTxBuffer,
                               UInt16 wTxLength,
                               ref IntPtr ppRxBuffer,
                               ref UInt16 pRxLength,
                               IntPtr pContext)
            {
                Status_t Rdlib_Status;
                byte[] managed_TxBuffer = new byte[wTxLength];
                byte[] managed_RxBuffer;

                for (int i = 0; i < wTxLength; i++)
                {
                    managed_TxBuffer[i] = Marshal.ReadByte(pTxBuffer, i);
                }

                // Reset first, so that a null response, an empty response or an overflow reports
                // zero received bytes; ppRxBuffer is left unchanged in those cases.
                pRxLength = 0;
                Rdlib_Status = m_ExtHal.Exchange(wOption, managed_TxBuffer, out managed_RxBuffer);

                if (managed_RxBuffer != null)
                {
                    if (managed_RxBuffer.Length != 0)
                    {
                        // A response longer than the buffer sized by Init is not copied, and the
                        // overflow status replaces whatever the managed exchange returned. For
                        // example, RxBufferSize 256 with a 300-byte response takes this branch.
                        if (managed_RxBuffer.Length > m_RxBuffer.Length)
                        {
                            return new Status_t(Error_CompCode.HAL, Error_Comm.BUFFER_OVERFLOW);
                        }
                        Array.Copy(managed_RxBuffer, m_RxBuffer, managed_RxBuffer.Length);
                        // This address stays valid only while m_pRxBuffer stays pinned; a later
                        // Init frees it and pins a new array.
                        ppRxBuffer = m_pRxBuffer.AddrOfPinnedObject();
                        pRxLength = (UInt16)managed_RxBuffer.Length;
                    }
                }

                // The Status_t is returned as the native UInt16 status through an implicit
                // conversion.
                return Rdlib_Status;
            }

            /// <summary>
            /// Copies wAtrLength ATR bytes out of native memory and passes them, with the protocol
            /// byte cast to Protocol, to the managed HAL. A length of zero yields an empty array
            /// rather than null.
            /// </summary>
            UInt16 cbApplyProtocolSettings(IntPtr Atr,
                                            UInt16 wAtrLength,
                                            byte bProtocolType,
                                            IntPtr pContext)
            {
                byte[] managed_Atr = new byte[wAtrLength];

                for (int i = 0; i < wAtrLength; i++)
                {
                    managed_Atr[i] = Marshal.ReadByte(Atr, i);
                }

                return m_ExtHal.ApplyProtocolSettings((Protocol)bProtocolType, managed_Atr);
            }

            UInt16 cbSetConfig32(Config wConfig, UInt32 wValue, IntPtr pContext)
            {
                return m_ExtHal.SetConfig32(wConfig, wValue);
            }

            /// <summary>
            /// The native ref parameter is passed as the managed out argument, so whatever the
            /// managed HAL assigns is written straight back to the native caller.
            /// </summary>
            UInt16 cbGetConfig32(Config wConfig, ref UInt32 pValue, IntPtr pContext)
            {
                return m_ExtHal.GetConfig32(wConfig, out pValue);
            }

            UInt16 cbWait(byte bUnit, int wTimeout, IntPtr pContext)
            {
                return m_ExtHal.Wait(bUnit, wTimeout);
            }

            /// <summary>
            /// Writes each ATR byte returned by the managed HAL into pATRBuffer, starting at offset
            /// zero, and reports the count. A 20-byte ATR fills offsets 0 to 19 and sets the length
            /// to 20; a null ATR writes nothing and reports 0.
            /// </summary>
            UInt16 cbActivate(IntPtr pATRBuffer, ref Int16 pwATRLenght, IntPtr pContext)
            {
                Status_t Rdlib_Status;
                byte[] Atr_buff;

                Rdlib_Status = m_ExtHal.Activate(out Atr_buff);
                if (Atr_buff != null)
                {
                    for (int i = 0; i < Atr_buff.Length; i++)
                    {
                        Marshal.WriteByte(pATRBuffer, i, Atr_buff[i]);
                    }

                    pwATRLenght = (Int16)Atr_buff.Length;
                }
                else
                {
                    pwATRLenght = 0;
                }
                return Rdlib_Status;
            }

            /// <summary>
            /// Deactivate, clock stop and reader init carry no buffers, so they forward directly
            /// and, like every callback here, ignore pContext.
            /// </summary>
            UInt16 cbDeactivate(IntPtr pContext)
            {
                return m_ExtHal.Deactivate();
            }

            UInt16 cbClockStop(UInt16 wTgClockCount,
                               UInt16 wThClockCount,
                               UInt32 dwPinState,
                               IntPtr pContext)
            {
                return m_ExtHal.ClockStop(wTgClockCount,
                                          wThClockCount,
                                          dwPinState);
            }

            UInt16 cbInitContactReader(IntPtr pContext)
            {
                return m_ExtHal.InitContactReader();
            }
            #endregion


            /// <summary>
            /// Builds the nine delegates, stores ExtHal, allocates a pinned receive buffer of
            /// RxBufferSize bytes and registers everything with the native library. Calling it
            /// again replaces the delegates and frees the previous receive buffer before pinning a
            /// new one.
            /// </summary>
            public Status_t Init(IHalContact ExtHal, int RxBufferSize)
            {
                // The Add order fixes the indices read below: 0 exchange, 1 apply protocol
                // settings, 2 set config, 3 get config, 4 activate, 5 deactivate, 6 clock stop, 7
                // wait, 8 init reader. Reordering these lines would hand native code the wrong
                // function for a slot.
                m_Callbacks = new List<Delegate>();
                m_Callbacks.Add(new ExchangeDelegate(cbExchange));
                m_Callbacks.Add(new ApplyProtocolSettingsDelegate(cbApplyProtocolSettings));
                m_Callbacks.Add(new SetConfig32Delegate(cbSetConfig32));
                m_Callbacks.Add(new GetConfig32Delegate(cbGetConfig32));
                m_Callbacks.Add(new ActivateDelegate(cbActivate));
                m_Callbacks.Add(new DeactivateDelegate(cbDeactivate));
                m_Callbacks.Add(new ClockStopDelegate(cbClockStop));
                m_Callbacks.Add(new WaitDelegate(cbWait));
                m_Callbacks.Add(new InitContactReaderDelegate(cbInitContactReader));
                
                m_ExtHal = ExtHal;

                // Allocate the buffers
                if (m_pRxBuffer.IsAllocated)
                {
                    // Freeing the previous pin before the array is replaced keeps repeated Init
                    // calls from leaving old buffers pinned.
                    m_pRxBuffer.Free();
                }
                m_RxBuffer = new byte[RxBufferSize];
                m_pRxBuffer = GCHandle.Alloc(m_RxBuffer, GCHandleType.Pinned);

                // Call init
                Status_t Rdlib_Status;
                // m_DataParamsInt[0] is the element pinned by the constructor, so the structure
                // passed here is the one whose address Generic hands to every phhalHwContact call.
                // The context pointer is zero because the callbacks reach their state through this
                // instance instead.
                Rdlib_Status = phhalHwContact_Callback_Init(ref m_DataParamsInt[0],
                                                      (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
                                                      Marshal.GetFunctionPointerForDelegate(m_Callbacks[0]),
                                                      Marshal.GetFunctionPointerForDelegate(m_Callbacks[1]),
                                                      Marshal.GetFunctionPointerForDelegate(m_Callbacks[2]),
                                                      Marshal.GetFunctionPointerForDelegate(m_Callbacks[3]),
                                                      Marshal.GetFunctionPointerForDelegate(m_Callbacks[4]),
                                                      Marshal.GetFunctionPointerForDelegate(m_Callbacks[5]),
                                                      Marshal.GetFunctionPointerForDelegate(m_Callbacks[6]),
                                                      Marshal.GetFunctionPointerForDelegate(m_Callbacks[7]),
                                                      Marshal.GetFunctionPointerForDelegate(m_Callbacks[8]),
                                                      IntPtr.Zero);

                return Rdlib_Status;
            }


            /// <summary>
            /// Receive buffer whose pinned address cbExchange returns to native code; its length
            /// caps the size of a response.
            /// </summary>
            byte[] m_RxBuffer;
            GCHandle m_pRxBuffer;

            /// <summary>
            /// A one-element array, so that the structure can be pinned by the constructor and
            /// passed by reference to the native init.
            /// </summary>
            DataParams_t[] m_DataParamsInt;

            /// <summary>
            /// Pinning happens at construction, before Init, because Generic's m_pDataParams reads
            /// this handle's address.
            /// </summary>
            public Callback()
            {
                // Allocate the Data Params for native library use
                m_DataParamsInt = new DataParams_t[1];
                m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
            }
            /// <summary>
            /// Each handle is checked before freeing because Init may never have run, which leaves
            /// m_pRxBuffer unallocated.
            /// </summary>
            ~Callback()
            {
                if (m_pDataParamsInt.IsAllocated)
                {
                    m_pDataParamsInt.Free();
                }

                if (m_pRxBuffer.IsAllocated)
                {
                    m_pRxBuffer.Free();
                }
            }


            /// <summary>
            /// Returns or replaces a copy of the pinned structure. Because it is a struct, a change
            /// to a returned value does not reach the native-visible element until it is assigned
            /// back.
            /// </summary>
            DataParams_t DataParams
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
        }
    }
}
