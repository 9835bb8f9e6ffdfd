/*
 * The graphics control library ControlLib: one device adapter (the simulated one, with its LUID
 * and PCI ids) with one display output, its video-processing features and the power optimisations
 * its panel supports (FBC, PSR, DPST, LACE). Every video feature starts at
 * the default its capability reports; a set value is kept in the registry under the adapter's
 * driver key (VideoProcessing\<feature>) and is what later gets answer. Fields are written only
 * within the Size the caller gives, so a caller's shorter struct is never overrun.
 */
#define _GNU_SOURCE
#include "host.h"
#include <stdio.h>
#include <string.h>

/* the result codes of the binding's ctl_result_t */
#define CTL_RESULT_SUCCESS 0
#define CTL_RESULT_ERROR_INVALID_ARGUMENT 2
#define CTL_RESULT_ERROR_INVALID_NULL_POINTER 3
#define CTL_RESULT_ERROR_INVALID_SIZE 4
#define CTL_RESULT_ERROR_NOT_IMPLEMENTED 5
#define TYPE_BOOL 0
#define TYPE_UINT32 3
#define TYPE_CUSTOM 5

typedef struct { uint32_t Size; uint8_t Version; uint32_t AppVersion, flags, SupportedVersion; GUID ApplicationUID; } InitArgs;
typedef struct
{
    uint32_t Size;
    uint8_t Version;
    void *pDeviceID;
    uint32_t device_id_size, device_type, supported_subfunction_flags;
    uint64_t driver_version, firmware_major, firmware_minor, firmware_build;
    uint32_t pci_vendor_id, pci_device_id, rev_id, num_eus_per_sub_slice, num_sub_slices_per_slice, num_slices;
    char name[100];
    uint32_t graphics_adapter_properties, Frequency;
    uint16_t pci_subsys_id, pci_subsys_vendor_id;
    uint8_t bus, device, function;
    uint8_t reserved[112];
} AdapterProperties;
typedef union { uint8_t bytes[20]; uint64_t align; } PropertyInfo;  /* ctl_property_info_t */
typedef union { uint8_t bytes[8]; uint32_t align; } Property;        /* ctl_property_t */
typedef struct { uint32_t Size; uint8_t Version; uint32_t FeatureType, ValueType; PropertyInfo Value; int32_t CustomValueSize; void *pCustomValue; } FeatureDetails;
typedef struct { uint32_t Size; uint8_t Version; uint32_t NumSupportedFeatures; uint8_t *pFeatureDetails; } FeatureCaps;
typedef struct
{
    uint32_t Size;
    uint8_t Version;
    uint32_t FeatureType;
    char *ApplicationName;
    int8_t ApplicationNameLength;
    uint8_t bSet;
    uint32_t ValueType;
    Property Value;
    int32_t CustomValueSize;
    void *pCustomValue;
} FeatureGetSet;
typedef struct { uint8_t DefaultEnable; uint32_t min, max, step, dflt; } UintInfo;      /* ctl_property_info_uint_t */
typedef struct { uint8_t DefaultEnable; float min, max, step, dflt; } FloatInfo;        /* ctl_property_info_float_t */
typedef struct { UintInfo main; uint8_t supported; uint8_t defaultState; uint32_t reserved[16]; } PairInfo; /* noise reduction, contrast enhancement */
typedef struct { uint8_t Enable; uint32_t Value; } UintValue;
typedef struct { UintValue main; uint8_t other; uint32_t reserved[16]; } PairValue;
typedef struct { uint8_t defaultEnable; FloatInfo brightness, contrast, hue, saturation; } SccInfo;
typedef struct { uint8_t enable; float brightness, contrast, hue, saturation; } SccValue;
typedef struct { uint8_t defaultEnable; UintInfo colors[6]; } TccInfo;
typedef struct { uint8_t enable; uint32_t colors[6]; } TccValue;

#define FITS(p, field) ((p)->Size >= offsetof(__typeof__(*(p)), field) + sizeof((p)->field))

static char api, adapter, output;

EXPORT uint32_t ctlInit(InitArgs *args, void **phAPIHandle)
{
    if (!args || !phAPIHandle)
        return CTL_RESULT_ERROR_INVALID_NULL_POINTER;
    if (FITS(args, SupportedVersion))
        args->SupportedVersion = (1u << 16) | 1u;
    *phAPIHandle = &api;
    return CTL_RESULT_SUCCESS;
}

EXPORT uint32_t ctlClose(void *hAPIHandle)
{
    return hAPIHandle == &api ? CTL_RESULT_SUCCESS : CTL_RESULT_ERROR_INVALID_ARGUMENT;
}

static uint32_t one_handle(uint32_t *pCount, void **out, void *handle)
{
    if (!pCount)
        return CTL_RESULT_ERROR_INVALID_NULL_POINTER;
    if (*pCount && out)
        out[0] = handle;
    *pCount = 1;
    return CTL_RESULT_SUCCESS;
}

EXPORT uint32_t ctlEnumerateDevices(void *hAPIHandle, uint32_t *pCount, void **phDevices)
{
    return hAPIHandle != &api ? CTL_RESULT_ERROR_INVALID_ARGUMENT : one_handle(pCount, phDevices, &adapter);
}

EXPORT uint32_t ctlEnumerateDisplayOutputs(void *hDeviceAdapter, uint32_t *pCount, void **phDisplayOutputs)
{
    return hDeviceAdapter != &adapter ? CTL_RESULT_ERROR_INVALID_ARGUMENT : one_handle(pCount, phDisplayOutputs, &output);
}

EXPORT uint32_t ctlGetDeviceProperties(void *hDeviceAdapter, AdapterProperties *p)
{
    if (hDeviceAdapter != &adapter)
        return CTL_RESULT_ERROR_INVALID_ARGUMENT;
    if (!p)
        return CTL_RESULT_ERROR_INVALID_NULL_POINTER;
    if (!FITS(p, device_type))
        return CTL_RESULT_ERROR_INVALID_SIZE;
    if (p->pDeviceID && p->device_id_size >= sizeof(LUID))
        memcpy(p->pDeviceID, &sim_luid, sizeof(LUID));
    p->device_type = 1; /* graphics */
    unsigned v[4] = { 0 };
    sscanf(SIM_DRIVER_VERSION, "%u.%u.%u.%u", &v[0], &v[1], &v[2], &v[3]);
    AdapterProperties full = {
        .supported_subfunction_flags = 7, /* display, 3D, media */
        .driver_version = (uint64_t)v[0] << 48 | (uint64_t)v[1] << 32 | (uint64_t)v[2] << 16 | v[3],
        .pci_vendor_id = SIM_VENDOR_ID, .pci_device_id = SIM_DEVICE_ID, .rev_id = SIM_REVISION,
        .num_eus_per_sub_slice = SIM_EUS_PER_SUBSLICE, .num_sub_slices_per_slice = SIM_SUBSLICES_PER_SLICE, .num_slices = SIM_SLICES,
        .name = SIM_ADAPTER_NAME, .graphics_adapter_properties = 1 /* integrated */, .Frequency = SIM_MAX_MHZ,
        .pci_subsys_id = SIM_SUBSYS >> 16, .pci_subsys_vendor_id = SIM_SUBSYS & 0xFFFF, .bus = 0, .device = 2, .function = 0,
    };
    size_t from = offsetof(AdapterProperties, supported_subfunction_flags);
    size_t to = p->Size < offsetof(AdapterProperties, reserved) ? p->Size : offsetof(AdapterProperties, reserved);
    if (to > from)
        memcpy((char *)p + from, (char *)&full + from, to - from);
    return CTL_RESULT_SUCCESS;
}

/* ---- video processing ---- */

typedef struct { uint32_t type, value_type, custom_size, info_size; } Feature;
static const Feature features[] = {
    { 0, TYPE_BOOL, 0, 0 },                                        /* film mode detection */
    { 1, TYPE_CUSTOM, sizeof(PairValue), sizeof(PairInfo) },       /* noise reduction */
    { 2, TYPE_UINT32, 0, 0 },                                      /* sharpness */
    { 3, TYPE_CUSTOM, sizeof(PairValue), sizeof(PairInfo) },       /* adaptive contrast enhancement */
    { 5, TYPE_CUSTOM, sizeof(SccValue), sizeof(SccInfo) },         /* standard color correction */
    { 6, TYPE_CUSTOM, sizeof(TccValue), sizeof(TccInfo) },         /* total color correction */
    { 7, TYPE_UINT32, 0, 0 },                                      /* skin tone enhancement */
};
static const UintInfo level = { 0, 0, 100, 1, 50 }, color = { 0, 0, 255, 1, 128 };

static const Feature *feature(uint32_t type)
{
    for (size_t i = 0; i < sizeof features / sizeof features[0]; i++)
        if (features[i].type == type)
            return &features[i];
    return NULL;
}

/* what the capability reports: the range of a value, the defaults of a custom one */
static void feature_info(const Feature *f, PropertyInfo *value, void *custom)
{
    memset(value, 0, sizeof *value);
    if (f->value_type == TYPE_UINT32)
        memcpy(value, &level, sizeof level);
    if (!custom)
        return;
    memset(custom, 0, f->info_size);
    if (f->custom_size == sizeof(PairValue))
        ((PairInfo *)custom)->main = level, ((PairInfo *)custom)->supported = 1;
    else if (f->type == 5)
        *(SccInfo *)custom = (SccInfo){ 0, { 0, -100, 100, 1, 0 }, { 0, 0, 2, 0.01f, 1 }, { 0, -180, 180, 1, 0 }, { 0, 0, 2, 0.01f, 1 } };
    else if (f->type == 6)
        for (int i = 0; i < 6; i++)
            ((TccInfo *)custom)->colors[i] = color;
}

/* the current value: the one last set, else the defaults of the capability */
static void feature_value(const Feature *f, Property *value, void *custom)
{
    char key[256];
    sim_adapter_key(key, sizeof key, "VideoProcessing\\%u", f->type);
    DWORD type, len = sizeof *value;
    if (reg_get(key, "Value", &type, value, &len) != ERROR_SUCCESS)
    {
        memset(value, 0, sizeof *value);
        if (f->value_type == TYPE_UINT32)
            ((UintValue *)value)->Value = level.dflt;
    }
    len = f->custom_size;
    if (custom && reg_get(key, "Custom", &type, custom, &len) != ERROR_SUCCESS)
    {
        memset(custom, 0, f->custom_size);
        if (f->custom_size == sizeof(PairValue))
            ((PairValue *)custom)->main.Value = level.dflt;
        else if (f->type == 5)
            ((SccValue *)custom)->contrast = ((SccValue *)custom)->saturation = 1;
        else if (f->type == 6)
            for (int i = 0; i < 6; i++)
                ((TccValue *)custom)->colors[i] = color.dflt;
    }
}

EXPORT uint32_t ctlGetSupportedVideoProcessingCapabilities(void *hDeviceAdapter, FeatureCaps *caps)
{
    if (hDeviceAdapter != &adapter)
        return CTL_RESULT_ERROR_INVALID_ARGUMENT;
    if (!caps)
        return CTL_RESULT_ERROR_INVALID_NULL_POINTER;
    if (!FITS(caps, pFeatureDetails))
        return CTL_RESULT_ERROR_INVALID_SIZE;
    if (!caps->NumSupportedFeatures || !caps->pFeatureDetails)
    {
        caps->NumSupportedFeatures = sizeof features / sizeof features[0];
        return CTL_RESULT_SUCCESS;
    }
    uint32_t stride = ((FeatureDetails *)caps->pFeatureDetails)->Size;
    if (stride < offsetof(FeatureDetails, pCustomValue) + sizeof(void *))
        return CTL_RESULT_ERROR_INVALID_SIZE;
    for (uint32_t i = 0; i < caps->NumSupportedFeatures; i++)
    {
        FeatureDetails *d = (FeatureDetails *)(caps->pFeatureDetails + (size_t)i * stride);
        const Feature *f = feature(d->FeatureType);
        if (!f)
            return CTL_RESULT_ERROR_NOT_IMPLEMENTED;
        d->ValueType = f->value_type;
        int custom = f->info_size && d->pCustomValue && d->CustomValueSize >= (int32_t)f->info_size;
        feature_info(f, &d->Value, custom ? d->pCustomValue : NULL);
    }
    return CTL_RESULT_SUCCESS;
}

EXPORT uint32_t ctlGetSetVideoProcessingFeature(void *hDeviceAdapter, FeatureGetSet *p)
{
    if (hDeviceAdapter != &adapter)
        return CTL_RESULT_ERROR_INVALID_ARGUMENT;
    if (!p)
        return CTL_RESULT_ERROR_INVALID_NULL_POINTER;
    if (!FITS(p, pCustomValue))
        return CTL_RESULT_ERROR_INVALID_SIZE;
    const Feature *f = feature(p->FeatureType);
    if (!f)
        return CTL_RESULT_ERROR_NOT_IMPLEMENTED;
    if (p->ValueType != f->value_type)
        return CTL_RESULT_ERROR_INVALID_ARGUMENT;
    if (f->custom_size && !p->pCustomValue)
        return CTL_RESULT_ERROR_INVALID_NULL_POINTER;
    if (f->custom_size && p->CustomValueSize < (int32_t)f->custom_size)
        return CTL_RESULT_ERROR_INVALID_SIZE;
    if (!p->bSet)
    {
        feature_value(f, &p->Value, f->custom_size ? p->pCustomValue : NULL);
        return CTL_RESULT_SUCCESS;
    }
    char key[256];
    sim_adapter_key(key, sizeof key, "VideoProcessing\\%u", f->type);
    reg_set(key, "Value", REG_BINARY, &p->Value, sizeof p->Value);
    if (f->custom_size)
        reg_set(key, "Custom", REG_BINARY, p->pCustomValue, f->custom_size);
    return CTL_RESULT_SUCCESS;
}

/* ---- power optimisation: the panel's features, as bits of SupportedFeatures ---- */

#define POWER_OPTIMIZATION_FBC (1u << 0)
#define POWER_OPTIMIZATION_PSR (1u << 1)
#define POWER_OPTIMIZATION_DPST (1u << 2)
#define POWER_OPTIMIZATION_LACE (1u << 3)
typedef struct { uint32_t Size; uint8_t Version; uint32_t SupportedFeatures; } PowerOptimizationCaps;

EXPORT uint32_t ctlGetPowerOptimizationCaps(void *hDisplayOutput, PowerOptimizationCaps *caps)
{
    if (hDisplayOutput != &output)
        return CTL_RESULT_ERROR_INVALID_ARGUMENT;
    if (!caps)
        return CTL_RESULT_ERROR_INVALID_NULL_POINTER;
    if (!FITS(caps, SupportedFeatures))
        return CTL_RESULT_ERROR_INVALID_SIZE;
    caps->SupportedFeatures = POWER_OPTIMIZATION_FBC | POWER_OPTIMIZATION_PSR | POWER_OPTIMIZATION_DPST | POWER_OPTIMIZATION_LACE;
    return CTL_RESULT_SUCCESS;
}
