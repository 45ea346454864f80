/* Stand-in for the native reader library ObsariaRdLib.dll (not the real device library):
 * CryptoSym Sw through libcrypto. phCryptoSym_Sw_Init keeps its key store; the generic
 * phCryptoSym_* calls on such data params load keys (from that key store or direct) and IVs,
 * encrypt and decrypt (ECB, CBC; AES-128/192/256, DES, 2K3DES, 3K3DES), compute CMAC and
 * CBC-MAC, and diversify AES-128 keys (DESFIRE and MIFARE_PLUS options: CMAC under the key
 * of 0x01 || input, padded to 32 bytes when shorter). The loaded key and the IV live in the
 * data params' pKey / pIV, as the C# reads them. CCM and its calls answer
 * UNSUPPORTED_PARAMETER. On other data params (CryptoSym Stub: plain Init) the calls answer 0
 * and write nothing. */
#include <string.h>
#include <openssl/evp.h>
#include <openssl/crypto.h>
#include "obsaria.h"

#pragma pack(push, 1)
typedef struct {
    uint16_t wId;
    uint8_t bLrpEnabled;
    uint8_t bNumofKeystoUpdate;
    uint32_t dwEncCtr;
    void *pKeyStoreDataParams;
    uint8_t pKey[512];
    uint8_t pIV[16];
    uint16_t wKeyType;     /* 0xFFFF: no key loaded */
    uint16_t wKeepIV;
    uint16_t wAddInfo;
} cs_sw_t;
#pragma pack(pop)

_Static_assert(sizeof(cs_sw_t) == 550, "CryptoSym.Sw DataParams_t");

enum { KT_AES128, KT_AES192, KT_AES256, KT_DES, KT_DES2K3, KT_DES3K3, KT_MIFARE, KT_NONE = 0xFFFF };
enum { CFG_KEY_TYPE = 0, CFG_KEY_SIZE = 1, CFG_BLOCK_SIZE = 2, CFG_KEEP_IV = 3, CFG_ADDITIONAL_INFO = 6 };
enum { MODE_ECB = 0, MODE_CBC = 1, MAC_CMAC = 0, MAC_CBCMAC = 1, DIV_DESFIRE = 0, DIV_MIFARE_PLUS = 1 };
#define BUF_MORE 0x8000   /* BUFFER_FIRST, BUFFER_CONT: more data follows in a later call */
#define BUF_LAST 0x4000   /* BUFFER_LAST (and BUFFER_CONT) */
#define AUTH_TAG 0x0080

#define ERR(e) ST(COMP_CRYPTOSYM, e)
#define SW(dp) ((dp) && ((cs_sw_t *)(dp))->wId == ID_CRYPTOSYM_SW)

static unsigned block_size(uint16_t t) { return t <= KT_AES256 ? 16 : t <= KT_DES3K3 ? 8 : 0; }

/* ECB over len bytes (a multiple of the block size) with a key of type t. */
static int ecb(uint16_t t, const uint8_t *key, int enc, const uint8_t *in, uint8_t *out, size_t len)
{
    uint8_t k[24];
    const EVP_CIPHER *c;
    if (t == KT_AES128 || t == KT_AES192 || t == KT_AES256) {
        c = t == KT_AES128 ? EVP_aes_128_ecb() : t == KT_AES192 ? EVP_aes_192_ecb() : EVP_aes_256_ecb();
    } else { /* triple DES with K1 K2 K3: DES = K K K, 2K3DES = K1 K2 K1 */
        memcpy(k, key, 8);
        memcpy(k + 8, key + (t == KT_DES ? 0 : 8), 8);
        memcpy(k + 16, key + (t == KT_DES3K3 ? 16 : 0), 8);
        key = k;
        c = EVP_des_ede3_ecb();
    }
    EVP_CIPHER_CTX *ctx = EVP_CIPHER_CTX_new();
    int n = 0;
    int ok = ctx && EVP_CipherInit_ex(ctx, c, NULL, key, NULL, enc) &&
             EVP_CIPHER_CTX_set_padding(ctx, 0) && EVP_CipherUpdate(ctx, out, &n, in, (int)len);
    EVP_CIPHER_CTX_free(ctx);
    OPENSSL_cleanse(k, sizeof k);
    return ok && n == (int)len;
}

/* CBC over len bytes, chaining from iv and leaving the last cipher block in it. */
static int cbc(uint16_t t, const uint8_t *key, int enc, const uint8_t *in, uint8_t *out, size_t len,
               uint8_t *iv)
{
    unsigned bs = block_size(t);
    uint8_t x[16], c[16];
    for (size_t i = 0; i < len; i += bs) {
        memcpy(c, in + i, bs);
        if (enc) {
            for (unsigned j = 0; j < bs; j++)
                x[j] = c[j] ^ iv[j];
            if (!ecb(t, key, 1, x, iv, bs))
                return 0;
            memcpy(out + i, iv, bs);
        } else {
            if (!ecb(t, key, 0, c, x, bs))
                return 0;
            for (unsigned j = 0; j < bs; j++)
                out[i + j] = x[j] ^ iv[j];
            memcpy(iv, c, bs);
        }
    }
    return 1;
}

/* Doubling in GF(2^n) for the CMAC subkeys. */
static void dbl(uint8_t *b, unsigned bs)
{
    uint8_t msb = b[0] & 0x80;
    for (unsigned i = 0; i < bs; i++)
        b[i] = (uint8_t)(b[i] << 1 | (i + 1 < bs ? b[i + 1] >> 7 : 0));
    if (msb)
        b[bs - 1] ^= bs == 16 ? 0x87 : 0x1B;
}

/* MAC chaining state st over len bytes. Not final: len is a multiple of the block size and all
 * blocks are chained. Final: CMAC treats the last (complete or 0x80-padded) block with K1/K2;
 * CBC-MAC zero-pads a partial last block (and an empty single message to one block). Final 2:
 * the caller has already 0x80-padded the complete last block, so CMAC takes K2. */
static int mac(uint16_t t, const uint8_t *key, int cmac, const uint8_t *d, size_t len, int final,
               int empty_is_message, uint8_t *st)
{
    unsigned bs = block_size(t);
    uint8_t tmp[16], last[16] = { 0 };
    size_t head = len / bs * bs;
    if (final && cmac && len && len == head)
        head -= bs;
    for (size_t i = 0; i < head; i += bs)
        if (!cbc(t, key, 1, d + i, tmp, bs, st))
            return 0;
    if (!final)
        return 1;
    size_t tail = len - head;
    if (tail)
        memcpy(last, d + head, tail);
    if (cmac) {
        uint8_t k[16] = { 0 };
        if (!ecb(t, key, 1, k, k, bs))
            return 0;
        dbl(k, bs);
        if (tail < bs)
            last[tail] = 0x80;
        if (tail < bs || final == 2)
            dbl(k, bs);
        for (unsigned j = 0; j < bs; j++)
            last[j] ^= k[j];
    } else if (!tail && !(len == 0 && empty_is_message)) {
        return 1;
    }
    return cbc(t, key, 1, last, tmp, bs, st);
}

static uint16_t load(cs_sw_t *cs, const uint8_t *key, uint16_t t)
{
    if (t == KT_MIFARE)
        return ERR(ERR_UNSUPPORTED_PARAMETER);
    if (!block_size(t) || !key)
        return ERR(ERR_INVALID_PARAMETER);
    memset(cs->pKey, 0, sizeof cs->pKey);
    memcpy(cs->pKey, key, stub_key_length(t));
    cs->wKeyType = t;
    return 0;
}

/* Key wKeyNo / wKeyVersion of the key store given at Init, and its type. */
static uint16_t fetch(cs_sw_t *cs, uint16_t wKeyNo, uint16_t wKeyVersion, uint8_t *key, uint16_t *t)
{
    *t = KT_NONE;
    if (!cs->pKeyStoreDataParams)
        return ERR(ERR_USE_CONDITION);
    return phKeyStore_GetKey(cs->pKeyStoreDataParams, wKeyNo, wKeyVersion, 48, key, t);
}

/* New key = CMAC under the loaded AES-128 key of 0x01 || pDivInput, 16 bytes to pOut. Under
 * 32 bytes, 0x01 || pDivInput is padded with 0x80 00.. to 32 and the last block takes K2. */
static uint16_t diversify(cs_sw_t *cs, const uint8_t *pDivInput, uint8_t bLenDivInput, uint8_t *pOut)
{
    uint8_t m[256] = { 0 }, st[16] = { 0 };
    size_t len = 1u + bLenDivInput;
    if ((bLenDivInput && !pDivInput) || !pOut)
        return ERR(ERR_INVALID_PARAMETER);
    m[0] = 0x01;
    memcpy(m + 1, pDivInput, bLenDivInput);
    if (len < 32)
        m[len] = 0x80;
    if (!mac(cs->wKeyType, cs->pKey, 1, m, len < 32 ? 32 : len, len < 32 ? 2 : 1, 1, st))
        return ERR(ERR_INVALID_PARAMETER);
    memcpy(pOut, st, 16);
    return 0;
}

static uint16_t div_check(uint16_t wOption, uint16_t t)
{
    if (wOption != DIV_DESFIRE && wOption != DIV_MIFARE_PLUS)
        return ERR(ERR_UNSUPPORTED_PARAMETER);
    if (t == KT_AES128)
        return 0;
    return block_size(t) || t == KT_MIFARE ? ERR(ERR_UNSUPPORTED_PARAMETER) : ERR(ERR_INVALID_PARAMETER);
}

/* After a complete operation the IV keeps the last block only with KEEP_IV on. */
static void end_iv(cs_sw_t *cs, uint16_t wOption)
{
    if (!(wOption & BUF_MORE) && !cs->wKeepIV)
        memset(cs->pIV, 0, sizeof cs->pIV);
}

EXPORT uint16_t phCryptoSym_Sw_Init(void *pDataParams, uint16_t wSizeOfDataParams, void *pKeyStoreDataParams)
{
    cs_sw_t *cs = pDataParams;
    if (!cs)
        return ERR(ERR_INVALID_PARAMETER);
    if (wSizeOfDataParams != sizeof *cs)
        return ERR(ERR_INVALID_DATA_PARAMS);
    memset(cs, 0, sizeof *cs);
    cs->wId = ID_CRYPTOSYM_SW;
    cs->pKeyStoreDataParams = pKeyStoreDataParams;
    cs->wKeyType = KT_NONE;
    return 0;
}

EXPORT uint16_t phCryptoSym_InvalidateKey(void *pDataParams)
{
    cs_sw_t *cs = pDataParams;
    if (!SW(cs))
        return 0;
    OPENSSL_cleanse(cs->pKey, sizeof cs->pKey);
    memset(cs->pIV, 0, sizeof cs->pIV);
    cs->wKeyType = KT_NONE;
    return 0;
}

EXPORT uint16_t phCryptoSym_LoadKey(void *pDataParams, uint16_t wKeyNo, uint16_t wKeyVersion, uint16_t wKeyType)
{
    cs_sw_t *cs = pDataParams;
    uint8_t key[48];
    uint16_t t, st;
    if (!SW(cs))
        return 0;
    if (wKeyType == KT_MIFARE || !block_size(wKeyType))
        return load(cs, NULL, wKeyType);
    if ((st = fetch(cs, wKeyNo, wKeyVersion, key, &t)))
        return st;
    st = t == wKeyType ? load(cs, key, t) : ERR(ERR_INVALID_PARAMETER);
    OPENSSL_cleanse(key, sizeof key);
    return st;
}

EXPORT uint16_t phCryptoSym_LoadKeyDirect(void *pDataParams, const uint8_t *pKey, uint16_t wKeyType)
{
    return SW(pDataParams) ? load(pDataParams, pKey, wKeyType) : 0;
}

/* The IV length must be the block size of the loaded key (8 or 16 with no key loaded). */
EXPORT uint16_t phCryptoSym_LoadIv(void *pDataParams, const uint8_t *pIV, uint8_t bIVLength)
{
    cs_sw_t *cs = pDataParams;
    if (!SW(cs))
        return 0;
    unsigned bs = block_size(cs->wKeyType);
    if (!pIV || (bs ? bIVLength != bs : bIVLength != 8 && bIVLength != 16))
        return ERR(ERR_INVALID_PARAMETER);
    memset(cs->pIV, 0, sizeof cs->pIV);
    memcpy(cs->pIV, pIV, bIVLength);
    return 0;
}

static uint16_t cipher(void *pDataParams, int enc, uint16_t wOption, const uint8_t *pIn, uint16_t wLength,
                      uint8_t *pOut)
{
    cs_sw_t *cs = pDataParams;
    if (!SW(cs))
        return 0;
    unsigned mode = wOption & 0x7F, bs = block_size(cs->wKeyType);
    if (mode != MODE_ECB && mode != MODE_CBC)
        return ERR(ERR_UNSUPPORTED_PARAMETER);      /* CBC_DF4, CCM, CCM_STAR, ... */
    if (!bs)
        return ERR(ERR_USE_CONDITION);              /* no key loaded */
    if (wLength % bs || (wLength && (!pIn || !pOut)))
        return ERR(ERR_INVALID_PARAMETER);
    int ok = mode == MODE_ECB ? ecb(cs->wKeyType, cs->pKey, enc, pIn, pOut, wLength)
                              : cbc(cs->wKeyType, cs->pKey, enc, pIn, pOut, wLength, cs->pIV);
    if (!ok)
        return ERR(ERR_INVALID_PARAMETER);
    if (mode == MODE_CBC)
        end_iv(cs, wOption);
    return 0;
}

EXPORT uint16_t phCryptoSym_Encrypt(void *pDataParams, uint16_t wOption, const uint8_t *pPlainBuffer,
                                    uint16_t wBufferLength, uint8_t *pEncryptedBuffer)
{
    return cipher(pDataParams, 1, wOption, pPlainBuffer, wBufferLength, pEncryptedBuffer);
}

EXPORT uint16_t phCryptoSym_Decrypt(void *pDataParams, uint16_t wOption, const uint8_t *pEncryptedBuffer,
                                    uint16_t wEncryptedBufferLength, uint8_t *pPlainBuffer)
{
    return cipher(pDataParams, 0, wOption, pEncryptedBuffer, wEncryptedBufferLength, pPlainBuffer);
}

/* wOption = MacMode | buffer flags. A call with more to follow chains whole blocks in pIV and
 * gives no MAC (*pMacLength 0); the final one writes the full block MAC. A CMAC's final call
 * must carry at least one byte when it follows buffered calls. */
EXPORT uint16_t phCryptoSym_CalculateMac(void *pDataParams, uint16_t wOption, const uint8_t *pData,
                                         uint16_t wDataLength, uint8_t *pMac, uint8_t *pMacLength)
{
    cs_sw_t *cs = pDataParams;
    if (!SW(cs))
        return 0;
    unsigned mode = wOption & 0xFF, bs = block_size(cs->wKeyType);
    int final = !(wOption & BUF_MORE);
    if (pMacLength)
        *pMacLength = 0;
    if (mode != MAC_CMAC && mode != MAC_CBCMAC)
        return ERR(ERR_UNSUPPORTED_PARAMETER);
    if (!bs)
        return ERR(ERR_USE_CONDITION);
    if ((wDataLength && !pData) || (final && (!pMac || !pMacLength)) || (!final && wDataLength % bs) ||
        (final && mode == MAC_CMAC && !wDataLength && (wOption & BUF_LAST)))
        return ERR(ERR_INVALID_PARAMETER);
    if (!mac(cs->wKeyType, cs->pKey, mode == MAC_CMAC, pData, wDataLength, final, !(wOption & BUF_LAST), cs->pIV))
        return ERR(ERR_INVALID_PARAMETER);
    if (final) {
        memcpy(pMac, cs->pIV, bs);
        *pMacLength = (uint8_t)bs;
        end_iv(cs, wOption);
    }
    return 0;
}

EXPORT uint16_t phCryptoSym_DiversifyKey(void *pDataParams, uint16_t wOption, uint16_t wKeyNo,
                                         uint16_t wKeyVersion, const uint8_t *pDivInput,
                                         uint8_t bLenDivInput, uint8_t *pDiversifiedKey)
{
    cs_sw_t *cs = pDataParams;
    uint8_t key[48];
    uint16_t t, st;
    if (!SW(cs))
        return 0;
    st = div_check(wOption, KT_AES128);
    if (!st)
        st = fetch(cs, wKeyNo, wKeyVersion, key, &t);
    if (!st)
        st = div_check(wOption, t);
    if (!st)
        st = load(cs, key, t);
    if (!st)
        st = diversify(cs, pDivInput, bLenDivInput, pDiversifiedKey);
    OPENSSL_cleanse(key, sizeof key);
    return st;
}

EXPORT uint16_t phCryptoSym_DiversifyDirectKey(void *pDataParams, uint16_t wOption, const uint8_t *pKey,
                                               uint16_t wKeyType, const uint8_t *pDivInput,
                                               uint8_t bLenDivInput, uint8_t *pDiversifiedKey)
{
    cs_sw_t *cs = pDataParams;
    uint16_t st;
    if (!SW(cs))
        return 0;
    if ((st = div_check(wOption, wKeyType)) || (st = load(cs, pKey, wKeyType)))
        return st;
    return diversify(cs, pDivInput, bLenDivInput, pDiversifiedKey);
}

/* MODE_1 (0): zero bytes up to a whole number of blocks (an empty input gets one block).
 * MODE_2 (1): 0x80, then zero bytes up to a whole number of blocks. */
EXPORT uint16_t phCryptoSym_ApplyPadding(uint8_t bOption, const uint8_t *pDataIn, uint16_t wDataInLength,
                                         uint8_t bBlockSize, uint16_t wDataOutBufSize, uint8_t *pDataOut,
                                         uint16_t *pDataOutLength)
{
    if (!pDataOutLength)
        return ERR(ERR_INVALID_PARAMETER);
    *pDataOutLength = 0;
    if (!bBlockSize || bOption > 1 || !pDataOut || (wDataInLength && !pDataIn))
        return ERR(ERR_INVALID_PARAMETER);
    size_t out = bOption == 0 && wDataInLength ? (wDataInLength + bBlockSize - 1u) / bBlockSize * bBlockSize
                                               : (wDataInLength / bBlockSize + 1u) * bBlockSize;
    if (out > wDataOutBufSize)
        return ERR(ERR_BUFFER_OVERFLOW);
    memmove(pDataOut, pDataIn ? pDataIn : pDataOut, wDataInLength);
    memset(pDataOut + wDataInLength, 0, out - wDataInLength);
    if (bOption == 1)
        pDataOut[wDataInLength] = 0x80;
    *pDataOutLength = (uint16_t)out;
    return 0;
}

/* Input: whole blocks. MODE_1 drops the zero bytes at the end of the last block; MODE_2 drops
 * the last block's 0x80 and the zero bytes after it (no 0x80 there: INVALID_PARAMETER). */
EXPORT uint16_t phCryptoSym_RemovePadding(uint8_t bOption, const uint8_t *pDataIn, uint16_t wDataInLength,
                                          uint8_t bBlockSize, uint16_t wDataOutBufSize, uint8_t *pDataOut,
                                          uint16_t *pDataOutLength)
{
    if (!pDataOutLength)
        return ERR(ERR_INVALID_PARAMETER);
    *pDataOutLength = 0;
    if (!bBlockSize || bOption > 1 || !pDataIn || !pDataOut || !wDataInLength || wDataInLength % bBlockSize)
        return ERR(ERR_INVALID_PARAMETER);
    size_t n = wDataInLength, stop = wDataInLength - bBlockSize;
    while (n > stop && pDataIn[n - 1] == 0)
        n--;
    if (bOption == 1) {
        if (n == stop || pDataIn[n - 1] != 0x80)
            return ERR(ERR_INVALID_PARAMETER);
        n--;
    }
    if (n > wDataOutBufSize)
        return ERR(ERR_BUFFER_OVERFLOW);
    memmove(pDataOut, pDataIn, n);
    *pDataOutLength = (uint16_t)n;
    return 0;
}

/* KEEP_IV (0 or 1) and ADDITIONAL_INFO can be set; KEY_TYPE, KEY_SIZE and BLOCK_SIZE follow
 * the loaded key (read only); others, CCM_TAG_LENGTH among them, are unsupported. */
EXPORT uint16_t phCryptoSym_SetConfig(void *pDataParams, uint16_t wConfig, uint16_t wValue)
{
    cs_sw_t *cs = pDataParams;
    if (!SW(cs))
        return 0;
    if (wConfig == CFG_KEEP_IV) {
        if (wValue > 1)
            return ERR(ERR_INVALID_PARAMETER);
        cs->wKeepIV = wValue;
    } else if (wConfig == CFG_ADDITIONAL_INFO) {
        cs->wAddInfo = wValue;
    } else {
        return ERR(ERR_UNSUPPORTED_PARAMETER);
    }
    return 0;
}

/* KEY_SIZE and BLOCK_SIZE in bytes; with no key loaded KEY_TYPE reads 0xFFFF and the sizes
 * answer USE_CONDITION. */
EXPORT uint16_t phCryptoSym_GetConfig(void *pDataParams, uint16_t wConfig, uint16_t *pValue)
{
    cs_sw_t *cs = pDataParams;
    if (!SW(cs))
        return 0;
    if (!pValue)
        return ERR(ERR_INVALID_PARAMETER);
    switch (wConfig) {
    case CFG_KEY_TYPE: *pValue = cs->wKeyType; return 0;
    case CFG_KEEP_IV: *pValue = cs->wKeepIV; return 0;
    case CFG_ADDITIONAL_INFO: *pValue = cs->wAddInfo; return 0;
    case CFG_KEY_SIZE:
    case CFG_BLOCK_SIZE:
        if (!block_size(cs->wKeyType))
            return ERR(ERR_USE_CONDITION);
        *pValue = wConfig == CFG_KEY_SIZE ? stub_key_length(cs->wKeyType) : block_size(cs->wKeyType);
        return 0;
    default:
        return ERR(ERR_UNSUPPORTED_PARAMETER);
    }
}

/* Calls that only serve CCM / CCM*: not supported yet. */
static uint16_t ccm_only(void *pDataParams) { return SW(pDataParams) ? ERR(ERR_UNSUPPORTED_PARAMETER) : 0; }

EXPORT uint16_t phCryptoSym_LoadNonce(void *pDataParams, uint8_t bCipher, const uint8_t *pNonce, uint8_t bNonceLen)
{
    (void)bCipher, (void)pNonce, (void)bNonceLen;
    return ccm_only(pDataParams);
}

EXPORT uint16_t phCryptoSym_LoadAdditionalData(void *pDataParams, const uint8_t *pAddData, uint16_t wAddDataLen)
{
    (void)pAddData, (void)wAddDataLen;
    return ccm_only(pDataParams);
}

EXPORT uint16_t phCryptoSym_SetAuthenticationTag(void *pDataParams, const uint8_t *pTag, uint8_t bTagLen)
{
    (void)pTag, (void)bTagLen;
    return ccm_only(pDataParams);
}

EXPORT uint16_t phCryptoSym_GetAuthenticationTag(void *pDataParams, uint8_t *pTag, uint8_t *pTagLen)
{
    (void)pTag, (void)pTagLen;
    return ccm_only(pDataParams);
}
