/*
 * Wraps the native ISO 14443-4 protocol layer in ObsariaRdLib.dll. Every public method passes the
 * address from m_pDataParams as the first argument and casts the native 16-bit result to Status_t.
 * A subclass must pin its parameter block into m_pDataParamsInt before any call, because that
 * address is read from the handle on every call. Exchange copies the native reply into a new
 * managed array, and the indexer turns GetConfig and SetConfig failures into exceptions. The two
 * SParam methods pin boxed nullable values so the native side can read and write them in place.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.palI14443p4
{
    public abstract class Generic
    {
        /// <summary>
        /// The subclass constructors set this handle by pinning a one-element struct array, and
        /// m_pDataParams reads the address from it on every native call.
        /// </summary>
        protected GCHandle m_pDataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4_SetProtocol(IntPtr pDataParams, byte bCidEnable, byte bCid, byte bNadEnable, byte bNad, byte bFwi, byte bFsdi, byte bFsci);
        public Status_t SetProtocol(byte bCidEnable, byte bCid, byte bNadEnable, byte bNad, byte bFwi, byte bFsdi, byte bFsci)
        {
            // The seven bytes go to the native layer unchanged, and no range checks are made here.
            return (Status_t)phpalI14443p4_SetProtocol(m_pDataParams, bCidEnable, bCid, bNadEnable, bNad, bFwi, bFsdi, bFsci);
        }


        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4_ResetProtocol(IntPtr pDataParams);
        public Status_t ResetProtocol()
        {
            return (Status_t)phpalI14443p4_ResetProtocol(m_pDataParams);
        }


        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4_Deselect(IntPtr pDataParams);
        public Status_t Deselect()
        {
            return (Status_t)phpalI14443p4_Deselect(m_pDataParams);
        }


        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4_PresCheck(IntPtr pDataParams);
        public Status_t PresCheck()
        {
            return (Status_t)phpalI14443p4_PresCheck(m_pDataParams);
        }


        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4_Exchange(IntPtr pDataParams, UInt16 wOption, byte[] pTxBuffer, UInt16 wTxLength, ref IntPtr ppRxBuffer, ref UInt16 pRxLength);
        /// <summary>
        /// pTxBuffer must not be null, because its Length is read to form the native length
        /// argument.
        /// </summary>
        public Status_t Exchange(int wOption, byte[] pTxBuffer, out byte[] pRxBuffer)
        {
            Status_t oStatus;
            UInt16 wRxLength = 0;
            // The native call points ppRxBuffer at a buffer of its own. Only wRxLength bytes are
            // copied out, so the managed result does not refer to that buffer after return.
            IntPtr ppRxBuffer = IntPtr.Zero;

            oStatus = (Status_t)phpalI14443p4_Exchange(m_pDataParams, (UInt16)wOption, pTxBuffer, (UInt16)pTxBuffer.Length, ref ppRxBuffer, ref wRxLength);
            // The copy depends only on the length, not on the status, so a failed exchange can
            // still return data. A zero length gives null rather than an empty array.
            if (wRxLength > 0)
            {
                pRxBuffer = new byte[wRxLength];
                Marshal.Copy(ppRxBuffer, pRxBuffer, 0, wRxLength);
            }
            else
            {
                pRxBuffer = null;
            }

            return oStatus;
        }


        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4_SetConfig(IntPtr pDataParams, UInt16 wConfig, UInt16 wValue);
        public Status_t SetConfig(Config wConfig, int wValue)
        {
            return (Status_t)phpalI14443p4_SetConfig(m_pDataParams, (ushort)wConfig, (UInt16)wValue);

        }

        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4_GetConfig(IntPtr pDataParams, UInt16 wConfig, ref UInt16 pValue);
        public Status_t GetConfig(Config wConfig, out int pValue)
        {
            Status_t oStatus;
            UInt16 wValue = 0;

            oStatus = (Status_t)phpalI14443p4_GetConfig(m_pDataParams, (ushort)wConfig, ref wValue);
            // The native 16-bit value is widened to int, so pValue lies in 0 to 65535. It stays 0
            // if the native call leaves wValue untouched.
            pValue = wValue;

            return oStatus;
        }


        /// <summary>
        /// This is the property form of GetConfig and SetConfig. Any status other than SUCCESS
        /// throws a plain Exception carrying the status text, so callers that need the status code
        /// itself should call the methods directly.
        /// </summary>
        public int this[Config wConfig]
        {
            get
            {
                Int32 Value;
                Status_t oStat;

                oStat = this.GetConfig(wConfig, out Value);

                if (oStat.Error != Error_Gen.SUCCESS)
                    throw new Exception(oStat.ToString());

                return Value;
            }
            set
            {
                Status_t oStat;

                oStat = this.SetConfig(wConfig, value);

                if (oStat.Error != Error_Gen.SUCCESS)
                    throw new Exception(oStat.ToString());
            }
        }



        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4_SParamFrameFormat(IntPtr pDataParams, byte bMode, IntPtr pbFramePcd2Picc, IntPtr pbFramePicc2Pcd, IntPtr pbFramingOptionsPcd2Picc, IntPtr pbFramingOptionsPicc2Pcd);

        /// <summary>
        /// Each ref argument is boxed and pinned, giving the native function a fixed address to
        /// read and write. After the call, the contents of each box are copied back into the
        /// argument and the handle is freed.
        /// </summary>
        public Status_t phpalI14443p4_SParamFrameFormat(
          byte bMode,
          ref byte? pbFramePcd2Picc,
          ref byte? pbFramePicc2Pcd,
          ref byte? pbFramingOptionsPcd2Picc,
          ref byte? pbFramingOptionsPicc2Pcd)
        {
            GCHandle hFramePcd2Picc = GCHandle.Alloc(pbFramePcd2Picc, GCHandleType.Pinned);
            IntPtr pFramePcd2Picc = hFramePcd2Picc.AddrOfPinnedObject();

            GCHandle hFramePicc2Pcd = GCHandle.Alloc(pbFramePicc2Pcd, GCHandleType.Pinned);
            IntPtr pFramePicc2Pcd = hFramePicc2Pcd.AddrOfPinnedObject();

            GCHandle hFramingOptionsPcd2Picc = GCHandle.Alloc(pbFramingOptionsPcd2Picc, GCHandleType.Pinned);
            IntPtr pFramingOptionsPcd2Picc = hFramingOptionsPcd2Picc.AddrOfPinnedObject();

            GCHandle hFramingOptionsPicc2Pcd = GCHandle.Alloc(pbFramingOptionsPicc2Pcd, GCHandleType.Pinned);
            IntPtr pFramingOptionsPicc2Pcd = hFramingOptionsPicc2Pcd.AddrOfPinnedObject();

            UInt16 state = phpalI14443p4_SParamFrameFormat(
                 m_pDataParams,
                 bMode,
                 pFramePcd2Picc,
                 pFramePicc2Pcd,
                 pFramingOptionsPcd2Picc,
                 pFramingOptionsPicc2Pcd
                 );

            // Target is read before Free because a freed handle no longer gives access to its
            // object, so swapping these two steps would lose the value the native side wrote.
            if (hFramePcd2Picc.IsAllocated)
            {
                pbFramePcd2Picc = (byte?)hFramePcd2Picc.Target;
                hFramePcd2Picc.Free();
            }
            if (hFramePicc2Pcd.IsAllocated)
            {
                pbFramePicc2Pcd = (byte?)hFramePicc2Pcd.Target;
                hFramePicc2Pcd.Free();
            }
            if (hFramingOptionsPcd2Picc.IsAllocated)
            {
                pbFramingOptionsPcd2Picc = (byte?)hFramingOptionsPcd2Picc.Target;
                hFramingOptionsPcd2Picc.Free();
            }
            if (hFramingOptionsPicc2Pcd.IsAllocated)
            {
                pbFramingOptionsPicc2Pcd = (byte?)hFramingOptionsPicc2Pcd.Target;
                hFramingOptionsPicc2Pcd.Free();
            }

            return (Status_t)state;
        }


        [DllImport("ObsariaRdLib.dll")]
        private extern static UInt16 phpalI14443p4_SParamBitRates(IntPtr pDataParams, byte bMode, IntPtr pwBitRatePcd2Picc, IntPtr pwBitRatePicc2Pcd, IntPtr pbFramingOptions);

        /// <summary>
        /// This follows the same pin, call, read-back and free sequence as the frame-format method,
        /// here with two 16-bit bit-rate values and one framing-option byte.
        /// </summary>
        public Status_t phpalI14443p4_SParamBitRates(
          byte bMode,
          ref UInt16? pwBitRatePcd2Picc,
          ref UInt16? pwBitRatePicc2Pcd,
          ref byte? pbFramingOptions)
        {
            GCHandle hBitRatePcd2Picc = GCHandle.Alloc(pwBitRatePcd2Picc, GCHandleType.Pinned);
            IntPtr pBitRatePcd2Picc = hBitRatePcd2Picc.AddrOfPinnedObject();

            GCHandle hBitRatePicc2Pcd = GCHandle.Alloc(pwBitRatePicc2Pcd, GCHandleType.Pinned);
            IntPtr pBitRatePicc2Pcd = hBitRatePicc2Pcd.AddrOfPinnedObject();

            GCHandle hFramingOptions = GCHandle.Alloc(pbFramingOptions, GCHandleType.Pinned);
            IntPtr pFramingOptions = hFramingOptions.AddrOfPinnedObject();

            UInt16 state = phpalI14443p4_SParamBitRates(
                 m_pDataParams,
                 bMode,
                 pBitRatePcd2Picc,
                 pBitRatePicc2Pcd,
                 pFramingOptions
                 );

            // Each value is copied back before its handle is released, so the ref parameters carry
            // whatever the native function left in the pinned boxes.
            if (hBitRatePcd2Picc.IsAllocated)
            {
                pwBitRatePcd2Picc = (UInt16?)hBitRatePcd2Picc.Target;
                hBitRatePcd2Picc.Free();
            }
            if (hBitRatePicc2Pcd.IsAllocated)
            {
                pwBitRatePicc2Pcd = (UInt16?)hBitRatePicc2Pcd.Target;
                hBitRatePicc2Pcd.Free();
            }
            if (hFramingOptions.IsAllocated)
            {
                pbFramingOptions = (byte?)hFramingOptions.Target;
                hFramingOptions.Free();
            }

            return (Status_t)state;
        }
        /// <summary>
        /// AddrOfPinnedObject throws if m_pDataParamsInt was never allocated or has already been
        /// freed. Every wrapper above therefore needs a subclass constructor to have run and the
        /// finalizer not yet.
        /// </summary>
        public IntPtr m_pDataParams
        {
            get
            {
                return (m_pDataParamsInt.AddrOfPinnedObject());
            }
        }

    }
}
