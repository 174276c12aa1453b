/*
 * Stand-in for the native engine library: observers, created from their configs.
 *
 * An observer keeps the values it was created with (target name, size, box, unique id from its
 * database entry or config) and the values set on it, and gives them back. Scales are relative to
 * the size in the database. Handles given in configs must be observers of the same engine.
 */
#include <math.h>
#include <stdio.h>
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
    observer->trackingMode = 1;         /* DEFAULT */
    return observer;
}

VuObserver* vuEngineFindObserver(VuEngine* engine, int32_t id)
{
    VuObserver* found = NULL;
    if (!engine) return NULL;
    pthread_mutex_lock(&engine->observersLock);
    for (int32_t i = 0; !found && i < engine->observers->size; ++i)
    {
        VuObserver* observer = *(VuObserver**)vuListAt(engine->observers, i);
        if (observer->id == id) found = observer;
    }
    pthread_mutex_unlock(&engine->observersLock);
    return found;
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
    if (target->type == VU_VUMARK) observer->origin = (VuVector2F){ v[2], v[3] };
    if (target->type == VU_CYLINDER_TARGET)
    {
        float diameter = fmaxf(v[1], v[2]);
        observer->bbox = boxOf((VuVector3F){ diameter, v[0], diameter });
    }
    else observer->bbox = boxOf(observer->size);
    observer->baseSize = observer->size;
    observer->baseBox = observer->bbox;
}

/* Sets size and box to the database ones times scale. */
static VuResult scaleTarget(VuObserver* o, float scale)
{
    if (!(scale > 0)) return VU_FAILED;
    o->size = (VuVector3F){ o->baseSize.x * scale, o->baseSize.y * scale, o->baseSize.z * scale };
    VuVector3F c = o->baseBox.center, e = o->baseBox.extent;
    o->bbox = (VuAABB){ { c.x * scale, c.y * scale, c.z * scale }, { e.x * scale, e.y * scale, e.z * scale } };
    return VU_SUCCESS;
}

typedef struct VuGuideView { char name[VU_NAME_MAX]; VuMatrix44F pose; } VuGuideView;
typedef struct VuModelTargetState { char name[VU_NAME_MAX]; } VuModelTargetState;
typedef struct VuValidationAreaLabel { char name[VU_NAME_MAX]; } VuValidationAreaLabel;

void vuObserverFree(VuObserver* observer)
{
    VuList* observers = observer->engine->observers;
    pthread_mutex_lock(&observer->engine->observersLock);
    for (int32_t i = 0; i < observers->size; ++i)
        if (*(VuObserver**)vuListAt(observers, i) == observer) vuListRemoveAt(observers, i--);
    pthread_mutex_unlock(&observer->engine->observersLock);
    for (int32_t i = 0; observer->guideViews && i < observer->guideViews->size; ++i)
        free(*(void**)vuListAt(observer->guideViews, i));
    for (int32_t i = 0; observer->states && i < observer->states->size; ++i)
        free(*(void**)vuListAt(observer->states, i));
    for (int32_t i = 0; observer->labels && i < observer->labels->size; ++i)
        free(*(void**)vuListAt(observer->labels, i));
    vuListFree(observer->guideViews);
    vuListFree(observer->states);
    vuListFree(observer->labels);
    for (int32_t i = 0; observer->anchors && i < observer->anchors->size; ++i)
        vuDriverRemoveAnchor(observer->engine, *(int32_t*)vuListAt(observer->anchors, i));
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

/* ---- Creation helpers ---- */

/* The handle is an observer of this engine, of the given type. */
static int isObserver(VuEngine* engine, const VuObserver* observer, int32_t type)
{
    return observer && observer->engine == engine && observer->type == type;
}

/* A created observer joins the engine's list once it is filled in: states may be taken meanwhile. */
static VuResult finishCreate(VuObserver* observer, VuObserver** out, int32_t* error, int32_t code)
{
    if (error) *error = code;
    if (out) *out = code ? NULL : observer;
    if (code && observer) vuObserverFree(observer);
    else if (observer)
    {
        pthread_mutex_lock(&observer->engine->observersLock);
        vuListAdd(observer->engine->observers, &observer);
        pthread_mutex_unlock(&observer->engine->observersLock);
    }
    return code ? VU_FAILED : VU_SUCCESS;
}

/* Errors of the database-backed kinds, as their *CreationError enums number them. */
typedef struct { int32_t loadError, nameError, notFoundError; } VuDatabaseErrors;
static const VuDatabaseErrors sTargetErrors = { 3, 4, 5 }; /* image, cylinder, multi, model, VuMark, validation area */

static void addLabel(VuObserver* observer, const char* name)
{
    VuValidationAreaLabel* label = (VuValidationAreaLabel*)calloc(1, sizeof(VuValidationAreaLabel));
    VU_COPY(label->name, name);
    vuListAdd(observer->labels, &label);
}

/* Creates an observer of `type` for the target `name` of the database file at path (or in text). */
static VuResult createFromDatabase(VuEngine* engine, VuObserver** out, int32_t type, const char* path, const char* text,
                                   size_t length, const char* name, VuBool activate, int32_t* error, VuDatabaseErrors errors)
{
    VuDatabaseTarget target;
    if (!engine || !out) return finishCreate(NULL, out, error, 1);
    switch (vuDatabaseFind(path, text, length, type, name, &target))
    {
    case VU_DB_LOAD_ERROR: return finishCreate(NULL, out, error, errors.loadError);
    case VU_DB_NO_NAME: return finishCreate(NULL, out, error, errors.nameError);
    case VU_DB_NOT_FOUND: return finishCreate(NULL, out, error, errors.notFoundError);
    default: break;
    }
    VuObserver* o = vuObserverNew(engine, type, activate);
    vuObserverSetTarget(o, &target);
    if (type == VU_VUMARK && target.nWords > 0) VU_COPY(o->userData, target.words[0]);
    if (type == VU_MODEL_TARGET)
    {
        o->guideViews = vuListNew(sizeof(VuGuideView*));
        o->states = vuListNew(sizeof(VuModelTargetState*));
        for (int i = 0; i < target.nWords; ++i)
        {
            VuGuideView* view = (VuGuideView*)calloc(1, sizeof(VuGuideView));
            VU_COPY(view->name, target.words[i]);
            view->pose = vuIdentity;
            vuListAdd(o->guideViews, &view);
        }
        if (target.nWords > 0) VU_COPY(o->activeGuideView, target.words[0]);
    }
    if (type == VU_VALIDATION_AREA)
    {
        o->labels = vuListNew(sizeof(VuValidationAreaLabel*));
        for (int i = 0; i < target.nWords; ++i) addLabel(o, target.words[i]);
    }
    return finishCreate(o, out, error, 0);
}

typedef struct { const char* databasePath; const char* targetName; VuBool activate; } VuDatabaseConfig;

#define VU_CREATE_FROM_DATABASE(Fn, TYPE)                                                           \
    VU_API VuResult Fn(VuEngine* engine, VuObserver** observer, const VuDatabaseConfig* config, int32_t* error) \
    {                                                                                               \
        if (!config) return finishCreate(NULL, observer, error, 1);                                 \
        return createFromDatabase(engine, observer, TYPE, config->databasePath, NULL, 0, config->targetName, \
                                  config->activate, error, sTargetErrors);                          \
    }

VU_CREATE_FROM_DATABASE(vuEngineCreateImageTargetObserver, VU_IMAGE_TARGET)
VU_CREATE_FROM_DATABASE(vuEngineCreateCylinderTargetObserver, VU_CYLINDER_TARGET)
VU_CREATE_FROM_DATABASE(vuEngineCreateMultiTargetObserver, VU_MULTI_TARGET)
VU_CREATE_FROM_DATABASE(vuEngineCreateModelTargetObserver, VU_MODEL_TARGET)
VU_CREATE_FROM_DATABASE(vuEngineCreateVuMarkObserver, VU_VUMARK)

/* Observers that follow no target of a database: only `activate` in their config. */
VU_API VuResult vuEngineCreateDevicePoseObserver(VuEngine* engine, VuObserver** observer, const VuBool* activate, int32_t* error)
{
    if (!engine || !activate) return finishCreate(NULL, observer, error, 1);
    return finishCreate(vuObserverNew(engine, VU_DEVICE_POSE, *activate), observer, error, 0);
}

VU_API VuResult vuEngineCreateIlluminationObserver(VuEngine* engine, VuObserver** observer, const VuBool* activate, int32_t* error)
{
    if (!engine || !activate) return finishCreate(NULL, observer, error, 1);
    return finishCreate(vuObserverNew(engine, VU_ILLUMINATION, *activate), observer, error, 0);
}

/* ---- Image targets from a file, a buffer or a cloud observation ---- */

/* Width and height of a PNG or JPEG file; 0 when the file is neither. */
static int imageFileSize(const char* path, int32_t* width, int32_t* height)
{
    unsigned char b[32];
    FILE* file = path && *path ? fopen(path, "rb") : NULL;
    int ok = 0;
    if (!file) return 0;
    if (fread(b, 1, 24, file) == 24 && memcmp(b, "\x89PNG", 4) == 0)
    {
        *width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
        *height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
        ok = 1;
    }
    else if (b[0] == 0xFF && b[1] == 0xD8 && fseek(file, 2, SEEK_SET) == 0)
    {
        /* Walk the JPEG markers up to the first start-of-frame (C0..CF but C4, C8, CC). */
        while (!ok && fread(b, 1, 4, file) == 4 && b[0] == 0xFF)
        {
            int marker = b[1], length = (b[2] << 8) | b[3];
            if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
            {
                ok = fread(b, 1, 5, file) == 5;
                *height = (b[1] << 8) | b[2];
                *width = (b[3] << 8) | b[4];
            }
            else if (fseek(file, length - 2, SEEK_CUR) != 0) break;
        }
    }
    fclose(file);
    return ok && *width > 0 && *height > 0;
}

/* An image target of the given width, its height from the image's aspect. */
static VuObserver* newImageTarget(VuEngine* engine, const char* name, float width, int32_t pixelsX, int32_t pixelsY, VuBool activate)
{
    VuDatabaseTarget target = { VU_IMAGE_TARGET, "", { width, width * (float)pixelsY / (float)pixelsX }, 2, { { 0 } }, 0 };
    VU_COPY(target.name, name);
    VuObserver* o = vuObserverNew(engine, VU_IMAGE_TARGET, activate);
    vuObserverSetTarget(o, &target);
    return o;
}

typedef struct { const char* path; float targetWidth; const char* targetName; VuBool activate; } VuImageTargetFileConfig;

VU_API VuResult vuEngineCreateImageTargetObserverFromFileConfig(VuEngine* engine, VuObserver** observer,
                                                                const VuImageTargetFileConfig* config, int32_t* error)
{
    enum { INTERNAL = 1, FILE_LOAD_ERROR = 4, INVALID_TARGET_WIDTH, INVALID_TARGET_NAME };
    int32_t w, h;
    if (!engine || !config) return finishCreate(NULL, observer, error, INTERNAL);
    if (!imageFileSize(config->path, &w, &h)) return finishCreate(NULL, observer, error, FILE_LOAD_ERROR);
    if (!(config->targetWidth > 0)) return finishCreate(NULL, observer, error, INVALID_TARGET_WIDTH);
    if (!config->targetName || !*config->targetName) return finishCreate(NULL, observer, error, INVALID_TARGET_NAME);
    return finishCreate(newImageTarget(engine, config->targetName, config->targetWidth, w, h, config->activate), observer, error, 0);
}

typedef struct
{
    const void* pixelBuffer;
    int32_t bufferFormat;
    VuVector2I bufferSize;
    float targetWidth;
    const char* targetName;
    VuBool activate;
} VuImageTargetBufferConfig;

/* Grey, RGB888 and RGBA8888 pixels (VuImagePixelFormat 4, 3, 5) make image targets. */
VU_API VuResult vuEngineCreateImageTargetObserverFromBufferConfig(VuEngine* engine, VuObserver** observer,
                                                                  const VuImageTargetBufferConfig* config, int32_t* error)
{
    enum { INTERNAL = 1, INVALID_DATA = 4, INVALID_FORMAT, INVALID_SIZE, INVALID_TARGET_WIDTH, INVALID_TARGET_NAME };
    if (!engine || !config) return finishCreate(NULL, observer, error, INTERNAL);
    if (!config->pixelBuffer) return finishCreate(NULL, observer, error, INVALID_DATA);
    if (config->bufferFormat < 3 || config->bufferFormat > 5) return finishCreate(NULL, observer, error, INVALID_FORMAT);
    if (config->bufferSize.x <= 0 || config->bufferSize.y <= 0) return finishCreate(NULL, observer, error, INVALID_SIZE);
    if (!(config->targetWidth > 0)) return finishCreate(NULL, observer, error, INVALID_TARGET_WIDTH);
    if (!config->targetName || !*config->targetName) return finishCreate(NULL, observer, error, INVALID_TARGET_NAME);
    return finishCreate(newImageTarget(engine, config->targetName, config->targetWidth, config->bufferSize.x,
                                       config->bufferSize.y, config->activate), observer, error, 0);
}

typedef struct { const VuObservation* observation; VuBool activate; } VuImageTargetCloudObservationConfig;

/* Only observations of cloud recognition make image targets; the stand-in recognises nothing. */
VU_API VuResult vuEngineCreateImageTargetObserverFromCloudObservation(VuEngine* engine, VuObserver** observer,
                                                                      const VuImageTargetCloudObservationConfig* config, int32_t* error)
{
    if (!engine || !config || !config->observation || config->observation->type != VU_CLOUD_IMAGE_TARGET)
        return finishCreate(NULL, observer, error, 1);
    VuObserver* o = vuObserverNew(engine, VU_IMAGE_TARGET, config->activate);
    VU_COPY(o->name, config->observation->target.name);
    VU_COPY(o->uniqueId, config->observation->target.uniqueId);
    return finishCreate(o, observer, error, 0);
}

/* ---- Model target from a buffer holding database text ---- */

typedef struct { const char* buffer; int32_t bufferSize; const char* targetName; VuBool activate; } VuModelTargetBufferConfig;

VU_API VuResult vuEngineCreateModelTargetObserverFromBufferConfig(VuEngine* engine, VuObserver** observer,
                                                                  const VuModelTargetBufferConfig* config, int32_t* error)
{
    if (!config || !config->buffer || config->bufferSize <= 0) return finishCreate(NULL, observer, error, config ? 3 : 1);
    return createFromDatabase(engine, observer, VU_MODEL_TARGET, NULL, config->buffer, (size_t)config->bufferSize,
                              config->targetName, config->activate, error, sTargetErrors);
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
    static const VuDatabaseErrors areaErrors = { 5, 6, 7 };
    if (!config) return finishCreate(NULL, observer, error, 1);
    if (config->devicePoseObserver && !isObserver(engine, config->devicePoseObserver, VU_DEVICE_POSE))
        return finishCreate(NULL, observer, error, 4);
    VuResult result = createFromDatabase(engine, observer, VU_AREA_TARGET, config->databasePath, NULL, 0,
                                         config->targetName, config->activate, error, areaErrors);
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
 * refused; the target is the one its id names, with no size until the service would send one. */
VU_API VuResult vuEngineCreateAreaTargetObserverFromCloudConfig(VuEngine* engine, VuObserver** observer,
                                                                const VuAreaTargetCloudConfig* config, int32_t* error)
{
    enum { INTERNAL = 1, TARGET_NOT_FOUND = 4, AUTHENTICATION_FAILED = 6, INVALID_DEVICE_POSE_OBSERVER = 15 };
    if (!engine || !config) return finishCreate(NULL, observer, error, INTERNAL);
    if (config->devicePoseObserver && !isObserver(engine, config->devicePoseObserver, VU_DEVICE_POSE))
        return finishCreate(NULL, observer, error, INVALID_DEVICE_POSE_OBSERVER);
    if (!config->userAuth || !*config->userAuth || !config->secretAuth || !*config->secretAuth)
        return finishCreate(NULL, observer, error, AUTHENTICATION_FAILED);
    if (!config->targetId || !*config->targetId) return finishCreate(NULL, observer, error, TARGET_NOT_FOUND);
    VuObserver* o = vuObserverNew(engine, VU_AREA_TARGET, config->activate);
    VU_COPY(o->uniqueId, config->targetId);
    VU_COPY(o->name, config->targetId);
    o->poseOffset = config->poseOffset;
    o->requiresExternalPositions = config->requiresExternalPositions ? VU_TRUE : VU_FALSE;
    return finishCreate(o, observer, error, 0);
}

VU_OBSERVER_GET(vuAreaTargetObserverGetTargetUniqueId, VU_AREA_TARGET, const char*, o->uniqueId)
VU_OBSERVER_GET(vuAreaTargetObserverGetTargetName, VU_AREA_TARGET, const char*, o->name)
VU_OBSERVER_GET(vuAreaTargetObserverGetTargetSize, VU_AREA_TARGET, VuVector3F, o->size)
VU_OBSERVER_GET(vuAreaTargetObserverGetAABB, VU_AREA_TARGET, VuAABB, o->bbox)
VU_OBSERVER_GET(vuAreaTargetObserverRequiresExternalPositions, VU_AREA_TARGET, VuBool, o->requiresExternalPositions)

/* Position priors help a tracker that the stand-in doesn't have: they are checked (an active target,
 * positive accuracies), then let go. */
VU_API VuResult vuAreaTargetObserverSetExternalPositionFrom2D(VuObserver* o, VuVector2F position, float horizontalAccuracy)
{
    (void)position;
    return o && o->type == VU_AREA_TARGET && o->activated && horizontalAccuracy > 0 ? VU_SUCCESS : VU_FAILED;
}

VU_API VuResult vuAreaTargetObserverSetExternalPositionFrom3D(VuObserver* o, VuVector3F position, float horizontalAccuracy,
                                                              float verticalAccuracy)
{
    (void)position;
    return o && o->type == VU_AREA_TARGET && o->activated && horizontalAccuracy > 0 && verticalAccuracy > 0 ? VU_SUCCESS : VU_FAILED;
}

/* ---- Getters and setters of the target observers ---- */

#define VU_TRACKING_SETTINGS(Kind, TYPE)                                                            \
    VU_OBSERVER_GET(vu##Kind##ObserverGetTrackingOptimization, TYPE, int32_t, o->trackingOptimization) \
    VU_OBSERVER_GET(vu##Kind##ObserverGetMotionHint, TYPE, int32_t, o->motionHint)                  \
    VU_API VuResult vu##Kind##ObserverSetTrackingOptimization(VuObserver* o, int32_t value)         \
    {                                                                                               \
        if (!o || o->type != (TYPE) || value < 1 || value > 3) return VU_FAILED;                    \
        o->trackingOptimization = value;                                                            \
        return VU_SUCCESS;                                                                          \
    }                                                                                               \
    VU_API VuResult vu##Kind##ObserverSetMotionHint(VuObserver* o, int32_t value)                   \
    {                                                                                               \
        if (!o || o->type != (TYPE) || value < 1 || value > 3) return VU_FAILED;                    \
        o->motionHint = value;                                                                      \
        return VU_SUCCESS;                                                                          \
    }

VU_TRACKING_SETTINGS(ImageTarget, VU_IMAGE_TARGET)
VU_TRACKING_SETTINGS(CylinderTarget, VU_CYLINDER_TARGET)
VU_TRACKING_SETTINGS(MultiTarget, VU_MULTI_TARGET)
VU_TRACKING_SETTINGS(ModelTarget, VU_MODEL_TARGET)
VU_TRACKING_SETTINGS(VuMark, VU_VUMARK)

VU_OBSERVER_GET(vuImageTargetObserverGetTargetUniqueId, VU_IMAGE_TARGET, const char*, o->uniqueId)
VU_OBSERVER_GET(vuImageTargetObserverGetTargetName, VU_IMAGE_TARGET, const char*, o->name)
VU_OBSERVER_GET(vuImageTargetObserverGetTargetSize, VU_IMAGE_TARGET, VuVector2F, ((VuVector2F){ o->size.x, o->size.y }))
VU_OBSERVER_GET(vuImageTargetObserverGetAABB, VU_IMAGE_TARGET, VuAABB, o->bbox)
VU_API VuResult vuImageTargetObserverSetTargetScale(VuObserver* o, float scale)
{
    return o && o->type == VU_IMAGE_TARGET ? scaleTarget(o, scale) : VU_FAILED;
}

VU_OBSERVER_GET(vuCylinderTargetObserverGetTargetUniqueId, VU_CYLINDER_TARGET, const char*, o->uniqueId)
VU_OBSERVER_GET(vuCylinderTargetObserverGetTargetName, VU_CYLINDER_TARGET, const char*, o->name)
VU_OBSERVER_GET(vuCylinderTargetObserverGetTargetSideLength, VU_CYLINDER_TARGET, float, o->size.x)
VU_OBSERVER_GET(vuCylinderTargetObserverGetTargetTopDiameter, VU_CYLINDER_TARGET, float, o->size.y)
VU_OBSERVER_GET(vuCylinderTargetObserverGetTargetBottomDiameter, VU_CYLINDER_TARGET, float, o->size.z)
VU_OBSERVER_GET(vuCylinderTargetObserverGetAABB, VU_CYLINDER_TARGET, VuAABB, o->bbox)

/* A cylinder keeps its proportions: setting one measure scales the others with it. */
#define VU_CYLINDER_SET(Fn, axis)                                                                   \
    VU_API VuResult Fn(VuObserver* o, float value)                                                  \
    {                                                                                               \
        if (!o || o->type != VU_CYLINDER_TARGET || !(o->baseSize.axis > 0)) return VU_FAILED;       \
        return scaleTarget(o, value / o->baseSize.axis);                                            \
    }
VU_CYLINDER_SET(vuCylinderTargetObserverSetTargetSideLength, x)
VU_CYLINDER_SET(vuCylinderTargetObserverSetTargetTopDiameter, y)
VU_CYLINDER_SET(vuCylinderTargetObserverSetTargetBottomDiameter, z)

VU_OBSERVER_GET(vuMultiTargetObserverGetTargetUniqueId, VU_MULTI_TARGET, const char*, o->uniqueId)
VU_OBSERVER_GET(vuMultiTargetObserverGetTargetName, VU_MULTI_TARGET, const char*, o->name)
VU_OBSERVER_GET(vuMultiTargetObserverGetTargetSize, VU_MULTI_TARGET, VuVector3F, o->size)
VU_OBSERVER_GET(vuMultiTargetObserverGetAABB, VU_MULTI_TARGET, VuAABB, o->bbox)

VU_OBSERVER_GET(vuVuMarkObserverGetTargetUniqueId, VU_VUMARK, const char*, o->uniqueId)
VU_OBSERVER_GET(vuVuMarkObserverGetTemplateName, VU_VUMARK, const char*, o->name)
VU_OBSERVER_GET(vuVuMarkObserverGetTemplateSize, VU_VUMARK, VuVector2F, ((VuVector2F){ o->size.x, o->size.y }))
VU_OBSERVER_GET(vuVuMarkObserverGetTemplateAABB, VU_VUMARK, VuAABB, o->bbox)
VU_OBSERVER_GET(vuVuMarkObserverGetUserData, VU_VUMARK, const char*, o->userData)
VU_OBSERVER_GET(vuVuMarkObserverGetOrigin, VU_VUMARK, VuVector2F, o->origin)
VU_OBSERVER_GET(vuVuMarkObserverGetTrackingFromRuntimeAppearance, VU_VUMARK, VuBool, o->runtimeAppearance)
VU_API VuResult vuVuMarkObserverSetTemplateScale(VuObserver* o, float scale)
{
    return o && o->type == VU_VUMARK ? scaleTarget(o, scale) : VU_FAILED;
}
VU_API VuResult vuVuMarkObserverSetTrackingFromRuntimeAppearance(VuObserver* o, VuBool enable)
{
    if (!o || o->type != VU_VUMARK) return VU_FAILED;
    o->runtimeAppearance = enable ? VU_TRUE : VU_FALSE;
    return VU_SUCCESS;
}

VU_OBSERVER_GET(vuDevicePoseObserverGetStaticMode, VU_DEVICE_POSE, VuBool, o->staticMode)
VU_API VuResult vuDevicePoseObserverSetStaticMode(VuObserver* o, VuBool staticMode)
{
    if (!o || o->type != VU_DEVICE_POSE) return VU_FAILED;
    o->staticMode = staticMode ? VU_TRUE : VU_FALSE;
    return VU_SUCCESS;
}

/* ---- Model targets, their guide views and states ---- */

VU_OBSERVER_GET(vuModelTargetObserverGetTargetUniqueId, VU_MODEL_TARGET, const char*, o->uniqueId)
VU_OBSERVER_GET(vuModelTargetObserverGetTargetName, VU_MODEL_TARGET, const char*, o->name)
VU_OBSERVER_GET(vuModelTargetObserverGetTargetSize, VU_MODEL_TARGET, VuVector3F, o->size)
VU_OBSERVER_GET(vuModelTargetObserverGetAABB, VU_MODEL_TARGET, VuAABB, o->bbox)
VU_OBSERVER_GET(vuModelTargetObserverGetTrackingMode, VU_MODEL_TARGET, int32_t, o->trackingMode)
VU_OBSERVER_GET(vuModelTargetObserverGetActiveGuideViewName, VU_MODEL_TARGET, const char*, o->activeGuideView)
VU_OBSERVER_GET(vuModelTargetObserverGetActiveStateName, VU_MODEL_TARGET, const char*, o->activeState)
/* Advanced (multi-state) model targets are more than the stand-in's databases describe. */
VU_OBSERVER_GET(vuModelTargetObserverIsAdvanced, VU_MODEL_TARGET, VuBool, o->states->size > 0 ? VU_TRUE : VU_FALSE)

VU_API VuResult vuModelTargetObserverSetTargetScale(VuObserver* o, float scale)
{
    return o && o->type == VU_MODEL_TARGET ? scaleTarget(o, scale) : VU_FAILED;
}

VU_API VuResult vuModelTargetObserverSetTrackingMode(VuObserver* o, int32_t mode)
{
    if (!o || o->type != VU_MODEL_TARGET || mode < 1 || mode > 3) return VU_FAILED;
    o->trackingMode = mode;
    return VU_SUCCESS;
}

/* Nothing is tracked, so there is no tracking to reset. */
VU_API VuResult vuModelTargetObserverReset(VuObserver* o) { return o && o->type == VU_MODEL_TARGET ? VU_SUCCESS : VU_FAILED; }

/* Copies the handles of list `from` (guide views or states) into the caller's list. */
static VuResult fillHandles(const VuObserver* o, const VuList* from, VuList* list)
{
    if (!o || o->type != VU_MODEL_TARGET || !list) return VU_FAILED;
    vuListClear(list);
    for (int32_t i = 0; i < from->size; ++i) vuListAdd(list, vuListAt(from, i));
    return VU_SUCCESS;
}

VU_API VuResult vuModelTargetObserverGetGuideViews(const VuObserver* o, VuList* list) { return o ? fillHandles(o, o->guideViews, list) : VU_FAILED; }
VU_API VuResult vuModelTargetObserverGetAvailableStates(const VuObserver* o, VuList* list) { return o ? fillHandles(o, o->states, list) : VU_FAILED; }

/* Sets `active` to `name` if one of the named elements (guide views or states) of `from` has it. */
static VuResult setActiveName(VuObserver* o, const VuList* from, char* active, const char* name)
{
    if (!o || o->type != VU_MODEL_TARGET || !name) return VU_FAILED;
    for (int32_t i = 0; i < from->size; ++i)
        if (strcmp(*(const char**)vuListAt(from, i), name) == 0) /* name is each element's first field */
        {
            vuCopyText(active, VU_NAME_MAX, name);
            return VU_SUCCESS;
        }
    return VU_FAILED;
}

VU_API VuResult vuModelTargetObserverSetActiveGuideViewName(VuObserver* o, const char* name)
{
    return o ? setActiveName(o, o->guideViews, o->activeGuideView, name) : VU_FAILED;
}

VU_API VuResult vuModelTargetObserverSetActiveStateName(VuObserver* o, const char* name)
{
    return o ? setActiveName(o, o->states, o->activeState, name) : VU_FAILED;
}

typedef VuGuideView* VuGuideViewHandle;
typedef VuModelTargetState* VuModelTargetStateHandle;
VU_LIST_FUNCTIONS(GuideViewList, VuGuideViewHandle)
VU_LIST_FUNCTIONS(ModelTargetStateList, VuModelTargetStateHandle)

VU_API VuResult vuModelTargetStateGetName(const VuModelTargetState* state, const char** name)
{
    if (!state || !name) return VU_FAILED;
    *name = state->name;
    return VU_SUCCESS;
}

VU_API VuResult vuGuideViewGetName(const VuGuideView* view, const char** name)
{
    if (!view || !name) return VU_FAILED;
    *name = view->name;
    return VU_SUCCESS;
}

VU_API VuResult vuGuideViewGetPose(const VuGuideView* view, VuMatrix44F* pose)
{
    if (!view || !pose) return VU_FAILED;
    *pose = view->pose;
    return VU_SUCCESS;
}

VU_API VuResult vuGuideViewSetPose(VuGuideView* view, const VuMatrix44F* pose)
{
    if (!view || !pose) return VU_FAILED;
    view->pose = *pose;
    return VU_SUCCESS;
}

/* A guide view's image and camera are rendered from the model, which the stand-in doesn't do: no
 * image is ever outdated, none and no intrinsics can be had. */
VU_API VuResult vuGuideViewIsImageOutdated(const VuGuideView* view, VuBool* outdated)
{
    if (!view || !outdated) return VU_FAILED;
    *outdated = VU_FALSE;
    return VU_SUCCESS;
}

VU_API VuResult vuGuideViewGetImage(const VuGuideView* view, VuImage** image)
{
    (void)view;
    if (image) *image = NULL;
    return VU_FAILED;
}

VU_API VuResult vuGuideViewGetIntrinsics(const VuGuideView* view, void* intrinsics)
{
    (void)view; (void)intrinsics;
    return VU_FAILED;
}

/* ---- Validation areas ---- */

typedef struct
{
    VuObserver* devicePoseObserver;
    const char* databasePath;
    const char* validationAreaName;
    VuBool activate;
    VuMatrix44F poseOffset;
} VuValidationAreaConfig;

VU_API VuResult vuEngineCreateValidationAreaObserver(VuEngine* engine, VuObserver** observer,
                                                     const VuValidationAreaConfig* config, int32_t* error)
{
    if (!config || (config->devicePoseObserver && !isObserver(engine, config->devicePoseObserver, VU_DEVICE_POSE)))
        return finishCreate(NULL, observer, error, 1);
    VuResult result = createFromDatabase(engine, observer, VU_VALIDATION_AREA, config->databasePath, NULL, 0,
                                         config->validationAreaName, config->activate, error, sTargetErrors);
    if (result) (*observer)->poseOffset = config->poseOffset;
    return result;
}

/* A validation area made from one labelled sample (an image file or pixels); its size is unknown. */
static VuObserver* newValidationArea(VuEngine* engine, const char* name, const char* label, VuBool activate, VuMatrix44F poseOffset)
{
    VuObserver* o = vuObserverNew(engine, VU_VALIDATION_AREA, activate);
    VU_COPY(o->name, name);
    vuMakeUniqueId(VU_VALIDATION_AREA, name, o->uniqueId);
    o->poseOffset = poseOffset;
    o->labels = vuListNew(sizeof(VuValidationAreaLabel*));
    if (label && *label) addLabel(o, label);
    return o;
}

typedef struct
{
    VuObserver* devicePoseObserver;
    const void* pixelBuffer;
    VuVector2I bufferSize;
    const char* label;
    const char* validationAreaName;
    VuBool activate;
    VuMatrix44F poseOffset;
} VuValidationAreaBufferConfig;

VU_API VuResult vuEngineCreateValidationAreaObserverFromBufferConfig(VuEngine* engine, VuObserver** observer,
                                                                     const VuValidationAreaBufferConfig* config, int32_t* error)
{
    enum { INTERNAL = 1, INVALID_AREA_NAME = 6, INVALID_DATA, INVALID_SIZE };
    if (!engine || !config || (config->devicePoseObserver && !isObserver(engine, config->devicePoseObserver, VU_DEVICE_POSE)))
        return finishCreate(NULL, observer, error, INTERNAL);
    if (!config->validationAreaName || !*config->validationAreaName) return finishCreate(NULL, observer, error, INVALID_AREA_NAME);
    if (!config->pixelBuffer) return finishCreate(NULL, observer, error, INVALID_DATA);
    if (config->bufferSize.x <= 0 || config->bufferSize.y <= 0) return finishCreate(NULL, observer, error, INVALID_SIZE);
    return finishCreate(newValidationArea(engine, config->validationAreaName, config->label, config->activate, config->poseOffset),
                        observer, error, 0);
}

typedef struct
{
    VuObserver* devicePoseObserver;
    const char* path;
    const char* label;
    const char* validationAreaName;
    VuBool activate;
    VuMatrix44F poseOffset;
} VuValidationAreaFileConfig;

VU_API VuResult vuEngineCreateValidationAreaObserverFromFileConfig(VuEngine* engine, VuObserver** observer,
                                                                   const VuValidationAreaFileConfig* config, int32_t* error)
{
    enum { INTERNAL = 1, INVALID_AREA_NAME = 6, FILE_LOAD_ERROR };
    if (!engine || !config || (config->devicePoseObserver && !isObserver(engine, config->devicePoseObserver, VU_DEVICE_POSE)))
        return finishCreate(NULL, observer, error, INTERNAL);
    if (!config->validationAreaName || !*config->validationAreaName) return finishCreate(NULL, observer, error, INVALID_AREA_NAME);
    FILE* file = config->path && *config->path ? fopen(config->path, "rb") : NULL;
    if (!file) return finishCreate(NULL, observer, error, FILE_LOAD_ERROR);
    fclose(file);
    return finishCreate(newValidationArea(engine, config->validationAreaName, config->label, config->activate, config->poseOffset),
                        observer, error, 0);
}

VU_OBSERVER_GET(vuValidationAreaObserverGetAreaUniqueId, VU_VALIDATION_AREA, const char*, o->uniqueId)
VU_OBSERVER_GET(vuValidationAreaObserverGetAreaName, VU_VALIDATION_AREA, const char*, o->name)
VU_OBSERVER_GET(vuValidationAreaObserverGetAreaSize, VU_VALIDATION_AREA, VuVector3F, o->size)
VU_OBSERVER_GET(vuValidationAreaObserverGetPoseOffset, VU_VALIDATION_AREA, VuMatrix44F, o->poseOffset)
/* Trained (2) once it holds labelled samples, untrained (1) before. */
VU_OBSERVER_GET(vuValidationAreaObserverGetTrainingStatus, VU_VALIDATION_AREA, int32_t, o->labels->size > 0 ? 2 : 1)
VU_OBSERVER_GET(vuValidationAreaObserverGetAssociatedObserver, VU_VALIDATION_AREA, VuObserver*,
                vuEngineFindObserver(o->engine, o->associatedId))

VU_API VuResult vuValidationAreaObserverGetAvailableLabels(const VuObserver* o, VuList* list)
{
    if (!o || o->type != VU_VALIDATION_AREA || !list) return VU_FAILED;
    vuListClear(list);
    for (int32_t i = 0; i < o->labels->size; ++i) vuListAdd(list, vuListAt(o->labels, i));
    return VU_SUCCESS;
}

/* Representative images are taken while validating, which needs camera frames: there are none. */
typedef struct { VuImage* image; int64_t timestamp; const char* labelName; VuRectangle bounds; int32_t rotation; } VuRepresentativeImageInfo;
VU_LIST_FUNCTIONS(RepresentativeImageInfoList, VuRepresentativeImageInfo)

VU_API VuResult vuValidationAreaObserverGetRepresentativeImageInfos(const VuObserver* o, VuList* list)
{
    if (!o || o->type != VU_VALIDATION_AREA || !list) return VU_FAILED;
    vuListClear(list);
    return VU_SUCCESS;
}

VU_API VuResult vuValidationAreaObserverSetAssociatedObserver(VuObserver* o, const VuObserver* associated)
{
    if (!o || o->type != VU_VALIDATION_AREA || !associated || associated->engine != o->engine || associated == o) return VU_FAILED;
    o->associatedId = associated->id;
    return VU_SUCCESS;
}

VU_API VuResult vuValidationAreaObserverRemoveAssociatedObserver(VuObserver* o)
{
    if (!o || o->type != VU_VALIDATION_AREA || !o->associatedId) return VU_FAILED;
    o->associatedId = 0;
    return VU_SUCCESS;
}

typedef VuValidationAreaLabel* VuValidationAreaLabelHandle;
VU_LIST_FUNCTIONS(ValidationAreaLabelList, VuValidationAreaLabelHandle)

VU_API VuResult vuValidationAreaLabelGetName(const VuValidationAreaLabel* label, const char** name)
{
    if (!label || !name) return VU_FAILED;
    *name = label->name;
    return VU_SUCCESS;
}

/* ---- Virtual buttons ---- */

typedef struct { VuObserver* observer; VuRectangle area; VuBool activate; int32_t sensitivity; } VuVirtualButtonConfig;

static int validArea(const VuRectangle* a)
{
    return a->topLeftCorner.x != a->bottomRightCorner.x && a->topLeftCorner.y != a->bottomRightCorner.y;
}

VU_API VuResult vuEngineCreateVirtualButtonObserver(VuEngine* engine, VuObserver** observer, const VuVirtualButtonConfig* config,
                                                    int32_t* error)
{
    enum { INTERNAL = 1, INVALID_OBSERVER = 3, INVALID_AREA };
    if (!engine || !config) return finishCreate(NULL, observer, error, INTERNAL);
    if (!isObserver(engine, config->observer, VU_IMAGE_TARGET)) return finishCreate(NULL, observer, error, INVALID_OBSERVER);
    if (!validArea(&config->area)) return finishCreate(NULL, observer, error, INVALID_AREA);
    VuObserver* o = vuObserverNew(engine, VU_VIRTUAL_BUTTON, config->activate);
    o->associatedId = config->observer->id;
    o->area = config->area;
    o->sensitivity = config->sensitivity;
    return finishCreate(o, observer, error, 0);
}

VU_OBSERVER_GET(vuVirtualButtonObserverGetArea, VU_VIRTUAL_BUTTON, VuRectangle, o->area)
VU_OBSERVER_GET(vuVirtualButtonObserverGetSensitivity, VU_VIRTUAL_BUTTON, int32_t, o->sensitivity)
VU_OBSERVER_GET(vuVirtualButtonObserverGetAssociatedObserver, VU_VIRTUAL_BUTTON, VuObserver*,
                vuEngineFindObserver(o->engine, o->associatedId))

VU_API VuResult vuVirtualButtonObserverSetArea(VuObserver* o, const VuRectangle* area)
{
    if (!o || o->type != VU_VIRTUAL_BUTTON || !area || !validArea(area)) return VU_FAILED;
    o->area = *area;
    return VU_SUCCESS;
}

VU_API VuResult vuVirtualButtonObserverSetSensitivity(VuObserver* o, int32_t sensitivity)
{
    if (!o || o->type != VU_VIRTUAL_BUTTON || sensitivity < 1 || sensitivity > 3) return VU_FAILED;
    o->sensitivity = sensitivity;
    return VU_SUCCESS;
}

/* ---- Meshes ---- */

/* A mesh observer takes one source (capture or observer); a source feeds one mesh observer. */
static int sourceTaken(VuEngine* engine, const void* capture, int32_t observerId)
{
    int taken = 0;
    pthread_mutex_lock(&engine->observersLock);
    for (int32_t i = 0; !taken && i < engine->observers->size; ++i)
    {
        const VuObserver* o = *(VuObserver**)vuListAt(engine->observers, i);
        taken = o->type == VU_MESH && ((capture && o->capture == capture) || (observerId && o->associatedId == observerId));
    }
    pthread_mutex_unlock(&engine->observersLock);
    return taken;
}

typedef struct { void* capture; VuBool activate; } VuMeshAreaTargetCaptureConfig;

VU_API VuResult vuEngineCreateMeshObserverFromAreaTargetCaptureConfig(VuEngine* engine, VuObserver** observer,
                                                                      const VuMeshAreaTargetCaptureConfig* config, int32_t* error)
{
    enum { INTERNAL = 1, INVALID_CAPTURE = 4, SAME_SOURCE_NOT_SUPPORTED };
    if (!engine || !config) return finishCreate(NULL, observer, error, INTERNAL);
    if (!config->capture) return finishCreate(NULL, observer, error, INVALID_CAPTURE);
    if (sourceTaken(engine, config->capture, 0)) return finishCreate(NULL, observer, error, SAME_SOURCE_NOT_SUPPORTED);
    VuObserver* o = vuObserverNew(engine, VU_MESH, config->activate);
    o->capture = config->capture;
    return finishCreate(o, observer, error, 0);
}

typedef struct { VuObserver* areaTargetObserver; const char* occlusionMeshPath; VuBool activate; } VuMeshAreaTargetConfig;

VU_API VuResult vuEngineCreateMeshObserverFromAreaTargetConfig(VuEngine* engine, VuObserver** observer,
                                                               const VuMeshAreaTargetConfig* config, int32_t* error)
{
    enum { INTERNAL = 1, INVALID_OBSERVER = 3, MESH_LOAD_ERROR, SAME_SOURCE_NOT_SUPPORTED };
    if (!engine || !config) return finishCreate(NULL, observer, error, INTERNAL);
    if (!isObserver(engine, config->areaTargetObserver, VU_AREA_TARGET)) return finishCreate(NULL, observer, error, INVALID_OBSERVER);
    if (config->occlusionMeshPath && *config->occlusionMeshPath)
    {
        FILE* file = fopen(config->occlusionMeshPath, "rb");
        if (!file) return finishCreate(NULL, observer, error, MESH_LOAD_ERROR);
        fclose(file);
    }
    if (sourceTaken(engine, NULL, config->areaTargetObserver->id)) return finishCreate(NULL, observer, error, SAME_SOURCE_NOT_SUPPORTED);
    VuObserver* o = vuObserverNew(engine, VU_MESH, config->activate);
    o->associatedId = config->areaTargetObserver->id;
    return finishCreate(o, observer, error, 0);
}

typedef struct { VuObserver* modelTargetObserver; VuBool activate; } VuMeshModelTargetConfig;

VU_API VuResult vuEngineCreateMeshObserverFromModelTargetConfig(VuEngine* engine, VuObserver** observer,
                                                                const VuMeshModelTargetConfig* config, int32_t* error)
{
    enum { INTERNAL = 1, INVALID_OBSERVER = 3, SAME_SOURCE_NOT_SUPPORTED = 5 };
    if (!engine || !config) return finishCreate(NULL, observer, error, INTERNAL);
    if (!isObserver(engine, config->modelTargetObserver, VU_MODEL_TARGET)) return finishCreate(NULL, observer, error, INVALID_OBSERVER);
    if (sourceTaken(engine, NULL, config->modelTargetObserver->id)) return finishCreate(NULL, observer, error, SAME_SOURCE_NOT_SUPPORTED);
    VuObserver* o = vuObserverNew(engine, VU_MESH, config->activate);
    o->associatedId = config->modelTargetObserver->id;
    return finishCreate(o, observer, error, 0);
}

/* ---- Anchors and hit tests ---- */

typedef struct { VuObserver* devicePoseObserver; VuBool activate; } VuAnchorObserverConfig;

VU_API VuResult vuEngineCreateAnchorObserver(VuEngine* engine, VuObserver** observer, const VuAnchorObserverConfig* config,
                                             int32_t* error)
{
    enum { INTERNAL = 1, INVALID_DEVICE_POSE_OBSERVER = 3 };
    if (!engine || !config) return finishCreate(NULL, observer, error, INTERNAL);
    if (!isObserver(engine, config->devicePoseObserver, VU_DEVICE_POSE))
        return finishCreate(NULL, observer, error, INVALID_DEVICE_POSE_OBSERVER);
    VuObserver* o = vuObserverNew(engine, VU_ANCHOR, config->activate);
    o->anchors = vuListNew(sizeof(int32_t));
    return finishCreate(o, observer, error, 0);
}

/* An anchor is placed at the pose given (or hit). A driver that keeps anchors makes it and reports
 * its pose; one that keeps none leaves it at that pose, tracked while frames come with a pose;
 * without a driver it is reported without pose. */
static VuResult addAnchor(VuObserver* o, const VuMatrix44F* pose, int32_t* anchorId)
{
    if (!o || o->type != VU_ANCHOR || !pose || !anchorId) return VU_FAILED;
    int32_t id = o->engine->nextObserverId++; /* one id space for observers and anchors */
    if (!vuDriverCreateAnchor(o->engine, id, pose)) return VU_FAILED;
    *anchorId = id;
    vuListAdd(o->anchors, anchorId);
    return VU_SUCCESS;
}

VU_API VuResult vuAnchorObserverCreateAnchor(VuObserver* o, const VuMatrix44F* config, int32_t* anchorId)
{
    return addAnchor(o, config, anchorId);
}

typedef struct VuHitTest { VuMatrix44F pose; } VuHitTest;

VU_API VuResult vuAnchorObserverCreateAnchorWithHitTest(VuObserver* o, VuHitTest* const* config, int32_t* anchorId)
{
    return config && *config ? addAnchor(o, &(*config)->pose, anchorId) : VU_FAILED;
}

VU_API VuResult vuAnchorObserverDestroyAnchor(VuObserver* o, int32_t anchorId)
{
    for (int32_t i = 0; o && o->type == VU_ANCHOR && i < o->anchors->size; ++i)
        if (*(int32_t*)vuListAt(o->anchors, i) == anchorId)
        {
            vuDriverRemoveAnchor(o->engine, anchorId);
            vuListRemoveAt(o->anchors, i);
            return VU_SUCCESS;
        }
    return VU_FAILED;
}

VU_API VuResult vuAnchorObserverDestroyAnchors(VuObserver* o)
{
    if (!o || o->type != VU_ANCHOR) return VU_FAILED;
    for (int32_t i = 0; i < o->anchors->size; ++i) vuDriverRemoveAnchor(o->engine, *(int32_t*)vuListAt(o->anchors, i));
    o->anchors->size = 0;
    return VU_SUCCESS;
}

VU_API VuResult vuAnchorObserverGetAnchors(const VuObserver* o, VuList* list)
{
    if (!o || o->type != VU_ANCHOR || !list) return VU_FAILED;
    vuListClear(list);
    for (int32_t i = 0; i < o->anchors->size; ++i) vuListAdd(list, vuListAt(o->anchors, i));
    return VU_SUCCESS;
}

typedef struct { VuVector2F point; const void* frame; int32_t hint; float deviceHeight; } VuHitTestConfig;

/* A hit test meets the planes the tracker found in the frame; the stand-in finds none. */
VU_API VuResult vuAnchorObserverHitTest(VuObserver* o, const VuHitTestConfig* config, VuList* list)
{
    if (!o || o->type != VU_ANCHOR || !config || !list) return VU_FAILED;
    vuListClear(list);
    return VU_SUCCESS;
}

VU_API VuResult vuHitTestGetPose(const VuHitTest* hitTest, VuMatrix44F* pose)
{
    if (!hitTest || !pose) return VU_FAILED;
    *pose = hitTest->pose;
    return VU_SUCCESS;
}

VU_LIST_FUNCTIONS(AnchorList, int32_t)
typedef VuHitTest* VuHitTestHandle;
VU_LIST_FUNCTIONS(HitTestList, VuHitTestHandle)

/* ---- Barcodes ---- */

VU_API VuResult vuBarcodeTypeSetCreate(VuList** set) { return (set && (*set = vuListNew(sizeof(int32_t)))) ? VU_SUCCESS : VU_FAILED; }
VU_API VuResult vuBarcodeTypeSetDestroy(VuList* set) { if (!set) return VU_FAILED; vuListFree(set); return VU_SUCCESS; }

VU_API VuBool vuBarcodeTypeSetHasElement(const VuList* set, int32_t type)
{
    for (int32_t i = 0; set && i < set->size; ++i)
        if (*(int32_t*)vuListAt(set, i) == type) return VU_TRUE;
    return VU_FALSE;
}

/* VuBarcodeType runs from UPCA (1) to MICROQRCODE (14). */
VU_API VuResult vuBarcodeTypeSetAddElement(VuList* set, int32_t type)
{
    if (!set || type < 1 || type > 14) return VU_FAILED;
    if (!vuBarcodeTypeSetHasElement(set, type)) vuListAdd(set, &type);
    return VU_SUCCESS;
}

typedef struct { const VuList* observedTypes; int32_t detectionMode; VuBool activate; } VuBarcodeConfig;

VU_API VuResult vuEngineCreateBarcodeObserver(VuEngine* engine, VuObserver** observer, const VuBarcodeConfig* config, int32_t* error)
{
    enum { INTERNAL = 1, OBSERVED_TYPES_EMPTY };
    if (!engine || !config || config->detectionMode < 1 || config->detectionMode > 2) return finishCreate(NULL, observer, error, INTERNAL);
    if (!config->observedTypes || config->observedTypes->size == 0) return finishCreate(NULL, observer, error, OBSERVED_TYPES_EMPTY);
    VuObserver* o = vuObserverNew(engine, VU_BARCODE, config->activate);
    o->barcodeTypes = vuListNew(sizeof(int32_t));
    for (int32_t i = 0; i < config->observedTypes->size; ++i) vuListAdd(o->barcodeTypes, vuListAt(config->observedTypes, i));
    o->detectionMode = config->detectionMode;
    return finishCreate(o, observer, error, 0);
}

VU_OBSERVER_GET(vuBarcodeObserverGetDetectionMode, VU_BARCODE, int32_t, o->detectionMode)

VU_API VuResult vuBarcodeObserverGetObservedTypes(const VuObserver* o, VuList* set)
{
    if (!o || o->type != VU_BARCODE || !set) return VU_FAILED;
    vuListClear(set);
    for (int32_t i = 0; i < o->barcodeTypes->size; ++i) vuListAdd(set, vuListAt(o->barcodeTypes, i));
    return VU_SUCCESS;
}

/* ---- Cloud image targets ---- */

typedef struct { const char* userAuth; const char* secretAuth; VuBool activate; } VuCloudImageTargetConfig;

/* The recognition service can't be had: credentials are taken as they come, empty ones refused. */
VU_API VuResult vuEngineCreateCloudImageTargetObserver(VuEngine* engine, VuObserver** observer, const VuCloudImageTargetConfig* config,
                                                       int32_t* error)
{
    enum { INTERNAL = 1, SERVICE_MISSING_AUTHENTICATION = 4 };
    if (!engine || !config) return finishCreate(NULL, observer, error, INTERNAL);
    if (!config->userAuth || !*config->userAuth || !config->secretAuth || !*config->secretAuth)
        return finishCreate(NULL, observer, error, SERVICE_MISSING_AUTHENTICATION);
    return finishCreate(vuObserverNew(engine, VU_CLOUD_IMAGE_TARGET, config->activate), observer, error, 0);
}

/* A query finds nothing, since the stand-in sees nothing: no request is ever pending, and the
 * handlers, which would hear of results and query errors, are never called. */
VU_API VuBool vuCloudImageTargetObserverIsRequesting(const VuObserver* o) { (void)o; return VU_FALSE; }

VU_API VuResult vuCloudImageTargetObserverRegisterHandlers(VuObserver* o, void (*observationsHandler)(const VuList*, void*),
                                                          void (*queryErrorHandler)(int32_t, void*), void* clientData)
{
    (void)observationsHandler; (void)queryErrorHandler; (void)clientData;
    return o && o->type == VU_CLOUD_IMAGE_TARGET ? VU_SUCCESS : VU_FAILED;
}
