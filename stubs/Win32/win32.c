/* Stand-in for the Windows DLLs user32.dll and kernel32.dll that the program calls through
 * P/Invoke (mapped here by <dllmap> in PeldaRel.dll.config). It keeps a table of top-level
 * windows with their titles, owner process, rectangle and show state, as set through these calls;
 * the player adds its main window with Stub_CreateWindow, and a change of a window's show state
 * or rectangle is written to the standard error. Memory figures come from /proc/meminfo.
 * Strings are UTF-16, as .NET marshals CharSet.Unicode. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

typedef uint16_t WCHAR;
typedef intptr_t HWND;
typedef int BOOL;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINT;

#define MAX_WINDOWS 16
#define MAX_TITLE 256
static struct {
    WCHAR title[MAX_TITLE];
    int32_t pid;
    RECT rect;
    int show;
} windows[MAX_WINDOWS];
static int window_count;
static POINT cursor;

static int valid(HWND h) { return h >= 1 && h <= window_count; }
static int wlen(const WCHAR *s) { int n = 0; while (s && s[n]) n++; return n; }

/* The player's main window, as the Unity player makes it. Returns its handle. */
HWND Stub_CreateWindow(const WCHAR *title, int32_t width, int32_t height)
{
    if (window_count == MAX_WINDOWS) return 0;
    int i = window_count++;
    int n = wlen(title);
    if (n >= MAX_TITLE) n = MAX_TITLE - 1;
    memcpy(windows[i].title, title, n * sizeof(WCHAR));
    windows[i].title[n] = 0;
    windows[i].pid = (int32_t)getpid();
    windows[i].rect.right = width;
    windows[i].rect.bottom = height;
    windows[i].show = 1;
    return i + 1;
}

typedef BOOL (*EnumWindowsProc)(HWND, intptr_t);
BOOL EnumWindows(EnumWindowsProc proc, intptr_t lparam)
{
    for (int i = 0; i < window_count; i++)
        if (!proc(i + 1, lparam)) break;
    return 1;
}

int GetWindowTextLength(HWND h) { return valid(h) ? wlen(windows[h - 1].title) : 0; }

int GetWindowText(HWND h, WCHAR *buffer, int max)
{
    if (!valid(h) || max <= 0) return 0;
    int n = wlen(windows[h - 1].title);
    if (n > max - 1) n = max - 1;
    memcpy(buffer, windows[h - 1].title, n * sizeof(WCHAR));
    buffer[n] = 0;
    return n;
}

uint32_t GetWindowThreadProcessId(HWND h, uint32_t *pid)
{
    if (!valid(h)) return 0;
    if (pid) *pid = (uint32_t)windows[h - 1].pid;
    return (uint32_t)windows[h - 1].pid;
}

HWND FindWindow(const WCHAR *cls, const WCHAR *title)
{
    for (int i = 0; i < window_count; i++)
    {
        int n = wlen(title);
        if (n == wlen(windows[i].title) && memcmp(title, windows[i].title, n * sizeof(WCHAR)) == 0) return i + 1;
    }
    return 0;
}

static void put_utf8(FILE *f, const WCHAR *s);

/* Writes the window's title, show state (SW_ number and name) and rectangle. */
static void report(HWND h)
{
    static const char *names[] = { "hidden", "normal", "minimized", "maximized" };
    RECT *r = &windows[h - 1].rect;
    int show = windows[h - 1].show;
    fputs("[window] ", stderr);
    put_utf8(stderr, windows[h - 1].title);
    fprintf(stderr, ": %s (%d) at %d,%d size %dx%d\n", show >= 0 && show < 4 ? names[show] : "shown", show,
            r->left, r->top, r->right - r->left, r->bottom - r->top);
}

BOOL ShowWindow(HWND h, int cmd)
{
    if (!valid(h)) return 0;
    int was = windows[h - 1].show != 0, changed = windows[h - 1].show != cmd;
    windows[h - 1].show = cmd;
    if (changed) report(h);
    return was;
}

#define SWP_NOSIZE 0x0001
#define SWP_NOMOVE 0x0002
BOOL SetWindowPos(HWND h, HWND after, int x, int y, int cx, int cy, unsigned flags)
{
    if (!valid(h)) return 0;
    RECT *r = &windows[h - 1].rect;
    int w = r->right - r->left, ht = r->bottom - r->top;
    if (!(flags & SWP_NOMOVE)) { r->left = x; r->top = y; }
    if (!(flags & SWP_NOSIZE)) { w = cx; ht = cy; }
    RECT old = *r;
    r->right = r->left + w;
    r->bottom = r->top + ht;
    if (memcmp(&old, r, sizeof old)) report(h);
    return 1;
}

BOOL GetWindowRect(HWND h, RECT *rect)
{
    if (!valid(h)) return 0;
    *rect = windows[h - 1].rect;
    return 1;
}

/* No dialog is shown: the message goes to the standard error and the box answers with its
 * default (first) button: OK for MB_OK, Yes for MB_YESNO and MB_YESNOCANCEL. */
static void put_utf8(FILE *f, const WCHAR *s)
{
    for (; s && *s; s++)
    {
        unsigned c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) { c = 0x10000 + ((c - 0xD800) << 10) + (s[1] - 0xDC00); s++; }
        if (c < 0x80) fputc(c, f);
        else if (c < 0x800) { fputc(0xC0 | c >> 6, f); fputc(0x80 | (c & 0x3F), f); }
        else if (c < 0x10000) { fputc(0xE0 | c >> 12, f); fputc(0x80 | (c >> 6 & 0x3F), f); fputc(0x80 | (c & 0x3F), f); }
        else { fputc(0xF0 | c >> 18, f); fputc(0x80 | (c >> 12 & 0x3F), f); fputc(0x80 | (c >> 6 & 0x3F), f); fputc(0x80 | (c & 0x3F), f); }
    }
}

int MessageBox(HWND h, const WCHAR *text, const WCHAR *caption, unsigned type)
{
    fputs("[MessageBox] ", stderr);
    put_utf8(stderr, caption);
    fputs(": ", stderr);
    put_utf8(stderr, text);
    fputc('\n', stderr);
    switch (type & 0xF)
    {
        case 3: case 4: return 6; /* MB_YESNOCANCEL, MB_YESNO: IDYES */
        default: return 1;        /* IDOK */
    }
}

BOOL BringWindowToTop(HWND h) { return valid(h); }
BOOL GetCursorPos(POINT *p) { *p = cursor; return 1; }
BOOL ReleaseCapture(void) { return 1; }
intptr_t SendMessage(HWND h, uint32_t msg, intptr_t wparam, intptr_t lparam) { return 0; }

typedef struct {
    uint32_t dwLength, dwMemoryLoad;
    uint64_t ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile,
             ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

static uint64_t meminfo(const char *key)
{
    FILE *f = fopen("/proc/meminfo", "r");
    char name[64];
    unsigned long long kb;
    uint64_t result = 0;
    if (!f) return 0;
    while (fscanf(f, "%63s %llu kB", name, &kb) == 2)
        if (strncmp(name, key, strlen(key)) == 0 && name[strlen(key)] == ':') { result = kb * 1024; break; }
    fclose(f);
    return result;
}

BOOL GlobalMemoryStatusEx(MEMORYSTATUSEX *m)
{
    m->ullTotalPhys = meminfo("MemTotal");
    m->ullAvailPhys = meminfo("MemAvailable");
    m->ullTotalPageFile = m->ullTotalPhys + meminfo("SwapTotal");
    m->ullAvailPageFile = m->ullAvailPhys + meminfo("SwapFree");
    m->ullTotalVirtual = (uint64_t)1 << 47;
    m->ullAvailVirtual = m->ullTotalVirtual;
    m->ullAvailExtendedVirtual = 0;
    m->dwMemoryLoad = m->ullTotalPhys ? (uint32_t)(100 - m->ullAvailPhys * 100 / m->ullTotalPhys) : 0;
    return m->ullTotalPhys != 0;
}
