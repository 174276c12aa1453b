/*
 * Wraps a native glTF material handle and builds its pbrMetallicRoughness view on first use.
 * Equality and hash code depend only on the native pointer, so two wrappers around one handle act
 * as a single dictionary key; GLTFExtractorUtility relies on this to share Unity materials.
 */
using System;
using System.Linq;

namespace Vuforia.Internal.Utility.GLTFLoading
{
    // Represents a material from a GLTF Asset
    class GLTFMaterial
    {
        private IntPtr mNativeMaterial;
        private GLTFMetallicRoughnessMaterial mPbrMetallicRoughness;

        internal string name
        {
            // The name comes from the pbrMetallicRoughness wrapper, which reads it from the same
            // native handle.
            get { return PbrMetallicRoughness.Name; }
        }

        internal GLTFMetallicRoughnessMaterial PbrMetallicRoughness
        {
            get { return mPbrMetallicRoughness ?? GetPbrMetallicRoughness(); }
        }

        internal GLTFMaterial(IntPtr nativeMaterial)
        {
            mNativeMaterial = nativeMaterial;
        }

        private GLTFMetallicRoughnessMaterial GetPbrMetallicRoughness()
        {
            mPbrMetallicRoughness = new GLTFMetallicRoughnessMaterial(mNativeMaterial);
            return mPbrMetallicRoughness;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GLTFMaterial);
        }

        public bool Equals(GLTFMaterial other)
        {
            return other != null && this.mNativeMaterial.Equals(other.mNativeMaterial);
        }

        public override int GetHashCode()
        {
            return mNativeMaterial.GetHashCode();
        }
    }
}
