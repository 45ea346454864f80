using System;
using System.Runtime.InteropServices;

using BraviNor.Hal;

namespace BraviNor.alMifarePrimeNtag
{
    /// <summary>
    /// Function class to implement Secure Messaging for the application. Hardware SAM X (SAM_X if set to 1) is supported.
    /// </summary>
    public class SamAV3_X : Generic
    {
        /// <summary>
        /// Data parameter sct structure to hold main Data.
        /// </summary>
        public DataParams_t DataParams
        {
            // Returns a copy; assign through the setter to change the pinned struct.
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }
        /// <summary>
        /// Gets the Data parameters value.
        /// </summary>
        /// <value>
        /// The data parameters value.
        /// </value>
        public Hal.Generic HalSamDataParams
        {
            get
            {
                // The HAL given to Init, or null before Init.
                return m_HalSam;
            }
        }
        /// <summary>
        /// Data parameter sct structure to hold the data.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;
        private Hal.SamAV3 m_HalSam;

        /// <summary>
        /// This function instantiates a phalMfPrimeNtag_SamAV3_X_Init object to parent layer objects.
        /// </summary>
        /// <param name="m_pDataParams">The m p data parameters.</param>
        /// <param name="wSizeOfDataParams">Size of the w data parameters.</param>
        /// <param name="pHalSamDataParams">The p hal sam data parameters.</param>
        /// <returns> Status_t value</returns>
        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfPrimeNtag_SamAV3_X_Init")]
        unsafe private static extern ushort phalMfPrimeNtag_SamAV3_X_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, IntPtr pHalSamDataParams);
        /// <summary>
        /// This function instantiates a phalMfPrimeNtag_SamAV3_X_Init object to parent layer objects.
        /// </summary>
        /// <param name="pHalSam">The p hal sam.</param>
        /// <returns> Status_t value</returns>
        unsafe public Status_t Init(Hal.SamAV3 pHalSam)
        {
            m_HalSam = pHalSam;
            // Important - must call ref on m_DataParamsInt[0] to get 
            // proper unmanaged layout
            ushort result = phalMfPrimeNtag_SamAV3_X_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pHalSam == null ? IntPtr.Zero : pHalSam.m_pDataParams);
            // A raw native status code, cast without checking; a nonzero value is passed back to
            // the caller unchanged.
            return (Status_t)result;
        }

        /// <summary>
        /// The caller's size is passed as is, so it must match the native layout of the struct
        /// below.
        /// </summary>
        unsafe public Status_t Init(UInt16 wDataParamSize, Hal.SamAV3 pHalSam)
        {
            m_HalSam = pHalSam;
            // Important - must call ref on m_DataParamsInt[0] to get 
            // proper unmanaged layout
            return (Status_t)phalMfPrimeNtag_SamAV3_X_Init(ref m_DataParamsInt[0], wDataParamSize, pHalSam == null ? IntPtr.Zero : pHalSam.m_pDataParams);
        }

        /// <summary>
        /// Data structure generation.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DataParams_t
        {
            /// <summary>
            /// The w identifier
            /// </summary>
            public UInt16 wId;
            /// <summary>
            /// The p hal sam data parameters
            /// </summary>
            public IntPtr pHalSamDataParams;
            /// <summary>
            /// The b authentication mode
            /// </summary>
            public byte bAuthMode;
            /// <summary>
            /// The b key no
            /// </summary>
            public byte bKeyNo;
            /// <summary>
            /// The p aid
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Size = 3)]
            [System.Runtime.CompilerServices.UnsafeValueType]
            public unsafe struct AidBuffer
            {
                /// <summary>
                /// Size = 3 reserves the full AID buffer even though only one byte is declared.
                /// </summary>
                public byte FixedElementField;
            }
            /// <summary>
            /// Unlike the NonX variant, this layout has no pPalMifareDataParams, so every field
            /// from bAuthMode onward sits at a different offset; the two structs are not
            /// interchangeable.
            /// </summary>
            public AidBuffer pAid;
            /// <summary>
            /// The w additional information
            /// </summary>
            public UInt16 wAdditionalInfo;
        }
        /// <summary>
        /// Gets the Data parameters ID.
        /// </summary>
        /// <value>
        /// The ID.
        /// </value>
        public UInt16 ID
        {
            get { return m_DataParamsInt[0].wId; }
            set { m_DataParamsInt[0].wId = value; }
        }
        /// <summary>
        /// Gets the Authentication mode.
        /// </summary>
        /// <value>
        /// The authentication mode.
        /// </value>
        public byte AuthMode
        {
            get { return m_DataParamsInt[0].bAuthMode; }
            set { m_DataParamsInt[0].bAuthMode = value; }
        }
        /// <summary>
        /// Gets the data parameters management.
        /// KeyNo value.
        /// </summary>
        /// <value>
        /// The key number.
        /// </value>
        public byte KeyNo
        {
            get { return m_DataParamsInt[0].bKeyNo; }
            set { m_DataParamsInt[0].bKeyNo = value; }
        }
        /// <summary>
        /// Gets the additional information for NonX or X function mode.
        /// </summary>
        /// <value>
        /// Additional Information.
        /// </value>
        public UInt16 AdditionalInfo
        {
            get { return m_DataParamsInt[0].wAdditionalInfo; }
            set { m_DataParamsInt[0].wAdditionalInfo = value; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SamAV3_X"/> class.
        /// </summary>
        public SamAV3_X()
        {
            // Exactly one element, pinned next, so its address stays fixed for native code.
            m_DataParamsInt = new DataParams_t[1];
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="SamAV3_X"/> class.
        /// </summary>
        ~SamAV3_X()
        {
            // The IsAllocated check stops a second Free on a handle already released.
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }
    }
}
