/*
 * Stand-in for the Windows Native Wifi API (wlanapi.dll), which these machines lack. Mono loads
 * this library (libwlanapi.so, beside the program) for DllImport("wlanapi.dll"). It has only the
 * functions DCWlan's NativeWifi declares, over one simulated adapter: its GUID, description and
 * state, the stored profiles (by their XML), radio and power state, the networks in range, the
 * connection to a profile's network and the hosted network switch.
 *
 * Environment:
 *   WLANAPI_NETWORKS_FILE  networks in range, one a line: ssid;bssid;channel;quality 0-100;security
 *                          (open, wep, wpa or wpa2); '#' starts a comment. Unset: none in range.
 *   WLANAPI_ADAPTER_GUID   the adapter's GUID (default 5ad1c0de-0002-4e1a-8c3b-00000000a001)
 *   WLANAPI_ADAPTER_NAME   its description (default "Wireless LAN adapter")
 * Notifications are delivered on the calling thread, right after the change that causes them.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint32_t DWORD;
typedef uint16_t WCHAR;
typedef struct { uint8_t b[16]; } GUID;

#define ERROR_INVALID_PARAMETER 87
#define ERROR_NOT_SUPPORTED 50
#define ERROR_ALREADY_EXISTS 183
#define ERROR_NOT_FOUND 1168
#define ERROR_BAD_PROFILE 1206
#define ERROR_INVALID_STATE 5023
#define ERROR_INVALID_HANDLE 6

#define SRC_ACM 0x8
#define SRC_MSM 0x10
#define SRC_HNWK 0x80
#define MAX_PROFILES 64
#define NPHY 3

typedef struct
{
    DWORD source, code;
    GUID intf;
    DWORD size;
    void *data;
} NOTIFICATION;
typedef void (*CALLBACK)(NOTIFICATION *, void *);

typedef struct { char *name, *xml; } PROFILE;  /* UTF-8 */
typedef struct { char ssid[33]; uint8_t bssid[6]; DWORD channel, quality; char security[8]; } NETWORK;

static int opened;
static GUID guid;
static char desc[256] = "Wireless LAN adapter";
static DWORD state = 4; /* disconnected */
static DWORD autoconf = 1, power = 0;
static DWORD phys[NPHY] = { 4, 6, 7 }; /* OFDM (a), ERP (g), HT (n) */
static DWORD softRadio[NPHY] = { 1, 1, 1 };
static PROFILE profiles[MAX_PROFILES];
static int nprofiles;
static NETWORK current; /* the network connected to while state is connected */
static char currentProfile[256];
static DWORD hostedEnabled, hostedState; /* 0 unavailable, 1 idle, 2 active */
static uint8_t hostedSsid[32];
static DWORD hostedSsidLen;
static CALLBACK callback;
static void *callbackContext;
static DWORD callbackSources;

/* ---- strings ---- */
static char *to_utf8(const WCHAR *s)
{
    size_t n = 0, o = 0;
    while (s[n]) n++;
    char *r = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) r[o++] = c;
        else if (c < 0x800) { r[o++] = 0xC0 | c >> 6; r[o++] = 0x80 | (c & 63); }
        else if (c < 0x10000) { r[o++] = 0xE0 | c >> 12; r[o++] = 0x80 | (c >> 6 & 63); r[o++] = 0x80 | (c & 63); }
        else { r[o++] = 0xF0 | c >> 18; r[o++] = 0x80 | (c >> 12 & 63); r[o++] = 0x80 | (c >> 6 & 63); r[o++] = 0x80 | (c & 63); }
    }
    r[o] = 0;
    return r;
}

/* Writes s as UTF-16 into out (max WCHARs with the terminator); returns the count written. */
static size_t to_utf16(const char *s, WCHAR *out, size_t max)
{
    const uint8_t *p = (const uint8_t *)s;
    size_t o = 0;
    while (*p && o + 2 < max)
    {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more == 3 ? 7 : more == 2 ? 15 : more == 1 ? 31 : 127;
        while (more-- > 0 && *p) c = c << 6 | (*p++ & 63);
        if (c >= 0x10000) { c -= 0x10000; out[o++] = 0xD800 + (c >> 10); out[o++] = 0xDC00 + (c & 0x3FF); }
        else out[o++] = c;
    }
    out[o] = 0;
    return o;
}

static WCHAR *utf16_alloc(const char *s)
{
    size_t max = strlen(s) * 2 + 2;
    WCHAR *r = malloc(max * sizeof(WCHAR));
    to_utf16(s, r, max);
    return r;
}

/* Text of the n-th <tag> element (0-based), entities decoded; NULL when absent. */
static char *element(const char *xml, const char *tag, int n, const char **start, const char **end)
{
    char open[64], close[64];
    snprintf(open, sizeof open, "<%s>", tag);
    snprintf(close, sizeof close, "</%s>", tag);
    const char *p = xml;
    for (int i = 0; p && i <= n; i++)
    {
        p = strstr(p, open);
        if (p) p += strlen(open);
    }
    const char *e = p ? strstr(p, close) : NULL;
    if (!e) return NULL;
    if (start) *start = p;
    if (end) *end = e;
    char *r = malloc(e - p + 1), *o = r;
    static const char *ent[][2] = { { "&amp;", "&" }, { "&lt;", "<" }, { "&gt;", ">" }, { "&quot;", "\"" }, { "&apos;", "'" } };
    while (p < e)
    {
        int k;
        for (k = 0; k < 5 && strncmp(p, ent[k][0], strlen(ent[k][0])); k++) ;
        if (k < 5) { *o++ = ent[k][1][0]; p += strlen(ent[k][0]); }
        else *o++ = *p++;
    }
    *o = 0;
    return r;
}

static int find_profile(const char *name)
{
    for (int i = 0; i < nprofiles; i++)
        if (!strcmp(profiles[i].name, name)) return i;
    return -1;
}

static int find_profile_w(const WCHAR *name)
{
    char *n = to_utf8(name);
    int i = find_profile(n);
    free(n);
    return i;
}

/* ---- adapter ---- */
static void init(void)
{
    const char *g = getenv("WLANAPI_ADAPTER_GUID");
    unsigned d1, d2, d3, d4[8];
    if (!g || sscanf(g, "%8x-%4x-%4x-%2x%2x-%2x%2x%2x%2x%2x%2x", &d1, &d2, &d3, &d4[0], &d4[1], &d4[2], &d4[3], &d4[4], &d4[5], &d4[6], &d4[7]) != 11)
    {
        sscanf("5ad1c0de-0002-4e1a-8c3b-00000000a001", "%8x-%4x-%4x-%2x%2x-%2x%2x%2x%2x%2x%2x", &d1, &d2, &d3, &d4[0], &d4[1], &d4[2], &d4[3], &d4[4], &d4[5], &d4[6], &d4[7]);
    }
    memcpy(guid.b, &d1, 4); /* little-endian fields, as in a Windows GUID */
    memcpy(guid.b + 4, &d2, 2);
    memcpy(guid.b + 6, &d3, 2);
    for (int i = 0; i < 8; i++) guid.b[8 + i] = d4[i];
    const char *n = getenv("WLANAPI_ADAPTER_NAME");
    if (n) snprintf(desc, sizeof desc, "%s", n);
}

static int is_ours(const GUID *g) { return opened && g && !memcmp(g->b, guid.b, 16); }

static int radio_on(void)
{
    for (int i = 0; i < NPHY; i++)
        if (softRadio[i] == 1) return 1;
    return 0;
}

static void notify(DWORD source, DWORD code, void *data, DWORD size)
{
    if (!callback || !(callbackSources & source)) return;
    NOTIFICATION n = { source, code, source == SRC_HNWK ? (GUID){ { 0 } } : guid, size, data };
    callback(&n, callbackContext);
}

/* Networks in range now, from WLANAPI_NETWORKS_FILE (max entries). */
static int read_networks(NETWORK *list, int max)
{
    const char *path = getenv("WLANAPI_NETWORKS_FILE");
    FILE *f = path ? fopen(path, "r") : NULL;
    int n = 0;
    char line[512];
    while (f && n < max && fgets(line, sizeof line, f))
    {
        NETWORK w;
        unsigned b[6];
        char ssid[64] = "", sec[16] = "open";
        memset(&w, 0, sizeof w);
        if (line[0] == '#') continue;
        if (sscanf(line, "%63[^;];%x:%x:%x:%x:%x:%x;%u;%u;%15[a-z0-9]", ssid, &b[0], &b[1], &b[2], &b[3], &b[4], &b[5], &w.channel, &w.quality, sec) < 9) continue;
        snprintf(w.ssid, sizeof w.ssid, "%s", ssid);
        for (int i = 0; i < 6; i++) w.bssid[i] = b[i];
        snprintf(w.security, sizeof w.security, "%s", sec);
        list[n++] = w;
    }
    if (f) fclose(f);
    return n;
}

static DWORD freq_khz(DWORD ch) { return (ch == 14 ? 2484 : ch <= 13 ? 2407 + 5 * ch : 5000 + 5 * ch) * 1000; }

static void set_disconnected(void)
{
    if (state != 1) return;
    state = 4;
    notify(SRC_MSM, 10, NULL, 0);   /* disconnected */
    notify(SRC_ACM, 21, NULL, 0);
}

/* ---- client handle and notifications ---- */
DWORD WlanOpenHandle(DWORD version, void *reserved, DWORD *negotiated, void **handle)
{
    if (!opened) init();
    opened = 1;
    *negotiated = version < 2 ? version : 2;
    *handle = &opened;
    return 0;
}

DWORD WlanCloseHandle(void *h, void *reserved)
{
    if (h != &opened) return ERROR_INVALID_HANDLE;
    callback = NULL;
    return 0;
}

void WlanFreeMemory(void *p) { free(p); }

DWORD WlanRegisterNotification(void *h, DWORD sources, int ignoreDup, CALLBACK cb, void *ctx, void *reserved, DWORD *prev)
{
    if (h != &opened) return ERROR_INVALID_HANDLE;
    if (prev) *prev = callbackSources;
    callbackSources = cb ? sources : 0;
    callback = sources ? cb : NULL;
    callbackContext = ctx;
    return 0;
}

/* ---- interface ---- */
DWORD WlanEnumInterfaces(void *h, void *reserved, void **list)
{
    if (h != &opened) return ERROR_INVALID_HANDLE;
    uint8_t *p = calloc(1, 8 + 532);
    *(DWORD *)p = 1;
    memcpy(p + 8, guid.b, 16);
    to_utf16(desc, (WCHAR *)(p + 24), 256);
    *(DWORD *)(p + 8 + 528) = state;
    *list = p;
    return 0;
}

static DWORD reply(const void *data, DWORD size, DWORD *outSize, void **out)
{
    *out = malloc(size);
    memcpy(*out, data, size);
    *outSize = size;
    return 0;
}

DWORD WlanQueryInterface(void *h, GUID *intf, DWORD op, void *reserved, DWORD *size, void **data, void *valueType)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    DWORD one = 1;
    switch (op)
    {
    case 1: return reply(&autoconf, 4, size, data);
    case 6: return reply(&state, 4, size, data);
    case 15: return reply(&one, 4, size, data); /* hosted network capable */
    case 0x10000103: return reply(&power, 4, size, data);
    case 4:
    {
        DWORD r[1 + 3 * NPHY];
        r[0] = NPHY;
        for (int i = 0; i < NPHY; i++) { r[1 + 3 * i] = i; r[2 + 3 * i] = softRadio[i]; r[3 + 3 * i] = 1; }
        return reply(r, sizeof r, size, data);
    }
    case 7:
    case 8:
        if (state != 1) return ERROR_INVALID_STATE;
        if (op == 8) return reply(&current.channel, 4, size, data);
        {
            uint8_t c[604];
            memset(c, 0, sizeof c);
            *(DWORD *)c = state;
            to_utf16(currentProfile, (WCHAR *)(c + 8), 256);
            *(DWORD *)(c + 520) = strlen(current.ssid);
            memcpy(c + 524, current.ssid, strlen(current.ssid));
            *(DWORD *)(c + 556) = 1; /* infrastructure */
            memcpy(c + 560, current.bssid, 6);
            *(DWORD *)(c + 568) = current.channel > 14 ? 4 : 6;
            *(DWORD *)(c + 576) = current.quality;
            *(DWORD *)(c + 588) = strcmp(current.security, "open") != 0;
            return reply(c, sizeof c, size, data);
        }
    }
    return ERROR_NOT_SUPPORTED;
}

DWORD WlanSetInterface(void *h, GUID *intf, DWORD op, DWORD size, void *data, void *reserved)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    DWORD *v = data;
    switch (op)
    {
    case 1:
        if (size < 4) return ERROR_INVALID_PARAMETER;
        autoconf = v[0] != 0;
        return 0;
    case 0x10000103:
        if (size < 4 || v[0] > 3) return ERROR_INVALID_PARAMETER;
        power = v[0];
        return 0;
    case 4: /* WLAN_PHY_RADIO_STATE: index, software state, hardware state */
        if (size < 8 || v[0] >= NPHY || v[1] < 1 || v[1] > 2) return ERROR_INVALID_PARAMETER;
        softRadio[v[0]] = v[1];
        notify(SRC_MSM, 7, NULL, 0);
        if (!radio_on()) set_disconnected();
        return 0;
    }
    return ERROR_NOT_SUPPORTED;
}

DWORD WlanGetInterfaceCapability(void *h, GUID *intf, void *reserved, void **cap)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    DWORD *c = calloc(5 + 64, 4);
    c[0] = 1; /* native 802.11 */
    c[1] = 1;
    c[2] = c[3] = 1;
    c[4] = NPHY;
    memcpy(c + 5, phys, sizeof phys);
    *cap = c;
    return 0;
}

/* ---- scan ---- */
DWORD WlanScan(void *h, GUID *intf, void *ssid, void *ie, void *reserved)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    if (!radio_on()) return ERROR_INVALID_STATE;
    notify(SRC_ACM, 7, NULL, 0); /* scan complete */
    return 0;
}

DWORD WlanGetNetworkBssList(void *h, GUID *intf, void *ssid, DWORD bssType, int secure, void *reserved, void **out)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    NETWORK list[64];
    int n = radio_on() ? read_networks(list, 64) : 0;
    DWORD total = 8 + n * 360 + n * 64;
    uint8_t *p = calloc(1, total), *ies = p + 8 + n * 360;
    *(DWORD *)p = total;
    *(DWORD *)(p + 4) = n;
    for (int i = 0; i < n; i++, ies += 64)
    {
        uint8_t *e = p + 8 + i * 360;
        int len = strlen(list[i].ssid), wpa2 = !strcmp(list[i].security, "wpa2"), wpa = !strcmp(list[i].security, "wpa");
        *(DWORD *)e = len;
        memcpy(e + 4, list[i].ssid, len);
        memcpy(e + 40, list[i].bssid, 6);
        *(DWORD *)(e + 48) = 1;
        *(DWORD *)(e + 52) = list[i].channel > 14 ? 4 : 6;
        *(int32_t *)(e + 56) = -100 + (int)list[i].quality / 2;
        *(DWORD *)(e + 60) = list[i].quality;
        *(uint16_t *)(e + 66) = 100;
        *(uint16_t *)(e + 88) = 0x01 | (strcmp(list[i].security, "open") ? 0x10 : 0);
        *(DWORD *)(e + 92) = freq_khz(list[i].channel);
        *(DWORD *)(e + 96) = 8; /* 4 rates */
        uint16_t rates[4] = { 12, 18, 24, 108 }; /* 6, 9, 12, 54 Mbps */
        memcpy(e + 100, rates, 8);
        int o = 0;
        ies[o++] = 0; ies[o++] = len; memcpy(ies + o, list[i].ssid, len); o += len;
        if (wpa2) { uint8_t rsn[] = { 48, 2, 1, 0 }; memcpy(ies + o, rsn, 4); o += 4; }
        if (wpa) { uint8_t w[] = { 221, 4, 0x00, 0x50, 0xF2, 1 }; memcpy(ies + o, w, 6); o += 6; }
        *(DWORD *)(e + 352) = ies - e;
        *(DWORD *)(e + 356) = o;
    }
    *out = p;
    return 0;
}

/* ---- connection ---- */
typedef struct { DWORD mode; WCHAR *profile; void *ssid, *bssids; DWORD bssType, flags; } CONNECTION_PARAMETERS;

/* Connects to the profile's network when it is in range; the result comes as notifications. */
DWORD WlanConnect(void *h, GUID *intf, CONNECTION_PARAMETERS *cp, void *reserved)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    if (!cp || cp->mode != 0 || !cp->profile) return ERROR_INVALID_PARAMETER;
    int i = find_profile_w(cp->profile);
    if (i < 0) return ERROR_NOT_FOUND;
    if (!radio_on()) return ERROR_INVALID_STATE;
    set_disconnected();
    char *ssid = element(profiles[i].xml, "name", 1, NULL, NULL);
    NETWORK list[64];
    int n = read_networks(list, 64), k;
    for (k = 0; k < n && !(ssid && !strcmp(list[k].ssid, ssid)); k++) ;
    free(ssid);
    notify(SRC_ACM, 9, NULL, 0); /* connection start */
    if (k == n)
    {
        notify(SRC_ACM, 11, NULL, 0); /* connection attempt fail */
        return 0;
    }
    current = list[k];
    snprintf(currentProfile, sizeof currentProfile, "%s", profiles[i].name);
    state = 1;
    notify(SRC_MSM, 4, NULL, 0);  /* connected */
    notify(SRC_ACM, 10, NULL, 0); /* connection complete */
    return 0;
}

DWORD WlanDisconnect(void *h, GUID *intf, void *reserved)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    set_disconnected();
    return 0;
}

/* ---- profiles ---- */
/* The profile's name is its own <name>, the root element's first child as the schema orders it. */
DWORD WlanSetProfile(void *h, GUID *intf, DWORD flags, const WCHAR *xml, const WCHAR *security, int overwrite, void *reserved, DWORD *reason)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    *reason = 0;
    if (!xml) return ERROR_INVALID_PARAMETER;
    char *x = to_utf8(xml), *r = strstr(x, "<WLANProfile"), *name = NULL;
    if (r && (r = strchr(r, '>'))) r += 1 + strspn(r + 1, " \t\r\n");
    if (r && !strncmp(r, "<name>", 6)) name = element(r, "name", 0, NULL, NULL);
    if (!name || !*name)
    {
        free(x); free(name);
        *reason = 0x80000; /* profile not valid */
        return ERROR_BAD_PROFILE;
    }
    int i = find_profile(name);
    if (i >= 0 && !overwrite) { free(x); free(name); return ERROR_ALREADY_EXISTS; }
    if (i < 0 && nprofiles == MAX_PROFILES) { free(x); free(name); return ERROR_NOT_SUPPORTED; }
    if (i < 0) i = nprofiles++;
    else { free(profiles[i].name); free(profiles[i].xml); }
    profiles[i].name = name;
    profiles[i].xml = x;
    notify(SRC_ACM, 15, NULL, 0); /* profile change */
    return 0;
}

DWORD WlanGetProfile(void *h, GUID *intf, const WCHAR *name, void *reserved, WCHAR **xml, DWORD *flags, DWORD *access)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    int i = name ? find_profile_w(name) : -1;
    if (i < 0) return ERROR_NOT_FOUND;
    *xml = utf16_alloc(profiles[i].xml);
    if (flags) *flags = 0;
    if (access) *access = 0x70023; /* read, execute, write */
    return 0;
}

DWORD WlanDeleteProfile(void *h, GUID *intf, const WCHAR *name, void *reserved)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    int i = name ? find_profile_w(name) : -1;
    if (i < 0) return ERROR_NOT_FOUND;
    free(profiles[i].name);
    free(profiles[i].xml);
    memmove(profiles + i, profiles + i + 1, (nprofiles - i - 1) * sizeof(PROFILE));
    nprofiles--;
    notify(SRC_ACM, 15, NULL, 0);
    return 0;
}

/* The new name is written into the profile's XML too. */
DWORD WlanRenameProfile(void *h, GUID *intf, const WCHAR *oldName, const WCHAR *newName, void *reserved)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    if (!oldName || !newName || !*newName) return ERROR_INVALID_PARAMETER;
    int i = find_profile_w(oldName);
    if (i < 0) return ERROR_NOT_FOUND;
    char *n = to_utf8(newName);
    if (find_profile(n) >= 0) { free(n); return ERROR_ALREADY_EXISTS; }
    const char *s, *e;
    free(element(profiles[i].xml, "name", 0, &s, &e));
    char *x = malloc(strlen(profiles[i].xml) + strlen(n) * 6 + 1), *o = x;
    memcpy(o, profiles[i].xml, s - profiles[i].xml);
    o += s - profiles[i].xml;
    for (const char *c = n; *c; c++)
        o += sprintf(o, "%s", *c == '&' ? "&amp;" : *c == '<' ? "&lt;" : *c == '>' ? "&gt;" : (char[]){ *c, 0 });
    strcpy(o, e);
    free(profiles[i].xml);
    free(profiles[i].name);
    profiles[i].xml = x;
    profiles[i].name = n;
    notify(SRC_ACM, 15, NULL, 0);
    return 0;
}

DWORD WlanSetProfilePosition(void *h, GUID *intf, const WCHAR *name, DWORD pos, void *reserved)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    int i = name ? find_profile_w(name) : -1;
    if (i < 0) return ERROR_NOT_FOUND;
    if (pos >= (DWORD)nprofiles) return ERROR_INVALID_PARAMETER;
    PROFILE p = profiles[i];
    memmove(profiles + i, profiles + i + 1, (nprofiles - i - 1) * sizeof(PROFILE));
    memmove(profiles + pos + 1, profiles + pos, (nprofiles - 1 - pos) * sizeof(PROFILE));
    profiles[pos] = p;
    return 0;
}

DWORD WlanGetProfileList(void *h, GUID *intf, void *reserved, void **out)
{
    if (!is_ours(intf)) return h != &opened ? ERROR_INVALID_HANDLE : ERROR_NOT_FOUND;
    uint8_t *p = calloc(1, 8 + nprofiles * 516);
    *(DWORD *)p = nprofiles;
    for (int i = 0; i < nprofiles; i++) to_utf16(profiles[i].name, (WCHAR *)(p + 8 + i * 516), 256);
    *out = p;
    return 0;
}

/* There is no profile dialog here. */
DWORD WlanUIEditProfile(DWORD version, const WCHAR *name, GUID *intf, void *hwnd, DWORD page, void *reserved, DWORD *reason)
{
    *reason = 0;
    if (!is_ours(intf)) return ERROR_NOT_FOUND;
    return (name && find_profile_w(name) >= 0) ? ERROR_NOT_SUPPORTED : ERROR_NOT_FOUND;
}

/* ---- hosted network ---- */
static void hosted_state(DWORD s)
{
    DWORD d[3] = { hostedState, s, 0 }; /* old, new, reason */
    if (s == hostedState) return;
    hostedState = s;
    notify(SRC_HNWK, 0x1000, d, sizeof d);
}

DWORD WlanHostedNetworkQueryStatus(void *h, void **out, void *reserved)
{
    if (h != &opened) return ERROR_INVALID_HANDLE;
    uint8_t *p = calloc(1, 40);
    *(DWORD *)p = hostedState;
    if (hostedState == 2)
    {
        memcpy(p + 4, guid.b, 16);
        *(DWORD *)(p + 28) = 6;
        *(DWORD *)(p + 32) = 2437;
    }
    *out = p;
    return 0;
}

DWORD WlanHostedNetworkQueryProperty(void *h, DWORD op, DWORD *size, void **data, DWORD *type, void *reserved)
{
    if (h != &opened) return ERROR_INVALID_HANDLE;
    *type = 0;
    if (op == 3) return reply(&hostedEnabled, 4, size, data);
    if (op == 0) /* connection settings: DOT11_SSID, max peers */
    {
        DWORD c[10] = { hostedSsidLen };
        memcpy(c + 1, hostedSsid, hostedSsidLen);
        c[9] = 100;
        return reply(c, sizeof c, size, data);
    }
    return ERROR_NOT_SUPPORTED;
}

DWORD WlanHostedNetworkSetProperty(void *h, DWORD op, DWORD size, void *data, DWORD *reason, void *reserved)
{
    if (h != &opened) return ERROR_INVALID_HANDLE;
    *reason = 0;
    if (op == 3 && size >= 4)
    {
        hostedEnabled = *(DWORD *)data != 0;
        hosted_state(hostedEnabled ? 1 : 0);
        return 0;
    }
    if (op == 0 && size >= 36 && *(DWORD *)data <= 32)
    {
        hostedSsidLen = *(DWORD *)data;
        memcpy(hostedSsid, (uint8_t *)data + 4, hostedSsidLen);
        return 0;
    }
    return ERROR_INVALID_PARAMETER;
}

DWORD WlanHostedNetworkForceStop(void *h, DWORD *reason, void *reserved)
{
    if (h != &opened) return ERROR_INVALID_HANDLE;
    *reason = 0;
    if (hostedState == 2) hosted_state(1);
    return 0;
}

/* No vendor (IHV) extension on this adapter. */
DWORD WlanIhvControl(void *h, GUID *intf, DWORD type, DWORD inSize, void *in, DWORD outSize, void *out, DWORD *returned)
{
    *returned = 0;
    return is_ours(intf) ? ERROR_NOT_SUPPORTED : ERROR_NOT_FOUND;
}
