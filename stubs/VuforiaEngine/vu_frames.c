/*
 * Stand-in for the native engine library: camera frames, which come from a driver library.
 *
 * The driver named by a config set's driver config is loaded as the engine is created and started
 * with the config's user data (vu_driver.h); its camera mode becomes the active video mode. Each
 * state taken while the engine runs holds the latest frame the driver delivered: the posted image
 * and an image in each registered format the stand-in converts to (RGBA8888, RGB888, GRAYSCALE),
 * rows top-down; the posted intrinsics, or where its focal lengths are zero a plain pinhole that
 * sees 60 degrees from the top of the image to its bottom (as Unity's default camera); the light
 * estimated from the pixels; and the pose posted with
 * it, which is the state's device pose. The anchors of a driver that keeps them are made by it
 * and take the poses it reports; those of a driver that keeps none stay at the pose they were
 * made at, tracked while the latest frame came with a pose.
 */
#include <dlfcn.h>
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include "vu_engine.h"
#include "vu_driver.h"

/* VuImagePixelFormat values. */
enum { VU_RGB888 = 3, VU_GRAYSCALE, VU_RGBA8888, VU_NV21, VU_NV12, VU_YUYV = 10 };
enum { VU_DRIVER_LIBRARY_NOT_FOUND = 256, VU_DRIVER_LOAD_ERROR };
enum { VU_DISTORTION_LINEAR = 1, VU_DISTORTION_8PARAMS = 8 };

/* An anchor made while the driver runs: the driver's id, or -1 where the engine keeps it at its pose. */
typedef struct { int32_t anchorId, driverAnchorId; VuMatrix44F pose; } VuDriverAnchor;

typedef struct VuDriverRun
{
    void* library;
    void* driver;
    VuDriverFunctions functions;
    VuFrame* frame;   /* the latest frame */
    VuList* anchors;  /* VuDriverAnchor */
} VuDriverRun;

VU_API VuResult vuImageDestroy(VuImage* image);

static int32_t imageFormat(int32_t driverFormat)
{
    static const int32_t formats[] = { 0, VU_YUYV, VU_NV12, VU_NV21, VU_RGB888, VU_RGBA8888 };
    return driverFormat > 0 && driverFormat <= VU_DRIVER_RGBA8888 ? formats[driverFormat] : 0;
}

/* ---- Poses ---- */

/* The driver's world-to-camera transform (y down, looking along +z) as the engine's
 * camera-to-world pose (y up, looking along -z): its inverse, turned half round x. */
static VuMatrix44F fromDriverPose(const VuDriverPose* p)
{
    VuMatrix44F m = vuIdentity;
    for (int j = 0; j < 3; ++j)
        for (int i = 0; i < 3; ++i)
        {
            m.m[j * 4 + i] = (j ? -1.0f : 1.0f) * p->rotation[3 * j + i];
            m.m[12 + i] -= p->rotation[3 * j + i] * p->translation[j];
        }
    return m;
}

static VuDriverPose toDriverPose(const VuMatrix44F* m)
{
    VuDriverPose p;
    memset(&p, 0, sizeof(p));
    for (int i = 0; i < 3; ++i)
        for (int j = 0; j < 3; ++j)
        {
            p.rotation[3 * i + j] = (i ? -1.0f : 1.0f) * m->m[i * 4 + j];
            p.translation[i] -= (i ? -1.0f : 1.0f) * m->m[i * 4 + j] * m->m[12 + j];
        }
    return p;
}

VuMatrix44F vuInverseRigid(const VuMatrix44F* pose)
{
    VuMatrix44F inverse = vuIdentity;
    for (int i = 0; i < 3; ++i)
        for (int j = 0; j < 3; ++j)
        {
            inverse.m[j * 4 + i] = pose->m[i * 4 + j];
            inverse.m[12 + i] -= pose->m[i * 4 + j] * pose->m[12 + j];
        }
    return inverse;
}

/* ---- Images ---- */

static uint8_t clampByte(double value) { return value < 0 ? 0 : value > 255 ? 255 : (uint8_t)(value + 0.5); }

/* The posted pixels as RGBA and luma; bytes past the posted buffer read as black, with neutral
 * chroma (a simulated camera posts only its luma plane). */
static void decode(const VuDriverCameraImage* image, uint8_t* rgba, uint8_t* luma)
{
    const uint8_t* src = (const uint8_t*)image->buffer;
    int32_t w = image->width, n = image->width * image->height, size = image->bufferSize;
#define AT(index, otherwise) ((index) < size ? src[index] : (otherwise))
    for (int32_t i = 0; i < n; ++i)
    {
        int32_t x = i % w, y = i / w, rgb = 0, Y = 0, U = 128, V = 128;
        int32_t chroma = n + (y / 2) * 2 * ((w + 1) / 2) + (x / 2) * 2;
        uint8_t* out = rgba + 4 * i;
        switch (image->format)
        {
        case VU_DRIVER_RGBA8888: rgb = 4; break;
        case VU_DRIVER_RGB888: rgb = 3; break;
        case VU_DRIVER_YUYV: Y = AT(2 * i, 0), U = AT(4 * (i / 2) + 1, 128), V = AT(4 * (i / 2) + 3, 128); break;
        case VU_DRIVER_NV21: Y = AT(i, 0), V = AT(chroma, 128), U = AT(chroma + 1, 128); break;
        case VU_DRIVER_NV12: Y = AT(i, 0), U = AT(chroma, 128), V = AT(chroma + 1, 128); break;
        }
        if (rgb)
        {
            out[0] = AT(rgb * i, 0), out[1] = AT(rgb * i + 1, 0), out[2] = AT(rgb * i + 2, 0);
            luma[i] = clampByte(0.299 * out[0] + 0.587 * out[1] + 0.114 * out[2]);
        }
        else
        {
            out[0] = clampByte(Y + 1.402 * (V - 128));
            out[1] = clampByte(Y - 0.344136 * (U - 128) - 0.714136 * (V - 128));
            out[2] = clampByte(Y + 1.772 * (U - 128));
            luma[i] = (uint8_t)Y;
        }
        out[3] = rgb == 4 ? AT(4 * i + 3, 255) : 255;
    }
#undef AT
}

/* Adds the frame's image in `format`: the posted bytes, or a conversion of them. */
static void addImage(VuFrame* frame, int32_t format, const VuDriverCameraImage* posted, const uint8_t* rgba,
                     const uint8_t* luma)
{
    int32_t w = posted->width, h = posted->height, n = w * h, size, stride;
    switch (format)
    {
    case VU_RGBA8888: size = 4 * n, stride = 4 * w; break;
    case VU_RGB888: size = 3 * n, stride = 3 * w; break;
    case VU_GRAYSCALE: size = n, stride = w; break;
    case VU_YUYV: size = 2 * n, stride = 2 * w; break;
    case VU_NV21: case VU_NV12: size = n + 2 * ((w + 1) / 2) * ((h + 1) / 2), stride = w; break;
    default: return;
    }
    uint8_t* buffer = (uint8_t*)malloc((size_t)size);
    if (format == imageFormat(posted->format))
    {
        memset(buffer, 0, (size_t)size);
        if (format == VU_NV21 || format == VU_NV12) memset(buffer + n, 128, (size_t)(size - n));
        memcpy(buffer, posted->buffer, (size_t)(posted->bufferSize < size ? posted->bufferSize : size));
    }
    else if (format == VU_RGBA8888)
        memcpy(buffer, rgba, (size_t)size);
    else if (format == VU_GRAYSCALE)
        memcpy(buffer, luma, (size_t)size);
    else if (format == VU_RGB888)
        for (int32_t i = 0; i < n; ++i) memcpy(buffer + 3 * i, rgba + 4 * i, 3);
    else
    {
        free(buffer);
        return;
    }
    VuImage* image = (VuImage*)calloc(1, sizeof(VuImage));
    image->info.width = image->info.bufferWidth = w;
    image->info.height = image->info.bufferHeight = h;
    image->info.stride = stride;
    image->info.bufferSize = size;
    image->info.format = format;
    image->info.buffer = buffer;
    vuListAdd(frame->images, &image);
}

/* The light of the pixels: ambient intensity in lumens (mid grey gives the neutral 1000), the
 * correlated colour temperature of their mean colour (McCamy's formula), and a colour correction
 * relative to green with the mean brightness as alpha. */
static void estimateLight(VuIlluminationInfo* light, const uint8_t* rgba, const uint8_t* luma, int32_t n)
{
    double mean[3] = { 0, 0, 0 }, brightness = 0;
    for (int32_t i = 0; i < n; ++i)
    {
        for (int c = 0; c < 3; ++c) mean[c] += rgba[4 * i + c];
        brightness += luma[i];
    }
    for (int c = 0; c < 3; ++c) mean[c] /= 255.0 * n;
    brightness /= 255.0 * n;
    double X = 0.4124 * mean[0] + 0.3576 * mean[1] + 0.1805 * mean[2];
    double Y = 0.2126 * mean[0] + 0.7152 * mean[1] + 0.0722 * mean[2];
    double Z = 0.0193 * mean[0] + 0.1192 * mean[1] + 0.9505 * mean[2];
    double temperature = 6500.0;
    if (X + Y + Z > 0)
    {
        double x = X / (X + Y + Z), y = Y / (X + Y + Z), k = (x - 0.3320) / (0.1858 - y);
        temperature = 449.0 * k * k * k + 3525.0 * k * k + 6823.3 * k + 5520.33;
    }
    light->ambientIntensity = (float)(2000.0 * brightness);
    light->ambientColorTemperature = (float)temperature;
    light->intensityCorrection = (float)brightness;
    light->colorCorrection = mean[1] > 0
        ? (VuVector4F){ (float)(mean[0] / mean[1]), 1.0f, (float)(mean[2] / mean[1]), (float)brightness }
        : (VuVector4F){ 1.0f, 1.0f, 1.0f, (float)brightness };
}

static VuFrame* newFrame(VuEngine* engine, const VuDriverCameraImage* posted, const VuDriverPose* pose, int32_t hasPose)
{
    int32_t w = posted->width, h = posted->height;
    VuFrame* frame = (VuFrame*)calloc(1, sizeof(VuFrame));
    frame->references = 1;
    frame->images = vuListNew(sizeof(VuImage*));
    uint8_t* rgba = (uint8_t*)malloc((size_t)w * h * 4);
    uint8_t* luma = (uint8_t*)malloc((size_t)w * h);
    decode(posted, rgba, luma);

    int32_t postedFormat = imageFormat(posted->format);
    addImage(frame, postedFormat, posted, rgba, luma);
    const VuList* formats = vuControllersImageFormats(engine->controllers);
    for (int32_t i = 0; i < formats->size; ++i)
        if (*(int32_t*)vuListAt(formats, i) != postedFormat) addImage(frame, *(int32_t*)vuListAt(formats, i), posted, rgba, luma);

    VuCameraIntrinsics* in = &frame->intrinsics;
    in->size = (VuVector2F){ (float)w, (float)h };
    VuBool postedLens = posted->focalLength[0] > 0 && posted->focalLength[1] > 0;
    float focalLength = h / (2.0f * tanf(30.0f * 3.14159265f / 180.0f));
    in->focalLength = postedLens ? (VuVector2F){ posted->focalLength[0], posted->focalLength[1] }
                                 : (VuVector2F){ focalLength, focalLength };
    in->principalPoint = postedLens ? (VuVector2F){ posted->principalPoint[0], posted->principalPoint[1] }
                                   : (VuVector2F){ w / 2.0f, h / 2.0f };
    in->distortionMode = VU_DISTORTION_LINEAR;
    for (int i = 0; i < 8; ++i)
    {
        in->distortionParameters[i] = posted->distortion[i];
        if (posted->distortion[i] != 0) in->distortionMode = VU_DISTORTION_8PARAMS;
    }

    estimateLight(&frame->illumination, rgba, luma, w * h);
    frame->hasPose = hasPose ? VU_TRUE : VU_FALSE;
    if (hasPose) frame->pose = fromDriverPose(pose);
    free(rgba);
    free(luma);
    return frame;
}

void vuFrameRelease(VuFrame* frame)
{
    if (!frame || --frame->references > 0) return;
    for (int32_t i = 0; i < frame->images->size; ++i) vuImageDestroy(*(VuImage**)vuListAt(frame->images, i));
    vuListFree(frame->images);
    free(frame);
}

/* ---- The driver ---- */

int32_t vuDriverStart(VuEngine* engine, const char* name, void* userData)
{
    void* library = dlopen(name, RTLD_NOW | RTLD_LOCAL);
    if (!library) return VU_DRIVER_LIBRARY_NOT_FOUND;
    VuDriverCreateFunction create = (VuDriverCreateFunction)dlsym(library, VU_DRIVER_CREATE_NAME);
    VuDriverRun* run = (VuDriverRun*)calloc(1, sizeof(VuDriverRun));
    run->driver = create ? create(userData, &run->functions) : NULL;
    if (!run->driver)
    {
        dlclose(library);
        free(run);
        return VU_DRIVER_LOAD_ERROR;
    }
    run->library = library;
    run->anchors = vuListNew(sizeof(VuDriverAnchor));
    engine->driver = run;
    int32_t width, height;
    float fps;
    int32_t format = run->functions.getCameraMode(run->driver, &width, &height, &fps);
    vuControllersSetDriverMode(engine->controllers, width, height, fps, imageFormat(format));
    return 0;
}

void vuDriverStop(VuEngine* engine)
{
    VuDriverRun* run = engine->driver;
    if (!run) return;
    engine->driver = NULL;
    vuFrameRelease(run->frame);
    run->functions.destroy(run->driver);
    dlclose(run->library);
    vuListFree(run->anchors);
    free(run);
}

VuFrame* vuDriverAcquireFrame(VuEngine* engine)
{
    VuDriverRun* run = engine->driver;
    if (!run) return NULL;
    VuDriverCameraImage image;
    VuDriverPose pose;
    int32_t hasPose = 0;
    if (run->functions.takeFrame(run->driver, &image, &pose, &hasPose) && image.width > 0 && image.height > 0)
    {
        vuFrameRelease(run->frame);
        run->frame = newFrame(engine, &image, &pose, hasPose);
    }
    if (run->frame) run->frame->references++;
    return run->frame;
}

/* ---- Anchors ---- */

static int32_t findAnchor(const VuDriverRun* run, int32_t anchorId)
{
    for (int32_t i = 0; run && i < run->anchors->size; ++i)
        if (((VuDriverAnchor*)vuListAt(run->anchors, i))->anchorId == anchorId) return i;
    return -1;
}

/* Without a driver, the engine keeps anchors without pose; a driver that keeps none leaves them
 * to the engine at the pose they were made at. */
VuBool vuDriverCreateAnchor(VuEngine* engine, int32_t anchorId, const VuMatrix44F* pose)
{
    VuDriverRun* run = engine->driver;
    if (!run) return VU_TRUE;
    VuDriverAnchor anchor = { anchorId, -1, *pose };
    if (run->functions.createAnchor)
    {
        VuDriverPose driverPose = toDriverPose(pose);
        anchor.driverAnchorId = run->functions.createAnchor(run->driver, &driverPose);
        if (anchor.driverAnchorId < 0) return VU_FALSE;
    }
    vuListAdd(run->anchors, &anchor);
    return VU_TRUE;
}

void vuDriverRemoveAnchor(VuEngine* engine, int32_t anchorId)
{
    int32_t index = findAnchor(engine->driver, anchorId);
    if (index < 0) return;
    int32_t driverAnchorId = ((VuDriverAnchor*)vuListAt(engine->driver->anchors, index))->driverAnchorId;
    if (driverAnchorId >= 0) engine->driver->functions.removeAnchor(engine->driver->driver, driverAnchorId);
    vuListRemoveAt(engine->driver->anchors, index);
}

VuBool vuDriverGetAnchorPose(VuEngine* engine, int32_t anchorId, VuMatrix44F* pose)
{
    int32_t index = findAnchor(engine->driver, anchorId);
    if (index < 0) return VU_FALSE;
    const VuDriverAnchor* anchor = (const VuDriverAnchor*)vuListAt(engine->driver->anchors, index);
    VuDriverPose driverPose;
    if (anchor->driverAnchorId < 0)
    {
        if (!engine->driver->frame || !engine->driver->frame->hasPose) return VU_FALSE;
        *pose = anchor->pose;
        return VU_TRUE;
    }
    if (!engine->driver->functions.getAnchorPose(engine->driver->driver, anchor->driverAnchorId, &driverPose)) return VU_FALSE;
    *pose = fromDriverPose(&driverPose);
    return VU_TRUE;
}

/* ---- States ---- */

VU_API VuBool vuStateHasCameraFrame(const VuState* state)
{
    return state && state->frame ? VU_TRUE : VU_FALSE;
}

VU_API VuResult vuStateGetCameraFrame(const VuState* state, const VuFrame** cameraFrame)
{
    if (!cameraFrame) return VU_FAILED;
    *cameraFrame = state ? state->frame : NULL;
    return *cameraFrame ? VU_SUCCESS : VU_FAILED;
}

VU_API VuResult vuStateGetCameraIntrinsics(const VuState* state, VuCameraIntrinsics* cameraIntrinsics)
{
    if (!state || !state->frame || !cameraIntrinsics) return VU_FAILED;
    *cameraIntrinsics = state->frame->intrinsics;
    return VU_SUCCESS;
}

VU_API VuResult vuStateGetRenderState(const VuState* state, VuRenderState* renderState)
{
    if (!state || !state->frame || !renderState) return VU_FAILED;
    *renderState = state->renderState;
    return VU_SUCCESS;
}

/* The frame's images; they stay the frame's. */
VU_API VuResult vuCameraFrameGetImages(const VuFrame* cameraFrame, VuList* images)
{
    if (!cameraFrame || !images) return VU_FAILED;
    vuListClear(images);
    for (int32_t i = 0; i < cameraFrame->images->size; ++i) vuListAdd(images, vuListAt(cameraFrame->images, i));
    return VU_SUCCESS;
}
