/*
 * Stand-in for the Windows shell library shell32.dll, built as libshell32.dll.so for
 * FileServices.GetIcon on Linux. There is no shell here to ask for a file type's icon, so
 * SHGetFileInfo with SHGFI_ICON answers with a blank 32x32 icon, made by libgdiplus, that
 * System.Drawing's Icon.FromHandle can wrap.
 */
#include <stdint.h>

#define SHGFI_ICON 0x100
#define PixelFormat32bppARGB 0x26200A

typedef int32_t BOOL;

/* SHFILEINFO as FileServices marshals it (CharSet.Ansi). */
typedef struct
{
	void *hIcon;
	intptr_t iIcon;
	uint32_t dwAttributes;
	char szDisplayName[260];
	char szTypeName[80];
} SHFILEINFO;

typedef struct
{
	uint32_t GdiplusVersion;
	void *DebugEventCallback;
	BOOL SuppressBackgroundThread;
	BOOL SuppressExternalCodecs;
} GdiplusStartupInput;

int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, uint8_t *scan0, void **bitmap);
int GdipCreateHICONFromBitmap(void *bitmap, void **icon);
int GdipDisposeImage(void *image);

/* Non-zero with psfi->hIcon set for SHGFI_ICON; 0 for anything else or when GDI+ fails. */
void *SHGetFileInfo(const char *pszPath, uint32_t dwFileAttributes, SHFILEINFO *psfi, uint32_t cbFileInfo, uint32_t uFlags)
{
	static uintptr_t token;
	GdiplusStartupInput input = { 1, 0, 0, 0 };
	void *bitmap = 0, *icon = 0;

	(void)pszPath;
	(void)dwFileAttributes;
	if (psfi == 0 || cbFileInfo < sizeof(SHFILEINFO) || (uFlags & SHGFI_ICON) == 0)
		return 0;
	if (token == 0 && GdiplusStartup(&token, &input, 0) != 0)
		return 0;
	if (GdipCreateBitmapFromScan0(32, 32, 0, PixelFormat32bppARGB, 0, &bitmap) != 0)
		return 0;
	if (GdipCreateHICONFromBitmap(bitmap, &icon) != 0)
		icon = 0;
	GdipDisposeImage(bitmap);

	psfi->hIcon = icon;
	return icon;
}
