/*
 * Connects a native ISO 14443-4 layer to a managed IPalI14443p4 implementation. Init wraps nine
 * private methods in delegates, turns each into an unmanaged function pointer and passes them,
 * with a context pointer, to the native init function, which fills the pinned DataParams_t. When
 * native code calls one of those pointers, the matching cb method forwards its arguments to
 * m_ExtPal and casts the returned Status_t to UInt16. Exchange replies are copied into a pinned
 * receive buffer, and that buffer's address is handed back to the native caller. Init must run
 * before any callback fires, because it sets m_ExtPal and m_RxBuffer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BraviNor.palI14443p4
{
    public class Callback : Generic
    {
        /// <summary>
        /// The list positions 0 to 8 match the order of the callback parameters passed to the
        /// native init function, so insert or reorder entries only together with that call.
        /// </summary>
        List<Delegate> m_Callbacks; // Callbacks garbage collection prevention
        IPalI14443p4 m_ExtPal;
        /// <summary>
        /// This buffer is pinned through m_pRxBuffer, and its address is what native code receives
        /// as the exchange response. Each exchange overwrites it from offset 0.
        /// </summary>
        byte[] m_RxBuffer;
        GCHandle m_pRxBuffer;

        [DllImport("ObsariaRdLib.dll", EntryPoint = "phpalI14443p4_Callback_Init")]
        static extern UInt16 phpalI14443p4_Callback_Init(ref DataParams_t pDataParams, UInt16 wSizeOfDataParams,
            IntPtr pSetProtocolCb,
            IntPtr pResetProtocolCb,
            IntPtr pDeselectCb,
            IntPtr pPresCheckCb,
            IntPtr pExchangeCb,
            IntPtr pSetConfigCb,
            IntPtr pGetConfigCb,
            IntPtr pSParamFrameFormatCb,
            IntPtr pSParamBitRatesCb,
            IntPtr pCbContext);


        /// <summary>
        /// This is a one-element array, so the constructor can pin it and native code can keep the
        /// address of element 0.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct DataParams_t {
            UInt16 wId;
            IntPtr pSetProtocolCb;
            IntPtr pResetProtocolCb;
            IntPtr pDeselectCb;
            IntPtr pPresCheckCb;
            IntPtr pExchangeCb;
            IntPtr pSetConfigCb;
            IntPtr pGetConfigCb;
            IntPtr pSParamFrameFormatCb;
            IntPtr pSParamBitRatesCb;
            IntPtr pCbContext;
        }

        private DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }

        //
        // Callback functions
        //

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate UInt16 SetProtocolDelegate(byte bCidEnable, byte bCid, byte bNadEnable, byte bNad, byte bFwi, byte bFsdi, byte bFsci, IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate UInt16 ResetProtocolDelegate(IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate UInt16 DeselectDelegate(IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate UInt16 PresCheckDelegate(IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate UInt16 ExchangeDelegate(UInt16 wOption, IntPtr pTxBuffer, UInt16 wTxLength, ref IntPtr ppRxBuffer, ref UInt16 pRxLength, IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate UInt16 SetConfigDelegate(UInt16 wConfig, UInt16 wValue, IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate UInt16 GetConfigDelegate(UInt16 wConfig, ref UInt16 pValue, IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate UInt16 SParamFrameFormatDelegate(byte bMode, ref byte pbFramePcd2Picc, ref byte pbFramePicc2Pcd, ref byte pbFramingOptionsPcd2Picc, ref byte pbFramingOptionsPicc2Pcd, IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate UInt16 SParamBitRatesDelegate(byte bMode, ref UInt16 pwBitRatePcd2Picc, ref UInt16 pwBitRatePicc2Pcd, ref byte pbFramingOptions, IntPtr pContext);

        // Private CALLBACKS
        private UInt16 cbSetProtocol(byte bCidEnable, byte bCid, byte bNadEnable, byte bNad, byte bFwi, byte bFsdi, byte bFsci, IntPtr pContext)
        {
            return (UInt16)(m_ExtPal.SetProtocol(bCidEnable, bCid, bNadEnable, bNad, bFwi, bFsdi, bFsci));
        }

        private UInt16 cbResetProtocol(IntPtr pContext)
        {
            return (UInt16)(m_ExtPal.ResetProtocol());
        }

        private UInt16 cbDeselect(IntPtr pContext)
        {
            return (UInt16)(m_ExtPal.Deselect());
        }

        private UInt16 cbPresCheck(IntPtr pContext)
        {
            return (UInt16)(m_ExtPal.PresCheck());
        }

        /// <summary>
        /// Copies wTxLength bytes one at a time from the native transmit pointer into a managed
        /// array, then calls the managed Exchange.
        /// </summary>
        private UInt16 cbExchange(UInt16 wOption, IntPtr pTxBuffer, UInt16 wTxLength, ref IntPtr ppRxBuffer, ref UInt16 pRxLength, IntPtr pContext)
        {
            Status_t status;

            byte[] pTmp = new byte[wTxLength];
            byte[] pRxBuffer;

            for (int i=0; i < wTxLength; i++)
            {
                pTmp[i] = Marshal.ReadByte(pTxBuffer, i);
            }

            // The length is cleared first, so a null or empty reply reports length 0 and leaves
            // ppRxBuffer as the caller passed it.
            pRxLength = 0;
             
            status = m_ExtPal.Exchange(wOption, pTmp, out pRxBuffer);
            if (pRxBuffer != null && pRxBuffer.Length > 0)
            {
                // If the reply is too large, this returns BUFFER_OVERFLOW instead of Exchange's
                // own status and copies nothing. For example, with RxBufferSize 256, a 300-byte
                // reply overflows, while a 10-byte reply is copied and reported as length 10.
                if (pRxBuffer.Length > m_RxBuffer.Length)
                    return (UInt16)(new Status_t(Error_CompCode.PAL_ISO14443P4, Error_Comm.BUFFER_OVERFLOW));

                int i = 0;
                System.Array.Copy(pRxBuffer, i, m_RxBuffer, i, pRxBuffer.Length - i);

                // Native code reads the reply from this pinned array. The data stays valid until
                // the next exchange or the next Init replaces the buffer.
                ppRxBuffer = m_pRxBuffer.AddrOfPinnedObject();
                pRxLength = (UInt16)pRxBuffer.Length;
            }

            return (UInt16)status;
        }

        private UInt16 cbSetConfig(UInt16 wConfig, UInt16 wValue, IntPtr pContext)
        {
            return (UInt16)m_ExtPal.SetConfig((Config)wConfig, wValue);
        }

        private UInt16 cbGetConfig(UInt16 wConfig, ref UInt16 pValue, IntPtr pContext)
        {
            // The out value is written straight back through the native pointer.
            return (UInt16)m_ExtPal.GetConfig((Config)wConfig, out pValue);
        }

        private UInt16 cbSParamFrameFormat(byte bMode, ref byte pbFramePcd2Picc, ref byte pbFramePicc2Pcd, ref byte pbFramingOptionsPcd2Picc, ref byte pbFramingOptionsPicc2Pcd, IntPtr pContext)
        {
            return (UInt16)m_ExtPal.SParamFrameFormat(bMode, ref pbFramePcd2Picc, ref pbFramePicc2Pcd, ref pbFramingOptionsPcd2Picc, ref pbFramingOptionsPicc2Pcd);
        }

        private UInt16 cbSParamBitRates(byte bMode, ref UInt16 pwBitRatePcd2Picc, ref UInt16 pwBitRatePicc2Pcd, ref byte pbFramingOptions, IntPtr pContext)
        {
            return (UInt16)m_ExtPal.SParamBitRates(bMode,  ref pwBitRatePcd2Picc, ref pwBitRatePicc2Pcd, ref pbFramingOptions);
        }

        /// <summary>
        /// Uses IntPtr.Zero as the context that native code passes back to every callback.
        /// </summary>
        public Status_t Init(IPalI14443p4 ExtPal, Int32 RxBufferSize)
        {
            return Init(ExtPal, RxBufferSize, cbContext : IntPtr.Zero);
        }

        public Status_t Init(IPalI14443p4 ExtPal, Int32 RxBufferSize, IntPtr cbContext)
        {
            // Each Init builds a fresh delegate list. The function pointers from this call stay
            // valid only while this list stays referenced.
            m_Callbacks = new List<Delegate>{
                new SetProtocolDelegate(cbSetProtocol),
                new ResetProtocolDelegate(cbResetProtocol),
                new DeselectDelegate(cbDeselect),
                new PresCheckDelegate(cbPresCheck),
                new ExchangeDelegate(cbExchange),
                new SetConfigDelegate(cbSetConfig),
                new GetConfigDelegate(cbGetConfig),
                new SParamFrameFormatDelegate(cbSParamFrameFormat),
                new SParamBitRatesDelegate(cbSParamBitRates)
                };

            m_ExtPal = ExtPal;
            // Allocate memory for receive buffer 
            if (m_pRxBuffer.IsAllocated)
                m_pRxBuffer.Free();

            m_RxBuffer = new byte[RxBufferSize];
            m_pRxBuffer = GCHandle.Alloc(m_RxBuffer, GCHandleType.Pinned);

            // The function pointers are taken from the stored delegates rather than from
            // temporaries, which keeps them reachable after this call returns.
            return (Status_t)phpalI14443p4_Callback_Init(ref m_DataParamsInt[0], (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[0]),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[1]),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[2]),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[3]),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[4]),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[5]),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[6]),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[7]),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[8]),
                cbContext);
        }

        // Constructor
        public Callback() : base()
        {
            // The data parameter array is pinned for the object's whole lifetime.
            m_DataParamsInt = new DataParams_t[1];

            // Pin Buffers
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        // Destructor
        ~Callback()
        {
            // Both handles are checked with IsAllocated, because m_pRxBuffer is allocated only if
            // Init was called.
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
            if (m_pRxBuffer.IsAllocated)
                m_pRxBuffer.Free();
        }
    }
}
