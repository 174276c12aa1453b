using UnityEngine;
using System;

namespace Vuforia.Internal.Rendering
{
    using System.Runtime.InteropServices;

    class VBAugmentationFactory : IVBAugmentationFactory
    {
        /// <summary>
        /// Any failure, including a missing shader, gives null instead of an exception, so callers
        /// must treat null as no overlay.
        /// </summary>
        public IVBAugmentationRenderer CreateVBAugmentationRenderer(IVuEngine vuEngine, Action deinit)
        {
            try
            {
                Material material = CreateMaterial();
                if (material == null)
                {
                    return null;
                }

                return new VBAugmentationRenderer(
                    new VideoBackgroundBehaviourFactory(),
                    material,
                    vuEngine,
                    new VBAugmentationTextureUpdater(),
                    deinit);
            }
            catch (Exception)
            {
                return null;
            }
        }

        static UnityEngine.Material CreateMaterial()
        {
            // Loads a shader named "alpha" from Resources; without it no material can be made.
            Shader resourceShader = Resources.Load<Shader>("alpha");
            if (resourceShader != null)
            {
                return new Material(resourceShader);
            }

            Vuforia.Internal.Utility.Log.Error($"Failed to create Material");
            return null;
        }
    }
}
