/*
 * Stands in for the engine's scanner library AuBKComDll.dll, which can't be had: the exports the
 * managed side calls (NativeMethods, BkComDll), with their marshalled signatures. ScanFile really
 * reads the file: it detects the standard EICAR test file (the 68-character test string at the
 * start of a file of at most 128 bytes, followed only by white space) and passes everything else.
 * The other calls keep plain state in memory: sign-in, debug logging, USB settings and trusted
 * drives, the self-protection lists.
 */
#include <errno.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include "avengine.h"

#define EXPORT __attribute__((visibility("default")))
#define MAX_WHITELIST 64
#define MAX_ENTRIES 256

/* ScanInitializeStatus / ScanDeInitializeStatus */
enum { INIT_SUCCESS = 0, INIT_ALREADY_LOADED = 2 };
enum { DEINIT_SUCCESS = 0, DEINIT_NOT_LOADED = 3 };

/* USBMonitorStatus */
enum { USB_SUCCESS = 0, USB_DELEGATE_FAILED = 3, USB_ALREADY_RUNNING = 4, USB_ALREADY_STOPPED = 5 };

/* RansomwareDetectionType */
enum { RANSOM_UNDETECTED = 0, RANSOM_NOT_INITIALIZED = 4 };

static const char EicarSignature[] = "X5O!P%@AP[4\\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";
#define EICAR_LENGTH 68
#define EICAR_MAX_FILE 128

typedef struct
{
    ConfigEntries items[MAX_ENTRIES];
    int count;
} EntryList;

static pthread_mutex_t Lock = PTHREAD_MUTEX_INITIALIZER;
static int ScannerInitialized;
static int RansomScannerInitialized;
static int LoggedIn;
static int DebugLogging;
static int SelfProtection;
static USBManagerData UsbSettings;
static USBDeviceData UsbWhitelist[MAX_WHITELIST];
static int UsbWhitelistCount;
static USBScanCallback UsbCallback;
static EntryList ProtectedPaths, ProtectedProcessPaths, TrustedDirPaths, ProtectedRegistries, TrustedProcessPaths;
static uint32_t ProtectedProcessIds[MAX_ENTRIES];
static int ProtectedProcessIdCount;

static int IsWhiteSpace(unsigned char c)
{
    return c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == 0x1A;
}

static int IsEicar(const unsigned char *bytes, size_t length)
{
    if (length < EICAR_LENGTH || length > EICAR_MAX_FILE || memcmp(bytes, EicarSignature, EICAR_LENGTH) != 0)
        return 0;
    for (size_t i = EICAR_LENGTH; i < length; i++)
        if (!IsWhiteSpace(bytes[i]))
            return 0;
    return 1;
}

EXPORT int32_t InitializeScanner(void)
{
    pthread_mutex_lock(&Lock);
    int32_t result = ScannerInitialized ? INIT_ALREADY_LOADED : INIT_SUCCESS;
    ScannerInitialized = 1;
    pthread_mutex_unlock(&Lock);
    return result;
}

EXPORT int32_t DeinitializeScanner(void)
{
    pthread_mutex_lock(&Lock);
    int32_t result = ScannerInitialized ? DEINIT_SUCCESS : DEINIT_NOT_LOADED;
    ScannerInitialized = 0;
    pthread_mutex_unlock(&Lock);
    return result;
}

EXPORT BOOL32 InitializeRansomScanner(void)
{
    RansomScannerInitialized = 1;
    return 1;
}

EXPORT BOOL32 DeInitializeRansomScanner(void)
{
    BOOL32 wasInitialized = RansomScannerInitialized;
    RansomScannerInitialized = 0;
    return wasInitialized;
}

EXPORT BOOL32 Login(void)
{
    LoggedIn = 1;
    return 1;
}

EXPORT BOOL32 LogOut(void)
{
    LoggedIn = 0;
    return 1;
}

/* No Security Center here, so the product is never registered with it. */
EXPORT BOOL32 GetProductRegStatus(ProductState *state)
{
    if (!state)
        return 0;
    state->IsLoggedIn = LoggedIn;
    state->IsWscRegistered = 0;
    return 1;
}

EXPORT int32_t ScanFile(ScanInfo info, ScanFileStatusCallback callback, int32_t *scanState)
{
    if (!ScannerInitialized)
        return SCAN_DLL_NOT_LOADED;
    if (!callback)
        return SCAN_NO_CALLBACK;
    if (scanState && *scanState == SCAN_STATE_ABORT)
        return SCAN_CANCELLED;

    char *path = av_wtoutf8(info.Path);
    if (!path)
        return SCAN_FAILED;

    struct stat st;
    FILE *file = NULL;
    int32_t result = SCAN_SUCCESS;
    if (stat(path, &st) != 0 || S_ISDIR(st.st_mode))
        result = errno == EACCES ? SCAN_NO_ACCESS : SCAN_FILE_NOT_FOUND;
    else if (!(file = fopen(path, "rb")))
        result = errno == EACCES ? SCAN_NO_ACCESS : errno == ENOENT ? SCAN_FILE_NOT_FOUND : SCAN_FAILED;

    if (file)
    {
        unsigned char bytes[EICAR_MAX_FILE + 1];
        size_t length = fread(bytes, 1, sizeof bytes, file);
        if (ferror(file))
            result = SCAN_FAILED;
        else if (scanState && *scanState == SCAN_STATE_ABORT)
            result = SCAN_CANCELLED;
        else if (IsEicar(bytes, length))
        {
            ScanFileStatus status;
            char md5[33];
            memset(&status, 0, sizeof status);
            av_wcopy(status.FilePath, AV_PATH, info.Path);
            av_wfromutf8(status.MalwareName, AV_PATH, "Eicar-Test-Signature");
            status.IsMalware = 1;
            status.DetectionSource = DETECTION_EICAR;
            av_md5_hex(bytes, length, md5);
            av_wfromutf8(status.MD5Hash, 33, md5);
            status.FileType = FILE_TYPE_NON_PE;
            callback(status);
        }
        fclose(file);
    }

    free(path);
    return result;
}

/* No behaviour monitor here: a process is never found to be ransomware. */
EXPORT int32_t CheckForRansomware(const wchar16 *processPath, const wchar16 *filePath, ScanFileStatus *status)
{
    (void)processPath;
    if (status)
    {
        memset(status, 0, sizeof *status);
        av_wcopy(status->FilePath, AV_PATH, filePath);
    }
    return RansomScannerInitialized ? RANSOM_UNDETECTED : RANSOM_NOT_INITIALIZED;
}

EXPORT BOOL32 EnableDebugLogging(void)
{
    DebugLogging = 1;
    return 1;
}

EXPORT BOOL32 DisableDebugLogging(void)
{
    DebugLogging = 0;
    return 1;
}

EXPORT BOOL32 IsDebugLoggingEnabled(void)
{
    return DebugLogging;
}

/* USB monitoring: no USB drives are attached here, so the callback is kept but never called. */
EXPORT int32_t StartUSBMonitoring(USBScanCallback callback)
{
    if (!callback)
        return USB_DELEGATE_FAILED;
    pthread_mutex_lock(&Lock);
    int32_t result = UsbCallback ? USB_ALREADY_RUNNING : USB_SUCCESS;
    UsbCallback = callback;
    pthread_mutex_unlock(&Lock);
    return result;
}

EXPORT int32_t StopUSBMonitoring(void)
{
    pthread_mutex_lock(&Lock);
    int32_t result = UsbCallback ? USB_SUCCESS : USB_ALREADY_STOPPED;
    UsbCallback = NULL;
    pthread_mutex_unlock(&Lock);
    return result;
}

EXPORT void GetUSBSettings(USBManagerData *settings)
{
    if (settings)
        *settings = UsbSettings;
}

EXPORT void SetUSBSettings(USBManagerData *settings)
{
    if (settings)
        UsbSettings = *settings;
}

EXPORT int32_t GetAttachedUSBCount(void)
{
    return 0;
}

EXPORT void GetUSBAttachedList(USBDeviceData *devices, int32_t size)
{
    (void)devices;
    (void)size;
}

static int FindWhitelisted(const USBDeviceData *device)
{
    for (int i = 0; i < UsbWhitelistCount; i++)
        if (av_wequal(UsbWhitelist[i].USBSerialNumber, device->USBSerialNumber) && av_wequal(UsbWhitelist[i].USBDrive, device->USBDrive))
            return i;
    return -1;
}

/* The name is what the user calls the drive; the list keeps the drive and its serial number. */
EXPORT int32_t WhiteListUSB(USBDeviceData *device, const wchar16 *name)
{
    (void)name;
    if (!device)
        return 0;
    pthread_mutex_lock(&Lock);
    int32_t result = 1;
    if (FindWhitelisted(device) < 0)
    {
        if (UsbWhitelistCount < MAX_WHITELIST)
            UsbWhitelist[UsbWhitelistCount++] = *device;
        else
            result = 0;
    }
    pthread_mutex_unlock(&Lock);
    return result;
}

EXPORT int32_t GetUSBWhiteListDataCnt(void)
{
    return UsbWhitelistCount;
}

EXPORT int32_t GetUSBWhiteListData(USBDeviceData *devices, int32_t count)
{
    pthread_mutex_lock(&Lock);
    int32_t copied = count < UsbWhitelistCount ? count : UsbWhitelistCount;
    if (devices && copied > 0)
        memcpy(devices, UsbWhitelist, (size_t)copied * sizeof *devices);
    pthread_mutex_unlock(&Lock);
    return copied;
}

EXPORT int32_t DeleteUSBWhiteListData(USBDeviceData *devices, int32_t count)
{
    int32_t removed = 0;
    pthread_mutex_lock(&Lock);
    for (int32_t i = 0; devices && i < count; i++)
    {
        int index = FindWhitelisted(&devices[i]);
        if (index >= 0)
        {
            UsbWhitelist[index] = UsbWhitelist[--UsbWhitelistCount];
            removed++;
        }
    }
    pthread_mutex_unlock(&Lock);
    return removed;
}

static BOOL32 SetList(EntryList *list, const ConfigEntries *entries, int32_t count)
{
    if (count < 0 || count > MAX_ENTRIES || (count > 0 && !entries))
        return 0;
    pthread_mutex_lock(&Lock);
    if (count > 0)
        memcpy(list->items, entries, (size_t)count * sizeof *entries);
    list->count = count;
    pthread_mutex_unlock(&Lock);
    return 1;
}

static BOOL32 ClearList(EntryList *list)
{
    pthread_mutex_lock(&Lock);
    list->count = 0;
    pthread_mutex_unlock(&Lock);
    return 1;
}

EXPORT BOOL32 SetProtectPaths(ConfigEntries *paths, int32_t count) { return SetList(&ProtectedPaths, paths, count); }
EXPORT BOOL32 SetProtectProcessPaths(ConfigEntries *paths, int32_t count) { return SetList(&ProtectedProcessPaths, paths, count); }
EXPORT BOOL32 SetTrustedDirPaths(ConfigEntries *paths, int32_t count) { return SetList(&TrustedDirPaths, paths, count); }
EXPORT BOOL32 SetProtectRegistries(ConfigEntries *paths, int32_t count) { return SetList(&ProtectedRegistries, paths, count); }
EXPORT BOOL32 SetTrustedProcessPaths(ConfigEntries *paths, int32_t count) { return SetList(&TrustedProcessPaths, paths, count); }
EXPORT BOOL32 ClearProtectedList(void) { return ClearList(&ProtectedPaths); }
EXPORT BOOL32 ClearProtectedRegistryList(void) { return ClearList(&ProtectedRegistries); }
EXPORT BOOL32 ClearProtectedProcessList(void) { return ClearList(&ProtectedProcessPaths); }
EXPORT BOOL32 ClearTrustedProcessPaths(void) { return ClearList(&TrustedProcessPaths); }

EXPORT BOOL32 SetProtectProcessIDs(uint32_t *ids, int32_t count)
{
    if (count < 0 || count > MAX_ENTRIES || (count > 0 && !ids))
        return 0;
    pthread_mutex_lock(&Lock);
    if (count > 0)
        memcpy(ProtectedProcessIds, ids, (size_t)count * sizeof *ids);
    ProtectedProcessIdCount = count;
    pthread_mutex_unlock(&Lock);
    return 1;
}

EXPORT BOOL32 EnableSelfProtection(void)
{
    SelfProtection = 1;
    return 1;
}

EXPORT BOOL32 DisableSelfProtection(void)
{
    SelfProtection = 0;
    return 1;
}
