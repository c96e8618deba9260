/* Stand-in for the NVIDIA driver's nvapi64.dll: reports one device, the CPU stand-in, with driver 536.12. */
#include <stdint.h>
#include <string.h>

static int32_t initialize(void)
{
    return 0;
}

static int32_t enum_physical_gpus(void *handles[64], int32_t *count)
{
    handles[0] = (void *)1;
    *count = 1;
    return 0;
}

static int32_t gpu_get_full_name(void *handle, char name[64])
{
    (void)handle;
    strcpy(name, "Cyclops CPU stand-in GPU");
    return 0;
}

static int32_t get_driver_and_branch_version(int32_t *version, char branch[64])
{
    *version = 53612;
    strcpy(branch, "stand-in");
    return 0;
}

void *nvapi_QueryInterface(uint32_t id)
{
    switch (id)
    {
    case 0x0150E828u: return (void *)initialize;
    case 0xE5AC921Fu: return (void *)enum_physical_gpus;
    case 0xCEEE8E9Fu: return (void *)gpu_get_full_name;
    case 0x2926AAADu: return (void *)get_driver_and_branch_version;
    default: return NULL;
    }
}
