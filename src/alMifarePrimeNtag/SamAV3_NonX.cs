using System;
using System.Runtime.InteropServices;
using BraviNor.KeyStore;
using BraviNor.palMifare;

using BraviNor.Hal;

namespace BraviNor.alMifarePrimeNtag
{
    /// <summary>
    /// Function class to implement Non Secure Messaging for the application. Hardware SAM X (SAM_X if set to 1) can be used when supported.
    /// </summary>
    public class SamAV3_NonX : Generic
    {
        /// <summary>
        /// Data parameter sct structure to hold main Data.
        /// </summary>
        public DataParams_t DataParams
        {
            // The getter hands back a copy, so edits to the returned struct are lost unless it is
            // assigned back through the setter.
            get { return m_DataParamsInt[0]; }
            set { m_DataParamsInt[0] = value; }
        }
        /// <summary>
        /// Data parameter sct structure to hold the data.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;
        private Hal.SamAV3 m_HalSam;

        /// <summary>
        /// This function instantiates a phalMfPrimeNtag_SecureNTAG_Init object to parent layer objects.
        /// </summary>
        /// <param name="m_pDataParams">The m p data parameters.</param>
        /// <param name="wSizeOfDataParams">Size of the w data parameters.</param>
        /// <param name="pHalSamDataParams">The p hal sam data parameters.</param>
        /// <param name="pPalMifareDataParams">The p pal mifare data parameters.</param>
        /// <returns> Status_t value</returns>
        [DllImport("ObsariaRdLib.dll", EntryPoint = "phalMfPrimeNtag_SamAV3_NonX_Init")]
        unsafe private static extern ushort phalMfPrimeNtag_SamAV3_NonX_Init(ref DataParams_t m_pDataParams, ushort wSizeOfDataParams, IntPtr pHalSamDataParams, IntPtr pPalMifareDataParams);
        /// <summary>
        /// This function instantiates a phalMfPrimeNtag_SecureNTAG_Init object to parent layer objects.
        /// </summary>
        /// <param name="pHalSam">The p hal sam.</param>
        /// <param name="pPalMifare">The p pal mifare.</param>
        /// <returns> Status_t value</returns>
        unsafe public Status_t Init(Hal.SamAV3 pHalSam, palMifare.Generic pPalMifare)
        {
            m_HalSam = pHalSam;
            // Important - must call ref on m_DataParamsInt[0] to get 
            // proper unmanaged layout
            return (Status_t)phalMfPrimeNtag_SamAV3_NonX_Init(ref m_DataParamsInt[0], (ushort)Marshal.SizeOf(typeof(DataParams_t)), pHalSam == null ? IntPtr.Zero : pHalSam.m_pDataParams, pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams);
        }

        /// <summary>
        /// Passes the caller's size instead of Marshal.SizeOf. It must equal the native structure's
        /// size, or the native routine will reject the call or misread it.
        /// </summary>
        unsafe public Status_t Init(UInt16 wDataParamSize, Hal.SamAV3 pHalSam, palMifare.Generic pPalMifare)
        {
            m_HalSam = pHalSam;
            // Important - must call ref on m_DataParamsInt[0] to get 
            // proper unmanaged layout
            return (Status_t)phalMfPrimeNtag_SamAV3_NonX_Init(ref m_DataParamsInt[0], wDataParamSize, pHalSam == null ? IntPtr.Zero : pHalSam.m_pDataParams, pPalMifare == null ? IntPtr.Zero : pPalMifare.m_pDataParams);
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
            /// The p pal mifare data parameters
            /// </summary>
            public IntPtr pPalMifareDataParams;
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
                /// Only the first byte is declared, but Size = 3 reserves three bytes for the AID;
                /// the other two are reached by pointer.
                /// </summary>
                public byte FixedElementField;
            }
            /// <summary>
            /// The field order must match the native layout. With Pack = 1 there is no padding
            /// after wId, bAuthMode or bKeyNo.
            /// </summary>
            public AidBuffer aAid;
            /// <summary>
            /// The w additional information
            /// </summary>
            public UInt16 wAdditionalInfo;
        }
        /// <summary>
        /// Gets the data parameters value.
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
        /// Gets the data parameters ID.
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
        /// AuthenticationMode value.
        /// </value>
        public byte AuthMode
        {
            get { return m_DataParamsInt[0].bAuthMode; }
            set { m_DataParamsInt[0].bAuthMode = value; }
        }
        /// <summary>
        /// Gets the data parameters Key no.
        /// </summary>
        /// <value>
        /// KeyNo value.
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
        /// Initializes a new instance of the <see cref="SamAV3_NonX"/> class.
        /// </summary>
        public SamAV3_NonX()
        {
            // One element only; all accessors and Init use index 0.
            m_DataParamsInt = new DataParams_t[1];
            // The pinned handle keeps the struct at a stable address, because native code may keep
            // the pointer after Init returns.
            m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="SamAV3_NonX"/> class.
        /// </summary>
        ~SamAV3_NonX()
        {
            // Guards against freeing a handle that was never allocated or is already freed.
            if (m_pDataParamsInt.IsAllocated)
                m_pDataParamsInt.Free();
        }
    }
}
