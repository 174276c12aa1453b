// Stand-in for Unity: CommandBuffer and RenderTargetIdentifier, recorded rendering commands.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// A list of rendering commands that a camera runs at an event. The commands are recorded in
    /// order; nothing is drawn.
    /// </summary>
    public class CommandBuffer
    {
        #region NESTED

        /// <summary>
        /// One recorded command: a blit from source with material, or a change of render target.
        /// </summary>
        internal struct Command
        {
            public bool IsBlit;
            public Texture Source;
            public RenderTargetIdentifier Target;
            public Material Material;
        }

        #endregion // NESTED



        #region PRIVATE_MEMBER_VARIABLES

        readonly List<Command> mCommands = new List<Command>();

        #endregion // PRIVATE_MEMBER_VARIABLES



        #region PUBLIC_METHODS

        /// <summary>
        /// Adds a command that draws source through mat into dest.
        /// </summary>
        public void Blit(Texture source, RenderTargetIdentifier dest, Material mat)
        {
            mCommands.Add(new Command { IsBlit = true, Source = source, Target = dest, Material = mat });
        }

        /// <summary>
        /// Adds a command that makes rt the target of the following commands.
        /// </summary>
        public void SetRenderTarget(RenderTargetIdentifier rt)
        {
            mCommands.Add(new Command { Target = rt });
        }

        /// <summary>
        /// Frees the buffer: its recorded commands are dropped.
        /// </summary>
        public void Release()
        {
            mCommands.Clear();
        }

        #endregion // PUBLIC_METHODS
    }

    /// <summary>
    /// Names the texture a command renders into.
    /// </summary>
    public struct RenderTargetIdentifier
    {
        RenderTargetIdentifier(RenderTexture texture)
        {
            Texture = texture;
        }

        /// <summary>
        /// The render texture identified.
        /// </summary>
        internal RenderTexture Texture { get; }

        public static implicit operator RenderTargetIdentifier(RenderTexture tex)
        {
            return new RenderTargetIdentifier(tex);
        }
    }
}
