/*
 * Lets the native ISO 14443-4A layer call back into a managed IPalI14443p4a implementation. Init
 * wraps four private methods in delegates, keeps them in m_Callbacks, turns them into function
 * pointers and hands those, with an optional context, to the native init. That init writes into
 * the pinned DataParams_t. When native code later invokes a pointer, the matching method forwards
 * to m_ExtPal and returns its Status_t as a 16-bit code, and the two ATS callbacks also copy
 * returned bytes into the native buffer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BraviNor.Hal;

namespace BraviNor.palI14443p4a
{
    public class Callback : Generic
    {
        /// <summary>
        /// The field order matches the pointer arguments of the init call. With Pack=1 the size is
        /// 2 plus five pointers, for example 42 bytes in a 64-bit process, and that size is what
        /// Init reports.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct DataParams_t
        {
            private UInt16 wId;
            private IntPtr pRatsCb;
            private IntPtr pPpsCb;
            private IntPtr pActivateCardCb;
            private IntPtr pGetProtocolParamsCb;
            private IntPtr pCbContext;
        }
       
        /// <summary>
        /// Keeping the delegates referenced here stops the garbage collector from reclaiming them
        /// while native code still holds their function pointers.
        /// </summary>
        List<Delegate> m_Callbacks;
        /// <summary>
        /// Target of every callback, and Init sets it. A callback fired before Init would find it
        /// null.
        /// </summary>
        IPalI14443p4a m_ExtPal;
        private DataParams_t[] m_DataParamsInt;


        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4a_Callback_Init(
            ref DataParams_t pDataParams,
            UInt16 wSizeOfDataParams,
            IntPtr pRatsCb,
            IntPtr pPpsCb,
            IntPtr pActivateCardCb,
            IntPtr pGetProtocolParamsCb,
            IntPtr pCbContext);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate UInt16 RatsDelegate(Byte bFsdi, Byte bCid, IntPtr pAts, IntPtr pContext);
        private UInt16 cbRats(Byte bFsdi, Byte bCid, IntPtr pAts, IntPtr pContext)
        {
            // A null ATS buffer returns INVALID_PARAMETER without calling m_ExtPal at all.
            if (pAts == IntPtr.Zero)
                return (UInt16)new Status_t(Error_CompCode.PAL_ISO14443P4A, Error_Comm.INVALID_PARAMETER);
            else
            {
                Status_t oStatus;
                Byte[] AtsBytes;

                oStatus = m_ExtPal.Rats(bFsdi, bCid, out AtsBytes);
                // The bytes are copied whatever status Rats returned, and that status is passed
                // back unchanged. A null or empty ATS writes nothing; for example, a 5-byte ATS
                // fills pAts offsets 0 to 4.
                if (AtsBytes != null && AtsBytes.Length != 0)
                {
                    // More than 254 bytes is refused as an overflow before any byte is written, so
                    // the native buffer is never partly filled.
                    if (AtsBytes.Length > 254)
                    {
                        return (UInt16)new Status_t(Error_CompCode.PAL_ISO14443P4A, Error_Comm.BUFFER_OVERFLOW);
                    }
                    // Bytes are written one at a time at offsets from pAts, so the native buffer
                    // must hold every byte that passes the length check.
                    for (int i = 0; i < AtsBytes.Length; i++)
                    {
                        Marshal.WriteByte(pAts, i, AtsBytes[i]);
                    }
                }
                return (UInt16)oStatus;
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate UInt16 PpsDelegate(Byte bDri, Byte bDsi, IntPtr pContext);
        private UInt16 cbPps(Byte bDri, Byte bDsi, IntPtr pContext)
        {
            return (UInt16)m_ExtPal.Pps(bDri, bDsi);
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate UInt16 ActivateCardDelegate(Byte bFsdi, Byte bCid, Byte bDri, Byte bDsi, IntPtr pAts, IntPtr pContext);
        /// <summary>
        /// Same ATS copy rules as cbRats: null buffer rejected, more than 254 bytes refused, empty
        /// result writes nothing.
        /// </summary>
        private UInt16 cbActivateCard(Byte bFsdi, Byte bCid, Byte bDri, Byte bDsi, IntPtr pAts, IntPtr pContext)
        {
            if (pAts == IntPtr.Zero)
                return (UInt16)new Status_t(Error_CompCode.PAL_ISO14443P4A, Error_Comm.INVALID_PARAMETER);
            else
            {
                Status_t oStatus;
                Byte[] AtsBytes;

                oStatus = m_ExtPal.ActivateCard(bFsdi, bCid, bDri, bDsi, out AtsBytes);
                if (AtsBytes != null && AtsBytes.Length != 0)
                {
                    if (AtsBytes.Length > 254)
                    {
                        return (UInt16)new Status_t(Error_CompCode.PAL_ISO14443P4A, Error_Comm.BUFFER_OVERFLOW);
                    }
                    for (int i = 0; i < AtsBytes.Length; i++)
                    {
                        Marshal.WriteByte(pAts, i, AtsBytes[i]);
                    }
                }
                return (UInt16)oStatus;
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate UInt16 GetProtocolParamsDelegate(ref Byte pCidEnabled, ref Byte pCid, ref Byte pNadSupported, ref Byte pFwi, ref Byte pFsdi, ref Byte pFsci, IntPtr pContext);
        private UInt16 cbGetProtocolParams(ref Byte pCidEnabled, ref Byte pCid, ref Byte pNadSupported, ref Byte pFwi, ref Byte pFsdi, ref Byte pFsci, IntPtr pContext)
        {
            // The out parameters alias the native ref slots, so whatever the implementation
            // assigns lands directly in the native variables.
            return (UInt16)m_ExtPal.GetProtocolParams(out pCidEnabled, out pCid, out pNadSupported, out pFwi, out pFsdi, out pFsci);
        }

        public Status_t Init(IPalI14443p4a ExtPal)
        {
            // IntPtr.Zero is passed as the context pointer.
            return this.Init(ExtPal, IntPtr.Zero);
        }
        public Status_t Init(IPalI14443p4a ExtPal, IntPtr cbContext)
        {

            // A new list is built on every call, replacing the delegates from any earlier Init.
            m_Callbacks = new List<Delegate>();

            // The list order must match the init arguments below: index 0 is Rats, 1 Pps, 2
            // ActivateCard, 3 GetProtocolParams.
            m_Callbacks.Add(new RatsDelegate(this.cbRats));
            m_Callbacks.Add(new PpsDelegate(this.cbPps));
            m_Callbacks.Add(new ActivateCardDelegate(this.cbActivateCard));
            m_Callbacks.Add(new GetProtocolParamsDelegate(this.cbGetProtocolParams));

            // Assigned before the native init, so the target is in place by the time any stored
            // pointer can be called.
            m_ExtPal = ExtPal;

            return (Status_t)phpalI14443p4a_Callback_Init(ref m_DataParamsInt[0], (UInt16)(Marshal.SizeOf(typeof(DataParams_t))),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[0]),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[1]),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[2]),
                Marshal.GetFunctionPointerForDelegate(m_Callbacks[3]),
                cbContext);

        }
        public Callback()
        {
            // Native init writes through a ref to element 0 of this pinned array, which is the
            // same address that m_pDataParams later returns.
            m_DataParamsInt = new DataParams_t[1];

            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Releases the pin when the object is collected, after which native code must not use the
        /// old address.
        /// </summary>
        ~Callback()
        {
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }

        /// <summary>
        /// The getter returns a copy of the struct, and the setter overwrites the block that native
        /// code sees.
        /// </summary>
        private DataParams_t DataParams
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
