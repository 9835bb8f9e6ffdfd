/*
 * The vulkan loader (vulkan-1-64.dll in the driver-store folder) with the simulated adapter as its
 * one physical device: creating an instance, enumerating devices, and the identification part of
 * the device properties (API and driver version, vendor and device id, type, name).
 */
#include "host.h"
#include <stdio.h>
#include <string.h>

#define VK_SUCCESS 0
#define VK_INCOMPLETE 5
#define VK_ERROR_INITIALIZATION_FAILED (-3)
#define VK_MAKE_VERSION(major, minor, patch) (((major) << 22) | ((minor) << 12) | (patch))

typedef struct
{
    uint32_t apiVersion, driverVersion, vendorID, deviceID, deviceType;
    char deviceName[256];
} DeviceIdentity; /* the head of VkPhysicalDeviceProperties */

static char instance, physical_device;

EXPORT int32_t vkCreateInstance(const void *pCreateInfo, const void *pAllocator, void **pInstance)
{
    (void)pAllocator;
    if (!pCreateInfo || !pInstance)
        return VK_ERROR_INITIALIZATION_FAILED;
    *pInstance = &instance;
    return VK_SUCCESS;
}

EXPORT int32_t vkEnumeratePhysicalDevices(void *inst, uint32_t *pPhysicalDeviceCount, void **pPhysicalDevices)
{
    if (inst != &instance || !pPhysicalDeviceCount)
        return VK_ERROR_INITIALIZATION_FAILED;
    if (!pPhysicalDevices)
    {
        *pPhysicalDeviceCount = 1;
        return VK_SUCCESS;
    }
    if (*pPhysicalDeviceCount == 0)
        return VK_INCOMPLETE;
    pPhysicalDevices[0] = &physical_device;
    *pPhysicalDeviceCount = 1;
    return VK_SUCCESS;
}

EXPORT void vkGetPhysicalDeviceProperties(void *physicalDevice, DeviceIdentity *p)
{
    if (physicalDevice != &physical_device || !p)
        return;
    unsigned v[4] = { 0 };
    sscanf(SIM_DRIVER_VERSION, "%u.%u.%u.%u", &v[0], &v[1], &v[2], &v[3]);
    p->apiVersion = VK_MAKE_VERSION(1, 2, 131);
    p->driverVersion = v[2] << 14 | v[3];
    p->vendorID = SIM_VENDOR_ID;
    p->deviceID = SIM_DEVICE_ID;
    p->deviceType = 1; /* integrated GPU */
    memset(p->deviceName, 0, sizeof p->deviceName);
    strcpy(p->deviceName, SIM_ADAPTER_NAME);
}
