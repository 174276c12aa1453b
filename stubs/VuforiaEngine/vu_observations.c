/*
 * Stand-in for the native engine library: what observations tell.
 *
 * An observation tells the values its observer had when the state was taken. Nothing is seen, so
 * every status info is NOT_OBSERVED (2 in each kind's enum) but that of a device pose or anchor a
 * driver reports (NORMAL), a virtual button is NOT_OBSERVED, a validation has no valid pose and a
 * mesh has no blocks. VuMark instances, barcodes and cloud results come only from what a camera
 * recognizes: the stand-in makes no such observations, and their infos can't be had. The light
 * estimate is that of the state's camera frame. Strings point into the state and live as long as it.
 */
#include <string.h>
#include "vu_engine.h"

/* Status info of an observation of one type. */
#define VU_OBSERVATION_STATUS(Fn, TYPE)                                                             \
    VU_API VuResult Fn(const VuObservation* observation, int32_t* statusInfo)                       \
    {                                                                                               \
        if (!observation || !statusInfo || observation->type != (TYPE)) return VU_FAILED;           \
        *statusInfo = observation->statusInfo;                                                      \
        return VU_SUCCESS;                                                                          \
    }

VU_OBSERVATION_STATUS(vuImageTargetObservationGetStatusInfo, VU_IMAGE_TARGET)
VU_OBSERVATION_STATUS(vuCylinderTargetObservationGetStatusInfo, VU_CYLINDER_TARGET)
VU_OBSERVATION_STATUS(vuMultiTargetObservationGetStatusInfo, VU_MULTI_TARGET)
VU_OBSERVATION_STATUS(vuModelTargetObservationGetStatusInfo, VU_MODEL_TARGET)
VU_OBSERVATION_STATUS(vuAreaTargetObservationGetStatusInfo, VU_AREA_TARGET)
VU_OBSERVATION_STATUS(vuValidationAreaObservationGetStatusInfo, VU_VALIDATION_AREA)
VU_OBSERVATION_STATUS(vuDevicePoseObservationGetStatusInfo, VU_DEVICE_POSE)
VU_OBSERVATION_STATUS(vuAnchorObservationGetStatusInfo, VU_ANCHOR)
VU_OBSERVATION_STATUS(vuMeshObservationGetStatusInfo, VU_MESH)
VU_OBSERVATION_STATUS(vuVuMarkObservationGetStatusInfo, VU_VUMARK)

/* Begins an info getter: `t` is the observer as the state saw it. */
#define VU_INFO_BEGIN(TYPE)                                                                         \
    if (!observation || !info || observation->type != (TYPE)) return VU_FAILED;                     \
    const VuObserver* t = &observation->target;

typedef struct { const char* uniqueId; const char* name; VuVector2F size; VuAABB bbox; VuMatrix44F poseOffset; } VuImageTargetInfo;

VU_API VuResult vuImageTargetObservationGetTargetInfo(const VuObservation* observation, VuImageTargetInfo* info)
{
    VU_INFO_BEGIN(VU_IMAGE_TARGET)
    *info = (VuImageTargetInfo){ t->uniqueId, t->name, { t->size.x, t->size.y }, t->bbox, t->poseOffset };
    return VU_SUCCESS;
}

typedef struct
{
    const char* uniqueId;
    const char* name;
    float sideLength, topDiameter, bottomDiameter;
    VuAABB bbox;
    VuMatrix44F poseOffset;
} VuCylinderTargetInfo;

VU_API VuResult vuCylinderTargetObservationGetTargetInfo(const VuObservation* observation, VuCylinderTargetInfo* info)
{
    VU_INFO_BEGIN(VU_CYLINDER_TARGET)
    *info = (VuCylinderTargetInfo){ t->uniqueId, t->name, t->size.x, t->size.y, t->size.z, t->bbox, t->poseOffset };
    return VU_SUCCESS;
}

typedef struct { const char* uniqueId; const char* name; VuVector3F size; VuAABB bbox; VuMatrix44F poseOffset; } VuMultiTargetInfo;

VU_API VuResult vuMultiTargetObservationGetTargetInfo(const VuObservation* observation, VuMultiTargetInfo* info)
{
    VU_INFO_BEGIN(VU_MULTI_TARGET)
    *info = (VuMultiTargetInfo){ t->uniqueId, t->name, t->size, t->bbox, t->poseOffset };
    return VU_SUCCESS;
}

typedef struct
{
    const char* uniqueId;
    const char* name;
    VuVector3F size;
    VuAABB bbox;
    const char* activeGuideViewName;
    VuMatrix44F poseOffset;
} VuModelTargetInfo;

VU_API VuResult vuModelTargetObservationGetTargetInfo(const VuObservation* observation, VuModelTargetInfo* info)
{
    VU_INFO_BEGIN(VU_MODEL_TARGET)
    *info = (VuModelTargetInfo){ t->uniqueId, t->name, t->size, t->bbox, t->activeGuideView, t->poseOffset };
    return VU_SUCCESS;
}

VU_API VuResult vuModelTargetObservationGetStateInfo(const VuObservation* observation, const char** info)
{
    VU_INFO_BEGIN(VU_MODEL_TARGET)
    *info = t->activeState;
    return VU_SUCCESS;
}

typedef struct
{
    const char* uniqueId;
    const char* name;
    VuVector3F size;
    VuAABB bbox;
    VuBool requiresExternalPositions;
    VuMatrix44F poseOffset;
} VuAreaTargetInfo;

VU_API VuResult vuAreaTargetObservationGetTargetInfo(const VuObservation* observation, VuAreaTargetInfo* info)
{
    VU_INFO_BEGIN(VU_AREA_TARGET)
    *info = (VuAreaTargetInfo){ t->uniqueId, t->name, t->size, t->bbox, t->requiresExternalPositions, t->poseOffset };
    return VU_SUCCESS;
}

typedef struct { const char* uniqueId; const char* name; VuVector3F size; VuMatrix44F poseOffset; } VuValidationAreaInfo;

VU_API VuResult vuValidationAreaObservationGetAreaInfo(const VuObservation* observation, VuValidationAreaInfo* info)
{
    VU_INFO_BEGIN(VU_VALIDATION_AREA)
    *info = (VuValidationAreaInfo){ t->uniqueId, t->name, t->size, t->poseOffset };
    return VU_SUCCESS;
}

typedef struct
{
    int32_t status;
    const char* label;
    float confidence;
    VuVector3F recommendedViewerDirection;
    float recommendedViewerAngle, recommendedViewerDistance;
    int64_t timestamp;
    int32_t numVertices;
    const VuVector2F* vertices;
} VuValidationInfo;

/* Without a pose nothing is validated: NO_VALID_POSE (2), no label, no outline. */
VU_API VuResult vuValidationAreaObservationGetValidationInfo(const VuObservation* observation, VuValidationInfo* info)
{
    VU_INFO_BEGIN(VU_VALIDATION_AREA)
    (void)t;
    memset(info, 0, sizeof(*info));
    info->status = 2;
    info->label = "";
    return VU_SUCCESS;
}

VU_API VuResult vuAnchorObservationGetInfo(const VuObservation* observation, int32_t* info)
{
    VU_INFO_BEGIN(VU_ANCHOR)
    (void)t;
    *info = observation->anchorId;
    return VU_SUCCESS;
}

VU_API VuResult vuVirtualButtonObservationGetInfo(const VuObservation* observation, int32_t* info)
{
    VU_INFO_BEGIN(VU_VIRTUAL_BUTTON)
    (void)t;
    *info = 3; /* VuVirtualButtonState NOT_OBSERVED */
    return VU_SUCCESS;
}

/* ---- Meshes: no blocks ---- */

static const VuList sNoBlocks = { 0, 0, 0, NULL, NULL, 0 };

VU_API VuResult vuMeshObservationGetInfo(const VuObservation* observation, const VuList** info)
{
    VU_INFO_BEGIN(VU_MESH)
    (void)t;
    *info = &sNoBlocks;
    return VU_SUCCESS;
}

typedef struct { int32_t id, version; const void* mesh; VuMatrix44F transform; VuAABB bbox; } VuMeshObservationBlock;

VU_API VuResult vuMeshObservationBlockListGetSize(const VuList* list, int32_t* size)
{
    if (!list || !size) return VU_FAILED;
    *size = list->size;
    return VU_SUCCESS;
}

VU_API VuResult vuMeshObservationBlockListGetElement(const VuList* list, int32_t element, VuMeshObservationBlock* block)
{
    if (!list || !block || element < 0 || element >= list->size) return VU_FAILED;
    *block = *(const VuMeshObservationBlock*)vuListAt(list, element);
    return VU_SUCCESS;
}

/* ---- VuMarks: the template is known, an instance never seen ---- */

typedef struct
{
    const char* uniqueId;
    const char* name;
    const char* userData;
    VuVector2F size;
    VuAABB bbox;
    VuVector2F origin;
    VuMatrix44F poseOffset;
} VuVuMarkTemplateInfo;

VU_API VuResult vuVuMarkObservationGetTemplateInfo(const VuObservation* observation, VuVuMarkTemplateInfo* info)
{
    VU_INFO_BEGIN(VU_VUMARK)
    *info = (VuVuMarkTemplateInfo){ t->uniqueId, t->name, t->userData, { t->size.x, t->size.y }, t->bbox, t->origin, t->poseOffset };
    return VU_SUCCESS;
}

/* Instance values (runtime id, instance id, image) and the infos of barcode and cloud
 * observations come from what a camera recognizes. */
#define VU_UNSEEN(Fn)                                                                               \
    VU_API VuResult Fn(const VuObservation* observation, void* info)                                \
    {                                                                                               \
        (void)observation; (void)info;                                                              \
        return VU_FAILED;                                                                           \
    }
VU_UNSEEN(vuVuMarkObservationGetInfo)
VU_UNSEEN(vuVuMarkObservationGetInstanceInfo)
VU_UNSEEN(vuVuMarkObservationGetInstanceImage)
VU_UNSEEN(vuBarcodeObservationGetInfo)
VU_UNSEEN(vuBarcodeObservationGetInstanceInfo)
VU_UNSEEN(vuCloudImageTargetObservationGetTargetInfo)

VU_API VuResult vuIlluminationObservationGetInfo(const VuObservation* observation, VuIlluminationInfo* info)
{
    if (!observation || !info || observation->type != VU_ILLUMINATION || !observation->frame) return VU_FAILED;
    *info = observation->frame->illumination;
    return VU_SUCCESS;
}
