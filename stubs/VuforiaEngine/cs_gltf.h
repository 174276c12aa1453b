/*
 * Stand-in for the native engine library: its glTF 2.0 / 3D tiles reader (the cs* functions).
 * Types shared by the reader (cs_gltf.c) and its PNG decoder (cs_png.c).
 * Every value handed out (lists, names, matrices, colours, images) is owned by its CsScenes and
 * freed by csScenesDestroy.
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

#endif
