/*
 * Stand-in for the Windows desktop library User32.dll, built as libUser32.dll.so for
 * InstanceChecker on Linux: a desktop with no top-level windows. EnumWindows calls back for no
 * window, and the other functions answer as Windows does for a window that does not exist.
 * DestroyIcon frees an icon of the shell32 stand-in, which is a libgdiplus image.
 */
#include <stdint.h>

typedef int32_t BOOL;
typedef BOOL (*WNDENUMPROC)(void *hWnd, intptr_t lParam);

BOOL EnumWindows(WNDENUMPROC lpEnumFunc, intptr_t lParam)
{
	(void)lpEnumFunc;
	(void)lParam;
	return 1;
}

uint32_t GetWindowThreadProcessId(void *hWnd, uint32_t *lpdwProcessId)
{
	(void)hWnd;
	if (lpdwProcessId != 0)
		*lpdwProcessId = 0;
	return 0;
}

BOOL IsIconic(void *hWnd)
{
	(void)hWnd;
	return 0;
}

BOOL ShowWindow(void *hWnd, int nCmdShow)
{
	(void)hWnd;
	(void)nCmdShow;
	return 0;
}

BOOL SetForegroundWindow(void *hWnd)
{
	(void)hWnd;
	return 0;
}

int GdipDisposeImage(void *image);

BOOL DestroyIcon(void *hIcon)
{
	return hIcon != 0 && GdipDisposeImage(hIcon) == 0;
}
