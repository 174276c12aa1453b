/*
 * Translates values between the Vu-prefixed wrapper types and the types that behaviours and
 * observers expose, and fills a Unity Mesh from a VuMesh. Most methods are a switch that pairs
 * each listed member with its counterpart and throws ArgumentOutOfRangeException for any other
 * value, so an enum member added on one side fails loudly here until a case is added. A few build
 * a struct by copying fields and reuse the enum converters for nested values, and the two
 * recording methods rebuild a bit set one flag at a time. All members are static and keep no
 * state; only ConstructFromVuMesh needs its steps in a set order, applied to the Mesh it is given.
 */
namespace Vuforia.Utility.ExtensionMethods
{
	using System;
	using System.Runtime.InteropServices;
	using UnityEngine;
	using UnityEngine.Rendering;
	using Vuforia.Internal.Core;
	using Vuforia.Internal.Utility.ExtensionMethods;

	/// <summary>
	/// Holds only extension methods, so callers write value.ToX() on either side of the conversion.
	/// Several overloads share a name, such as ToStatusInfo, and the compiler picks one by the
	/// receiver's type.
	/// </summary>
	internal static class WrapperExtensionMethods
	{
		/// <summary>
		/// Maps the three anchor statuses by name. An integer outside these members, cast to the
		/// enum, reaches the default branch and throws instead of producing a StatusInfo.
		/// </summary>
		public static StatusInfo ToStatusInfo(this VuAnchorObservationStatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case VuAnchorObservationStatusInfo.NORMAL:
					return StatusInfo.NORMAL;

				case VuAnchorObservationStatusInfo.NOT_OBSERVED:
					return StatusInfo.NOT_OBSERVED;

				case VuAnchorObservationStatusInfo.RELOCALIZING:
					return StatusInfo.RELOCALIZING;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Narrows the shared StatusInfo to the anchor enum, which is only given NORMAL,
		/// NOT_OBSERVED and RELOCALIZING here. For example, StatusInfo.EXCESSIVE_MOTION, which the
		/// device pose converter accepts, throws ArgumentOutOfRangeException here rather than being
		/// coerced to a nearby value.
		/// </summary>
		public static VuAnchorObservationStatusInfo ToVuAnchorObservationStatusInfo(this StatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case StatusInfo.NORMAL:
					return VuAnchorObservationStatusInfo.NORMAL;

				case StatusInfo.NOT_OBSERVED:
					return VuAnchorObservationStatusInfo.NOT_OBSERVED;

				case StatusInfo.RELOCALIZING:
					return VuAnchorObservationStatusInfo.RELOCALIZING;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Area target statuses map by name onto the same three StatusInfo members as anchors. Any
		/// other value throws.
		/// </summary>
		public static StatusInfo ToStatusInfo(this VuAreaTargetObservationStatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case VuAreaTargetObservationStatusInfo.NORMAL:
					return StatusInfo.NORMAL;

				case VuAreaTargetObservationStatusInfo.NOT_OBSERVED:
					return StatusInfo.NOT_OBSERVED;

				case VuAreaTargetObservationStatusInfo.RELOCALIZING:
					return StatusInfo.RELOCALIZING;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Inverse of the area target mapping. Only NORMAL, NOT_OBSERVED and RELOCALIZING convert;
		/// a StatusInfo such as INITIALIZING or WRONG_SCALE throws.
		/// </summary>
		public static VuAreaTargetObservationStatusInfo ToVuAreaTargetObservationStatusInfo(this StatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case StatusInfo.NORMAL:
					return VuAreaTargetObservationStatusInfo.NORMAL;

				case StatusInfo.NOT_OBSERVED:
					return VuAreaTargetObservationStatusInfo.NOT_OBSERVED;

				case StatusInfo.RELOCALIZING:
					return VuAreaTargetObservationStatusInfo.RELOCALIZING;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Cylinder targets use the same three-member mapping as anchors and area targets, with the
		/// same throwing default.
		/// </summary>
		public static StatusInfo ToStatusInfo(this VuCylinderTargetObservationStatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case VuCylinderTargetObservationStatusInfo.NORMAL:
					return StatusInfo.NORMAL;

				case VuCylinderTargetObservationStatusInfo.NOT_OBSERVED:
					return StatusInfo.NOT_OBSERVED;

				case VuCylinderTargetObservationStatusInfo.RELOCALIZING:
					return StatusInfo.RELOCALIZING;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Reverse cylinder mapping. StatusInfo values outside the three listed members throw, so a
		/// caller must not pass a status produced by another target type without checking it first.
		/// </summary>
		public static VuCylinderTargetObservationStatusInfo ToVuCylinderTargetObservationStatusInfo(this StatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case StatusInfo.NORMAL:
					return VuCylinderTargetObservationStatusInfo.NORMAL;

				case StatusInfo.NOT_OBSERVED:
					return VuCylinderTargetObservationStatusInfo.NOT_OBSERVED;

				case StatusInfo.RELOCALIZING:
					return VuCylinderTargetObservationStatusInfo.RELOCALIZING;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Device pose status has the widest mapping among the observation-status converters here,
		/// with eight members. Each maps to the StatusInfo member of the same name; anything else
		/// throws.
		/// </summary>
		public static StatusInfo ToStatusInfo(this VuDevicePoseObservationStatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case VuDevicePoseObservationStatusInfo.NORMAL:
					return StatusInfo.NORMAL;

				case VuDevicePoseObservationStatusInfo.NOT_OBSERVED:
					return StatusInfo.NOT_OBSERVED;

				case VuDevicePoseObservationStatusInfo.UNKNOWN:
					return StatusInfo.UNKNOWN;

				case VuDevicePoseObservationStatusInfo.INITIALIZING:
					return StatusInfo.INITIALIZING;

				case VuDevicePoseObservationStatusInfo.RELOCALIZING:
					return StatusInfo.RELOCALIZING;

				case VuDevicePoseObservationStatusInfo.EXCESSIVE_MOTION:
					return StatusInfo.EXCESSIVE_MOTION;

				case VuDevicePoseObservationStatusInfo.INSUFFICIENT_LIGHT:
					return StatusInfo.INSUFFICIENT_LIGHT;

				case VuDevicePoseObservationStatusInfo.INSUFFICIENT_FEATURES:
					return StatusInfo.INSUFFICIENT_FEATURES;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Reverse of the device pose mapping. The model target values RECOMMENDING_GUIDANCE and
		/// WRONG_SCALE are not listed and throw here, so StatusInfo is not interchangeable between
		/// pose and model target converters.
		/// </summary>
		public static VuDevicePoseObservationStatusInfo ToVuDevicePoseObservationStatusInfo(this StatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case StatusInfo.NORMAL:
					return VuDevicePoseObservationStatusInfo.NORMAL;

				case StatusInfo.NOT_OBSERVED:
					return VuDevicePoseObservationStatusInfo.NOT_OBSERVED;

				case StatusInfo.UNKNOWN:
					return VuDevicePoseObservationStatusInfo.UNKNOWN;

				case StatusInfo.INITIALIZING:
					return VuDevicePoseObservationStatusInfo.INITIALIZING;

				case StatusInfo.RELOCALIZING:
					return VuDevicePoseObservationStatusInfo.RELOCALIZING;

				case StatusInfo.EXCESSIVE_MOTION:
					return VuDevicePoseObservationStatusInfo.EXCESSIVE_MOTION;

				case StatusInfo.INSUFFICIENT_LIGHT:
					return VuDevicePoseObservationStatusInfo.INSUFFICIENT_LIGHT;

				case StatusInfo.INSUFFICIENT_FEATURES:
					return VuDevicePoseObservationStatusInfo.INSUFFICIENT_FEATURES;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Image target statuses map by name onto NORMAL, NOT_OBSERVED and RELOCALIZING; other
		/// values throw.
		/// </summary>
		public static StatusInfo ToStatusInfo(this VuImageTargetObservationStatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case VuImageTargetObservationStatusInfo.NORMAL:
					return StatusInfo.NORMAL;

				case VuImageTargetObservationStatusInfo.NOT_OBSERVED:
					return StatusInfo.NOT_OBSERVED;

				case VuImageTargetObservationStatusInfo.RELOCALIZING:
					return StatusInfo.RELOCALIZING;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Reverse image target mapping. For example, StatusInfo.INITIALIZING has no image target
		/// counterpart in this switch and throws ArgumentOutOfRangeException.
		/// </summary>
		public static VuImageTargetObservationStatusInfo ToVuImageTargetObservationStatusInfo(this StatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case StatusInfo.NORMAL:
					return VuImageTargetObservationStatusInfo.NORMAL;

				case StatusInfo.NOT_OBSERVED:
					return VuImageTargetObservationStatusInfo.NOT_OBSERVED;

				case StatusInfo.RELOCALIZING:
					return VuImageTargetObservationStatusInfo.RELOCALIZING;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Converts the motion hint to the enum nested in DataSetTrackableBehaviour. STATIC,
		/// ADAPTIVE and DYNAMIC map by name; any other value throws.
		/// </summary>
		public static DataSetTrackableBehaviour.TargetMotionHint ToMotionHint(this VuMotionHint motionHint)
		{
			switch (motionHint)
			{
				case VuMotionHint.STATIC:
					return DataSetTrackableBehaviour.TargetMotionHint.STATIC;

				case VuMotionHint.ADAPTIVE:
					return DataSetTrackableBehaviour.TargetMotionHint.ADAPTIVE;

				case VuMotionHint.DYNAMIC:
					return DataSetTrackableBehaviour.TargetMotionHint.DYNAMIC;

				default:
					throw new ArgumentOutOfRangeException("motionHint", motionHint, null);
			}
		}

		/// <summary>
		/// Inverse of ToMotionHint. Together the two form a round trip for the three listed hints.
		/// </summary>
		public static VuMotionHint ToVuMotionHint(this DataSetTrackableBehaviour.TargetMotionHint motionHint)
		{
			switch (motionHint)
			{
				case DataSetTrackableBehaviour.TargetMotionHint.STATIC:
					return VuMotionHint.STATIC;

				case DataSetTrackableBehaviour.TargetMotionHint.ADAPTIVE:
					return VuMotionHint.ADAPTIVE;

				case DataSetTrackableBehaviour.TargetMotionHint.DYNAMIC:
					return VuMotionHint.DYNAMIC;

				default:
					throw new ArgumentOutOfRangeException("motionHint", motionHint, null);
			}
		}

		/// <summary>
		/// Maps the three model target tracking modes by name to the enum nested in
		/// ModelTargetBehaviour; unlisted values throw.
		/// </summary>
		public static ModelTargetBehaviour.ModelTargetTrackingMode ToModelTargetTrackingMode(this VuModelTargetTrackingMode trackingMode)
		{
			switch (trackingMode)
			{
				case VuModelTargetTrackingMode.DEFAULT:
					return ModelTargetBehaviour.ModelTargetTrackingMode.DEFAULT;

				case VuModelTargetTrackingMode.CAR:
					return ModelTargetBehaviour.ModelTargetTrackingMode.CAR;

				case VuModelTargetTrackingMode.SCAN:
					return ModelTargetBehaviour.ModelTargetTrackingMode.SCAN;

				default:
					throw new ArgumentOutOfRangeException("trackingMode", trackingMode, null);
			}
		}

		/// <summary>
		/// Inverse of ToModelTargetTrackingMode for DEFAULT, CAR and SCAN; unlisted values throw.
		/// </summary>
		public static VuModelTargetTrackingMode ToVuModelTargetTrackingMode(this ModelTargetBehaviour.ModelTargetTrackingMode trackingMode)
		{
			switch (trackingMode)
			{
				case ModelTargetBehaviour.ModelTargetTrackingMode.DEFAULT:
					return VuModelTargetTrackingMode.DEFAULT;

				case ModelTargetBehaviour.ModelTargetTrackingMode.CAR:
					return VuModelTargetTrackingMode.CAR;

				case ModelTargetBehaviour.ModelTargetTrackingMode.SCAN:
					return VuModelTargetTrackingMode.SCAN;

				default:
					throw new ArgumentOutOfRangeException("trackingMode", trackingMode, null);
			}
		}

		/// <summary>
		/// Maps the three tracking optimizations by name; any other value throws.
		/// </summary>
		public static TrackingOptimization ToTrackingOptimization(this VuTrackingOptimization optimization)
		{
			switch (optimization)
			{
				case VuTrackingOptimization.DEFAULT:
					return TrackingOptimization.DEFAULT;

				case VuTrackingOptimization.LOW_FEATURE_OBJECTS:
					return TrackingOptimization.LOW_FEATURE_OBJECTS;

				case VuTrackingOptimization.AR_CONTROLLER:
					return TrackingOptimization.AR_CONTROLLER;

				default:
					throw new ArgumentOutOfRangeException("optimization", optimization, null);
			}
		}

		/// <summary>
		/// Inverse of ToTrackingOptimization. A round trip through both methods returns the
		/// starting value for each of the three listed members.
		/// </summary>
		public static VuTrackingOptimization ToVuTrackingOptimization(this TrackingOptimization optimization)
		{
			switch (optimization)
			{
				case TrackingOptimization.DEFAULT:
					return VuTrackingOptimization.DEFAULT;

				case TrackingOptimization.LOW_FEATURE_OBJECTS:
					return VuTrackingOptimization.LOW_FEATURE_OBJECTS;

				case TrackingOptimization.AR_CONTROLLER:
					return VuTrackingOptimization.AR_CONTROLLER;

				default:
					throw new ArgumentOutOfRangeException("optimization", optimization, null);
			}
		}

		/// <summary>
		/// Model target mapping has six members. One is renamed on the way:
		/// NO_DETECTION_RECOMMENDING_GUIDANCE becomes StatusInfo.RECOMMENDING_GUIDANCE. Values such
		/// as EXCESSIVE_MOTION are not listed for model targets and throw.
		/// </summary>
		public static StatusInfo ToStatusInfo(this VuModelTargetObservationStatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case VuModelTargetObservationStatusInfo.NORMAL:
					return StatusInfo.NORMAL;

				case VuModelTargetObservationStatusInfo.NOT_OBSERVED:
					return StatusInfo.NOT_OBSERVED;

				case VuModelTargetObservationStatusInfo.INITIALIZING:
					return StatusInfo.INITIALIZING;

				case VuModelTargetObservationStatusInfo.RELOCALIZING:
					return StatusInfo.RELOCALIZING;

				case VuModelTargetObservationStatusInfo.NO_DETECTION_RECOMMENDING_GUIDANCE:
					return StatusInfo.RECOMMENDING_GUIDANCE;

				case VuModelTargetObservationStatusInfo.WRONG_SCALE:
					return StatusInfo.WRONG_SCALE;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Reverse model target mapping. RECOMMENDING_GUIDANCE turns back into
		/// NO_DETECTION_RECOMMENDING_GUIDANCE, so the rename survives a round trip, and
		/// device-pose-only values such as INSUFFICIENT_LIGHT throw.
		/// </summary>
		public static VuModelTargetObservationStatusInfo ToVuModelTargetObservationStatusInfo(this StatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case StatusInfo.NORMAL:
					return VuModelTargetObservationStatusInfo.NORMAL;

				case StatusInfo.NOT_OBSERVED:
					return VuModelTargetObservationStatusInfo.NOT_OBSERVED;

				case StatusInfo.INITIALIZING:
					return VuModelTargetObservationStatusInfo.INITIALIZING;

				case StatusInfo.RELOCALIZING:
					return VuModelTargetObservationStatusInfo.RELOCALIZING;

				case StatusInfo.RECOMMENDING_GUIDANCE:
					return VuModelTargetObservationStatusInfo.NO_DETECTION_RECOMMENDING_GUIDANCE;

				case StatusInfo.WRONG_SCALE:
					return VuModelTargetObservationStatusInfo.WRONG_SCALE;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Multi targets use the same three-member status mapping as image targets; other values
		/// throw.
		/// </summary>
		public static StatusInfo ToStatusInfo(this VuMultiTargetObservationStatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case VuMultiTargetObservationStatusInfo.NORMAL:
					return StatusInfo.NORMAL;

				case VuMultiTargetObservationStatusInfo.NOT_OBSERVED:
					return StatusInfo.NOT_OBSERVED;

				case VuMultiTargetObservationStatusInfo.RELOCALIZING:
					return StatusInfo.RELOCALIZING;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Reverse multi target mapping. Only the three listed StatusInfo members convert; the rest
		/// throw.
		/// </summary>
		public static VuMultiTargetObservationStatusInfo ToVuMultiTargetObservationStatusInfo(this StatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case StatusInfo.NORMAL:
					return VuMultiTargetObservationStatusInfo.NORMAL;

				case StatusInfo.NOT_OBSERVED:
					return VuMultiTargetObservationStatusInfo.NOT_OBSERVED;

				case StatusInfo.RELOCALIZING:
					return VuMultiTargetObservationStatusInfo.RELOCALIZING;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Maps the four pose statuses by name to Status. Unlike the status-info converters, this
		/// one is shared by every target type that reports a VuObservationPoseStatus.
		/// </summary>
		public static Status ToStatus(this VuObservationPoseStatus status)
		{
			switch (status)
			{
				case VuObservationPoseStatus.NO_POSE:
					return Status.NO_POSE;

				case VuObservationPoseStatus.LIMITED:
					return Status.LIMITED;

				case VuObservationPoseStatus.TRACKED:
					return Status.TRACKED;

				case VuObservationPoseStatus.EXTENDED_TRACKED:
					return Status.EXTENDED_TRACKED;

				default:
					throw new ArgumentOutOfRangeException("status", status, null);
			}
		}

		/// <summary>
		/// Inverse of ToStatus for NO_POSE, LIMITED, TRACKED and EXTENDED_TRACKED; any other value
		/// throws.
		/// </summary>
		public static VuObservationPoseStatus ToVuStatus(this Status status)
		{
			switch (status)
			{
				case Status.NO_POSE:
					return VuObservationPoseStatus.NO_POSE;

				case Status.LIMITED:
					return VuObservationPoseStatus.LIMITED;

				case Status.TRACKED:
					return VuObservationPoseStatus.TRACKED;

				case Status.EXTENDED_TRACKED:
					return VuObservationPoseStatus.EXTENDED_TRACKED;

				default:
					throw new ArgumentOutOfRangeException("status", status, null);
			}
		}

		/// <summary>
		/// VuMark statuses map by name onto the same three StatusInfo members as image targets;
		/// others throw.
		/// </summary>
		public static StatusInfo ToStatusInfo(this VuVuMarkObservationStatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case VuVuMarkObservationStatusInfo.NORMAL:
					return StatusInfo.NORMAL;

				case VuVuMarkObservationStatusInfo.NOT_OBSERVED:
					return StatusInfo.NOT_OBSERVED;

				case VuVuMarkObservationStatusInfo.RELOCALIZING:
					return StatusInfo.RELOCALIZING;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Reverse VuMark mapping. Only NORMAL, NOT_OBSERVED and RELOCALIZING convert.
		/// </summary>
		public static VuVuMarkObservationStatusInfo ToVuMarkObservationStatusInfo(this StatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case StatusInfo.NORMAL:
					return VuVuMarkObservationStatusInfo.NORMAL;

				case StatusInfo.NOT_OBSERVED:
					return VuVuMarkObservationStatusInfo.NOT_OBSERVED;

				case StatusInfo.RELOCALIZING:
					return VuVuMarkObservationStatusInfo.RELOCALIZING;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// Converts the wrapper instance ID type to InstanceIdType. The overload below has the same
		/// name and converts the other way; the receiver's type decides which one runs.
		/// </summary>
		public static InstanceIdType ToVuMarkInstanceIdType(this VuMarkInstanceIdType type)
		{
			switch (type)
			{
				case VuMarkInstanceIdType.BYTE:
					return InstanceIdType.BYTE;

				case VuMarkInstanceIdType.STRING:
					return InstanceIdType.STRING;

				case VuMarkInstanceIdType.NUMERIC:
					return InstanceIdType.NUMERIC;

				default:
					throw new ArgumentOutOfRangeException("type", type, null);
			}
		}

		/// <summary>
		/// Inverse of the overload above for BYTE, STRING and NUMERIC; unlisted values throw.
		/// </summary>
		public static VuMarkInstanceIdType ToVuMarkInstanceIdType(this InstanceIdType type)
		{
			switch (type)
			{
				case InstanceIdType.BYTE:
					return VuMarkInstanceIdType.BYTE;

				case InstanceIdType.STRING:
					return VuMarkInstanceIdType.STRING;

				case InstanceIdType.NUMERIC:
					return VuMarkInstanceIdType.NUMERIC;

				default:
					throw new ArgumentOutOfRangeException("type", type, null);
			}
		}

		/// <summary>
		/// One-way pixel format mapping. UNKNOWN is a listed case mapping to UNKNOWN_FORMAT, so an
		/// unknown format is a normal result. Only values outside the ten listed members throw;
		/// ToVideoModeData relies on this.
		/// </summary>
		public static PixelFormat ToPixelFormat(this VuImagePixelFormat format)
		{
			switch (format)
			{
				case VuImagePixelFormat.UNKNOWN:
					return PixelFormat.UNKNOWN_FORMAT;

				case VuImagePixelFormat.RGB565:
					return PixelFormat.RGB565;

				case VuImagePixelFormat.RGB888:
					return PixelFormat.RGB888;

				case VuImagePixelFormat.GRAYSCALE:
					return PixelFormat.GRAYSCALE;

				case VuImagePixelFormat.RGBA8888:
					return PixelFormat.RGBA8888;

				case VuImagePixelFormat.NV21:
					return PixelFormat.NV21;

				case VuImagePixelFormat.NV12:
					return PixelFormat.NV12;

				case VuImagePixelFormat.YV12:
					return PixelFormat.YV12;

				case VuImagePixelFormat.YUV420P:
					return PixelFormat.YUV420P;

				case VuImagePixelFormat.YUYV:
					return PixelFormat.YUYV;

				default:
					throw new ArgumentOutOfRangeException("format", format, null);
			}
		}

		/// <summary>
		/// One-way mapping of cloud target creation errors to CloudRecoBehaviour.InitError. NONE is
		/// a listed case, so the success value converts too and callers can pass every result
		/// through without checking it first.
		/// </summary>
		public static CloudRecoBehaviour.InitError ToInitError(this VuCloudImageTargetCreationError creationError)
		{
			switch (creationError)
			{
				case VuCloudImageTargetCreationError.NONE:
					return CloudRecoBehaviour.InitError.NONE;

				case VuCloudImageTargetCreationError.INTERNAL:
					return CloudRecoBehaviour.InitError.INTERNAL;

				case VuCloudImageTargetCreationError.AUTOACTIVATION_FAILED:
					return CloudRecoBehaviour.InitError.AUTOACTIVATION_FAILED;

				case VuCloudImageTargetCreationError.FEATURE_NOT_SUPPORTED:
					return CloudRecoBehaviour.InitError.FEATURE_NOT_SUPPORTED;

				case VuCloudImageTargetCreationError.SERVICE_MISSING_AUTHENTICATION:
					return CloudRecoBehaviour.InitError.SERVICE_MISSING_AUTHENTICATION;

				case VuCloudImageTargetCreationError.NO_NETWORK_CONNECTION:
					return CloudRecoBehaviour.InitError.NO_NETWORK_CONNECTION;

				case VuCloudImageTargetCreationError.SERVICE_NOT_AVAILABLE:
					return CloudRecoBehaviour.InitError.SERVICE_NOT_AVAILABLE;

				default:
					throw new ArgumentOutOfRangeException("creationError", creationError, null);
			}
		}

		/// <summary>
		/// One-way mapping of cloud query errors. As with creation errors, NONE converts to NONE,
		/// and any value outside the nine listed members throws.
		/// </summary>
		public static CloudRecoBehaviour.QueryError ToQueryError(this VuCloudImageTargetQueryError queryError)
		{
			switch (queryError)
			{
				case VuCloudImageTargetQueryError.NONE:
					return CloudRecoBehaviour.QueryError.NONE;

				case VuCloudImageTargetQueryError.AUTHORIZATION_FAILED:
					return CloudRecoBehaviour.QueryError.AUTHORIZATION_FAILED;

				case VuCloudImageTargetQueryError.PROJECT_SUSPENDED:
					return CloudRecoBehaviour.QueryError.PROJECT_SUSPENDED;

				case VuCloudImageTargetQueryError.NO_NETWORK_CONNECTION:
					return CloudRecoBehaviour.QueryError.NO_NETWORK_CONNECTION;

				case VuCloudImageTargetQueryError.SERVICE_NOT_AVAILABLE:
					return CloudRecoBehaviour.QueryError.SERVICE_NOT_AVAILABLE;

				case VuCloudImageTargetQueryError.BAD_FRAME_QUALITY:
					return CloudRecoBehaviour.QueryError.BAD_FRAME_QUALITY;

				case VuCloudImageTargetQueryError.UPDATE_SDK:
					return CloudRecoBehaviour.QueryError.UPDATE_SDK;

				case VuCloudImageTargetQueryError.TIMESTAMP_OUT_OF_RANGE:
					return CloudRecoBehaviour.QueryError.TIMESTAMP_OUT_OF_RANGE;

				case VuCloudImageTargetQueryError.REQUEST_TIMEOUT:
					return CloudRecoBehaviour.QueryError.REQUEST_TIMEOUT;

				default:
					throw new ArgumentOutOfRangeException("queryError", queryError, null);
			}
		}

		/// <summary>
		/// Builds a search result by copying four fields unchanged. Nothing is validated, so the
		/// name, metadata and unique ID pass through exactly as stored in targetInfo.
		/// </summary>
		public static CloudRecoBehaviour.CloudRecoSearchResult ToTargetInfo(this VuCloudImageTargetObservationTargetInfo targetInfo)
		{
			return new CloudRecoBehaviour.CloudRecoSearchResult
			{
				MetaData = targetInfo.metadata, TargetName = targetInfo.name, UniqueTargetId = targetInfo.uniqueId, TrackingRating = targetInfo.trackingRating
			};
		}

		/// <summary>
		/// One-way recording status mapping over INITIALIZED, RUNNING and STOPPED; other values
		/// throw.
		/// </summary>
		public static RecordingStatus ToRecordingStatus(this VuRecordingStatus status)
		{
			switch (status)
			{
				case VuRecordingStatus.INITIALIZED:
					return RecordingStatus.INITIALIZED;

				case VuRecordingStatus.RUNNING:
					return RecordingStatus.RUNNING;

				case VuRecordingStatus.STOPPED:
					return RecordingStatus.STOPPED;

				default:
					throw new ArgumentOutOfRangeException("status", status, null);
			}
		}

		/// <summary>
		/// One-way mapping of recording status details, covering the success value and four error
		/// values; unlisted values throw.
		/// </summary>
		public static RecordingStatusInfo ToRecordingStatusInfo(this VuRecordingStatusInfo statusInfo)
		{
			switch (statusInfo)
			{
				case VuRecordingStatusInfo.NORMAL:
					return RecordingStatusInfo.NORMAL;

				case VuRecordingStatusInfo.SUCCESS:
					return RecordingStatusInfo.SUCCESS;

				case VuRecordingStatusInfo.ERROR_INTERNAL:
					return RecordingStatusInfo.ERROR_INTERNAL;

				case VuRecordingStatusInfo.ERROR_ORIENTATION_CHANGED:
					return RecordingStatusInfo.ERROR_ORIENTATION_CHANGED;

				case VuRecordingStatusInfo.ERROR_INSUFFICIENT_FREE_SPACE:
					return RecordingStatusInfo.ERROR_INSUFFICIENT_FREE_SPACE;

				case VuRecordingStatusInfo.ERROR_DATA_SOURCE:
					return RecordingStatusInfo.ERROR_DATA_SOURCE;

				default:
					throw new ArgumentOutOfRangeException("statusInfo", statusInfo, null);
			}
		}

		/// <summary>
		/// One-way mapping of the nine recording start errors, NONE included, so a successful start
		/// also yields a value.
		/// </summary>
		public static RecordingStartError ToRecordingStartError(this VuRecordingStartError startError)
		{
			switch (startError)
			{
				case VuRecordingStartError.NONE:
					return RecordingStartError.NONE;

				case VuRecordingStartError.ANOTHER_RECORDING_RUNNING:
					return RecordingStartError.ANOTHER_RECORDING_RUNNING;

				case VuRecordingStartError.FILE_CREATION:
					return RecordingStartError.FILE_CREATION;

				case VuRecordingStartError.UNKNOWN_ORIENTATION:
					return RecordingStartError.UNKNOWN_ORIENTATION;

				case VuRecordingStartError.DATA_SOURCE:
					return RecordingStartError.DATA_SOURCE;

				case VuRecordingStartError.INSUFFICIENT_FREE_SPACE:
					return RecordingStartError.INSUFFICIENT_FREE_SPACE;

				case VuRecordingStartError.ENGINE_NOT_RUNNING:
					return RecordingStartError.ENGINE_NOT_RUNNING;

				case VuRecordingStartError.INVALID_STATUS:
					return RecordingStartError.INVALID_STATUS;

				case VuRecordingStartError.INTERNAL:
					return RecordingStartError.INTERNAL;

				default:
					throw new ArgumentOutOfRangeException("startError", startError, null);
			}
		}

		/// <summary>
		/// Rebuilds the flag set bit by bit instead of casting, so the two enums need not share bit
		/// values. For example, VIDEO | AUDIO yields RecordingSource.VIDEO | RecordingSource.AUDIO,
		/// and any input bit outside these five flags is dropped rather than carried over.
		/// </summary>
		public static RecordingSource ToRecordingSource(this VuRecordingDataFlags dataFlags)
		{
			return (RecordingSource)((dataFlags.HasFlag(VuRecordingDataFlags.VIDEO) ? (int)RecordingSource.VIDEO : 0) |
				(dataFlags.HasFlag(VuRecordingDataFlags.CAMERA_METADATA) ? (int)RecordingSource.CAMERA_METADATA : 0) |
				(dataFlags.HasFlag(VuRecordingDataFlags.SENSORS) ? (int)RecordingSource.SENSORS : 0) |
				(dataFlags.HasFlag(VuRecordingDataFlags.DEVICE_POSE) ? (int)RecordingSource.DEVICE_POSE : 0) |
				(dataFlags.HasFlag(VuRecordingDataFlags.AUDIO) ? (int)RecordingSource.AUDIO : 0));
		}

		/// <summary>
		/// Inverse of ToRecordingSource, built the same way: each of the five flags is tested on
		/// its own and ORed in, so unrecognised bits of source do not reach the result.
		/// </summary>
		public static VuRecordingDataFlags ToVuRecordingDataFlags(this RecordingSource source)
		{
			return (source.HasFlag(RecordingSource.VIDEO) ? VuRecordingDataFlags.VIDEO : 0) |
				(source.HasFlag(RecordingSource.CAMERA_METADATA) ? VuRecordingDataFlags.CAMERA_METADATA : 0) |
				(source.HasFlag(RecordingSource.SENSORS) ? VuRecordingDataFlags.SENSORS : 0) |
				(source.HasFlag(RecordingSource.DEVICE_POSE) ? VuRecordingDataFlags.DEVICE_POSE : 0) |
				(source.HasFlag(RecordingSource.AUDIO) ? VuRecordingDataFlags.AUDIO : 0);
		}

		/// <summary>
		/// Copies the three scalar light estimates as they are. The color correction goes through
		/// ToVector4, declared outside this class, to produce a Unity vector.
		/// </summary>
		public static IlluminationInfo ToIlluminationInfo(this VuIlluminationObservationInfo info)
		{
			return new IlluminationInfo
			{
				AmbientIntensity = info.ambientIntensity,
				AmbientColorTemperature = info.ambientColorTemperature,
				IntensityCorrection = info.intensityCorrection,
				ColorCorrection = info.colorCorrection.ToVector4()
			};
		}

		/// <summary>
		/// Maps the five camera focus modes to FocusMode, whose member names carry a FOCUS_MODE_
		/// prefix; unlisted values throw.
		/// </summary>
		public static FocusMode ToFocusMode(this VuCameraFocusMode mode)
		{
			switch (mode)
			{
				case VuCameraFocusMode.NORMAL:
					return FocusMode.FOCUS_MODE_NORMAL;

				case VuCameraFocusMode.TRIGGERAUTO:
					return FocusMode.FOCUS_MODE_TRIGGERAUTO;

				case VuCameraFocusMode.CONTINUOUSAUTO:
					return FocusMode.FOCUS_MODE_CONTINUOUSAUTO;

				case VuCameraFocusMode.INFINITY:
					return FocusMode.FOCUS_MODE_INFINITY;

				case VuCameraFocusMode.MACRO:
					return FocusMode.FOCUS_MODE_MACRO;

				default:
					throw new ArgumentOutOfRangeException("mode", mode, null);
			}
		}

		/// <summary>
		/// Inverse of ToFocusMode, dropping the FOCUS_MODE_ prefix, for the five listed modes.
		/// </summary>
		public static VuCameraFocusMode ToVuCameraFocusMode(this FocusMode mode)
		{
			switch (mode)
			{
				case FocusMode.FOCUS_MODE_NORMAL:
					return VuCameraFocusMode.NORMAL;

				case FocusMode.FOCUS_MODE_TRIGGERAUTO:
					return VuCameraFocusMode.TRIGGERAUTO;

				case FocusMode.FOCUS_MODE_CONTINUOUSAUTO:
					return VuCameraFocusMode.CONTINUOUSAUTO;

				case FocusMode.FOCUS_MODE_INFINITY:
					return VuCameraFocusMode.INFINITY;

				case FocusMode.FOCUS_MODE_MACRO:
					return VuCameraFocusMode.MACRO;

				default:
					throw new ArgumentOutOfRangeException("mode", mode, null);
			}
		}

		/// <summary>
		/// Maps the three video mode presets to CameraMode, whose member names carry a MODE_
		/// prefix; other values throw.
		/// </summary>
		public static CameraMode ToCameraMode(this VuCameraVideoModePreset preset)
		{
			switch (preset)
			{
				case VuCameraVideoModePreset.DEFAULT:
					return CameraMode.MODE_DEFAULT;

				case VuCameraVideoModePreset.OPTIMIZE_SPEED:
					return CameraMode.MODE_OPTIMIZE_SPEED;

				case VuCameraVideoModePreset.OPTIMIZE_QUALITY:
					return CameraMode.MODE_OPTIMIZE_QUALITY;

				default:
					throw new ArgumentOutOfRangeException("preset", preset, null);
			}
		}

		/// <summary>
		/// Inverse of ToCameraMode for the three listed presets.
		/// </summary>
		public static VuCameraVideoModePreset ToVuCameraVideoModePreset(this CameraMode mode)
		{
			switch (mode)
			{
				case CameraMode.MODE_DEFAULT:
					return VuCameraVideoModePreset.DEFAULT;

				case CameraMode.MODE_OPTIMIZE_SPEED:
					return VuCameraVideoModePreset.OPTIMIZE_SPEED;

				case CameraMode.MODE_OPTIMIZE_QUALITY:
					return VuCameraVideoModePreset.OPTIMIZE_QUALITY;

				default:
					throw new ArgumentOutOfRangeException("mode", mode, null);
			}
		}

		/// <summary>
		/// Splits resolution into width and height and copies the frame rate. The format is
		/// converted through ToPixelFormat and then stored as an int, so a format outside the ten
		/// listed there throws from inside this call. UNKNOWN is stored as the integer value of
		/// UNKNOWN_FORMAT.
		/// </summary>
		public static VideoModeData ToVideoModeData(this VuCameraVideoMode videoMode)
		{
			return new VideoModeData
			{
				width = videoMode.resolution.x,
				height = videoMode.resolution.y,
				frameRate = videoMode.frameRate,
				format = (int)videoMode.format.ToPixelFormat()
			};
		}

		/// <summary>
		/// Maps the five camera field data types to the enum nested in
		/// CameraDevice.AndroidDevice.CameraField; any other value throws.
		/// </summary>
		public static CameraDevice.AndroidDevice.CameraField.DataType ToCameraFieldDataType(this VuCameraFieldDataType dataType)
		{
			switch (dataType)
			{
				case VuCameraFieldDataType.VU_CAMERA_FIELD_DATA_TYPE_STRING:
					return CameraDevice.AndroidDevice.CameraField.DataType.TypeString;

				case VuCameraFieldDataType.VU_CAMERA_FIELD_DATA_TYPE_INT64:
					return CameraDevice.AndroidDevice.CameraField.DataType.TypeInt64;

				case VuCameraFieldDataType.VU_CAMERA_FIELD_DATA_TYPE_FLOAT:
					return CameraDevice.AndroidDevice.CameraField.DataType.TypeFloat;

				case VuCameraFieldDataType.VU_CAMERA_FIELD_DATA_TYPE_BOOL:
					return CameraDevice.AndroidDevice.CameraField.DataType.TypeBool;

				case VuCameraFieldDataType.VU_CAMERA_FIELD_DATA_TYPE_INT64_RANGE:
					return CameraDevice.AndroidDevice.CameraField.DataType.TypeInt64Range;

				default:
					throw new ArgumentOutOfRangeException("dataType", dataType, null);
			}
		}

		/// <summary>
		/// Copies the key and converts the type through ToCameraFieldDataType. An unlisted data
		/// type makes this call throw before any field is returned.
		/// </summary>
		public static CameraDevice.AndroidDevice.CameraField ToCameraField(this VuCameraField cameraField)
		{
			return new CameraDevice.AndroidDevice.CameraField
			{
				Type = cameraField.type.ToCameraFieldDataType(),
				Key = cameraField.key
			};
		}

		/// <summary>
		/// One-way fusion provider mapping. UNKNOWN is a listed case and converts normally; only
		/// values outside the four members throw.
		/// </summary>
		public static FusionProviderType ToFusionProviderType(this VuFusionProviderType providerType)
		{
			switch (providerType)
			{
				case VuFusionProviderType.UNKNOWN:
					return FusionProviderType.UNKNOWN;

				case VuFusionProviderType.VISION_ONLY:
					return FusionProviderType.VISION_ONLY;

				case VuFusionProviderType.SENSOR_FUSION:
					return FusionProviderType.SENSOR_FUSION;

				case VuFusionProviderType.PLATFORM_SENSOR_FUSION:
					return FusionProviderType.PLATFORM_SENSOR_FUSION;

				default:
					throw new ArgumentOutOfRangeException("providerType", providerType, null);
			}
		}

		/// <summary>
		/// One-way virtual button state mapping. The wrapper's prefixed names map to RELEASED,
		/// PRESSED and NOT_OBSERVED.
		/// </summary>
		public static VirtualButtonState ToVirtualButtonState(this VuVirtualButtonState state)
		{
			switch (state)
			{
				case VuVirtualButtonState.VU_VIRTUAL_BUTTON_RELEASED:
					return VirtualButtonState.RELEASED;

				case VuVirtualButtonState.VU_VIRTUAL_BUTTON_PRESSED:
					return VirtualButtonState.PRESSED;

				case VuVirtualButtonState.VU_VIRTUAL_BUTTON_NOT_OBSERVED:
					return VirtualButtonState.NOT_OBSERVED;

				default:
					throw new ArgumentOutOfRangeException("state", state, null);
			}
		}

		/// <summary>
		/// Maps the three sensitivity levels to the prefixed wrapper members; unlisted values
		/// throw.
		/// </summary>
		public static VuVirtualButtonSensitivity ToVuVirtualButtonSensitivity(this Sensitivity sensitivity)
		{
			switch (sensitivity)
			{
				case Sensitivity.HIGH:
					return VuVirtualButtonSensitivity.VIRTUALBUTTON_SENSITIVITY_HIGH;

				case Sensitivity.MEDIUM:
					return VuVirtualButtonSensitivity.VIRTUALBUTTON_SENSITIVITY_MEDIUM;

				case Sensitivity.LOW:
					return VuVirtualButtonSensitivity.VIRTUALBUTTON_SENSITIVITY_LOW;

				default:
					throw new ArgumentOutOfRangeException("sensitivity", sensitivity, null);
			}
		}

		/// <summary>
		/// Inverse of ToVuVirtualButtonSensitivity for HIGH, MEDIUM and LOW.
		/// </summary>
		public static Sensitivity ToSensitivity(this VuVirtualButtonSensitivity sensitivity)
		{
			switch (sensitivity)
			{
				case VuVirtualButtonSensitivity.VIRTUALBUTTON_SENSITIVITY_HIGH:
					return Sensitivity.HIGH;

				case VuVirtualButtonSensitivity.VIRTUALBUTTON_SENSITIVITY_MEDIUM:
					return Sensitivity.MEDIUM;

				case VuVirtualButtonSensitivity.VIRTUALBUTTON_SENSITIVITY_LOW:
					return Sensitivity.LOW;

				default:
					throw new ArgumentOutOfRangeException("sensitivity", sensitivity, null);
			}
		}

		/// <summary>
		/// Converts each corner on its own through ToVuVector2. The corners are not compared, so a
		/// rectangle whose corners are swapped passes through unchanged.
		/// </summary>
		public static VuRectangle ToVuRectangle(this RectangleData rectangleData)
		{
			return new VuRectangle
			{
				topLeftCorner = rectangleData.TopLeft.ToVuVector2(),
				bottomRightCorner = rectangleData.BottomRight.ToVuVector2()
			};
		}

		/// <summary>
		/// Inverse of ToVuRectangle, converting each corner through ToVector2 with no ordering
		/// check.
		/// </summary>
		public static RectangleData ToRectangleData(this VuRectangle rectangle)
		{
			return new RectangleData
			{
				TopLeft = rectangle.topLeftCorner.ToVector2(),
				BottomRight = rectangle.bottomRightCorner.ToVector2()
			};
		}

		/// <summary>
		/// One-way mapping of the six area target capture states; any other value throws.
		/// </summary>
		public static AreaTargetCaptureStatus ToAreaTargetCaptureStatus(this VuAreaTargetCaptureStatus status)
		{
			switch (status)
			{
				case VuAreaTargetCaptureStatus.INITIALIZED:
					return AreaTargetCaptureStatus.INITIALIZED;

				case VuAreaTargetCaptureStatus.PREPARING:
					return AreaTargetCaptureStatus.PREPARING;

				case VuAreaTargetCaptureStatus.CAPTURING:
					return AreaTargetCaptureStatus.CAPTURING;

				case VuAreaTargetCaptureStatus.PAUSED:
					return AreaTargetCaptureStatus.PAUSED;

				case VuAreaTargetCaptureStatus.STOPPED:
					return AreaTargetCaptureStatus.STOPPED;

				case VuAreaTargetCaptureStatus.GENERATING:
					return AreaTargetCaptureStatus.GENERATING;

				default:
					throw new ArgumentOutOfRangeException("status", status, null);
			}
		}

		/// <summary>
		/// One-way mapping of the sixteen capture status details, covering tracking, progress,
		/// generation success and generation errors; unlisted values throw.
		/// </summary>
		public static AreaTargetCaptureStatusInfo ToAreaTargetCaptureStatusInfo(this VuAreaTargetCaptureStatusInfo status)
		{
			switch (status)
			{
				case VuAreaTargetCaptureStatusInfo.NORMAL:
					return AreaTargetCaptureStatusInfo.NORMAL;

				case VuAreaTargetCaptureStatusInfo.RELOCALIZING:
					return AreaTargetCaptureStatusInfo.RELOCALIZING;

				case VuAreaTargetCaptureStatusInfo.EXCESSIVE_MOTION:
					return AreaTargetCaptureStatusInfo.EXCESSIVE_MOTION;

				case VuAreaTargetCaptureStatusInfo.CAPACITY_WARNING:
					return AreaTargetCaptureStatusInfo.CAPACITY_WARNING;

				case VuAreaTargetCaptureStatusInfo.INTERRUPTED:
					return AreaTargetCaptureStatusInfo.INTERRUPTED;

				case VuAreaTargetCaptureStatusInfo.SUSPENDED:
					return AreaTargetCaptureStatusInfo.SUSPENDED;

				case VuAreaTargetCaptureStatusInfo.TRACKING_DATA_GENERATION:
					return AreaTargetCaptureStatusInfo.TRACKING_DATA_GENERATION;

				case VuAreaTargetCaptureStatusInfo.AUTHORING_DATA_GENERATION:
					return AreaTargetCaptureStatusInfo.AUTHORING_DATA_GENERATION;

				case VuAreaTargetCaptureStatusInfo.DEVICE_DATABASE_GENERATION:
					return AreaTargetCaptureStatusInfo.DEVICE_DATABASE_GENERATION;

				case VuAreaTargetCaptureStatusInfo.PACKAGE_GENERATION:
					return AreaTargetCaptureStatusInfo.PACKAGE_GENERATION;

				case VuAreaTargetCaptureStatusInfo.GENERATION_SUCCESS:
					return AreaTargetCaptureStatusInfo.GENERATION_SUCCESS;

				case VuAreaTargetCaptureStatusInfo.GENERATION_CANCELED:
					return AreaTargetCaptureStatusInfo.GENERATION_CANCELED;

				case VuAreaTargetCaptureStatusInfo.GENERATION_ERROR_INTERNAL:
					return AreaTargetCaptureStatusInfo.GENERATION_ERROR_INTERNAL;

				case VuAreaTargetCaptureStatusInfo.GENERATION_ERROR_NO_NETWORK_CONNECTION:
					return AreaTargetCaptureStatusInfo.GENERATION_ERROR_NO_NETWORK_CONNECTION;

				case VuAreaTargetCaptureStatusInfo.GENERATION_ERROR_SERVICE_NOT_AVAILABLE:
					return AreaTargetCaptureStatusInfo.GENERATION_ERROR_SERVICE_NOT_AVAILABLE;

				case VuAreaTargetCaptureStatusInfo.GENERATION_ERROR_AUTHORIZATION_FAILED:
					return AreaTargetCaptureStatusInfo.GENERATION_ERROR_AUTHORIZATION_FAILED;

				default:
					throw new ArgumentOutOfRangeException("status", status, null);
			}
		}

		/// <summary>
		/// One-way mapping of capture creation errors. NONE converts too, so a successful creation
		/// also yields a value.
		/// </summary>
		public static AreaTargetCaptureCreationError ToAreaTargetCaptureCreationError(this VuAreaTargetCaptureCreationError error)
		{
			switch (error)
			{
				case VuAreaTargetCaptureCreationError.NONE:
					return AreaTargetCaptureCreationError.NONE;

				case VuAreaTargetCaptureCreationError.INTERNAL:
					return AreaTargetCaptureCreationError.INTERNAL;

				case VuAreaTargetCaptureCreationError.AUTOSTART_FAILED:
					return AreaTargetCaptureCreationError.AUTOSTART_FAILED;

				case VuAreaTargetCaptureCreationError.FEATURE_NOT_SUPPORTED:
					return AreaTargetCaptureCreationError.FEATURE_NOT_SUPPORTED;

				case VuAreaTargetCaptureCreationError.MULTIPLE_INSTANCES_NOT_SUPPORTED:
					return AreaTargetCaptureCreationError.MULTIPLE_INSTANCES_NOT_SUPPORTED;

				case VuAreaTargetCaptureCreationError.INVALID_DEVICE_POSE_OBSERVER:
					return AreaTargetCaptureCreationError.INVALID_DEVICE_POSE_OBSERVER;

				default:
					throw new ArgumentOutOfRangeException("error", error, null);
			}
		}

		/// <summary>
		/// One-way mapping of the ten capture generation errors, NONE included; unlisted values
		/// throw.
		/// </summary>
		public static AreaTargetCaptureGenerationError ToAreaTargetCaptureGenerationError(this VuAreaTargetCaptureGenerationError error)
		{
			switch (error)
			{
				case VuAreaTargetCaptureGenerationError.NONE:
					return AreaTargetCaptureGenerationError.NONE;

				case VuAreaTargetCaptureGenerationError.INTERNAL:
					return AreaTargetCaptureGenerationError.INTERNAL;

				case VuAreaTargetCaptureGenerationError.ENGINE_NOT_RUNNING:
					return AreaTargetCaptureGenerationError.ENGINE_NOT_RUNNING;

				case VuAreaTargetCaptureGenerationError.INVALID_STATUS:
					return AreaTargetCaptureGenerationError.INVALID_STATUS;

				case VuAreaTargetCaptureGenerationError.INSUFFICIENT_DATA:
					return AreaTargetCaptureGenerationError.INSUFFICIENT_DATA;

				case VuAreaTargetCaptureGenerationError.MISSING_AUTHENTICATION:
					return AreaTargetCaptureGenerationError.MISSING_AUTHENTICATION;

				case VuAreaTargetCaptureGenerationError.INVALID_OUTPUT_DIRECTORY:
					return AreaTargetCaptureGenerationError.INVALID_OUTPUT_DIRECTORY;

				case VuAreaTargetCaptureGenerationError.INVALID_TARGET_NAME:
					return AreaTargetCaptureGenerationError.INVALID_TARGET_NAME;

				case VuAreaTargetCaptureGenerationError.DATABASE_GENERATION_REQUIRED:
					return AreaTargetCaptureGenerationError.DATABASE_GENERATION_REQUIRED;

				case VuAreaTargetCaptureGenerationError.AUTHORING_FILES_GENERATION_REQUIRED:
					return AreaTargetCaptureGenerationError.AUTHORING_FILES_GENERATION_REQUIRED;

				default:
					throw new ArgumentOutOfRangeException("error", error, null);
			}
		}

		/// <summary>
		/// Replaces the mesh contents with the data behind vuMesh's pointers and converts it from
		/// right-handed to Unity's left-handed space. Positions and normals get z negated, texture
		/// coordinates are copied unchanged, and each triangle's winding is reversed. Positions and
		/// face indices are always read. Normals and texture coordinates are read only when their
		/// pointers are non-zero; without normals, they are computed from the triangles at the end.
		/// </summary>
		public static void ConstructFromVuMesh(this Mesh mesh, VuMesh vuMesh)
		{
			// Clearing first drops the old triangles, so assigning a smaller vertex array below
			// does not fail against indices left from a previous mesh.
			mesh.Clear();

			// One scratch buffer sized for three floats per vertex serves positions, normals and
			// texture coordinates. For 4 vertices it holds 12 floats; texture coordinates later
			// use only the first 8.
			var tmpBuffer = new float[vuMesh.numVertices * 3];

			// vertices
			Marshal.Copy(vuMesh.pos, tmpBuffer, 0, vuMesh.numVertices * 3);
			var vertices = new Vector3[vuMesh.numVertices];
			for (int i = 0; i < vuMesh.numVertices; ++i)
			{
				// Vertex i starts at float i * 3. For example, vertex 2 reads floats 6, 7 and 8.
				vertices[i] = NativeArrayToUnityVector3(tmpBuffer, i * 3);
			}

			// Setting 32-bit indices before assigning vertices keeps the engine from rejecting
			// meshes with more than 65535 vertices, which the default 16-bit format cannot
			// address.
			mesh.indexFormat = IndexFormat.UInt32;
			// Assigned after indexFormat so a vertex count above 65535 is accepted.
			mesh.vertices = vertices;

			// normals
			if (vuMesh.normal != IntPtr.Zero)
			{
				// Reuses the scratch buffer, overwriting the positions that were already copied
				// into vertices.
				Marshal.Copy(vuMesh.normal, tmpBuffer, 0, vuMesh.numVertices * 3);
				var normals = new Vector3[vuMesh.numVertices];
				for (int i = 0; i < vuMesh.numVertices; ++i)
				{
					// Normals go through the same z negation as positions, so they stay consistent
					// with the mirrored geometry.
					normals[i] = NativeArrayToUnityVector3(tmpBuffer, i * 3);
				}

				mesh.normals = normals;
			}

			// texCoords
			if (vuMesh.tex != IntPtr.Zero)
			{
				// Texture coordinates are two floats per vertex, so only the first numVertices * 2
				// floats of the buffer are filled.
				Marshal.Copy(vuMesh.tex, tmpBuffer, 0, vuMesh.numVertices * 2);
				var tex = new Vector2[vuMesh.numVertices];
				for (int i = 0; i < vuMesh.numVertices; ++i)
				{
					// UVs are not mirrored; only positions and normals change handedness.
					tex[i] = NativeArrayToUnityVector2(tmpBuffer, i * 2);
				}

				mesh.uv = tex;
			}

			// indices
			var countOfIndices = vuMesh.numFaces * 3;
			// Three indices per face. Marshal.Copy into an int array reads 32-bit integers from
			// faceIndices.
			var faceIndices = new int[countOfIndices];
			Marshal.Copy(vuMesh.faceIndices, faceIndices, 0, countOfIndices);

			// Swapping the second and third index of each face reverses its winding. Negating z
			// alone would turn every face inside out.
			for (int i = 0; i < vuMesh.numFaces; ++i)
			{
				// the Unity3D coordinate system is Left-Hand.
				// the triangle indices, as Native side gave, is Right-Hand.
				var temp = faceIndices[i * 3 + 1];
				// For example, face (0, 1, 2) becomes (0, 2, 1), while the first index stays in
				// place.
				faceIndices[i * 3 + 1] = faceIndices[i * 3 + 2];
				faceIndices[i * 3 + 2] = temp;
			}

			// Triangles are set after the vertices, so every index already refers to an existing
			// vertex when the mesh checks it.
			mesh.triangles = faceIndices;

			// Runs last because RecalculateNormals needs the triangles assigned above. It is
			// skipped when normals were supplied, so those are not overwritten.
			if (vuMesh.normal == IntPtr.Zero)
			{
				mesh.RecalculateNormals();
			}
		}

		/// <summary>
		/// Reads three consecutive floats starting at startIndex and negates z to switch
		/// handedness. For example, floats (1, 2, 3) become Vector3(1, 2, -3). The caller must
		/// leave startIndex + 2 inside the array.
		/// </summary>
		private static Vector3 NativeArrayToUnityVector3(float[] vector, int startIndex)
		{
			return new Vector3(
				vector[startIndex],
				vector[startIndex + 1],
				-1.0f * vector[startIndex + 2]);
		}

		/// <summary>
		/// Reads two consecutive floats without changing either, so texture coordinates keep their
		/// values.
		/// </summary>
		private static Vector2 NativeArrayToUnityVector2(float[] vector, int startIndex)
		{
			return new Vector2(vector[startIndex], vector[startIndex + 1]);
		}
	}
}
