using System;
using System.Runtime.InteropServices;

namespace BraviNor.dlSPA
{
    /// <summary>
    /// Wrapper for the FSV analyzer. It is initialised against a Visa bal instance whose pinned
    /// block it references.
    /// </summary>
    public class FSV : Generic
    {
        private const int SERIAL_NUMBER_SIZE = 20;
        private const int SOFTWARE_VERSION_SIZE = 8;
        private const int DEVICE_ID_STRING_SIZE = 10;
        private const int ACTIVE_PROBE_NAME_SIZE = 10;
        private const int ACTIVE_PROBE_SERIAL_ID_SIZE = 30;
        private const int ACTIVE_PROBE_PART_ID_SIZE = 30;

        public enum SelChannel : byte
        {
            F = 0x80,            /* Scan.	 */
        }
        /// <summary>
        /// Pack = 1 layout must match the native FSV structure. Private fields still take up their
        /// place in the layout and must not be removed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        unsafe public struct DataParams_t
        {
            public ushort wId;							/* ID of the structure */
            private IntPtr pBalRegDataParams;			/* Pointer to communication layer data container */

            // Internal data parameters
            private byte bMaxFreq;
            /// <summary>
            /// An 8-byte value placed right after a byte with no padding, because of Pack = 1.
            /// </summary>
            public Int64 bMaxVideoBandwidth;
            public byte bUseHeaderForTrace;
            /// <summary>
            /// Inline fixed buffers sized by the constants above. Changing a constant changes the
            /// struct size and every later offset.
            /// </summary>
            public fixed byte bDevId[SERIAL_NUMBER_SIZE];		/* Serial number of the device. */
            public fixed byte bSwVersion[SOFTWARE_VERSION_SIZE];	/* Reader software version. */
            public fixed byte bDevIdStr[DEVICE_ID_STRING_SIZE];		/* Device identification string. Probably not needed */
            public ushort wActiveProbeState;			/* Define probe states */
            public fixed byte bActiveProbeName[ACTIVE_PROBE_NAME_SIZE];			/* Probe name */
            public fixed byte bActiveProbeSerNum[ACTIVE_PROBE_SERIAL_ID_SIZE];		/* Serial number of the probe. */
            public fixed byte bActiveProbePartId[ACTIVE_PROBE_PART_ID_SIZE];		/* Part number of the probe. */
            public ushort wMaxAttValue;         /* Attenuation value to protect the internal preamp */
            public Int64 qMaxRefLevel;         /* RF Input reference level to protect the internal preamp (dBm) */
        }

        [DllImport("ObsariaRdLib.dll")]
        static extern private ushort phdlSPA_FSV_Init(ref DataParams_t m_pDataParams, UInt16 wSizeOfDataParams, IntPtr pBalRegDataParams);

        // overloaded definition not available as IntPtr cannot be typed (bal modification?)
        public Status_t Init(Bal.Visa pBal)
        {
            // Stores the bal's pinned address in the native block. The Visa instance must stay
            // alive, and its handle allocated, for as long as this object is used.
            return (Status_t)phdlSPA_FSV_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pBal.m_pDataParams);
        }

        DataParams_t[] m_DataParamsInt;

        /// <summary>
        /// One-element array pinned at construction, the same pattern as the other wrappers.
        /// </summary>
        public FSV()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = System.Runtime.InteropServices.GCHandle.Alloc(m_DataParamsInt, System.Runtime.InteropServices.GCHandleType.Pinned);
        }
        ~FSV()
        {
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }
        public DataParams_t DataParams { get { return m_DataParamsInt[0]; } set { m_DataParamsInt[0] = value; } }

        /// <summary>
        /// Copies bytes up to the first zero or maxLength and widens each one to a char. With no
        /// zero byte, the result has exactly maxLength chars.
        /// </summary>
        unsafe private string ByteArrayToString(byte* arr, int maxLength)
        {
            char[] charArr = null;
            int iIndex = maxLength;

            //find the string end if earlier (0)
            for (int iSt = 0; iSt < maxLength; iSt++)
            {
                if (arr[iSt] == 0)
                {
                    iIndex = iSt;
                    break;
                }
            }

            charArr = new char[iIndex];
            for (int iSt = 0; iSt < iIndex; iSt++)
            {
                charArr[iSt] = (char)arr[iSt];
            }
            return new string(charArr);
        }
    }
}
