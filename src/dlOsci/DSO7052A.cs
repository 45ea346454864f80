/*
 * Wraps a native oscilloscope driver: each public method calls the matching native export and
 * casts the UInt16 it returns to Status_t. The constructor pins a one-element DataParams_t array,
 * and every command passes the native side the address of that pinned element through the base
 * class's m_pDataParams. Init passes the struct by reference, together with its marshalled size
 * and the Bal object's m_pDataParams. The Cmd_ methods pass only the struct address, so they work
 * on whatever Init and the native calls have left in it. The finalizer releases the pin.
 */
using System;
using System.Runtime.InteropServices;

namespace BraviNor.dlOsci
{
    public class DSO7052A : Generic
    {
		#region Inner Types

        public enum SelChannel : byte
        {
            /// <summary>
            /// The only member is the top bit of a byte (0x80), which leaves bits 0 to 6 clear.
            /// </summary>
            F                           = 0x80
        }

        #endregion

		#region Communication interface


        /// <summary>
        /// Pack=1 removes padding, so the managed layout must match the native struct byte for
        /// byte. In a 64-bit process the fields add up to 27 bytes: 2, plus 8 for the pointer, plus
        /// 10 for five ushorts, plus 7 single bytes. In a 32-bit process, where IntPtr is 4 bytes,
        /// they add up to 23.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct DataParams_t
        {
            public ushort wId;

            public IntPtr pBalRegDataParams;

            // Oscilloscope common
            public ushort  wFieldStrengthMultiplier;
            public ushort  wCurrentTriggerMode;
            public ushort  wAverageFact;
            public ushort  wRangeMin;
            public ushort  wRangeMax;
            public byte    bMeasurementOptions;
            public byte    bSelectedChannel;

            // Oscilloscope DSO7052A specific
            public byte    bAcOrDcMeasurementCh1;
            public byte    bAcOrDcMeasurementCh2;
            public byte    bAcOrDcMeasurementCh3;
            public byte    bAcOrDcMeasurementCh4;
            public byte    bNumberOfChannels;
        }

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_DSO7052A_Init(
			/** [In] Pointer to this layer's parameter structure */
			ref DataParams_t m_pDataParams,
			/** [In] Specifies the size of the data parameter structure */
			[In, MarshalAs(UnmanagedType.U2)] UInt16 wSizeOfDataParams,
			/** [In] Pointer to BAL data structure */
			[In] System.IntPtr pBalRegDataParams);

        public Status_t Init(BraviNor.Bal.Generic pBal)
        {
            // This struct is blittable, so the ref is passed as a pointer to the array element
            // itself, which is the same address m_pDataParams returns later. The int from
            // Marshal.SizeOf is narrowed to ushort.
            return (Status_t) phdlOsci_DSO7052A_Init(
                ref m_DataParamsInt[0],
                (ushort) Marshal.SizeOf(typeof(DataParams_t)),
                pBal.m_pDataParams);
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_DSO7052A_Cmd_SaveSetupSlotNumber(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,
			[In, MarshalAs(UnmanagedType.U1)] Byte bSlotNumber);

        public Status_t Cmd_SaveSetupSlotNumber(Byte bSlotNumber)
        {
            // The slot number is passed as one unsigned byte. The native status is cast and
            // returned without any check here.
            return (Status_t) phdlOsci_DSO7052A_Cmd_SaveSetupSlotNumber(
                m_pDataParams,
                bSlotNumber);
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_DSO7052A_Cmd_RecallSetupSlotNumber(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,
			[In, MarshalAs(UnmanagedType.U1)] Byte bSlotNumber);

        public Status_t Cmd_RecallSetupSlotNumber(Byte bSlotNumber)
        {
            return (Status_t) phdlOsci_DSO7052A_Cmd_RecallSetupSlotNumber(
                m_pDataParams,
                bSlotNumber);
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_DSO7052A_Cmd_SaveSetupFileName(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,
			/** [In] Filename to save the oscilloscope configuration */
			[In, MarshalAs(UnmanagedType.LPArray,ArraySubType = UnmanagedType.I1, SizeConst=256)] Byte [] pFileName);

        public Status_t Cmd_SaveSetupFileName(
			/** [In] Filename to save the oscilloscope configuration */
			[In, MarshalAs(UnmanagedType.LPArray,ArraySubType = UnmanagedType.I1, SizeConst=256)] Byte [] pFileName)
        {
            // The byte array is passed as a pointer to its elements. Nothing here adds a
            // terminator or compares the length with the declared 256, so the caller's bytes are
            // sent as given.
            return (Status_t) phdlOsci_DSO7052A_Cmd_SaveSetupFileName(
                m_pDataParams, 
                pFileName);
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_DSO7052A_Cmd_RecallSetupFileName(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,
			/** [In] Filename to recall the oscilloscope configuration */
			[In, MarshalAs(UnmanagedType.LPArray,ArraySubType = UnmanagedType.I1, SizeConst=256)] Byte [] pFileName);

        public Status_t Cmd_RecallSetupFileName(
			/** [In] Filename to recall the oscilloscope configuration */
			[In, MarshalAs(UnmanagedType.LPArray,ArraySubType = UnmanagedType.I1, SizeConst=256)] Byte [] pFileName)
        {
            return (Status_t) phdlOsci_DSO7052A_Cmd_RecallSetupFileName(
                m_pDataParams, 
                pFileName);
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_DSO7052A_Cmd_GetAverage(
			[In] System.IntPtr pDataParams,
			[In, MarshalAs(UnmanagedType.I1)] Byte bChannel,
			ref UInt16 pwAverage);

        public Status_t Cmd_GetAverage(
			[In, MarshalAs(UnmanagedType.I1)] Byte bChannel,
			out UInt16 pwAverage)
        {
            Status_t vResult;
            // Starts at 0 because a ref argument must be assigned first; if the native call does
            // not write it, the caller gets 0 whatever the status.
            UInt16   vAverage = 0;

            vResult = (Status_t) phdlOsci_DSO7052A_Cmd_GetAverage(
                m_pDataParams,
                bChannel,
                ref vAverage);

            // The out value is set even when the status reports failure, so check the returned
            // status before using it.
            pwAverage = vAverage;
            return vResult;
        }

        /* ********************************************** */


        private	DataParams_t[]				m_DataParamsInt;

		/// <summary>
		/// The getter returns a copy of the struct, so changing a field on the result changes
		/// nothing. To write into the pinned element the native side reads, read the struct, modify
		/// it and assign it back.
		/// </summary>
		public		DataParams_t				DataParams
        {
			get { return m_DataParamsInt[0];	}
			set { m_DataParamsInt[0] = value;   }
		}

		#endregion

		#region Constructor

		public DSO7052A()
		{
            m_DataParamsInt = new DataParams_t[1];
			// Pinning keeps the array at a fixed address, so the pointer given to native code
			// stays valid across garbage collections. A pinned handle needs blittable content, and
			// every field here is a primitive or an IntPtr.
			m_pDataParamsInt= GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
		}

		~DSO7052A()
		{
			// Frees the handle only when it was allocated, so an object whose constructor never
			// reached Alloc does not throw here.
			if(m_pDataParamsInt.IsAllocated)
				m_pDataParamsInt.Free();
		}

		#endregion
    }
}
