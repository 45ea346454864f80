using System;
using System.Runtime.InteropServices;

using BraviNor;
using BraviNor.Bal;

namespace BraviNor.dlAmp
{
	#region public class MPRFA : Generic

	/// <summary>
	/// <para>This component controls the MPRF-A amplifier.<br />
	/// - Provides control of the power supply<br />
	/// - Provides controlling and read/write access on generic config parameters<br />
	/// </para>
	/// </summary>
	public class MPRFA : Generic
	{
		#region Definitions

		/// <summary>
		/// These sizes set the fixed buffers in DataParams_t and therefore its marshalled size;
		/// they must match the native definitions.
		/// </summary>
		const int VERSION_SIZE = 20;
		const int SERIAL_SIZE = 13; 

		#endregion
		#region Enum

		/// <summary>
		/// OFF or ON.
		/// </summary>
		public enum Power : byte
		{
			OFF = (byte)0x00,                                               //!< OFF Used with phdlAmp_SetPower
			ON = (byte)0x01                                                 //!< ON Used with phdlAmp_SetPower
		};

		#endregion

		#region Datatypes

		/// <summary>
		/// Data structure holding the values...
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public unsafe struct DataParams_t
		{
			public UInt16 wId;                                  //!< ID of component for security reasons...
			public IntPtr pBalRegDataParams;					//!< The instance this 'driver instance' is build up on...
			public UInt16 wCurrentGain;							//!< The currently configured gain.
			public UInt16 wMinGain;                             //!< The default gain after Power On.
			public byte bWait;									//!< The delay for the power on sequence.
			public byte bOn;									//!< OFF or ON
			/// <summary>
			/// The fixed buffers are inline in the struct, so the struct size is 10 bytes of scalar
			/// fields plus the pointer size plus 33 buffer bytes.
			/// </summary>
			public fixed byte bVersionString[VERSION_SIZE]; //!< Buffer with the variable length version string.
			public fixed byte bSerialString[SERIAL_SIZE];   //!< Buffer with the variable length serial string.
		}

		#endregion

		#region Interface for Wrapper

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phdlAmp_MPRFA_Init(
			ref DataParams_t m_pDataParams,
			UInt16 wSizeOfDataParams,
			IntPtr pBalRegDataParams
			);

		#endregion

		#region Wrapper Init

		/// <summary>
		/// Used to prepare and initialize the drivers to work properly.
		/// </summary>
		/// <param name="pBal">the bal driver used with the mpf A Amp</param>
		/// <returns></returns>
		public  Status_t Init(
			BraviNor.Bal.Generic pBal
			)
		{
			// The size is sent so the native side can reject a struct whose layout does not match
			// its own.
			Status_t retCode = (Status_t)phdlAmp_MPRFA_Init(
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

		#region Private Members

		/// <summary>
		/// This method takes a byte arry as argument and converts its content
		/// to a string.
		/// </summary>
		/// <param name="arr">input byte array</param>
		/// <param name="maxLength">maximum string length</param>
		/// <returns></returns>
		unsafe string ByteArrayToString(byte* arr, int maxLength)
		{
			char[] ch = null;
			int stringLength = maxLength;

			// The string ends at the first zero byte; if none lies within maxLength, all maxLength
			// bytes are used.
			for (int i = 0; i < maxLength; ++i)
			{
				if (arr[i] == 0)
				{
					stringLength = i;
					break;
				}
			}

			ch = new char[stringLength];

			for (int i = 0; i < stringLength; ++i)
				ch[i] = (char)(arr[i]);

			return new string(ch);
		}

		#endregion

		#region ctor, dctor

		/// <summary>
		/// Constructor
		/// </summary>
		public MPRFA()
        {
			// A one-element array is pinned so the native side gets a fixed address for the
			// struct.
			m_DataParamsInt = new DataParams_t[1];
			m_pDataParamsInt = GCHandle.Alloc(m_DataParamsInt, GCHandleType.Pinned);
		}

		/// <summary>
		/// Destructor
		/// </summary>
        ~MPRFA()
		{
			// Freed only on finalization; until then the array stays pinned.
			if (m_pDataParamsInt.IsAllocated)
				m_pDataParamsInt.Free();
		}

		#endregion
		private DataParams_t[] m_DataParamsInt;
	}

	#endregion
}
