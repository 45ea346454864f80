/*
 * Wraps native spectrum-analyzer calls: each method passes the pinned container address from
 * m_pDataParams as the first argument and casts the native ushort result to Status_t. A derived
 * class must allocate the pinned handle before any call, as FSV does in its constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.dlSPA
{
    public abstract class Generic
    {
        /// <summary>
        /// Set by derived classes; while it is unallocated, reading m_pDataParams throws
        /// InvalidOperationException.
        /// </summary>
        protected System.Runtime.InteropServices.GCHandle m_pDataParamsInt;
        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phdlSPA_InitSPA(IntPtr pDataParams);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phdlSPA_SetConfig(System.IntPtr pDataParams, ushort wIdentifier, ushort wValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phdlSPA_GetConfig(System.IntPtr pDataParams, ushort wIdentifier, ref ushort pwValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phdlSPA_SetConfig64(System.IntPtr pDataParams, ushort wIdentifier,  long qwValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phdlSPA_GetConfig64(System.IntPtr pDataParams, ushort wIdentifier, ref long pqwValue);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phdlSPA_GetTrace(System.IntPtr pDataParams, byte bChannel, UInt32 dwTraceBufferSize, ref UInt32 pdwTraceLength, ref byte pTraceBuffer,
            ref byte pbHeaderOffset);

        [DllImport("ObsariaRdLib.dll")]
        private static extern UInt16 phdlSPA_GetMeasurement(System.IntPtr pDataParams, UInt16 wMeasureSourceType, ref double fValue);

        /// <summary>
        /// The native status is returned as-is apart from the cast, so callers must check the
        /// Status_t.
        /// </summary>
        public Status_t InitSPA()
        {
            return (Status_t)phdlSPA_InitSPA(m_pDataParams);
        }

        public Status_t SetConfig(UInt16 wIdentifier, UInt16 wValue)
        {
            return (Status_t)phdlSPA_SetConfig(m_pDataParams, wIdentifier, wValue);
        }

        public Status_t GetConfig(UInt16 wIdentifier, out UInt16 pwValue)
        {
            Status_t statusTmp;
            // Starts at 0 because a ref argument must be assigned first; pwValue still receives it
            // when the call fails, so check the status before using the value.
            UInt16 wValue = 0;
            statusTmp = (Status_t)phdlSPA_GetConfig(m_pDataParams, wIdentifier, ref wValue);
            pwValue = wValue;
            return statusTmp;
        }

        public Status_t SetConfig64(UInt16 wIdentifier, Int64 qwValue)
        {
            return (Status_t)phdlSPA_SetConfig64(m_pDataParams, wIdentifier, qwValue);
        }

        public Status_t GetConfig64(UInt16 wIdentifier, out Int64 pqwValue)
        {
            Status_t statusTmp;
            // Same pattern as GetConfig with a 64-bit value; pqwValue is assigned on every path,
            // even on error.
            long qwValue = 0;
            statusTmp = (Status_t)phdlSPA_GetConfig64(m_pDataParams, wIdentifier, ref qwValue);
            pqwValue = qwValue;
            return statusTmp;
        }

        public Status_t GetTrace(byte bChannel, UInt32 dwTraceBufferSize, ref UInt32 pdwTraceLength, ref byte pTraceBuffer, ref byte pbHeaderOffset)
        //"byte [] pTraceBuffer" could be used instead of "ref byte pTraceBuffer" but there is no check of the array size, that might cause memory crash
        {
            // The native side gets only the address of the referenced element, e.g. ref buf[0],
            // and dwTraceBufferSize is how far it may write; the trace length and header offset
            // come back through the other ref arguments.
            Status_t statusTmp =(Status_t)phdlSPA_GetTrace(m_pDataParams, bChannel, dwTraceBufferSize, ref pdwTraceLength, ref pTraceBuffer, ref pbHeaderOffset);
            return statusTmp;
        }

        public Status_t GetMeasurement(ushort wMeasureSourceType, ref double fValue)
        {
            return (Status_t)phdlSPA_GetMeasurement(m_pDataParams, wMeasureSourceType, ref fValue);
        }

        public IntPtr m_pDataParams 
        {
            get 
            {
                // For FSV's pinned one-element array, this is the address of element 0.
                return m_pDataParamsInt.AddrOfPinnedObject();
            }
        }
    }
}
