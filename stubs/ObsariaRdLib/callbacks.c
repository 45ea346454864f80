/* Stand-in for the native reader library ObsariaRdLib.dll (not the real device library):
 * callback components. phhalHwContact_Callback_Init, phpalI14443p3a_Callback_Init,
 * phpalI14443p4_Callback_Init and phpalI14443p4a_Callback_Init store their function pointers
 * and context in the data params (layouts as in src/Callback.cs and the Callback.cs of
 * src/palI14443p3a, src/palI14443p4 and src/palI14443p4a).
 * The generic phhalHwContact_*, phpalI14443p4_* and phpalI14443p4a_* calls on such data
 * params call the stored function with their arguments and the context, and return its
 * status; on other data params they answer 0 and write nothing. A missing function answers
 * UNSUPPORTED_COMMAND of the component. Narrow integers go to the callbacks zero-extended to
 * 32 bits, so C# delegates may take them as the narrow type or as int. */
#include <string.h>
#include "obsaria.h"

#define INIT_CHECK(dp, size, comp)                          \
    do {                                                    \
        if (!(dp))                                          \
            return ST(comp, ERR_INVALID_PARAMETER);         \
        if ((size) != sizeof *(dp))                         \
            return ST(comp, ERR_INVALID_DATA_PARAMS);       \
    } while (0)

/* Calls the stored callback dp->f of a data params marked id, else answers plain. */
#define FORWARD(dp, id, comp, f, ...) \
    (!(dp) || (dp)->wId != (id) ? 0 : !(dp)->f ? ST(comp, ERR_UNSUPPORTED_COMMAND) : (dp)->f(__VA_ARGS__))

/* ---- HalContact Callback ---------------------------------------------------------------- */

#pragma pack(push, 1)
typedef struct {
    uint16_t wId;
    uint16_t (*pExchangeCb)(uint32_t wOption, uint8_t *pTxBuffer, uint32_t wTxLength, uint8_t **ppRxBuffer,
                            uint16_t *pRxLength, void *pContext);
    uint16_t (*pApplyProtocolSettingsCb)(uint8_t *pAtr, uint32_t wAtrLength, uint32_t bProtocolType, void *pContext);
    uint16_t (*pSetConfig32Cb)(uint32_t wConfig, uint32_t dwValue, void *pContext);
    uint16_t (*pGetConfig32Cb)(uint32_t wConfig, uint32_t *pValue, void *pContext);
    uint16_t (*pActivateCb)(uint8_t *pATRBuffer, uint16_t *pwATRLength, void *pContext);
    uint16_t (*pDeactivateCb)(void *pContext);
    uint16_t (*pClockStopCb)(uint32_t wTgClockCount, uint32_t wThClockCount, uint32_t dwPinState, void *pContext);
    uint16_t (*pWaitCb)(uint32_t bUnit, uint32_t wTimeout, void *pContext);
    uint16_t (*pInitContactReader)(void *pContext);
    void *pCbContext;
} hc_cb_t;
#pragma pack(pop)
_Static_assert(sizeof(hc_cb_t) == 82, "HalContact.Callback DataParams_t");

EXPORT uint16_t phhalHwContact_Callback_Init(hc_cb_t *pDataParams, uint16_t wSizeOfDataParams,
                                             void *pExchangeCb, void *pApplyProtocolSettingsCb,
                                             void *pSetConfig32Cb, void *pGetConfig32Cb, void *pActivateCb,
                                             void *pDeactivateCb, void *pClockStopCb, void *pWaitCb,
                                             void *pInitContactReader, void *pCbContext)
{
    INIT_CHECK(pDataParams, wSizeOfDataParams, COMP_HAL);
    pDataParams->wId = ID_HALCONTACT_CB;
    pDataParams->pExchangeCb = pExchangeCb;
    pDataParams->pApplyProtocolSettingsCb = pApplyProtocolSettingsCb;
    pDataParams->pSetConfig32Cb = pSetConfig32Cb;
    pDataParams->pGetConfig32Cb = pGetConfig32Cb;
    pDataParams->pActivateCb = pActivateCb;
    pDataParams->pDeactivateCb = pDeactivateCb;
    pDataParams->pClockStopCb = pClockStopCb;
    pDataParams->pWaitCb = pWaitCb;
    pDataParams->pInitContactReader = pInitContactReader;
    pDataParams->pCbContext = pCbContext;
    return 0;
}

#define HC(f, ...) FORWARD(pDataParams, ID_HALCONTACT_CB, COMP_HAL, f, __VA_ARGS__)

EXPORT uint16_t phhalHwContact_Exchange(hc_cb_t *pDataParams, uint16_t wOption, uint8_t *pTxBuffer,
                                        uint16_t wTxLength, uint8_t **ppRxBuffer, uint16_t *pRxLength)
{
    return HC(pExchangeCb, wOption, pTxBuffer, wTxLength, ppRxBuffer, pRxLength, pDataParams->pCbContext);
}

EXPORT uint16_t phhalHwContact_ApplyProtocolSettings(hc_cb_t *pDataParams, uint8_t *pAtr, uint16_t wAtrLength,
                                                     uint8_t bProtocolType)
{
    return HC(pApplyProtocolSettingsCb, pAtr, wAtrLength, bProtocolType, pDataParams->pCbContext);
}

EXPORT uint16_t phhalHwContact_SetConfig32(hc_cb_t *pDataParams, uint16_t wConfig, uint32_t dwValue)
{
    return HC(pSetConfig32Cb, wConfig, dwValue, pDataParams->pCbContext);
}

EXPORT uint16_t phhalHwContact_GetConfig32(hc_cb_t *pDataParams, uint16_t wConfig, uint32_t *pValue)
{
    return HC(pGetConfig32Cb, wConfig, pValue, pDataParams->pCbContext);
}

EXPORT uint16_t phhalHwContact_Activate(hc_cb_t *pDataParams, uint8_t *pATRBuffer, uint16_t *pwATRLength)
{
    return HC(pActivateCb, pATRBuffer, pwATRLength, pDataParams->pCbContext);
}

EXPORT uint16_t phhalHwContact_Deactivate(hc_cb_t *pDataParams)
{
    return HC(pDeactivateCb, pDataParams->pCbContext);
}

EXPORT uint16_t phhalHwContact_ClockStop(hc_cb_t *pDataParams, uint16_t wTgClockCount, uint16_t wThClockCount,
                                         uint32_t dwPinState)
{
    return HC(pClockStopCb, wTgClockCount, wThClockCount, dwPinState, pDataParams->pCbContext);
}

EXPORT uint16_t phhalHwContact_Wait(hc_cb_t *pDataParams, uint8_t bUnit, uint16_t wTimeout)
{
    return HC(pWaitCb, bUnit, wTimeout, pDataParams->pCbContext);
}

EXPORT uint16_t phhalHwContact_InitContactReader(hc_cb_t *pDataParams)
{
    return HC(pInitContactReader, pDataParams->pCbContext);
}

/* ---- palI14443p3a Callback (Init only: src names no generic phpalI14443p3a_* call) ------- */

#pragma pack(push, 1)
typedef struct {
    uint16_t wId;
    void *pRequestACb, *pRequestSCb, *pWakeUpACb, *pWakeUpSCb, *pHaltACb, *pAnticollisionCb, *pSelectCb,
        *pActivateCardCb, *pExchangeCb, *pGetSerialNoCb, *pGetConfigCb, *pSetConfigCb;
    void *pCbContext;
} p3a_cb_t;
#pragma pack(pop)
_Static_assert(sizeof(p3a_cb_t) == 106, "palI14443p3a.Callback DataParams_t");

EXPORT uint16_t phpalI14443p3a_Callback_Init(p3a_cb_t *pDataParams, uint16_t wSizeOfDataParams,
                                             void *pRequestACb, void *pRequestSCb, void *pWakeUpACb,
                                             void *pWakeUpSCb, void *pHaltACb, void *pAnticollisionCb,
                                             void *pSelectCb, void *pActivateCardCb, void *pExchangeCb,
                                             void *pGetSerialNoCb, void *pGetConfigCb, void *pSetConfigCb,
                                             void *pCbContext)
{
    INIT_CHECK(pDataParams, wSizeOfDataParams, COMP_P3A);
    *pDataParams = (p3a_cb_t){ ID_P3A_CB, pRequestACb, pRequestSCb, pWakeUpACb, pWakeUpSCb, pHaltACb,
                               pAnticollisionCb, pSelectCb, pActivateCardCb, pExchangeCb, pGetSerialNoCb,
                               pGetConfigCb, pSetConfigCb, pCbContext };
    return 0;
}

/* ---- palI14443p4 Callback ------------------------------------------------------------------ */

#pragma pack(push, 1)
typedef struct {
    uint16_t wId;
    uint16_t (*pSetProtocolCb)(uint32_t bCidEnable, uint32_t bCid, uint32_t bNadEnable, uint32_t bNad,
                               uint32_t bFwi, uint32_t bFsdi, uint32_t bFsci, void *pContext);
    uint16_t (*pResetProtocolCb)(void *pContext);
    uint16_t (*pDeselectCb)(void *pContext);
    uint16_t (*pPresCheckCb)(void *pContext);
    uint16_t (*pExchangeCb)(uint32_t wOption, uint8_t *pTxBuffer, uint32_t wTxLength, uint8_t **ppRxBuffer,
                            uint16_t *pRxLength, void *pContext);
    uint16_t (*pSetConfigCb)(uint32_t wConfig, uint32_t wValue, void *pContext);
    uint16_t (*pGetConfigCb)(uint32_t wConfig, uint16_t *pValue, void *pContext);
    uint16_t (*pSParamFrameFormatCb)(uint32_t bMode, uint8_t *pbFramePcd2Picc, uint8_t *pbFramePicc2Pcd,
                                     uint8_t *pbFramingOptionsPcd2Picc, uint8_t *pbFramingOptionsPicc2Pcd,
                                     void *pContext);
    uint16_t (*pSParamBitRatesCb)(uint32_t bMode, uint16_t *pwBitRatePcd2Picc, uint16_t *pwBitRatePicc2Pcd,
                                  uint8_t *pbFramingOptions, void *pContext);
    void *pCbContext;
} p4_cb_t;
#pragma pack(pop)
_Static_assert(sizeof(p4_cb_t) == 82, "palI14443p4.Callback DataParams_t");

EXPORT uint16_t phpalI14443p4_Callback_Init(p4_cb_t *pDataParams, uint16_t wSizeOfDataParams,
                                            void *pSetProtocolCb, void *pResetProtocolCb, void *pDeselectCb,
                                            void *pPresCheckCb, void *pExchangeCb, void *pSetConfigCb,
                                            void *pGetConfigCb, void *pSParamFrameFormatCb,
                                            void *pSParamBitRatesCb, void *pCbContext)
{
    INIT_CHECK(pDataParams, wSizeOfDataParams, COMP_P4);
    pDataParams->wId = ID_P4_CB;
    pDataParams->pSetProtocolCb = pSetProtocolCb;
    pDataParams->pResetProtocolCb = pResetProtocolCb;
    pDataParams->pDeselectCb = pDeselectCb;
    pDataParams->pPresCheckCb = pPresCheckCb;
    pDataParams->pExchangeCb = pExchangeCb;
    pDataParams->pSetConfigCb = pSetConfigCb;
    pDataParams->pGetConfigCb = pGetConfigCb;
    pDataParams->pSParamFrameFormatCb = pSParamFrameFormatCb;
    pDataParams->pSParamBitRatesCb = pSParamBitRatesCb;
    pDataParams->pCbContext = pCbContext;
    return 0;
}

#define P4(f, ...) FORWARD(pDataParams, ID_P4_CB, COMP_P4, f, __VA_ARGS__)

EXPORT uint16_t phpalI14443p4_SetProtocol(p4_cb_t *pDataParams, uint8_t bCidEnable, uint8_t bCid,
                                          uint8_t bNadEnable, uint8_t bNad, uint8_t bFwi, uint8_t bFsdi,
                                          uint8_t bFsci)
{
    return P4(pSetProtocolCb, bCidEnable, bCid, bNadEnable, bNad, bFwi, bFsdi, bFsci, pDataParams->pCbContext);
}

EXPORT uint16_t phpalI14443p4_ResetProtocol(p4_cb_t *pDataParams)
{
    return P4(pResetProtocolCb, pDataParams->pCbContext);
}

EXPORT uint16_t phpalI14443p4_Deselect(p4_cb_t *pDataParams)
{
    return P4(pDeselectCb, pDataParams->pCbContext);
}

EXPORT uint16_t phpalI14443p4_PresCheck(p4_cb_t *pDataParams)
{
    return P4(pPresCheckCb, pDataParams->pCbContext);
}

EXPORT uint16_t phpalI14443p4_Exchange(p4_cb_t *pDataParams, uint16_t wOption, uint8_t *pTxBuffer,
                                       uint16_t wTxLength, uint8_t **ppRxBuffer, uint16_t *pRxLength)
{
    return P4(pExchangeCb, wOption, pTxBuffer, wTxLength, ppRxBuffer, pRxLength, pDataParams->pCbContext);
}

EXPORT uint16_t phpalI14443p4_SetConfig(p4_cb_t *pDataParams, uint16_t wConfig, uint16_t wValue)
{
    return P4(pSetConfigCb, wConfig, wValue, pDataParams->pCbContext);
}

EXPORT uint16_t phpalI14443p4_GetConfig(p4_cb_t *pDataParams, uint16_t wConfig, uint16_t *pValue)
{
    return P4(pGetConfigCb, wConfig, pValue, pDataParams->pCbContext);
}

/* The C# wrapper may hand a null pointer (a null nullable); the callback gets a scratch byte
 * instead, since its delegate takes them by ref. */
EXPORT uint16_t phpalI14443p4_SParamFrameFormat(p4_cb_t *pDataParams, uint8_t bMode, uint8_t *pbFramePcd2Picc,
                                                uint8_t *pbFramePicc2Pcd, uint8_t *pbFramingOptionsPcd2Picc,
                                                uint8_t *pbFramingOptionsPicc2Pcd)
{
    uint8_t s[4] = { 0 };
    return P4(pSParamFrameFormatCb, bMode, pbFramePcd2Picc ? pbFramePcd2Picc : &s[0],
              pbFramePicc2Pcd ? pbFramePicc2Pcd : &s[1],
              pbFramingOptionsPcd2Picc ? pbFramingOptionsPcd2Picc : &s[2],
              pbFramingOptionsPicc2Pcd ? pbFramingOptionsPicc2Pcd : &s[3], pDataParams->pCbContext);
}

EXPORT uint16_t phpalI14443p4_SParamBitRates(p4_cb_t *pDataParams, uint8_t bMode, uint16_t *pwBitRatePcd2Picc,
                                             uint16_t *pwBitRatePicc2Pcd, uint8_t *pbFramingOptions)
{
    uint16_t w[2] = { 0 };
    uint8_t b = 0;
    return P4(pSParamBitRatesCb, bMode, pwBitRatePcd2Picc ? pwBitRatePcd2Picc : &w[0],
              pwBitRatePicc2Pcd ? pwBitRatePicc2Pcd : &w[1], pbFramingOptions ? pbFramingOptions : &b,
              pDataParams->pCbContext);
}

/* ---- palI14443p4a Callback ----------------------------------------------------------------- */

#pragma pack(push, 1)
typedef struct {
    uint16_t wId;
    uint16_t (*pRatsCb)(uint32_t bFsdi, uint32_t bCid, uint8_t *pAts, void *pContext);
    uint16_t (*pPpsCb)(uint32_t bDri, uint32_t bDsi, void *pContext);
    uint16_t (*pActivateCardCb)(uint32_t bFsdi, uint32_t bCid, uint32_t bDri, uint32_t bDsi, uint8_t *pAts,
                                void *pContext);
    uint16_t (*pGetProtocolParamsCb)(uint8_t *pCidEnabled, uint8_t *pCid, uint8_t *pNadSupported, uint8_t *pFwi,
                                     uint8_t *pFsdi, uint8_t *pFsci, void *pContext);
    void *pCbContext;
} p4a_cb_t;
#pragma pack(pop)
_Static_assert(sizeof(p4a_cb_t) == 42, "palI14443p4a.Callback DataParams_t");

EXPORT uint16_t phpalI14443p4a_Callback_Init(p4a_cb_t *pDataParams, uint16_t wSizeOfDataParams, void *pRatsCb,
                                             void *pPpsCb, void *pActivateCardCb, void *pGetProtocolParamsCb,
                                             void *pCbContext)
{
    INIT_CHECK(pDataParams, wSizeOfDataParams, COMP_P4A);
    pDataParams->wId = ID_P4A_CB;
    pDataParams->pRatsCb = pRatsCb;
    pDataParams->pPpsCb = pPpsCb;
    pDataParams->pActivateCardCb = pActivateCardCb;
    pDataParams->pGetProtocolParamsCb = pGetProtocolParamsCb;
    pDataParams->pCbContext = pCbContext;
    return 0;
}

#define P4A(f, ...) FORWARD(pDataParams, ID_P4A_CB, COMP_P4A, f, __VA_ARGS__)

EXPORT uint16_t phpalI14443p4a_Rats(p4a_cb_t *pDataParams, uint8_t bFsdi, uint8_t bCid, uint8_t *pAts)
{
    return P4A(pRatsCb, bFsdi, bCid, pAts, pDataParams->pCbContext);
}

EXPORT uint16_t phpalI14443p4a_Pps(p4a_cb_t *pDataParams, uint8_t bDri, uint8_t bDsi)
{
    return P4A(pPpsCb, bDri, bDsi, pDataParams->pCbContext);
}

EXPORT uint16_t phpalI14443p4a_ActivateCard(p4a_cb_t *pDataParams, uint8_t bFsdi, uint8_t bCid, uint8_t bDri,
                                            uint8_t bDsi, uint8_t *pAts)
{
    return P4A(pActivateCardCb, bFsdi, bCid, bDri, bDsi, pAts, pDataParams->pCbContext);
}

EXPORT uint16_t phpalI14443p4a_GetProtocolParams(p4a_cb_t *pDataParams, uint8_t *pCidEnabled, uint8_t *pCid,
                                                 uint8_t *pNadSupported, uint8_t *pFwi, uint8_t *pFsdi,
                                                 uint8_t *pFsci)
{
    uint8_t s[6] = { 0 };
    return P4A(pGetProtocolParamsCb, pCidEnabled ? pCidEnabled : &s[0], pCid ? pCid : &s[1],
               pNadSupported ? pNadSupported : &s[2], pFwi ? pFwi : &s[3], pFsdi ? pFsdi : &s[4],
               pFsci ? pFsci : &s[5], pDataParams->pCbContext);
}
