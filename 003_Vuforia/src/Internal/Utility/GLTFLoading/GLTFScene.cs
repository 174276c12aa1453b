/*
 * Wraps a native glTF scene and lazily fetches its name and node list, caching each after the
 * first native query.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia.Internal.Utility.GLTFLoading
{
    internal class GLTFScene
    {
        private IntPtr mNativeScene = IntPtr.Zero;
        private string mName;
        private GLTFNodes mNodes;
        
        internal GLTFScene(IntPtr nativeScene)
        {
            mNativeScene = nativeScene;
        }

        internal GLTFNodes Nodes => mNodes ?? GetNodes();

        internal string Name => mName ?? GetName();
        
        private string GetName()
        {
            CsResult result = VuCesiumTiles.csSceneGetName(mNativeScene,
                                                           out IntPtr namePtr);
            // A failed lookup caches an empty name, so it is not retried.
            mName = result == CsResult.OK
                    ? Marshal.PtrToStringAnsi(namePtr)
                    : "";

            return mName;
        }

        private GLTFNodes GetNodes()
        {
            CsResult result =
                VuCesiumTiles.csSceneGetNodeList(mNativeScene,
                                                 out IntPtr nodeListPtr);
            // On failure null is returned and nothing is cached, so the next Nodes read asks the
            // native side again.
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get nodes from scene");
                return null;
            }

            mNodes = new GLTFNodes(nodeListPtr);

            return mNodes;
        }
    }
}
