/*
 * Driver state that the code sets through escapes and reads back, kept in the registry file under
 * the adapter's driver key so that another process reads it too:
 * - display features of the legacy display escapes, per display (Display\<display id>): the
 *   hue/saturation colour matrix (COM_ESC_GET_SET_CSC_COEFFICIENTS, matrix type 0) and the YCbCr
 *   colour-space preference (COM_ESC_GET_SET_COLORSPACE); until set, a get answers the panel's
 *   defaults (identity matrix, RGB output, YCbCr supported but not preferred);
 * - the DPTF parameters of the power-control escape (PC_ESCAPE_DPTF_HANDLER), per parameter code
 *   (DPTF\<code>): a read answers the value kept for the code, or the adapter's default; a write
 *   keeps its value, under the code that reads it ("SPL0" is read as "GPL0").
 * Any other escape is left to escape.c.
 */
#include "host.h"
#include <stdio.h>
#include <string.h>

#define COM_ESC_GET_SET_COLORSPACE 17
#define COM_ESC_GET_SET_CSC_COEFFICIENTS 18
#define DD_ESC_POWER_CONSERVATION 18
#define PC_ESCAPE_DPTF_HANDLER 34

#pragma pack(push, 1)
typedef struct
{
    uint32_t opType; /* 1 get, 2 set */
    int32_t displayId;
    uint32_t matrixType; /* 0: hue and saturation */
    uint8_t featureSupport, wideGamutSupport;
    float coefficients[9];
    uint32_t cscMode; /* 2: RGB to RGB */
} CscArgs;
typedef struct
{
    uint32_t opType; /* 1 get, 2 set, 3 set and keep */
    int32_t displayId;
    uint8_t enablePreference;
    uint32_t colorSpace; /* 1: YCbCr */
} ColorSpaceArgs;
#pragma pack(pop)
/* natural alignment, as the code lays these out */
typedef struct
{
    uint32_t size, checkSum, escapeCode, reserved; /* version-2 header */
    uint32_t operation, dataInSize, dataOutSize;
    uint64_t pDataIn, pDataOut;
} PowerControlArgs;
typedef struct { uint32_t operation, status, param1, param2, param3, param4, param5; uint64_t kpeData; } DptfData;
typedef struct { uint32_t type, bufferLength, dataLength; uint64_t pBuffer; } KpeData;

static int display_answer(uint32_t minor, uint8_t *args, uint32_t n)
{
    char key[512];
    if (minor == COM_ESC_GET_SET_CSC_COEFFICIENTS && n >= sizeof(CscArgs) && ((CscArgs *)args)->matrixType == 0)
    {
        CscArgs *a = (CscArgs *)args;
        sim_adapter_key(key, sizeof key, "Display\\%d", a->displayId);
        DWORD kept = sizeof a->coefficients + sizeof a->cscMode, type, len = kept;
        if (a->opType == 2)
            reg_set(key, "HueSaturationMatrix", REG_BINARY, a->coefficients, kept);
        else
        {
            if (reg_get(key, "HueSaturationMatrix", &type, a->coefficients, &len) != ERROR_SUCCESS || len != kept)
            {
                memset(a->coefficients, 0, sizeof a->coefficients);
                a->coefficients[0] = a->coefficients[4] = a->coefficients[8] = 1;
                a->cscMode = 2;
            }
            a->featureSupport = 1;
            a->wideGamutSupport = 0;
        }
        return 1;
    }
    if (minor == COM_ESC_GET_SET_COLORSPACE && n >= sizeof(ColorSpaceArgs))
    {
        ColorSpaceArgs *a = (ColorSpaceArgs *)args;
        sim_adapter_key(key, sizeof key, "Display\\%d", a->displayId);
        if (a->opType == 2 || a->opType == 3)
            reg_set_dword(key, "YCbCrPreference", a->enablePreference);
        else
        {
            a->enablePreference = (uint8_t)reg_get_dword(key, "YCbCrPreference", 0);
            a->colorSpace = 1;
        }
        return 1;
    }
    return 0;
}

/* the adapter's own values: its temperature now (°C, as sysman reports it), power limits 1 and 2
   and the peak limits (mW), the power limit 1 time window (s) */
static DWORD dptf_default(const char *code)
{
    static const struct { const char *code; DWORD value; } defaults[] = {
        { "GPL0", 15000 }, { "BPL0", 25000 }, { "GTAU", 28 }, { "PPA0", 30000 }, { "PPB0", 20000 },
    };
    if (!strcmp(code, "_TMP"))
        return (DWORD)(sim_gpu_temperature() + 0.5);
    for (size_t i = 0; i < sizeof defaults / sizeof defaults[0]; i++)
        if (!strcmp(defaults[i].code, code))
            return defaults[i].value;
    return 0;
}

static int dptf_answer(PowerControlArgs *a)
{
    if (a->dataInSize < sizeof(DptfData) || a->dataOutSize < sizeof(DptfData) || !a->pDataIn || !a->pDataOut)
        return 0;
    DptfData *in = (DptfData *)(uintptr_t)a->pDataIn, *out = (DptfData *)(uintptr_t)a->pDataOut;
    KpeData *inKpe = (KpeData *)(uintptr_t)in->kpeData, *outKpe = (KpeData *)(uintptr_t)out->kpeData;
    if (!inKpe || !outKpe || !inKpe->pBuffer || !outKpe->pBuffer || outKpe->bufferLength < sizeof(DWORD))
        return 0;
    char code[5], key[512];
    memcpy(code, &in->param1, 4);
    code[4] = 0;
    if (code[0] == 'S')
        code[0] = 'G';
    sim_adapter_key(key, sizeof key, "DPTF");
    DWORD value;
    if (in->operation & 1) /* write */
    {
        memcpy(&value, (void *)(uintptr_t)inKpe->pBuffer, sizeof value);
        reg_set_dword(key, code, value);
    }
    else
        value = reg_get_dword(key, code, dptf_default(code));
    memcpy((void *)(uintptr_t)outKpe->pBuffer, &value, sizeof value);
    outKpe->dataLength = sizeof value;
    out->operation = in->operation;
    out->status = 0;
    return 1;
}

/* Answers an escape whose state this file keeps; returns 0 for the others. */
int escape_state_answer(uint8_t *data, uint32_t size)
{
    PowerControlArgs *pc = (PowerControlArgs *)data;
    if (size == sizeof(PowerControlArgs) && pc->escapeCode == DD_ESC_POWER_CONSERVATION && pc->operation == PC_ESCAPE_DPTF_HANDLER)
        return dptf_answer(pc);
    EscapeHeader *h = (EscapeHeader *)data;
    if (size >= sizeof *h && h->major == 1 && h->escapeVersion == 2 && h->fileVersion == 1)
        return display_answer(h->minor, data + sizeof *h, size - (uint32_t)sizeof *h);
    return 0;
}
