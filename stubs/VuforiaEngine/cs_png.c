/*
 * Stand-in for the native engine library: the PNG decoder of its glTF reader, which turns a
 * texture's image into the pixels of a VuImage. It reads 8-bit, non-interlaced grey, RGB and
 * RGBA images; a zlib inflater of its own unpacks the pixel data.
 */
#include <stdlib.h>
#include <string.h>

#include "cs_gltf.h"

/* ---- inflate (RFC 1951) ---- */

typedef struct
{
    const uint8_t* in;
    size_t inSize, inPos;
    uint32_t bitBuf;
    int bitCount;
    uint8_t* out;
    size_t outSize, outPos;
    int error;
} Inflater;

typedef struct
{
    short count[16];
    short symbol[288];
} Huffman;

static int bits(Inflater* s, int need)
{
    uint32_t value = s->bitBuf;
    while (s->bitCount < need)
    {
        if (s->inPos >= s->inSize)
        {
            s->error = 1;
            return 0;
        }
        value |= (uint32_t)s->in[s->inPos++] << s->bitCount;
        s->bitCount += 8;
    }
    s->bitBuf = value >> need;
    s->bitCount -= need;
    return (int)(value & ((1u << need) - 1));
}

static void build(Huffman* h, const short* lengths, int n)
{
    short offsets[16];
    memset(h->count, 0, sizeof(h->count));
    for (int i = 0; i < n; i++)
        h->count[lengths[i]]++;
    h->count[0] = 0;
    offsets[1] = 0;
    for (int len = 1; len < 15; len++)
        offsets[len + 1] = offsets[len] + h->count[len];
    for (int i = 0; i < n; i++)
        if (lengths[i] != 0)
            h->symbol[offsets[lengths[i]]++] = (short)i;
}

/* Canonical Huffman decoding, one bit at a time. */
static int decode(Inflater* s, const Huffman* h)
{
    int code = 0, first = 0, index = 0;
    for (int len = 1; len < 16 && !s->error; len++)
    {
        code |= bits(s, 1);
        int count = h->count[len];
        if (code - count < first)
            return h->symbol[index + (code - first)];
        index += count;
        first = (first + count) << 1;
        code <<= 1;
    }
    s->error = 1;
    return -1;
}

static const short LENGTH_BASE[29] = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31, 35, 43, 51, 59,
                                       67, 83, 99, 115, 131, 163, 195, 227, 258 };
static const short LENGTH_EXTRA[29] = { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0 };
static const short DIST_BASE[30] = { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769,
                                     1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577 };
static const short DIST_EXTRA[30] = { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13 };

static void codes(Inflater* s, const Huffman* lengthCode, const Huffman* distCode)
{
    for (;;)
    {
        int symbol = decode(s, lengthCode);
        if (s->error || symbol == 256)
            return;
        if (symbol < 256)
        {
            if (s->outPos >= s->outSize)
            {
                s->error = 1;
                return;
            }
            s->out[s->outPos++] = (uint8_t)symbol;
            continue;
        }
        symbol -= 257;
        if (symbol >= 29)
        {
            s->error = 1;
            return;
        }
        size_t length = LENGTH_BASE[symbol] + bits(s, LENGTH_EXTRA[symbol]);
        int distSymbol = decode(s, distCode);
        if (s->error || distSymbol >= 30)
        {
            s->error = 1;
            return;
        }
        size_t dist = DIST_BASE[distSymbol] + bits(s, DIST_EXTRA[distSymbol]);
        if (dist > s->outPos || s->outPos + length > s->outSize)
        {
            s->error = 1;
            return;
        }
        for (size_t i = 0; i < length; i++, s->outPos++)
            s->out[s->outPos] = s->out[s->outPos - dist];
    }
}

static void stored(Inflater* s)
{
    s->bitBuf = 0;
    s->bitCount = 0;
    if (s->inPos + 4 > s->inSize)
    {
        s->error = 1;
        return;
    }
    size_t length = s->in[s->inPos] | (s->in[s->inPos + 1] << 8);
    s->inPos += 4;
    if (s->inPos + length > s->inSize || s->outPos + length > s->outSize)
    {
        s->error = 1;
        return;
    }
    memcpy(s->out + s->outPos, s->in + s->inPos, length);
    s->inPos += length;
    s->outPos += length;
}

static void fixedBlock(Inflater* s)
{
    static Huffman lengthCode, distCode;
    static int built;
    if (!built)
    {
        short lengths[288];
        for (int i = 0; i < 288; i++)
            lengths[i] = i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8;
        build(&lengthCode, lengths, 288);
        for (int i = 0; i < 30; i++)
            lengths[i] = 5;
        build(&distCode, lengths, 30);
        built = 1;
    }
    codes(s, &lengthCode, &distCode);
}

static void dynamicBlock(Inflater* s)
{
    static const short ORDER[19] = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };
    short lengths[320] = { 0 };
    Huffman lengthCode, distCode;
    int nLength = bits(s, 5) + 257, nDist = bits(s, 5) + 1, nCode = bits(s, 4) + 4;
    for (int i = 0; i < nCode; i++)
        lengths[ORDER[i]] = (short)bits(s, 3);
    build(&lengthCode, lengths, 19);
    for (int i = 0; i < nLength + nDist && !s->error;)
    {
        int symbol = decode(s, &lengthCode);
        if (symbol < 16)
        {
            lengths[i++] = (short)symbol;
            continue;
        }
        short value = 0;
        int repeat;
        if (symbol == 16)
        {
            if (i == 0)
            {
                s->error = 1;
                return;
            }
            value = lengths[i - 1];
            repeat = 3 + bits(s, 2);
        }
        else
            repeat = symbol == 17 ? 3 + bits(s, 3) : 11 + bits(s, 7);
        if (i + repeat > nLength + nDist)
        {
            s->error = 1;
            return;
        }
        while (repeat--)
            lengths[i++] = value;
    }
    if (s->error)
        return;
    build(&lengthCode, lengths, nLength);
    build(&distCode, lengths + nLength, nDist);
    codes(s, &lengthCode, &distCode);
}

/* Inflates a zlib stream into out; returns the bytes written, or -1. */
static long inflateZlib(const uint8_t* in, size_t inSize, uint8_t* out, size_t outSize)
{
    if (inSize < 2 || (in[0] & 0x0f) != 8)
        return -1;
    Inflater s = { in, inSize, 2, 0, 0, out, outSize, 0, 0 };
    int last;
    do
    {
        last = bits(&s, 1);
        int type = bits(&s, 2);
        if (type == 0)
            stored(&s);
        else if (type == 1)
            fixedBlock(&s);
        else if (type == 2)
            dynamicBlock(&s);
        else
            s.error = 1;
    } while (!last && !s.error);
    return s.error ? -1 : (long)s.outPos;
}

/* ---- PNG ---- */

static uint32_t be32(const uint8_t* p)
{
    return ((uint32_t)p[0] << 24) | ((uint32_t)p[1] << 16) | ((uint32_t)p[2] << 8) | p[3];
}

static int paeth(int a, int b, int c)
{
    int p = a + b - c, pa = abs(p - a), pb = abs(p - b), pc = abs(p - c);
    return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
}

int csDecodePng(const uint8_t* data, size_t size, VuImage* img)
{
    static const uint8_t SIGNATURE[8] = { 137, 'P', 'N', 'G', 13, 10, 26, 10 };
    if (size < 33 || memcmp(data, SIGNATURE, 8) != 0 || memcmp(data + 12, "IHDR", 4) != 0)
        return -1;
    uint32_t width = be32(data + 16), height = be32(data + 20);
    int depth = data[24], colorType = data[25], interlace = data[28];
    int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 6 ? 4 : 0;
    if (depth != 8 || channels == 0 || interlace != 0 || width == 0 || height == 0 || width > 16384 || height > 16384)
        return -1;

    /* Gather the IDAT chunks into one zlib stream. */
    uint8_t* packed = malloc(size);
    size_t packedSize = 0;
    for (size_t pos = 8; pos + 12 <= size;)
    {
        uint32_t length = be32(data + pos);
        if (length > size - pos - 12)
            break;
        if (memcmp(data + pos + 4, "IDAT", 4) == 0)
        {
            memcpy(packed + packedSize, data + pos + 8, length);
            packedSize += length;
        }
        pos += 12 + (size_t)length;
    }

    size_t rowSize = (size_t)width * channels;
    size_t rawSize = (rowSize + 1) * height;
    uint8_t* raw = malloc(rawSize);
    uint8_t* pixels = malloc(rowSize * height);
    long inflated = inflateZlib(packed, packedSize, raw, rawSize);
    free(packed);
    if (inflated != (long)rawSize)
    {
        free(raw);
        free(pixels);
        return -1;
    }

    /* Undo each row's filter. */
    int badFilter = 0;
    for (uint32_t y = 0; y < height; y++)
    {
        int filter = raw[y * (rowSize + 1)];
        badFilter |= filter > 4;
        const uint8_t* in = raw + y * (rowSize + 1) + 1;
        uint8_t* row = pixels + y * rowSize;
        const uint8_t* up = y > 0 ? row - rowSize : NULL;
        for (size_t i = 0; i < rowSize; i++)
        {
            int a = i >= (size_t)channels ? row[i - channels] : 0;
            int b = up ? up[i] : 0;
            int c = up && i >= (size_t)channels ? up[i - channels] : 0;
            int predictor = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? paeth(a, b, c) : 0;
            row[i] = (uint8_t)(in[i] + predictor);
        }
    }
    free(raw);
    if (badFilter)
    {
        free(pixels);
        return -1;
    }

    img->info.width = img->info.bufferWidth = (int32_t)width;
    img->info.height = img->info.bufferHeight = (int32_t)height;
    img->info.stride = (int32_t)rowSize;
    img->info.bufferSize = (int32_t)(rowSize * height);
    img->info.format = channels == 1 ? CS_PIXEL_GRAYSCALE : channels == 3 ? CS_PIXEL_RGB888 : CS_PIXEL_RGBA8888;
    img->info.buffer = pixels;
    return 0;
}
