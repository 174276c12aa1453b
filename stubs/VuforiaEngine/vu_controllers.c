/*
 * Stand-in for the native engine library: the controllers (platform, camera, render, session
 * recorder, area target capture, validation area capture, upload).
 *
 * Every controller handle of an engine points at that engine's one VuControllers record, which
 * keeps the values set on the controllers and gives them back. The camera is the stand-in's own:
 * it offers the video modes of sModes and delivers no frames. The services behind generation and
 * uploads can't be had: a job takes its credentials as they come, reports its progress one step
 * each time its status is read, writes or reads only the files it is asked for, and ends.
 */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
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
    int32_t activeMode, focusMode, exposureMode;
    VuBool flash;
    VuCameraRegionOfInterest focusRegion, exposureRegion;
    VuList* imageFormats; /* int32_t */
    VuRenderViewConfig renderView;
    int32_t viewportMode;
    float nearPlane, farPlane;
    VuList* recordings; /* VuRecording* */
    int32_t nextRecording;
};

VuControllers* vuControllersNew(VuEngine* engine)
{
    VuControllers* c = (VuControllers*)calloc(1, sizeof(VuControllers));
    c->engine = engine;
    c->viewOrientation = 1; /* LANDSCAPE_LEFT */
    c->focusMode = 4;       /* CONTINUOUSAUTO */
    c->exposureMode = 3;    /* CONTINUOUSAUTO */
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
    *type = c->engine->config.hasFusionProvider && c->engine->config.fusionProvider ? VU_FUSION_PLATFORM_SENSOR_FUSION
                                                                                    : VU_FUSION_VISION_ONLY;
    return VU_SUCCESS;
}

/* A platform type exists only when a platform fusion provider was asked for. */
VU_API VuResult vuPlatformControllerGetFusionProviderPlatformType(const VuControllers* c, int32_t* type)
{
    if (!c || !type || !c->engine->config.hasFusionProvider || !c->engine->config.fusionProvider) return VU_FAILED;
    *type = VU_FUSION_PLATFORM_EXTERNAL;
    return VU_SUCCESS;
}

VU_API VuResult vuPlatformControllerSetViewOrientation(VuControllers* c, int32_t orientation)
{
    if (!c || orientation < 1 || orientation > 4) return VU_FAILED;
    c->viewOrientation = orientation;
    return VU_SUCCESS;
}

/* Holographic coordinate systems belong to a see-through eyewear platform, which this is not. */
VU_API VuResult vuPlatformControllerSetHolographicAppCoordinateSystem(VuControllers* c, void* coordinateSystem)
{
    (void)c; (void)coordinateSystem;
    return VU_FAILED;
}

VU_API VuResult vuPlatformControllerSetHolographicAppCoordinateSystemFromIUnknown(VuControllers* c, void* unknown)
{
    (void)c; (void)unknown;
    return VU_FAILED;
}

/* ---- Camera ---- */

static const VuCameraVideoMode* activeMode(const VuControllers* c) { return &sModes[c->activeMode]; }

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
    *mode = *activeMode(c);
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

VU_API VuResult vuCameraControllerGetFocusMode(const VuControllers* c, int32_t* mode)
{
    if (!c || !mode) return VU_FAILED;
    *mode = c->focusMode;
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

VU_API VuResult vuCameraControllerGetFlashTorchMode(const VuControllers* c, VuBool* on)
{
    if (!c || !on) return VU_FAILED;
    *on = c->flash;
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
VU_NO_FIELD(vuCameraControllerGetFieldInt64Range, const VuControllers* c, const char* key, int64_t* range)
VU_NO_FIELD(vuCameraControllerSetFieldInt64Range, VuControllers* c, const char* key, const int64_t* range)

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
 * centred. Needs a render view config. */
VU_API VuResult vuRenderControllerGetVideoBackgroundViewInfo(const VuControllers* c, VuVideoBackgroundViewInfo* info)
{
    if (!c || !info || c->renderView.resolution.x <= 0) return VU_FAILED;
    VuVector2I view = c->renderView.resolution, image = activeMode(c)->resolution;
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

void vuControllersFree(VuControllers* c)
{
    if (!c) return;
    vuListFree(c->imageFormats);
    for (int32_t i = 0; i < c->recordings->size; ++i) free(*(void**)vuListAt(c->recordings, i));
    vuListFree(c->recordings);
    free(c);
}
