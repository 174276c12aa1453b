/*
 * Stand-in for the native engine library: observers and what their observations tell.
 *
 * An observer keeps the values it was created with (target name, size, box, unique id from its
 * database entry or config) and the values set on it, and gives them back. Scales are relative to
 * the size in the database. Observations carry the values of their observer when the state was
 * taken.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include "vu_engine.h"

/* ---- Observer base ---- */

VuObserver* vuObserverNew(VuEngine* engine, int32_t type, VuBool activate)
{
    VuObserver* observer = (VuObserver*)calloc(1, sizeof(VuObserver));
    observer->engine = engine;
    observer->id = engine->nextObserverId++;
    observer->type = type;
    observer->activated = activate ? VU_TRUE : VU_FALSE;
    observer->poseOffset = vuIdentity;
    observer->trackingOptimization = 1; /* DEFAULT */
    observer->motionHint = 1;           /* STATIC */
    vuListAdd(engine->observers, &observer);
    return observer;
}

VuObserver* vuEngineFindObserver(VuEngine* engine, int32_t id)
{
    for (int32_t i = 0; engine && i < engine->observers->size; ++i)
    {
        VuObserver* observer = *(VuObserver**)vuListAt(engine->observers, i);
        if (observer->id == id) return observer;
    }
    return NULL;
}

/* A box centred on the origin that reaches half the size to each side. */
static VuAABB boxOf(VuVector3F size)
{
    VuAABB box = { { 0, 0, 0 }, { size.x / 2, size.y / 2, size.z / 2 } };
    return box;
}

void vuObserverSetTarget(VuObserver* observer, const VuDatabaseTarget* target)
{
    const float* v = target->values;
    VU_COPY(observer->name, target->name);
    vuMakeUniqueId(target->type, target->name, observer->uniqueId);
    observer->size.x = v[0];
    observer->size.y = v[1];
    observer->size.z = target->nValues > 2 ? v[2] : 0;
    if (target->type == VU_CYLINDER_TARGET)
    {
        float diameter = fmaxf(v[1], v[2]);
        VuVector3F extent = { diameter, v[0], diameter };
        observer->bbox = boxOf(extent);
    }
    else observer->bbox = boxOf(observer->size);
}

void vuObserverFree(VuObserver* observer)
{
    VuList* observers = observer->engine->observers;
    for (int32_t i = 0; i < observers->size; ++i)
        if (*(VuObserver**)vuListAt(observers, i) == observer) vuListRemoveAt(observers, i--);
    for (int32_t i = 0; observer->guideViews && i < observer->guideViews->size; ++i)
        free(*(void**)vuListAt(observer->guideViews, i));
    for (int32_t i = 0; observer->states && i < observer->states->size; ++i)
        free(*(void**)vuListAt(observer->states, i));
    for (int32_t i = 0; observer->labels && i < observer->labels->size; ++i)
        free(*(void**)vuListAt(observer->labels, i));
    vuListFree(observer->guideViews);
    vuListFree(observer->states);
    vuListFree(observer->labels);
    vuListFree(observer->anchors);
    vuListFree(observer->barcodeTypes);
    free(observer);
}

VU_API VuResult vuObserverDestroy(VuObserver* observer)
{
    if (!observer) return VU_FAILED;
    vuObserverFree(observer);
    return VU_SUCCESS;
}

VU_API VuResult vuObserverGetId(const VuObserver* observer, int32_t* id)
{
    if (!observer || !id) return VU_FAILED;
    *id = observer->id;
    return VU_SUCCESS;
}

VU_API VuResult vuObserverGetType(const VuObserver* observer, int32_t* type)
{
    if (!observer || !type) return VU_FAILED;
    *type = observer->type;
    return VU_SUCCESS;
}

VU_API VuBool vuObserverIsActivated(const VuObserver* observer)
{
    return observer && observer->activated ? VU_TRUE : VU_FALSE;
}

VU_API VuResult vuObserverActivate(VuObserver* observer)
{
    if (!observer) return VU_FAILED;
    observer->activated = VU_TRUE;
    return VU_SUCCESS;
}

VU_API VuResult vuObserverDeactivate(VuObserver* observer)
{
    if (!observer) return VU_FAILED;
    observer->activated = VU_FALSE;
    return VU_SUCCESS;
}

/* Getter of an observer of one type: *value = expression over `o`. */
#define VU_OBSERVER_GET(Fn, TYPE, T, expression)                                                    \
    VU_API VuResult Fn(const VuObserver* o, T* value)                                              \
    {                                                                                               \
        if (!o || !value || o->type != (TYPE)) return VU_FAILED;                                    \
        *value = (expression);                                                                      \
        return VU_SUCCESS;                                                                          \
    }
/* Setter of an observer of one type: field = value. */
#define VU_OBSERVER_SET(Fn, TYPE, T, field)                                                         \
    VU_API VuResult Fn(VuObserver* o, T value)                                                      \
    {                                                                                               \
        if (!o || o->type != (TYPE)) return VU_FAILED;                                              \
        o->field = value;                                                                           \
        return VU_SUCCESS;                                                                          \
    }

/* ---- Creation helpers ---- */

/* The observer handle must belong to this engine and be a device pose observer (or be absent). */
static int validDevicePose(VuEngine* engine, const VuObserver* devicePose)
{
    return !devicePose || (devicePose->engine == engine && devicePose->type == VU_DEVICE_POSE);
}

/* Errors of the database-backed kinds, as their *CreationError enums number them. */
typedef struct { int32_t loadError, nameError, notFoundError; } VuDatabaseErrors;
static const VuDatabaseErrors sTargetErrors = { 3, 4, 5 }; /* image, cylinder, multi, model, VuMark, validation area */
static const VuDatabaseErrors sAreaErrors = { 5, 6, 7 };

static VuResult finishCreate(VuObserver* observer, VuObserver** out, int32_t* error, int32_t code)
{
    if (error) *error = code;
    if (out) *out = code ? NULL : observer;
    if (code && observer) vuObserverFree(observer);
    return code ? VU_FAILED : VU_SUCCESS;
}

/* Creates an observer of `type` for the database target `name`. */
static VuResult createFromDatabase(VuEngine* engine, VuObserver** out, int32_t type, const char* path,
                                   const char* name, VuBool activate, int32_t* error, VuDatabaseErrors errors)
{
    VuDatabaseTarget target;
    if (!engine || !out) return finishCreate(NULL, out, error, 1);
    switch (vuDatabaseFind(path, type, name, &target))
    {
    case VU_DB_LOAD_ERROR: return finishCreate(NULL, out, error, errors.loadError);
    case VU_DB_NO_NAME: return finishCreate(NULL, out, error, errors.nameError);
    case VU_DB_NOT_FOUND: return finishCreate(NULL, out, error, errors.notFoundError);
    default: break;
    }
    VuObserver* observer = vuObserverNew(engine, type, activate);
    vuObserverSetTarget(observer, &target);
    VU_COPY(observer->path, path);
    if (type == VU_VUMARK && target.nWords > 0) VU_COPY(observer->userData, target.words[0]);
    return finishCreate(observer, out, error, 0);
}

/* ---- Area targets ---- */

typedef struct
{
    VuObserver* devicePoseObserver;
    const char* databasePath;
    const char* targetName;
    VuBool activate;
    VuMatrix44F poseOffset;
    VuBool requiresExternalPositions;
} VuAreaTargetConfig;

VU_API VuResult vuEngineCreateAreaTargetObserver(VuEngine* engine, VuObserver** observer, const VuAreaTargetConfig* config,
                                                 int32_t* error)
{
    if (!config) return finishCreate(NULL, observer, error, 1);
    if (!validDevicePose(engine, config->devicePoseObserver)) return finishCreate(NULL, observer, error, 4);
    VuResult result = createFromDatabase(engine, observer, VU_AREA_TARGET, config->databasePath, config->targetName,
                                         config->activate, error, sAreaErrors);
    if (result)
    {
        (*observer)->poseOffset = config->poseOffset;
        (*observer)->requiresExternalPositions = config->requiresExternalPositions ? VU_TRUE : VU_FALSE;
    }
    return result;
}

typedef struct
{
    VuObserver* devicePoseObserver;
    const char* userAuth;
    const char* secretAuth;
    const char* targetId;
    VuBool activate;
    VuMatrix44F poseOffset;
    VuBool requiresExternalPositions;
} VuAreaTargetCloudConfig;

/* The cloud area-target service can't be had: credentials are taken as they come, empty ones are
 * refused; the target is the one named by its id, with no size until the service would send it. */
VU_API VuResult vuEngineCreateAreaTargetObserverFromCloudConfig(VuEngine* engine, VuObserver** observer,
                                                                const VuAreaTargetCloudConfig* config, int32_t* error)
{
    enum { INTERNAL = 1, TARGET_NOT_FOUND = 4, AUTHENTICATION_FAILED = 6, INVALID_DEVICE_POSE_OBSERVER = 15 };
    if (!engine || !config) return finishCreate(NULL, observer, error, INTERNAL);
    if (!validDevicePose(engine, config->devicePoseObserver))
        return finishCreate(NULL, observer, error, INVALID_DEVICE_POSE_OBSERVER);
    if (!config->userAuth || !*config->userAuth || !config->secretAuth || !*config->secretAuth)
        return finishCreate(NULL, observer, error, AUTHENTICATION_FAILED);
    if (!config->targetId || !*config->targetId) return finishCreate(NULL, observer, error, TARGET_NOT_FOUND);
    VuObserver* created = vuObserverNew(engine, VU_AREA_TARGET, config->activate);
    VU_COPY(created->uniqueId, config->targetId);
    VU_COPY(created->name, config->targetId);
    VU_COPY(created->userAuth, config->userAuth);
    VU_COPY(created->secretAuth, config->secretAuth);
    created->poseOffset = config->poseOffset;
    created->requiresExternalPositions = config->requiresExternalPositions ? VU_TRUE : VU_FALSE;
    return finishCreate(created, observer, error, 0);
}

VU_OBSERVER_GET(vuAreaTargetObserverGetTargetUniqueId, VU_AREA_TARGET, const char*, o->uniqueId)
VU_OBSERVER_GET(vuAreaTargetObserverGetTargetName, VU_AREA_TARGET, const char*, o->name)
VU_OBSERVER_GET(vuAreaTargetObserverGetTargetSize, VU_AREA_TARGET, VuVector3F, o->size)
VU_OBSERVER_GET(vuAreaTargetObserverGetAABB, VU_AREA_TARGET, VuAABB, o->bbox)
VU_OBSERVER_GET(vuAreaTargetObserverRequiresExternalPositions, VU_AREA_TARGET, VuBool, o->requiresExternalPositions)

VU_API VuResult vuAreaTargetObserverSetExternalPositionFrom2D(VuObserver* o, VuVector2F position, float horizontalAccuracy)
{
    if (!o || o->type != VU_AREA_TARGET || horizontalAccuracy < 0) return VU_FAILED;
    o->externalPosition.x = position.x;
    o->externalPosition.z = position.y;
    return VU_SUCCESS;
}

VU_API VuResult vuAreaTargetObserverSetExternalPositionFrom3D(VuObserver* o, VuVector3F position, float horizontalAccuracy,
                                                              float verticalAccuracy)
{
    if (!o || o->type != VU_AREA_TARGET || horizontalAccuracy < 0 || verticalAccuracy < 0) return VU_FAILED;
    o->externalPosition = position;
    return VU_SUCCESS;
}

/* ---- Cloud image targets ---- */

/* Recognition needs vision and the service can't be had: credentials are kept as given (empty ones
 * refused), a query finds nothing, so the handlers are kept but never called, and no request is
 * ever pending. */
VU_API VuBool vuCloudImageTargetObserverIsRequesting(const VuObserver* o) { (void)o; return VU_FALSE; }

VU_API VuResult vuCloudImageTargetObserverRegisterHandlers(VuObserver* o, void (*observationsHandler)(const VuList*, void*),
                                                          void (*queryErrorHandler)(int32_t, void*), void* clientData)
{
    if (!o || o->type != VU_CLOUD_IMAGE_TARGET) return VU_FAILED;
    o->observationsHandler = observationsHandler;
    o->queryErrorHandler = queryErrorHandler;
    o->clientData = clientData;
    return VU_SUCCESS;
}

/* ---- Observations: nothing is seen, so every status tells NOT_OBSERVED ---- */

#define VU_NOT_OBSERVED 2

/* Status info of an observation of one type. */
#define VU_OBSERVATION_STATUS(Fn, TYPE)                                                             \
    VU_API VuResult Fn(const VuObservation* observation, int32_t* statusInfo)                       \
    {                                                                                               \
        if (!observation || !statusInfo || observation->type != (TYPE)) return VU_FAILED;           \
        *statusInfo = VU_NOT_OBSERVED;                                                              \
        return VU_SUCCESS;                                                                          \
    }

VU_OBSERVATION_STATUS(vuAreaTargetObservationGetStatusInfo, VU_AREA_TARGET)
VU_OBSERVATION_STATUS(vuAnchorObservationGetStatusInfo, VU_ANCHOR)
VU_OBSERVATION_STATUS(vuVuMarkObservationGetStatusInfo, VU_VUMARK)

typedef struct
{
    const char* uniqueId;
    const char* name;
    VuVector3F size;
    VuAABB bbox;
    VuBool requiresExternalPositions;
    VuMatrix44F poseOffset;
} VuAreaTargetObservationTargetInfo;

VU_API VuResult vuAreaTargetObservationGetTargetInfo(const VuObservation* observation, VuAreaTargetObservationTargetInfo* info)
{
    if (!observation || !info || observation->type != VU_AREA_TARGET) return VU_FAILED;
    const VuObserver* t = &observation->target;
    info->uniqueId = t->uniqueId;
    info->name = t->name;
    info->size = t->size;
    info->bbox = t->bbox;
    info->requiresExternalPositions = t->requiresExternalPositions;
    info->poseOffset = t->poseOffset;
    return VU_SUCCESS;
}

VU_API VuResult vuAnchorObservationGetInfo(const VuObservation* observation, int32_t* anchorId)
{
    if (!observation || !anchorId || observation->type != VU_ANCHOR) return VU_FAILED;
    *anchorId = observation->anchorId;
    return VU_SUCCESS;
}

/* No VuMark instance is ever seen, so there is no instance image. */
VU_API VuResult vuVuMarkObservationGetInstanceImage(const VuObservation* observation, VuImage** image)
{
    (void)observation;
    if (image) *image = NULL;
    return VU_FAILED;
}

/* ---- Anchors and hit tests ---- */

VU_LIST_FUNCTIONS(AnchorList, int32_t)

typedef struct VuHitTest { VuMatrix44F pose; } VuHitTest;
typedef VuHitTest* VuHitTestHandle;
VU_LIST_FUNCTIONS(HitTestList, VuHitTestHandle)

/* ---- Validation area labels ---- */

typedef struct VuValidationAreaLabel { char name[VU_NAME_MAX]; } VuValidationAreaLabel;
typedef VuValidationAreaLabel* VuValidationAreaLabelHandle;
VU_LIST_FUNCTIONS(ValidationAreaLabelList, VuValidationAreaLabelHandle)

VU_API VuResult vuValidationAreaLabelGetName(const VuValidationAreaLabel* label, const char** name)
{
    if (!label || !name) return VU_FAILED;
    *name = label->name;
    return VU_SUCCESS;
}
