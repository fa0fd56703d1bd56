/*
 * Stands in for the antivirus engine's native libraries (AuBKComDll.dll, AuLiveUpdateDLL.dll and
 * the on-access driver's Calvotor.Sdk.OnAccess.DriverCommunication.dll), which can't be had: the
 * structures the managed side (071, Communication/NativeMethods.cs) marshals, field for field.
 * Strings are UTF-16 (the managed side marshals CharSet.Unicode), booleans are 4-byte BOOLs.
 */
#ifndef AVENGINE_H
#define AVENGINE_H

#include <stdint.h>

typedef uint16_t wchar16;
typedef int32_t BOOL32;

#define AV_PATH 260

/* ScanFileResult */
enum { SCAN_SUCCESS = 0, SCAN_FILE_NOT_FOUND = 1, SCAN_NO_ACCESS = 2, SCAN_DLL_NOT_LOADED = 3,
       SCAN_FAILED = 5, SCAN_CANCELLED = 6, SCAN_NO_CALLBACK = 7 };

/* ScanState, written by the managed side while a scan runs */
enum { SCAN_STATE_NONE = 0, SCAN_STATE_ABORT = 1 };

/* ScanDetectionSource */
enum { DETECTION_NONE = 0, DETECTION_EICAR = 1 };

/* ScanFileType */
enum { FILE_TYPE_UNKNOWN = 0, FILE_TYPE_PE = 1, FILE_TYPE_NON_PE = 2 };

typedef struct
{
    int32_t ScannerType;
    const wchar16 *Path;
    int32_t ScannerCallType;
} ScanInfo;

typedef struct
{
    wchar16 FilePath[AV_PATH];
    wchar16 MalwareName[AV_PATH];
    BOOL32 IsMalware;
    BOOL32 IsOnlineScanRequired;
    int32_t DetectionSource;
    wchar16 MD5Hash[33];
    wchar16 PEHash[65];
    BOOL32 IsDetectionUnsafe;
    BOOL32 IsScopeCancellable;
    int32_t FileType;
    wchar16 UnpackerType[64];
} ScanFileStatus;

typedef struct
{
    int32_t IsLoggedIn;
    int32_t IsWscRegistered;
} ProductState;

typedef struct
{
    int32_t ScanRemovable;
    int32_t AutoManualScan;
    int32_t TotalBlock;
    int32_t AutoRunINFBlock;
    int32_t ReadBlock;
    int32_t WriteBlock;
    int32_t ExecuteBlock;
    int32_t USBWhiteList;
    int32_t ActivityLog;
} USBManagerData;

typedef struct
{
    wchar16 USBDrive[AV_PATH];
    wchar16 USBSerialNumber[AV_PATH];
} USBDeviceData;

typedef struct
{
    int32_t USBAction;
    wchar16 Drive[AV_PATH];
} USBScanActionData;

typedef struct
{
    wchar16 Path[AV_PATH];
} ConfigEntries;

typedef struct
{
    int32_t SuccessError;
    int32_t UpdateStatus;
    wchar16 Message[AV_PATH];
} LiveUpdateStatusData;

typedef struct
{
    uint32_t Internet;
} LiveUpdateOption;

typedef struct
{
    wchar16 LastLiveUpdateDate[AV_PATH];
} LiveUpdateInfo;

typedef struct
{
    wchar16 FileName[AV_PATH];
    wchar16 ProcessName[AV_PATH];
    uint32_t ProcessID;
    uint32_t CallType;
} RealtimeNotification;

typedef void (*ScanFileStatusCallback)(ScanFileStatus status);
typedef void (*USBScanCallback)(USBScanActionData data);
typedef void (*LiveUpdateStatusCallback)(LiveUpdateStatusData data);
typedef int32_t (*RealtimeScanCallback)(RealtimeNotification notification);
typedef void (*DriverLogCallback)(int32_t level, const wchar16 *message);

/* UTF-16 helpers (avstrings.c) */
size_t av_wlen(const wchar16 *s);
void av_wcopy(wchar16 *dst, size_t size, const wchar16 *src);
void av_wfromutf8(wchar16 *dst, size_t size, const char *src);
char *av_wtoutf8(const wchar16 *src);
int av_wequal(const wchar16 *a, const wchar16 *b);

/* MD5 of a buffer as 32 lowercase hex digits and a terminating NUL (md5.c) */
void av_md5_hex(const unsigned char *data, size_t length, char out[33]);

#endif
