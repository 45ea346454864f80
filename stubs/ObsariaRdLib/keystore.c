/* Stand-in for the native reader library ObsariaRdLib.dll (not the real device library):
 * KeyStore Sw. phKeyStore_Sw_Init keeps the key entry, key version pair and KUC tables that
 * the C# KeyStore.Sw pins (layouts as in src/KeyStore/Sw.cs) and all work is done in them,
 * so C# sees the keys. The generic phKeyStore_* calls below act on such a key store; on any
 * other key store (Sam, Rc632, Rc663, Rd710, DUT: plain Inits) they answer 0 and write
 * nothing. Key usage counters are kept (set, get, change limit) but not counted. An asymmetric
 * (ECC) key pair shares a position with the symmetric key: its private key in the key buffer,
 * its public key (uncompressed, 0x04 || X || Y) in the public-key buffer. */
#include <string.h>
#include "obsaria.h"

#pragma pack(push, 1)
typedef struct {
    uint16_t wKeyType;
    uint16_t wRefNoKUC;
} ks_entry_t;

typedef struct {
    uint8_t bKey[48];
    uint16_t wVersion;
    uint8_t aPubKey[97];
    uint16_t wKeyPairType;
    uint8_t bCurveID;
} ks_pair_t;

typedef struct {
    uint32_t dwLimit;
    uint32_t dwCurVal;
} ks_kuc_t;

typedef struct {
    uint16_t wId;
    ks_entry_t *pKeyEntries;
    ks_pair_t *pKeyVersionPairs;   /* wNoOfKeyEntries * wNoOfVersions, entry-major */
    uint16_t wNoOfKeyEntries;
    uint16_t wNoOfVersions;
    ks_kuc_t *pKUCEntries;
    uint16_t wNoOfKUCEntries;
} ks_sw_t;
#pragma pack(pop)

_Static_assert(sizeof(ks_sw_t) == 32, "KeyStore.Sw DataParams_t");
_Static_assert(sizeof(ks_pair_t) == 150, "KeyStore.Sw KeyVersionPair_t");

#define ERR(e) ST(COMP_KEYSTORE, e)
#define PLAIN(dp) (!(dp) || ((ks_sw_t *)(dp))->wId != ID_KEYSTORE_SW)

uint16_t stub_key_length(uint16_t wKeyType)
{
    static const uint8_t len[] = { 16, 24, 32, 8, 16, 24, 12 }; /* AES128..DES3K3, MIFARE */
    return wKeyType < sizeof len ? len[wKeyType] : 0;
}

static ks_pair_t *pair(ks_sw_t *ks, uint16_t wKeyNo, uint16_t wPos)
{
    return &ks->pKeyVersionPairs[(size_t)wKeyNo * ks->wNoOfVersions + wPos];
}

/* Position of wKeyVersion in entry wKeyNo, or -1. */
static int find_version(ks_sw_t *ks, uint16_t wKeyNo, uint16_t wKeyVersion)
{
    for (uint16_t i = 0; i < ks->wNoOfVersions; i++)
        if (pair(ks, wKeyNo, i)->wVersion == wKeyVersion)
            return i;
    return -1;
}

static void put_key(ks_pair_t *p, uint16_t wKeyType, const uint8_t *pKey, uint16_t wVersion)
{
    uint16_t n = stub_key_length(wKeyType);
    memset(p->bKey, 0, sizeof p->bKey);
    memcpy(p->bKey, pKey, n);
    p->wVersion = wVersion;
}

enum { KEY_PRIVATE = 0x1000, KEY_PUBLIC = 0x2000, KEY_PAIR_MASK = 0xF000 };

/* Bytes of a private key on curve bCurveID (1..7, CryptoASym.CurveID), 0 for none. */
static uint16_t curve_size(uint8_t bCurveID)
{
    static const uint8_t size[] = { 0, 24, 28, 32, 48, 0, 32, 48 };
    return bCurveID < sizeof size ? size[bCurveID] : 0;
}

static uint16_t asym_length(uint16_t wKeyPair, uint8_t bCurveID)
{
    uint16_t n = curve_size(bCurveID);
    return wKeyPair == KEY_PRIVATE ? n : (uint16_t)(2 * n + 1);
}

EXPORT uint16_t phKeyStore_Sw_Init(void *pDataParams, uint16_t wSizeOfDataParams,
                                   void *pKeyEntries, uint16_t wNoOfKeyEntries,
                                   void *pKeyVersionPairs, uint16_t wNoOfVersions,
                                   void *pKUCEntries, uint16_t wNoOfKUCEntries)
{
    ks_sw_t *ks = pDataParams;
    if (!ks)
        return ERR(ERR_INVALID_PARAMETER);
    if (wSizeOfDataParams != sizeof *ks)
        return ERR(ERR_INVALID_DATA_PARAMS);
    if ((wNoOfKeyEntries && !pKeyEntries) || (wNoOfKeyEntries && wNoOfVersions && !pKeyVersionPairs) ||
        (wNoOfKUCEntries && !pKUCEntries))
        return ERR(ERR_INVALID_PARAMETER);
    ks->wId = ID_KEYSTORE_SW;
    ks->pKeyEntries = pKeyEntries;
    ks->pKeyVersionPairs = pKeyVersionPairs;
    ks->wNoOfKeyEntries = wNoOfKeyEntries;
    ks->wNoOfVersions = wNoOfVersions;
    ks->pKUCEntries = pKUCEntries;
    ks->wNoOfKUCEntries = wNoOfKUCEntries;
    stub_regs_forget(ks);
    return 0;
}

EXPORT uint16_t phKeyStore_FormatKeyEntry(void *pDataParams, uint16_t wKeyNo, uint16_t wNewKeyType)
{
    ks_sw_t *ks = pDataParams;
    if (PLAIN(ks))
        return 0;
    if (wKeyNo >= ks->wNoOfKeyEntries || !stub_key_length(wNewKeyType))
        return ERR(ERR_INVALID_PARAMETER);
    ks->pKeyEntries[wKeyNo].wKeyType = wNewKeyType;
    for (uint16_t i = 0; i < ks->wNoOfVersions; i++)
        memset(pair(ks, wKeyNo, i), 0, sizeof(ks_pair_t));
    return 0;
}

EXPORT uint16_t phKeyStore_SetKey(void *pDataParams, uint16_t wKeyNo, uint16_t wKeyVersion,
                                  uint16_t wKeyType, const uint8_t *pNewKey, uint16_t wNewKeyVersion)
{
    ks_sw_t *ks = pDataParams;
    if (PLAIN(ks))
        return 0;
    if (wKeyNo >= ks->wNoOfKeyEntries || !pNewKey || !stub_key_length(wKeyType) ||
        ks->pKeyEntries[wKeyNo].wKeyType != wKeyType)
        return ERR(ERR_INVALID_PARAMETER);
    int pos = find_version(ks, wKeyNo, wKeyVersion);
    if (pos < 0)
        return ERR(ERR_INVALID_PARAMETER);
    put_key(pair(ks, wKeyNo, (uint16_t)pos), wKeyType, pNewKey, wNewKeyVersion);
    return 0;
}

EXPORT uint16_t phKeyStore_SetKeyAtPos(void *pDataParams, uint16_t wKeyNo, uint16_t wPos,
                                       uint16_t wKeyType, const uint8_t *pNewKey, uint16_t wNewKeyVersion)
{
    ks_sw_t *ks = pDataParams;
    if (PLAIN(ks))
        return 0;
    if (wKeyNo >= ks->wNoOfKeyEntries || wPos >= ks->wNoOfVersions || !pNewKey ||
        !stub_key_length(wKeyType) || ks->pKeyEntries[wKeyNo].wKeyType != wKeyType)
        return ERR(ERR_INVALID_PARAMETER);
    put_key(pair(ks, wKeyNo, wPos), wKeyType, pNewKey, wNewKeyVersion);
    return 0;
}

/* Formats entry wKeyNo to wNewKeyType, puts wNoOfKeys keys (back to back in pNewKeys) at
 * positions 0.. with the versions of pNewKeyVersionList, and sets its KUC reference. */
EXPORT uint16_t phKeyStore_SetFullKeyEntry(void *pDataParams, uint16_t wNoOfKeys, uint16_t wKeyNo,
                                           uint16_t wNewRefNoKUC, uint16_t wNewKeyType,
                                           const uint8_t *pNewKeys, const uint16_t *pNewKeyVersionList)
{
    ks_sw_t *ks = pDataParams;
    if (PLAIN(ks))
        return 0;
    uint16_t len = stub_key_length(wNewKeyType);
    if (wKeyNo >= ks->wNoOfKeyEntries || wNoOfKeys > ks->wNoOfVersions ||
        wNewRefNoKUC >= ks->wNoOfKUCEntries || !len ||
        (wNoOfKeys && (!pNewKeys || !pNewKeyVersionList)))
        return ERR(ERR_INVALID_PARAMETER);
    phKeyStore_FormatKeyEntry(ks, wKeyNo, wNewKeyType);
    ks->pKeyEntries[wKeyNo].wRefNoKUC = wNewRefNoKUC;
    for (uint16_t i = 0; i < wNoOfKeys; i++)
        put_key(pair(ks, wKeyNo, i), wNewKeyType, pNewKeys + (size_t)i * len, pNewKeyVersionList[i]);
    return 0;
}

EXPORT uint16_t phKeyStore_GetKey(void *pDataParams, uint16_t wKeyNo, uint16_t wKeyVersion,
                                  uint8_t bKeyBufSize, uint8_t *pKey, uint16_t *pKeyType)
{
    ks_sw_t *ks = pDataParams;
    if (PLAIN(ks))
        return 0;
    if (wKeyNo >= ks->wNoOfKeyEntries || !pKey || !pKeyType)
        return ERR(ERR_INVALID_PARAMETER);
    uint16_t type = ks->pKeyEntries[wKeyNo].wKeyType, len = stub_key_length(type);
    int pos = find_version(ks, wKeyNo, wKeyVersion);
    if (pos < 0 || !len)
        return ERR(ERR_INVALID_PARAMETER);
    if (bKeyBufSize < len)
        return ERR(ERR_BUFFER_OVERFLOW);
    memcpy(pKey, pair(ks, wKeyNo, (uint16_t)pos)->bKey, len);
    *pKeyType = type;
    return 0;
}

/* wKeyVersionBufSize is in bytes (2 per version); all wNoOfVersions versions come back. */
EXPORT uint16_t phKeyStore_GetKeyEntry(void *pDataParams, uint16_t wKeyNo, uint16_t wKeyVersionBufSize,
                                       uint16_t *wKeyVersion, uint16_t *wKeyVersionLength,
                                       uint16_t *pKeyType)
{
    ks_sw_t *ks = pDataParams;
    if (PLAIN(ks))
        return 0;
    if (wKeyNo >= ks->wNoOfKeyEntries || !wKeyVersionLength || !pKeyType ||
        (ks->wNoOfVersions && !wKeyVersion))
        return ERR(ERR_INVALID_PARAMETER);
    if (wKeyVersionBufSize < 2u * ks->wNoOfVersions)
        return ERR(ERR_BUFFER_OVERFLOW);
    for (uint16_t i = 0; i < ks->wNoOfVersions; i++)
        wKeyVersion[i] = pair(ks, wKeyNo, i)->wVersion;
    *wKeyVersionLength = ks->wNoOfVersions;
    *pKeyType = ks->pKeyEntries[wKeyNo].wKeyType;
    return 0;
}

EXPORT uint16_t phKeyStore_SetKUC(void *pDataParams, uint16_t wKeyNo, uint16_t wRefNoKUC)
{
    ks_sw_t *ks = pDataParams;
    if (PLAIN(ks))
        return 0;
    if (wKeyNo >= ks->wNoOfKeyEntries || wRefNoKUC >= ks->wNoOfKUCEntries)
        return ERR(ERR_INVALID_PARAMETER);
    ks->pKeyEntries[wKeyNo].wRefNoKUC = wRefNoKUC;
    return 0;
}

EXPORT uint16_t phKeyStore_GetKUC(void *pDataParams, uint16_t wRefNoKUC, uint32_t *pdwLimit,
                                  uint32_t *pdwCurVal)
{
    ks_sw_t *ks = pDataParams;
    if (PLAIN(ks))
        return 0;
    if (wRefNoKUC >= ks->wNoOfKUCEntries || !pdwLimit || !pdwCurVal)
        return ERR(ERR_INVALID_PARAMETER);
    *pdwLimit = ks->pKUCEntries[wRefNoKUC].dwLimit;
    *pdwCurVal = ks->pKUCEntries[wRefNoKUC].dwCurVal;
    return 0;
}

EXPORT uint16_t phKeyStore_ChangeKUC(void *pDataParams, uint16_t wRefNoKUC, uint32_t dwLimit)
{
    ks_sw_t *ks = pDataParams;
    if (PLAIN(ks))
        return 0;
    if (wRefNoKUC >= ks->wNoOfKUCEntries)
        return ERR(ERR_INVALID_PARAMETER);
    ks->pKUCEntries[wRefNoKUC].dwLimit = dwLimit;
    return 0;
}

/* wKeyInfo: KEY_PRIVATE or KEY_PUBLIC in the high bits, the curve in the low byte. The pair's
 * wKeyPairType keeps wKeyType and the bits of the keys it holds; a new type or curve drops
 * the other key. */
EXPORT uint16_t phKeyStore_SetKeyASym(void *pDataParams, uint16_t wKeyNo, uint16_t wPos, uint16_t wKeyType,
                                      uint16_t wKeyInfo, const uint8_t *pKey, uint16_t wKeyLen)
{
    ks_sw_t *ks = pDataParams;
    uint16_t wKeyPair = wKeyInfo & KEY_PAIR_MASK;
    uint8_t bCurveID = (uint8_t)wKeyInfo;
    if (PLAIN(ks))
        return 0;
    if (wKeyNo >= ks->wNoOfKeyEntries || wPos >= ks->wNoOfVersions || !pKey || !curve_size(bCurveID) ||
        (wKeyPair != KEY_PRIVATE && wKeyPair != KEY_PUBLIC))
        return ERR(ERR_INVALID_PARAMETER);
    ks_pair_t *p = pair(ks, wKeyNo, wPos);
    uint8_t *buf = wKeyPair == KEY_PRIVATE ? p->bKey : p->aPubKey;
    if (wKeyLen > (wKeyPair == KEY_PRIVATE ? sizeof p->bKey : sizeof p->aPubKey))
        return ERR(ERR_BUFFER_OVERFLOW);
    if (wKeyLen != asym_length(wKeyPair, bCurveID))
        return ERR(ERR_INVALID_PARAMETER);
    if ((p->wKeyPairType & ~KEY_PAIR_MASK) != wKeyType || p->bCurveID != bCurveID)
        p->wKeyPairType = wKeyType;
    p->wKeyPairType |= wKeyPair;
    p->bCurveID = bCurveID;
    memcpy(buf, pKey, wKeyLen);
    return 0;
}

/* The private or public key at wKeyNo / wPos; pKey holds 97 bytes (the C# side's buffer). */
EXPORT uint16_t phKeyStore_GetKeyASym(void *pDataParams, uint16_t wKeyNo, uint16_t wPos, uint16_t wKeyPair,
                                      uint16_t *pKeyType, uint8_t *pCurveID, uint8_t *pKey, uint16_t *pKeyLen)
{
    ks_sw_t *ks = pDataParams;
    if (PLAIN(ks))
        return 0;
    if (wKeyNo >= ks->wNoOfKeyEntries || wPos >= ks->wNoOfVersions || !pKeyType || !pCurveID || !pKey ||
        !pKeyLen || (wKeyPair != KEY_PRIVATE && wKeyPair != KEY_PUBLIC))
        return ERR(ERR_INVALID_PARAMETER);
    ks_pair_t *p = pair(ks, wKeyNo, wPos);
    if (!(p->wKeyPairType & wKeyPair))
        return ERR(ERR_INVALID_PARAMETER);
    *pKeyLen = asym_length(wKeyPair, p->bCurveID);
    memcpy(pKey, wKeyPair == KEY_PRIVATE ? p->bKey : p->aPubKey, *pKeyLen);
    *pKeyType = p->wKeyPairType & ~KEY_PAIR_MASK;
    *pCurveID = p->bCurveID;
    return 0;
}

EXPORT uint16_t phKeyStore_GetCurveID(void *pDataParams, uint16_t wKeyNo, uint16_t wPos, uint8_t *pCurveID)
{
    ks_sw_t *ks = pDataParams;
    if (PLAIN(ks))
        return 0;
    if (wKeyNo >= ks->wNoOfKeyEntries || wPos >= ks->wNoOfVersions || !pCurveID)
        return ERR(ERR_INVALID_PARAMETER);
    *pCurveID = pair(ks, wKeyNo, wPos)->bCurveID;
    return 0;
}

/* Config: any identifier keeps a 16-bit value and, apart, a byte string (0 / empty before). */
EXPORT uint16_t phKeyStore_SetConfig(void *pDataParams, uint16_t wConfig, uint16_t wValue)
{
    if (PLAIN(pDataParams))
        return 0;
    stub_regs_set(pDataParams, wConfig, wValue);
    return 0;
}

EXPORT uint16_t phKeyStore_GetConfig(void *pDataParams, uint16_t wConfig, uint16_t *pValue)
{
    if (PLAIN(pDataParams))
        return 0;
    if (!pValue)
        return ERR(ERR_INVALID_PARAMETER);
    *pValue = stub_regs_get(pDataParams, wConfig);
    return 0;
}

EXPORT uint16_t phKeyStore_SetConfigStr(void *pDataParams, uint16_t wConfig, const uint8_t *pBuffer,
                                        uint16_t wBufferLength)
{
    if (PLAIN(pDataParams))
        return 0;
    if (wBufferLength && !pBuffer)
        return ERR(ERR_INVALID_PARAMETER);
    return stub_regs_set_str(pDataParams, wConfig, pBuffer, wBufferLength) ? 0 : ERR(ERR_PARAMETER_OVERFLOW);
}

/* *ppBuffer points at the key store's own copy, valid until the next SetConfigStr of it. */
EXPORT uint16_t phKeyStore_GetConfigStr(void *pDataParams, uint16_t wConfig, const uint8_t **ppBuffer,
                                        uint16_t *pBufferLength)
{
    if (PLAIN(pDataParams))
        return 0;
    if (!ppBuffer || !pBufferLength)
        return ERR(ERR_INVALID_PARAMETER);
    *ppBuffer = stub_regs_get_str(pDataParams, wConfig, pBufferLength);
    return 0;
}
