/*
 * Stand-in for the Windows Filtering Platform's user-mode client, Fwpuclnt.dll (not the real thing):
 * only the 13 functions that Elderen.Wfp calls. The engine keeps the providers, sublayers and
 * filters it is given in this process's memory, for every session of the process alike; nothing
 * filters packets and nothing outlives the process. Structures are laid out as Elderen.Wfp's Win32Native
 * reads them on 64-bit Linux (strings UTF-16). Built into libFwpuclnt.so, which Mono loads for
 * "Fwpuclnt.dll".
 */
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/random.h>

#define ERROR_SUCCESS 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define E_NOTIMPL 0x80004001
#define FWP_E_FILTER_NOT_FOUND 0x80320003
#define FWP_E_ALREADY_EXISTS 0x80320009
#define FWP_E_NO_TXN_IN_PROGRESS 0x8032000D
#define FWP_E_TXN_IN_PROGRESS 0x8032000E

typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;
typedef struct { uint16_t *name, *description; } FWPM_DISPLAY_DATA0;
typedef struct { uint32_t size; uint8_t *data; } FWP_BYTE_BLOB;

enum { FWP_EMPTY, FWP_UINT64 = 4, FWP_INT64 = 8, FWP_FLOAT, FWP_DOUBLE, FWP_BYTE_ARRAY16_TYPE, FWP_BYTE_BLOB_TYPE,
	FWP_SID, FWP_SECURITY_DESCRIPTOR_TYPE, FWP_TOKEN_INFORMATION_TYPE, FWP_TOKEN_ACCESS_INFORMATION_TYPE,
	FWP_UNICODE_STRING_TYPE, FWP_BYTE_ARRAY6_TYPE, FWP_V4_ADDR_MASK = 0x100, FWP_V6_ADDR_MASK, FWP_RANGE_TYPE };

/* FWP_VALUE0 and FWP_CONDITION_VALUE0: numbers up to 32 bits inline, everything else by pointer. */
typedef struct { uint32_t type; union { uint32_t inline32; void *ptr; } value; } FWP_VALUE0;
typedef struct { GUID fieldKey; uint32_t matchType; FWP_VALUE0 conditionValue; } FWPM_FILTER_CONDITION0;

typedef struct {
	GUID filterKey;
	FWPM_DISPLAY_DATA0 displayData;
	uint32_t flags;
	GUID *providerKey;
	FWP_BYTE_BLOB providerData;
	GUID layerKey, subLayerKey;
	FWP_VALUE0 weight;
	uint32_t numFilterConditions;
	FWPM_FILTER_CONDITION0 *filterCondition;
	struct { uint32_t type; GUID filterType; } action;
	union { uint64_t rawContext; GUID providerContextKey; } context;
	GUID *reserved;
	uint64_t filterId;
	FWP_VALUE0 effectiveWeight;
} FWPM_FILTER0;

typedef struct {
	GUID *providerKey;
	GUID layerKey;
	uint32_t enumType, flags;
	void *providerContextTemplate;
	uint32_t numFilterConditions;
	FWPM_FILTER_CONDITION0 *filterCondition;
	uint32_t actionMask;
	GUID *calloutKey;
} FWPM_FILTER_ENUM_TEMPLATE0;

typedef struct { GUID providerKey; FWPM_DISPLAY_DATA0 displayData; uint32_t flags; } FWPM_PROVIDER0;
typedef struct { GUID subLayerKey; FWPM_DISPLAY_DATA0 displayData; uint32_t flags; GUID *providerKey; } FWPM_SUBLAYER0;

_Static_assert(sizeof(FWPM_FILTER0) == 200 && offsetof(FWPM_FILTER0, context) == 152, "FWPM_FILTER0 as Win32Native reads it");
_Static_assert(sizeof(FWPM_FILTER_CONDITION0) == 40 && sizeof(FWPM_FILTER_ENUM_TEMPLATE0) == 72, "Win32Native layouts");

/*
 * Memory handed out (a filter's copy, an enumeration's results) is a chain of blocks: the caller
 * gets the first block's data, and FwpmFreeMemory0 frees the whole chain.
 */
typedef struct block { struct block *next; _Alignas(16) char data[]; } block;

static void *first_block(size_t n)
{
	block *b = calloc(1, sizeof(block) + n);
	return b->data;
}

static block *head_of(void *data) { return (block *)((char *)data - offsetof(block, data)); }

static void *more(void *head, size_t n)
{
	block *h = head_of(head), *b = calloc(1, sizeof(block) + n);
	b->next = h->next;
	h->next = b;
	return b->data;
}

static void release(void *head)
{
	for (block *b = head ? head_of(head) : NULL, *next; b; b = next) {
		next = b->next;
		free(b);
	}
}

static void *copy_mem(void *head, const void *p, size_t n) { return p ? memcpy(more(head, n), p, n) : NULL; }

static uint16_t *copy_str(void *head, const uint16_t *s)
{
	size_t n = 0;
	while (s && s[n])
		n++;
	return copy_mem(head, s, (n + 1) * sizeof *s);
}

static FWP_BYTE_BLOB *copy_blob(void *head, const FWP_BYTE_BLOB *b)
{
	FWP_BYTE_BLOB *c = copy_mem(head, b, sizeof *b);
	if (c)
		c->data = copy_mem(head, b->data, b->size);
	return c;
}

/* Copies a value with what it points to; 0, or E_NOTIMPL for token information, which is not kept. */
static uint32_t copy_value(void *head, FWP_VALUE0 *dst, const FWP_VALUE0 *src)
{
	static const size_t sizes[] = { [FWP_UINT64] = 8, [FWP_INT64] = 8, [FWP_DOUBLE] = 8, [FWP_BYTE_ARRAY16_TYPE] = 16, [FWP_BYTE_ARRAY6_TYPE] = 6 };
	const uint8_t *sid = src->value.ptr;

	*dst = *src;
	switch (src->type) {
	case FWP_UINT64: case FWP_INT64: case FWP_DOUBLE: case FWP_BYTE_ARRAY16_TYPE: case FWP_BYTE_ARRAY6_TYPE:
		dst->value.ptr = copy_mem(head, src->value.ptr, sizes[src->type]);
		return 0;
	case FWP_V4_ADDR_MASK: dst->value.ptr = copy_mem(head, src->value.ptr, 8); return 0;
	case FWP_V6_ADDR_MASK: dst->value.ptr = copy_mem(head, src->value.ptr, 17); return 0;
	case FWP_BYTE_BLOB_TYPE: case FWP_SECURITY_DESCRIPTOR_TYPE: case FWP_TOKEN_ACCESS_INFORMATION_TYPE:
		dst->value.ptr = copy_blob(head, src->value.ptr);
		return 0;
	case FWP_SID: dst->value.ptr = copy_mem(head, sid, sid ? 8 + 4 * sid[1] : 0); return 0;
	case FWP_UNICODE_STRING_TYPE: dst->value.ptr = copy_str(head, src->value.ptr); return 0;
	case FWP_RANGE_TYPE:
		dst->value.ptr = more(head, 2 * sizeof(FWP_VALUE0));
		return copy_value(head, dst->value.ptr, src->value.ptr) | copy_value(head, (FWP_VALUE0 *)dst->value.ptr + 1, (FWP_VALUE0 *)src->value.ptr + 1);
	case FWP_TOKEN_INFORMATION_TYPE: return E_NOTIMPL;
	default: return 0;
	}
}

/* Deep copy of a filter into the chain that starts at head (dst is head itself or a block of it). */
static uint32_t copy_filter(void *head, FWPM_FILTER0 *dst, const FWPM_FILTER0 *src)
{
	uint32_t res;

	*dst = *src;
	dst->displayData.name = copy_str(head, src->displayData.name);
	dst->displayData.description = copy_str(head, src->displayData.description);
	dst->providerKey = copy_mem(head, src->providerKey, sizeof(GUID));
	dst->providerData.data = copy_mem(head, src->providerData.data, src->providerData.size);
	dst->reserved = NULL;
	res = copy_value(head, &dst->weight, &src->weight) | copy_value(head, &dst->effectiveWeight, &src->effectiveWeight);
	dst->filterCondition = copy_mem(head, src->filterCondition, src->numFilterConditions * sizeof(FWPM_FILTER_CONDITION0));
	for (uint32_t i = 0; i < src->numFilterConditions; i++)
		res |= copy_value(head, &dst->filterCondition[i].conditionValue, &src->filterCondition[i].conditionValue);
	return res;
}

/* The engine's objects; a filter's is the first block of its copy. */
enum kind { PROVIDER, SUBLAYER, FILTER };
typedef struct object { struct object *next; enum kind kind; GUID key; FWPM_FILTER0 *filter; } object;

/* A transaction's log: what to undo on abort, newest first. */
typedef struct undo { struct undo *next; int added; object *object; } undo;

typedef struct session { struct session *next; int in_txn; undo *log; } session;

typedef struct filter_enum { struct filter_enum *next; session *session; GUID *keys; size_t count, pos; } filter_enum;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static object *objects;
static session *sessions;
static filter_enum *enums;
static uint64_t last_filter_id;

static int same(const GUID *a, const GUID *b) { return memcmp(a, b, sizeof *a) == 0; }

static object **find(enum kind kind, const GUID *key)
{
	object **o = &objects;
	while (*o && ((*o)->kind != kind || !same(&(*o)->key, key)))
		o = &(*o)->next;
	return o;
}

static session *find_session(void *handle)
{
	session *s = sessions;
	while (s && s != handle)
		s = s->next;
	return s;
}

static void log_change(session *s, int added, object *o)
{
	undo *u;
	if (!s->in_txn) {
		if (!added) {
			release(o->filter);
			free(o);
		}
		return;
	}
	u = malloc(sizeof *u);
	*u = (undo){ s->log, added, o };
	s->log = u;
}

/* Adds an object under a key not yet used; a filter gets the next id. */
static uint32_t add_object(void *engineHandle, enum kind kind, const GUID *key, FWPM_FILTER0 *filter, uint64_t *id)
{
	session *s;
	object *o;
	uint32_t res = ERROR_SUCCESS;
	pthread_mutex_lock(&lock);
	if (!(s = find_session(engineHandle)))
		res = ERROR_INVALID_HANDLE;
	else if (*find(kind, key))
		res = FWP_E_ALREADY_EXISTS;
	else {
		o = malloc(sizeof *o);
		*o = (object){ objects, kind, *key, filter };
		objects = o;
		if (filter)
			filter->filterId = ++last_filter_id;
		if (filter && id)
			*id = filter->filterId;
		log_change(s, 1, o);
	}
	pthread_mutex_unlock(&lock);
	if (res != ERROR_SUCCESS)
		release(filter);
	return res;
}

/* Ends the session's transaction: an abort puts back what it deleted and removes what it added. */
static void end_txn(session *s, int commit)
{
	for (undo *u = s->log, *next; u; u = next) {
		next = u->next;
		if (!commit && u->added) {
			*find(u->object->kind, &u->object->key) = u->object->next;
			release(u->object->filter);
			free(u->object);
		} else if (!commit) {
			u->object->next = objects;
			objects = u->object;
		} else if (!u->added) {
			release(u->object->filter);
			free(u->object);
		}
		free(u);
	}
	s->log = NULL;
	s->in_txn = 0;
}

uint32_t FwpmEngineOpen0(const uint16_t *serverName, uint32_t authnService, void *authIdentity, const void *session0, void **engineHandle)
{
	session *s = calloc(1, sizeof *s);
	pthread_mutex_lock(&lock);
	s->next = sessions;
	sessions = s;
	pthread_mutex_unlock(&lock);
	*engineHandle = s;
	return ERROR_SUCCESS;
}

uint32_t FwpmEngineClose0(void *engineHandle)
{
	session **s = &sessions, *closed;
	pthread_mutex_lock(&lock);
	while (*s && *s != engineHandle)
		s = &(*s)->next;
	if (!(closed = *s)) {
		pthread_mutex_unlock(&lock);
		return ERROR_INVALID_HANDLE;
	}
	*s = closed->next;
	end_txn(closed, 0);
	for (filter_enum **e = &enums, *gone; *e;)
		if ((gone = *e)->session == closed) {
			*e = gone->next;
			free(gone->keys);
			free(gone);
		} else
			e = &gone->next;
	free(closed);
	pthread_mutex_unlock(&lock);
	return ERROR_SUCCESS;
}

static uint32_t txn(void *engineHandle, int begin, int commit)
{
	session *s;
	uint32_t res = ERROR_SUCCESS;
	pthread_mutex_lock(&lock);
	if (!(s = find_session(engineHandle)))
		res = ERROR_INVALID_HANDLE;
	else if (begin && s->in_txn)
		res = FWP_E_TXN_IN_PROGRESS;
	else if (!begin && !s->in_txn)
		res = FWP_E_NO_TXN_IN_PROGRESS;
	else if (begin)
		s->in_txn = 1;
	else
		end_txn(s, commit);
	pthread_mutex_unlock(&lock);
	return res;
}

uint32_t FwpmTransactionBegin0(void *engineHandle, uint32_t flags) { return txn(engineHandle, 1, 0); }

uint32_t FwpmTransactionCommit0(void *engineHandle) { return txn(engineHandle, 0, 1); }

uint32_t FwpmTransactionAbort0(void *engineHandle) { return txn(engineHandle, 0, 0); }

uint32_t FwpmProviderAdd0(void *engineHandle, const FWPM_PROVIDER0 *provider, void *sd)
{
	return add_object(engineHandle, PROVIDER, &provider->providerKey, NULL, NULL);
}

uint32_t FwpmSubLayerAdd0(void *engineHandle, const FWPM_SUBLAYER0 *subLayer, void *sd)
{
	return add_object(engineHandle, SUBLAYER, &subLayer->subLayerKey, NULL, NULL);
}

/* A filter whose key is empty gets a random one. */
uint32_t FwpmFilterAdd0(void *engineHandle, const FWPM_FILTER0 *filter, void *sd, uint64_t *id)
{
	FWPM_FILTER0 *copy = first_block(sizeof *copy);
	uint32_t res = copy_filter(copy, copy, filter);
	static const GUID empty;

	if (res != ERROR_SUCCESS) {
		release(copy);
		return res;
	}
	if (same(&copy->filterKey, &empty) && getrandom(&copy->filterKey, sizeof copy->filterKey, 0) == sizeof copy->filterKey) {
		copy->filterKey.data3 = (copy->filterKey.data3 & 0x0FFF) | 0x4000;
		copy->filterKey.data4[0] = (copy->filterKey.data4[0] & 0x3F) | 0x80;
	}
	return add_object(engineHandle, FILTER, &copy->filterKey, copy, id);
}

uint32_t FwpmFilterDeleteByKey0(void *engineHandle, const GUID *key)
{
	session *s;
	object **o, *deleted;
	uint32_t res = ERROR_SUCCESS;
	pthread_mutex_lock(&lock);
	if (!(s = find_session(engineHandle)))
		res = ERROR_INVALID_HANDLE;
	else if (!*(o = find(FILTER, key)))
		res = FWP_E_FILTER_NOT_FOUND;
	else {
		deleted = *o;
		*o = deleted->next;
		log_change(s, 0, deleted);
	}
	pthread_mutex_unlock(&lock);
	return res;
}

/* The handle holds the keys of the filters that match the template's provider and layer now. */
uint32_t FwpmFilterCreateEnumHandle0(void *engineHandle, const FWPM_FILTER_ENUM_TEMPLATE0 *enumTemplate, void **enumHandle)
{
	filter_enum *e;
	uint32_t res = ERROR_SUCCESS;
	pthread_mutex_lock(&lock);
	if (!find_session(engineHandle))
		res = ERROR_INVALID_HANDLE;
	else {
		e = calloc(1, sizeof *e);
		e->session = engineHandle;
		for (object *o = objects; o; o = o->next) {
			if (o->kind != FILTER || (enumTemplate && !same(&o->filter->layerKey, &enumTemplate->layerKey)))
				continue;
			if (enumTemplate && enumTemplate->providerKey && !(o->filter->providerKey && same(o->filter->providerKey, enumTemplate->providerKey)))
				continue;
			e->keys = realloc(e->keys, (e->count + 1) * sizeof(GUID));
			e->keys[e->count++] = o->key;
		}
		e->next = enums;
		enums = e;
		*enumHandle = e;
	}
	pthread_mutex_unlock(&lock);
	return res;
}

/* entries: an array of pointers to copies of the next filters, still there, freed as one. */
uint32_t FwpmFilterEnum0(void *engineHandle, void *enumHandle, uint32_t numEntriesRequested, FWPM_FILTER0 ***entries, uint32_t *numEntriesReturned)
{
	filter_enum *e = enums;
	object *o;
	uint32_t n = 0;
	pthread_mutex_lock(&lock);
	while (e && e != enumHandle)
		e = e->next;
	if (!e || e->session != engineHandle) {
		pthread_mutex_unlock(&lock);
		return ERROR_INVALID_HANDLE;
	}
	*entries = NULL;
	if (numEntriesRequested > 0 && e->pos < e->count) {
		*entries = first_block(numEntriesRequested * sizeof(FWPM_FILTER0 *));
		for (; n < numEntriesRequested && e->pos < e->count; e->pos++)
			if ((o = *find(FILTER, &e->keys[e->pos]))) {
				(*entries)[n] = more(*entries, sizeof(FWPM_FILTER0));
				copy_filter(*entries, (*entries)[n++], o->filter);
			}
		if (n == 0) {
			release(*entries);
			*entries = NULL;
		}
	}
	*numEntriesReturned = n;
	pthread_mutex_unlock(&lock);
	return ERROR_SUCCESS;
}

uint32_t FwpmFilterDestroyEnumHandle0(void *engineHandle, void *enumHandle)
{
	filter_enum **e = &enums, *destroyed;
	pthread_mutex_lock(&lock);
	while (*e && *e != enumHandle)
		e = &(*e)->next;
	if (!(destroyed = *e) || destroyed->session != engineHandle) {
		pthread_mutex_unlock(&lock);
		return ERROR_INVALID_HANDLE;
	}
	*e = destroyed->next;
	free(destroyed->keys);
	free(destroyed);
	pthread_mutex_unlock(&lock);
	return ERROR_SUCCESS;
}

/* Takes the address of the pointer the engine handed out, frees it and clears it. */
void FwpmFreeMemory0(void **p)
{
	if (p && *p) {
		release(*p);
		*p = NULL;
	}
}
