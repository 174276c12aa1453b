/*
 * Shows a model target's guide view as a child of this object, either as a textured 2D quad or as
 * a 3D model, and hides or reveals it depending on whether that target has a pose. Initialize
 * binds to a target, builds the guide view from the target's active GuideView, and starts a
 * coroutine that reparents this object under the Vuforia behaviour two frames later and sets the
 * initialized flag. Update does nothing until that flag is set. After that, each frame
 * UpdateTrackedTarget hides the guide while the target has a pose, schedules a delayed
 * reappearance once the pose is lost, rolls this object to match the projection matrix, and
 * rebuilds the guide when the active index changes. PropertyChanged events from the held GuideView
 * refresh the 3D pose or the 2D image.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Linq;
using Vuforia.Internal;
using Vuforia.Internal.ARFoundation;
using Vuforia.Internal.Core;
using Vuforia.Internal.NativeBridge;
using Vuforia.Utility.ExtensionMethods;
using UnityEngine;

namespace Vuforia
{
    public class GuideViewRenderingBehaviour : VuforiaMonoBehaviour
    {
        #region UNITY_EDITOR_FIELDS
        // Time (in seconds) before the Guide View reappears after tracking is lost
        [Tooltip("Time (in seconds) before the Guide View reappears after tracking is lost.")]
        public float guideReappearanceDelay = 1.0f;
        #endregion // UNITY_EDITOR_FIELDS

        #region PRIVATE_MEMBERS

        /// <summary>
        /// Uniform local scale given to a newly created 2D quad, so the unit quad starts at 0.1 by
        /// 0.1 units.
        /// </summary>
        const float INITIAL_GUIDEVIEW_2D_SCALE = 0.1f;

        /// <summary>
        /// Turns the current render state into a projection matrix. It returns identity until
        /// Initialize replaces it with a variant chosen by camera type, and UpdateTrackedTarget
        /// uses only its roll about the view axis.
        /// </summary>
        Func<IVuRenderState, Matrix4x4> mGetProjectionMatrix = (renderState) => Matrix4x4.identity;

        ModelTargetBehaviour mTrackedTarget = null;
        /// <summary>
        /// Display mode recorded at the last rebuild in Initialize; comparing it with the target's
        /// current mode means a mode change alone forces a rebuild.
        /// </summary>
        ModelTargetBehaviour.GuideViewDisplayMode mGuideViewDisplayMode;

        GuideView mGuideView = null;
        /// <summary>
        /// Index of the GuideView currently held. UpdateTrackedTarget compares it with the target's
        /// active index to detect a switch, and it is written only when a new GuideView is fetched.
        /// </summary>
        int mLastActiveGuideViewIndex = 0;
        /// <summary>
        /// Set only by SetChildOfVuforiaAnchor, two frames after Initialize; Update and
        /// UpdateTrackedTarget skip all work while it is false.
        /// </summary>
        bool mGuideViewInitialized = false;

        // Delay the re-appearance of GuideView after tracking was lost
        IEnumerator mShowGuideViewCoroutine = null;

        /// <summary>
        /// Root of the guide view, either the quad or the empty holder of the 3D model; it is null
        /// when none exists or when the 2D view could not be built.
        /// </summary>
        GameObject mGuideViewGameObject = null;
        /// <summary>
        /// True after ShowGuideView last enabled the renderers; UpdateTrackedTarget uses it so that
        /// a pose gain hides the guide only once.
        /// </summary>
        bool mGuideViewShown = false;

        /// <summary>
        /// Engine fetched in Initialize; the projection lambdas read it through this field each
        /// time they run.
        /// </summary>
        IEngine mEngine;
        #endregion // PRIVATE_MEMBERS

        #region MONOBEHAVIOUR_METHODS

        /// <summary>
        /// Runs only after reparenting has finished, and updates visibility and placement before
        /// refreshing the 2D texture.
        /// </summary>
        void Update()
        {
            if (!mGuideViewInitialized)
                return;

            UpdateTrackedTarget();
            UpdateGuideViewTexture();
        }
        #endregion // MONOBEHAVIOUR_METHODS

        #region PUBLIC_METHODS
        /// <summary>
        /// The 2D path can return null, in which case mGuideViewGameObject ends up null and nothing
        /// is activated.
        /// </summary>
        void CreateTargetGuideView(string guideViewName, bool use3DGuideView, Material guideViewMaterial)
        {
            if (!use3DGuideView)
            {
                mGuideViewGameObject = CreateGuideView2D(guideViewName, guideViewMaterial, transform);
            }
            else
            {
                mGuideViewGameObject = CreateGuideView3D(guideViewName, guideViewMaterial, transform);
            }

            if (mGuideViewGameObject != null)
                mGuideViewGameObject.SetActive(true);
        }

        /// <summary>
        /// Unsubscribes from and drops the current GuideView, then destroys the guide object. If
        /// the target's 3D model is a child of that object, it is first handed back to the target
        /// and hidden so that it is not destroyed along with its parent.
        /// </summary>
        public void DeleteTargetGuideView()
        {
            if (mGuideView != null)
            {
                mGuideView.PropertyChanged -= GuideViewPropertyChanged;
                mGuideView = null;
            }

            if (mGuideViewGameObject == null)
                return;

            foreach (Transform guidChild in mGuideViewGameObject.transform)
            {
                if ((mTrackedTarget.m3DGuideViewModel != null) && guidChild.Equals(mTrackedTarget.m3DGuideViewModel.transform))
                {
                    guidChild.SetParent(mTrackedTarget.transform, false);
                    guidChild.gameObject.SetActive(false);
                    // At most one child can be the model, and leaving the loop here also stops
                    // iterating over children after one was moved out.
                    break;
                }
            }
            Renderer mainRend = mGuideViewGameObject.GetComponent<Renderer>();
            if (mainRend != null)
            {
                // The material instance reached through .material is destroyed separately, because
                // destroying the GameObject does not free it.
                Destroy(mainRend.material);
            }
            Destroy(mGuideViewGameObject);
            mGuideViewGameObject = null;
        }

        /// <summary>
        /// Unlike DeleteTargetGuideView, this keeps mGuideView and the guide object and only
        /// removes the event handler.
        /// </summary>
        public void DetachEvents()
        {
            if (mGuideView != null)
            {
                mGuideView.PropertyChanged -= GuideViewPropertyChanged;
            }
        }

        /// <summary>
        /// The guide view is rebuilt only when the target or its display mode differs from the
        /// previous call. Otherwise the existing guide is kept, but the reparenting coroutine and
        /// the projection function are set up again. With mode Off the old guide is removed and no
        /// new one is made.
        /// </summary>
        public void Initialize(ModelTargetBehaviour modelTarget)
        {
            if (modelTarget != mTrackedTarget || modelTarget.GuideViewMode != mGuideViewDisplayMode)
            {
                StopGuideViewCoroutine();
                DeleteTargetGuideView();

                mTrackedTarget = modelTarget;
                mGuideViewDisplayMode = modelTarget.GuideViewMode;
                if (mTrackedTarget.GuideViewMode != ModelTargetBehaviour.GuideViewDisplayMode.Off)
                {
                    var index = mTrackedTarget.GetActiveGuideViewIndex();
                    PrepareAndCreateGuideView(index);
                    // A freshly built guide is shown at once, without waiting for
                    // guideReappearanceDelay.
                    ShowGuideView(true);
                }
            }

            // This runs on every call, so mGuideViewInitialized becomes true two frames later even
            // when the guide was not rebuilt.
            StartCoroutine(SetChildOfVuforiaAnchor());
            mEngine = CoreDependencies.Instance.Engine;
            // There are three sources: the ARFoundation camera's own matrix, the raw render-state
            // matrix on see-through eyewear, and otherwise the render-state matrix with the
            // device-orientation rotation for the current screen orientation removed.
            if (mEngine.ExternalCamera is ARFoundationCamera)
            {
                mGetProjectionMatrix = (renderState) => mEngine.CameraController.ARCamera.projectionMatrix;
            }
            else if (mEngine.DeviceInfo.IsSeethruEyewearDevice())
            {
                mGetProjectionMatrix = (renderState) => renderState.VBProjectionMatrix.ToMatrix4x4();
            }
            else
            {
                mGetProjectionMatrix = (renderState) => renderState.VBProjectionMatrix.ToMatrix4x4().RemoveDeviceOrientationRotation(VuforiaRuntimeUtilities.ScreenOrientation);
            }
        }

        /// <summary>
        /// Builds a collider-less quad centred under parent with identity rotation and
        /// INITIAL_GUIDEVIEW_2D_SCALE. mGuideView must already be set, because its texture is
        /// refreshed here. If UpdateView reports failure, the quad is destroyed and null is
        /// returned.
        /// </summary>
        GameObject CreateGuideView2D(string name, Material guideViewMaterial, Transform parent)
        {
            var go = GameObject.CreatePrimitive(PrimitiveType.Quad);
            go.name = name;
            // The collider is removed so the quad plays no part in physics or raycasts.
            Destroy(go.GetComponent<Collider>());
            go.GetComponent<Renderer>().material = guideViewMaterial;

            var guideViewBehaviour = go.AddComponent<GuideView2DBehaviour>();
            guideViewBehaviour.transform.SetParent(parent);
            guideViewBehaviour.transform.localPosition = Vector3.zero;
            guideViewBehaviour.transform.localRotation = UnityEngine.Quaternion.identity;
            guideViewBehaviour.transform.localScale = INITIAL_GUIDEVIEW_2D_SCALE * Vector3.one;

            mGuideView.UpdateGuideViewTexture();
            if (!guideViewBehaviour.UpdateView(mTrackedTarget, mGuideView))
            {
                Destroy(go);
                return null;
            }
            return go;
        }

        /// <summary>
        /// The result of UpdateView is ignored, so unlike the 2D path this always returns the
        /// holder object.
        /// </summary>
        GameObject CreateGuideView3D(string name, Material guideViewMaterial, Transform parent)
        {
            var go = new GameObject(name);
            var guideViewBehaviour = go.AddComponent<GuideView3DBehaviour>();
            guideViewBehaviour.transform.SetParent(parent);
            guideViewBehaviour.transform.localPosition = Vector3.zero;
            guideViewBehaviour.transform.localRotation = UnityEngine.Quaternion.identity;
            guideViewBehaviour.transform.localScale = Vector3.one;
            guideViewBehaviour.mGuideViewMaterial = guideViewMaterial;

            guideViewBehaviour.UpdateView(mTrackedTarget, mGuideView);

            return go;
        }

        /// <summary>
        /// For a target named "Car" and index 2 this gives "GuideView_Car_2".
        /// </summary>
        static string GetGuideViewName(string TrackableName, int GuideViewIndex)
        {
            return string.Format("GuideView_{0}_{1}", TrackableName, GuideViewIndex);
        }
        #endregion // PUBLIC_METHODS

        #region PRIVATE_METHODS

        /// <summary>
        /// If the target component is disabled, the guide is hidden and this object moves under the
        /// target. While the target has a pose, the guide is hidden and any pending reappearance is
        /// cancelled. On the first pose-less frame the delayed show is only started; on later
        /// frames the roll is aligned and the guide is swapped if the active index changed.
        /// </summary>
        void UpdateTrackedTarget()
        {
            if (!mGuideViewInitialized)
                return;

            if (!mTrackedTarget.enabled)
            {
                ShowGuideView(false);
                SetChildOfModelTarget();
                return;
            }

            // The guide is hidden only while this guide's own target has a pose; other targets
            // with a pose do not count.
            ModelTargetBehaviour trackedTarget = FindObjectsOfType<ModelTargetBehaviour>()
                .FirstOrDefault(mt => mt == mTrackedTarget && mt.TargetStatus.Status != Status.NO_POSE);
            if (trackedTarget != null && trackedTarget == mTrackedTarget)
            {
                if(mGuideViewShown)
                {
                    StopGuideViewCoroutine();
                    ShowGuideView(false);
                }
                return;
            }

            // A null field means no reappearance is pending since the pose was lost, so the delay
            // starts once. The field is not cleared when the coroutine finishes, which keeps the
            // delay from restarting on every later pose-less frame.
            if (mShowGuideViewCoroutine == null)
            {
                StartGuideViewCoroutine();
                return;
            }

            var renderState = mEngine.CurrentState?.RenderState;

            if (renderState != null)
            {
                Matrix4x4 projectionMatrix = mGetProjectionMatrix(renderState);
                // LookRotation uses column 2 as forward and column 1 as up, and only the z Euler
                // angle is kept, so this object is rolled in the view plane. With the identity
                // matrix, forward is (0,0,1) and up is (0,1,0), which gives a roll of 0.
                Quaternion viewRotation = Quaternion.LookRotation(projectionMatrix.GetColumn(2), projectionMatrix.GetColumn(1));
                transform.localRotation = Quaternion.AngleAxis(viewRotation.eulerAngles.z, Vector3.forward);
            }

            var guideViewIndex = mTrackedTarget.GetActiveGuideViewIndex();
            if (guideViewIndex == mLastActiveGuideViewIndex)
                return;

            // DeleteTargetGuideView clears mGuideView, so PrepareAndCreateGuideView fetches the
            // GuideView for the new index and records that index.
            StopGuideViewCoroutine();
            DeleteTargetGuideView();
            PrepareAndCreateGuideView(guideViewIndex);
            StartGuideViewCoroutine();
        }

        void UpdateGuideViewTexture()
        {
            // Inactive children are included, so the texture is refreshed even while the quad is
            // not active.
            GuideView2DBehaviour guideViewInstance = GetComponentInChildren<GuideView2DBehaviour>(true);

            if (guideViewInstance)
            {
                mGuideView.UpdateGuideViewTexture();
            }
        }

        /// <summary>
        /// Both callers invoke this only when the field is null or was just stopped, so no running
        /// delay is orphaned.
        /// </summary>
        void StartGuideViewCoroutine()
        {
            mShowGuideViewCoroutine = ShowGuideViewAfter(guideReappearanceDelay);
            StartCoroutine(mShowGuideViewCoroutine);
        }

        void StopGuideViewCoroutine()
        {
            if (mShowGuideViewCoroutine != null)
            {
                StopCoroutine(mShowGuideViewCoroutine);
                mShowGuideViewCoroutine = null;
            }
        }

        /// <summary>
        /// Pose changes update the 3D view's placement and Image changes redraw the 2D view; each
        /// branch does nothing when the matching behaviour is absent, and other property names are
        /// ignored.
        /// </summary>
        void GuideViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is GuideView))
                return;

            if (e.PropertyName.Equals("Pose"))
            {
                GuideView3DBehaviour guide3DView = GetComponentInChildren<GuideView3DBehaviour>(true);

                if (guide3DView)
                {
                    guide3DView.UpdateFromGuideViewPose();
                }
            }
            if (e.PropertyName.Equals("Image"))
            {
                GuideView2DBehaviour guide2DView = GetComponentInChildren<GuideView2DBehaviour>(true);

                if (guide2DView)
                {
                    guide2DView.UpdateView(mTrackedTarget, mGuideView);
                }
            }
        }

        /// <summary>
        /// Toggles every renderer under this object, inactive ones included, instead of
        /// deactivating objects, so the guide keeps its place in the hierarchy while hidden.
        /// </summary>
        void ShowGuideView(bool show)
        {
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = show;
            }
            mGuideViewShown = show;
        }
        /// <summary>
        /// WaitForSeconds counts scaled time, so the delay stretches or pauses with Time.timeScale.
        /// </summary>
        IEnumerator ShowGuideViewAfter(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            ShowGuideView(true);
        }
        /// <summary>
        /// Waits for two end-of-frame points, then attaches this object to the Vuforia behaviour's
        /// transform with an identity local transform. Only then is the initialized flag set, which
        /// lets Update start working.
        /// </summary>
        IEnumerator SetChildOfVuforiaAnchor()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            transform.SetParent(VuforiaBehaviour.Instance.transform);
            transform.localPosition = Vector3.zero;
            transform.localRotation = UnityEngine.Quaternion.identity;
            transform.localScale = Vector3.one;

            mGuideViewInitialized = true;
        }

        void SetChildOfModelTarget()
        {
            // SetParent keeps the current world placement here, and the check skips the call when
            // this object is already under the target.
            if (transform.parent != mTrackedTarget.transform)
                transform.SetParent(mTrackedTarget.transform);
        }

        /// <summary>
        /// A GuideView is fetched and subscribed only when none is held, so repeated calls keep the
        /// existing one and its recorded index. The material is the target's own for the chosen
        /// mode, otherwise a new material from the configured outline or unlit-transparent shader,
        /// otherwise null when that shader is missing.
        /// </summary>
        void PrepareAndCreateGuideView(int guideViewIndex)
        {
            if (mGuideView == null)
            {
                mGuideView = mTrackedTarget.GetGuideView(guideViewIndex);
                mLastActiveGuideViewIndex = guideViewIndex;
                mGuideView.PropertyChanged += GuideViewPropertyChanged;
            }

            bool use3DGuideView = mTrackedTarget.GuideViewMode == ModelTargetBehaviour.GuideViewDisplayMode.GuideView3D;
            Material guideViewMaterial = null;

            if (use3DGuideView)
            {
                // If no user material is assigned, use the outline shader
                guideViewMaterial = mTrackedTarget.m3DGuideViewMaterial;
                if (guideViewMaterial == null)
                {
                    var shader = VuforiaConfiguration.Instance.Shaders.OutlineShader;
                    if (shader)
                    {
                        guideViewMaterial = new Material(shader);
                    }
                }
            }
            else
            {
                // If no user material is assigned, use the transparent shader
                guideViewMaterial = mTrackedTarget.m2DGuideViewMaterial;
                if (guideViewMaterial == null)
                {
                    var shader = VuforiaConfiguration.Instance.Shaders.UnlitTransparentShader;
                    if (shader)
                    {
                        guideViewMaterial = new Material(shader);
                    }
                }

            }
            CreateTargetGuideView(GetGuideViewName(mTrackedTarget.TargetName, guideViewIndex), use3DGuideView, guideViewMaterial);
        }

        #endregion // PRIVATE_METHODS
    }
}//namespace Vuforia
