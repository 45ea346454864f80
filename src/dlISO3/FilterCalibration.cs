/*
 * Wraps a native filter-calibration library for an ISO3 reader: each Cmd_ method forwards a
 * parameter-block pointer to an imported function and casts the 16-bit native return code to
 * Status_t. The constructor pins a one-element DataParams_t array, and Init hands the native side
 * the size of that struct plus the HAL and soft-scope parameter pointers. Calibration data moves
 * as byte buffers: the MLS and system response can be fetched, stored in remote buffers by ID and
 * used to calculate coefficients. Coefficients can also be set, read back or parsed from a text
 * file of binary strings.
 */
using System;

namespace BraviNor.dlISO3
{
    public class FilterCalibration: Generic
    {
        /// <summary>
        /// Held as a one-element array so it can be pinned with a GCHandle, and the DataParams
        /// property reads and writes element 0.
        /// </summary>
        private DataParams_t[] m_DataParamsInt;

        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")] static extern UInt16 phdlISO3_FilterCalibration_Init(System.IntPtr pDataParams, UInt16 wSizeOfDataParams, System.IntPtr pHalISO3DataParams, System.IntPtr pDlISO3SoftScopeDataParams);
        
        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")] 
        static extern UInt16 phdlISO3_FilterCalibration_Cmd_Calibrate(System.IntPtr pDataParams, byte bAntennaType, Int64 dwTimeStamp);
        
        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")] 
        static extern UInt16 phdlISO3_FilterCalibration_Cmd_PlayMaximumLengthSequence(System.IntPtr pDataParams);
        
        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")] 
        static extern UInt16 phdlISO3_FilterCalibration_Cmd_GetMaximumLengthSequence(System.IntPtr pDataParams, byte[]pbMlsBuffer, UInt32 dwBufferSizeBytes, UInt32[] pdwBufferValidBytes);
        
        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")] 
        static extern UInt16 phdlISO3_FilterCalibration_Cmd_GetSystemResponse(System.IntPtr pDataParams, byte[] pbSystemResponseBuffer, UInt32 dwBufferSizeBytes, UInt32[] pdwBufferValidBytes);
        
        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")] 
        static extern UInt16 phdlISO3_FilterCalibration_Cmd_GetFilterCoefficients(System.IntPtr pDataParams, byte bAntennaType, ref IIRFilterCoefficients pValue, ref Int64 dwTimeStamp);

        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")] 
        static extern UInt16 phdlISO3_FilterCalibration_Cmd_SetFilterCoefficients(System.IntPtr pDataParams, byte bAntennaType, IIRFilterCoefficients pValue, Int64 dwTimeStamp);

        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")] 
        static extern UInt16 phdlISO3_FilterCalibration_Cmd_StoreInRemoteBuffer(System.IntPtr pDataParams, UInt32 dwBufferId, byte[] pData, UInt32 dwSizeBytes);

        [System.Runtime.InteropServices.DllImport("ObsariaRdLib.dll")] 
        static extern UInt16 phdlISO3_FilterCalibration_Cmd_CalculateFilterCoefficients(System.IntPtr pDataParams, byte bAntennaType, Int64 qwTimeStamp, UInt32 dwMlsBufferId, UInt32 dwSysBufferId);
        
        public static int MLS_NUM_SAMPLES = 524288;     ///< actual length of the maximum length sequence

        /// <summary>
        /// Every method casts these values to byte before passing them to native code, and all
        /// three fit.
        /// </summary>
        public enum AntennaType: ushort
        {
            PCD1 = 0,
            PCD2 = 1,
            ISO15693 = 2
        };
        
        /**
        * \brief Second Order Filter Section
        */
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=1)]
        public struct SOSection
        {
            public UInt32 a1;
            public UInt32 a2;
            public UInt32 b0;
            public UInt32 b1;
            public UInt32 b2;            
        };

        /**
        * \brief Data type representing the IIR Filter Coefficients.
        */
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=1)]
        public struct IIRFilterCoefficients
        {
            public SOSection sec1;
            public SOSection sec2;
            public SOSection sec3;
            public SOSection sec4;
            public UInt32 gain;            
        };


        public Status_t Init(BraviNor.Hal.ISO3 pHalISO3, BraviNor.dlOsci.ISO3SoftScope pDlScope)
        {
            // With Pack=1, DataParams_t takes 2 + 8 + 8 + 1 = 19 bytes in a 64-bit process or 11
            // in a 32-bit one, and that size goes to the native side.
            return (Status_t)phdlISO3_FilterCalibration_Init(m_pDataParams, (UInt16)System.Runtime.InteropServices.Marshal.SizeOf(typeof(DataParams_t)), pHalISO3.m_pDataParams, pDlScope.m_pDataParams);
        }

        public Status_t Cmd_Calibrate(AntennaType type, Int64 timeStamp)
        {
            return (Status_t)phdlISO3_FilterCalibration_Cmd_Calibrate(m_pDataParams, (byte) type, timeStamp);
        }

        public Status_t Cmd_PlayMaximumLengthSequence()
        {
            return (Status_t)phdlISO3_FilterCalibration_Cmd_PlayMaximumLengthSequence(m_pDataParams);
        }

        public Status_t Cmd_GetMaximumLengthSequence(ref byte[] mlsBuffer)
        {
            // The one-element array receives the count of valid bytes, but the count is dropped.
            // The caller learns only the status, and the native side fills the contents of the
            // existing array.
            uint[] bufferValidBytes = new uint[1];

            return (Status_t)phdlISO3_FilterCalibration_Cmd_GetMaximumLengthSequence(m_pDataParams, mlsBuffer, (uint)mlsBuffer.Length, bufferValidBytes);
        }

        public Status_t Cmd_GetSystemResponse(ref byte[] systemResponseBuffer)
        {
            uint[] bufferValidBytes = new uint[1];

            return (Status_t)phdlISO3_FilterCalibration_Cmd_GetSystemResponse(m_pDataParams, systemResponseBuffer, (uint)systemResponseBuffer.Length, bufferValidBytes);
        }

        public Status_t Cmd_SetFilterCoefficients(AntennaType type, IIRFilterCoefficients coeffs, Int64 timestamp)
        {
            return (Status_t)phdlISO3_FilterCalibration_Cmd_SetFilterCoefficients(m_pDataParams, (byte) type, coeffs, timestamp);
        }

        public Status_t Cmd_GetFilterCoefficients(AntennaType type, out IIRFilterCoefficients coeffs, out Int64 timestamp)
        {
            // Locals are passed by ref and then copied out, so both out parameters are assigned
            // even when the native call fails, which leaves them zeroed.
            var ret = new Status_t();
            IIRFilterCoefficients icoeffs = new IIRFilterCoefficients();
            Int64 itimestamp = 0;
            ret = (Status_t)phdlISO3_FilterCalibration_Cmd_GetFilterCoefficients(m_pDataParams, (byte) type, ref icoeffs, ref itimestamp);
            coeffs = icoeffs;
            timestamp = itimestamp;
            return ret;
        }

        /// <summary>
        /// Coefficients come from the text after the first header: the rest of the header line is
        /// element 0, then 25 lines follow, each holding 25 characters of binary, most significant
        /// bit first.
        /// </summary>
        public Status_t ReadFilterFile(string filename, ref IIRFilterCoefficients coeffs)
        {
            var ret = new Status_t();

            // Split string at section name
            string[] search = { "[IIR Filter Coefficients]" };

            try
            {
                using (var sr = new System.IO.StreamReader(filename))
                {
                    string contents = sr.ReadToEnd();
                    // Only the piece after the first header is used. A missing header makes
                    // coeff_part[1] throw, which is caught below.
                    string[] coeff_part = contents.Split(search, System.StringSplitOptions.None);

                    // Split content at line breaks
                    string[] filelines = coeff_part[1].Split('\n');
                    // The 25 values cover 12 b coefficients, 4 skipped values, 8 a coefficients
                    // and the gain.
                    uint[] data = new uint[25];

                    // Convert all string to uints first
                    for (int i = 0; i < 25; i++)
                    {
                        int digits = 25;
                        string str = filelines[i + 1];
                        data[i] = 0;
                        // Any character other than '1' counts as 0. For example,
                        // "0000000000000000000000101" gives 5. A line shorter than 25 characters
                        // throws, and '\r' from CRLF files lies after column 25 and is ignored.
                        for (int j = 0; j < digits; j++)
                            if (str[j] == '1')
                                data[i] += (1U << (digits - 1 - j));
                    }

                    // Unpack data to structure
                    int idx = 0;
                    // Values are stored by coefficient kind across the sections, sec1 to sec4, not
                    // section by section.
                    coeffs.sec1.b0 = data[idx++];
                    coeffs.sec2.b0 = data[idx++];
                    coeffs.sec3.b0 = data[idx++];
                    coeffs.sec4.b0 = data[idx++];
                    coeffs.sec1.b1 = data[idx++];
                    coeffs.sec2.b1 = data[idx++];
                    coeffs.sec3.b1 = data[idx++];
                    coeffs.sec4.b1 = data[idx++];
                    coeffs.sec1.b2 = data[idx++];
                    coeffs.sec2.b2 = data[idx++];
                    coeffs.sec3.b2 = data[idx++];
                    coeffs.sec4.b2 = data[idx++];
                    // Values 12 to 15 are read but not placed in the structure.
                    idx += 4;
                    coeffs.sec1.a1 = data[idx++];
                    coeffs.sec2.a1 = data[idx++];
                    coeffs.sec3.a1 = data[idx++];
                    coeffs.sec4.a1 = data[idx++];
                    coeffs.sec1.a2 = data[idx++];
                    coeffs.sec2.a2 = data[idx++];
                    coeffs.sec3.a2 = data[idx++];
                    coeffs.sec4.a2 = data[idx++];
                    coeffs.gain = data[idx++];
                }
            }
            catch (System.Exception)
            {
                ret = new Status_t((BraviNor.Error_CompCode)Error_CompCode.DL_ISO3, Error_Param.INVALID_PARAMETER);
            }

            return ret;
        }

        public Status_t Cmd_StoreInRemoteBuffer(uint remoteBufferID, byte[] data)
        {
            // The whole array length is sent as the size, so passing null throws here before the
            // native call.
            return (Status_t)phdlISO3_FilterCalibration_Cmd_StoreInRemoteBuffer(m_pDataParams, remoteBufferID, data, (uint)data.Length);
        }

        public Status_t Cmd_CalculateFilterCoefficients(AntennaType antenna, Int64 timestamp, uint remoteMlsBufferID,uint remoteSysBufferID)
        {
            // The MLS and system-response IDs name remote buffers, the same kind of ID that
            // Cmd_StoreInRemoteBuffer takes.
            return (Status_t)phdlISO3_FilterCalibration_Cmd_CalculateFilterCoefficients(m_pDataParams, (byte) antenna,timestamp, remoteMlsBufferID, remoteSysBufferID);
        }

        /// <summary>
        /// The packed, sequential layout keeps the field offsets fixed, and Init reports this
        /// struct's size to the native side.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=1)]
        public struct DataParams_t
        {
            public UInt16 wId;
            public System.IntPtr pHalISO3DataParams;
            public System.IntPtr pDlISO3SoftScopeDataParams;
            public byte bUseRemoteBuffers;
        };
        
        /// <summary>
        /// The getter returns a copy, so changing a field of the result does not touch the pinned
        /// block. To change it, assign a whole struct through the setter.
        /// </summary>
        public DataParams_t DataParams
        {
            get
            {
                return this.m_DataParamsInt[0];
            }
            set
            {
                this.m_DataParamsInt[0] = value;
            }
        }
        
        public FilterCalibration()
        {
            m_DataParamsInt = new DataParams_t[1];
            // Pinning keeps the array's address fixed for as long as the handle is held, so the GC
            // cannot move it under native code.
            m_pDataParamsInt = System.Runtime.InteropServices.GCHandle.Alloc(m_DataParamsInt, System.Runtime.InteropServices.GCHandleType.Pinned);
        }
        
        ~FilterCalibration()
        {
            // The IsAllocated check keeps the finalizer from freeing a handle that was never
            // allocated or was already freed.
            if (m_pDataParamsInt.IsAllocated)
            {
                m_pDataParamsInt.Free();
            }
        }
    }
}
