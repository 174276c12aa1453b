/*
 * Stand-in for the file driver library (libFileDriver.so), the maker's native driver that plays a
 * recorded session into the engine in the editor's recording play mode. The engine stand-in starts
 * it with the driver config's user data (vu_driver.h), which names the recording.
 *
 * A recording is read in the stand-in's own plainest form: a folder that FileDriverRecording.xml
 * marks as one, whose .png files, in name order, are its frames, stamped 1/30 s apart. The driver
 * hands them to the engine one per state, as RGBA camera frames, until the last, then nothing more. An
 * .mp4 recording plays nothing here. The playback controls (NativeFileDriver) are not part of it.
 */
#define _DEFAULT_SOURCE
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <png.h>
#include "../VuforiaEngine/vu_driver.h"

#define FD_API __attribute__((visibility("default")))
#define FPS 30

/* The driver config's user data (the wrapper's VuDriverConfig.FileDriverUserData). */
typedef struct { const char* sequenceDirectoryAbsolutePath; } FileDriverUserData;

typedef struct
{
    char** frames; /* paths of the frames, in name order */
    int32_t frameCount, next;
    int32_t width, height;
    void* pixels;
} FileDriver;

static int isFrame(const struct dirent* entry)
{
    size_t length = strlen(entry->d_name);
    return length > 4 && strcmp(entry->d_name + length - 4, ".png") == 0;
}

/* Decodes a frame as RGBA into pixels (malloc'd); 0 when it can't be read. */
static int readFrame(const char* path, int32_t* width, int32_t* height, void** pixels)
{
    png_image image;
    memset(&image, 0, sizeof(image));
    image.version = PNG_IMAGE_VERSION;
    if (!png_image_begin_read_from_file(&image, path)) return 0;
    image.format = PNG_FORMAT_RGBA;
    *pixels = malloc(PNG_IMAGE_SIZE(image));
    if (!png_image_finish_read(&image, NULL, *pixels, 0, NULL))
    {
        free(*pixels);
        *pixels = NULL;
        return 0;
    }
    *width = (int32_t)image.width;
    *height = (int32_t)image.height;
    return 1;
}

static int32_t getCameraMode(void* driver, int32_t* width, int32_t* height, float* fps)
{
    const FileDriver* d = (const FileDriver*)driver;
    *width = d->width;
    *height = d->height;
    *fps = FPS;
    return VU_DRIVER_RGBA8888;
}

static int32_t takeFrame(void* driver, VuDriverCameraImage* image, VuDriverPose* pose, int32_t* hasPose)
{
    FileDriver* d = (FileDriver*)driver;
    (void)pose;
    if (d->next >= d->frameCount) return 0;
    int32_t index = d->next++;
    free(d->pixels);
    d->pixels = NULL;
    memset(image, 0, sizeof(*image));
    if (!readFrame(d->frames[index], &image->width, &image->height, &d->pixels)) return 0;
    image->buffer = d->pixels;
    image->format = VU_DRIVER_RGBA8888;
    image->bufferSize = image->width * image->height * 4;
    image->timestamp = (int64_t)index * 1000000000 / FPS;
    *hasPose = 0;
    return 1;
}

static void destroy(void* driver)
{
    FileDriver* d = (FileDriver*)driver;
    for (int32_t i = 0; i < d->frameCount; ++i) free(d->frames[i]);
    free(d->frames);
    free(d->pixels);
    free(d);
}

FD_API void* vuDriverCreate(void* userData, VuDriverFunctions* functions)
{
    const FileDriverUserData* data = (const FileDriverUserData*)userData;
    if (!data || !data->sequenceDirectoryAbsolutePath) return NULL;
    const char* path = data->sequenceDirectoryAbsolutePath;
    size_t length = strlen(path);
    FileDriver* d = (FileDriver*)calloc(1, sizeof(FileDriver));
    *functions = (VuDriverFunctions){ getCameraMode, takeFrame, NULL, NULL, NULL, destroy };
    if (length > 4 && strcmp(path + length - 4, ".mp4") == 0) return d;

    char marker[4096];
    snprintf(marker, sizeof(marker), "%s/FileDriverRecording.xml", path);
    FILE* file = fopen(marker, "r");
    struct dirent** entries = NULL;
    int count = file ? scandir(path, &entries, isFrame, alphasort) : -1;
    if (file) fclose(file);
    if (count < 0)
    {
        free(d);
        return NULL;
    }
    d->frames = (char**)calloc((size_t)count + 1, sizeof(char*));
    for (int i = 0; i < count; ++i)
    {
        d->frames[i] = (char*)malloc(length + strlen(entries[i]->d_name) + 2);
        sprintf(d->frames[i], "%s/%s", path, entries[i]->d_name);
        free(entries[i]);
    }
    free(entries);
    d->frameCount = count;
    void* first = NULL;
    if (count > 0 && readFrame(d->frames[0], &d->width, &d->height, &first)) free(first);
    return d;
}
