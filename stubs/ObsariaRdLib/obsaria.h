/* Stand-in for the native reader library ObsariaRdLib.dll (not the real device library):
 * shared header of its C parts (hal.c, keystore.c, cryptosym.c, callbacks.c, sign.c and the
 * generated plain exports). Built with -fvisibility=hidden: only EXPORT functions are seen. */
#ifndef OBSARIA_STUB_H
#define OBSARIA_STUB_H

#include <stdint.h>
#include <stddef.h>

#define EXPORT __attribute__((visibility("default")))

/* Status: high byte = component code, low byte = error code, 0 = success. */
#define ST(comp, err) ((uint16_t)(((comp) << 8) | (err)))
enum { COMP_HAL = 0x02, COMP_P3A = 0x03, COMP_P4A = 0x05, COMP_P4 = 0x06,
       COMP_CRYPTOSYM = 0xE1, COMP_KEYSTORE = 0xE2 };
enum { ERR_BUFFER_OVERFLOW = 0x04, ERR_INVALID_DATA_PARAMS = 0x20, ERR_INVALID_PARAMETER = 0x21,
       ERR_PARAMETER_OVERFLOW = 0x22, ERR_UNSUPPORTED_PARAMETER = 0x23,
       ERR_UNSUPPORTED_COMMAND = 0x24, ERR_USE_CONDITION = 0x25, ERR_KEY = 0x26 };

/* wId of each real part's data params; plain Inits write nothing, so their wId stays 0. */
#define ID_KEYSTORE_SW   0xE201
#define ID_CRYPTOSYM_SW  0xE101
#define ID_HALCONTACT_CB 0x020C
#define ID_P3A_CB        0x030C
#define ID_P4A_CB        0x050C
#define ID_P4_CB         0x060C

/* hal.c: the value table, keyed by (data params, config), that backs the reader registers and
 * the Sw key store's config. A string value is kept beside the 16-bit one. */
uint16_t stub_regs_get(const void *dp, uint16_t cfg);
void stub_regs_set(const void *dp, uint16_t cfg, uint16_t value);
int stub_regs_set_str(const void *dp, uint16_t cfg, const uint8_t *buf, uint16_t len);
const uint8_t *stub_regs_get_str(const void *dp, uint16_t cfg, uint16_t *len);
void stub_regs_forget(const void *dp);

/* keystore.c, used by cryptosym.c's LoadKey and DiversifyKey */
uint16_t phKeyStore_GetKey(void *pDataParams, uint16_t wKeyNo, uint16_t wKeyVersion,
                           uint8_t bKeyBufSize, uint8_t *pKey, uint16_t *pKeyType);
uint16_t stub_key_length(uint16_t wKeyType); /* 0 for an unknown type */

#endif
