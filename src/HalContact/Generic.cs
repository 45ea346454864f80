/*
 * Implements IHalContact by forwarding each call to the matching phhalHwContact native function,
 * always passing m_pDataParams, the address of the data-params block that a derived class pinned
 * in its own constructor. Methods translate between managed arrays and native pointer and length
 * pairs, pass enum values as numeric codes, and return the native 16-bit status as Status_t. A
 * derived class must allocate m_pDataParamsInt before any of these methods run.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor
{
    namespace HalContact
    {
        public abstract class Generic : IHalContact
        {
            /// <summary>
            /// Allocated by derived constructors; this class only reads its address.
            /// </summary>
            protected GCHandle m_pDataParamsInt;
            /// <summary>
            /// The address of the pinned data-params array, which is also the address of its first
            /// element. Reading it while the handle is unallocated throws.
            /// </summary>
            public IntPtr m_pDataParams { get { return m_pDataParamsInt.AddrOfPinnedObject(); } }

            /// <summary>
            /// Size in bytes of the buffer that Activate hands to native code for the ATR.
            /// </summary>
            public const UInt16 MAX_ATR_SIZE = 33;

            #region DLL_METHODS

            [DllImport("ObsariaRdLib.dll", CallingConvention = CallingConvention.Cdecl)]
            extern private static UInt16 phhalHwContact_Exchange(IntPtr pDataParams,
                                                                 UInt16 wOption,
                                                                 byte[] pTxBuffer,
                                                                 UInt16 wTxLength,
                                                                 ref IntPtr ppRxBuffer,
                                                                 ref UInt16 pRxLength);

            [DllImport("ObsariaRdLib.dll", CallingConvention = CallingConvention.Cdecl)]
            extern private static UInt16 phhalHwContact_ApplyProtocolSettings(IntPtr pDataParams,
                                                                               byte[] pAtr,
                                                                               UInt16 wAtrLength,
                                                                               byte bProtocolType);

            [DllImport("ObsariaRdLib.dll", CallingConvention = CallingConvention.Cdecl)]
            extern private static UInt16 phhalHwContact_SetConfig32(IntPtr pDataParams,
                                                                    UInt16 wConfig,
                                                                    UInt32 wValue);

            [DllImport("ObsariaRdLib.dll", CallingConvention = CallingConvention.Cdecl)]
            extern private static UInt16 phhalHwContact_GetConfig32(IntPtr pDataParams,
                                                                    UInt16 wConfig,
                                                                    ref UInt32 pValue);

            [DllImport("ObsariaRdLib.dll", CallingConvention = CallingConvention.Cdecl)]
            extern private static UInt16 phhalHwContact_Wait(IntPtr pDataParams,
                                                             byte bUnit,
                                                             UInt16 wTimeout);

            [DllImport("ObsariaRdLib.dll", CallingConvention = CallingConvention.Cdecl)]
            extern private static UInt16 phhalHwContact_Activate(IntPtr pDataParams,
                                                                 byte[] pATRBuffer,
                                                                 ref UInt16 pwATRLength);

            [DllImport("ObsariaRdLib.dll", CallingConvention = CallingConvention.Cdecl)]
            extern private static UInt16 phhalHwContact_Deactivate(IntPtr pDataParams);

            [DllImport("ObsariaRdLib.dll", CallingConvention = CallingConvention.Cdecl)]
            extern private static UInt16 phhalHwContact_ClockStop(IntPtr pDataParams,
                                                                  UInt16 wTgClockCount,
                                                                  UInt16 wThClockCount,
                                                                  UInt32 dwPinState);

            [DllImport("ObsariaRdLib.dll", CallingConvention = CallingConvention.Cdecl)]
            extern private static UInt16 phhalHwContact_InitContactReader(IntPtr pDataParams);

            #endregion


            #region IHalContact

            /// <summary>
            /// pTxBuffer must be non-null because its Length is read. The native response is copied
            /// into a new managed array of exactly the reported length; a length of 12 gives a
            /// 12-byte array.
            /// </summary>
            public Status_t Exchange(int wOption, byte[] pTxBuffer, out byte[] pRxBuffer)
            {
                Status_t status;
                UInt16 length = 0;
                IntPtr pBuff = IntPtr.Zero;

                status = phhalHwContact_Exchange(m_pDataParams,
                                                 (UInt16)wOption,
                                                 pTxBuffer,
                                                 (UInt16)pTxBuffer.Length,
                                                 ref pBuff,
                                                 ref length);

                // A zero pointer or a zero length yields null, so callers test for null rather
                // than for an empty array.
                if (pBuff != IntPtr.Zero && (length > 0))
                {
                    pRxBuffer = new byte[length];
                    Marshal.Copy(pBuff, pRxBuffer, 0, length);
                }
                else
                {
                    pRxBuffer = null;
                }

                return status;
            }

            /// <summary>
            /// A null ATR is passed as a null pointer with length 0; otherwise its full length is
            /// sent.
            /// </summary>
            public Status_t ApplyProtocolSettings(Protocol bProtocol, byte[] Atr = null)
            {
                return phhalHwContact_ApplyProtocolSettings(m_pDataParams,
                                                            Atr,
                                                            Atr == null ? (UInt16)0 : (UInt16)Atr.Length,
                                                            (byte)bProtocol);
            }

            public Status_t SetConfig32(Config wConfig, UInt32 wValue)
            {
                return phhalHwContact_SetConfig32(m_pDataParams,
                                                  (UInt16)wConfig,
                                                  wValue);
            }

            /// <summary>
            /// value starts at 0, so pValue is 0 when the native call does not write it.
            /// </summary>
            public Status_t GetConfig32(Config wConfig, out UInt32 pValue)
            {
                Status_t status;
                UInt32 value = 0;

                status = phhalHwContact_GetConfig32(m_pDataParams,
                                                    (UInt16)wConfig,
                                                    ref value);
                pValue = value;
                return status;
            }

            /// <summary>
            /// Gives 32-bit settings access that turns any non-success status into an Exception
            /// carrying the status text. For example, hal[cfg] = 5 calls SetConfig32 and throws
            /// unless the result is SUCCESS.
            /// </summary>
            public UInt32 this[Config wConfig]
            {
                get
                {
                    UInt32 pValue;
                    Status_t rdlibStatus = GetConfig32(wConfig, out pValue);
                    if (rdlibStatus.Error != Error_Gen.SUCCESS)
                    {
                        throw new Exception(rdlibStatus.ToString());
                    }
                    return pValue;
                }
                set
                {
                    Status_t rdlibStatus = SetConfig32(wConfig, value);
                    if (rdlibStatus.Error != Error_Gen.SUCCESS)
                    {
                        throw new Exception(rdlibStatus.ToString());
                    }
                }
            }

            /// <summary>
            /// The timeout is narrowed to UInt16 for the native call; bUnit is passed unchanged.
            /// </summary>
            public Status_t Wait(byte bUnit, int wTimeout)
            {
                return phhalHwContact_Wait(m_pDataParams,
                                           bUnit,
                                           (UInt16)wTimeout);
            }

            /// <summary>
            /// Gives native code a MAX_ATR_SIZE buffer, then trims it to the reported length, so a
            /// 19-byte ATR leaves a 19-byte array. A zero length yields null whatever the status.
            /// </summary>
            public Status_t Activate(out byte[] pATRBuffer)
            {
                pATRBuffer = new byte[MAX_ATR_SIZE];
                Status_t status;
                UInt16 AtrLength = 0;

                status = phhalHwContact_Activate(m_pDataParams,
                                                 pATRBuffer,
                                                 ref AtrLength);

                if (AtrLength > 0) Array.Resize(ref pATRBuffer, AtrLength);
                else pATRBuffer = null;

                return status;
            }

            /// <summary>
            /// Deactivate and the methods below carry no buffers and forward their arguments with
            /// the data-params address.
            /// </summary>
            public Status_t Deactivate()
            {
                return phhalHwContact_Deactivate(m_pDataParams);
            }

            public Status_t ClockStop(UInt16 wTgClockCount,
                                      UInt16 wThClockCount,
                                      UInt32 dwPinState)
            {
                return phhalHwContact_ClockStop(m_pDataParams,
                                                wTgClockCount,
                                                wThClockCount,
                                                dwPinState);
            }

            public Status_t InitContactReader()
            {
                return phhalHwContact_InitContactReader(m_pDataParams);
            }



            #endregion


        }
    }
}
