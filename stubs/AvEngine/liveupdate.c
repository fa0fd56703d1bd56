/*
 * Stands in for the engine's live update library AuLiveUpdateDLL.dll, which can't be had: the
 * exports the managed side calls (NativeMethods, LiveUpdateDll). The stand-in's detection (the
 * EICAR test file) never changes, so a live update finds nothing newer: it reports "up to date"
 * (code 0, then the closing code 21) on its own thread, and records the time as the last update.
 * Without internet (option Internet = 0) it reports a download error instead.
 */
#include <pthread.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include "avengine.h"

#define EXPORT __attribute__((visibility("default")))

/* UpdateMessages */
enum { MSG_UP_TO_DATE = 3, MSG_DOWNLOAD_ERROR = 4, MSG_FINISH_UPDATE = 21 };
/* The code that closes a run. */
#define CODE_FINISHED 21

static pthread_mutex_t Lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_mutex_t DateLock = PTHREAD_MUTEX_INITIALIZER;
static pthread_t Worker;
static int Running;
static int StopRequested;
static LiveUpdateStatusCallback Callback;
static uint32_t Internet;
static time_t LastUpdate;

static void Report(int32_t code, int32_t status, const char *message)
{
    LiveUpdateStatusData data;
    memset(&data, 0, sizeof data);
    data.SuccessError = code;
    data.UpdateStatus = status;
    av_wfromutf8(data.Message, AV_PATH, message);
    Callback(data);
}

static void *Run(void *argument)
{
    (void)argument;
    if (!Internet)
        Report(1, MSG_DOWNLOAD_ERROR, "No internet connection");
    else if (StopRequested)
        Report(1, MSG_DOWNLOAD_ERROR, "Update stopped");
    else
    {
        Report(0, MSG_UP_TO_DATE, "The signatures are up to date");
        pthread_mutex_lock(&DateLock);
        LastUpdate = time(NULL);
        pthread_mutex_unlock(&DateLock);
    }
    Report(CODE_FINISHED, Internet && !StopRequested ? MSG_UP_TO_DATE : MSG_DOWNLOAD_ERROR, "Update finished");
    return NULL;
}

/* 1 when the run started; its outcome comes through the callback. */
EXPORT int32_t StartLiveUpdate(LiveUpdateStatusCallback callback, LiveUpdateOption option)
{
    if (!callback)
        return 0;
    pthread_mutex_lock(&Lock);
    if (Running)
    {
        pthread_join(Worker, NULL);
        Running = 0;
    }
    Callback = callback;
    Internet = option.Internet;
    StopRequested = 0;
    int started = pthread_create(&Worker, NULL, Run, NULL) == 0;
    Running = started;
    pthread_mutex_unlock(&Lock);
    return started ? 1 : 0;
}

/* Waits for the run to end; the run reports a stopped update if it had not checked yet. */
EXPORT BOOL32 StopLiveUpdate(void)
{
    pthread_mutex_lock(&Lock);
    StopRequested = 1;
    if (Running)
    {
        pthread_join(Worker, NULL);
        Running = 0;
    }
    pthread_mutex_unlock(&Lock);
    return 1;
}

/* Nothing newer is ever downloaded, so there is nothing to merge. */
EXPORT int32_t StartMergeProcess(void)
{
    return 0;
}

/* The date as "MM/dd/yyyy hh:mm:ss tt" in local time; before any update, the time the library loaded. */
EXPORT void GetLastLiveUpdateDate(LiveUpdateInfo *info)
{
    char text[64];
    struct tm local;
    pthread_mutex_lock(&DateLock);
    if (!LastUpdate)
        LastUpdate = time(NULL);
    time_t last = LastUpdate;
    pthread_mutex_unlock(&DateLock);
    localtime_r(&last, &local);
    strftime(text, sizeof text, "%m/%d/%Y %I:%M:%S %p", &local);
    if (info)
        av_wfromutf8(info->LastLiveUpdateDate, AV_PATH, text);
}
