/*
 * Stand-in for the Windows advapi32.dll registry functions that SyraTec's Helper.cs calls (not the real
 * thing): a key is a folder of Mono's emulated registry (HKLM under /etc/mono/registry/LocalMachine,
 * HKCU under ~/.mono/registry/CurrentUser, one folder a key, named in lower case), and its last
 * write time is that folder's modification time. Built into libadvapi32.so, which Mono loads for
 * "advapi32.dll".
 */
#include <ctype.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define HKEY_CURRENT_USER ((int)0x80000001)
#define HKEY_LOCAL_MACHINE ((int)0x80000002)
#define MAX_KEYS 256

typedef struct { uint32_t dwLowDateTime, dwHighDateTime; } FILETIME;

/* Open keys: the handle is the slot number plus one, since callers pass it back as a 32-bit int. */
static char *open_keys[MAX_KEYS];

int RegOpenKeyEx(int hKey, const char *subKey, int ulOptions, int samDesired, intptr_t *phkResult)
{
	char path[PATH_MAX];
	const char *base = getenv("MONO_REGISTRY_PATH");
	int n;
	struct stat st;

	*phkResult = 0;
	if (hKey == HKEY_LOCAL_MACHINE)
		n = snprintf(path, sizeof path, "%s/LocalMachine/", base ? base : "/etc/mono/registry");
	else if (hKey == HKEY_CURRENT_USER)
		n = snprintf(path, sizeof path, "%s/.mono/registry/CurrentUser/", getenv("HOME"));
	else
		return ERROR_INVALID_HANDLE;
	for (const char *c = subKey; *c && n < PATH_MAX - 1; c++)
		path[n++] = *c == '\\' ? '/' : tolower((unsigned char)*c);
	path[n] = 0;
	if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode))
		return ERROR_FILE_NOT_FOUND;
	for (int i = 0; i < MAX_KEYS; i++)
		if (!open_keys[i]) {
			open_keys[i] = strdup(path);
			*phkResult = i + 1;
			return ERROR_SUCCESS;
		}
	return ERROR_INVALID_HANDLE;
}

int RegQueryInfoKey(intptr_t hKey, char **lpClass, uint32_t *lpcbClass, void *lpReserved,
	uint32_t *lpcSubKeys, uint32_t *lpcbMaxSubKeyLen, uint32_t *lpcbMaxClassLen,
	uint32_t *lpcValues, uint32_t *lpcbMaxValueNameLen, uint32_t *lpcbMaxValueLen,
	uint32_t *lpcbSecurityDescriptor, FILETIME *lpftLastWriteTime)
{
	struct stat st;
	uint64_t ft;

	if (hKey < 1 || hKey > MAX_KEYS || !open_keys[hKey - 1] || stat(open_keys[hKey - 1], &st) != 0)
		return ERROR_INVALID_HANDLE;
	*lpClass = NULL;
	*lpcbClass = 0;
	*lpcSubKeys = *lpcbMaxSubKeyLen = *lpcbMaxClassLen = 0;
	*lpcValues = *lpcbMaxValueNameLen = *lpcbMaxValueLen = *lpcbSecurityDescriptor = 0;
	/* FILETIME counts 100 ns from 1601-01-01; Unix time counts seconds from 1970-01-01. */
	ft = ((uint64_t)st.st_mtim.tv_sec + 11644473600ULL) * 10000000ULL + st.st_mtim.tv_nsec / 100;
	lpftLastWriteTime->dwLowDateTime = (uint32_t)ft;
	lpftLastWriteTime->dwHighDateTime = (uint32_t)(ft >> 32);
	return ERROR_SUCCESS;
}

int RegCloseKey(int hKey)
{
	if (hKey < 1 || hKey > MAX_KEYS || !open_keys[hKey - 1])
		return ERROR_INVALID_HANDLE;
	free(open_keys[hKey - 1]);
	open_keys[hKey - 1] = NULL;
	return ERROR_SUCCESS;
}
