/* Stand-in for user32.dll's RegisterWindowMessage, which Mono lacks on Linux.
 * Windows gives every process the same id for the same name, in 0xC000-0xFFFF; here the id is
 * derived from the name itself (FNV-1a), so every process computes the same one. */
#include <stdint.h>

uint32_t RegisterWindowMessage(const char *lpString)
{
    uint32_t hash = 2166136261u;
    if (lpString == 0 || *lpString == 0)
        return 0;
    for (; *lpString; lpString++)
        hash = (hash ^ (unsigned char)*lpString) * 16777619u;
    return 0xC000u + hash % 0x4000u;
}
