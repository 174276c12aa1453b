/*
 * Stand-in for the native engine library: lists, the config set, the engine, states and
 * observations.
 *
 * The licence config of a config set is checked as the engine is created, and no key passes: an
 * empty key gives LICENSE_CONFIG_MISSING_KEY (512), any other LICENSE_CONFIG_INVALID_KEY (513).
 * A set that holds no licence config creates an engine. Each state taken from a running engine
 * holds one observation per activated observer that follows a declared target (image, cylinder,
 * multi, model, area targets, validation areas, virtual buttons, device pose, meshes) and one per
 * anchor, with NO_POSE and an identity pose unless a driver gives a pose below; VuMark, barcode and
 * cloud observers report only what the camera shows, and the stand-in recognizes nothing in it. A
 * set's driver config starts that driver with the engine (vu_frames.c): each state taken after a
 * frame arrived holds the latest one, with the pose posted with it as the tracked device pose, the
 * light estimated from its pixels, and the anchors tracked (vu_frames.c tells at which poses).
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include "vu_engine.h"

const VuMatrix44F vuIdentity = { { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 } };

char* vuCopyText(char* out, size_t size, const char* text)
{
    if (!text) text = "";
    strncpy(out, text, size - 1);
    out[size - 1] = '\0';
    return out;
}

/* ---- Generic list ---- */

VuList* vuListNew(int32_t elemSize)
{
    VuList* list = (VuList*)calloc(1, sizeof(VuList));
    list->elemSize = elemSize;
    return list;
}

void vuListAdd(VuList* list, const void* elem)
{
    if (list->size == list->cap)
    {
        list->cap = list->cap ? list->cap * 2 : 8;
        list->data = (char*)realloc(list->data, (size_t)list->cap * (size_t)list->elemSize);
    }
    memcpy(list->data + (size_t)list->size * (size_t)list->elemSize, elem, (size_t)list->elemSize);
    ++list->size;
}

void vuListRemoveAt(VuList* list, int32_t index)
{
    char* at = list->data + (size_t)index * (size_t)list->elemSize;
    memmove(at, at + list->elemSize, (size_t)(list->size - index - 1) * (size_t)list->elemSize);
    --list->size;
}

void* vuListAt(const VuList* list, int32_t index)
{
    return list->data + (size_t)index * (size_t)list->elemSize;
}

const char* vuListKeep(VuList* list, const char* text)
{
    if (!text) text = "";
    char* kept = (char*)malloc(strlen(text) + 1);
    strcpy(kept, text);
    list->strings = (char**)realloc(list->strings, sizeof(char*) * (size_t)(list->nStrings + 1));
    return list->strings[list->nStrings++] = kept;
}

void vuListClear(VuList* list)
{
    for (int32_t i = 0; i < list->nStrings; ++i) free(list->strings[i]);
    free(list->strings);
    list->strings = NULL;
    list->nStrings = 0;
    list->size = 0;
}

void vuListFree(VuList* list)
{
    if (!list) return;
    vuListClear(list);
    free(list->data);
    free(list);
}

/* ---- Config set ---- */

VU_API VuResult vuEngineConfigSetCreate(VuEngineConfigSet** configSet)
{
    if (!configSet) return VU_FAILED;
    *configSet = (VuEngineConfigSet*)calloc(1, sizeof(VuEngineConfigSet));
    return VU_SUCCESS;
}

VU_API VuResult vuEngineConfigSetDestroy(VuEngineConfigSet* configSet)
{
    if (!configSet) return VU_FAILED;
    free(configSet);
    return VU_SUCCESS;
}

typedef struct { const char* key; } VuLicenseConfig;
typedef struct { const char* driverName; void* userData; } VuDriverConfig;
typedef struct { VuBool usePlatformFusionProvider; } VuFusionProviderConfig;
typedef struct { VuBool asyncFetchLatestCalibration; } VuDeviceCalibrationConfig;
typedef struct
{
    VuBool enableSideLoadedDeviceCalibration, noObservationsWhileNotTracking, enableAreaTargetWithVISLAM,
        enableAreaTargetCaptureWithAllPlatformFusion, disableObservers, disableLicenseEnforcementInPrivateBuild,
        disableCameraAccess;
} VuInternalConfig;
typedef struct { int32_t softwareContextType; const char* softwareVersion; } VuSoftwareContextConfig;
typedef struct { void (*errorHandler)(int32_t, void*); void* clientData; } VuErrorHandlerConfig;

/* A repeated add of the same kind replaces the earlier config. The driver is loaded as the engine
 * is created. The stand-in needs no calibration or software context, and meets none of the errors
 * an error handler would hear of: those configs are checked and accepted. */
VU_API VuResult vuEngineConfigSetAddLicenseConfig(VuEngineConfigSet* set, const VuLicenseConfig* config)
{
    if (!set || !config) return VU_FAILED;
    set->hasLicense = VU_TRUE;
    set->hasLicenseKey = config->key && *config->key ? VU_TRUE : VU_FALSE;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineConfigSetAddDriverConfig(VuEngineConfigSet* set, const VuDriverConfig* config)
{
    if (!set || !config || !config->driverName || !*config->driverName) return VU_FAILED;
    VU_COPY(set->driverName, config->driverName);
    set->driverUserData = config->userData;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineConfigSetAddFusionProviderConfig(VuEngineConfigSet* set, const VuFusionProviderConfig* config)
{
    if (!set || !config) return VU_FAILED;
    set->usePlatformFusionProvider = config->usePlatformFusionProvider ? VU_TRUE : VU_FALSE;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineConfigSetAddDeviceCalibrationConfig(VuEngineConfigSet* set, const VuDeviceCalibrationConfig* config)
{
    return set && config ? VU_SUCCESS : VU_FAILED;
}

VU_API VuResult vuEngineConfigSetAddInternalConfig(VuEngineConfigSet* set, const VuInternalConfig* config)
{
    if (!set || !config) return VU_FAILED;
    set->noObservationsWhileNotTracking = config->noObservationsWhileNotTracking;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineConfigSetAddSoftwareContextConfig(VuEngineConfigSet* set, const VuSoftwareContextConfig* config)
{
    return set && config ? VU_SUCCESS : VU_FAILED;
}

VU_API VuResult vuEngineConfigSetAddErrorHandlerConfig(VuEngineConfigSet* set, const VuErrorHandlerConfig* config)
{
    return set && config ? VU_SUCCESS : VU_FAILED;
}

/* ---- Engine ---- */

enum { VU_ENGINE_CREATION_ERROR_INITIALIZATION = 4, VU_LICENSE_CONFIG_MISSING_KEY = 512, VU_LICENSE_CONFIG_INVALID_KEY };

VU_API VuResult vuEngineDestroy(VuEngine* engine);

VU_API VuResult vuEngineCreate(VuEngine** engine, const VuEngineConfigSet* configSet, int32_t* errorCode)
{
    int32_t error = 0;
    if (!engine || !configSet)
        error = VU_ENGINE_CREATION_ERROR_INITIALIZATION;
    else if (configSet->hasLicense)
        error = configSet->hasLicenseKey ? VU_LICENSE_CONFIG_INVALID_KEY : VU_LICENSE_CONFIG_MISSING_KEY;
    if (errorCode) *errorCode = error;
    if (error)
    {
        if (engine) *engine = NULL;
        return VU_FAILED;
    }
    VuEngine* created = (VuEngine*)calloc(1, sizeof(VuEngine));
    created->config = *configSet;
    created->nextObserverId = 1;
    pthread_mutex_init(&created->observersLock, NULL);
    created->maxTrackedImages = 1;
    created->observers = vuListNew(sizeof(VuObserver*));
    created->controllers = vuControllersNew(created);
    error = *configSet->driverName ? vuDriverStart(created, configSet->driverName, configSet->driverUserData) : 0;
    if (errorCode) *errorCode = error;
    if (error)
    {
        vuEngineDestroy(created);
        *engine = NULL;
        return VU_FAILED;
    }
    *engine = created;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineDestroy(VuEngine* engine)
{
    if (!engine) return VU_FAILED;
    vuDriverStop(engine);
    while (engine->observers->size > 0) vuObserverFree(*(VuObserver**)vuListAt(engine->observers, 0));
    vuListFree(engine->observers);
    vuControllersFree(engine->controllers);
    pthread_mutex_destroy(&engine->observersLock);
    free(engine);
    return VU_SUCCESS;
}

VU_API VuResult vuEngineStart(VuEngine* engine)
{
    if (!engine) return VU_FAILED;
    engine->running = VU_TRUE;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineStop(VuEngine* engine)
{
    if (!engine || !engine->running) return VU_FAILED;
    engine->running = VU_FALSE;
    return VU_SUCCESS;
}

VU_API VuBool vuEngineIsRunning(const VuEngine* engine)
{
    return engine && engine->running ? VU_TRUE : VU_FALSE;
}

VU_API VuResult vuEngineSetMaximumSimultaneousTrackedImages(VuEngine* engine, int32_t maxNumberOfTargets)
{
    if (!engine || maxNumberOfTargets < 1) return VU_FAILED;
    engine->maxTrackedImages = maxNumberOfTargets;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineGetMaximumSimultaneousTrackedImages(const VuEngine* engine, int32_t* maxNumberOfTargets)
{
    if (!engine || !maxNumberOfTargets) return VU_FAILED;
    *maxNumberOfTargets = engine->maxTrackedImages;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineSetModelTargetRecoWhileExtendedTracked(VuEngine* engine, VuBool enable)
{
    if (!engine) return VU_FAILED;
    engine->modelTargetRecoWhileExtendedTracked = enable ? VU_TRUE : VU_FALSE;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineGetModelTargetRecoWhileExtendedTracked(const VuEngine* engine, VuBool* enabled)
{
    if (!engine || !enabled) return VU_FAILED;
    *enabled = engine->modelTargetRecoWhileExtendedTracked;
    return VU_SUCCESS;
}

/* Nothing is tracked, cached or detected, so there is nothing to clear or reset. */
VU_API VuResult vuEngineClearAreaTargetObserverCloudCache(VuEngine* engine) { return engine ? VU_SUCCESS : VU_FAILED; }
VU_API VuResult vuEngineClearModelTargetObserverDetectionCache(VuEngine* engine) { return engine ? VU_SUCCESS : VU_FAILED; }
VU_API VuResult vuEngineResetWorldTracking(VuEngine* engine) { return engine && engine->running ? VU_SUCCESS : VU_FAILED; }

/* The stand-in holds no custom data under any key. */
VU_API VuResult vuEngineGetData(VuEngine* engine, int32_t key, void** data)
{
    (void)engine; (void)key;
    if (data) *data = NULL;
    return VU_FAILED;
}

enum { VU_ENGINE_BUILD_PRESET_PRIVATE = 1, VU_ENGINE_BUILD_PRESET_PUBLIC };

VU_API VuResult vuEngineGetBuildPreset(int32_t* preset)
{
    if (!preset) return VU_FAILED;
    *preset = VU_ENGINE_BUILD_PRESET_PUBLIC;
    return VU_SUCCESS;
}

typedef struct { int32_t major, minor, patch, build; const char* versionString; } VuLibraryVersionInfo;

VU_API VuLibraryVersionInfo vuEngineGetLibraryVersionInfo(void)
{
    VuLibraryVersionInfo info = { 0, 1, 0, 0, "0.1.0 (stand-in)" };
    return info;
}

/* ---- Database target infos ---- */

typedef struct { int32_t observerType; const char* name; } VuDatabaseTargetInfo;
VU_LIST_FUNCTIONS(DatabaseTargetInfoList, VuDatabaseTargetInfo)

static void addTargetInfo(const VuDatabaseTarget* target, void* context)
{
    VuList* list = (VuList*)context;
    VuDatabaseTargetInfo info = { target->type, vuListKeep(list, target->name) };
    vuListAdd(list, &info);
}

enum { VU_DATABASE_TARGET_INFO_ERROR_DATABASE_LOAD_ERROR = 1, VU_DATABASE_TARGET_INFO_ERROR_NO_TARGETS };

VU_API VuResult vuEngineGetDatabaseTargetInfo(VuEngine* engine, const char* databasePath, VuList* targetInfos, int32_t* errorCode)
{
    int32_t error = 0;
    if (!engine || !targetInfos) return VU_FAILED;
    vuListClear(targetInfos);
    int count = vuDatabaseRead(databasePath, addTargetInfo, targetInfos);
    if (count < 0) error = VU_DATABASE_TARGET_INFO_ERROR_DATABASE_LOAD_ERROR;
    else if (count == 0) error = VU_DATABASE_TARGET_INFO_ERROR_NO_TARGETS;
    if (errorCode) *errorCode = error;
    return error ? VU_FAILED : VU_SUCCESS;
}

/* ---- States ---- */

/* VuMark instances, barcodes and cloud results are only reported when seen, light when there is
 * a camera frame; anchors are reported one by one. */
static int reportsTarget(int32_t type, const VuFrame* frame)
{
    return type != VU_VUMARK && type != VU_BARCODE && type != VU_CLOUD_IMAGE_TARGET && (type != VU_ILLUMINATION || frame) &&
           type != VU_ANCHOR;
}

static void addObservation(VuState* state, int* cap, VuObserver* observer, int32_t anchorId)
{
    if (state->count == *cap)
    {
        *cap = *cap ? *cap * 2 : 8;
        state->observations = (VuObservation*)realloc(state->observations, sizeof(VuObservation) * (size_t)*cap);
    }
    VuObservation* observation = &state->observations[state->count++];
    observation->type = observer->type;
    observation->observerId = observer->id;
    observation->anchorId = anchorId;
    observation->poseInfo.poseStatus = VU_NO_POSE;
    observation->poseInfo.pose = vuIdentity;
    observation->statusInfo = 2; /* NOT_OBSERVED */
    observation->frame = state->frame;
    observation->target = *observer;
    /* The device pose posted with the frame, and the anchors a driver follows, are tracked. */
    VuBool tracked = observer->type == VU_DEVICE_POSE && state->frame && state->frame->hasPose;
    if (tracked) observation->poseInfo.pose = state->frame->pose;
    if (anchorId) tracked = vuDriverGetAnchorPose(observer->engine, anchorId, &observation->poseInfo.pose);
    if (tracked)
    {
        observation->poseInfo.poseStatus = 3; /* TRACKED */
        observation->statusInfo = 1;          /* NORMAL */
    }
    /* With noObservationsWhileNotTracking, what has a pose is reported only while it is tracked. */
    else if (observer->type != VU_ILLUMINATION && observer->type != VU_VIRTUAL_BUTTON &&
             observer->engine->config.noObservationsWhileNotTracking)
        state->count--;
}

VU_API VuResult vuEngineAcquireLatestState(VuEngine* engine, VuState** state)
{
    if (!engine || !state) return VU_FAILED;
    VuState* taken = (VuState*)calloc(1, sizeof(VuState));
    int cap = 0;
    taken->frame = engine->running ? vuDriverAcquireFrame(engine) : NULL;
    if (taken->frame)
    {
        vuControllersGetRenderState(engine->controllers, &taken->frame->intrinsics, &taken->renderState);
        taken->renderState.viewMatrix = taken->frame->hasPose ? vuInverseRigid(&taken->frame->pose) : vuIdentity;
    }
    if (engine->running)
    {
        pthread_mutex_lock(&engine->observersLock);
        for (int32_t i = 0; i < engine->observers->size; ++i)
        {
            VuObserver* observer = *(VuObserver**)vuListAt(engine->observers, i);
            if (!observer->activated) continue;
            if (reportsTarget(observer->type, taken->frame)) addObservation(taken, &cap, observer, 0);
            for (int32_t a = 0; observer->anchors && a < observer->anchors->size; ++a)
                addObservation(taken, &cap, observer, *(int32_t*)vuListAt(observer->anchors, a));
        }
        pthread_mutex_unlock(&engine->observersLock);
    }
    *state = taken;
    return VU_SUCCESS;
}

VU_API VuResult vuStateRelease(VuState* state)
{
    if (!state) return VU_FAILED;
    vuFrameRelease(state->frame);
    free(state->observations);
    free(state);
    return VU_SUCCESS;
}

VU_API VuResult vuStateGetObservations(const VuState* state, VuList* list)
{
    if (!state || !list) return VU_FAILED;
    vuListClear(list);
    for (int32_t i = 0; i < state->count; ++i)
    {
        const VuObservation* observation = &state->observations[i];
        vuListAdd(list, &observation);
    }
    return VU_SUCCESS;
}

VU_API VuResult vuStateGetImageTargetObservations(const VuState* state, VuList* list)
{
    if (!state || !list) return VU_FAILED;
    vuListClear(list);
    for (int32_t i = 0; i < state->count; ++i)
    {
        const VuObservation* observation = &state->observations[i];
        if (observation->type == VU_IMAGE_TARGET) vuListAdd(list, &observation);
    }
    return VU_SUCCESS;
}

typedef VuImage* VuImageHandle;
VU_LIST_FUNCTIONS(ImageList, VuImageHandle)

VU_API VuResult vuImageGetImageInfo(const VuImage* image, void* imageInfo)
{
    if (!image || !imageInfo) return VU_FAILED;
    memcpy(imageInfo, &image->info, sizeof(image->info));
    return VU_SUCCESS;
}

/* For images handed out as owned: frees the pixels and the image. */
VU_API VuResult vuImageDestroy(VuImage* image)
{
    if (!image) return VU_FAILED;
    free(image->info.buffer);
    free(image);
    return VU_SUCCESS;
}

/* Horizontal and vertical field of view of a pinhole camera, in degrees. */
VU_API VuVector2F vuCameraIntrinsicsGetFov(const VuCameraIntrinsics* intrinsics)
{
    VuVector2F fov = { 0, 0 };
    const double toDegrees = 57.29577951308232;
    if (intrinsics && intrinsics->focalLength.x > 0 && intrinsics->focalLength.y > 0)
    {
        fov.x = (float)(2 * atan(intrinsics->size.x / (2.0 * intrinsics->focalLength.x)) * toDegrees);
        fov.y = (float)(2 * atan(intrinsics->size.y / (2.0 * intrinsics->focalLength.y)) * toDegrees);
    }
    return fov;
}

/* ---- Observations ---- */

typedef const VuObservation* VuObservationHandle;
VU_LIST_FUNCTIONS(ObservationList, VuObservationHandle)

VU_API VuResult vuObservationGetType(const VuObservation* observation, int32_t* type)
{
    if (!observation || !type) return VU_FAILED;
    *type = observation->type;
    return VU_SUCCESS;
}

VU_API int32_t vuObservationGetObserverId(const VuObservation* observation)
{
    return observation ? observation->observerId : -1;
}

/* Every kind has a pose but illumination, virtual buttons, barcodes and cloud results. */
VU_API VuResult vuObservationGetPoseInfo(const VuObservation* observation, VuPoseInfo* poseInfo)
{
    if (!observation || !poseInfo || observation->type == VU_ILLUMINATION || observation->type == VU_VIRTUAL_BUTTON ||
        observation->type == VU_BARCODE || observation->type == VU_CLOUD_IMAGE_TARGET)
        return VU_FAILED;
    *poseInfo = observation->poseInfo;
    return VU_SUCCESS;
}
