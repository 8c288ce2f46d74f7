/* Stand-in for the Windows desktop (user32.dll), which this machine lacks: a desktop with no windows.
   Built into stubs/libuser32.so; Mono loads it for "user32.dll" when stubs/ is on LD_LIBRARY_PATH. */
#include <stdint.h>

typedef int (*EnumWindowsProc)(void *hWnd, void *lParam);

int EnumWindows(EnumWindowsProc proc, void *lParam) { (void)proc; (void)lParam; return 1; }

int GetWindowText(void *hWnd, char *text, int max) { (void)hWnd; if (max > 0) text[0] = 0; return 0; }

int SetWindowText(void *hWnd, const char *text) { (void)hWnd; (void)text; return 0; }

int IsWindowVisible(void *hWnd) { (void)hWnd; return 0; }

uint32_t GetWindowThreadProcessId(void *hWnd, uint32_t *processId) { (void)hWnd; if (processId) *processId = 0; return 0; }

int ShowWindowAsync(void *hWnd, int cmdShow) { (void)hWnd; (void)cmdShow; return 0; }

int SetForegroundWindow(void *hWnd) { (void)hWnd; return 0; }
