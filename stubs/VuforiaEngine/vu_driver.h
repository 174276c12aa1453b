/*
 * Stand-in for the native engine library: how it runs a driver library, the stand-in's own plain
 * interface between the engine stand-in and the driver stand-ins (stubs/UnityDriver,
 * stubs/FileDriver).
 *
 * A config set's driver config names a driver library; the engine loads it and calls its
 * VU_DRIVER_CREATE_NAME function with the config's user data. The driver fills in the functions
 * through which the engine takes its camera frames and, where the driver keeps anchors, creates,
 * removes and follows them. Frames and poses have the layout of the program's CameraImage and
 * DevicePose (003_Vuforia/src/Internal/VuforiaDriver), which the Unity driver is handed as they are.
 */
#ifndef VU_DRIVER_H
#define VU_DRIVER_H

#include <stdint.h>

/* Pixel formats of a driver's frames (the program's DriverPixelFormat). */
enum { VU_DRIVER_YUYV = 1, VU_DRIVER_NV12, VU_DRIVER_NV21, VU_DRIVER_RGB888, VU_DRIVER_RGBA8888 };

#pragma pack(push, 1)
/* One camera frame: rows top-down, packed; zero focal lengths leave the lens to the engine. */
typedef struct
{
    const void* buffer;
    int32_t width, height, format, bufferSize;
    int64_t timestamp; /* nanoseconds */
    float focalLength[2], principalPoint[2], distortion[8];
} VuDriverCameraImage;

/* A world-to-camera (or world-to-anchor) transform in the driver's axes: rotation row by row. */
typedef struct
{
    uint64_t timestamp;
    float translation[3], rotation[9];
    int32_t reason, coordinateSystem, validity;
} VuDriverPose;
#pragma pack(pop)

typedef struct
{
    /* The camera mode the driver delivers: size, frames a second and VU_DRIVER_* format. */
    int32_t (*getCameraMode)(void* driver, int32_t* width, int32_t* height, float* fps);
    /* The frame that arrived since the last call, and the pose that came with it (*hasPose);
     * 0 when none did. The pixels stay the driver's until its next frame. */
    int32_t (*takeFrame)(void* driver, VuDriverCameraImage* image, VuDriverPose* pose, int32_t* hasPose);
    /* Anchors, NULL where the driver keeps none: creation gives the driver's id, or -1. */
    int32_t (*createAnchor)(void* driver, const VuDriverPose* pose);
    int32_t (*removeAnchor)(void* driver, int32_t anchorId);
    int32_t (*getAnchorPose)(void* driver, int32_t anchorId, VuDriverPose* pose);
    void (*destroy)(void* driver);
} VuDriverFunctions;

/* Starts a driver with the driver config's user data; NULL when it can't start. */
typedef void* (*VuDriverCreateFunction)(void* userData, VuDriverFunctions* functions);
#define VU_DRIVER_CREATE_NAME "vuDriverCreate"

#endif
