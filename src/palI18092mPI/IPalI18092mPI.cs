/*
 * Enumerations of configuration keys, deselect command codes and one error code for this layer;
 * only Config is ushort-based.
 */
namespace BraviNor.palI18092mPI
{
    public enum Config : ushort
	{
        PACKETNO = 0x00,
        DID = 0x01,
        NAD = 0x02,
        WT = 0x03,
        FSL = 0x04,
        MAXRETRYCOUNT = 0x05
    }

	public enum DeselectCommand : byte
	{
		DSL						= 0x08,
		RLS						= 0x0A
	}

	public enum Error : byte
	{
		ERR_RECOVERY_FAILED 	= 0x80
	}
}
