/* Stand-in for coredll.dll, the Windows CE system library: only the functions the program reaches
 * through DllImport. Power, idle-timer, window, key and LED calls answer as a phone that accepted
 * them. The battery is full and on the power line unless SLEEPSENSE_BATTERY gives a percentage
 * (then it runs on battery). The user notifications (the program's scheduled start) are kept in
 * this process's memory: set, listed, read back and cleared as the phone does. A named mutex is
 * a lock on a file in the temporary folder, so it is seen by every process. */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <sys/file.h>
#include <unistd.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;
typedef int32_t BOOL;

/* ---- module, power, idle timer ---- */

void *GetModuleHandle(void *name)
{
    return (void *)0x10000;
}

static intptr_t next_power_handle = 0x2000;

void *SetPowerRequirement(const WCHAR *device, int32_t state, uint32_t deviceFlags, const WCHAR *system, uint64_t stateFlags)
{
    return (void *)next_power_handle++;
}

uint32_t ReleasePowerRequirement(void *handle)
{
    return 0;
}

void SystemIdleTimerReset(void)
{
}

#define POWER_STATE_ON 0x00010000u

uint32_t GetSystemPowerState(WCHAR *name, uint32_t length, uint32_t *flags)
{
    static const char on[] = "on";
    uint32_t i;
    if (name != NULL && length > 0) {
        for (i = 0; i < length - 1 && on[i] != '\0'; i++)
            name[i] = (WCHAR)on[i];
        name[i] = 0;
    }
    if (flags != NULL)
        *flags = POWER_STATE_ON;
    return 0;
}

uint32_t SetSystemPowerState(const WCHAR *name, uint32_t state, uint32_t options)
{
    return 0;
}

BOOL PowerPolicyNotify(uint32_t message, uint32_t data)
{
    return 1;
}

typedef struct {
    uint8_t ACLineStatus;
    uint8_t BatteryFlag;
    uint8_t BatteryLifePercent;
    uint8_t Reserved1;
    uint32_t BatteryLifeTime;
    uint32_t BatteryFullLifeTime;
    uint8_t Reserved2;
    uint8_t BackupBatteryFlag;
    uint8_t BackupBatteryLifePercent;
    uint8_t Reserved3;
    uint32_t BackupBatteryLifeTime;
    uint32_t BackupBatteryFullLifeTime;
} SYSTEM_POWER_STATUS_EX;

BOOL GetSystemPowerStatusEx(SYSTEM_POWER_STATUS_EX *status, BOOL update)
{
    const char *battery = getenv("SLEEPSENSE_BATTERY");
    char *end = NULL;
    long percent = battery != NULL ? strtol(battery, &end, 10) : 0;
    memset(status, 0, sizeof(*status));
    if (battery != NULL && end != battery && *end == '\0') {
        status->ACLineStatus = 0;
        status->BatteryLifePercent = (uint8_t)(percent < 0 ? 0 : (percent > 100 ? 100 : percent));
        status->BatteryFlag = percent <= 5 ? 4 : (percent <= 33 ? 2 : 1);
    } else {
        status->ACLineStatus = 1;
        status->BatteryLifePercent = 100;
        status->BatteryFlag = 1;
    }
    status->BatteryLifeTime = 0xFFFFFFFFu;
    status->BatteryFullLifeTime = 0xFFFFFFFFu;
    status->BackupBatteryFlag = 1;
    status->BackupBatteryLifePercent = 100;
    status->BackupBatteryLifeTime = 0xFFFFFFFFu;
    status->BackupBatteryFullLifeTime = 0xFFFFFFFFu;
    return 1;
}

/* ---- sound, windows, keys, LEDs ---- */

BOOL MessageBeep(uint32_t type)
{
    return 1;
}

void *GetForegroundWindow(void)
{
    return (void *)0x3000;
}

BOOL SetForegroundWindow(void *hwnd)
{
    return 1;
}

void *FindWindow(const WCHAR *className, const WCHAR *windowName)
{
    return (void *)0x3001;
}

BOOL ShowWindow(void *hwnd, int32_t command)
{
    return 1;
}

BOOL EnableHardwareKeyboard(BOOL enable)
{
    return 1;
}

#define NLED_COUNT_INFO_ID 0

BOOL NLedGetDeviceInfo(int32_t infoId, void *info)
{
    if (infoId == NLED_COUNT_INFO_ID) {
        /* a notification LED and the vibrator */
        *(uint32_t *)info = 2;
        return 1;
    }
    return 0;
}

BOOL NLedSetDevice(int32_t infoId, void *info)
{
    return 1;
}

/* ---- user notifications ---- */

typedef struct {
    uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

typedef struct {
    uint32_t dwSize;
    uint32_t dwType;
    uint32_t dwEvent;
    WCHAR *lpszApplication;
    WCHAR *lpszArguments;
    SYSTEMTIME stStartTime;
    SYSTEMTIME stEndTime;
} CE_NOTIFICATION_TRIGGER;

typedef struct {
    uint32_t ActionFlags;
    WCHAR *pwszDialogTitle;
    WCHAR *pwszDialogText;
    WCHAR *pwszSound;
    uint32_t nMaxSound;
    uint32_t dwReserved;
} CE_USER_NOTIFICATION;

typedef struct {
    void *hNotification;
    uint32_t dwStatus;
    CE_NOTIFICATION_TRIGGER *pcent;
    CE_USER_NOTIFICATION *pceun;
} CE_NOTIFICATION_INFO_HEADER;

typedef struct {
    void *handle;
    CE_NOTIFICATION_TRIGGER trigger;  /* the strings point into strings[] */
    int has_user;
    CE_USER_NOTIFICATION user;
    WCHAR *strings[5];                /* application, arguments, title, text, sound */
} Entry;

static Entry *entries;
static int entry_count;
static int entry_capacity;
static intptr_t next_notification_handle = 0x4000;

static size_t wlen(const WCHAR *s)
{
    size_t n = 0;
    if (s == NULL)
        return 0;
    while (s[n] != 0)
        n++;
    return n;
}

static WCHAR *wdup(const WCHAR *s)
{
    size_t n;
    WCHAR *copy;
    if (s == NULL)
        return NULL;
    n = wlen(s);
    copy = malloc((n + 1) * sizeof(WCHAR));
    memcpy(copy, s, (n + 1) * sizeof(WCHAR));
    return copy;
}

static int find_entry(void *handle)
{
    int i;
    for (i = 0; i < entry_count; i++)
        if (entries[i].handle == handle)
            return i;
    return -1;
}

static void free_entry(Entry *e)
{
    int i;
    for (i = 0; i < 5; i++)
        free(e->strings[i]);
}

static void fill_entry(Entry *e, CE_NOTIFICATION_TRIGGER *trigger, CE_USER_NOTIFICATION *user)
{
    e->trigger = *trigger;
    e->strings[0] = wdup(trigger->lpszApplication);
    e->strings[1] = wdup(trigger->lpszArguments);
    e->trigger.lpszApplication = e->strings[0];
    e->trigger.lpszArguments = e->strings[1];
    e->has_user = user != NULL;
    e->strings[2] = e->strings[3] = e->strings[4] = NULL;
    if (user != NULL) {
        e->user = *user;
        e->strings[2] = wdup(user->pwszDialogTitle);
        e->strings[3] = wdup(user->pwszDialogText);
        e->strings[4] = wdup(user->pwszSound);
        e->user.pwszDialogTitle = e->strings[2];
        e->user.pwszDialogText = e->strings[3];
        e->user.pwszSound = e->strings[4];
    }
}

/* A zero handle adds a notification; the handle of a kept one replaces it. */
void *CeSetUserNotificationEx(void *handle, CE_NOTIFICATION_TRIGGER *trigger, CE_USER_NOTIFICATION *user)
{
    int i;
    if (trigger == NULL)
        return NULL;
    if (handle != NULL && (i = find_entry(handle)) >= 0) {
        free_entry(&entries[i]);
        fill_entry(&entries[i], trigger, user);
        return handle;
    }
    if (entry_count == entry_capacity) {
        entry_capacity = entry_capacity == 0 ? 8 : entry_capacity * 2;
        entries = realloc(entries, entry_capacity * sizeof(Entry));
    }
    entries[entry_count].handle = (void *)next_notification_handle++;
    fill_entry(&entries[entry_count], trigger, user);
    return entries[entry_count++].handle;
}

BOOL CeGetUserNotificationHandles(void **handles, uint32_t capacity, uint32_t *needed)
{
    uint32_t i;
    *needed = (uint32_t)entry_count;
    for (i = 0; i < capacity && i < (uint32_t)entry_count; i++)
        handles[i] = entries[i].handle;
    return 1;
}

/* Fills the buffer with the header, the trigger, the user notification and their strings; a
 * buffer too small gets nothing but the size it needs. */
BOOL CeGetUserNotification(void *handle, uint32_t size, uint32_t *needed, uint8_t *buffer)
{
    int i = find_entry(handle), k;
    Entry *e;
    size_t total, offset;
    if (i < 0)
        return 0;
    e = &entries[i];
    total = sizeof(CE_NOTIFICATION_INFO_HEADER) + sizeof(CE_NOTIFICATION_TRIGGER) + sizeof(CE_USER_NOTIFICATION);
    for (k = 0; k < 5; k++)
        if (e->strings[k] != NULL)
            total += (wlen(e->strings[k]) + 1) * sizeof(WCHAR);
    *needed = (uint32_t)total;
    if (buffer == NULL || size < total)
        return 0;
    {
        CE_NOTIFICATION_INFO_HEADER *header = (CE_NOTIFICATION_INFO_HEADER *)buffer;
        CE_NOTIFICATION_TRIGGER *trigger = (CE_NOTIFICATION_TRIGGER *)(buffer + sizeof(*header));
        CE_USER_NOTIFICATION *user = (CE_USER_NOTIFICATION *)(buffer + sizeof(*header) + sizeof(*trigger));
        WCHAR *copies[5];
        offset = sizeof(*header) + sizeof(*trigger) + sizeof(*user);
        for (k = 0; k < 5; k++) {
            copies[k] = NULL;
            if (e->strings[k] != NULL) {
                size_t bytes = (wlen(e->strings[k]) + 1) * sizeof(WCHAR);
                copies[k] = (WCHAR *)(buffer + offset);
                memcpy(copies[k], e->strings[k], bytes);
                offset += bytes;
            }
        }
        *trigger = e->trigger;
        trigger->lpszApplication = copies[0];
        trigger->lpszArguments = copies[1];
        header->hNotification = handle;
        header->dwStatus = 0;
        header->pcent = trigger;
        header->pceun = NULL;
        if (e->has_user) {
            *user = e->user;
            user->pwszDialogTitle = copies[2];
            user->pwszDialogText = copies[3];
            user->pwszSound = copies[4];
            header->pceun = user;
        }
    }
    return 1;
}

BOOL CeClearUserNotification(void *handle)
{
    int i = find_entry(handle);
    if (i < 0)
        return 0;
    free_entry(&entries[i]);
    memmove(&entries[i], &entries[i + 1], (entry_count - i - 1) * sizeof(Entry));
    entry_count--;
    return 1;
}

/* ---- named mutex ---- */

#define ERROR_ALREADY_EXISTS 183
#define MUTEX_HANDLE_BASE 0x400000

/* The mutex is owned by whoever holds the lock on /tmp/<name>.mutex; a later creator gets a
 * handle and ERROR_ALREADY_EXISTS. */
void *CreateMutexW(void *attributes, BOOL initialOwner, const WCHAR *name)
{
    char path[300];
    size_t n = (size_t)snprintf(path, sizeof path, "/tmp/");
    for (; name != NULL && *name != 0 && n < sizeof path - 8; name++)
        path[n++] = (*name < 128 && *name != '/') ? (char)*name : '_';
    strcpy(path + n, ".mutex");
    int fd = open(path, O_CREAT | O_RDWR, 0666);
    if (fd < 0)
        return NULL;
    int taken = flock(fd, LOCK_EX | LOCK_NB) != 0;
    errno = taken ? ERROR_ALREADY_EXISTS : 0;
    return (void *)(intptr_t)(MUTEX_HANDLE_BASE + fd);
}

BOOL CloseHandle(void *handle)
{
    intptr_t fd = (intptr_t)handle - MUTEX_HANDLE_BASE;
    return fd >= 0 && close((int)fd) == 0;
}
