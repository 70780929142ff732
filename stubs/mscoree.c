/*
 * Stand-in for the Windows runtime library mscoree.dll, built as libmscoree.dll.so for
 * AssemblyServices.VerifySignature on Linux. It holds the one function that the library imports,
 * StrongNameSignatureVerificationEx, and checks a strong-name signature for real: the public key
 * from the Assembly metadata table, the hash of the image without the signature, and RSA
 * PKCS#1 v1.5 verification through OpenSSL's libcrypto.
 */
#define OPENSSL_SUPPRESS_DEPRECATED
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <openssl/bn.h>
#include <openssl/evp.h>
#include <openssl/rsa.h>

typedef int32_t BOOL;

typedef struct
{
	const uint8_t *data;
	size_t size;
} Image;

/* Column kinds of the metadata tables; 0 to 63 index that table, CODED + n is coded index n. */
enum { END = -1, C2 = -2, C4 = -3, STR = -4, GUID = -5, BLOB = -6, CODED = 64 };
enum { TypeDefOrRef = CODED, HasConstant, HasCustomAttribute, HasFieldMarshal, HasDeclSecurity,
	MemberRefParent, HasSemantics, MethodDefOrRef, MemberForwarded, CustomAttributeType, ResolutionScope };

/* Tag bits, then the tables that a coded index can point to (ECMA-335 II.24.2.6). */
static const int codedIndexes[][24] = {
	{ 2, 0x02, 0x01, 0x1B, END },
	{ 2, 0x04, 0x08, 0x17, END },
	{ 5, 0x06, 0x04, 0x01, 0x02, 0x08, 0x09, 0x0A, 0x00, 0x0E, 0x17, 0x14, 0x11, 0x1A, 0x1B, 0x20, 0x23,
		0x26, 0x27, 0x28, 0x2A, 0x2C, 0x2B, END },
	{ 1, 0x04, 0x08, END },
	{ 2, 0x02, 0x06, 0x20, END },
	{ 3, 0x02, 0x01, 0x1A, 0x06, 0x1B, END },
	{ 1, 0x14, 0x17, END },
	{ 1, 0x06, 0x0A, END },
	{ 1, 0x04, 0x06, END },
	{ 3, 0x06, 0x0A, END },
	{ 2, 0x00, 0x1A, 0x23, 0x01, END },
};

/* Columns of the tables 0x00 to 0x1F that come before the Assembly table (ECMA-335 II.22). */
static const int tableColumns[0x20][6] = {
	{ C2, STR, GUID, GUID, GUID, END },				/* Module */
	{ ResolutionScope, STR, STR, END },				/* TypeRef */
	{ C4, STR, STR, TypeDefOrRef, 0x04, 0x06 },			/* TypeDef */
	{ 0x04, END },							/* FieldPtr */
	{ C2, STR, BLOB, END },						/* Field */
	{ 0x06, END },							/* MethodPtr */
	{ C4, C2, C2, STR, BLOB, 0x08 },				/* MethodDef */
	{ 0x08, END },							/* ParamPtr */
	{ C2, C2, STR, END },						/* Param */
	{ 0x02, TypeDefOrRef, END },					/* InterfaceImpl */
	{ MemberRefParent, STR, BLOB, END },				/* MemberRef */
	{ C2, HasConstant, BLOB, END },					/* Constant */
	{ HasCustomAttribute, CustomAttributeType, BLOB, END },		/* CustomAttribute */
	{ HasFieldMarshal, BLOB, END },					/* FieldMarshal */
	{ C2, HasDeclSecurity, BLOB, END },				/* DeclSecurity */
	{ C2, C4, 0x02, END },						/* ClassLayout */
	{ C4, 0x04, END },						/* FieldLayout */
	{ BLOB, END },							/* StandAloneSig */
	{ 0x02, 0x14, END },						/* EventMap */
	{ 0x14, END },							/* EventPtr */
	{ C2, STR, TypeDefOrRef, END },					/* Event */
	{ 0x02, 0x17, END },						/* PropertyMap */
	{ 0x17, END },							/* PropertyPtr */
	{ C2, STR, BLOB, END },						/* Property */
	{ C2, 0x06, HasSemantics, END },				/* MethodSemantics */
	{ 0x02, MethodDefOrRef, MethodDefOrRef, END },			/* MethodImpl */
	{ STR, END },							/* ModuleRef */
	{ BLOB, END },							/* TypeSpec */
	{ C2, MemberForwarded, STR, 0x1A, END },			/* ImplMap */
	{ C4, 0x04, END },						/* FieldRVA */
	{ C4, C4, END },						/* EncLog */
	{ C4, END },							/* EncMap */
};

static uint32_t U16(const uint8_t *p) { return p[0] | p[1] << 8; }
static uint32_t U32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }

/* The bytes at offset off, or NULL when the image does not hold len bytes there. */
static const uint8_t *At(const Image *image, uint64_t off, uint64_t len)
{
	return off <= image->size && len <= image->size - off ? image->data + off : NULL;
}

static int ColumnSize(int column, const uint32_t *rows, int heapSizes)
{
	uint32_t max = 0;
	const int *coded;

	switch (column)
	{
		case C2: return 2;
		case C4: return 4;
		case STR: return heapSizes & 1 ? 4 : 2;
		case GUID: return heapSizes & 2 ? 4 : 2;
		case BLOB: return heapSizes & 4 ? 4 : 2;
	}
	if (column < CODED)
		return rows[column] < 0x10000 ? 2 : 4;

	coded = codedIndexes[column - CODED];
	for (int i = 1; coded[i] != END; i++)
		if (rows[coded[i]] > max)
			max = rows[coded[i]];
	return max < (1u << (16 - coded[0])) ? 2 : 4;
}

/* The file offset of an RVA, through the section that holds it; 0 when none does. */
static uint64_t RvaToOffset(const uint8_t *sections, int count, uint32_t rva)
{
	for (int i = 0; i < count; i++)
	{
		const uint8_t *s = sections + 40 * i;
		uint32_t va = U32(s + 12), size = U32(s + 8) > U32(s + 16) ? U32(s + 8) : U32(s + 16);
		if (rva >= va && rva - va < size)
			return (uint64_t)rva - va + U32(s + 20);
	}
	return 0;
}

/* The PublicKey blob of the Assembly table row, or NULL; its length goes to *length. */
static const uint8_t *FindPublicKey(const Image *image, uint64_t metadata, uint32_t metadataSize, uint32_t *length)
{
	const uint8_t *root = At(image, metadata, 16), *p, *tables = NULL, *blobs = NULL;
	uint64_t offset, tablesSize = 0, blobsSize = 0;
	uint32_t rows[64] = { 0 }, index;
	int heapSizes, streams;

	if (root == NULL || U32(root) != 0x424A5342 || metadataSize < 20 || U32(root + 12) > metadataSize - 20)
		return NULL;
	offset = metadata + 16 + U32(root + 12);
	if ((p = At(image, offset, 4)) == NULL)
		return NULL;
	streams = U16(p + 2);
	offset += 4;

	/* stream headers: offset, size and a name padded to four bytes */
	for (int i = 0; i < streams; i++)
	{
		const uint8_t *header = At(image, offset, 40);
		size_t nameLength;
		if (header == NULL)
			return NULL;
		nameLength = strnlen((const char *)header + 8, 32);
		if (At(image, metadata + U32(header), U32(header + 4)) != NULL)
		{
			if (strcmp((const char *)header + 8, "#~") == 0 || strcmp((const char *)header + 8, "#-") == 0)
				tables = image->data + metadata + U32(header), tablesSize = U32(header + 4);
			else if (strcmp((const char *)header + 8, "#Blob") == 0)
				blobs = image->data + metadata + U32(header), blobsSize = U32(header + 4);
		}
		offset += 8 + ((nameLength + 4) & ~3u);
	}
	if (tables == NULL || blobs == NULL || tablesSize < 24)
		return NULL;

	heapSizes = tables[6];
	offset = 24;
	for (int t = 0; t < 64; t++)
	{
		if (((U32(tables + 8 + (t >> 5) * 4) >> (t & 31)) & 1) == 0)
			continue;
		if (offset + 4 > tablesSize)
			return NULL;
		rows[t] = U32(tables + offset);
		offset += 4;
	}
	if (rows[0x20] == 0)
		return NULL;

	for (int t = 0; t < 0x20; t++)
	{
		int rowSize = 0;
		for (int c = 0; c < 6 && tableColumns[t][c] != END; c++)
			rowSize += ColumnSize(tableColumns[t][c], rows, heapSizes);
		offset += (uint64_t)rowSize * rows[t];
	}

	/* Assembly: HashAlgId, four version numbers and Flags, then the PublicKey blob index */
	if (offset + 16 + 4 > tablesSize)
		return NULL;
	index = heapSizes & 4 ? U32(tables + offset + 16) : U16(tables + offset + 16);
	if (index >= blobsSize)
		return NULL;

	/* the blob's length is compressed in one, two or four bytes (ECMA-335 II.24.2.4) */
	p = blobs + index;
	if ((p[0] & 0x80) == 0)
		*length = p[0], p += 1;
	else if ((p[0] & 0xC0) == 0x80 && index + 2 <= blobsSize)
		*length = (p[0] & 0x3F) << 8 | p[1], p += 2;
	else if ((p[0] & 0xE0) == 0xC0 && index + 4 <= blobsSize)
		*length = (uint32_t)(p[0] & 0x1F) << 24 | p[1] << 16 | p[2] << 8 | p[3], p += 4;
	else
		return NULL;
	return (uint64_t)(p - blobs) + *length <= blobsSize ? p : NULL;
}

/* Hashes the image as it was signed and checks the signature against the public key. */
static int Verify(const Image *image)
{
	const uint8_t *dos = At(image, 0, 64), *pe, *optional, *sections, *cli, *key, *signature;
	uint64_t headersEnd, signatureOffset, cliOffset;
	uint32_t keyLength, signatureSize, bits, optionalSize, directories;
	int sectionCount, ok = 0;
	uint8_t *headers = NULL, *reversed = NULL, digest[EVP_MAX_MD_SIZE];
	unsigned int digestLength;
	const EVP_MD *md;
	EVP_MD_CTX *ctx = NULL;
	RSA *rsa = NULL;

	if (dos == NULL || dos[0] != 'M' || dos[1] != 'Z' || (pe = At(image, U32(dos + 0x3C), 24)) == NULL || U32(pe) != 0x4550)
		return 0;
	sectionCount = U16(pe + 6);
	optionalSize = U16(pe + 20);
	if ((optional = At(image, pe - image->data + 24, optionalSize)) == NULL)
		return 0;
	/* the data directories follow the fixed fields, which PE32+ makes 16 bytes longer */
	directories = U16(optional) == 0x20B ? 112 : 96;
	if (optionalSize < directories + 15 * 8)
		return 0;
	headersEnd = (uint64_t)(optional - image->data) + optionalSize + 40 * sectionCount;
	if ((sections = At(image, optional - image->data + optionalSize, 40 * sectionCount)) == NULL)
		return 0;

	/* CLI header: MetaData at 8, StrongNameSignature at 32 */
	cliOffset = RvaToOffset(sections, sectionCount, U32(optional + directories + 14 * 8));
	if (cliOffset == 0 || (cli = At(image, cliOffset, 72)) == NULL)
		return 0;
	signatureOffset = RvaToOffset(sections, sectionCount, U32(cli + 32));
	signatureSize = U32(cli + 36);
	if (signatureOffset == 0 || signatureSize == 0 || (signature = At(image, signatureOffset, signatureSize)) == NULL)
		return 0;
	if ((key = FindPublicKey(image, RvaToOffset(sections, sectionCount, U32(cli + 8)), U32(cli + 12), &keyLength)) == NULL)
		return 0;

	/* key: SigAlgID, HashAlgID, size, BLOBHEADER, RSAPUBKEY ("RSA1", bits, exponent), modulus */
	if (keyLength < 32 || U32(key + 20) != 0x31415352)
		return 0;
	bits = U32(key + 24);
	if (bits == 0 || bits % 8 != 0 || keyLength < 32 + bits / 8 || signatureSize != bits / 8)
		return 0;
	switch (U32(key + 4))
	{
		case 0x8004: md = EVP_sha1(); break;
		case 0x800C: md = EVP_sha256(); break;
		default: return 0;
	}

	/* the headers are hashed with the CheckSum and the Certificate Table entry as zeros */
	headers = malloc(headersEnd);
	reversed = malloc(signatureSize);
	ctx = EVP_MD_CTX_new();
	rsa = RSA_new();
	if (headers == NULL || reversed == NULL || ctx == NULL || rsa == NULL)
		goto done;
	memcpy(headers, image->data, headersEnd);
	memset(headers + (optional - image->data) + 64, 0, 4);
	memset(headers + (optional - image->data) + directories + 4 * 8, 0, 8);
	EVP_DigestInit_ex(ctx, md, NULL);
	EVP_DigestUpdate(ctx, headers, headersEnd);

	/* then every section's raw data, without the signature's own bytes */
	for (int i = 0; i < sectionCount; i++)
	{
		uint64_t start = U32(sections + 40 * i + 20), end = start + U32(sections + 40 * i + 16);
		if (At(image, start, end - start) == NULL)
			goto done;
		if (signatureOffset >= start && signatureOffset + signatureSize <= end)
		{
			EVP_DigestUpdate(ctx, image->data + start, signatureOffset - start);
			EVP_DigestUpdate(ctx, signature + signatureSize, end - signatureOffset - signatureSize);
		}
		else
			EVP_DigestUpdate(ctx, image->data + start, end - start);
	}
	EVP_DigestFinal_ex(ctx, digest, &digestLength);

	/* the signature, the exponent and the modulus are stored little-endian */
	for (uint32_t i = 0; i < signatureSize; i++)
		reversed[i] = signature[signatureSize - 1 - i];
	if (RSA_set0_key(rsa, BN_lebin2bn(key + 32, bits / 8, NULL), BN_lebin2bn(key + 28, 4, NULL), NULL) != 1)
		goto done;
	ok = RSA_verify(EVP_MD_type(md), digest, digestLength, reversed, signatureSize, rsa) == 1;

done:
	RSA_free(rsa);
	EVP_MD_CTX_free(ctx);
	free(reversed);
	free(headers);
	return ok;
}

/* Converts the UTF-16 path that the runtime passes (CharSet.Unicode) to UTF-8. */
static char *ToUtf8(const uint16_t *text)
{
	size_t length = 0, n = 0;
	char *out;

	while (text[length] != 0)
		length++;
	if ((out = malloc(length * 3 + 1)) == NULL)
		return NULL;
	for (size_t i = 0; i < length; i++)
	{
		uint32_t c = text[i];
		if (c >= 0xD800 && c < 0xDC00 && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
		if (c < 0x80)
			out[n++] = c;
		else if (c < 0x800)
			out[n++] = 0xC0 | c >> 6, out[n++] = 0x80 | (c & 0x3F);
		else if (c < 0x10000)
			out[n++] = 0xE0 | c >> 12, out[n++] = 0x80 | (c >> 6 & 0x3F), out[n++] = 0x80 | (c & 0x3F);
		else
			out[n++] = 0xF0 | c >> 18, out[n++] = 0x80 | (c >> 12 & 0x3F), out[n++] = 0x80 | (c >> 6 & 0x3F), out[n++] = 0x80 | (c & 0x3F);
	}
	out[n] = 0;
	return out;
}

/*
 * TRUE, with *wasVerified TRUE, only for an assembly whose strong-name signature checks out;
 * FALSE for anything else. There is no list of assemblies to skip here, so force changes nothing.
 */
BOOL StrongNameSignatureVerificationEx(const uint16_t *path, BOOL force, BOOL *wasVerified)
{
	char *name = path == NULL ? NULL : ToUtf8(path);
	FILE *file = name == NULL ? NULL : fopen(name, "rb");
	uint8_t *data = NULL;
	long size;
	int ok = 0;

	(void)force;
	if (file != NULL && fseek(file, 0, SEEK_END) == 0 && (size = ftell(file)) > 0 && fseek(file, 0, SEEK_SET) == 0
		&& (data = malloc(size)) != NULL && fread(data, 1, size, file) == (size_t)size)
	{
		Image image = { data, (size_t)size };
		ok = Verify(&image);
	}
	if (file != NULL)
		fclose(file);
	free(data);
	free(name);
	if (wasVerified != NULL)
		*wasVerified = ok;
	return ok;
}
