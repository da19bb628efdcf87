/*
 * Stand-in for the Windows shell32.dll function that SyraTec's Helper.cs calls (not the real thing):
 * there are no Windows icon resources here, so no icon is ever extracted. Built into
 * libshell32.so, which Mono loads for "shell32.dll".
 */
#include <stdint.h>

int ExtractIconEx(const char *lpszFile, int nIconIndex, intptr_t *phiconLarge, intptr_t *phiconSmall, int nIcons)
{
	return 0;
}
