/*
 * Stand-in for the Unity driver library (libUnityDriver.so), the maker's native driver through
 * which the program feeds the engine in webcam and simulator play mode and in an AR Foundation
 * scene. It exports the functions the program's NativeUnityDriver imports, and the entry by which
 * the engine stand-in starts it (vu_driver.h).
 *
 * Started by the engine, it reports its handle through the user data's DriverCreatedHandler and
 * reads its config (camera mode, anchor support) through GetDriverConfigHandler. It keeps each
 * posted frame, with a copy of its pixels, and the pose posted with it, until the engine takes
 * them. Where its config says anchors are supported, it creates and removes anchors through the
 * methods the program set, and keeps the poses that UnityDriverUpdateAnchors gives it.
 */
#include <stdlib.h>
#include <string.h>
#include "../VuforiaEngine/vu_driver.h"

#define UD_API __attribute__((visibility("default")))

/* The driver config's user data (the program's DriverData). */
typedef struct
{
    void (*driverCreated)(void* driver);
    void (*getDriverConfig)(void* buffer);
} UnityDriverData;

#pragma pack(push, 1)
/* The program's UnityDriverConfig. */
typedef struct
{
    int32_t capabilities;
    int32_t width, height, fps, format;
    int32_t isAnchorSupported;
    uint32_t cameraRotationInDegrees;
} UnityDriverConfig;

/* The program's AnchorData. */
typedef struct
{
    int32_t id;
    VuDriverPose pose;
} UnityAnchorData;
#pragma pack(pop)

enum { ANCHORS_UPDATED = 0, ANCHORS_REMOVED = 1 };

typedef int32_t (*CreateAnchorMethod)(const VuDriverPose* pose);
typedef uint8_t (*RemoveAnchorMethod)(int32_t anchorId);

typedef struct
{
    UnityDriverConfig config;
    VuDriverCameraImage image;
    void* pixels;
    int32_t pixelsSize;
    VuDriverPose pose;
    int32_t hasPose, hasFrame;
    UnityAnchorData* anchors;
    int32_t anchorCount;
} UnityDriver;

/* The running driver (the engine runs one at a time) and what the program set before it started. */
static UnityDriver* sDriver;
static CreateAnchorMethod sCreateAnchor;
static RemoveAnchorMethod sRemoveAnchor;
static char sVersion[64];

/* ---- The engine's side ---- */

static int32_t getCameraMode(void* driver, int32_t* width, int32_t* height, float* fps)
{
    const UnityDriverConfig* config = &((UnityDriver*)driver)->config;
    *width = config->width;
    *height = config->height;
    *fps = (float)config->fps;
    return config->format;
}

static int32_t takeFrame(void* driver, VuDriverCameraImage* image, VuDriverPose* pose, int32_t* hasPose)
{
    UnityDriver* d = (UnityDriver*)driver;
    if (!d->hasFrame) return 0;
    d->hasFrame = 0;
    *image = d->image;
    *pose = d->pose;
    *hasPose = d->hasPose;
    return 1;
}

static UnityAnchorData* findAnchor(UnityDriver* d, int32_t anchorId)
{
    for (int32_t i = 0; i < d->anchorCount; ++i)
        if (d->anchors[i].id == anchorId) return &d->anchors[i];
    return NULL;
}

static void forgetAnchor(UnityDriver* d, int32_t anchorId)
{
    UnityAnchorData* anchor = findAnchor(d, anchorId);
    if (anchor) *anchor = d->anchors[--d->anchorCount];
}

static int32_t createAnchor(void* driver, const VuDriverPose* pose)
{
    (void)driver;
    return sCreateAnchor ? sCreateAnchor(pose) : -1;
}

static int32_t removeAnchor(void* driver, int32_t anchorId)
{
    forgetAnchor((UnityDriver*)driver, anchorId);
    return sRemoveAnchor && sRemoveAnchor(anchorId) ? 1 : 0;
}

static int32_t getAnchorPose(void* driver, int32_t anchorId, VuDriverPose* pose)
{
    const UnityAnchorData* anchor = findAnchor((UnityDriver*)driver, anchorId);
    if (anchor) *pose = anchor->pose;
    return anchor != NULL;
}

static void destroy(void* driver)
{
    UnityDriver* d = (UnityDriver*)driver;
    if (sDriver == d) sDriver = NULL;
    free(d->pixels);
    free(d->anchors);
    free(d);
}

UD_API void* vuDriverCreate(void* userData, VuDriverFunctions* functions)
{
    const UnityDriverData* data = (const UnityDriverData*)userData;
    if (!data || !data->getDriverConfig) return NULL;
    UnityDriver* d = (UnityDriver*)calloc(1, sizeof(UnityDriver));
    data->getDriverConfig(&d->config);
    *functions = (VuDriverFunctions){ getCameraMode, takeFrame, NULL, NULL, NULL, destroy };
    if (d->config.isAnchorSupported)
    {
        functions->createAnchor = createAnchor;
        functions->removeAnchor = removeAnchor;
        functions->getAnchorPose = getAnchorPose;
    }
    sDriver = d;
    if (data->driverCreated) data->driverCreated(d);
    return d;
}

/* ---- The program's side (NativeUnityDriver) ---- */

UD_API void unityDriverSetVersion(const char* version)
{
    strncpy(sVersion, version ? version : "", sizeof(sVersion) - 1);
}

static void keepFrame(UnityDriver* d, const VuDriverCameraImage* image, const VuDriverPose* pose)
{
    if (image->bufferSize > d->pixelsSize)
    {
        d->pixels = realloc(d->pixels, (size_t)image->bufferSize);
        d->pixelsSize = image->bufferSize;
    }
    memcpy(d->pixels, image->buffer, (size_t)image->bufferSize);
    d->image = *image;
    d->image.buffer = d->pixels;
    d->hasPose = pose != NULL;
    if (pose) d->pose = *pose;
    d->hasFrame = 1;
}

/* Frames for another handle than the running driver's (one that was destroyed) are dropped. */
UD_API void unityDriverPostCameraFrame(void* driver, const VuDriverCameraImage* image)
{
    if (driver && driver == sDriver && image && image->buffer) keepFrame(sDriver, image, NULL);
}

UD_API void unityDriverPostCameraFrameAndPose(const VuDriverCameraImage* image, const VuDriverPose* pose)
{
    if (sDriver && image && image->buffer && pose) keepFrame(sDriver, image, pose);
}

UD_API void unityDriverSetCreateAnchorMethod(CreateAnchorMethod createAnchor)
{
    sCreateAnchor = createAnchor;
}

UD_API void unityDriverSetRemoveAnchorMethod(RemoveAnchorMethod removeAnchor)
{
    sRemoveAnchor = removeAnchor;
}

UD_API void unityDriverUpdateAnchors(const UnityAnchorData* anchors, int32_t count, int32_t status)
{
    if (!sDriver || !sDriver->config.isAnchorSupported || !anchors) return;
    for (int32_t i = 0; i < count; ++i)
    {
        if (status == ANCHORS_REMOVED)
        {
            forgetAnchor(sDriver, anchors[i].id);
            continue;
        }
        UnityAnchorData* known = findAnchor(sDriver, anchors[i].id);
        if (!known)
        {
            sDriver->anchors = (UnityAnchorData*)realloc(sDriver->anchors, sizeof(UnityAnchorData) * (size_t)(sDriver->anchorCount + 1));
            known = &sDriver->anchors[sDriver->anchorCount++];
        }
        *known = anchors[i];
    }
}
