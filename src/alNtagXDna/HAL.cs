/*
 * Defines the codes for this namespace's card commands. It adds GPIO selection, certificate
 * repository actions, hash algorithms, and HKDF and DH operation steps to the usual communication,
 * file, diversification and error codes. Only the numbers carry meaning, and several differ from
 * same-named enums elsewhere. For example, Error starts at 0x81 and SHORT_LENGTH_APDU is 0xA2, so
 * values must be decoded with this namespace's types.
 */
using System;

namespace BraviNor.alNtagXDna {

	/// <summary>
	/// Zero-based and typed int rather than byte: GPIO_1 is 0 and GPIO_2 is 1.
	/// </summary>
	public enum GPIONo : int{ GPIO_1 = 0, GPIO_2 = 1 };
	
	public enum CommOption : byte {PLAIN = 0x0, PLAIN_20 = 0x20, MAC = 0x10, FULL = 0x30 } ;
	
	/// <summary>
	/// Starts at 0x81 with no 0x80 member, and numbers shift against other namespaces, e.g.
	/// BOUNDARY_ERROR is 0x84 here but 0x85 under alMfdf.
	/// </summary>
	public enum Error : byte { OUT_OF_EEPROM_ERROR = 0x81,
						NO_SUCH_KEY =  0x82,
						PERMISSION_DENIED= 0x83,
						BOUNDARY_ERROR = 0x84,
						COMMAND_ABORTED = 0x85,
						DUPLICATE =  0x86,
						FILE_NOT_FOUND = 0x87,
						PICC_CRYPTO = 0x88,
						PARAMETER_ERROR =  0x89,
						DF_GEN_ERROR = 0x8a,
						DF_7816_GEN_ERROR = 0x8b,
						CERTIFICATE_ERROR = 0x8c, 
						WEAK_FIELD_ERROR = 0x8d, 
						PAD_VOLTAGE_UNRELIABLE_ERROR = 0x8e, 
						DEVICE_SIGNATURE_ERROR = 0x8f, 
						DEVICE_LEAF_CERTIFICATE_HASH_ERROR = 0x90, 
						SIGNATURE_VERIFICATION_FAILURE = 0x91,
					  } ;
	
    /// <summary>
    /// NOT_AUTHENTICATED uses 0xFF, outside the 0 and 1 of the two EV2 types.
    /// </summary>
    public enum AuthType : byte { EV2_NON_FIRST = 0x00, EV2_FIRST = 0x01, NOT_AUTHENTICATED = 0xFF };

    public enum ApduFormat : byte { SHORT_LEN = 0x00, EXTENDED_LEN = 0x01 };

    /// <summary>
    /// Steps are numbered 1 to 5 with no member for 0.
    /// </summary>
    public enum CryptoOperation : byte {
        INIT = 0x01,
        UPDATE= 0x02,
        FINALIZE = 0x03,
        ONE_SHOT = 0x04,
        ONE_SHOT_PRE_COMPUTED_HASH = 0x05,
    } ;

    public enum CryptoOperation_HKDF : byte {
        EXTRACT_EXPAND = 0x00,
        EXPAND = 0x01,        
    };

    public enum CryptoOperation_DH : byte {
        ONE_STEP = 0x01,
        TWO_STEP_FIRST = 0x02,
        TWO_STEP_FINAL = 0x03,
    } ;    
    
    /// <summary>
    /// Values are 0, 1, 3, 4 and 5, and no member has 2.
    /// </summary>
    public enum Action : byte {
        CREATE_CERTIFICATE_REPOSITORY = 0x00,
        LOAD_CERTIFICATE             = 0x01,
        LOAD_CERTIFICATE_MAPPING_INFO = 0x03,
        ACTIVATE_REPOSITORY           = 0x04,
        RESET_CERTIFICATE_REPOSITORY  = 0x05,
    };

    public enum Certificate_CompressionType : byte { UN_COMPRESSED = 0x00, COMPRESSED = 0x01 } ;

    public enum CryptoAlgorithm : byte { SHA_256 = 0x01, SHA_384 = 0x02 } ;
    
    public enum FabID : byte { DO_NOT_RETURN = 0x00, RETURN = 0x01 };
	
    /// <summary>
    /// Items 0 to 2 share their numbers with the Certificate_Depth members, and REPOSITORY_METADATA
    /// uses 0xFF, clear of them.
    /// </summary>
    public enum DataItem : byte { END_LEAF = 0x00, PARENT = 0x01, GRAND_PARENT = 0x02, REPOSITORY_METADATA = 0xFF };

    public enum Certificate_Depth : byte { END_LEAF_ONLY = 0x00, END_LEAF_PARENT = 0x01, END_LEAF_PARENT_GRAND_PARENT = 0x02 };
	
	public enum FCI : byte { RETURNED = 0x00, NOT_RETURNED = 0x0C };

    public enum FileOption : byte { PLAIN = 0x0, PLAIN_1 = 0x02, MAC = 0x01, FULL = 0x03, SDM_MIRRORING_ENABLED = 0x40, DEFERRED_CONFIGURATION_ENABLED = 0x08 };
	
    public enum DivOption_Auth : ushort { NO_DIVERSIFICATION = 0xFFFF, ENCR = 0x0000, CMAC = 0x0001 };
    
    /// <summary>
    /// NEW_KEY and OLD_KEY are bits 1 and 2, while ENCR and CMAC reuse the authentication values 0
    /// and 1, so NEW_KEY | CMAC = 0x0003.
    /// </summary>
    public enum DivOption_ChangeKey : ushort { NO_DIVERSIFICATION = 0xFFFF, NEW_KEY = 0x0002, OLD_KEY = 0x0004, ENCR=0x0000, CMAC = 0x0001}
	
    public enum Config : ushort { ADDITIONAL_INFO = 0xA1, SHORT_LENGTH_APDU = 0xA2};
    
}
