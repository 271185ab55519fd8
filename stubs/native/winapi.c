/*
 * Stand-in for the Windows DLLs that the library calls through DllImport (kernel32, advapi32,
 * Netapi32, user32), for Linux under Mono. ManagedCore.dll.config maps the DLL names here.
 *
 * kernel32  GlobalMemoryStatusEx from /proc/meminfo; CloseHandle does nothing.
 * advapi32  LogonUser is a plain stand-in for the Windows sign-in: it looks the user up as a
 *           local account and hands back its uid as the token. It checks NO password.
 * Netapi32  NetShareEnum (level 1) is a small share server for this host: it lists the sections
 *           of a Samba-style share file, the one NETSHARE_CONFIG names, else /etc/samba/smb.conf.
 * user32    A plain stand-in for the Windows message queue: no window messages exist here.
 */
#include <ctype.h>
#include <errno.h>
#include <iconv.h>
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define ERROR_BAD_NETPATH 53
#define ERROR_LOGON_FAILURE 1326
#define STYPE_DISKTREE 0u
#define STYPE_PRINTQ 1u
#define STYPE_IPC 3u
#define STYPE_SPECIAL 0x80000000u

/* ---- kernel32 ---- */

typedef struct
{
    uint32_t dwLength;
    uint32_t dwMemoryLoad;
    uint64_t ullTotalPhys;
    uint64_t ullAvailPhys;
    uint64_t ullTotalPageFile;
    uint64_t ullAvailPageFile;
    uint64_t ullTotalVirtual;
    uint64_t ullAvailVirtual;
    uint64_t ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

/* A /proc/meminfo figure in bytes; 0 when the machine does not give it. */
static uint64_t meminfo(const char *key)
{
    char line[256];
    unsigned long long kilobytes = 0;
    size_t length = strlen(key);
    FILE *file = fopen("/proc/meminfo", "r");
    if (file == NULL)
        return 0;
    while (fgets(line, sizeof line, file) != NULL)
    {
        if (strncmp(line, key, length) == 0 && line[length] == ':')
        {
            sscanf(line + length + 1, "%llu", &kilobytes);
            break;
        }
    }
    fclose(file);
    return (uint64_t)kilobytes * 1024;
}

/* The page file is the swap space; the virtual figures are the commit limit and what is left. */
int GlobalMemoryStatusEx(MEMORYSTATUSEX *status)
{
    uint64_t committed = meminfo("Committed_AS");
    status->ullTotalPhys = meminfo("MemTotal");
    status->ullAvailPhys = meminfo("MemAvailable");
    status->ullTotalPageFile = meminfo("SwapTotal");
    status->ullAvailPageFile = meminfo("SwapFree");
    status->ullTotalVirtual = meminfo("CommitLimit");
    status->ullAvailVirtual = status->ullTotalVirtual > committed ? status->ullTotalVirtual - committed : 0;
    status->ullAvailExtendedVirtual = 0;
    status->dwMemoryLoad = status->ullTotalPhys == 0 ? 0
        : (uint32_t)(100 - status->ullAvailPhys * 100 / status->ullTotalPhys);
    return 1;
}

int CloseHandle(intptr_t handle)
{
    (void)handle;
    return 1;
}

/* ---- advapi32 ---- */

/* Checks no password: a known local account is signed in, with its uid as the token. */
int LogonUser(const char *userName, const char *domain, const char *password,
              int logonType, int logonProvider, intptr_t *userToken)
{
    struct passwd *account = userName != NULL ? getpwnam(userName) : NULL;
    (void)domain;
    (void)password;
    (void)logonType;
    (void)logonProvider;
    *userToken = 0;
    if (account == NULL)
    {
        errno = ERROR_LOGON_FAILURE;
        return 0;
    }
    *userToken = (intptr_t)account->pw_uid;
    return 1;
}

/* ---- Netapi32 ---- */

typedef struct
{
    uint16_t *shi1_netname;
    uint32_t shi1_type;
    uint16_t *shi1_remark;
} SHARE_INFO_1;

typedef struct
{
    char name[256];
    char remark[256];
    uint32_t type;
} share;

static char *trim(char *text)
{
    char *end = text + strlen(text);
    while (isspace((unsigned char)*text))
        text++;
    while (end > text && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return text;
}

/* True for an empty name, "localhost" or this host's name, with or without leading
   backslashes. The UTF-16 name is compared as ASCII. */
static int is_this_host(const uint16_t *serverName)
{
    char name[256] = "", host[256] = "";
    size_t length = 0;
    if (serverName != NULL)
    {
        while (*serverName == '\\')
            serverName++;
        while (serverName[length] != 0 && length < sizeof name - 1)
        {
            name[length] = serverName[length] < 128 ? (char)serverName[length] : '?';
            length++;
        }
        name[length] = '\0';
    }
    gethostname(host, sizeof host - 1);
    return length == 0 || strcasecmp(name, "localhost") == 0 || strcasecmp(name, host) == 0;
}

/* Reads the shares of the share file: every section but [global]. */
static int read_shares(share *shares, int capacity)
{
    char line[1024];
    int count = 0, inShare = 0;
    const char *path = getenv("NETSHARE_CONFIG");
    FILE *file = fopen(path != NULL ? path : "/etc/samba/smb.conf", "r");
    if (file == NULL)
        return 0;
    while (fgets(line, sizeof line, file) != NULL)
    {
        char *text = trim(line), *equals;
        if (*text == '[')
        {
            char *end = strchr(text, ']');
            share *current = &shares[count];
            inShare = 0;
            if (end == NULL || count == capacity)
                continue;
            *end = '\0';
            text = trim(text + 1);
            if (strcasecmp(text, "global") == 0)
                continue;
            snprintf(current->name, sizeof current->name, "%s", text);
            current->remark[0] = '\0';
            current->type = strcasecmp(text, "printers") == 0 ? STYPE_PRINTQ
                : strcasecmp(text, "IPC$") == 0 ? STYPE_IPC : STYPE_DISKTREE;
            if (text[strlen(text) - 1] == '$')
                current->type |= STYPE_SPECIAL;
            count++;
            inShare = 1;
        }
        else if (inShare && (equals = strchr(text, '=')) != NULL && *text != ';' && *text != '#')
        {
            char *value = trim(equals + 1);
            *equals = '\0';
            text = trim(text);
            if (strcasecmp(text, "comment") == 0)
                snprintf(shares[count - 1].remark, sizeof shares[count - 1].remark, "%s", value);
            else if (strcasecmp(text, "printable") == 0 && (strcasecmp(value, "yes") == 0
                     || strcasecmp(value, "true") == 0 || strcmp(value, "1") == 0))
                shares[count - 1].type = (shares[count - 1].type & STYPE_SPECIAL) | STYPE_PRINTQ;
        }
    }
    fclose(file);
    return count;
}

/* Decodes the file's UTF-8 into the UTF-16 that CharSet.Unicode marshals. */
static uint16_t *copy_utf16(uint16_t *target, const char *text)
{
    char *input = (char *)text, *output = (char *)target;
    size_t inputLeft = strlen(text), outputLeft = (inputLeft + 1) * sizeof(uint16_t);
    iconv_t converter = iconv_open("UTF-16LE", "UTF-8");
    iconv(converter, &input, &inputLeft, &output, &outputLeft);
    iconv_close(converter);
    target = (uint16_t *)output;
    *target++ = 0;
    return target;
}

/* Hands out one buffer: the SHARE_INFO_1 array, then its UTF-16 strings. */
int NetShareEnum(const uint16_t *serverName, int level, void **buffer, uint32_t preferredMaximumLength,
                 int *entriesRead, int *totalEntries, int *resumeHandle)
{
    share shares[256];
    int count, i;
    size_t size;
    SHARE_INFO_1 *infos;
    uint16_t *strings;
    (void)level;
    (void)preferredMaximumLength;
    (void)resumeHandle;
    *buffer = NULL;
    *entriesRead = *totalEntries = 0;
    if (!is_this_host(serverName))
        return ERROR_BAD_NETPATH;
    count = read_shares(shares, 256);
    if (count == 0)
        return 0;
    size = count * sizeof(SHARE_INFO_1);
    for (i = 0; i < count; i++)
        size += (strlen(shares[i].name) + strlen(shares[i].remark) + 2) * sizeof(uint16_t);
    infos = malloc(size);
    strings = (uint16_t *)(infos + count);
    for (i = 0; i < count; i++)
    {
        infos[i].shi1_netname = strings;
        strings = copy_utf16(strings, shares[i].name);
        infos[i].shi1_type = shares[i].type;
        infos[i].shi1_remark = strings;
        strings = copy_utf16(strings, shares[i].remark);
    }
    *buffer = infos;
    *entriesRead = *totalEntries = count;
    return 0;
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return 0;
}

/* ---- user32 ---- */

int PeekMessage(void *message, int window, int filterMin, int filterMax, uint32_t removeMessage)
{
    (void)message;
    (void)window;
    (void)filterMin;
    (void)filterMax;
    (void)removeMessage;
    return 0;
}

int TranslateMessage(void *message)
{
    (void)message;
    return 0;
}

int DispatchMessage(void *message)
{
    (void)message;
    return 0;
}
