/*
 * Binds one native init function and keeps its parameter block as a one-element DataParams_t array
 * that stays pinned in memory for the object's lifetime. Init passes element 0 of that array by
 * reference, together with the native handles of the SamAV3 HAL, palMifare and TMIUtils objects,
 * so native code can fill it in. The properties then read and write fields of that same element.
 * The constructor creates and pins the array, Init should run before native code relies on the
 * struct, and the finalizer releases the pin.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor
{
    namespace alMfdfLight
    {
        public class SamAV3_NonX : Generic
        {
            #region Member Functions
            /// <summary>
            /// The struct is passed by ref and holds only blittable fields (integers, IntPtr and
            /// fixed buffers), so native code writes straight into m_DataParamsInt[0]. Both Init
            /// overloads cast the returned 16-bit code to Status_t.
            /// </summary>
            [DllImport("ObsariaRdLib.dll")]
            private static extern UInt16 phalMfdfLight_SamAV3_NonX_Init(ref
                SamAV3_NonX.DataParams_t m_pDataParams,							
							    /** [in] Size of this data parameter */
							    UInt16  wSizeOfDataParams,					
							    /** [in] SamAV3 hal layer instance to be used. */
								IntPtr pHalSamDataParams,					
							    /** [in] palMifare instance to be used. */	
							    IntPtr pPalMifareDataParams,				
							    /** [in] TMIUtils instance to be used. */	
								IntPtr pTMIDataParams
                );
            /// <summary>
            /// The size argument comes from Marshal.SizeOf of the managed layout. With Pack = 1
            /// there is no padding, so the size is 2 + three pointers + 3 + 3 + 2 bytes: 22 in a
            /// 32-bit process and 34 in a 64-bit one. A null argument becomes IntPtr.Zero instead
            /// of throwing.
            /// </summary>
            public Status_t Init(
                BraviNor.Hal.SamAV3 oHalSam,
                BraviNor.palMifare.Generic oPalMifare,
                TMIUtils oTMIUtils)
            {
                // This is a ref to the array element rather than a copy, so whatever the native
                // init writes stays in m_DataParamsInt[0].
                ref SamAV3_NonX.DataParams_t b = ref m_DataParamsInt[0];
                // The HAL is stored before the native call and kept whatever status comes back, so
                // HalSamDataParams returns it even after a failed Init.
                m_HalSam = oHalSam;
                return (Status_t)phalMfdfLight_SamAV3_NonX_Init(ref b,
                                                        (UInt16)Marshal.SizeOf(typeof(DataParams_t)),
                                                        (oHalSam == null ? IntPtr.Zero : oHalSam.m_pDataParams),
                                                              (oPalMifare == null ? IntPtr.Zero : oPalMifare.m_pDataParams),
                                                              (oTMIUtils == null ? IntPtr.Zero : oTMIUtils.m_pDataParams));
            }
            /// <summary>
            /// This overload sends wDataParamSize unchanged instead of the Marshal.SizeOf value,
            /// and does not check it against the managed struct size.
            /// </summary>
            public Status_t Init(
                UInt16 wDataParamSize,
                BraviNor.Hal.SamAV3 oHalSam,
                BraviNor.palMifare.Generic oPalMifare,
                TMIUtils oTMIUtils)
            {
                ref SamAV3_NonX.DataParams_t b = ref m_DataParamsInt[0];
                m_HalSam = oHalSam;
                return (Status_t)phalMfdfLight_SamAV3_NonX_Init(ref b,
                                                        wDataParamSize,
                                                        (oHalSam == null ? IntPtr.Zero : oHalSam.m_pDataParams),
                                                              (oPalMifare == null ? IntPtr.Zero : oPalMifare.m_pDataParams),
                                                              (oTMIUtils == null ? IntPtr.Zero : oTMIUtils.m_pDataParams));
            }

            #endregion
            #region Constructors
            /// <summary>
            /// Exactly one DataParams_t is allocated, and the array is pinned so its address stays
            /// fixed; the handle is kept in m_pDataParamsInt.
            /// </summary>
            public SamAV3_NonX()
            {
                m_DataParamsInt = new DataParams_t[1];
                m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
            }
            /// <summary>
            /// The handle is freed only when it is allocated, so the finalizer does not throw if
            /// the constructor never reached GCHandle.Alloc.
            /// </summary>
            ~SamAV3_NonX()
            {
                if (m_pDataParamsInt.IsAllocated) m_pDataParamsInt.Free();
            }
            #endregion
            #region Properties
            /// <summary>
            /// The getter returns a copy of the struct, so changing fields on the result leaves the
            /// stored params unchanged. The setter replaces the whole element, including the
            /// pointer fields that Init filled in.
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
                // The stored SamAV3 object is returned through its Hal.Generic base type.
                get
                {
                    return m_HalSam;
                }
            }
            /// <summary>
            /// This property and those below read and write one field of element 0 in place, so
            /// unlike DataParams they change the data that native code works on.
            /// </summary>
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
            /// <summary>
            /// This is the only property here that exposes bAuthType.
            /// </summary>
            public Byte AuthType
            {
                get
                {
                    return m_DataParamsInt[0].bAuthType;
                }
                set
                {
                    m_DataParamsInt[0].bAuthType = value;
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
                public System.IntPtr pPalMifareDataParams;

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
            /// An array is used rather than a plain field because an array can be pinned with
            /// GCHandle and its element 0 can be passed by ref.
            /// </summary>
            private DataParams_t[] m_DataParamsInt;
            /// <summary>
            /// This managed reference also keeps the HAL object reachable for as long as this
            /// object is.
            /// </summary>
            private BraviNor.Hal.SamAV3 m_HalSam;
            #endregion
        }
    }
}
