/*
 * The simulated driver's display features that the code sets and reads back through the legacy
 * escapes: the hue/saturation colour matrix (COM_ESC_GET_SET_CSC_COEFFICIENTS, matrix type 0) and
 * the YCbCr colour-space preference (COM_ESC_GET_SET_COLORSPACE). A set keeps what it sends, per
 * display, in the registry file under the adapter's driver key (Display\<display id>), so another
 * process reads it back; a get answers with it, or with the panel's defaults (identity matrix,
 * RGB output, YCbCr supported but not preferred) while nothing is set.
 */
#include "host.h"
#include <stdio.h>
#include <string.h>

#define COM_ESC_GET_SET_COLORSPACE 17
#define COM_ESC_GET_SET_CSC_COEFFICIENTS 18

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

static void display_key(char *key, size_t n, int32_t displayId)
{
    snprintf(key, n, DRIVER_KEY "%s\\Display\\%d", sim_devices[SIM_DEV_ADAPTER].driver, displayId);
}

/* Answers a legacy display escape this file keeps; returns 0 for the others. */
int display_features_answer(uint32_t minor, uint8_t *args, uint32_t n)
{
    char key[512];
    if (minor == COM_ESC_GET_SET_CSC_COEFFICIENTS && n >= sizeof(CscArgs))
    {
        CscArgs *a = (CscArgs *)args;
        if (a->matrixType != 0)
            return 0;
        display_key(key, sizeof key, a->displayId);
        size_t kept = sizeof a->coefficients + sizeof a->cscMode;
        if (a->opType == 2)
            reg_set(key, "HueSaturationMatrix", REG_BINARY, a->coefficients, (DWORD)kept);
        else
        {
            DWORD type, len = (DWORD)kept;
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
        display_key(key, sizeof key, a->displayId);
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
