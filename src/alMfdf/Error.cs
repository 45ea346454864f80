/*
 * Maps card error bytes to names, one apart from 0x80 (NO_CHANGES) to 0x8D. The same byte can name
 * a different error in other namespaces, e.g. 0x80 is FORMAT under alMfNtag42XDna, so decode it
 * with this enum only.
 */
namespace BraviNor.alMfdf {
    public enum Error : byte {
        PHAL_MFDF_NO_CHANGES = 0x80,
        PHAL_MFDF_ERR_OUT_OF_EEPROM_ERROR = 0x81,
        PHAL_MFDF_ERR_NO_SUCH_KEY = 0x82,
        PHAL_MFDF_ERR_PERMISSION_DENIED = 0x83,
        PHAL_MFDF_ERR_APPLICATION_NOT_FOUND = 0x84,
        PHAL_MFDF_ERR_BOUNDARY_ERROR = 0x85,
        PHAL_MFDF_ERR_COMMAND_ABORTED = 0x86,
        PHAL_MFDF_ERR_COUNT = 0x87,
        PHAL_MFDF_ERR_DUPLICATE = 0x88,
        PHAL_MFDF_ERR_FILE_NOT_FOUND = 0x89,
        PHAL_MFDF_ERR_PICC_CRYPTO = 0x8a,
        PHAL_MFDF_ERR_PARAMETER_ERROR = 0x8b,
        PHAL_MFDF_ERR_DF_GEN_ERROR = 0x8c,
        PHAL_MFDF_ERR_DF_7816_GEN_ERROR = 0x8d,
    };
}
