namespace BraviNor.palI7816p4a
{
	public enum Config
	{
		/// <summary>
		/// Only IFSC can be written; setting IFSD is expected to fail.
		/// </summary>
		IFSC					= 0x01,		/* Maximum Information field supported by PCD (read-write) */
		IFSD					= 0x02		/* Maximum Information field supported by PICC (read-only) */
	}
}
