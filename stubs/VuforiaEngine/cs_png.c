/*
 * Stand-in for the native engine library: the PNG decoder of its glTF reader, which turns a
 * texture's image into the pixels of a VuImage. libpng does the decoding; grey images stay grey,
 * images without alpha become RGB and the others RGBA.
 */
#include <stdlib.h>
#include <string.h>

#include <png.h>

#include "cs_gltf.h"

int csDecodePng(const uint8_t* data, size_t size, VuImage* img)
{
    png_image image;
    memset(&image, 0, sizeof(image));
    image.version = PNG_IMAGE_VERSION;
    if (!png_image_begin_read_from_memory(&image, data, size))
        return -1;

    int channels = (image.format & PNG_FORMAT_FLAG_COLOR) == 0 ? 1 : (image.format & PNG_FORMAT_FLAG_ALPHA) ? 4 : 3;
    image.format = channels == 1 ? PNG_FORMAT_GRAY : channels == 3 ? PNG_FORMAT_RGB : PNG_FORMAT_RGBA;
    size_t rowSize = (size_t)image.width * channels;
    uint8_t* pixels = malloc(rowSize * image.height);
    if (!png_image_finish_read(&image, NULL, pixels, (png_int_32)rowSize, NULL))
    {
        png_image_free(&image);
        free(pixels);
        return -1;
    }

    img->info.width = img->info.bufferWidth = (int32_t)image.width;
    img->info.height = img->info.bufferHeight = (int32_t)image.height;
    img->info.stride = (int32_t)rowSize;
    img->info.bufferSize = (int32_t)(rowSize * image.height);
    img->info.format = channels == 1 ? CS_PIXEL_GRAYSCALE : channels == 3 ? CS_PIXEL_RGB888 : CS_PIXEL_RGBA8888;
    img->info.buffer = pixels;
    return 0;
}
