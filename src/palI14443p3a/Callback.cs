/*
 * Lets managed code act as the ISO 14443-3A protocol layer for the native ObsariaRdLib library.
 * Init wraps twelve private methods as cdecl delegates and hands their function pointers to the
 * native init call. When the library calls one of them, it forwards the call to the IPalI14443p3a
 * implementation. Inbound unmanaged bytes are copied into managed arrays, and results are copied
 * back into caller buffers or a pinned receive buffer. The constructor must run first, then Init,
 * before any callback can arrive; the delegates, implementation and receive buffer live in fields
 * until the object is finalised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace BraviNor.palI14443p3a
{
    /// <summary>
    /// A callback container to host a palI14443p3a level compatible software in a host application.
    /// Because C# and C++ are object based languages it is required to use an object scope to store the callback container in the object of the host application.
    /// The callbacks are forwarded to an implementation of the interface (\ref BraviNor.palI14443p3a.IPalI14443p3a).\n
    /// To enable communication between the Callback device and the reader device you have to use the functions for \ref BraviNor.palI14443p3a.Mf as well because the tag type of the reader device define the call/tag behaviour of the Callback device. 
    /// </summary>
    public class Callback : Generic
    {
        /// <summary>
        /// \internal Internal class for marshaling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct DataParams_t
        {
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            ushort wId;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pRequestACb;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pRequestSCb;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pWakeUpACb;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pWakeUpSCb;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pHaltACb;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pAnticollisionCb;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pSelectCb;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pActivateCardCb;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pExchangeCb;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pGetSerialNoCb;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pGetConfigCb;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pSetConfigCb;            
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            System.IntPtr pCbContext;
        }
        /// <summary>
        /// Holds exactly one element and is pinned by the constructor, so the struct the native
        /// init call fills keeps a fixed address for the object's lifetime.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// Holds the callback delegates for as long as the object lives, so the garbage collector
        /// does not collect them while native code still holds their function pointers.
        /// </summary>
        private System.Collections.Generic.List<Delegate> m_Callbacks;
        /// <summary>
        /// The parameter order must match the index order of m_Callbacks used when Init builds this
        /// call.
        /// </summary>
        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phpalI14443p3a_Callback_Init(ref DataParams_t pDataParams, ushort wSizeOfDataParams, IntPtr pRequestACb, IntPtr pRequestSCb, IntPtr pWakeUpACb, IntPtr pWakeUpSCb, IntPtr pHaltACb, IntPtr pAnticollisionCb, IntPtr pSelectCb, IntPtr pActivateCardCb, IntPtr pExchangeCb, IntPtr pGetSerialNoCb, IntPtr pGetConfigCb, IntPtr pSetConfigCb, IntPtr pCbContext);

        /// <summary>
        /// Each delegate below fixes one native callback signature with the cdecl convention; ref
        /// parameters reach native code as pointers to its own byte or ushort variables.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort RequestADelegate(System.IntPtr pAtqa, System.IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort RequestSDelegate(System.IntPtr pAtqs, System.IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort WakeUpADelegate(System.IntPtr pAtqa, System.IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort WakeUpSDelegate(System.IntPtr pAtqs, System.IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort HaltADelegate(System.IntPtr pContext);
        /// <summary>
        /// pNvbUidOut is passed by reference, so the implementation's out value is written straight
        /// into the caller's variable.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort AnticollisionDelegate(byte bCascadeLevel, System.IntPtr pUidIn, byte bNvbUidIn, System.IntPtr pUidOut, ref byte pNvbUidOut, System.IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort SelectDelegate(byte bCascadeLevel, System.IntPtr pUidIn, ref byte pSak, System.IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort ActivateCardDelegate(System.IntPtr pUidIn, byte bLenUidIn, System.IntPtr pUidOut, ref byte pLenUidOut, ref byte pSak, ref byte pMoreCardsAvailable, System.IntPtr pContext);
        /// <summary>
        /// ppRxBuffer lets the callback return an address instead of copying into a caller buffer;
        /// cbExchange sets it to the pinned receive buffer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort ExchangeDelegate(ushort wOption, System.IntPtr pTxBuffer, ushort wTxLength, ref IntPtr ppRxBuffer, ref ushort pRxLength, System.IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort GetSerialNoDelegate(System.IntPtr pUidOut, ref byte pLenUidOut, System.IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort GetConfigDelegate(ushort wConfig, ref ushort pValue, System.IntPtr pContext);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate ushort SetConfigDelegate(ushort wConfig, ushort wValue, System.IntPtr pContext);
        private ushort cbRequestA(System.IntPtr pAtqa, System.IntPtr pContext)
        {
            // A null answer pointer is rejected before the implementation is called, so RequestA
            // never runs in that case.
            if (pAtqa == System.IntPtr.Zero) return (ushort)new Status_t(Error_CompCode.PAL_ISO14443P3A, Error_Comm.INVALID_PARAMETER);

            byte[] abAtqa;
            // m_ExtPal is assigned only in Init, so a callback that arrives before Init throws a
            // NullReferenceException here.
            Status_t retVal = m_ExtPal.RequestA(out abAtqa);
            // A null or empty answer writes nothing, and the implementation's status is returned
            // as is, even on success.
            if (abAtqa != null)
            {
                if (abAtqa.Length > 0)
                {
                    // At most 2 bytes fit the caller's buffer: a 3-byte answer returns
                    // BUFFER_OVERFLOW, nothing is written, and the implementation's own status is
                    // dropped.
                    if (abAtqa.Length > 2) return (ushort)new Status_t(Error_CompCode.PAL_ISO14443P3A, Error_Comm.BUFFER_OVERFLOW);
                    // Bytes are written one at a time at offsets 0 and up from pAtqa.
                    for (int i = 0;i < abAtqa.Length;i++)
                        Marshal.WriteByte(pAtqa, i, abAtqa[i]);
                }
            }
            return (ushort)retVal;
        }
        private ushort cbRequestS(System.IntPtr pAtqs, System.IntPtr pContext)
        {
            // Follows the same null check, 2-byte bound and copy as cbRequestA, with the answer
            // coming from RequestS.
            if (pAtqs == System.IntPtr.Zero) return (ushort)new Status_t(Error_CompCode.PAL_ISO14443P3A, Error_Comm.INVALID_PARAMETER);

            byte[] abAtqs;
            Status_t retVal = m_ExtPal.RequestS(out abAtqs);
            if (abAtqs != null)
            {
                if (abAtqs.Length > 0)
                {
                    if (abAtqs.Length > 2) return (ushort)new Status_t(Error_CompCode.PAL_ISO14443P3A, Error_Comm.BUFFER_OVERFLOW);
                    for (int i = 0; i < abAtqs.Length; i++)
                        Marshal.WriteByte(pAtqs, i, abAtqs[i]);
                }
            }
            return (ushort)retVal;
        }
        private ushort cbWakeUpA(System.IntPtr pAtqa, System.IntPtr pContext)
        {
            // Follows the same flow as cbRequestA, with the answer coming from WakeUpA.
            if (pAtqa == System.IntPtr.Zero) return (ushort)new Status_t(Error_CompCode.PAL_ISO14443P3A, Error_Comm.INVALID_PARAMETER);

            byte[] abAtqa;
            Status_t retVal = m_ExtPal.WakeUpA(out abAtqa);
            if (abAtqa != null)
            {
                if (abAtqa.Length > 0)
                {
                    if (abAtqa.Length > 2) return (ushort)new Status_t(Error_CompCode.PAL_ISO14443P3A, Error_Comm.BUFFER_OVERFLOW);
                    for (int i = 0; i < abAtqa.Length; i++)
                        Marshal.WriteByte(pAtqa, i, abAtqa[i]);
                }
            }
            return (ushort)retVal;
        }
        private ushort cbWakeUpS(System.IntPtr pAtqs, System.IntPtr pContext)
        {
            // Follows the same flow as cbRequestA, with the answer coming from WakeUpS.
            if (pAtqs == System.IntPtr.Zero) return (ushort)new Status_t(Error_CompCode.PAL_ISO14443P3A, Error_Comm.INVALID_PARAMETER);

            byte[] abAtqs;
            Status_t retVal = m_ExtPal.WakeUpS(out abAtqs);
            if (abAtqs != null)
            {
                if (abAtqs.Length > 0)
                {
                    if (abAtqs.Length > 2) return (ushort)new Status_t(Error_CompCode.PAL_ISO14443P3A, Error_Comm.BUFFER_OVERFLOW);
                    for (int i = 0; i < abAtqs.Length; i++)
                        Marshal.WriteByte(pAtqs, i, abAtqs[i]);
                }
            }
            return (ushort)retVal;
        }
        private ushort cbHaltA(System.IntPtr pContext)
        {
            // Only the status is passed through; the context pointer is ignored, like in every
            // callback here.
            return (ushort)m_ExtPal.HaltA();
        }
        private ushort cbAnticollision(byte bCascadeLevel, System.IntPtr pUidIn, byte bNvbUidIn, System.IntPtr pUidOut, ref byte pNvbUidOut, System.IntPtr pContext)
        {
            Status_t retVal;
            byte[] abUid = null;
            // A null input pointer gives the implementation a null array rather than an empty one.
            if (pUidIn != System.IntPtr.Zero)
            {
                abUid = new byte[4];
                // Exactly 4 bytes are read whatever bNvbUidIn says, so the caller's buffer must
                // hold at least 4 bytes.
                for (int i = 0; i < 4; i++)
                    abUid[i] = Marshal.ReadByte(pUidIn, i);
            }

            byte[] abUidOut;
            retVal = m_ExtPal.Anticollision(bCascadeLevel, abUid, bNvbUidIn, out abUidOut, out pNvbUidOut);
            if (abUidOut != null)
            {
                if (abUidOut.Length > 0)
                {
                    // The output is capped at 4 bytes; for example, a 5-byte result returns
                    // BUFFER_OVERFLOW, while pNvbUidOut has already been set by the call above.
                    if (abUidOut.Length > 4) return (ushort)new Status_t(Error_CompCode.PAL_ISO14443P3A, Error_Comm.BUFFER_OVERFLOW);
                    for (int i = 0; i < abUidOut.Length; i++)
                        Marshal.WriteByte(pUidOut, i, abUidOut[i]);
                }
            }
            return (ushort)retVal;
        }
        private ushort cbSelect(byte bCascadeLevel, System.IntPtr pUidIn, ref byte pSak, System.IntPtr pContext)
        {
            byte[] abUid = null;
            if (pUidIn != System.IntPtr.Zero)
            {
                abUid = new byte[4];
                for (int i = 0; i < 4; i++)
                    abUid[i] = Marshal.ReadByte(pUidIn, i);
            }
            // The SAK is written into the caller's byte through the out parameter; the UID is read
            // as 4 bytes, as in cbAnticollision.
            return (ushort)m_ExtPal.Select(bCascadeLevel, abUid, out pSak);
        }
        private ushort cbActivateCard(System.IntPtr pUidIn, byte bLenUidIn, System.IntPtr pUidOut, ref byte pLenUidOut, ref byte pSak, ref byte pMoreCardsAvailable, System.IntPtr pContext)
        {
            Status_t retVal;
            byte[] abUid = null;
            if (pUidIn != System.IntPtr.Zero)
            {
                // Unlike anticollision, the input length comes from bLenUidIn; a length of 0 with
                // a non-null pointer gives an empty array, not null.
                abUid = new byte[bLenUidIn];
                for (int i = 0; i < bLenUidIn; i++)
                    abUid[i] = Marshal.ReadByte(pUidIn, i);
            }

            byte[] abUidOut;
            retVal = m_ExtPal.ActivateCard(abUid, out abUidOut, out pSak, out pMoreCardsAvailable);
            if (abUidOut != null)
            {
                if (abUidOut.Length > 0)
                {
                    // Up to 10 bytes are accepted; an 11-byte result returns BUFFER_OVERFLOW
                    // before pLenUidOut or the buffer changes.
                    if (abUidOut.Length > 10) return (ushort)new Status_t(Error_CompCode.PAL_ISO14443P3A, Error_Comm.BUFFER_OVERFLOW);
                    // The length is set only for a non-empty result, so a null or empty result
                    // leaves pLenUidOut as the caller passed it.
                    pLenUidOut = (byte)abUidOut.Length;
                    for (int i = 0; i < abUidOut.Length; i++)
                        Marshal.WriteByte(pUidOut, i, abUidOut[i]);
                }
            }
            return (ushort)retVal;
        }

        private IPalI14443p3a m_ExtPal;
        private ushort cbExchange(ushort wOption, System.IntPtr pTxBuffer, ushort wTxLength, ref System.IntPtr ppRxBuffer, ref ushort pRxLength, System.IntPtr pContext)
        {
            Status_t retVal;
            // Copies wTxLength bytes from the native transmit buffer; a length of 0 gives an empty
            // array and reads nothing.
            byte[] abTxBuffer = new byte[wTxLength];
            for (int i = 0; i < wTxLength; i++)
                abTxBuffer[i] = Marshal.ReadByte(pTxBuffer, i);

            // The length is cleared first, so an error return or an empty response never reports a
            // length the caller already held.
            pRxLength = 0;

            byte[] abRxBuffer;
            retVal = m_ExtPal.Exchange(wOption, abTxBuffer, out abRxBuffer);
            if (abRxBuffer != null)
            {
                if (abRxBuffer.Length > 0)
                {
                    // The limit is the RxBufferSize given to Init: with 64, a 65-byte response
                    // returns BUFFER_OVERFLOW under the HAL component code and leaves pRxLength at
                    // 0.
                    if (abRxBuffer.Length > m_RxBuffer.Length) return (ushort)new Status_t(Error_CompCode.HAL, Error_Comm.BUFFER_OVERFLOW);
                    int iOffSet = 0;
                    // With iOffSet at 0, the whole response is copied to the start of m_RxBuffer;
                    // bytes past its length keep data from earlier exchanges.
                    Array.Copy(abRxBuffer, iOffSet, m_RxBuffer, iOffSet, abRxBuffer.Length-iOffSet);
                    // Returns an address inside the pinned managed buffer, not a copy. Its
                    // contents stay readable until the next exchange overwrites them or a new Init
                    // frees the handle.
                    ppRxBuffer = m_pRxBuffer.AddrOfPinnedObject();
                    pRxLength = (ushort)abRxBuffer.Length;
                }
            }
            return (ushort)retVal;
        }
        /// <summary>
        /// Reused by every exchange; allocated and pinned in Init.
        /// </summary>
        private byte[] m_RxBuffer;
        /// <summary>
        /// Pinned so the address given to native code through ppRxBuffer does not move during
        /// garbage collection.
        /// </summary>
        private System.Runtime.InteropServices.GCHandle m_pRxBuffer;

        private ushort cbGetSerialNo(System.IntPtr pUidOut, ref byte pLenUidOut, System.IntPtr pContext)
        {
            Status_t retVal;
            byte[] abUidOut;
            retVal = m_ExtPal.GetSerialNo(out abUidOut);
            if (abUidOut != null)
            {
                if (abUidOut.Length > 0)
                {
                    // Follows the same 10-byte cap and length rules as cbActivateCard.
                    if (abUidOut.Length > 10) return (ushort)new Status_t(Error_CompCode.PAL_ISO14443P3A, Error_Comm.BUFFER_OVERFLOW);
                    pLenUidOut = (byte)abUidOut.Length;
                    for (int i = 0; i < abUidOut.Length; i++)
                        Marshal.WriteByte(pUidOut, i, abUidOut[i]);
                }
            }
            return (ushort)retVal;
        }
        private ushort cbGetConfig(ushort wConfig, ref ushort pValue, System.IntPtr pContext)
        {
            // The ushort is cast to Config without a range check, so any value reaches the
            // implementation, and the result goes straight into the caller's pValue.
            return (ushort)m_ExtPal.GetConfig((Config)wConfig, out pValue);
        }
        private ushort cbSetConfig(ushort wConfig, ushort wValue, System.IntPtr pContext)
        {
            return (ushort)m_ExtPal.SetConfig((Config)wConfig, wValue);
        }

        /// <summary>
        /// \brief Initialises the callback container with an external PAL implementation.\n
        /// </summary>
        /// <param name="ExtPal">Implementation that handles the callbacks.</param>  
        /// <param name="RxBufferSize">Size of the receive buffer used by the exchange callback.</param>  
        /// <returns>Status code (\ref BraviNor.Status_t).</returns>
        public Status_t Init(IPalI14443p3a ExtPal, int RxBufferSize)
        {
            // Passes a zero context pointer; the callbacks here ignore the context anyway.
            return Init(ExtPal, RxBufferSize, System.IntPtr.Zero);
        }
        /// <summary>
        /// \brief Initialises the callback container with an external PAL implementation.\n
        /// </summary>
        /// <param name="ExtPal">Implementation that handles the callbacks.</param>  
        /// <param name="RxBufferSize">Size of the receive buffer used by the exchange callback.</param>  
        /// <param name="cbContext">User defined obejct pointer (handle) to host e.g. a class object (Default: zero).</param>  
        /// <returns>Status code (\ref BraviNor.Status_t).</returns>
        public Status_t Init(IPalI14443p3a ExtPal, int RxBufferSize, System.IntPtr cbContext)
        {
            // A fresh list is built on each Init, replacing the delegates from any earlier call.
            m_Callbacks = new List<Delegate>();
            // Insertion order sets the indices 0 to 11 that the native init call below relies on;
            // reordering these lines would wire callbacks to the wrong slots.
            m_Callbacks.Add(new RequestADelegate(cbRequestA));
            m_Callbacks.Add(new RequestSDelegate(cbRequestS));
            m_Callbacks.Add(new WakeUpADelegate(cbWakeUpA));
            m_Callbacks.Add(new WakeUpSDelegate(cbWakeUpS));
            m_Callbacks.Add(new HaltADelegate(cbHaltA));
            m_Callbacks.Add(new AnticollisionDelegate(cbAnticollision));
            m_Callbacks.Add(new SelectDelegate(cbSelect));
            m_Callbacks.Add(new ActivateCardDelegate(cbActivateCard));
            m_Callbacks.Add(new ExchangeDelegate(cbExchange));
            m_Callbacks.Add(new GetSerialNoDelegate(cbGetSerialNo));
            m_Callbacks.Add(new GetConfigDelegate(cbGetConfig));
            m_Callbacks.Add(new SetConfigDelegate(cbSetConfig));

            m_ExtPal = ExtPal;
            // Releases the buffer pinned by an earlier Init, so calling Init again does not leave
            // the old array pinned.
            if (m_pRxBuffer.IsAllocated) m_pRxBuffer.Free();
            // With a size of 0, any non-empty exchange response overflows; a negative size throws
            // OverflowException before the native call is made.
            m_RxBuffer = new byte[RxBufferSize];
            m_pRxBuffer = GCHandle.Alloc(m_RxBuffer, GCHandleType.Pinned);

            // Marshal.SizeOf gives the packed struct size: 2 bytes plus 13 pointers, which is 106
            // bytes in a 64-bit process and 54 in a 32-bit one.
            return (Status_t) phpalI14443p3a_Callback_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), Marshal.GetFunctionPointerForDelegate(m_Callbacks[0]), Marshal.GetFunctionPointerForDelegate(m_Callbacks[1]), Marshal.GetFunctionPointerForDelegate(m_Callbacks[2]), Marshal.GetFunctionPointerForDelegate(m_Callbacks[3]), Marshal.GetFunctionPointerForDelegate(m_Callbacks[4]), Marshal.GetFunctionPointerForDelegate(m_Callbacks[5]), Marshal.GetFunctionPointerForDelegate(m_Callbacks[6]), Marshal.GetFunctionPointerForDelegate(m_Callbacks[7]), Marshal.GetFunctionPointerForDelegate(m_Callbacks[8]), Marshal.GetFunctionPointerForDelegate(m_Callbacks[9]), Marshal.GetFunctionPointerForDelegate(m_Callbacks[10]), Marshal.GetFunctionPointerForDelegate(m_Callbacks[11]), cbContext);
        }

        /// <summary>
        /// \brief Allocation function. Should be called only internally by the Init functions.
        /// </summary>
        public Callback()
        {
            // The one-element array is pinned so that the reference into it passed by Init points
            // to memory that does not move.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// \brief Destruction function. Should be called only internally by the Init functions.
        /// </summary>
        ~Callback()
        {
            // Releases both pinned handles when the object is collected; IsAllocated avoids
            // freeing a handle that Init never created.
            if (m_pDataParamsInt.IsAllocated) m_pDataParamsInt.Free();
            if (m_pRxBuffer.IsAllocated) m_pRxBuffer.Free();
        }

        /// <summary>
        /// Returns a copy of the struct, so changing the returned value does not reach the pinned
        /// array unless it is assigned back through the setter.
        /// </summary>
        private DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }
    }
}
