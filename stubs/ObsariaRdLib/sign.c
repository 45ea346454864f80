/* Stand-in for the native reader library ObsariaRdLib.dll (not the real device library):
 * the originality signature of alMful, alMfdfLight and alMifarePrimeNtag ReadSign. The device
 * library hands back a pointer to the signature it read from the card; with no card, this one
 * hands back zeroed memory of the longest signature the C# copies (56 bytes). */
#include "obsaria.h"

static const uint8_t signature[56];

static uint16_t read_sign(const uint8_t **ppSignature)
{
    *ppSignature = signature;
    return 0;
}

EXPORT uint16_t phalMful_ReadSign(void *pDataParams, uint8_t bAddr, const uint8_t **ppSignature)
{
    return read_sign(ppSignature);
}

EXPORT uint16_t phalMfdfLight_ReadSign(void *pDataParams, uint8_t bAddr, const uint8_t **ppSignature)
{
    return read_sign(ppSignature);
}

EXPORT uint16_t phalMfprimeNtag_ReadSign(void *pDataParams, uint8_t bAddr, const uint8_t **ppSignature)
{
    return read_sign(ppSignature);
}
