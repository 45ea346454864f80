using System;
using System.Runtime.InteropServices;

using BraviNor;

namespace BraviNor.dlMstAmpOsc
{
	#region public class ISO3 : Generic

	/// <summary>
	/// <para>Master amplifier oscillator component working on top of the ISO3 HAL.<br />
	/// - Provides setting and reading of the field strength ratio per antenna type<br />
	/// </para>
	/// </summary>
	public class ISO3 : Generic
	{
		#region Definitions

		/// <summary>
		/// Number of step attenuator configurations.
		/// </summary>
		public const byte PHDL_MSTAMPOSC_CONF_CNT = 6;

		#endregion

		#region Enum

		/// <summary>
		/// Supported antenna types.
		/// </summary>
		public enum Antenna : byte
		{
			/// <summary>
			/// The byte value is passed to the native field strength ratio calls as bAntennaType.
			/// </summary>
			Type_1 = 0x00,
			Type_2 = 0x01,
			Type_3 = 0x02
		}

		/// <summary>
		/// Config identifiers of the ISO3 master amplifier oscillator.
		/// </summary>
		public enum Config : UInt16
		{
			/// <summary>
			/// Identifiers for SetConfig and GetConfig; they are consecutive from 0xE000, and the
			/// first six map in order to StepAttConfig indices 0..5.
			/// </summary>
			STEP_ATT_0DB = 0xE000,
			STEP_ATT_6DB = 0xE001,
			STEP_ATT_12DB = 0xE002,
			STEP_ATT_18DB = 0xE003,
			STEP_ATT_24DB = 0xE004,
			STEP_ATT_CURRENT = 0xE005,
			DAC_GAIN = 0xE006,
			CUR_FIELD = 0xE007,
			CUR_ANTENNA_TYPE = 0xE008,
			RX_THRESHOLD_TARGET_MODE = 0xE009,
			RX_THRESHOLD_TARGET_MIN_FS = 0xE00A,
			RX_THRESHOLD_TARGET_MAX_FS = 0xE00B,
			RX_THRESHOLD_TARGET_MIN = 0xE00C,
			RX_THRESHOLD_TARGET_MAX = 0xE00D
		}

		/// <summary>
		/// Modes of the receive threshold target.
		/// </summary>
		public enum RxThresholdTargetMode : UInt16
		{
			DISABLED = 0x0000,
			CONSTANT = 0x0001,
			LINEAR = 0x0002,
			LINEAR_LIMIT = 0x0003,
			LINEAR_LIMIT_UP = 0x0004,
			LINEAR_LIMIT_DOWN = 0x0005
		}

		/// <summary>
		/// Indices of the step attenuator configurations.
		/// </summary>
		public enum StepAttConfig : int
		{
			/// <summary>
			/// Indices into wStepAttConfigs; the count, 6, must equal PHDL_MSTAMPOSC_CONF_CNT.
			/// </summary>
			STEP_ATT_0DB = 0,
			STEP_ATT_6DB = 1,
			STEP_ATT_12DB = 2,
			STEP_ATT_18DB = 3,
			STEP_ATT_24DB = 4,
			STEP_ATT_CURRENT = 5
		}

		#endregion

		#region Datatypes

		/// <summary>
		/// Data structure holding the values...
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public unsafe struct DataParams_t
		{
			public UInt16 wId;                                  //!< ID of component.
			/// <summary>
			/// Field order and Pack = 1 must match the native struct exactly, since the native side
			/// reads and writes it by layout.
			/// </summary>
			public IntPtr pHalIso3DataParams;                   //!< The ISO3 HAL instance this component is build up on.
			public UInt16 wMaxFieldStrength;
			public UInt16 wMaxFieldStrengthConfigured;
			public UInt16 wMinFieldStrength;
			public UInt32 dwDacGain;
			public UInt32 dwFieldStrengthRatioA1;
			public UInt32 dwFieldStrengthRatioA2;
			public UInt32 dwFieldStrengthRatioA3;
			/// <summary>
			/// Inline array of PHDL_MSTAMPOSC_CONF_CNT entries, indexed by StepAttConfig.
			/// </summary>
			public fixed UInt16 wStepAttConfigs[PHDL_MSTAMPOSC_CONF_CNT];
			public byte bCurrentAntennaType;
			public byte bRxThresholdMode;
			public UInt16 wMinRxThresholdFS;
			public UInt16 wMaxRxThresholdFS;
			public UInt16 wMinRxThreshold;
			public UInt16 wMaxRxThreshold;
		}

		#endregion

		#region Interface for Wrapper

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phdlMstAmpOsc_ISO3_Init(
			ref DataParams_t m_pDataParams,
			UInt16 wSizeOfDataParams,
			IntPtr pAlAmpDataParams
			);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phdlMstAmpOsc_ISO3_Cmd_SetFieldStrengthRatio(
			ref DataParams_t m_pDataParams,
			UInt32 dwFieldStrengthRatio,
			byte bAntennaType
			);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phdlMstAmpOsc_ISO3_Cmd_GetFieldStrengthRatio(
			ref DataParams_t m_pDataParams,
			ref UInt32 dwFieldStrengthRatio,
			byte bAntennaType
			);

		#endregion

		#region Wrapper Init

		/// <summary>
		/// Used to prepare and initialize the drivers to work properly.
		/// </summary>
		/// <param name="pHalIso3">the ISO3 HAL used with this component</param>
		/// <returns></returns>
		public Status_t Init(
			BraviNor.Hal.ISO3 pHalIso3
			)
		{
			// Takes the ISO3 HAL instance rather than a bus layer; the size is sent so the native
			// side can check the layout.
			Status_t retCode = (Status_t)phdlMstAmpOsc_ISO3_Init(
				ref m_DataParamsInt[0],
				(ushort)Marshal.SizeOf(typeof(DataParams_t)),
				pHalIso3.m_pDataParams
				);

			return retCode;
		}

		#endregion

		#region Wrapper Commands

		/// <summary>
		/// Sets the field strength ratio for an antenna type.
		/// </summary>
		/// <param name="fieldStrengthRatio">field strength ratio</param>
		/// <param name="antennaType">antenna type</param>
		/// <returns></returns>
		public Status_t Cmd_SetFieldStrengthRatio(
			UInt32 fieldStrengthRatio,
			byte antennaType
			)
		{
			// The struct is passed by ref from the pinned array element, so native changes land in
			// the same instance m_pDataParams points to.
			return (Status_t)phdlMstAmpOsc_ISO3_Cmd_SetFieldStrengthRatio(ref m_DataParamsInt[0], fieldStrengthRatio, antennaType);
		}

		/// <summary>
		/// Gets the field strength ratio of an antenna type.
		/// </summary>
		/// <param name="fieldStrengthRatio">field strength ratio</param>
		/// <param name="antennaType">antenna type</param>
		/// <returns></returns>
		public Status_t Cmd_GetFieldStrengthRatio(
			out UInt32 fieldStrengthRatio,
			byte antennaType
			)
		{
			// The native call writes through ref into a local, which is then copied out; on
			// failure the caller gets 0 or whatever the native side left there.
			UInt32 dwRatio = 0;

			Status_t retCode = (Status_t)phdlMstAmpOsc_ISO3_Cmd_GetFieldStrengthRatio(ref m_DataParamsInt[0], ref dwRatio, antennaType);

			fieldStrengthRatio = dwRatio;

			return retCode;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Provides direct access to the data parameters of this class.
		/// </summary>
		public DataParams_t DataParams
		{
			get
			{
				// Returns a copy; writes have to go through the setter to reach the pinned
				// element.
				return m_DataParamsInt[0];
			}
			set
			{
				m_DataParamsInt[0] = value;
			}
		}

		#endregion

		#region ctor, dctor

		/// <summary>
		/// Constructor
		/// </summary>
		public ISO3()
		{
			// m_pDataParamsInt comes from the dlMstAmpOsc base class and must be pinned before
			// m_pDataParams is used.
			m_DataParamsInt = new DataParams_t[1];
			m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~ISO3()
		{
			// Freed only on finalization; until then the array stays pinned.
			if (m_pDataParamsInt.IsAllocated)
				m_pDataParamsInt.Free();
		}

		#endregion
		#region Private Members

		private DataParams_t[] m_DataParamsInt;

		#endregion
	}

	#endregion
}
