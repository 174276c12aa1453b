#if WINDOWS_10
using UnityEngine;
namespace Vuforia
{
    /// <summary>
    /// this script is added to the Preview gameobject so that the editor preview
    /// children get deleted at runtime and thus are not carried into the build
    /// </summary>
    internal class PreviewModelTurnOffBehaviour : VuforiaMonoBehaviour
    {
        internal const string GameObjectPrefix = "EditorPreview";

        private void Awake()
        {
            // remove all unnecessary objects after validating
            if (VuforiaRuntimeUtilities.IsVuforiaEnabled() && isActiveAndEnabled)
            {
                for (int i = gameObject.transform.childCount - 1; i >= 0; i--)
                {
                    Transform child = gameObject.transform.GetChild(i);
                    if(child.gameObject.name.StartsWith(GameObjectPrefix))
                    {
                        child.parent = null;
                        Destroy(child.gameObject);
                    }
                }
            }
        }

        void Start() { }
    }
}
#endif
