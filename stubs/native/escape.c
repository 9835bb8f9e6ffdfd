/*
 * The driver side of D3DKMTEscape for the simulated adapter. The private data starts with the
 * escape header (reserved, escape version, file version, major code, minor code); the queries the
 * code needs on its main path are answered as this adapter, every other escape succeeds and
 * leaves the caller's buffer as it was sent.
 */
#include "host.h"
#include <stdio.h>
#include <string.h>

typedef struct { uint32_t reserved; uint16_t escapeVersion, fileVersion; uint32_t major, minor; } EscapeHeader;

#define COM_ESC_GET_EDID 200

void escape_answer(uint8_t *data, uint32_t size)
{
    if (size < sizeof(EscapeHeader))
        return;
    EscapeHeader *h = (EscapeHeader *)data;
    uint8_t *args = data + sizeof *h;
    uint32_t n = size - sizeof *h;
    if (h->major == 1 && h->minor == COM_ESC_GET_EDID && n >= 136)
    {
        /* int displayUid, uint block, byte edid[128]: the panel has one block */
        int32_t uid;
        uint32_t block;
        memcpy(&uid, args, 4);
        memcpy(&block, args + 4, 4);
        if (uid == SIM_TARGET_ID && block == 0)
            memcpy(args + 8, sim_edid, sizeof sim_edid);
    }
}
