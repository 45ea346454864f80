namespace BraviNor.palI7816p4
{
	public enum Config
	{
		IFSC 					= 0x01,				/* Maximum Information field supported by PCD*/
		NAD 					= 0x02,				/* node address */
		AUTO_GET_RESPONSE 		= 0x03,			/* automatic Get Response */
		PROTOCOL 				= 0x04,				/* set/ get protocol T = 0 or T = 1 */
		AUTO_6C_HANDLING 		= 0x05,			/* Auto Set Length on Return 6C XX */
		TX_RETRANSMIT_COUNT		= 0x06,
		RX_RETRANSMIT_COUNT		= 0x07,
		IFSD 					= 0x08,				/* Maximum Information field supported by card */
		I2C_PROTOCOL 			= 0x09				/* I2C protocol by card */
	}

	public enum I2C_Protocol
	{
		T1overI2C_LenOne_Lrc             = 0x00, 	/* NCI format with LRC */
		T1overI2C_LenOne_Crc             = 0x02,    /*NCI format*/
		GlobalPlatform_LenOne_Crc        = 0x0A,    /*GB platform with length one with CRC*/
		GlobalPlatform_LenTwo_Crc        = 0x0B,    /*GB platform with length two with CRC*/
		GlobalPlatform_LenTwo_Crc_Swapped  = 0x0F    /*GB platform with length two with swapped CRC*/
	}
}
