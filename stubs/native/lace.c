/*
 * The driver's LACE input: the power conservation escape with the ambient light (ALS) settings
 * operation. A set keeps the lux it carries, per adapter, as the DWORD "AmbientLightLux" under the
 * adapter's driver key in the registry file, so that another process sees what reached the
 * driver. The escape is the legacy interface's code 1 under the driver's versions, or the newer
 * interface's code 18, which callers of that interface send with the versions the driver reported.
 */
#include "host.h"
#include <stdio.h>
#include <string.h>

#define COM_ESC_POWER_CONSERVATION 1
#define DD_ESC_POWER_CONSERVATION 18
#define PWRCONS_OP_ALS_SETTINGS 1
#define PWRCONS_OPTYPE_SET 1

#pragma pack(push, 1)
typedef struct
{
    uint32_t oldVersion, operation, opType, pwrSrcType;
    union
    {
        uint8_t featureSettings[84]; /* PWRCONS_OP_FEATURE_SETTINGS_PARAM */
        struct { uint32_t alsOperation, lux; } als;
    } params;
} PowerConservation;
#pragma pack(pop)
_Static_assert(sizeof(PowerConservation) == 100, "COM_ESC_POWER_CONSERVATION_ARGS");

/* keeps the lux of an ALS settings set; returns whether the escape was one (the buffer stays as sent) */
int lace_answer(int legacy, uint32_t minor, uint8_t *args, uint32_t n)
{
    PowerConservation *p = (PowerConservation *)args;
    if ((minor != DD_ESC_POWER_CONSERVATION && !(legacy && minor == COM_ESC_POWER_CONSERVATION))
        || n != sizeof *p || p->operation != PWRCONS_OP_ALS_SETTINGS || p->opType != PWRCONS_OPTYPE_SET)
        return 0;
    char key[256];
    sim_adapter_key(key, sizeof key, NULL);
    reg_set_dword(key, "AmbientLightLux", p->params.als.lux);
    return 1;
}
