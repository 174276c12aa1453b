/*
 * Stand-in for the native engine library: its glTF 2.0 / 3D tiles reader (the cs* functions).
 * Types shared by the reader (cs_gltf.c), its PNG decoder (cs_png.c) and the tile sets and point
 * clouds (cs_tiles.c).
 * Every value handed out (lists, names, matrices, colours, images) is owned by its CsScenes and
 * freed by csScenesDestroy (a point cloud's by csPointCloudDestroy).
 */
#ifndef CS_GLTF_H
#define CS_GLTF_H

#include <stddef.h>
#include <stdint.h>

/* CsResult, CsBool, CsErrorCode as the wrapper declares them (002_Vuforia/src/Cs*.cs). */
#define CS_FAILURE 0
#define CS_SUCCESS 1
#define CS_FALSE 0
#define CS_TRUE 1
#define CS_ERROR_NONE 0
#define CS_ERROR_FILE_LOAD_FAILED 1
#define CS_ERROR_INVALID_FORMAT 2

/* CsAttributeName: the attributes a mesh can be asked for. */
enum { CS_POSITION, CS_NORMAL, CS_COLOR, CS_TEXCOORD0, CS_ATTRIBUTE_COUNT };

/* A vertex attribute of a mesh or point cloud: its data is `size` tightly packed bytes. */
typedef struct
{
    uint8_t* bytes;
    int32_t size;
} CsAttributeData;

typedef struct
{
    int present;
    int32_t componentType, dataType;
    CsAttributeData data;
} CsAttribute;

/* The attributes, indexed by CsAttributeName. */
typedef struct
{
    CsAttribute items[CS_ATTRIBUTE_COUNT];
} CsAttributeList;

/* Pixel formats of the wrapper's VuImagePixelFormat. */
#define CS_PIXEL_RGB888 3
#define CS_PIXEL_GRAYSCALE 4
#define CS_PIXEL_RGBA8888 5

/* The image behind a VuImage* handle: `info` has the layout of the wrapper's VuImageInfo, so
 * vuImageGetImageInfo copies it out as it is. */
typedef struct VuImage
{
    struct
    {
        int32_t width, height, stride, bufferWidth, bufferHeight, bufferSize, format;
        void* buffer;
    } info;
} VuImage;

/* Decodes an 8-bit, non-interlaced grey, RGB or RGBA PNG into img (buffer from malloc).
 * Returns 0 on success, -1 for anything else. */
int csDecodePng(const uint8_t* data, size_t size, VuImage* img);

/* Reads the entry at entryPath (a path inside the tile set) of a cs3DTilesCreate handle into memory
 * from malloc, with a NUL byte past its end. Returns NULL with *error set when it can't be read. */
uint8_t* csTilesRead(void* tiles, const char* entryPath, size_t* size, int32_t* error);

static inline uint32_t le32(const uint8_t* p)
{
    return p[0] | ((uint32_t)p[1] << 8) | ((uint32_t)p[2] << 16) | ((uint32_t)p[3] << 24);
}

#endif
