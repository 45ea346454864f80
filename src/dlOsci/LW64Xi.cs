/*
 * Wraps a second native oscilloscope driver in the same way. A pinned one-element DataParams_t
 * array supplies the address that the base class's m_pDataParams returns. Init passes that struct
 * by reference with its size and the Bal object's pointer, and the setup save and recall commands
 * pass only the address. The extra enums give identifiers and values for the base class
 * configuration calls: Config fits the UInt16 identifier of SetConfig and GetConfig, and
 * NoiseFilter fits their value.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.dlOsci
{
    public class LW64Xi : Generic
    {
		#region Inner Types

        /// <summary>
        /// Identifiers start at 0xE000 and are UInt16, the type of the wIdentifier parameter of
        /// Generic.SetConfig and GetConfig.
        /// </summary>
        public enum Config : ushort
        {
            AUTOADJUSTCHANNELS       = 0xE000,
            NOISE_FILTER             = 0xE001
        }
        
        public enum Config64 : ushort
        {
            /// <summary>
            /// Continues Config's numbering at 0xE002, so the two enums share one identifier range
            /// without overlapping. It is UInt16 like the identifier of SetConfig64 and
            /// GetConfig64, whose value is an Int64.
            /// </summary>
            WAVEFORM_SAMPLE_SIZE     = 0xE002
        }

        public enum SelChannel : byte
        {
            F                           = 0x80
        }

        /// <summary>
        /// Values go up by one for each half bit, as the names read: 0 is NONE, 3 is ONEANDHALFBIT
        /// and 6 is THREEBIT. As a UInt16, each value fits the value argument of SetConfig.
        /// </summary>
        public enum NoiseFilter : ushort
        {
            NONE          = 0,
            HALFBIT       = 1,
            ONEBIT        = 2,
            ONEANDHALFBIT = 3,
            TWOBIT        = 4,
            TWOANDHALFBIT = 5,
            THREEBIT      = 6
        }

        #endregion

		#region Communication interface


        /// <summary>
        /// With Pack=1 on a 64-bit process the layout is 2, plus 8 for the IntPtr, plus 8 for four
        /// ushorts, plus 3 single bytes, plus 8 for two uints, making 29 bytes. The uints therefore
        /// sit at the unaligned offsets 21 and 25. On 32-bit the total is 25.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct DataParams_t
        {
            public ushort wId;

            public IntPtr pBalRegDataParams;

            // Oscilloscope common
            public ushort  wFieldStrengthMultiplier;
            public ushort  wAverageFact;
            public ushort  wRangeMin;
            public ushort  wRangeMax;
            public byte    bMeasurementOptions;
            public byte    bSelectedChannel;

            // Oscilloscope lw64Xi specific
            public byte    bAutoAdjustChannels;

            public uint    dwMaxSamplesMinValue;
            public uint    dwMaxSamplesMaxValue;
        }

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_LW64Xi_Init(
			/** [In] Pointer to this layer's parameter structure */
			ref DataParams_t m_pDataParams,
			/** [In] Specifies the size of the data parameter structure */
			[In, MarshalAs(UnmanagedType.U2)] UInt16 wSizeOfDataParams,
			/** [In] Pointer to BAL data structure */
			[In] System.IntPtr pBalRegDataParams);

        public Status_t Init(BraviNor.Bal.Generic pBal)
        {
            // The struct goes by reference into the pinned element, and its marshalled size is
            // narrowed to ushort. Any field change to DataParams_t changes this size, so it must
            // stay in step with the native struct.
            return (Status_t) phdlOsci_LW64Xi_Init(
                ref m_DataParamsInt[0],
                (ushort) Marshal.SizeOf(typeof(DataParams_t)),
                pBal.m_pDataParams);
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_LW64Xi_Cmd_SaveSetupSlotNumber(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,
			[In, MarshalAs(UnmanagedType.U1)] Byte bSlotNumber);

        public Status_t Cmd_SaveSetupSlotNumber(Byte bSlotNumber)
        {
            // Only the pinned struct address and the one-byte slot are passed; the native status
            // comes back cast to Status_t.
            return (Status_t) phdlOsci_LW64Xi_Cmd_SaveSetupSlotNumber(
                m_pDataParams,
                bSlotNumber);
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_LW64Xi_Cmd_RecallSetupSlotNumber(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,
			[In, MarshalAs(UnmanagedType.U1)] Byte bSlotNumber);

        public Status_t Cmd_RecallSetupSlotNumber(Byte bSlotNumber)
        {
            return (Status_t) phdlOsci_LW64Xi_Cmd_RecallSetupSlotNumber(
                m_pDataParams,
                bSlotNumber);
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_LW64Xi_Cmd_SaveSetupFileName(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,
			/** [In] Filename to save the oscilloscope configuration */
			[In, MarshalAs(UnmanagedType.LPArray,ArraySubType = UnmanagedType.I1, SizeConst=256)] Byte [] pFileName);

        public Status_t Cmd_SaveSetupFileName(
			/** [In] Filename to save the oscilloscope configuration */
			[In, MarshalAs(UnmanagedType.LPArray,ArraySubType = UnmanagedType.I1, SizeConst=256)] Byte [] pFileName)
        {
            // The caller's byte array is passed as a pointer to its elements, with no terminator
            // added and no length check against the declared 256.
            return (Status_t) phdlOsci_LW64Xi_Cmd_SaveSetupFileName(
                m_pDataParams, 
                pFileName);
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_LW64Xi_Cmd_RecallSetupFileName(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,
			/** [In] Filename to recall the oscilloscope configuration */
			[In, MarshalAs(UnmanagedType.LPArray,ArraySubType = UnmanagedType.I1, SizeConst=256)] Byte [] pFileName);

        public Status_t Cmd_RecallSetupFileName(
			/** [In] Filename to recall the oscilloscope configuration */
			[In, MarshalAs(UnmanagedType.LPArray,ArraySubType = UnmanagedType.I1, SizeConst=256)] Byte [] pFileName)
        {
            return (Status_t) phdlOsci_LW64Xi_Cmd_RecallSetupFileName(
                m_pDataParams, 
                pFileName);
        }

        /* ********************************************** */


        private	DataParams_t[]				m_DataParamsInt;

		public		DataParams_t				DataParams
        {
			// Returns a copy, so a field set on the result is lost unless the whole struct is
			// assigned back through the setter.
			get { return m_DataParamsInt[0];	}
			// Overwrites the pinned element in place, so the address already given to native code
			// now sees the new values.
			set { m_DataParamsInt[0] = value;   }
		}

		#endregion

		#region Constructor

		public LW64Xi()
		{
            m_DataParamsInt = new DataParams_t[1];
			// A pinned handle keeps the array still during garbage collection, so m_pDataParams
			// stays valid for the life of the object.
			m_pDataParamsInt= GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
		}

		~LW64Xi()
		{
			// Skips Free when the handle was never allocated.
			if(m_pDataParamsInt.IsAllocated)
				m_pDataParamsInt.Free();
		}

		#endregion
    }
}
