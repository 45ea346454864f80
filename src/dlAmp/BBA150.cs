using System;
using System.Runtime.InteropServices;

using BraviNor;
using BraviNor.Bal;

namespace BraviNor.dlAmp
{
	#region public class BBA150 : Generic

	/// <summary>
	/// <para>This component controls the BBA150 amplifier.<br />
	/// - Provides control of the power supply<br />
	/// - Provides controlling and read/write access on generic config parameters<br />
	/// </para>
	/// </summary>
	public class BBA150 : Generic
	{
		#region Enum

		/// <summary>
		/// Gain modes for BBA150
		/// </summary>
		public enum Gain : UInt16
		{
			MIN = 0x0000,                                           //!< Lowest Gain setting of ACD part of this chip...
			/// <summary>
			/// Gain range for BBA150 is 0..4000.
			/// </summary>
			MAX = 0x0FA0                                           //!< Highest Gain setting of ACD part of this chip...
		}

		/// <summary>
		/// OFF or ON.
		/// </summary>
		public enum Power : byte
		{
			OFF = (byte)0x00,                                               //!< Used with phdlAmp_SetPower
			ON = (byte)0x01                                                 //!< Used with phdlAmp_SetPower
		};

		#endregion

		#region Datatypes

		/// <summary>
		/// Data structure holding the values...
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct DataParams_t
		{
			UInt16 wId;                                         //!< ID of component for security reasons...
			/// <summary>
			/// Layout must match the native struct byte for byte because of Pack = 1 and sequential
			/// order.
			/// </summary>
			IntPtr pBalRegDataParams;							//!< The instance this 'driver instance' is build up on...
			UInt16 wCurrentGain;                                //!< The last configured gain value.
			byte bWait;                                         //!< Internal wait parameter for power on.
			byte bSelectedPath;                                 //!< Selected Receive Path.
		}

		#endregion

		#region Interface for Wrapper

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phdlAmp_BBA150_Init(
			ref DataParams_t m_pDataParams,
			UInt16 wSizeOfDataParams,
			IntPtr pBalRegDataParams
			);

		#endregion

		#region Wrapper Init

		/// <summary>
		/// Used to prepare and initialize the drivers to work properly.
		/// </summary>
		/// <param name='pBal'>[in] holder of bus abstraction layer driver...</param>
		/// <returns></returns>
		public Status_t Init(
			BraviNor.Bal.Generic pBal
			)
		{
			// The size is sent so the native side can reject a struct whose layout does not match
			// its own.
			Status_t retCode = (Status_t)phdlAmp_BBA150_Init(
				ref m_DataParamsInt[0],
				(ushort)Marshal.SizeOf(typeof(DataParams_t)),
				pBal.m_pDataParams
				);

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
		public BBA150()
        {
			// A one-element array is pinned so the native side gets a fixed address for the
			// struct.
			m_DataParamsInt = new DataParams_t[1];
			m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
		}

		/// <summary>
		/// Destructor
		/// </summary>
        ~BBA150()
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
