/*
 * Stand-in for the Windows wintrust.dll catalog administration functions that Elderen's WinTrustApi2.cs
 * (the Authenticode hash algorithms) and Elderen.Agent.FileInventory's CryptCATApi.cs (the security-catalog manager) call
 * (not the real thing). Built into libwintrust.so, which Mono loads for "wintrust.dll".
 * - The file hash reads the file through the descriptor that Mono hands in for a SafeFileHandle,
 *   without moving its position. A PE file gets its Authenticode digest: every byte in order but its
 *   checksum field, its certificate-table directory entry and the certificate data that entry points
 *   at; any other file the digest of all its bytes. SHA-1, or the algorithm that
 *   CryptCATAdminAcquireContext2 names ("SHA256"); OpenSSL's libcrypto hashes.
 * - The catalog store stands for Windows' CatRoot: /usr/share/CatRoot/{subsystem GUID}/ (/usr/share is
 *   the common application data folder as Mono sees it). Adding a catalog copies the file there under
 *   the name the caller gives; its content is not checked. Removing it deletes that file.
 * Strings are UTF-16 (Windows' WCHAR); errors are Win32 codes left in errno, which Mono reads for
 * Marshal.GetLastWin32Error.
 */
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include <openssl/evp.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_GEN_FAILURE 31
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define CATROOT "/usr/share/CatRoot"

typedef uint16_t WCHAR;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

/* DRIVER_ACTION_VERIFY, the subsystem used when the caller names none. */
static const GUID driver_action_verify = { 0xF750E6C3, 0x38EE, 0x11D1, { 0x85, 0xE5, 0x00, 0xC0, 0x4F, 0xC2, 0x95, 0xEE } };

/* An admin context: its hash algorithm and the folder of its subsystem's catalogs. */
typedef struct { const EVP_MD *md; char folder[PATH_MAX]; } CatAdmin;

/* A catalog context: the installed catalog's path. */
typedef struct { char path[PATH_MAX]; } CatInfo;

static int fail(int error)
{
	errno = error;
	return 0;
}

static int win32_error(int e)
{
	return e == ENOENT ? ERROR_FILE_NOT_FOUND : e == EACCES || e == EPERM ? ERROR_ACCESS_DENIED
		: e == EBADF ? ERROR_INVALID_HANDLE : ERROR_GEN_FAILURE;
}

/* UTF-16 to UTF-8; 0 when the text does not fit. */
static int utf8(const WCHAR *s, char *out, size_t size)
{
	size_t n = 0;
	for (; *s; s++) {
		uint32_t c = *s;
		if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
		if (n + 5 > size)
			return 0;
		if (c < 0x80)
			out[n++] = c;
		else if (c < 0x800) {
			out[n++] = 0xC0 | c >> 6;
			out[n++] = 0x80 | (c & 0x3F);
		} else if (c < 0x10000) {
			out[n++] = 0xE0 | c >> 12;
			out[n++] = 0x80 | (c >> 6 & 0x3F);
			out[n++] = 0x80 | (c & 0x3F);
		} else {
			out[n++] = 0xF0 | c >> 18;
			out[n++] = 0x80 | (c >> 12 & 0x3F);
			out[n++] = 0x80 | (c >> 6 & 0x3F);
			out[n++] = 0x80 | (c & 0x3F);
		}
	}
	out[n] = 0;
	return 1;
}

static int acquire(CatAdmin **phCatAdmin, const GUID *pgSubsystem, const EVP_MD *md)
{
	const GUID *g = pgSubsystem ? pgSubsystem : &driver_action_verify;
	CatAdmin *admin;

	if (!phCatAdmin || !md)
		return fail(ERROR_INVALID_PARAMETER);
	admin = calloc(1, sizeof *admin);
	admin->md = md;
	snprintf(admin->folder, sizeof admin->folder, CATROOT "/{%08X-%04X-%04X-%02X%02X-%02X%02X%02X%02X%02X%02X}",
		g->Data1, g->Data2, g->Data3, g->Data4[0], g->Data4[1], g->Data4[2], g->Data4[3],
		g->Data4[4], g->Data4[5], g->Data4[6], g->Data4[7]);
	*phCatAdmin = admin;
	return 1;
}

int CryptCATAdminAcquireContext(CatAdmin **phCatAdmin, const GUID *pgSubsystem, uint32_t dwFlags)
{
	return acquire(phCatAdmin, pgSubsystem, EVP_sha1());
}

int CryptCATAdminAcquireContext2(CatAdmin **phCatAdmin, const GUID *pgSubsystem, const WCHAR *pwszHashAlgorithm,
	const void *pStrongHashPolicy, uint32_t dwFlags)
{
	char name[32];

	if (!pwszHashAlgorithm)
		return acquire(phCatAdmin, pgSubsystem, EVP_sha1());
	if (!utf8(pwszHashAlgorithm, name, sizeof name))
		return fail(ERROR_INVALID_PARAMETER);
	return acquire(phCatAdmin, pgSubsystem, EVP_get_digestbyname(name));
}

int CryptCATAdminReleaseContext(CatAdmin *hCatAdmin, uint32_t dwFlags)
{
	if (!hCatAdmin)
		return fail(ERROR_INVALID_HANDLE);
	free(hCatAdmin);
	return 1;
}

static uint32_t u32(const uint8_t *p)
{
	return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24;
}

/*
 * The ranges of a PE file that its Authenticode digest leaves out, in file order (checksum,
 * certificate-table entry, certificate data); none when the file is not a PE image.
 */
static int pe_excluded(int fd, off_t size, off_t skip[3][2])
{
	uint8_t h[4096];
	ssize_t got = pread(fd, h, sizeof h, 0);
	uint32_t pe, opt, dirs, cert, cert_size;
	uint16_t magic, opt_size;
	int n = 0;

	if (got < 64 || h[0] != 'M' || h[1] != 'Z')
		return 0;
	pe = u32(h + 0x3C);
	if ((uint64_t)pe + 24 + 68 > (uint64_t)got || memcmp(h + pe, "PE\0\0", 4) != 0)
		return 0;
	opt = pe + 24;
	opt_size = h[pe + 20] | h[pe + 21] << 8;
	magic = h[opt] | h[opt + 1] << 8;
	if (magic == 0x10B)
		dirs = opt + 96;
	else if (magic == 0x20B)
		dirs = opt + 112;
	else
		return 0;
	skip[n][0] = opt + 64;
	skip[n++][1] = opt + 68;
	if (dirs + 40 <= (uint32_t)got && dirs + 40 <= opt + opt_size && u32(h + dirs - 4) > 4) {
		skip[n][0] = dirs + 32;
		skip[n++][1] = dirs + 40;
		cert = u32(h + dirs + 32);
		cert_size = u32(h + dirs + 36);
		if (cert_size && cert >= dirs + 40 && cert < size) {
			skip[n][0] = cert;
			skip[n++][1] = (off_t)cert + cert_size < size ? (off_t)cert + cert_size : size;
		}
	}
	return n;
}

static int calc_hash(const EVP_MD *md, intptr_t hFile, uint32_t *pcbHash, uint8_t *pbHash)
{
	uint32_t length = EVP_MD_size(md);
	int fd = (int)hFile, n, ok = 1;
	off_t skip[3][2], at = 0, end;
	struct stat st;
	uint8_t buffer[65536];
	EVP_MD_CTX *ctx;

	if (!pcbHash)
		return fail(ERROR_INVALID_PARAMETER);
	if (!pbHash) {
		*pcbHash = length;
		return 1;
	}
	if (*pcbHash < length) {
		*pcbHash = length;
		return fail(ERROR_INSUFFICIENT_BUFFER);
	}
	if (fstat(fd, &st) != 0)
		return fail(win32_error(errno));
	n = pe_excluded(fd, st.st_size, skip);
	ctx = EVP_MD_CTX_new();
	EVP_DigestInit_ex(ctx, md, NULL);
	for (int i = 0; i <= n && ok; i++) {
		end = i < n ? skip[i][0] : st.st_size;
		while (at < end && ok) {
			size_t want = end - at < (off_t)sizeof buffer ? (size_t)(end - at) : sizeof buffer;
			ssize_t got = pread(fd, buffer, want, at);
			if (got <= 0)
				ok = fail(got < 0 ? win32_error(errno) : ERROR_GEN_FAILURE);
			else {
				EVP_DigestUpdate(ctx, buffer, got);
				at += got;
			}
		}
		if (i < n && skip[i][1] > at)
			at = skip[i][1];
	}
	if (ok) {
		EVP_DigestFinal_ex(ctx, pbHash, NULL);
		*pcbHash = length;
	}
	EVP_MD_CTX_free(ctx);
	return ok;
}

int CryptCATAdminCalcHashFromFileHandle(intptr_t hFile, uint32_t *pcbHash, uint8_t *pbHash, uint32_t dwFlags)
{
	return calc_hash(EVP_sha1(), hFile, pcbHash, pbHash);
}

int CryptCATAdminCalcHashFromFileHandle2(CatAdmin *hCatAdmin, intptr_t hFile, uint32_t *pcbHash, uint8_t *pbHash,
	uint32_t dwFlags)
{
	if (!hCatAdmin)
		return fail(ERROR_INVALID_HANDLE);
	return calc_hash(hCatAdmin->md, hFile, pcbHash, pbHash);
}

/* The path of the catalog named name in the admin context's folder; 0 when it does not fit. */
static int catalog_path(const CatAdmin *admin, const WCHAR *name, char *path)
{
	char base[NAME_MAX + 1];
	return utf8(name, base, sizeof base) && snprintf(path, PATH_MAX, "%s/%s", admin->folder, base) < PATH_MAX;
}

CatInfo *CryptCATAdminAddCatalog(CatAdmin *hCatAdmin, const WCHAR *pwszCatalogFile, const WCHAR *pwszSelectBaseName,
	uint32_t dwFlags)
{
	char source[PATH_MAX], buffer[65536];
	CatInfo *info;
	int in, out, error = 0;
	ssize_t got;

	if (!hCatAdmin || !pwszCatalogFile || !pwszSelectBaseName) {
		errno = ERROR_INVALID_PARAMETER;
		return NULL;
	}
	info = calloc(1, sizeof *info);
	if (!utf8(pwszCatalogFile, source, sizeof source) || !catalog_path(hCatAdmin, pwszSelectBaseName, info->path)) {
		free(info);
		errno = ERROR_INVALID_PARAMETER;
		return NULL;
	}
	mkdir(CATROOT, 0755);
	mkdir(hCatAdmin->folder, 0755);
	in = open(source, O_RDONLY);
	out = in < 0 ? -1 : open(info->path, O_WRONLY | O_CREAT | O_TRUNC, 0644);
	if (out < 0)
		error = win32_error(errno);
	while (!error && (got = read(in, buffer, sizeof buffer)) != 0)
		if (got < 0 || write(out, buffer, got) != got)
			error = win32_error(errno);
	if (in >= 0)
		close(in);
	if (out >= 0 && close(out) != 0 && !error)
		error = win32_error(errno);
	if (error) {
		if (out >= 0)
			unlink(info->path);
		free(info);
		errno = error;
		return NULL;
	}
	return info;
}

int CryptCATAdminReleaseCatalogContext(CatAdmin *hCatAdmin, CatInfo *hCatInfo, uint32_t dwFlags)
{
	if (!hCatAdmin || !hCatInfo)
		return fail(ERROR_INVALID_HANDLE);
	free(hCatInfo);
	return 1;
}

int CryptCATAdminRemoveCatalog(CatAdmin *hCatAdmin, const WCHAR *pwszCatalogFile, uint32_t dwFlags)
{
	char path[PATH_MAX];

	if (!hCatAdmin || !pwszCatalogFile || !catalog_path(hCatAdmin, pwszCatalogFile, path))
		return fail(ERROR_INVALID_PARAMETER);
	if (unlink(path) != 0)
		return fail(win32_error(errno));
	return 1;
}
