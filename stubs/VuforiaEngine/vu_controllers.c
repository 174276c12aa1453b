/*
 * Stand-in for the native engine library: the controllers (platform, camera, render, session
 * recorder, area target capture, validation area capture, upload).
 *
 * Every controller handle of an engine points at that engine's one VuControllers record, which
 * keeps the values set on the controllers and gives them back. The camera is the stand-in's own,
 * which offers the video modes of sModes and delivers no frames, or a driver's, whose camera mode
 * is the active video mode. The services behind generation and uploads can't be had: a job
 * (recording, capture, generation, upload) takes its credentials as they come (empty ones
 * refused), moves one step each time its status is read, writes or reads only the files it is
 * asked for, and ends. Recordings go to $TMPDIR/vu-recordings (or /tmp's).
 */
#define _POSIX_C_SOURCE 200809L
#include <ctype.h>
#include <dirent.h>
#include <stdio.h>
#include <unistd.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include "vu_engine.h"

typedef struct { int32_t presetMode; VuVector2I resolution; float frameRate; int32_t format; } VuCameraVideoMode;
typedef struct { VuVector2F center; float extent; } VuCameraRegionOfInterest;
typedef struct { VuVector2I resolution; } VuRenderViewConfig;
typedef struct { VuVector4I viewport; VuVector2I cameraImageSize, vbTextureSize; } VuVideoBackgroundViewInfo;

/* The stand-in camera's video modes, one per VuCameraVideoModePreset, in RGB888 (3). */
static const VuCameraVideoMode sModes[] = {
    { 1, { 1280, 720 }, 30.0f, 3 }, { 2, { 640, 480 }, 30.0f, 3 }, { 3, { 1920, 1080 }, 30.0f, 3 },
};

struct VuControllers
{
    VuEngine* engine;
    int32_t viewOrientation;
    int32_t activeMode, focusMode;
    VuBool flash;
    VuCameraRegionOfInterest focusRegion;
    VuList* imageFormats; /* int32_t */
    VuRenderViewConfig renderView;
    int32_t viewportMode;
    float nearPlane, farPlane;
    VuList* recordings; /* VuRecording* */
    int32_t nextJob;
    void* areaTargetCapture; /* the one capture an engine holds at a time */
    VuBool hasDriverMode;
    VuCameraVideoMode driverMode;
    void* holographicCoordinateSystem; /* the app's, as a see-through eyewear platform hands it in */
};

VuControllers* vuControllersNew(VuEngine* engine)
{
    VuControllers* c = (VuControllers*)calloc(1, sizeof(VuControllers));
    c->engine = engine;
    c->viewOrientation = 1; /* LANDSCAPE_LEFT */
    c->focusMode = 4;       /* CONTINUOUSAUTO */
    c->viewportMode = 1;    /* SCALE_TO_FILL */
    c->nearPlane = 0.01f;
    c->farPlane = 5000.0f;
    c->imageFormats = vuListNew(sizeof(int32_t));
    c->recordings = vuListNew(sizeof(void*));
    return c;
}

static VuResult getControllers(VuEngine* engine, VuControllers** controller)
{
    if (!engine || !controller) return VU_FAILED;
    *controller = engine->controllers;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineGetPlatformController(VuEngine* e, VuControllers** c) { return getControllers(e, c); }
VU_API VuResult vuEngineGetCameraController(VuEngine* e, VuControllers** c) { return getControllers(e, c); }
VU_API VuResult vuEngineGetRenderController(VuEngine* e, VuControllers** c) { return getControllers(e, c); }
VU_API VuResult vuEngineGetSessionRecorderController(VuEngine* e, VuControllers** c) { return getControllers(e, c); }
VU_API VuResult vuEngineGetAreaTargetCaptureController(VuEngine* e, VuControllers** c) { return getControllers(e, c); }
VU_API VuResult vuEngineGetValidationAreaCaptureController(VuEngine* e, VuControllers** c) { return getControllers(e, c); }
VU_API VuResult vuEngineGetUploadController(VuEngine* e, VuControllers** c) { return getControllers(e, c); }

/* ---- Platform ---- */

enum { VU_FUSION_VISION_ONLY = 2, VU_FUSION_PLATFORM_SENSOR_FUSION = 4, VU_FUSION_PLATFORM_EXTERNAL = 6 };

/* With no driver and no platform fusion the stand-in works from the images alone. */
VU_API VuResult vuPlatformControllerGetFusionProviderType(const VuControllers* c, int32_t* type)
{
    if (!c || !type) return VU_FAILED;
    *type = c->engine->config.usePlatformFusionProvider ? VU_FUSION_PLATFORM_SENSOR_FUSION : VU_FUSION_VISION_ONLY;
    return VU_SUCCESS;
}

/* A platform type exists only when a platform fusion provider was asked for. */
VU_API VuResult vuPlatformControllerGetFusionProviderPlatformType(const VuControllers* c, int32_t* type)
{
    if (!c || !type || !c->engine->config.usePlatformFusionProvider) return VU_FAILED;
    *type = VU_FUSION_PLATFORM_EXTERNAL;
    return VU_SUCCESS;
}

VU_API VuResult vuPlatformControllerSetViewOrientation(VuControllers* c, int32_t orientation)
{
    if (!c || orientation < 1 || orientation > 4) return VU_FAILED;
    c->viewOrientation = orientation;
    return VU_SUCCESS;
}

/* The stand-in keeps the coordinate system a see-through eyewear platform hands it; a null one is refused. */
VU_API VuResult vuPlatformControllerSetHolographicAppCoordinateSystem(VuControllers* c, void* coordinateSystem)
{
    if (!c || !coordinateSystem) return VU_FAILED;
    c->holographicCoordinateSystem = coordinateSystem;
    return VU_SUCCESS;
}

VU_API VuResult vuPlatformControllerSetHolographicAppCoordinateSystemFromIUnknown(VuControllers* c, void* unknown)
{
    return vuPlatformControllerSetHolographicAppCoordinateSystem(c, unknown);
}

/* ---- Camera ---- */

static VuCameraVideoMode activeMode(const VuControllers* c)
{
    VuCameraVideoMode mode = c->hasDriverMode ? c->driverMode : sModes[c->activeMode];
    mode.presetMode = sModes[c->activeMode].presetMode;
    return mode;
}

/* A driver mode without a size (nothing to play yet) leaves the stand-in's own mode active. */
void vuControllersSetDriverMode(VuControllers* c, int32_t width, int32_t height, float fps, int32_t format)
{
    if (width <= 0 || height <= 0) return;
    c->driverMode = (VuCameraVideoMode){ 0, { width, height }, fps, format };
    c->hasDriverMode = VU_TRUE;
}

const VuList* vuControllersImageFormats(const VuControllers* c) { return c->imageFormats; }

VU_API VuResult vuCameraControllerGetVideoModes(const VuControllers* c, VuList* list)
{
    if (!c || !list) return VU_FAILED;
    vuListClear(list);
    for (size_t i = 0; i < sizeof(sModes) / sizeof(sModes[0]); ++i) vuListAdd(list, &sModes[i]);
    return VU_SUCCESS;
}

VU_LIST_FUNCTIONS(CameraVideoModeList, VuCameraVideoMode)
VU_LIST_FUNCTIONS(ImagePixelFormatList, int32_t)

VU_API VuResult vuCameraControllerGetActiveVideoMode(const VuControllers* c, VuCameraVideoMode* mode)
{
    if (!c || !mode) return VU_FAILED;
    *mode = activeMode(c);
    return VU_SUCCESS;
}

VU_API VuResult vuCameraControllerSetActiveVideoMode(VuControllers* c, int32_t preset)
{
    for (size_t i = 0; c && i < sizeof(sModes) / sizeof(sModes[0]); ++i)
        if (sModes[i].presetMode == preset)
        {
            c->activeMode = (int32_t)i;
            return VU_SUCCESS;
        }
    return VU_FAILED;
}

VU_API VuResult vuCameraControllerGetRegisteredImageFormats(const VuControllers* c, VuList* list)
{
    if (!c || !list) return VU_FAILED;
    vuListClear(list);
    for (int32_t i = 0; i < c->imageFormats->size; ++i) vuListAdd(list, vuListAt(c->imageFormats, i));
    return VU_SUCCESS;
}

VU_API VuResult vuCameraControllerRegisterImageFormat(VuControllers* c, int32_t format)
{
    if (!c || format < 1) return VU_FAILED;
    for (int32_t i = 0; i < c->imageFormats->size; ++i)
        if (*(int32_t*)vuListAt(c->imageFormats, i) == format) return VU_SUCCESS;
    vuListAdd(c->imageFormats, &format);
    return VU_SUCCESS;
}

VU_API VuResult vuCameraControllerUnregisterImageFormat(VuControllers* c, int32_t format)
{
    for (int32_t i = 0; c && i < c->imageFormats->size; ++i)
        if (*(int32_t*)vuListAt(c->imageFormats, i) == format)
        {
            vuListRemoveAt(c->imageFormats, i);
            return VU_SUCCESS;
        }
    return VU_FAILED;
}

/* Any mode but UNKNOWN (1): NORMAL (2), TRIGGERAUTO .. FIXED (3..7). */
VU_API VuResult vuCameraControllerSetFocusMode(VuControllers* c, int32_t mode)
{
    if (!c || mode < 2 || mode > 7) return VU_FAILED;
    c->focusMode = mode;
    return VU_SUCCESS;
}

/* A region of interest lies in normalized image coordinates (0..1). */
VU_API VuResult vuCameraControllerSetFocusRegion(VuControllers* c, const VuCameraRegionOfInterest* region)
{
    if (!c || !region || region->center.x < 0 || region->center.x > 1 || region->center.y < 0 || region->center.y > 1 ||
        region->extent < 0)
        return VU_FAILED;
    c->focusRegion = *region;
    return VU_SUCCESS;
}

VU_API VuResult vuCameraControllerSetFlashTorchMode(VuControllers* c, VuBool on)
{
    if (!c) return VU_FAILED;
    c->flash = on ? VU_TRUE : VU_FALSE;
    return VU_SUCCESS;
}

/* The stand-in camera has no platform camera fields: the list is empty and no field can be read or
 * written. */
typedef struct { int32_t type; const char* key; } VuCameraField;
VU_LIST_FUNCTIONS(CameraFieldList, VuCameraField)

VU_API VuResult vuCameraControllerGetCameraFields(const VuControllers* c, VuList* list)
{
    if (!c || !list) return VU_FAILED;
    vuListClear(list);
    return VU_SUCCESS;
}

#define VU_NO_FIELD(Fn, ...) VU_API VuResult Fn(__VA_ARGS__) { return VU_FAILED; }
VU_NO_FIELD(vuCameraControllerGetFieldString, const VuControllers* c, const char* key, const char** value)
VU_NO_FIELD(vuCameraControllerSetFieldString, VuControllers* c, const char* key, const char* value)
VU_NO_FIELD(vuCameraControllerGetFieldInt64, const VuControllers* c, const char* key, int64_t* value)
VU_NO_FIELD(vuCameraControllerSetFieldInt64, VuControllers* c, const char* key, int64_t value)
VU_NO_FIELD(vuCameraControllerGetFieldFloat, const VuControllers* c, const char* key, float* value)
VU_NO_FIELD(vuCameraControllerSetFieldFloat, VuControllers* c, const char* key, float value)
VU_NO_FIELD(vuCameraControllerGetFieldBool, const VuControllers* c, const char* key, VuBool* value)
VU_NO_FIELD(vuCameraControllerSetFieldBool, VuControllers* c, const char* key, VuBool value)
VU_NO_FIELD(vuCameraControllerGetFieldInt64Range, const VuControllers* c, const char* key, int64_t* from, int64_t* to)
VU_NO_FIELD(vuCameraControllerSetFieldInt64Range, VuControllers* c, const char* key, int64_t from, int64_t to)

/* ---- Render ---- */

VU_API VuResult vuRenderControllerSetRenderViewConfig(VuControllers* c, const VuRenderViewConfig* config)
{
    if (!c || !config || config->resolution.x <= 0 || config->resolution.y <= 0) return VU_FAILED;
    c->renderView = *config;
    return VU_SUCCESS;
}

VU_API VuResult vuRenderControllerGetRenderViewConfig(const VuControllers* c, VuRenderViewConfig* config)
{
    if (!c || !config) return VU_FAILED;
    *config = c->renderView;
    return VU_SUCCESS;
}

VU_API VuResult vuRenderControllerSetVideoBackgroundViewportMode(VuControllers* c, int32_t mode)
{
    if (!c || mode < 1) return VU_FAILED;
    c->viewportMode = mode;
    return VU_SUCCESS;
}

VU_API VuResult vuRenderControllerSetProjectionMatrixNearFar(VuControllers* c, float nearPlane, float farPlane)
{
    if (!c || nearPlane <= 0 || farPlane <= nearPlane) return VU_FAILED;
    c->nearPlane = nearPlane;
    c->farPlane = farPlane;
    return VU_SUCCESS;
}

VU_API VuResult vuRenderControllerGetProjectionMatrixNearFar(const VuControllers* c, float* nearPlane, float* farPlane)
{
    if (!c || !nearPlane || !farPlane) return VU_FAILED;
    *nearPlane = c->nearPlane;
    *farPlane = c->farPlane;
    return VU_SUCCESS;
}

/* Where the camera image lies in the render view: scaled to fill or fit it, or at its own size,
 * centred; in portrait views the (landscape) image stands upright. Needs a render view config. */
VU_API VuResult vuRenderControllerGetVideoBackgroundViewInfo(const VuControllers* c, VuVideoBackgroundViewInfo* info)
{
    if (!c || !info || c->renderView.resolution.x <= 0) return VU_FAILED;
    VuVector2I view = c->renderView.resolution, image = activeMode(c).resolution;
    if (c->viewOrientation == 2 || c->viewOrientation == 4) image = (VuVector2I){ image.y, image.x };
    float sx = (float)view.x / (float)image.x, sy = (float)view.y / (float)image.y;
    float scale = c->viewportMode == 2 ? (sx < sy ? sx : sy) : c->viewportMode == 3 ? 1.0f : (sx > sy ? sx : sy);
    int32_t w = (int32_t)(image.x * scale + 0.5f), h = (int32_t)(image.y * scale + 0.5f);
    info->viewport.x = (view.x - w) / 2;
    info->viewport.y = (view.y - h) / 2;
    info->viewport.z = w;
    info->viewport.w = h;
    info->cameraImageSize = image;
    info->vbTextureSize = image;
    return VU_SUCCESS;
}

/* The projection of the frame's pinhole camera (x right, y up, looking along -z), between the near
 * and far planes set, and the video background's: both scaled and moved from the frame to the
 * video background's viewport within the render view. Without a render view the frame fills it. */
void vuControllersGetRenderState(const VuControllers* c, const VuCameraIntrinsics* in, VuRenderState* rs)
{
    VuVideoBackgroundViewInfo info;
    VuVector2I view = c->renderView.resolution;
    if (!vuRenderControllerGetVideoBackgroundViewInfo(c, &info))
    {
        view = (VuVector2I){ (int32_t)in->size.x, (int32_t)in->size.y };
        info.viewport = (VuVector4I){ 0, 0, view.x, view.y };
    }
    float sx = (float)info.viewport.z / (float)view.x, sy = (float)info.viewport.w / (float)view.y;
    float ox = (2.0f * info.viewport.x + info.viewport.z) / (float)view.x - 1.0f;
    float oy = (2.0f * info.viewport.y + info.viewport.w) / (float)view.y - 1.0f;
    float n = c->nearPlane, f = c->farPlane;
    float* vb = rs->vbProjectionMatrix.m; /* column-major */
    float* p = rs->projectionMatrix.m;
    rs->viewport = info.viewport;
    rs->vbMesh = NULL;
    rs->vbProjectionMatrix = vuIdentity;
    vb[0] = sx, vb[5] = sy, vb[12] = ox, vb[13] = oy;
    memset(p, 0, sizeof(rs->projectionMatrix.m));
    p[0] = sx * 2.0f * in->focalLength.x / in->size.x;
    p[5] = sy * 2.0f * in->focalLength.y / in->size.y;
    p[8] = sx * (1.0f - 2.0f * in->principalPoint.x / in->size.x) - ox;
    p[9] = sy * (2.0f * in->principalPoint.y / in->size.y - 1.0f) - oy;
    p[10] = -(f + n) / (f - n);
    p[11] = -1.0f;
    p[14] = -2.0f * f * n / (f - n);
}

/* ---- Session recorder ---- */

typedef struct VuRecording
{
    VuControllers* owner;
    char path[2 * VU_NAME_MAX];
    int32_t status, statusInfo;
} VuRecording;

typedef struct { int32_t dataFlags, frameRate, scale, format; VuBool start; } VuRecordingConfig;

enum { VU_RECORDING_INITIALIZED = 1, VU_RECORDING_RUNNING, VU_RECORDING_STOPPED };
/* The stand-in records video, camera metadata, sensors and device poses (no audio, depth or mesh). */
enum { VU_RECORDING_SUPPORTED_FLAGS = 0xF, VU_RECORDING_DEFAULT_FLAGS = 0x3 };

static int isDirectory(const char* path)
{
    struct stat info;
    return path && *path && stat(path, &info) == 0 && S_ISDIR(info.st_mode);
}

VU_API VuResult vuSessionRecorderControllerGetSupportedRecordingDataFlags(const VuControllers* c, int32_t* flags)
{
    if (!c || !flags) return VU_FAILED;
    *flags = VU_RECORDING_SUPPORTED_FLAGS;
    return VU_SUCCESS;
}

VU_API VuResult vuSessionRecorderControllerGetDefaultRecordingDataFlags(const VuControllers* c, int32_t* flags)
{
    if (!c || !flags) return VU_FAILED;
    *flags = VU_RECORDING_DEFAULT_FLAGS;
    return VU_SUCCESS;
}

/* AUTO (1): frame rate and image scale follow the camera. */
VU_API VuResult vuSessionRecorderControllerGetDefaultFrameRate(const VuControllers* c, int32_t* rate)
{
    if (!c || !rate) return VU_FAILED;
    *rate = 1;
    return VU_SUCCESS;
}

VU_API VuResult vuSessionRecorderControllerGetDefaultImageScale(const VuControllers* c, int32_t* scale)
{
    if (!c || !scale) return VU_FAILED;
    *scale = 1;
    return VU_SUCCESS;
}

/* Starts recording into the recording's folder: the engine must run and no other recording. */
VU_API VuResult vuRecordingStart(VuRecording* r, int32_t* error)
{
    enum { ANOTHER_RECORDING_RUNNING = 2, ENGINE_NOT_RUNNING, INVALID_STATUS, FILE_CREATION };
    int32_t code = 0;
    for (int32_t i = 0; r && i < r->owner->recordings->size; ++i)
        if ((*(VuRecording**)vuListAt(r->owner->recordings, i))->status == VU_RECORDING_RUNNING) code = ANOTHER_RECORDING_RUNNING;
    if (!r) code = 1;
    else if (!code && !r->owner->engine->running) code = ENGINE_NOT_RUNNING;
    else if (!code && r->status != VU_RECORDING_INITIALIZED) code = INVALID_STATUS;
    else if (!code && mkdir(r->path, 0755) != 0 && !isDirectory(r->path)) code = FILE_CREATION;
    if (error) *error = code;
    if (code) return VU_FAILED;
    r->status = VU_RECORDING_RUNNING;
    return VU_SUCCESS;
}

VU_API VuResult vuSessionRecorderControllerCreateRecording(VuControllers* c, const VuRecordingConfig* config, VuRecording** recording,
                                                           int32_t* error)
{
    enum { DATA_FLAGS_NOT_SUPPORTED = 1, AUTOSTART_FAILED, FORMAT_NOT_SUPPORTED };
    int32_t code = 0;
    if (!c || !config || !recording) code = DATA_FLAGS_NOT_SUPPORTED;
    else if (!config->dataFlags || (config->dataFlags & ~VU_RECORDING_SUPPORTED_FLAGS)) code = DATA_FLAGS_NOT_SUPPORTED;
    else if (config->format != 1 && config->format != 9) code = FORMAT_NOT_SUPPORTED;
    if (!code)
    {
        const char* temp = getenv("TMPDIR");
        char base[VU_NAME_MAX];
        snprintf(base, sizeof(base), "%s/vu-recordings", temp && *temp ? temp : "/tmp");
        mkdir(base, 0755);
        VuRecording* r = (VuRecording*)calloc(1, sizeof(VuRecording));
        r->owner = c;
        r->status = VU_RECORDING_INITIALIZED;
        snprintf(r->path, sizeof(r->path), "%s/recording-%ld-%d", base, (long)time(NULL), ++c->nextJob);
        vuListAdd(c->recordings, &r);
        *recording = r;
        if (config->start && !vuRecordingStart(r, NULL)) code = AUTOSTART_FAILED;
    }
    if (error) *error = code;
    return code ? VU_FAILED : VU_SUCCESS;
}

VU_API VuResult vuRecordingStop(VuRecording* r)
{
    if (!r || r->status != VU_RECORDING_RUNNING) return VU_FAILED;
    r->status = VU_RECORDING_STOPPED;
    r->statusInfo = 1; /* SUCCESS */
    return VU_SUCCESS;
}

VU_API VuResult vuRecordingGetPath(const VuRecording* r, const char** path)
{
    if (!r || !path) return VU_FAILED;
    *path = r->path;
    return VU_SUCCESS;
}

VU_API VuResult vuRecordingGetStatus(const VuRecording* r, int32_t* status)
{
    if (!r || !status) return VU_FAILED;
    *status = r->status;
    return VU_SUCCESS;
}

VU_API VuResult vuRecordingGetStatusInfo(const VuRecording* r, int32_t* statusInfo)
{
    if (!r || !statusInfo) return VU_FAILED;
    *statusInfo = r->statusInfo;
    return VU_SUCCESS;
}

/* The stand-in writes no frames, so a recording's folder is all its data. */
static void deleteRecordingData(const VuRecording* r) { rmdir(r->path); }

VU_API VuResult vuRecordingDestroy(VuRecording* r, VuBool deleteData)
{
    if (!r) return VU_FAILED;
    VuList* list = r->owner->recordings;
    for (int32_t i = 0; i < list->size; ++i)
        if (*(VuRecording**)vuListAt(list, i) == r) vuListRemoveAt(list, i--);
    if (deleteData) deleteRecordingData(r);
    free(r);
    return VU_SUCCESS;
}

VU_API VuResult vuSessionRecorderControllerGetRecordings(const VuControllers* c, VuList* list)
{
    if (!c || !list) return VU_FAILED;
    vuListClear(list);
    for (int32_t i = 0; i < c->recordings->size; ++i) vuListAdd(list, vuListAt(c->recordings, i));
    return VU_SUCCESS;
}

VU_API VuResult vuSessionRecorderControllerDestroyRecordings(VuControllers* c, VuBool deleteData)
{
    if (!c) return VU_FAILED;
    while (c->recordings->size > 0) vuRecordingDestroy(*(VuRecording**)vuListAt(c->recordings, 0), deleteData);
    return VU_SUCCESS;
}

/* Deletes the data of every recording that is not running. */
VU_API VuResult vuSessionRecorderControllerCleanRecordedData(VuControllers* c)
{
    if (!c) return VU_FAILED;
    for (int32_t i = 0; i < c->recordings->size; ++i)
    {
        const VuRecording* r = *(VuRecording**)vuListAt(c->recordings, i);
        if (r->status != VU_RECORDING_RUNNING) deleteRecordingData(r);
    }
    return VU_SUCCESS;
}

typedef VuRecording* VuRecordingHandle;
VU_LIST_FUNCTIONS(RecordingList, VuRecordingHandle)

/* ---- Area target capture and generation ---- */

enum { VU_CAPTURE_INITIALIZED = 1, VU_CAPTURE_CAPTURING = 3, VU_CAPTURE_PAUSED, VU_CAPTURE_STOPPED, VU_CAPTURE_GENERATING };
/* Generation steps, as VuAreaTargetCaptureStatusInfo names them. */
enum { VU_GENERATE_TRACKING = 7, VU_GENERATE_AUTHORING, VU_GENERATE_DATABASE, VU_GENERATE_PACKAGE, VU_GENERATION_SUCCESS,
       VU_GENERATION_CANCELED, VU_GENERATION_ERROR_INTERNAL };

typedef struct VuAreaTargetCapture
{
    VuControllers* owner;
    int32_t status, statusInfo;
    char targetName[VU_NAME_MAX], outputDirectory[VU_NAME_MAX];
    VuBool steps[4]; /* tracking data, authoring files, database, packages: asked for or not */
} VuAreaTargetCapture;

typedef struct { VuObserver* devicePoseObserver; VuBool start; } VuAreaTargetCaptureConfig;

VU_API VuResult vuAreaTargetCaptureStart(VuAreaTargetCapture* capture)
{
    if (!capture || capture->status != VU_CAPTURE_INITIALIZED || !capture->owner->engine->running) return VU_FAILED;
    capture->status = VU_CAPTURE_CAPTURING;
    capture->statusInfo = 1; /* NORMAL */
    return VU_SUCCESS;
}

VU_API VuResult vuAreaTargetCaptureControllerCreateAreaTargetCapture(VuControllers* c, const VuAreaTargetCaptureConfig* config,
                                                                     VuAreaTargetCapture** capture, int32_t* error)
{
    enum { INTERNAL = 1, AUTOSTART_FAILED, MULTIPLE_INSTANCES_NOT_SUPPORTED = 4, INVALID_DEVICE_POSE_OBSERVER };
    int32_t code = 0;
    if (!c || !config || !capture) code = INTERNAL;
    else if (c->areaTargetCapture) code = MULTIPLE_INSTANCES_NOT_SUPPORTED;
    else if (!config->devicePoseObserver || config->devicePoseObserver->type != VU_DEVICE_POSE ||
             config->devicePoseObserver->engine != c->engine)
        code = INVALID_DEVICE_POSE_OBSERVER;
    if (!code)
    {
        VuAreaTargetCapture* created = (VuAreaTargetCapture*)calloc(1, sizeof(VuAreaTargetCapture));
        created->owner = c;
        created->status = VU_CAPTURE_INITIALIZED;
        created->statusInfo = 1;
        c->areaTargetCapture = *capture = created;
        if (config->start && !vuAreaTargetCaptureStart(created)) code = AUTOSTART_FAILED;
    }
    if (error) *error = code;
    return code ? VU_FAILED : VU_SUCCESS;
}

/* Moves the capture from one status to another. */
static VuResult moveCapture(VuAreaTargetCapture* capture, int32_t from, int32_t alsoFrom, int32_t to)
{
    if (!capture || (capture->status != from && capture->status != alsoFrom)) return VU_FAILED;
    capture->status = to;
    return VU_SUCCESS;
}

VU_API VuResult vuAreaTargetCaptureStop(VuAreaTargetCapture* c) { return moveCapture(c, VU_CAPTURE_CAPTURING, VU_CAPTURE_PAUSED, VU_CAPTURE_STOPPED); }
VU_API VuResult vuAreaTargetCapturePause(VuAreaTargetCapture* c) { return moveCapture(c, VU_CAPTURE_CAPTURING, 0, VU_CAPTURE_PAUSED); }
VU_API VuResult vuAreaTargetCaptureResume(VuAreaTargetCapture* c) { return moveCapture(c, VU_CAPTURE_PAUSED, 0, VU_CAPTURE_CAPTURING); }

VU_API VuResult vuAreaTargetCaptureCancelGeneration(VuAreaTargetCapture* capture)
{
    if (!moveCapture(capture, VU_CAPTURE_GENERATING, 0, VU_CAPTURE_STOPPED)) return VU_FAILED;
    capture->statusInfo = VU_GENERATION_CANCELED;
    return VU_SUCCESS;
}

typedef struct
{
    const char* userAuth;
    const char* secretAuth;
    const char* targetName;
    const char* outputDirectory;
    VuBool generateAuthoringFiles, generatePackages, generateDatabase;
} VuAreaTargetCaptureGenerationConfig;

/* 1 to 64 letters, digits, '_' or '-'. */
static int validTargetName(const char* name)
{
    size_t n = name ? strlen(name) : 0;
    if (n < 1 || n > 64) return 0;
    for (size_t i = 0; i < n; ++i)
        if (!isalnum((unsigned char)name[i]) && name[i] != '_' && name[i] != '-') return 0;
    return 1;
}

VU_API VuResult vuAreaTargetCaptureGenerate(VuAreaTargetCapture* capture, const VuAreaTargetCaptureGenerationConfig* config, int32_t* error)
{
    enum { INTERNAL = 1, ENGINE_NOT_RUNNING, INVALID_STATUS, MISSING_AUTHENTICATION = 5, INVALID_OUTPUT_DIRECTORY,
           INVALID_TARGET_NAME, AUTHORING_FILES_GENERATION_REQUIRED };
    int32_t code = 0;
    if (!capture || !config) code = INTERNAL;
    else if (!capture->owner->engine->running) code = ENGINE_NOT_RUNNING;
    else if (capture->status != VU_CAPTURE_STOPPED) code = INVALID_STATUS;
    else if (!config->userAuth || !*config->userAuth || !config->secretAuth || !*config->secretAuth) code = MISSING_AUTHENTICATION;
    else if (!isDirectory(config->outputDirectory)) code = INVALID_OUTPUT_DIRECTORY;
    else if (!validTargetName(config->targetName)) code = INVALID_TARGET_NAME;
    else if (config->generatePackages && !config->generateAuthoringFiles) code = AUTHORING_FILES_GENERATION_REQUIRED;
    if (error) *error = code;
    if (code) return VU_FAILED;
    VU_COPY(capture->targetName, config->targetName);
    VU_COPY(capture->outputDirectory, config->outputDirectory);
    VuBool steps[4] = { VU_TRUE, config->generateAuthoringFiles, config->generateDatabase, config->generatePackages };
    memcpy(capture->steps, steps, sizeof(steps));
    capture->status = VU_CAPTURE_GENERATING;
    capture->statusInfo = VU_GENERATE_TRACKING;
    return VU_SUCCESS;
}

/* The last step ends generation: the database asked for is written in the stand-in's text form
 * (see vu_database.c), with no size, since nothing was captured. Authoring files and packages are
 * made by the service that can't be had: nothing is written for them. */
static void finishGeneration(VuAreaTargetCapture* capture)
{
    capture->status = VU_CAPTURE_STOPPED;
    capture->statusInfo = VU_GENERATION_SUCCESS;
    if (!capture->steps[2]) return;
    char path[2 * VU_NAME_MAX + 8];
    snprintf(path, sizeof(path), "%s/%s.txt", capture->outputDirectory, capture->targetName);
    FILE* file = fopen(path, "w");
    if (!file || fprintf(file, "AreaTarget %s 0 0 0\n", capture->targetName) < 0) capture->statusInfo = VU_GENERATION_ERROR_INTERNAL;
    if (file) fclose(file);
}

/* Reading the status of a generating capture moves it on to its next step asked for. */
VU_API VuResult vuAreaTargetCaptureGetStatus(VuAreaTargetCapture* capture, int32_t* status)
{
    if (!capture || !status) return VU_FAILED;
    if (capture->status == VU_CAPTURE_GENERATING)
    {
        int32_t step = capture->statusInfo - VU_GENERATE_TRACKING + 1;
        while (step < 4 && !capture->steps[step]) ++step;
        if (step < 4) capture->statusInfo = VU_GENERATE_TRACKING + step;
        else finishGeneration(capture);
    }
    *status = capture->status;
    return VU_SUCCESS;
}

VU_API VuResult vuAreaTargetCaptureGetStatusInfo(const VuAreaTargetCapture* capture, int32_t* statusInfo)
{
    if (!capture || !statusInfo) return VU_FAILED;
    *statusInfo = capture->statusInfo;
    return VU_SUCCESS;
}

/* Progress and time left (a second a step) exist while generating. */
VU_API VuResult vuAreaTargetCaptureGetGenerationProgress(const VuAreaTargetCapture* capture, float* progress)
{
    if (!capture || !progress || capture->status != VU_CAPTURE_GENERATING) return VU_FAILED;
    *progress = (float)(capture->statusInfo - VU_GENERATE_TRACKING) / 4.0f;
    return VU_SUCCESS;
}

VU_API VuResult vuAreaTargetCaptureGetGenerationTimeEstimate(const VuAreaTargetCapture* capture, int32_t* seconds)
{
    if (!capture || !seconds || capture->status != VU_CAPTURE_GENERATING) return VU_FAILED;
    *seconds = VU_GENERATE_PACKAGE + 1 - capture->statusInfo;
    return VU_SUCCESS;
}

VU_API VuResult vuAreaTargetCaptureDestroy(VuAreaTargetCapture* capture)
{
    if (!capture) return VU_FAILED;
    if (capture->owner->areaTargetCapture == capture) capture->owner->areaTargetCapture = NULL;
    free(capture);
    return VU_SUCCESS;
}

/* ---- Validation area capture ---- */

enum { VU_VALIDATION_INITIALIZED = 1, VU_VALIDATION_CAPTURING, VU_VALIDATION_PAUSED, VU_VALIDATION_STOPPED };

typedef struct VuValidationAreaCapture
{
    VuControllers* owner;
    int32_t status, observerId;
    char directory[VU_NAME_MAX], sessionId[64], sessionPath[VU_NAME_MAX + 64];
} VuValidationAreaCapture;

typedef struct { VuObserver* validationAreaObserver; const char* captureDirectory; VuBool start; } VuValidationAreaCaptureConfig;

/* Samples of a session go to <capture directory>/<session id>; the stand-in writes none. */
VU_API VuResult vuValidationAreaCaptureStart(VuValidationAreaCapture* capture)
{
    if (!capture || capture->status != VU_VALIDATION_INITIALIZED || !capture->owner->engine->running) return VU_FAILED;
    if (mkdir(capture->sessionPath, 0755) != 0 && !isDirectory(capture->sessionPath)) return VU_FAILED;
    capture->status = VU_VALIDATION_CAPTURING;
    return VU_SUCCESS;
}

VU_API VuResult vuValidationAreaCaptureControllerCreateValidationAreaCapture(VuControllers* c, const VuValidationAreaCaptureConfig* config,
                                                                             VuValidationAreaCapture** capture, int32_t* error)
{
    enum { INTERNAL = 1, AUTOSTART_FAILED, INVALID_VALIDATION_AREA_OBSERVER = 4, INVALID_CAPTURE_DIRECTORY };
    int32_t code = 0;
    if (!c || !config || !capture) code = INTERNAL;
    else if (!config->validationAreaObserver || config->validationAreaObserver->type != VU_VALIDATION_AREA ||
             config->validationAreaObserver->engine != c->engine)
        code = INVALID_VALIDATION_AREA_OBSERVER;
    else if (!isDirectory(config->captureDirectory)) code = INVALID_CAPTURE_DIRECTORY;
    if (!code)
    {
        VuValidationAreaCapture* created = (VuValidationAreaCapture*)calloc(1, sizeof(VuValidationAreaCapture));
        created->owner = c;
        created->status = VU_VALIDATION_INITIALIZED;
        created->observerId = config->validationAreaObserver->id;
        VU_COPY(created->directory, config->captureDirectory);
        snprintf(created->sessionId, sizeof(created->sessionId), "%ld-%d", (long)time(NULL), ++c->nextJob);
        snprintf(created->sessionPath, sizeof(created->sessionPath), "%s/%s", created->directory, created->sessionId);
        *capture = created;
        if (config->start && !vuValidationAreaCaptureStart(created)) code = AUTOSTART_FAILED;
    }
    if (error) *error = code;
    return code ? VU_FAILED : VU_SUCCESS;
}

static VuResult moveValidation(VuValidationAreaCapture* capture, int32_t from, int32_t alsoFrom, int32_t to)
{
    if (!capture || (capture->status != from && capture->status != alsoFrom)) return VU_FAILED;
    capture->status = to;
    return VU_SUCCESS;
}

/* The label would name the session's samples; there are none to name. */
VU_API VuResult vuValidationAreaCaptureStop(VuValidationAreaCapture* c, const char* label)
{
    return label ? moveValidation(c, VU_VALIDATION_CAPTURING, VU_VALIDATION_PAUSED, VU_VALIDATION_STOPPED) : VU_FAILED;
}
VU_API VuResult vuValidationAreaCapturePause(VuValidationAreaCapture* c) { return moveValidation(c, VU_VALIDATION_CAPTURING, 0, VU_VALIDATION_PAUSED); }
VU_API VuResult vuValidationAreaCaptureResume(VuValidationAreaCapture* c) { return moveValidation(c, VU_VALIDATION_PAUSED, 0, VU_VALIDATION_CAPTURING); }

VU_API VuResult vuValidationAreaCaptureGetStatus(const VuValidationAreaCapture* capture, int32_t* status)
{
    if (!capture || !status) return VU_FAILED;
    *status = capture->status;
    return VU_SUCCESS;
}

/* Stopped: SUCCESS (8); capturing: the area is gone (10), inactive (2) or, never being seen, not
 * visible (4). */
VU_API VuResult vuValidationAreaCaptureGetStatusInfo(const VuValidationAreaCapture* capture, int32_t* statusInfo)
{
    if (!capture || !statusInfo) return VU_FAILED;
    const VuObserver* area = vuEngineFindObserver(capture->owner->engine, capture->observerId);
    *statusInfo = capture->status == VU_VALIDATION_STOPPED ? 8 : !area ? 10 : !area->activated ? 2 : 4;
    return VU_SUCCESS;
}

VU_API VuResult vuValidationAreaCaptureGetProgressInfo(const VuValidationAreaCapture* capture, int64_t* samplesCaptured)
{
    if (!capture || !samplesCaptured) return VU_FAILED;
    *samplesCaptured = 0;
    return VU_SUCCESS;
}

VU_API VuResult vuValidationAreaCaptureGetCaptureDirectory(const VuValidationAreaCapture* capture, const char** directory)
{
    if (!capture || !directory) return VU_FAILED;
    *directory = capture->directory;
    return VU_SUCCESS;
}

VU_API VuResult vuValidationAreaCaptureGetSessionId(const VuValidationAreaCapture* capture, const char** sessionId)
{
    if (!capture || !sessionId) return VU_FAILED;
    *sessionId = capture->sessionId;
    return VU_SUCCESS;
}

/* A session is guided by the area's recommendations, which need the area to be seen. */
VU_API VuResult vuValidationAreaCaptureIsMarkedAsGuided(const VuValidationAreaCapture* capture, VuBool* guided)
{
    if (!capture || !guided) return VU_FAILED;
    *guided = VU_FALSE;
    return VU_SUCCESS;
}

VU_API VuResult vuValidationAreaCaptureDestroy(VuValidationAreaCapture* capture, VuBool deleteData)
{
    if (!capture) return VU_FAILED;
    if (deleteData) rmdir(capture->sessionPath);
    free(capture);
    return VU_SUCCESS;
}

/* ---- Upload of validation captures ---- */

enum { VU_UPLOAD_INITIALIZED = 1, VU_UPLOAD_SCHEDULED, VU_UPLOAD_UPLOADING, VU_UPLOAD_STOPPED };

typedef struct VuValidationAreaCaptureUpload
{
    int32_t status, statusInfo;
    int64_t samplesUploaded, samplesTotal, bytesUploaded, bytesTotal;
    VuList* sizes; /* int64_t: one per file of the source directory */
} VuValidationAreaCaptureUpload;

typedef struct { const char* sourceDirectory; const char* userAuth; const char* secretAuth; VuBool start; } VuValidationAreaCaptureUploadConfig;

/* Lists the size of every file under path. */
static void listFiles(const char* path, VuList* sizes)
{
    DIR* dir = opendir(path);
    struct dirent* entry;
    while (dir && (entry = readdir(dir)) != NULL)
    {
        char child[4096];
        struct stat info;
        if (strcmp(entry->d_name, ".") == 0 || strcmp(entry->d_name, "..") == 0) continue;
        snprintf(child, sizeof(child), "%s/%s", path, entry->d_name);
        if (stat(child, &info) != 0) continue;
        if (S_ISDIR(info.st_mode)) listFiles(child, sizes);
        else
        {
            int64_t size = (int64_t)info.st_size;
            vuListAdd(sizes, &size);
        }
    }
    if (dir) closedir(dir);
}

VU_API VuResult vuValidationAreaCaptureUploadStart(VuValidationAreaCaptureUpload* upload)
{
    if (!upload || upload->status != VU_UPLOAD_INITIALIZED) return VU_FAILED;
    upload->status = VU_UPLOAD_UPLOADING;
    return VU_SUCCESS;
}

VU_API VuResult vuUploadControllerCreateValidationAreaCaptureUpload(VuControllers* c, const VuValidationAreaCaptureUploadConfig* config,
                                                                   VuValidationAreaCaptureUpload** upload, int32_t* error)
{
    enum { INTERNAL = 1, AUTOSTART_FAILED, INVALID_SOURCE_DIRECTORY = 4, EMPTY_SOURCE_DIRECTORY, MISSING_AUTHENTICATION };
    int32_t code = 0;
    VuList* sizes = vuListNew(sizeof(int64_t));
    if (!c || !config || !upload) code = INTERNAL;
    else if (!config->userAuth || !*config->userAuth || !config->secretAuth || !*config->secretAuth) code = MISSING_AUTHENTICATION;
    else if (!isDirectory(config->sourceDirectory)) code = INVALID_SOURCE_DIRECTORY;
    else if (listFiles(config->sourceDirectory, sizes), sizes->size == 0) code = EMPTY_SOURCE_DIRECTORY;
    if (error) *error = code;
    if (code)
    {
        vuListFree(sizes);
        return VU_FAILED;
    }
    VuValidationAreaCaptureUpload* created = (VuValidationAreaCaptureUpload*)calloc(1, sizeof(VuValidationAreaCaptureUpload));
    created->status = VU_UPLOAD_INITIALIZED;
    created->statusInfo = 1; /* NORMAL */
    created->sizes = sizes;
    created->samplesTotal = sizes->size;
    for (int32_t i = 0; i < sizes->size; ++i) created->bytesTotal += *(int64_t*)vuListAt(sizes, i);
    *upload = created;
    if (config->start && !vuValidationAreaCaptureUploadStart(created))
    {
        if (error) *error = AUTOSTART_FAILED;
        return VU_FAILED;
    }
    return VU_SUCCESS;
}

/* Reading the status of an upload sends its next file; after the last it ends with SUCCESS (2). */
VU_API VuResult vuValidationAreaCaptureUploadGetStatus(VuValidationAreaCaptureUpload* upload, int32_t* status)
{
    if (!upload || !status) return VU_FAILED;
    if (upload->status == VU_UPLOAD_UPLOADING)
    {
        if (upload->samplesUploaded < upload->samplesTotal)
            upload->bytesUploaded += *(int64_t*)vuListAt(upload->sizes, (int32_t)upload->samplesUploaded++);
        if (upload->samplesUploaded == upload->samplesTotal)
        {
            upload->status = VU_UPLOAD_STOPPED;
            upload->statusInfo = 2;
        }
    }
    *status = upload->status;
    return VU_SUCCESS;
}

VU_API VuResult vuValidationAreaCaptureUploadGetStatusInfo(const VuValidationAreaCaptureUpload* upload, int32_t* statusInfo)
{
    if (!upload || !statusInfo) return VU_FAILED;
    *statusInfo = upload->statusInfo;
    return VU_SUCCESS;
}

typedef struct { int64_t samplesUploaded, samplesTotal, bytesUploaded, bytesTotal; } VuUploadProgressInfo;

VU_API VuResult vuValidationAreaCaptureUploadGetProgressInfo(const VuValidationAreaCaptureUpload* upload, VuUploadProgressInfo* info)
{
    if (!upload || !info) return VU_FAILED;
    *info = (VuUploadProgressInfo){ upload->samplesUploaded, upload->samplesTotal, upload->bytesUploaded, upload->bytesTotal };
    return VU_SUCCESS;
}

VU_API VuResult vuValidationAreaCaptureUploadCancel(VuValidationAreaCaptureUpload* upload)
{
    if (!upload || (upload->status != VU_UPLOAD_SCHEDULED && upload->status != VU_UPLOAD_UPLOADING)) return VU_FAILED;
    upload->status = VU_UPLOAD_STOPPED;
    upload->statusInfo = 3; /* CANCELED */
    return VU_SUCCESS;
}

VU_API VuResult vuValidationAreaCaptureUploadDestroy(VuValidationAreaCaptureUpload* upload)
{
    if (!upload) return VU_FAILED;
    vuListFree(upload->sizes);
    free(upload);
    return VU_SUCCESS;
}

void vuControllersFree(VuControllers* c)
{
    if (!c) return;
    vuListFree(c->imageFormats);
    vuSessionRecorderControllerDestroyRecordings(c, VU_FALSE);
    vuListFree(c->recordings);
    free(c->areaTargetCapture);
    free(c);
}
