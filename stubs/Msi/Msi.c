/*
 * Stand-in (stubs/) for the Windows Installer library msi.dll, which this machine does not have.
 * It exports the one function that Core.Configuration's ConfigurationService imports, under the name the Linux loader
 * looks up (no W suffix is probed there; CharSet.Unicode: UTF-16 strings),
 * and answers as Windows Installer does on a machine where no product is installed through it:
 * MsiEnumRelatedProducts finds no product for any upgrade code and returns ERROR_NO_MORE_ITEMS,
 * so the IoT client version reads as empty.
 */
#include <stdint.h>

typedef uint16_t WCHAR;

#define EXPORT __attribute__((visibility("default")))
#define ERROR_INVALID_PARAMETER 87u
#define ERROR_NO_MORE_ITEMS 259u

EXPORT uint32_t MsiEnumRelatedProducts(const WCHAR *upgradeCode, uint32_t reserved, uint32_t productIndex, WCHAR *productBuffer)
{
    (void)productIndex;
    if (upgradeCode == 0 || reserved != 0 || productBuffer == 0)
    {
        return ERROR_INVALID_PARAMETER;
    }

    return ERROR_NO_MORE_ITEMS;
}
