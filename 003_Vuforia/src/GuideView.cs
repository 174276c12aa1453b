/*
 * Wraps a native guide view and keeps a Unity-space copy of its pose matrix and a texture of its
 * image. The constructor reads the name and converts the native pose. Setting Pose writes the
 * value to the native side and reads it back before notifying PropertyChanged listeners, so the
 * cached matrix holds what the native side kept. OverrideFromCamera derives a pose from a guide
 * view camera, and UpdateGuideViewTexture refreshes the image when the native side marks it
 * outdated.
 */
using System.ComponentModel;
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.NativeBridge;
using Pose = Vuforia.Internal.Core.Pose;

namespace Vuforia
{
    public class GuideView : INotifyPropertyChanged
    {
        Matrix4x4 mPose;
        Texture2D mImage;

        readonly IVuGuideView mGuideView;
        bool mImageHasChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        internal GuideView(IVuGuideView guideView)
        {
            mGuideView = guideView;
            Name = mGuideView.Name;
            LoadPose();
        }

        /// <summary>
        /// Name of the GuideView
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Matrix describing the position, orientation and scale of the GuideView when seen from the
        /// camera it is overriden by in the UnitySceneConfiguration
        /// </summary>
        public Matrix4x4 Pose
        {
            get { return mPose; }
            set
            {
                mPose = value;
                // Saving and then reloading round-trips the value through both conversions, so the
                // getter returns the converted result rather than the raw value that was set.
                SavePose();
                LoadPose();
                RaisePropertyChanged("Pose");
            }
        }

        /// <summary>
        /// Image that is displayed on the dataset for the manual placement
        /// </summary>
        public Texture2D Image
        {
            get { return mImage; }
        }

        private void LoadPose()
        {
            Pose pose = NativeToUnityConversionUtil.ConvertNativePoseMatrixToUnityPose(
                mGuideView.Pose
            );

            mPose = Matrix4x4.TRS(pose.Position, pose.Rotation, pose.Scale);
        }

        private void SavePose()
        {
            // Column 3 holds the translation, and lossyScale recovers the scale from the matrix.
            Pose pose = new Pose(mPose.GetColumn(3), mPose.rotation, mPose.lossyScale);

            mGuideView.SetPose(NativeToUnityConversionUtil.ConvertUnityPoseToNativePoseMatrix(pose));
        }

        void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Overrides the pose value of the GuideView with the value of the incoming GuideViewCameraBehaviour's world pose matrix.
        /// </summary>
        internal void OverrideFromCamera(GuideViewCameraBehaviour gvCamera)
        {
            // Uses the camera's local transform rather than its world transform, so the result is
            // relative to the camera's parent.
            Matrix4x4 cameraWorld = Matrix4x4.TRS(
                gvCamera.transform.localPosition,
                gvCamera.transform.localRotation,
                gvCamera.transform.localScale
            );
            // The inverse gives the camera's view transform: column 3 is the translation, column 2
            // the forward axis and column 1 the up axis used below.
            Matrix4x4 cameraPreM = Matrix4x4.Inverse(cameraWorld);

            Vector4 gviewWorldPos = cameraPreM.GetColumn(3);
            Quaternion gviewWorldRot =
                Quaternion.LookRotation(cameraPreM.GetColumn(2), cameraPreM.GetColumn(1))
                * Quaternion.AngleAxis(180, new Vector3(0, 1, 0));
            Matrix4x4 gviewMatrix = Matrix4x4.TRS(
                gviewWorldPos,
                gviewWorldRot,
                new Vector3(1, 1, 1)
            );
            // Scale is fixed at 1, and the matrix is inverted again before it is compared and
            // stored.
            gviewMatrix = Matrix4x4.Inverse(gviewMatrix);

            // Verifies that the matrices are not identical
            if (gviewMatrix != Pose)
            {
                // Assigning through the property writes to native, reloads and raises
                // PropertyChanged, so this runs only when the pose actually differs.
                Pose = gviewMatrix;
            }
        }

        internal void UpdateGuideViewTexture()
        {
            if (mGuideView.IsImageOutdated)
            {
                IVuImage bitmap = mGuideView.Image;

                // The texture is created once and sized from the first outdated image; later
                // images are copied into it without resizing.
                if (mImage == null)
                {
                    mImage = new Texture2D(
                        bitmap.Width,
                        bitmap.Height,
                        bitmap.PixelFormat.ToTextureFormat(),
                        false
                    );
                }

                new Image(bitmap).CopyBufferToTexture(mImage);
                RaisePropertyChanged("Image");
            }
        }
    }
}
