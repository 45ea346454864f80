/*
 * Byte-valued enumerations that each name a small set of option codes for this layer; the types
 * stand alone and none refers to another.
 */
namespace BraviNor.palI18000p3m3
{
    public enum AckOption : byte
	{
		USE_CRC			= 0x00,
		USE_HANDLE		= 0x01
	}

	public enum Confic : byte
	{
		TXLASTBITS 		= 0x03,
		TIMEOUT_VALUE_MS= 0x0E
	}

	public enum LF : byte
	{
		LF_423KHZ = 0x00,
		LF_847KHZ = 0x01
	}
	public enum M : byte
	{
		MANCHESTER_2 = 0x02,
		MANCHESTER_4 = 0x03
	}
	public enum MemBanks : byte
	{
		RESERVERD = 0x00,
		UII       = 0x01,
		TID       = 0x02,
		USER      = 0x03
	}
	public enum Sel : byte
	{
		ALL_00  = 0x00,
		ALL_01  = 0x01,
		NOT_SL  = 0x02,
		SL      = 0x03
	}
	public enum Session : byte
	{
		S0  = 0x00,
		S1  = 0x01,
		S2  = 0x02,
		S3  = 0x03
	}
	public enum Targets : byte
	{
		INVENTORIED_S0 = 0x00,
		INVENTORIED_S2 = 0x02,
		SL = 0x04,
	}
	/// <summary>
	/// Values are not in numeric order: NOCHANGE is 0x00, DECREMENT 0x03 and INCREMENT 0x06.
	/// </summary>
	public enum UpDn : byte
	{
		INCREMENT   = 0x06,
		NOCHANGE    = 0x00,
		DECREMENT   = 0x03
	}
}
