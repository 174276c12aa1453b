/*
 * Reads the base color, name and base color texture of a native pbrMetallicRoughness material. The
 * color is loaded once in the constructor; the name and texture are fetched on first access and
 * cached.
 */
using UnityEngine;
using System;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;

namespace Vuforia.Internal.Utility.GLTFLoading
{
    // Represents a pbrMetallicRoughness material in a GLTF Asset
    class GLTFMetallicRoughnessMaterial
    {
        private IntPtr mNativePbrMaterial;
        private string mName;
        private GLTFTexture mBaseColorTexture;

        internal Color BaseColorFactor { get; private set; }

        internal GLTFTexture BaseColorTexture
        {
            // A texture is cached only once it is found; when the material has none, each access
            // asks the native side again and returns null.
            get { return mBaseColorTexture ?? (HasBaseColorTexture() == false ? null : GetBaseColorTexture()); }
        }

        internal string Name
        {
            get { return mName ?? GetName(); }
        }

        internal GLTFMetallicRoughnessMaterial(IntPtr nativePbrMaterial)
        {
            mNativePbrMaterial = nativePbrMaterial;
            LoadMaterial();
        }

        // Currently handles base color factor to match materials loaded from Editor
        private void LoadMaterial()
        {
            // If the native call fails, BaseColorFactor keeps its default value.
            var colorValues = new float[4];
            IntPtr values;
            if (VuCesiumTiles.csMaterialGetBaseColorFactor(mNativePbrMaterial, out values) != CsResult.OK)
            {
                Log.Error("Unable to get meshes from material");
                return;
            }
            // The four floats are copied in RGBA order into the color.
            Marshal.Copy(values, colorValues, 0, 4);
            BaseColorFactor = new Color(colorValues[0], colorValues[1], colorValues[2], colorValues[3]);
        }

        // Get the name of the material sanitized to for filesystem name safety
        private string GetName()
        {
            IntPtr nameString;
            if (VuCesiumTiles.csMaterialGetName(mNativePbrMaterial, out nameString) == CsResult.OK)
            {
                mName = Marshal.PtrToStringAnsi(nameString);
                // Every character that is invalid in a file name, plus ':', becomes '-':
                // "Steel/Blue:1" becomes "Steel-Blue-1". The empty string from a failed read is
                // cached too, because it is not null.
                var invalidChars = Path.GetInvalidFileNameChars();
                invalidChars = invalidChars.Append(':').ToArray();
                foreach (char c in invalidChars)
                {
                    mName = mName.Replace(c, '-');
                }
            }
            else
            {
                // Some GLTF files may not export names, which is okay, this just
                // resets the mName string to empty.
                mName = "";
            }

            return mName;
        }

        private GLTFTexture GetBaseColorTexture()
        {
            IntPtr texturePtr;
            if (VuCesiumTiles.csMaterialGetBaseColorTexture(mNativePbrMaterial, out texturePtr) != CsResult.OK)
            {
                Log.Error("Unable to get texture from material");
                return null;
            }

            // A successful call that returns a zero handle still means there is no texture.
            if (texturePtr != System.IntPtr.Zero)
            {
                mBaseColorTexture = new GLTFTexture(texturePtr);
            }
            else
            {
                mBaseColorTexture = null;
            }
            return mBaseColorTexture;
        }

        private bool HasBaseColorTexture()
        {
            return VuCesiumTiles.csMaterialHasBaseColorTexture(mNativePbrMaterial) == CsBool.TRUE;
        }
    }
}
