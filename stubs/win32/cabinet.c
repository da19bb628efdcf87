/*
 * Stand-in for the Windows cabinet.dll (FCI/FDI) functions that Elderen's CabSdk declares (not the real thing):
 * it writes and reads Microsoft cabinet files of one cabinet and one folder, stored (type NONE) or MSZIP
 * ("CK" and a raw deflate stream per data block of up to 32 KB, the block before as preset dictionary),
 * with zlib doing the deflate and inflate. Every file, memory and progress step goes through the caller's
 * callbacks; errors come back in the caller's ERF as FCIERR_ and FDIERROR_ codes. Paths that FCI and FDI
 * build from a folder and a name take '\' as '/'. Built into libcabinet.so, which Mono loads for "cabinet.dll".
 */
#include <stdint.h>
#include <string.h>
#include <zlib.h>

/* The Windows layouts, as Elderen's CabError, FciCurrentCab, FdiCabinetInfo and FdiNotification declare them. */
typedef struct { int32_t erfOper, erfType, fError; } ERF;

typedef struct {
	uint32_t cb, cbFolderThresh, cbReserveCFHeader, cbReserveCFFolder, cbReserveCFData;
	int32_t iCab, iDisk, fFailOnIncompressible;
	uint16_t setID;
	char szDisk[256], szCab[256], szCabPath[256];
} CCAB;

typedef struct {
	int32_t cbCabinet;
	uint16_t cFolders, cFiles, setID, iCabinet;
	int32_t fReserve, hasprev, hasnext;
} FDICABINETINFO;

typedef struct {
	int32_t cb;
	char *psz1, *psz2, *psz3;
	void *pv;
	intptr_t hf;
	uint16_t date, time, attribs, setID, iCabinet, iFolder;
	int32_t fdie;
} FDINOTIFICATION;

typedef void *(*PFNALLOC)(uint32_t cb);
typedef void (*PFNFREE)(void *p);
typedef int (*PFNFCIFILEPLACED)(CCAB *pccab, char *pszFile, int32_t cbFile, int fContinuation, void *pv);
typedef intptr_t (*PFNFCIOPEN)(char *pszFile, int oflag, int pmode, int *err, void *pv);
typedef int (*PFNFCIREAD)(intptr_t hf, void *memory, uint32_t cb, int *err, void *pv);
typedef int (*PFNFCICLOSE)(intptr_t hf, int *err, void *pv);
typedef int32_t (*PFNFCISEEK)(intptr_t hf, int32_t dist, int seektype, int *err, void *pv);
typedef int (*PFNFCIDELETE)(char *pszFile, int *err, void *pv);
typedef int (*PFNFCIGETTEMPFILE)(char *pszTempName, int cbTempName, void *pv);
typedef int (*PFNFCIGETNEXTCABINET)(CCAB *pccab, uint32_t cbPrevCab, void *pv);
typedef int32_t (*PFNFCISTATUS)(uint32_t typeStatus, uint32_t cb1, uint32_t cb2, void *pv);
typedef intptr_t (*PFNFCIGETOPENINFO)(char *pszName, uint16_t *pdate, uint16_t *ptime, uint16_t *pattribs, int *err, void *pv);
typedef intptr_t (*PFNOPEN)(char *pszFile, int oflag, int pmode);
typedef int (*PFNREAD)(intptr_t hf, void *pv, uint32_t cb);
typedef int (*PFNCLOSE)(intptr_t hf);
typedef int32_t (*PFNSEEK)(intptr_t hf, int32_t dist, int seektype);
typedef intptr_t (*PFNFDINOTIFY)(int fdint, FDINOTIFICATION *pfdin);

enum { FCIERR_OPEN_SRC = 1, FCIERR_READ_SRC, FCIERR_ALLOC_FAIL, FCIERR_TEMP_FILE, FCIERR_BAD_COMPR_TYPE, FCIERR_CAB_FILE,
	FCIERR_USER_ABORT, FCIERR_MCI_FAIL, FCIERR_CAB_FORMAT_LIMIT };
enum { FDIERROR_CABINET_NOT_FOUND = 1, FDIERROR_NOT_A_CABINET, FDIERROR_UNKNOWN_CABINET_VERSION, FDIERROR_CORRUPT_CABINET,
	FDIERROR_ALLOC_FAIL, FDIERROR_BAD_COMPR_TYPE, FDIERROR_MDI_FAIL, FDIERROR_TARGET_FILE, FDIERROR_RESERVE_MISMATCH,
	FDIERROR_WRONG_CABINET, FDIERROR_USER_ABORT };
enum { fdintCABINET_INFO, fdintPARTIAL_FILE, fdintCOPY_FILE, fdintCLOSE_FILE_INFO };
enum { statusFile, statusFolder, statusCabinet };

#define TCOMP_NONE 0
#define TCOMP_MSZIP 1
#define _O_RDONLY 0x0000
#define _O_RDWR 0x0002
#define _O_CREAT 0x0100
#define _O_TRUNC 0x0200
#define _O_BINARY 0x8000
#define _O_SEQUENTIAL 0x0020
#define _S_IWRITE 0x0080
#define _S_IREAD 0x0100
#define _A_EXEC 0x40
#define _A_NAME_IS_UTF 0x80
#define CB_BLOCK 32768
#define CB_COMPRESSED (CB_BLOCK + 6144)
#define CB_HEADER 36
#define CB_MAX_NAME 256

static void put16(unsigned char *p, unsigned v) { p[0] = v; p[1] = v >> 8; }
static void put32(unsigned char *p, uint32_t v) { put16(p, v & 0xFFFF); put16(p + 2, v >> 16); }
static unsigned get16(const unsigned char *p) { return p[0] | p[1] << 8; }
static uint32_t get32(const unsigned char *p) { return get16(p) | (uint32_t)get16(p + 2) << 16; }

static void set_error(ERF *erf, int oper, int type)
{
	if (erf)
	{
		erf->erfOper = oper;
		erf->erfType = type;
		erf->fError = 1;
	}
}

/* The CFDATA checksum: the little-endian 32-bit words XORed, the last 1 to 3 bytes taken high byte first. */
static uint32_t checksum(const unsigned char *p, unsigned cb, uint32_t seed)
{
	uint32_t sum = seed, tail = 0;
	for (; cb >= 4; cb -= 4, p += 4)
		sum ^= get32(p);
	for (; cb > 0; cb--)
		tail |= (uint32_t)*p++ << (8 * (cb - 1));
	return sum ^ tail;
}

static uint32_t block_checksum(const unsigned char *header, const unsigned char *data, unsigned cbData)
{
	return checksum(header + 4, 4, checksum(data, cbData, 0));
}

/* FCI and FDI contexts start with the caller's allocator, which zlib uses too. */
typedef struct { PFNALLOC alloc; PFNFREE free; } MEM;

static voidpf z_alloc(voidpf opaque, uInt items, uInt size) { return ((MEM *)opaque)->alloc(items * size); }
static void z_free(voidpf opaque, voidpf p) { ((MEM *)opaque)->free(p); }

/* Folder plus name, with the Windows separator as this system's. */
static int join_path(char *dest, const char *folder, const char *name)
{
	size_t lf = strlen(folder), ln = strlen(name);
	if (lf + ln >= 2 * CB_MAX_NAME)
		return 0;
	memcpy(dest, folder, lf);
	memcpy(dest + lf, name, ln + 1);
	for (; *dest; dest++)
		if (*dest == '\\')
			*dest = '/';
	return 1;
}

/* ---- FCI ---- */

typedef struct {
	MEM mem;
	ERF *erf;
	PFNFCIFILEPLACED placed;
	PFNFCIOPEN open;
	PFNFCIREAD read, write;
	PFNFCICLOSE close;
	PFNFCISEEK seek;
	PFNFCIDELETE del;
	void *pv;
	CCAB ccab;
	z_stream z;
	int zReady;
	char tempName[CB_MAX_NAME];
	intptr_t temp;              /* the CFDATA blocks of the folder, copied into the cabinet on flush */
	uint32_t dataSize, folderSize, inLen, prevLen, filesLen, filesCap;
	int folderType;             /* -1 until the first file */
	unsigned cData, cFiles;
	unsigned char *files;       /* the CFFILE entries */
	unsigned char in[CB_BLOCK], prev[CB_BLOCK], out[CB_COMPRESSED];
} FCI;

static int fci_fail(FCI *f, int oper, int type)
{
	set_error(f->erf, oper, type);
	return 0;
}

/* Compresses the gathered input into one CFDATA block in the temporary file. */
static int fci_block(FCI *f, PFNFCISTATUS status)
{
	unsigned char header[8];
	unsigned char *data = f->in;
	uint32_t cb = f->inLen;
	int err = 0;

	if (f->folderType == TCOMP_MSZIP)
	{
		deflateReset(&f->z);
		if (f->prevLen)
			deflateSetDictionary(&f->z, f->prev, f->prevLen);
		f->out[0] = 'C';
		f->out[1] = 'K';
		f->z.next_in = f->in;
		f->z.avail_in = f->inLen;
		f->z.next_out = f->out + 2;
		f->z.avail_out = CB_COMPRESSED - 2;
		if (deflate(&f->z, Z_FINISH) != Z_STREAM_END)
			return fci_fail(f, FCIERR_MCI_FAIL, 0);
		data = f->out;
		cb = CB_COMPRESSED - f->z.avail_out;
	}
	put16(header + 4, cb);
	put16(header + 6, f->inLen);
	put32(header, block_checksum(header, data, cb));
	if (f->cData == 0xFFFF)
		return fci_fail(f, FCIERR_CAB_FORMAT_LIMIT, 0);
	if (f->write(f->temp, header, 8, &err, f->pv) != 8 || f->write(f->temp, data, cb, &err, f->pv) != (int)cb)
		return fci_fail(f, FCIERR_TEMP_FILE, err);
	f->cData++;
	f->dataSize += 8 + cb;
	memcpy(f->prev, f->in, f->inLen);
	f->prevLen = f->inLen;
	f->inLen = 0;
	if (status && status(statusFile, cb, f->prevLen, f->pv) == -1)
		return fci_fail(f, FCIERR_USER_ABORT, 0);
	return 1;
}

int FCIDestroy(FCI *f)
{
	int err = 0;
	if (!f)
		return 0;
	if (f->temp != -1)
	{
		f->close(f->temp, &err, f->pv);
		f->del(f->tempName, &err, f->pv);
	}
	if (f->zReady)
		deflateEnd(&f->z);
	if (f->files)
		f->mem.free(f->files);
	f->mem.free(f);
	return 1;
}

FCI *FCICreate(ERF *perf, PFNFCIFILEPLACED fnFilePlaced, PFNALLOC fnAlloc, PFNFREE fnFree, PFNFCIOPEN fnOpen, PFNFCIREAD fnRead,
	PFNFCIREAD fnWrite, PFNFCICLOSE fnClose, PFNFCISEEK fnSeek, PFNFCIDELETE fnDelete, PFNFCIGETTEMPFILE fnTempFile, CCAB *pccab, void *pv)
{
	int err = 0;
	FCI *f = fnAlloc(sizeof(FCI));
	if (!f)
	{
		set_error(perf, FCIERR_ALLOC_FAIL, 0);
		return NULL;
	}
	memset(f, 0, sizeof(FCI));
	f->mem.alloc = fnAlloc;
	f->mem.free = fnFree;
	f->erf = perf;
	f->placed = fnFilePlaced;
	f->open = fnOpen;
	f->read = fnRead;
	f->write = fnWrite;
	f->close = fnClose;
	f->seek = fnSeek;
	f->del = fnDelete;
	f->pv = pv;
	f->ccab = *pccab;
	f->folderType = -1;
	f->temp = -1;
	f->z.zalloc = z_alloc;
	f->z.zfree = z_free;
	f->z.opaque = &f->mem;
	if (deflateInit2(&f->z, Z_BEST_COMPRESSION, Z_DEFLATED, -15, 8, Z_DEFAULT_STRATEGY) != Z_OK)
	{
		fci_fail(f, FCIERR_ALLOC_FAIL, 0);
		FCIDestroy(f);
		return NULL;
	}
	f->zReady = 1;
	if (!fnTempFile(f->tempName, sizeof(f->tempName), pv)
		|| (f->temp = fnOpen(f->tempName, _O_BINARY | _O_RDWR | _O_CREAT | _O_TRUNC, _S_IREAD | _S_IWRITE, &err, pv)) == -1)
	{
		fci_fail(f, FCIERR_TEMP_FILE, err);
		FCIDestroy(f);
		return NULL;
	}
	return f;
}

int FCIAddFile(FCI *f, char *pszSourceFile, char *pszFileName, int fExecute, PFNFCIGETNEXTCABINET fnGetNextCab,
	PFNFCISTATUS fnStatus, PFNFCIGETOPENINFO fnGetOpenInfo, uint16_t typeCompress)
{
	uint16_t date = 0, time = 0, attribs = 0;
	uint32_t start = f->folderSize, cbFile = 0, cbName = strlen(pszFileName) + 1;
	int type = typeCompress & 0x000F, err = 0, n;
	intptr_t hf;
	unsigned char *entry;
	const char *c;

	/* One folder: a file of another compression type would need a second. */
	if ((type != TCOMP_NONE && type != TCOMP_MSZIP) || (f->folderType != -1 && f->folderType != type))
		return fci_fail(f, FCIERR_BAD_COMPR_TYPE, 0);
	if (f->cFiles == 0xFFFF || cbName > CB_MAX_NAME)
		return fci_fail(f, FCIERR_CAB_FORMAT_LIMIT, 0);
	hf = fnGetOpenInfo(pszSourceFile, &date, &time, &attribs, &err, f->pv);
	if (hf == -1 || hf == 0)
		return fci_fail(f, FCIERR_OPEN_SRC, err);
	f->folderType = type;
	while ((n = f->read(hf, f->in + f->inLen, CB_BLOCK - f->inLen, &err, f->pv)) > 0)
	{
		f->inLen += n;
		cbFile += n;
		if (f->inLen == CB_BLOCK && !fci_block(f, fnStatus))
		{
			f->close(hf, &err, f->pv);
			return 0;
		}
	}
	f->close(hf, &err, f->pv);
	if (n < 0)
		return fci_fail(f, FCIERR_READ_SRC, err);
	f->folderSize += cbFile;

	if (f->filesLen + 16 + cbName > f->filesCap)
	{
		uint32_t cap = (f->filesCap + 16 + cbName) * 2;
		unsigned char *files = f->mem.alloc(cap);
		if (!files)
			return fci_fail(f, FCIERR_ALLOC_FAIL, 0);
		if (f->files)
		{
			memcpy(files, f->files, f->filesLen);
			f->mem.free(f->files);
		}
		f->files = files;
		f->filesCap = cap;
	}
	entry = f->files + f->filesLen;
	put32(entry, cbFile);
	put32(entry + 4, start);
	put16(entry + 8, 0);
	put16(entry + 10, date);
	put16(entry + 12, time);
	for (c = pszFileName; *c; c++)
		if (*c & 0x80)
			attribs |= _A_NAME_IS_UTF;
	put16(entry + 14, attribs | (fExecute ? _A_EXEC : 0));
	memcpy(entry + 16, pszFileName, cbName);
	f->filesLen += 16 + cbName;
	f->cFiles++;
	if (f->placed(&f->ccab, pszFileName, cbFile, 0, f->pv) == -1)
		return fci_fail(f, FCIERR_USER_ABORT, 0);
	return 1;
}

/* Writes the cabinet: header, the folder, the file entries, then the data blocks from the temporary file.
   Only one cabinet is made, so fGetNextCab asks for nothing. */
int FCIFlushCabinet(FCI *f, int fGetNextCab, PFNFCIGETNEXTCABINET fnGetNextCab, PFNFCISTATUS fnStatus)
{
	unsigned char header[CB_HEADER + 8];
	char path[2 * CB_MAX_NAME];
	uint32_t total, copied;
	int err = 0, n;
	intptr_t cab;

	if (f->inLen && !fci_block(f, fnStatus))
		return 0;
	if (f->cFiles == 0)
		return 1;
	total = sizeof(header) + f->filesLen + f->dataSize;
	if (fnStatus && (fnStatus(statusFolder, f->dataSize, f->dataSize, f->pv) == -1 || fnStatus(statusCabinet, total, total, f->pv) == -1))
		return fci_fail(f, FCIERR_USER_ABORT, 0);

	memset(header, 0, sizeof(header));
	memcpy(header, "MSCF", 4);
	put32(header + 8, total);
	put32(header + 16, sizeof(header));
	header[24] = 3;
	header[25] = 1;
	put16(header + 26, 1);
	put16(header + 28, f->cFiles);
	put16(header + 32, f->ccab.setID);
	put16(header + 34, f->ccab.iCab);
	put32(header + CB_HEADER, sizeof(header) + f->filesLen);
	put16(header + CB_HEADER + 4, f->cData);
	put16(header + CB_HEADER + 6, f->folderType);

	if (!join_path(path, f->ccab.szCabPath, f->ccab.szCab))
		return fci_fail(f, FCIERR_CAB_FILE, 0);
	cab = f->open(path, _O_BINARY | _O_RDWR | _O_CREAT | _O_TRUNC, _S_IREAD | _S_IWRITE, &err, f->pv);
	if (cab == -1)
		return fci_fail(f, FCIERR_CAB_FILE, err);
	if (f->write(cab, header, sizeof(header), &err, f->pv) != sizeof(header)
		|| f->write(cab, f->files, f->filesLen, &err, f->pv) != (int)f->filesLen
		|| f->seek(f->temp, 0, 0, &err, f->pv) != 0)
	{
		f->close(cab, &err, f->pv);
		return fci_fail(f, FCIERR_CAB_FILE, err);
	}
	for (copied = 0; copied < f->dataSize; copied += n)
	{
		n = f->dataSize - copied < CB_BLOCK ? f->dataSize - copied : CB_BLOCK;
		if (f->read(f->temp, f->in, n, &err, f->pv) != n || f->write(cab, f->in, n, &err, f->pv) != n)
		{
			f->close(cab, &err, f->pv);
			return fci_fail(f, FCIERR_CAB_FILE, err);
		}
	}
	if (f->close(cab, &err, f->pv) != 0)
		return fci_fail(f, FCIERR_CAB_FILE, err);

	/* The temporary file is written over from its start for the next cabinet. */
	f->seek(f->temp, 0, 0, &err, f->pv);
	f->dataSize = f->folderSize = f->inLen = f->prevLen = f->filesLen = 0;
	f->cData = f->cFiles = 0;
	f->folderType = -1;
	return 1;
}

/* ---- FDI ---- */

typedef struct {
	MEM mem;
	PFNOPEN open;
	PFNREAD read, write;
	PFNCLOSE close;
	PFNSEEK seek;
	ERF *erf;
	z_stream z;
	int zReady;
	/* The folder being decompressed, for FDICopy. */
	intptr_t cab;
	unsigned cbDataReserve, blocksLeft;
	uint32_t nextBlock, outStart, outLen, prevLen;
	int type;
	unsigned char *out, *prev;
	unsigned char blocks[2][CB_BLOCK], compressed[CB_COMPRESSED + 255 + 8];
	char name[CB_MAX_NAME + 1], nextCab[CB_MAX_NAME], nextDisk[CB_MAX_NAME];
} FDI;

static int fdi_fail(FDI *d, int oper)
{
	set_error(d->erf, oper, 0);
	return 0;
}

FDI *FDICreate(PFNALLOC pfnalloc, PFNFREE pfnfree, PFNOPEN pfnopen, PFNREAD pfnread, PFNREAD pfnwrite, PFNCLOSE pfnclose,
	PFNSEEK pfnseek, int cpuType, ERF *perf)
{
	FDI *d = pfnalloc(sizeof(FDI));
	if (!d)
	{
		set_error(perf, FDIERROR_ALLOC_FAIL, 0);
		return NULL;
	}
	memset(d, 0, sizeof(FDI));
	d->mem.alloc = pfnalloc;
	d->mem.free = pfnfree;
	d->open = pfnopen;
	d->read = pfnread;
	d->write = pfnwrite;
	d->close = pfnclose;
	d->seek = pfnseek;
	d->erf = perf;
	d->z.zalloc = z_alloc;
	d->z.zfree = z_free;
	d->z.opaque = &d->mem;
	if (inflateInit2(&d->z, -15) != Z_OK)
	{
		set_error(perf, FDIERROR_ALLOC_FAIL, 0);
		pfnfree(d);
		return NULL;
	}
	d->zReady = 1;
	return d;
}

int FDIDestroy(FDI *d)
{
	if (!d)
		return 0;
	if (d->zReady)
		inflateEnd(&d->z);
	d->mem.free(d);
	return 1;
}

/* Reads the 36-byte CFHEADER at the file's position. */
static int fdi_header(FDI *d, intptr_t hf, unsigned char *h)
{
	if (d->read(hf, h, CB_HEADER) != CB_HEADER || memcmp(h, "MSCF", 4) != 0)
		return fdi_fail(d, FDIERROR_NOT_A_CABINET);
	if (h[25] != 1)
		return fdi_fail(d, FDIERROR_UNKNOWN_CABINET_VERSION);
	return 1;
}

int FDIIsCabinet(FDI *d, intptr_t hf, FDICABINETINFO *pfdici)
{
	unsigned char h[CB_HEADER];
	unsigned flags;
	if (!fdi_header(d, hf, h))
		return 0;
	flags = get16(h + 30);
	pfdici->cbCabinet = get32(h + 8);
	pfdici->cFolders = get16(h + 26);
	pfdici->cFiles = get16(h + 28);
	pfdici->setID = get16(h + 32);
	pfdici->iCabinet = get16(h + 34);
	pfdici->fReserve = (flags & 4) != 0;
	pfdici->hasprev = (flags & 1) != 0;
	pfdici->hasnext = (flags & 2) != 0;
	return 1;
}

/* A NUL-terminated string of the header, read a byte at a time. */
static int fdi_string(FDI *d, char *dest)
{
	int i;
	for (i = 0; i < CB_MAX_NAME; i++)
	{
		if (d->read(d->cab, dest + i, 1) != 1)
			return fdi_fail(d, FDIERROR_CORRUPT_CABINET);
		if (dest[i] == 0)
			return 1;
	}
	return fdi_fail(d, FDIERROR_CORRUPT_CABINET);
}

/* Decompresses the folder's next CFDATA block into d->out; the block before stays in d->prev. */
static int fdi_block(FDI *d)
{
	unsigned char *h = d->compressed, *data;
	unsigned cbData, cbUncomp;
	uint32_t sum;

	if (d->blocksLeft == 0 || d->seek(d->cab, d->nextBlock, 0) != (int32_t)d->nextBlock
		|| d->read(d->cab, h, 8 + d->cbDataReserve) != (int)(8 + d->cbDataReserve))
		return fdi_fail(d, FDIERROR_CORRUPT_CABINET);
	cbData = get16(h + 4);
	cbUncomp = get16(h + 6);
	data = h + 8 + d->cbDataReserve;
	if (cbData > CB_COMPRESSED || cbUncomp > CB_BLOCK || d->read(d->cab, data, cbData) != (int)cbData)
		return fdi_fail(d, FDIERROR_CORRUPT_CABINET);
	sum = checksum(data, cbData, 0);
	if (get32(h) != 0 && get32(h) != checksum(h + 4, 4 + d->cbDataReserve, sum))
		return fdi_fail(d, FDIERROR_CORRUPT_CABINET);
	d->nextBlock += 8 + d->cbDataReserve + cbData;
	d->blocksLeft--;
	d->outStart += d->outLen;
	d->prev = d->out;
	d->prevLen = d->outLen;
	d->out = d->blocks[d->out == d->blocks[0]];
	d->outLen = cbUncomp;

	if (d->type == TCOMP_NONE)
	{
		if (cbData != cbUncomp)
			return fdi_fail(d, FDIERROR_CORRUPT_CABINET);
		memcpy(d->out, data, cbData);
		return 1;
	}
	if (d->type != TCOMP_MSZIP)
		return fdi_fail(d, FDIERROR_BAD_COMPR_TYPE);
	if (cbData < 2 || data[0] != 'C' || data[1] != 'K')
		return fdi_fail(d, FDIERROR_CORRUPT_CABINET);
	inflateReset(&d->z);
	if (d->prevLen && inflateSetDictionary(&d->z, d->prev, d->prevLen) != Z_OK)
		return fdi_fail(d, FDIERROR_MDI_FAIL);
	d->z.next_in = data + 2;
	d->z.avail_in = cbData - 2;
	d->z.next_out = d->out;
	d->z.avail_out = CB_BLOCK;
	if (inflate(&d->z, Z_FINISH) != Z_STREAM_END || CB_BLOCK - d->z.avail_out != cbUncomp)
		return fdi_fail(d, FDIERROR_CORRUPT_CABINET);
	return 1;
}

/* Starts folder f again at its first data block. */
static int fdi_folder(FDI *d, uint32_t at)
{
	unsigned char folder[8];
	if (d->seek(d->cab, at, 0) != (int32_t)at || d->read(d->cab, folder, 8) != 8)
		return fdi_fail(d, FDIERROR_CORRUPT_CABINET);
	d->nextBlock = get32(folder);
	d->blocksLeft = get16(folder + 4);
	d->type = get16(folder + 6) & 0x000F;
	d->outStart = d->outLen = d->prevLen = 0;
	d->out = d->blocks[0];
	return 1;
}

/* Writes cb bytes of the folder, from offset start on, into hf. */
static int fdi_copy(FDI *d, intptr_t hf, uint32_t start, uint32_t cb)
{
	uint32_t n;
	while (cb > 0)
	{
		while (start >= d->outStart + d->outLen)
			if (!fdi_block(d))
				return 0;
		n = d->outStart + d->outLen - start;
		if (n > cb)
			n = cb;
		if (d->write(hf, d->out + (start - d->outStart), n) != (int)n)
			return fdi_fail(d, FDIERROR_TARGET_FILE);
		start += n;
		cb -= n;
	}
	return 1;
}

int FDICopy(FDI *d, char *pszCabinet, char *pszCabPath, int flags, PFNFDINOTIFY pfnfdin, void *pfnfdid, void *pvUser)
{
	unsigned char h[CB_HEADER], entry[16 + CB_MAX_NAME + 1], reserve[4] = { 0, 0, 0, 0 };
	char path[2 * CB_MAX_NAME];
	FDINOTIFICATION fdin;
	unsigned cFolders, cFiles, cbFolderReserve, i, iFolder = 0xFFFF, f;
	uint32_t pos, coffFirstFolder;
	int ok = 0, r;
	intptr_t hf;

	if (!join_path(path, pszCabPath, pszCabinet) || (d->cab = d->open(path, _O_BINARY | _O_RDONLY | _O_SEQUENTIAL, 0)) == -1)
		return fdi_fail(d, FDIERROR_CABINET_NOT_FOUND);
	if (!fdi_header(d, d->cab, h))
		goto done;
	cFolders = get16(h + 26);
	cFiles = get16(h + 28);
	if ((get16(h + 30) & 4) && d->read(d->cab, reserve, 4) != 4)
	{
		fdi_fail(d, FDIERROR_CORRUPT_CABINET);
		goto done;
	}
	d->cbDataReserve = reserve[3];
	cbFolderReserve = reserve[2];
	pos = CB_HEADER + (get16(h + 30) & 4 ? 4 + get16(reserve) : 0);
	d->nextCab[0] = d->nextDisk[0] = 0;
	if (d->seek(d->cab, pos, 0) != (int32_t)pos
		|| ((get16(h + 30) & 1) && (!fdi_string(d, d->name) || !fdi_string(d, d->name)))
		|| ((get16(h + 30) & 2) && (!fdi_string(d, d->nextCab) || !fdi_string(d, d->nextDisk))))
		goto done;
	coffFirstFolder = d->seek(d->cab, 0, 1);

	memset(&fdin, 0, sizeof(fdin));
	fdin.psz1 = d->nextCab;
	fdin.psz2 = d->nextDisk;
	fdin.psz3 = pszCabPath;
	fdin.setID = get16(h + 32);
	fdin.iCabinet = get16(h + 34);
	fdin.pv = pvUser;
	if (pfnfdin(fdintCABINET_INFO, &fdin) == -1)
	{
		fdi_fail(d, FDIERROR_USER_ABORT);
		goto done;
	}

	for (i = 0, pos = get32(h + 16); i < cFiles; i++)
	{
		/* One file entry: its fixed part and a name of at most 256 bytes. */
		r = d->seek(d->cab, pos, 0) == (int32_t)pos ? d->read(d->cab, entry, sizeof(entry)) : -1;
		if (r < 17 || !memchr(entry + 16, 0, r - 16))
		{
			fdi_fail(d, FDIERROR_CORRUPT_CABINET);
			goto done;
		}
		strcpy(d->name, (char *)entry + 16);
		pos += 16 + strlen(d->name) + 1;
		f = get16(entry + 8);
		memset(&fdin, 0, sizeof(fdin));
		fdin.psz1 = d->name;
		fdin.pv = pvUser;
		fdin.cb = get32(entry);
		fdin.date = get16(entry + 10);
		fdin.time = get16(entry + 12);
		fdin.attribs = get16(entry + 14);
		fdin.iFolder = f;
		fdin.setID = get16(h + 32);
		fdin.iCabinet = get16(h + 34);
		if (f >= cFolders)
		{
			/* Continued from or to another cabinet: one cabinet holds none of it whole. */
			if (f != 0xFFFE && pfnfdin(fdintPARTIAL_FILE, &fdin) == -1)
			{
				fdi_fail(d, FDIERROR_USER_ABORT);
				goto done;
			}
			continue;
		}
		hf = pfnfdin(fdintCOPY_FILE, &fdin);
		if (hf == -1)
		{
			fdi_fail(d, FDIERROR_USER_ABORT);
			goto done;
		}
		if (hf == 0)
			continue;

		/* Another folder, or a file that lies behind the block at hand, starts the folder again. */
		if ((f != iFolder || get32(entry + 4) < d->outStart) && !fdi_folder(d, coffFirstFolder + f * (8 + cbFolderReserve)))
			r = 0;
		else
			r = fdi_copy(d, hf, get32(entry + 4), get32(entry));
		iFolder = r ? f : 0xFFFF;
		if (!r)
		{
			d->close(hf);
			goto done;
		}

		fdin.hf = hf;
		fdin.cb = (fdin.attribs & _A_EXEC) != 0;
		fdin.attribs &= ~_A_EXEC;
		if (pfnfdin(fdintCLOSE_FILE_INFO, &fdin) == -1)
		{
			fdi_fail(d, FDIERROR_USER_ABORT);
			goto done;
		}
	}
	ok = 1;
done:
	d->close(d->cab);
	return ok;
}
