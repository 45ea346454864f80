/*
 * Binds a native init function that takes a SamAV3 HAL handle and a TMIUtils handle, with no
 * palMifare handle, and keeps its parameter block in a pinned one-element DataParams_t array. Init
 * passes element 0 by ref so native code can fill it in, while the properties read and write that
 * element's fields directly. The constructor pins the array, and the finalizer frees the pin.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor
{
    namespace alMfdfLight
    {
        public class SamAV3_X : Generic
        {
            #region Member Functions
            /// <summary>
            /// The struct holds only blittable fields, so native writes through the ref land
            /// directly in m_DataParamsInt[0].
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            private static extern UInt16 phalMfdfLight_SamAV3_X_Init(ref
                SamAV3_X.DataParams_t m_pDataParams,							
							    /** [in] Size of this data parameter */
                                 UInt16 wSizeOfDataParams,					
							    /** [in] SamAV3 hal layer instance to be used. */
                                 IntPtr pHalSamDataParams,					
							    /** [in] TMIUtils instance to be used. */	
                                 IntPtr pTMIDataParams
                );
            /// <summary>
            /// The size comes from Marshal.SizeOf. With Pack = 1 that is 2 + two pointers + 3 + 3 +
            /// 2 bytes: 18 in a 32-bit process and 26 in a 64-bit one. A null argument is sent as
            /// IntPtr.Zero.
            /// </summary>
            public Status_t Init(BraviNor.Hal.SamAV3 pHalSam, TMIUtils oTMIUtils)
            {
                // This is a ref to the stored element, not a copy, so the native init's writes are
                // kept.
                ref SamAV3_X.DataParams_t b = ref m_DataParamsInt[0];
                // The HAL is stored before the call and kept even when the returned status is an
                // error.
                m_HalSam = pHalSam;
                UInt16 ret = phalMfdfLight_SamAV3_X_Init(ref b,
                                                        (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
                                                        (pHalSam == null ? IntPtr.Zero : pHalSam.m_pDataParams),
                                                              (oTMIUtils == null ? IntPtr.Zero : oTMIUtils.m_pDataParams));
                // The raw code is cast without checking, so any value the native side returns,
                // including one Status_t does not name, is passed through.
                return (Status_t)ret;
            }
            /// <summary>
            /// The caller's wDataParamSize replaces the Marshal.SizeOf value and is not compared
            /// with it.
            /// </summary>
            public Status_t Init(UInt16 wDataParamSize,BraviNor.Hal.SamAV3 pHalSam, TMIUtils oTMIUtils)
            {
                ref SamAV3_X.DataParams_t b = ref m_DataParamsInt[0];
                m_HalSam = pHalSam;
                return (Status_t)phalMfdfLight_SamAV3_X_Init(ref b,
                                                        wDataParamSize,
                                                        (pHalSam == null ? IntPtr.Zero : pHalSam.m_pDataParams),
                                                              (oTMIUtils == null ? IntPtr.Zero : oTMIUtils.m_pDataParams));
            }
            #endregion
            #region Constructors
            /// <summary>
            /// One element is allocated and pinned, so its address stays fixed while the object
            /// lives.
            /// </summary>
            public SamAV3_X()
            {
                m_DataParamsInt = new DataParams_t[1];
                m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
            }
            /// <summary>
            /// The IsAllocated check prevents a second Free and covers a constructor that never
            /// reached Alloc.
            /// </summary>
            ~SamAV3_X()
            {
                if (m_pDataParamsInt.IsAllocated) m_pDataParamsInt.Free();
            }
            #endregion
            #region Properties
            /// <summary>
            /// The getter yields a copy, and the setter overwrites every field, including both
            /// handle pointers.
            /// </summary>
            public DataParams_t DataParams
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
            /// <summary>
            /// Returns the SamAV3 HAL given to Init, or null if none was given.
            /// </summary>
            public BraviNor.Hal.Generic HalSamDataParams
            {
                get
                {
                    return m_HalSam;
                }
            }
            public UInt16 ID
            {
                get
                {
                    return m_DataParamsInt[0].wId;
                }
                set
                {
                    m_DataParamsInt[0].wId = value;
                }
            }
            /// <summary>
            /// No AuthType property is defined here, so bAuthType can only be changed by replacing
            /// the whole struct through DataParams.
            /// </summary>
            public Byte AuthMode
            {
                get
                {
                    return m_DataParamsInt[0].bAuthMode;
                }
                set
                {
                    m_DataParamsInt[0].bAuthMode = value;
                }
            }
            public Byte KeyNo
            {
                get
                {
                    return m_DataParamsInt[0].bKeyNo;
                }
                set
                {
                    m_DataParamsInt[0].bKeyNo = value;
                }
            }
            public UInt16 AdditionalInfo
            {
                get
                {
                    return m_DataParamsInt[0].wAdditionalInfo;
                }
                set
                {
                    m_DataParamsInt[0].wAdditionalInfo = value;
                }
            }
            #endregion
            /// <summary>
            /// This structure defines data parameters for Mifare DF.
            /// </summary>
            /// <remarks>This structure size can vary from platform to platform.Always use on device 
            /// size of this structure for memory allocation</remarks> 
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public unsafe struct DataParams_t
            {
                /// WORD->unsigned short
                public UInt16 wId;

                /// void*
                public System.IntPtr pHalSamDataParams;

                /// void*
                public System.IntPtr pTMIDataParams;

                /// uint8_t
                public byte bAuthMode;

                /// uint8_t
                public byte bAuthType;

                /// uint8_t
                public byte bKeyNo;

                /// uint8_t[3]
                public fixed byte pAid[3];

                /// WORD->unsigned short
                public UInt16 wAdditionalInfo;
            };

            #region Member Variables
            /// <summary>
            /// This is a single-element array so that it can be pinned and its element passed by
            /// ref.
            /// </summary>
            private DataParams_t[] m_DataParamsInt;
            /// <summary>
            /// Holding this reference keeps the HAL given to Init reachable while this object
            /// lives.
            /// </summary>
            private BraviNor.Hal.SamAV3 m_HalSam;
            #endregion
        }
    }
}
