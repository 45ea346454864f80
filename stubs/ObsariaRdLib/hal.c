/* Stand-in for the native reader library ObsariaRdLib.dll (not the real device library):
 * reader registers. phhalHw_SetConfig / phhalHw_GetConfig keep one 16-bit value per
 * (data params, config), as a device's registers do: GetConfig reads back what SetConfig
 * wrote, 0 before. Any HAL's data params will do; a HAL Init forgets its values (see
 * gen_plain.py). The same table keeps the Sw key store's config (keystore.c). */
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include "obsaria.h"

typedef struct {
    const void *dp;
    uint16_t cfg, value, len;
    uint8_t *str;
} reg_t;

static reg_t *regs;
static size_t nregs, capregs;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Caller holds the lock. Returns the entry, creating it (value 0) when create is set. */
static reg_t *find(const void *dp, uint16_t cfg, int create)
{
    for (size_t i = 0; i < nregs; i++)
        if (regs[i].dp == dp && regs[i].cfg == cfg)
            return &regs[i];
    if (!create)
        return NULL;
    if (nregs == capregs) {
        size_t cap = capregs ? 2 * capregs : 64;
        reg_t *n = realloc(regs, cap * sizeof *n);
        if (!n)
            return NULL;
        regs = n;
        capregs = cap;
    }
    regs[nregs] = (reg_t){ dp, cfg, 0, 0, NULL };
    return &regs[nregs++];
}

uint16_t stub_regs_get(const void *dp, uint16_t cfg)
{
    pthread_mutex_lock(&lock);
    reg_t *r = find(dp, cfg, 0);
    uint16_t v = r ? r->value : 0;
    pthread_mutex_unlock(&lock);
    return v;
}

void stub_regs_set(const void *dp, uint16_t cfg, uint16_t value)
{
    pthread_mutex_lock(&lock);
    reg_t *r = find(dp, cfg, 1);
    if (r)
        r->value = value;
    pthread_mutex_unlock(&lock);
}

int stub_regs_set_str(const void *dp, uint16_t cfg, const uint8_t *buf, uint16_t len)
{
    pthread_mutex_lock(&lock);
    reg_t *r = find(dp, cfg, 1);
    uint8_t *copy = len ? malloc(len) : NULL;
    int ok = r && (copy || !len);
    if (ok) {
        if (len)
            memcpy(copy, buf, len);
        free(r->str);
        r->str = copy;
        r->len = len;
    } else {
        free(copy);
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* The pointer stays valid until the next set of the same (dp, cfg) or a forget. */
const uint8_t *stub_regs_get_str(const void *dp, uint16_t cfg, uint16_t *len)
{
    static const uint8_t empty[1];
    pthread_mutex_lock(&lock);
    reg_t *r = find(dp, cfg, 0);
    const uint8_t *p = (r && r->str) ? r->str : empty;
    *len = r ? r->len : 0;
    pthread_mutex_unlock(&lock);
    return p;
}

void stub_regs_forget(const void *dp)
{
    pthread_mutex_lock(&lock);
    for (size_t i = 0; i < nregs;) {
        if (regs[i].dp == dp) {
            free(regs[i].str);
            regs[i] = regs[--nregs];
        } else {
            i++;
        }
    }
    pthread_mutex_unlock(&lock);
}

EXPORT uint16_t phhalHw_SetConfig(void *pDataParams, uint16_t wConfig, uint16_t wValue)
{
    if (!pDataParams)
        return ST(COMP_HAL, ERR_INVALID_PARAMETER);
    stub_regs_set(pDataParams, wConfig, wValue);
    return 0;
}

EXPORT uint16_t phhalHw_GetConfig(void *pDataParams, uint16_t wConfig, uint16_t *pValue)
{
    if (!pDataParams || !pValue)
        return ST(COMP_HAL, ERR_INVALID_PARAMETER);
    *pValue = stub_regs_get(pDataParams, wConfig);
    return 0;
}
