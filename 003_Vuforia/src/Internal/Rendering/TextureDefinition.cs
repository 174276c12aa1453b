/*
 * One camera-frame plane as a texture: slot, size, Unity format and shader property name.
 */
using UnityEngine;

namespace Vuforia.Internal.Rendering
{
    internal class TextureDefinition
    {
        public uint TextureId;
        public int Width;
        public int Height;
        public TextureFormat TextureFormat;
        public string ShaderTextureName;
    }
}
