/*
 * Stand-in for the Windows user32.dll function that SyraTec's Helper.cs calls (not the real thing): the
 * shell32 stand-in hands out no icons, so there is none to destroy. Built into libuser32.so, which
 * Mono loads for "user32.dll".
 */
#include <stdint.h>

int DestroyIcon(intptr_t hIcon)
{
	return 1;
}
