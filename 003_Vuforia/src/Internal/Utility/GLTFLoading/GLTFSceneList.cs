/*
 * Wraps a native glTF scene list, exposing its scenes as a lazily built sequence and releasing the
 * native list in Clear.
 */
using System;
using System.Collections.Generic;
using Vuforia.Internal.Utility.GLTFLoading;

namespace Vuforia.Internal.Utility.GLTFLoading
{
    internal class GLTFSceneList
    {
        private List<GLTFScene> mScenes;
        private IntPtr mNativeSceneList = IntPtr.Zero;
        
        internal GLTFSceneList(IntPtr nativeSceneList)
        {
            mNativeSceneList = nativeSceneList;
        }

        /// <summary>
        /// Until one enumeration runs to the end, each read returns a fresh iterator that queries
        /// the native list again and creates new GLTFScene wrappers.
        /// </summary>
        internal IEnumerable<GLTFScene> Scenes => mScenes ?? GetScenes();

        internal void Clear()
        {
            // The cached list is emptied before the native list is destroyed; because it stays
            // non-null, later Scenes reads yield nothing.
            mScenes?.Clear();

            VuCesiumTiles.csScenesDestroy(mNativeSceneList);
        }

        private IEnumerable<GLTFScene> GetScenes()
        {
            var scenes = new List<GLTFScene>();
            int numScenes = GetNumScenes();

            for (var i = 0; i < numScenes; i++)
            {
                GLTFScene scene = GetScene(i);
                scenes.Add(scene);
                // A scene whose lookup failed is yielded and stored as null.
                yield return scene;
            }

            // Reached only when the caller enumerates to the end, so a partial enumeration such as
            // First() leaves nothing cached.
            mScenes = scenes;
        }

        private int GetNumScenes()
        {
            CsResult result = VuCesiumTiles.csSceneListGetSize(
                mNativeSceneList,
                out int numScenes);
            if (result != CsResult.OK)
            {
                Log.Error(
                    "Unable to get the number of scenes in the scene list");
                return 0;
            }

            return numScenes;
        }

        private GLTFScene GetScene(int index)
        {
            CsResult result =
                VuCesiumTiles.csSceneListGetElement(mNativeSceneList,
                                                    index,
                                                    out IntPtr nativeScene);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get scene with index {0}", index);
                return null;
            }

            return new GLTFScene(nativeScene);
        }
    }
}
