/*
 * Stands in for Windows Installer's msi.dll, which Mono doesn't have: MsiGetProductInfoW, which the
 * managed side (MsiHelper.GetVersion) calls for an installed product's version. It reads the
 * product's install properties where Windows Installer keeps them,
 * HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\<packed
 * product code>\InstallProperties, in Mono's registry (a folder per key with lower-case names and
 * the values in values.xml, under $MONO_REGISTRY_PATH or /etc/mono/registry). The stand-in engine
 * setup (stubs/AvEngineSetup) writes them there.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "avengine.h"

#define EXPORT __attribute__((visibility("default")))

#define ERROR_SUCCESS 0
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MORE_DATA 234
#define ERROR_UNKNOWN_PRODUCT 1605
#define ERROR_UNKNOWN_PROPERTY 1608

#define PRODUCTS_KEY "LocalMachine/software/microsoft/windows/currentversion/installer/userdata/s-1-5-18/products"

/* The packed form of a product code: the first three groups reversed, each later byte's digits swapped. */
static int PackProductCode(const char *productCode, char packed[33])
{
    char hex[32];
    int n = 0;
    for (const char *p = productCode; *p && n <= 32; p++)
        if (isxdigit((unsigned char)*p))
            hex[n++] = (char)tolower((unsigned char)*p);
        else if (*p != '{' && *p != '}' && *p != '-')
            return 0;
    if (n != 32)
        return 0;
    for (int i = 0; i < 8; i++)
        packed[i] = hex[7 - i];
    for (int i = 0; i < 4; i++)
    {
        packed[8 + i] = hex[11 - i];
        packed[12 + i] = hex[15 - i];
    }
    for (int i = 16; i < 32; i += 2)
    {
        packed[i] = hex[i + 1];
        packed[i + 1] = hex[i];
    }
    packed[32] = 0;
    return 1;
}

/* The string value name of values.xml, or NULL; the caller frees it. */
static char *ReadValue(const char *file, const char *name)
{
    FILE *f = fopen(file, "rb");
    if (!f)
        return NULL;
    char *text = malloc(65536);
    size_t length = text ? fread(text, 1, 65535, f) : 0;
    fclose(f);
    if (!text)
        return NULL;
    text[length] = 0;

    char pattern[300];
    snprintf(pattern, sizeof pattern, "name=\"%s\"", name);
    char *found = strstr(text, pattern);
    char *start = found ? strchr(found, '>') : NULL;
    char *end = start ? strchr(start + 1, '<') : NULL;
    char *value = NULL;
    if (end)
    {
        value = malloc((size_t)(end - start));
        memcpy(value, start + 1, (size_t)(end - start - 1));
        value[end - start - 1] = 0;
    }
    free(text);
    return value;
}

EXPORT uint32_t MsiGetProductInfoW(const wchar16 *product, const wchar16 *property, wchar16 *value, uint32_t *length)
{
    if (!product || !property || (value && !length))
        return ERROR_INVALID_PARAMETER;

    char packed[33];
    char *productCode = av_wtoutf8(product);
    char *propertyName = av_wtoutf8(property);
    int valid = productCode && propertyName && PackProductCode(productCode, packed);
    free(productCode);
    if (!valid)
    {
        free(propertyName);
        return ERROR_INVALID_PARAMETER;
    }

    const char *root = getenv("MONO_REGISTRY_PATH");
    char folder[1024], file[1100];
    snprintf(folder, sizeof folder, "%s/" PRODUCTS_KEY "/%s/installproperties", root && *root ? root : "/etc/mono/registry", packed);
    snprintf(file, sizeof file, "%s/values.xml", folder);

    FILE *probe = fopen(file, "rb");
    if (!probe)
    {
        free(propertyName);
        return ERROR_UNKNOWN_PRODUCT;
    }
    fclose(probe);

    /* The installer's VersionString property is the DisplayVersion install property. */
    char *text = ReadValue(file, strcmp(propertyName, "VersionString") == 0 ? "DisplayVersion" : propertyName);
    free(propertyName);
    if (!text)
        return ERROR_UNKNOWN_PROPERTY;

    wchar16 wide[1024];
    av_wfromutf8(wide, 1024, text);
    free(text);
    uint32_t needed = (uint32_t)av_wlen(wide);
    uint32_t result = ERROR_SUCCESS;
    if (value)
    {
        if (*length <= needed)
            result = ERROR_MORE_DATA;
        else
            av_wcopy(value, *length, wide);
    }
    if (length)
        *length = needed;
    return result;
}
