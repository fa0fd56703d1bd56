/*
 * Stands in for the on-access driver's communication library
 * Calvotor.Sdk.OnAccess.DriverCommunication.dll, which can't be had: Initialize and Uninitialize as
 * OnAccessService calls them. There is no file system driver here, so file accesses reach the scan
 * callback through DriverRaiseNotification, which plays the driver seeing an access: it hands the
 * access to the registered callback on the caller's thread and returns the callback's answer.
 */
#include <pthread.h>
#include <string.h>
#include "avengine.h"

#define EXPORT __attribute__((visibility("default")))

/* Win32 error codes the managed side turns into a Win32Exception. */
#define ERROR_SUCCESS 0
#define ERROR_INVALID_PARAMETER 87
#define ERROR_BUSY 170
#define ERROR_NOT_READY 21

/* OnAccessService.LogLevel */
enum { LOG_INFO = 2 };

static pthread_mutex_t Lock = PTHREAD_MUTEX_INITIALIZER;
static RealtimeScanCallback ScanCallback;
static DriverLogCallback LogCallback;
static int32_t ThreadsCount;

static void Log(const char *message)
{
    wchar16 text[AV_PATH];
    if (LogCallback)
    {
        av_wfromutf8(text, AV_PATH, message);
        LogCallback(LOG_INFO, text);
    }
}

/* options is the number of notification threads the caller asks for. */
EXPORT int32_t Initialize(int32_t options, RealtimeScanCallback scanCallback, DriverLogCallback logCallback)
{
    if (!scanCallback || options <= 0)
        return ERROR_INVALID_PARAMETER;
    pthread_mutex_lock(&Lock);
    if (ScanCallback)
    {
        pthread_mutex_unlock(&Lock);
        return ERROR_BUSY;
    }
    ScanCallback = scanCallback;
    LogCallback = logCallback;
    ThreadsCount = options;
    pthread_mutex_unlock(&Lock);
    Log("Connected to the on-access driver");
    return ERROR_SUCCESS;
}

EXPORT int32_t Uninitialize(void)
{
    pthread_mutex_lock(&Lock);
    int32_t result = ScanCallback ? ERROR_SUCCESS : ERROR_NOT_READY;
    ScanCallback = NULL;
    pthread_mutex_unlock(&Lock);
    if (result == ERROR_SUCCESS)
        Log("Disconnected from the on-access driver");
    LogCallback = NULL;
    return result;
}

/*
 * An access to fileName by the process processName (processId) of the kind callType (TypeOfCall);
 * the answer is the callback's ScanResult, or -1 when nothing is connected.
 */
EXPORT int32_t DriverRaiseNotification(const wchar16 *fileName, const wchar16 *processName, uint32_t processId, uint32_t callType)
{
    RealtimeNotification notification;
    RealtimeScanCallback callback;
    pthread_mutex_lock(&Lock);
    callback = ScanCallback;
    pthread_mutex_unlock(&Lock);
    if (!callback)
        return -1;
    memset(&notification, 0, sizeof notification);
    av_wcopy(notification.FileName, AV_PATH, fileName);
    av_wcopy(notification.ProcessName, AV_PATH, processName);
    notification.ProcessID = processId;
    notification.CallType = callType;
    return callback(notification);
}
