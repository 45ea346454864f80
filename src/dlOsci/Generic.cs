using System;
using System.Runtime.InteropServices;

namespace BraviNor.dlOsci
{
    /// <summary>
    /// This is the base for the oscilloscope wrappers. Every call passes m_pDataParams, so a
    /// derived class must allocate the pinned handle in its constructor before any method here is
    /// used.
    /// </summary>
    public abstract class Generic
    {
		#region Communication interface

        /// <summary>
        /// The channel is marshalled as a single byte. The measured value is written through a
        /// pointer to a 16-bit value.
        /// </summary>
        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_GetFieldStrength(
				/** [In] Pointer to this layer's parameter structure */
				[In] System.IntPtr pDataParams,			
				/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors, 255 stops) */
				[In, MarshalAs(UnmanagedType.I1)] Byte bChannel,	
				/** [Out] Pointer to the Field Strength. Returns 65535 if out of range.
				 *        Returns 0 if Field Strength is below sensitivity range.*/
				ref UInt16 pdwFieldStrength);

        /// <summary>
        /// The result comes from a zero-initialised local, so the out parameter is always assigned.
        /// If the native call does not write it, the caller receives 0 along with whatever status
        /// was returned.
        /// </summary>
        public Status_t GetFieldStrength(
				/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors, 255 stops) */
				Byte bChannel,			
				/** [Out] Pointer to the Field Strength. Returns 65535 if out of range.
				 *        Returns 0 if Field Strength is below sensitivity range.*/
				out UInt16 pwFieldStrength)
        {
            // Check the returned status before trusting the value, because the value is copied out
            // on both success and failure.
            Status_t vResult;
            UInt16   vFieldStrength = 0;

            vResult = (Status_t) phdlOsci_GetFieldStrength(
                m_pDataParams,
                bChannel,
                ref vFieldStrength);

            pwFieldStrength = vFieldStrength;
            return vResult;
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_GetAmpl(
				/** [In] Pointer to this layer's parameter structure */
				[In] System.IntPtr pDataParams,			
				/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors, 255 stops) */
				[In, MarshalAs(UnmanagedType.I1)] Byte bChannel,	
				/** [Out] Pointer to Amplitude. Returns 65535 if out of range.
				 *        Returns 0 if Amplitude is below sensitivity range.*/
				ref UInt16 pwAmplitude);

        /// <summary>
        /// This follows the same pattern as GetFieldStrength. The out value is 0 unless the native
        /// call writes it, and the status must be checked separately.
        /// </summary>
        public Status_t GetAmpl(
				/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors, 255 stops) */
				Byte bChannel,			
				/** [Out] Pointer to Amplitude. Returns 65535 if out of range.
				 *        Returns 0 if Amplitude is below sensitivity range.*/
				out UInt16 pwAmplitude)
        {
            Status_t vResult;
            UInt16   vAmplitude = 0;

            vResult = (Status_t) phdlOsci_GetAmpl(
                m_pDataParams,
                bChannel,
                ref vAmplitude);

            pwAmplitude = vAmplitude;
            return vResult;
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_GetPeakPeak(
				/** [In] Pointer to this layer's parameter structure */
				[In] System.IntPtr pDataParams,			
				/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors, 255 stops) */
				[In, MarshalAs(UnmanagedType.I1)] Byte bChannel,	
				/** [Out] Pointer to PeakPeak. Returns 65535 if out of range.
				 *        Returns 0 if PeakPeak is below sensitivity range.*/
				ref double pdfPkPk);

        /// <summary>
        /// The peak-to-peak value comes back as a double. The 0u initialiser converts to 0.0.
        /// </summary>
        public Status_t GetPeakPeak(
				/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors, 255 stops) */
				Byte bChannel,			
				/** [Out] Pointer to PeakPeak. Returns 65535 if out of range.
				 *        Returns 0 if PeakPeak is below sensitivity range.*/
                out double pdfPkPk)
        {
            Status_t vResult;
            double   vPkPk = 0u;

            vResult = (Status_t) phdlOsci_GetPeakPeak(
                m_pDataParams,
                bChannel,
                ref vPkPk);

            pdfPkPk = vPkPk;
            return vResult;
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_GetRMS(
				/** [In] Pointer to this layer's parameter structure */
				[In] System.IntPtr pDataParams,			
				/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors, 255 stops) */
				[In, MarshalAs(UnmanagedType.I1)] Byte bChannel,	
				/** [Out] Pointer to RMS value. Returns 65535 if out of range.
				 *        Returns 0 if RMS value is below sensitivity range.*/
				ref UInt16 pwRMS);

        /// <summary>
        /// This returns RMS as a 16-bit value. GetRMSDouble returns the same measurement as a
        /// double.
        /// </summary>
        public Status_t GetRMS(
				/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors, 255 stops) */
				Byte bChannel,			
				/** [Out] Pointer to RMS value. Returns 65535 if out of range.
				 *        Returns 0 if RMS value is below sensitivity range.*/
                out UInt16 pwRMS)
        {
            Status_t vResult;
            UInt16   vRMS = 0;

            vResult = (Status_t) phdlOsci_GetRMS(
                m_pDataParams,
                bChannel,
                ref vRMS);

            pwRMS = vRMS;
            return vResult;
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_GetRMSDouble(
				/** [In] Pointer to this layer's parameter structure */
				[In] System.IntPtr pDataParams,			
				/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors, 255 stops) */
				[In, MarshalAs(UnmanagedType.I1)] Byte bChannel,	
				/** [Out] Pointer to RMS value. Returns 65535 if out of range.
				 *        Returns 0 if RMS value is below sensitivity range.*/
				ref double pdfRMS);

        /// <summary>
        /// This is the floating-point form of GetRMS and uses the same channel convention.
        /// </summary>
        public Status_t GetRMSDouble(
				/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors, 255 stops) */
				Byte bChannel,			
				/** [Out] Pointer to RMS value. Returns 65535 if out of range.
				 *        Returns 0 if RMS value is below sensitivity range.*/
                out double pdfRMS)
        {
            Status_t vResult;
            double   vRMS = 0u;

            vResult = (Status_t) phdlOsci_GetRMSDouble(
                m_pDataParams,
                bChannel,
                ref vRMS);

            pdfRMS = vRMS;
            return vResult;
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_SetConfig(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,
			[In, MarshalAs(UnmanagedType.U2)] UInt16 wIdentifier,
			[In, MarshalAs(UnmanagedType.U2)] UInt16 pwValue);

        /// <summary>
        /// This passes a 16-bit identifier and value straight through. Identifiers come from the
        /// derived class's Config enum, which is cast to ushort by the caller.
        /// </summary>
        public Status_t SetConfig(
			[In, MarshalAs(UnmanagedType.U2)] UInt16 wIdentifier,
			[In, MarshalAs(UnmanagedType.U2)] UInt16 wValue)
        {
            return (Status_t) phdlOsci_SetConfig(m_pDataParams, wIdentifier, wValue); 
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_GetWaveForm(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,	
			/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors) */
			[In, MarshalAs(UnmanagedType.I1)] Byte bChannel,
			/** [In] Size of Buffer. */
			[In, MarshalAs(UnmanagedType.U4)] UInt32 dwWaveFormBufferSize,
			/** [Out] Returns the length of the returned Waveform. */
			[MarshalAs(UnmanagedType.U4)] ref UInt32 pdwWaveFormLength,
			/** [Out] Pointer to Waveform. */
			ref Byte pWaveFormBuffer,
			/** [Out] Pointer to header offset of a data record (usually = 0). */
			ref Byte pbHeaderOffset);

        /// <summary>
        /// pWaveFormBuffer is passed by reference to its first byte, so the native side writes
        /// onward from that address. dwWaveFormBufferSize must not exceed the number of bytes the
        /// caller has available from that element onward. pdwWaveFormLength reports how many bytes
        /// were actually written.
        /// </summary>
        public Status_t GetWaveForm(
			/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors) */
			[In, MarshalAs(UnmanagedType.I1)] Byte bChannel,
			/** [In] Size of Buffer. */
			[In, MarshalAs(UnmanagedType.U4)] UInt32 dwWaveFormBufferSize,
			/** [Out] Returns the length of the returned Waveform. */
			[MarshalAs(UnmanagedType.U4)] ref UInt32 pdwWaveFormLength,
			/** [Out] Pointer to Waveform. */
			ref Byte pWaveFormBuffer,
			/** [Out] Pointer to header offset of a data record (usually = 0). */
			ref Byte pbHeaderOffset)
        {
            // The length and header offset are forwarded by reference, so the caller's variables
            // receive whatever the native layer writes.
            Status_t vResult = (Status_t) phdlOsci_GetWaveForm(
                m_pDataParams,
                bChannel, 
                dwWaveFormBufferSize,
                ref pdwWaveFormLength, 
                ref pWaveFormBuffer,
                ref pbHeaderOffset);

            return vResult;
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_InitOsci(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams);

        /// <summary>
        /// This runs the instrument's own initialisation. It uses the parameter block that the
        /// derived class's Init has already filled.
        /// </summary>
        public Status_t InitOsci()
        {
            return (Status_t) phdlOsci_InitOsci(m_pDataParams);
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_SetCorrRange(
				/** [In] Pointer to this layer's parameter structure */
				[In] System.IntPtr pDataParams,			
				/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors) */
				[In, MarshalAs(UnmanagedType.I1)] Byte bChannel);

        /// <summary>
        /// This applies a range correction to the given channel only.
        /// </summary>
        public Status_t SetCorrRange(
				/** [In] Channel to measure (0 for Stepper Position Algorithm, 1... for Sensors) */
				[In, MarshalAs(UnmanagedType.I1)] Byte bChannel)
        {
            return (Status_t) phdlOsci_SetCorrRange(
                m_pDataParams,
                bChannel);
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_GetConfig(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,
			[In, MarshalAs(UnmanagedType.U2)] UInt16 wIdentifier,
			[In,Out, MarshalAs(UnmanagedType.U2)] ref UInt16 pwValue);

        /// <summary>
        /// This is the 16-bit counterpart of SetConfig. The out value is always assigned, and it is
        /// 0 if the native call leaves it unwritten.
        /// </summary>
        public Status_t GetConfig(
			[In, MarshalAs(UnmanagedType.U2)] UInt16 wIdentifier,
			[Out, MarshalAs(UnmanagedType.U2)] out UInt16 pwValue)
        {
            Status_t vResult;
            UInt16   vValue = 0;

            vResult = (Status_t) phdlOsci_GetConfig(m_pDataParams, wIdentifier, ref vValue);
            pwValue = vValue;
            return vResult;
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_SetConfig64(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,
			[In, MarshalAs(UnmanagedType.U2)] UInt16 wIdentifier,
			[In, MarshalAs(UnmanagedType.U8)] Int64  qwValue);

        /// <summary>
        /// This is for settings wider than 16 bits, such as the identifiers in LW64Xi.Config64. The
        /// value is sent as 64 bits.
        /// </summary>
        public Status_t SetConfig64(
			[In, MarshalAs(UnmanagedType.U2)] UInt16 wIdentifier,
			[In, MarshalAs(UnmanagedType.U8)] Int64  qwValue)
        {
            return (Status_t) phdlOsci_SetConfig64(m_pDataParams, wIdentifier, qwValue); 
        }

        /* ********************************************** */

        [DllImport("ObsariaRdLib.dll",CharSet=CharSet.Auto, CallingConvention=CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern UInt16 phdlOsci_GetConfig64(
			/** [In] Pointer to this layer's parameter structure */
			[In] System.IntPtr pDataParams,
			[In, MarshalAs(UnmanagedType.U2)] UInt16 wIdentifier,
			[In,Out, MarshalAs(UnmanagedType.U8)] ref Int64 pqwValue);

        /// <summary>
        /// This reads a 64-bit setting. As with GetConfig, the out value starts at 0 and the status
        /// must be checked.
        /// </summary>
        public Status_t GetConfig64(
			[In, MarshalAs(UnmanagedType.U2)] UInt16 wIdentifier,
			[Out, MarshalAs(UnmanagedType.U8)] out Int64 pqwValue)
        {
            Status_t vResult;
            Int64    vValue = 0;

            vResult = (Status_t) phdlOsci_GetConfig64(m_pDataParams, wIdentifier, ref vValue);
            pqwValue = vValue;
            return vResult;
        }

        #endregion

		#region Communication interface

		/// <summary>
		/// This handle is assigned by each derived constructor and freed in each derived finalizer.
		/// The base class never allocates it.
		/// </summary>
		protected GCHandle							m_pDataParamsInt;

		/// <summary>
		/// This is valid only while the handle is allocated. It returns the address of the pinned
		/// parameter block.
		/// </summary>
		public IntPtr								m_pDataParams
        {
			get{	return m_pDataParamsInt.AddrOfPinnedObject();	}
		}

		#endregion
    }
}
