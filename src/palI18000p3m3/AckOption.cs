namespace BraviNor.palI18000p3m3
{
	/// <summary>
	/// Types of allowed actions in an ACK command.
	/// </summary>
	public enum AckOption : byte
	{
		/// <summary>
		/// The marker is placed outside the 0 to 3 range used by the real ack options.
		/// </summary>
		Invalid = 0xFF,
		ReturnPC = 0x00,
		ReturnEPC = 0x01,
		ReturnUBRFU = 0x02,
		ReturnUBUser = 0x03
    }
}
