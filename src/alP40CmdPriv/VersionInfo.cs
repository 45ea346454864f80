/*
 * Holds a chip's version record as a struct laid out for marshalling and exposes its fields as
 * read-only properties. Data replaces the whole record, for example after a native call has filled
 * a copy.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.alP40CmdPriv
{
    public class VersionInfo
    {
        /// <summary>
        /// With Pack = 1 the fields lie back to back: three 16-bit values, one byte and nine
        /// reserved bytes, 16 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VersionInfo_t
        {
            public UInt16 wIcVer;					/**< IC Version. */
            public UInt16 wRomCodeVer;				/**< ROM Code Version. */
            public UInt16 wWaferTestVer;			/**< Wafer Test Version. */
            public byte bLifecycle;				/**< Lifecycle. */
            /// <summary>
            /// ByValArray marshals bReserve inline as nine bytes and not as a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] bReserve;				/**< Reserved for future use. */
        }

        private VersionInfo_t m_version;

        public VersionInfo_t Data
        {
            get
            {
                return m_version;
            }
            set
            {
                m_version = value;
            }
        }

        public UInt16 Ic
        {
            get
            {
                return m_version.wIcVer;
            }
        }

        public UInt16 RomCode
        {
            get
            {
                return m_version.wRomCodeVer;
            }
        }

        public UInt16 WaferTest
        {
            get
            {
                return m_version.wWaferTestVer;
            }
        }

        public byte Lifecycle
        {
            get
            {
                return m_version.bLifecycle;
            }
        }

        /// <summary>
        /// A default struct leaves every number zero and bReserve null until Data is assigned.
        /// </summary>
        public VersionInfo()
        {
            m_version = new VersionInfo_t();
        }
    }
}
