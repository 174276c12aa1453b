/*
 * Stand-in for the native engine library: the types shared by its vu* functions.
 *
 * The engine sees nothing: it has no camera of its own, no tracker and no licence server. It keeps
 * what it is given (configs, observers, controller settings), hands it back, and reports every
 * observer's target without a pose; camera frames, device poses and anchor poses come only from a
 * driver (vu_frames.c). Structs marked "as the wrapper" have the layout of the C# Internal structs
 * of 002_Vuforia/src (x64, Sequential). Every VuResult/VuBool returned is exactly 0 or 1.
 */
#ifndef VU_ENGINE_H
#define VU_ENGINE_H

#include <pthread.h>
#include <stdint.h>
#include <stddef.h>
#include "cs_gltf.h" /* VuImage, shared with the glTF reader */

#define VU_API __attribute__((visibility("default")))
#define VU_HIDDEN __attribute__((visibility("hidden"))) /* shared between the stand-in's files only */

typedef int32_t VuResult;
typedef int32_t VuBool;
#define VU_FAILED 0
#define VU_SUCCESS 1
#define VU_FALSE 0
#define VU_TRUE 1

/* ---- Plain math types, as the wrapper ---- */
typedef struct { float x, y; } VuVector2F;
typedef struct { float x, y, z; } VuVector3F;
typedef struct { float x, y, z, w; } VuVector4F;
typedef struct { int32_t x, y; } VuVector2I;
typedef struct { int32_t x, y, z, w; } VuVector4I;
typedef struct { float m[16]; } VuMatrix44F;
typedef struct { VuVector3F center, extent; } VuAABB;
typedef struct { VuVector2F topLeftCorner, bottomRightCorner; } VuRectangle;
typedef struct { int32_t poseStatus; VuMatrix44F pose; } VuPoseInfo;

VU_HIDDEN extern const VuMatrix44F vuIdentity;

/* VuObserverType (mirrored one for one by VuObservationType). */
enum
{
    VU_IMAGE_TARGET = 1, VU_CYLINDER_TARGET, VU_MULTI_TARGET, VU_VUMARK, VU_MODEL_TARGET = 6, VU_AREA_TARGET,
    VU_DEVICE_POSE, VU_ANCHOR, VU_CLOUD_IMAGE_TARGET, VU_ILLUMINATION, VU_VIRTUAL_BUTTON = 13, VU_VALIDATION_AREA, VU_MESH, VU_BARCODE
};
#define VU_NO_POSE 1

/* ---- Generic list: every vu*List* family is one of these ---- */
typedef struct VuList
{
    int32_t size, cap, elemSize;
    char* data;
    char** strings; /* strings owned by the list (names its elements point at) */
    int32_t nStrings;
} VuList;

VU_HIDDEN VuList* vuListNew(int32_t elemSize);
VU_HIDDEN void vuListAdd(VuList* list, const void* elem);
VU_HIDDEN void vuListRemoveAt(VuList* list, int32_t index);
VU_HIDDEN void vuListClear(VuList* list);
VU_HIDDEN void vuListFree(VuList* list);
VU_HIDDEN const char* vuListKeep(VuList* list, const char* text);
VU_HIDDEN void* vuListAt(const VuList* list, int32_t index);

/* Create/GetSize/GetElement/Destroy of a list family whose elements are T. */
#define VU_LIST_FUNCTIONS(Name, T)                                                                          \
    VU_API VuResult vu##Name##Create(VuList** list)                                                         \
    {                                                                                                       \
        if (!list) return VU_FAILED;                                                                        \
        *list = vuListNew((int32_t)sizeof(T));                                                              \
        return VU_SUCCESS;                                                                                  \
    }                                                                                                       \
    VU_API VuResult vu##Name##GetSize(const VuList* list, int32_t* size)                                    \
    {                                                                                                       \
        if (!list || !size) return VU_FAILED;                                                               \
        *size = list->size;                                                                                 \
        return VU_SUCCESS;                                                                                  \
    }                                                                                                       \
    VU_API VuResult vu##Name##GetElement(const VuList* list, int32_t element, T* value)                     \
    {                                                                                                       \
        if (!list || !value || element < 0 || element >= list->size) return VU_FAILED;                     \
        *value = *(T*)vuListAt(list, element);                                                              \
        return VU_SUCCESS;                                                                                  \
    }                                                                                                       \
    VU_API VuResult vu##Name##Destroy(VuList* list)                                                         \
    {                                                                                                       \
        if (!list) return VU_FAILED;                                                                        \
        vuListFree(list);                                                                                   \
        return VU_SUCCESS;                                                                                  \
    }

/* ---- Device databases (vu_database.c) ---- */
#define VU_NAME_MAX 256
#define VU_DB_MAX_VALUES 4
#define VU_DB_MAX_WORDS 8

typedef struct VuDatabaseTarget
{
    int32_t type;                  /* VuObserverType of the Kind column */
    char name[VU_NAME_MAX];
    float values[VU_DB_MAX_VALUES];
    int32_t nValues;
    char words[VU_DB_MAX_WORDS][VU_NAME_MAX]; /* trailing words after the sizes */
    int32_t nWords;
} VuDatabaseTarget;

enum { VU_DB_FOUND = 0, VU_DB_LOAD_ERROR = -1, VU_DB_NOT_FOUND = -2, VU_DB_NO_NAME = -3 };

/* Looks up the target `name` of kind `type` in the database file at `path`, or (path NULL) in text. */
VU_HIDDEN int vuDatabaseFind(const char* path, const char* text, size_t length, int32_t type, const char* name,
                   VuDatabaseTarget* target);
/* Reads every target of the file (or of the text); returns the count, or VU_DB_LOAD_ERROR. */
VU_HIDDEN int vuDatabaseRead(const char* path, void (*visit)(const VuDatabaseTarget*, void*), void* context);
VU_HIDDEN int vuDatabaseParse(const char* text, size_t length, void (*visit)(const VuDatabaseTarget*, void*), void* context);
/* A stable id for a target: a hash of its kind and name, as hex text (32 chars). */
VU_HIDDEN void vuMakeUniqueId(int32_t type, const char* name, char* out);

/* ---- Observers ---- */
struct VuEngine;

typedef struct VuObserver
{
    struct VuEngine* engine;
    int32_t id, type;
    VuBool activated;
    char name[VU_NAME_MAX];     /* target, template or area name */
    char uniqueId[40];
    char userData[VU_NAME_MAX]; /* VuMark template user data */
    VuVector3F size;            /* image/VuMark: x,y; cylinder: side length, top, bottom; others: x,y,z */
    VuAABB bbox;
    VuVector3F baseSize;        /* size and box in the database: scales are relative to them */
    VuAABB baseBox;
    VuMatrix44F poseOffset;
    VuVector2F origin;
    VuRectangle area;           /* virtual button area */
    int32_t trackingOptimization, motionHint, trackingMode, sensitivity, detectionMode;
    VuBool staticMode, requiresExternalPositions, runtimeAppearance;
    int32_t associatedId;       /* associated/source observer id, 0 when none */
    void* capture;              /* area target capture behind a capture mesh observer */
    VuList* guideViews;         /* VuGuideView* (model target) */
    VuList* states;             /* VuModelTargetState* (model target) */
    char activeGuideView[VU_NAME_MAX], activeState[VU_NAME_MAX];
    VuList* anchors;            /* int32_t anchor ids (anchor observer) */
    VuList* barcodeTypes;       /* int32_t (barcode observer) */
    VuList* labels;             /* VuValidationAreaLabel* (validation area) */
} VuObserver;

/* Creates an observer of `type` of the engine, activated as asked; it joins the engine's list once created. */
VU_HIDDEN VuObserver* vuObserverNew(struct VuEngine* engine, int32_t type, VuBool activate);
/* Copies a database entry's name, size and box into the observer. */
VU_HIDDEN void vuObserverSetTarget(VuObserver* observer, const VuDatabaseTarget* target);
VU_HIDDEN VuObserver* vuEngineFindObserver(struct VuEngine* engine, int32_t id);
VU_HIDDEN void vuObserverFree(VuObserver* observer);

/* ---- Observations and states ---- */
typedef struct VuObservation
{
    int32_t type, observerId, anchorId;
    VuPoseInfo poseInfo;
    int32_t statusInfo;
    const struct VuFrame* frame; /* the state's camera frame, or NULL */
    VuObserver target; /* the observer's values when the state was taken (lists not owned) */
} VuObservation;

/* ---- Camera frames (vu_frames.c) ---- */
typedef struct
{
    VuVector2F size, focalLength, principalPoint;
    int32_t distortionMode;
    float distortionParameters[8];
} VuCameraIntrinsics;

/* As the wrapper's VuRenderState.Internal. */
typedef struct
{
    VuVector4I viewport;
    VuMatrix44F vbProjectionMatrix;
    void* vbMesh;
    VuMatrix44F viewMatrix, projectionMatrix;
} VuRenderState;

typedef struct { float ambientIntensity, ambientColorTemperature, intensityCorrection; VuVector4F colorCorrection; } VuIlluminationInfo;

/* A frame a driver delivered: its images (VuImage*, owned), intrinsics, the light estimated from
 * its pixels and the device pose posted with it. Held by the engine and by each state holding it. */
typedef struct VuFrame
{
    int32_t references;
    VuList* images;
    VuCameraIntrinsics intrinsics;
    VuIlluminationInfo illumination;
    VuBool hasPose;
    VuMatrix44F pose;
} VuFrame;

typedef struct VuState
{
    int32_t count;
    VuObservation* observations;
    VuFrame* frame;
    VuRenderState renderState;
} VuState;

struct VuDriverRun;
/* Loads the named driver library and starts it with the user data: 0, or the creation error. */
VU_HIDDEN int32_t vuDriverStart(struct VuEngine* engine, const char* name, void* userData);
VU_HIDDEN void vuDriverStop(struct VuEngine* engine);
/* The latest frame (with a reference for the caller), taking a new one from the driver; NULL
 * before the first. */
VU_HIDDEN VuFrame* vuDriverAcquireFrame(struct VuEngine* engine);
VU_HIDDEN void vuFrameRelease(VuFrame* frame);
/* The inverse of a rotation and translation. */
VU_HIDDEN VuMatrix44F vuInverseRigid(const VuMatrix44F* pose);
/* Anchors while a driver runs: whether the anchor was made, and its pose while it is tracked. */
VU_HIDDEN VuBool vuDriverCreateAnchor(struct VuEngine* engine, int32_t anchorId, const VuMatrix44F* pose);
VU_HIDDEN void vuDriverRemoveAnchor(struct VuEngine* engine, int32_t anchorId);
VU_HIDDEN VuBool vuDriverGetAnchorPose(struct VuEngine* engine, int32_t anchorId, VuMatrix44F* pose);

/* ---- Config set ---- */
/* What the stand-in uses of the configs it collects. */
typedef struct VuEngineConfigSet
{
    VuBool hasLicense, hasLicenseKey; /* a licence config, with a key that is not empty */
    VuBool usePlatformFusionProvider;
    VuBool noObservationsWhileNotTracking;
    char driverName[1024]; /* the driver config's library, empty when none */
    void* driverUserData;
} VuEngineConfigSet;

/* ---- Controllers (vu_controllers.c) ---- */
typedef struct VuControllers VuControllers;
VU_HIDDEN VuControllers* vuControllersNew(struct VuEngine* engine);
VU_HIDDEN void vuControllersFree(VuControllers* controllers);
/* The camera of a driver: its mode becomes the active video mode. */
VU_HIDDEN void vuControllersSetDriverMode(VuControllers* controllers, int32_t width, int32_t height, float fps, int32_t format);
VU_HIDDEN const VuList* vuControllersImageFormats(const VuControllers* controllers); /* int32_t */
/* The render state of a frame with these intrinsics, for the view set on the render controller. */
VU_HIDDEN void vuControllersGetRenderState(const VuControllers* controllers, const VuCameraIntrinsics* intrinsics,
                                           VuRenderState* renderState);

/* ---- Engine ---- */
typedef struct VuEngine
{
    VuEngineConfigSet config;
    VuBool running;
    _Atomic int32_t nextObserverId; /* observers may be created on another thread than the states'
                                      * (the program's observer creation thread) */
    pthread_mutex_t observersLock;  /* guards `observers` */
    int32_t maxTrackedImages;
    VuBool modelTargetRecoWhileExtendedTracked;
    VuList* observers; /* VuObserver* */
    VuControllers* controllers;
    struct VuDriverRun* driver; /* the driver of the config set, NULL when none */
} VuEngine;

VU_HIDDEN char* vuCopyText(char* out, size_t size, const char* text);
#define VU_COPY(field, text) vuCopyText((field), sizeof(field), (text))

#endif
