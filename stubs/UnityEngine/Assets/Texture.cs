// Stand-in for Unity: Texture and RenderTexture, the base of the image assets.
namespace UnityEngine
{
    /// <summary>
    /// An image asset with its size and sampling settings; the settings are kept, as nothing is
    /// drawn.
    /// </summary>
    public class Texture : Object
    {
        #region PRIVATE_MEMBER_VARIABLES

        private protected int mWidth;
        private protected int mHeight;

        #endregion // PRIVATE_MEMBER_VARIABLES



        #region PROPERTIES

        public virtual int width
        {
            get { return mWidth; }
        }

        public virtual int height
        {
            get { return mHeight; }
        }

        public FilterMode filterMode { get; set; }

        /// <summary>
        /// Setting it sets the wrap mode of both directions.
        /// </summary>
        public TextureWrapMode wrapMode
        {
            get { return wrapModeU; }
            set
            {
                wrapModeU = value;
                wrapModeV = value;
            }
        }

        public TextureWrapMode wrapModeU { get; set; }

        public TextureWrapMode wrapModeV { get; set; }

        public int anisoLevel { get; set; }

        #endregion // PROPERTIES
    }

    /// <summary>
    /// A texture a camera renders into. Nothing is drawn, so it holds no pixels.
    /// </summary>
    public class RenderTexture : Texture
    {
        /// <summary>
        /// depth is the bits of the depth buffer; with no drawing there is no buffer to keep.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            mWidth = width;
            mHeight = height;
        }
    }
}
