using System;
using System.Runtime.InteropServices;
using BraviNor.Hal;

namespace BraviNor.palI14443p3a
{
    /// <summary>
    /// This class represents a PAL layer to work with a product-specific SAM X sofwtware device via API.
    /// To enable communication between the SAM X software device and the reader device you have to use the functions for \ref BraviNor.palI14443p3a.Mf as well because the tag type of the reader device define the call/tag behaviour of the PCSC device. 
    /// </summary>
    public class Sam_X : Generic
    {
        /// <summary>
        /// \internal Internal class for marshaling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private unsafe struct DataParams_t
        {
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            public ushort wId;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            public System.IntPtr pHalDataParams;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            public fixed byte abUid[10];
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            public byte bUidLength;
            /// <summary>
            /// \internal Internal variable for marshaling.
            /// </summary>
            public byte bUidComplete;
        }
        /// <summary>
        /// The struct holds a 10-byte inline UID buffer plus its length and a completion flag.
        /// Pinning the array therefore also keeps the fixed buffer in place.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        [DllImport("ObsariaRdLib.dll")]
        private static extern ushort phpalI14443p3a_Sam_X_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, System.IntPtr pHalDataParams);

        /// <summary>
        /// \brief Configuration function of the dataparam container.\n
        /// Sets a pointer to dataparams of hal (\ref BraviNor.Hal.Generic) and to Sam PN7462AU I2C Hal specific dataparams (\ref BraviNor.Hal.Sam).\n
        /// </summary>
        /// <param name="oHal">Dataparams of HAL. (\ref BraviNor.Hal.Sam).</param>  
        /// <returns>Status code (\ref BraviNor.Status_t).</returns>
        public Status_t Init(BraviNor.Hal.Sam oHal)
        {
            // The size includes the inline buffer. With Pack = 1 in a 64-bit process it is 2 + 8 +
            // 10 + 1 + 1 = 22 bytes.
            return (Status_t)phpalI14443p3a_Sam_X_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), oHal.m_pDataParams);
        }

        /// <summary>
        /// \brief Allocation function. Should be called only internally by the Init functions.
        /// </summary>
        public Sam_X()
        {
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// \brief Destruction function. Should be called only internally by the Init functions.
        /// </summary>
        ~Sam_X()
        {
            // Releases the pin so the array can be collected.
            if (m_pDataParamsInt.IsAllocated) m_pDataParamsInt.Free();
        }

        /// <summary>
        /// The getter returns a copy of the struct, so UID bytes read through it are a snapshot;
        /// only the setter writes back.
        /// </summary>
        private DataParams_t DataParams
        {
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }
    }
}
