using System;
using System.Runtime.InteropServices;

using BraviNor;

namespace BraviNor.dlAmp
{
	#region public class Generic
	
	/// <summary>
	/// <para>This component controls the generic amplifier settings.<br />
	/// - Provides control of the power supply<br />
	/// - Provides controlling and read/write access on generic config parameters<br />
	/// </para>
	/// </summary>
	public abstract class Generic
	{
		#region Interface for Wrapper

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phdlAmp_SetPower(
			IntPtr pDataParams,
			byte bPowerOn
			);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phdlAmp_SetGain(
			IntPtr pDataParams,
			UInt16 wGainValue
			);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phdlAmp_SetConfig(
			IntPtr pDataParams,
			UInt16 wIdentifier,
			UInt16 wValue
			);

		[DllImport("ObsariaRdLib.dll")]
		private static extern UInt16 phdlAmp_GetConfig(
			IntPtr pDataParams,
			UInt16 wIdentifier,
			out UInt16 pwValue
			);

		#endregion

		#region Wrapper

		/// <summary>
		/// Power on the Amp
		/// </summary>
		/// <param name="bPowerOn"></param>
		/// <returns></returns>
		public Status_t SetPower(
		   byte bPowerOn
		)
		{
			// The native call receives the address of the pinned struct, so a subclass must have
			// allocated m_pDataParamsInt before any wrapper here is used.
			return (Status_t)phdlAmp_SetPower(m_pDataParams, bPowerOn);
		}

		/// <summary>
		/// <para>Set the current gain value.</para>
		/// </summary>
		/// <param name="wGainValue">gain</param>
		/// <returns></returns>
		public Status_t SetGain(
			UInt16 wGainValue
		)
		{
			return (Status_t)phdlAmp_SetGain(m_pDataParams, wGainValue);
		}

		/// <summary>
		/// <para>Sets the configured values (with identifier).</para>
		/// </summary>
		/// <param name="wIdentifier">ID</param>
		/// <param name="wValue">Value</param>
		/// <returns></returns>
		public  Status_t SetConfig(
			UInt16 wIdentifier,
			UInt16 wValue
		)
		{
			// Identifier and value go to the native layer unchecked; which identifiers are valid
			// depends on the concrete amplifier that was initialised.
			return (Status_t)phdlAmp_SetConfig(m_pDataParams, wIdentifier, wValue);
		}

		/// <summary>
		/// <para>Gets the configured values (with identifier).</para>
		/// </summary>
		/// <param name="wIdentifier">ID</param>
		/// <param name="pwValue">Value</param>
		/// <returns></returns>
		public  Status_t GetConfig(
			UInt16 wIdentifier,
			out UInt16 pwValue
		)
		{
			// pwValue is always assigned on return because it is an out parameter, even when the
			// status reports an error, so check the status before using it.
			return (Status_t)phdlAmp_GetConfig(m_pDataParams, wIdentifier, out pwValue);
		}

		#endregion

		#region Properties - Data stuff

 		/// <summary>
		/// Return the address of the unmanaged params struct.
		/// </summary>
		public IntPtr m_pDataParams
		{
			// Throws if the handle was never allocated or has been freed; the address stays fixed
			// only while the handle stays pinned.
			get { return m_pDataParamsInt.AddrOfPinnedObject(); }
        }

		/// <summary>
		/// Just needed to pin the data struct...
		/// </summary>
		protected GCHandle m_pDataParamsInt;

		#endregion
	}

	#endregion
}
