/*
 * Stand-in (stubs/) for the native library Garlario.IoTClient.SoftwareSecurityModule.Native64,
 * which is not available on this machine. It exports the two functions that the
 * SoftwareSecurityModule's SoftwareSecurityNativeWrapper imports (CharSet.Unicode: UTF-16 buffers, 4-byte BOOL result)
 * and ALWAYS refuses: it writes an empty string and returns FALSE, so the security module throws
 * SoftwareSecurityException and the integrity check does not pass (the security gate stays in force).
 */
#include <stdint.h>

typedef int32_t BOOL;
typedef uint16_t WCHAR;

#define EXPORT __attribute__((visibility("default")))

static void clear(WCHAR *buffer, uint32_t size)
{
    if (buffer != 0 && size > 0)
    {
        buffer[0] = 0;
    }
}

EXPORT BOOL GetTokenW(WCHAR *buffer, uint32_t size)
{
    clear(buffer, size);
    return 0;
}

EXPORT BOOL GetAccessKeyW(WCHAR *key, WCHAR *buffer, uint32_t size)
{
    (void) key;
    clear(buffer, size);
    return 0;
}
