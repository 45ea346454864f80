using System;
using System.Runtime.InteropServices;

using BraviNor;
using BraviNor.Bal;


namespace BraviNor.dlAmp
{
	#region public class AR75A250 : Generic

	/// <summary>
	/// <para>This component controls the AR75A250 amplifier.<br />
	/// - Provides control of the power supply<br />
	/// - Provides controlling and read/write access on generic config parameters<br />
	/// </para>
	/// </summary>
	public class AR75A250 : Generic
	{
		#region Enum

		/// <summary>
		/// Gain modes for AR75A250
		/// </summary>
		public enum Gain : UInt16
		{
			/// <summary>
			/// Gain values passed to SetGain are expected within MIN..MAX, 0..4095 for this
			/// amplifier.
			/// </summary>
			MIN = 0x0000,                                       //!< Lowest Gain setting of ACD part of this chip...
			MAX = 0x0FFF                                           //!< Highest Gain setting of ACD part of this chip...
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
			/// <summary>
			/// Field order and Pack = 1 must match the native struct exactly, since the native side
			/// writes into this memory by layout.
			/// </summary>
			UInt16 wId;                                         //!< ID of component for security reasons...
			IntPtr pBalRegDataParams;							//!< The instance this 'driver instance' is build up on...
			UInt16 wCurrentGain;                                //!< The last configured gain value.
			byte bWait;                                         //!< Internal wait parameter for power on.
		}

		#endregion

		#region Interface for Wrapper

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phdlAmp_AR75A250_Init(
			ref DataParams_t m_pDataParams,
			UInt16 wSizeOfDataParams,
			IntPtr pBalRegDataParams
			);

		#endregion

		#region Wrapper Init

		/// <summary>
		/// Used to prepare and initialize the drivers to work properly.
		/// </summary>
		/// <param name="pBal">the bal driver used with the amplifier</param>
		/// <returns></returns>
		public Status_t Init(
			BraviNor.Bal.Generic pBal
			)
		{
			// The size is sent so the native side can reject a struct whose layout does not match
			// its own.
			Status_t retCode = (Status_t)phdlAmp_AR75A250_Init(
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
				// Returns a copy of the struct; changing the copy does not reach the pinned
				// instance the native side uses.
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
		public AR75A250()
        {
			// A one-element array is used because a pinned GCHandle needs a heap object, and the
			// native side keeps working on this element.
			m_DataParamsInt = new DataParams_t[1];
			m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
		}

		/// <summary>
		/// Destructor
		/// </summary>
        ~AR75A250()
		{
			// The handle is freed only in the finalizer, so the pinned memory lives until the
			// object is collected.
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
