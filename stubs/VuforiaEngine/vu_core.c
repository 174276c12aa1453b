/*
 * Stand-in for the native engine library: lists, the config set, the engine, states and
 * observations.
 *
 * The licence config of a config set is checked as the engine is created, and no key passes: an
 * empty key gives LICENSE_CONFIG_MISSING_KEY (512), any other LICENSE_CONFIG_INVALID_KEY (513).
 * A set that holds no licence config creates an engine. Each state taken from a running engine
 * holds one observation per activated observer that follows a declared target (image, cylinder,
 * multi, model, area targets, validation areas, device pose, illumination, meshes) and one per
 * anchor, all with NO_POSE and an identity pose; VuMark, barcode and cloud observers report only
 * what they find, and the stand-in finds nothing. No driver posts camera frames, so no state holds one.
 */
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

/* A repeated add of the same kind replaces the earlier config. */
VU_API VuResult vuEngineConfigSetAddLicenseConfig(VuEngineConfigSet* set, const VuLicenseConfig* config)
{
    if (!set || !config) return VU_FAILED;
    set->hasLicense = VU_TRUE;
    VU_COPY(set->licenseKey, config->key);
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
    set->hasFusionProvider = VU_TRUE;
    set->fusionProvider = config->usePlatformFusionProvider;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineConfigSetAddDeviceCalibrationConfig(VuEngineConfigSet* set, const VuDeviceCalibrationConfig* config)
{
    return set && config ? VU_SUCCESS : VU_FAILED; /* no calibration to fetch: nothing to keep */
}

VU_API VuResult vuEngineConfigSetAddInternalConfig(VuEngineConfigSet* set, const VuInternalConfig* config)
{
    if (!set || !config) return VU_FAILED;
    set->noObservationsWhileNotTracking = config->noObservationsWhileNotTracking;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineConfigSetAddSoftwareContextConfig(VuEngineConfigSet* set, const VuSoftwareContextConfig* config)
{
    if (!set || !config) return VU_FAILED;
    set->softwareContext = config->softwareContextType;
    VU_COPY(set->softwareVersion, config->softwareVersion);
    return VU_SUCCESS;
}

VU_API VuResult vuEngineConfigSetAddErrorHandlerConfig(VuEngineConfigSet* set, const VuErrorHandlerConfig* config)
{
    if (!set || !config) return VU_FAILED;
    set->errorHandler = config->errorHandler;
    set->errorClientData = config->clientData;
    return VU_SUCCESS;
}

/* ---- Engine ---- */

enum { VU_ENGINE_CREATION_ERROR_INITIALIZATION = 4, VU_LICENSE_CONFIG_MISSING_KEY = 512, VU_LICENSE_CONFIG_INVALID_KEY };

VU_API VuResult vuEngineCreate(VuEngine** engine, const VuEngineConfigSet* configSet, int32_t* errorCode)
{
    int32_t error = 0;
    if (!engine || !configSet)
        error = VU_ENGINE_CREATION_ERROR_INITIALIZATION;
    else if (configSet->hasLicense)
        error = configSet->licenseKey[0] ? VU_LICENSE_CONFIG_INVALID_KEY : VU_LICENSE_CONFIG_MISSING_KEY;
    if (errorCode) *errorCode = error;
    if (error)
    {
        if (engine) *engine = NULL;
        return VU_FAILED;
    }
    VuEngine* created = (VuEngine*)calloc(1, sizeof(VuEngine));
    created->config = *configSet;
    created->nextObserverId = 1;
    created->nextAnchorId = 1;
    created->maxTrackedImages = 1;
    created->observers = vuListNew(sizeof(VuObserver*));
    created->controllers = vuControllersNew(created);
    *engine = created;
    return VU_SUCCESS;
}

VU_API VuResult vuEngineDestroy(VuEngine* engine)
{
    if (!engine) return VU_FAILED;
    while (engine->observers->size > 0) vuObserverFree(*(VuObserver**)vuListAt(engine->observers, 0));
    vuListFree(engine->observers);
    vuControllersFree(engine->controllers);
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

static int reportsTarget(int32_t type)
{
    return type != VU_VUMARK && type != VU_BARCODE && type != VU_CLOUD_IMAGE_TARGET && type != VU_ANCHOR;
}

static void addObservation(VuState* state, int* cap, const VuObserver* observer, int32_t anchorId)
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
    observation->target = *observer;
}

VU_API VuResult vuEngineAcquireLatestState(VuEngine* engine, VuState** state)
{
    if (!engine || !state) return VU_FAILED;
    VuState* taken = (VuState*)calloc(1, sizeof(VuState));
    taken->engine = engine;
    int cap = 0;
    /* Nothing is ever tracked: with noObservationsWhileNotTracking no observation is reported. */
    if (engine->running && !engine->config.noObservationsWhileNotTracking)
    {
        for (int32_t i = 0; i < engine->observers->size; ++i)
        {
            const VuObserver* observer = *(VuObserver**)vuListAt(engine->observers, i);
            if (!observer->activated) continue;
            if (reportsTarget(observer->type)) addObservation(taken, &cap, observer, 0);
            for (int32_t a = 0; observer->anchors && a < observer->anchors->size; ++a)
                addObservation(taken, &cap, observer, ((VuAnchor*)vuListAt(observer->anchors, a))->id);
        }
    }
    *state = taken;
    return VU_SUCCESS;
}

VU_API VuResult vuStateRelease(VuState* state)
{
    if (!state) return VU_FAILED;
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

/* No driver posts camera frames into the stand-in. */
VU_API VuBool vuStateHasCameraFrame(const VuState* state) { (void)state; return VU_FALSE; }

VU_API VuResult vuStateGetCameraFrame(const VuState* state, void** cameraFrame)
{
    (void)state;
    if (cameraFrame) *cameraFrame = NULL;
    return VU_FAILED;
}

VU_API VuResult vuStateGetCameraIntrinsics(const VuState* state, void* cameraIntrinsics)
{
    (void)state; (void)cameraIntrinsics;
    return VU_FAILED;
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

VU_API VuBool vuObservationHasPoseInfo(const VuObservation* observation)
{
    return observation && observation->type != VU_ILLUMINATION ? VU_TRUE : VU_FALSE;
}

VU_API VuResult vuObservationGetPoseInfo(const VuObservation* observation, VuPoseInfo* poseInfo)
{
    if (!poseInfo || !vuObservationHasPoseInfo(observation)) return VU_FAILED;
    *poseInfo = observation->poseInfo;
    return VU_SUCCESS;
}
