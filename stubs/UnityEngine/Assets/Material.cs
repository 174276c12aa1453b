// Stand-in for Unity: Material, a shader with the property values and keywords set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A shader and the values set for its properties (by name or by Shader.PropertyToID), kept
    /// as given; nothing is drawn.
    /// </summary>
    public class Material : Object
    {
        #region CONSTANTS

        const string MAIN_TEXTURE = "_MainTex";
        const string MAIN_COLOR = "_Color";

        #endregion // CONSTANTS



        #region PRIVATE_MEMBER_VARIABLES

        readonly Dictionary<int, object> mProperties = new Dictionary<int, object>();
        readonly Dictionary<int, Vector2> mTextureScales = new Dictionary<int, Vector2>();
        readonly Dictionary<int, Vector2> mTextureOffsets = new Dictionary<int, Vector2>();
        readonly HashSet<string> mKeywords = new HashSet<string>();

        #endregion // PRIVATE_MEMBER_VARIABLES



        #region CONSTRUCTION

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>
        /// A copy of source: its name, shader, property values and keywords.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyPropertiesFromMaterial(source);
        }

        #endregion // CONSTRUCTION



        #region PROPERTIES

        public Shader shader { get; set; }

        /// <summary>
        /// The "_Color" property.
        /// </summary>
        public Color color
        {
            get { return GetProperty(MAIN_COLOR, default(Color)); }
            set { SetColor(MAIN_COLOR, value); }
        }

        /// <summary>
        /// The "_MainTex" property.
        /// </summary>
        public Texture mainTexture
        {
            get { return GetTexture(MAIN_TEXTURE); }
            set { SetTexture(MAIN_TEXTURE, value); }
        }

        /// <summary>
        /// The texture offset of "_MainTex".
        /// </summary>
        public Vector2 mainTextureOffset
        {
            get { return GetTextureValue(mTextureOffsets, MAIN_TEXTURE, Vector2.zero); }
            set { mTextureOffsets[Shader.PropertyToID(MAIN_TEXTURE)] = value; }
        }

        /// <summary>
        /// The texture scale of "_MainTex".
        /// </summary>
        public Vector2 mainTextureScale
        {
            get { return GetTextureValue(mTextureScales, MAIN_TEXTURE, new Vector2(1f, 1f)); }
            set { SetTextureScale(MAIN_TEXTURE, value); }
        }

        #endregion // PROPERTIES



        #region PUBLIC_METHODS

        /// <summary>
        /// True once a value has been set for the property on this material (or on the one it was
        /// copied from); the stand-in has no shader source to list properties from.
        /// </summary>
        public bool HasProperty(int nameID)
        {
            return mProperties.ContainsKey(nameID);
        }

        public void SetColor(string name, Color value)
        {
            mProperties[Shader.PropertyToID(name)] = value;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            mProperties[nameID] = value;
        }

        public void SetVector(int nameID, Vector4 value)
        {
            mProperties[nameID] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            mProperties[Shader.PropertyToID(name)] = value;
        }

        /// <summary>
        /// The texture set for the property, or null.
        /// </summary>
        public Texture GetTexture(string name)
        {
            return GetProperty<Texture>(name, null);
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            mTextureScales[Shader.PropertyToID(name)] = value;
        }

        /// <summary>
        /// Copies the property values, texture scales and offsets, and keywords of mat.
        /// </summary>
        public void CopyPropertiesFromMaterial(Material mat)
        {
            CopyInto(mat.mProperties, mProperties);
            CopyInto(mat.mTextureScales, mTextureScales);
            CopyInto(mat.mTextureOffsets, mTextureOffsets);
            mKeywords.Clear();
            mKeywords.UnionWith(mat.mKeywords);
        }

        public void EnableKeyword(string keyword)
        {
            mKeywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            mKeywords.Remove(keyword);
        }

        #endregion // PUBLIC_METHODS



        #region PRIVATE_METHODS

        T GetProperty<T>(string name, T defaultValue)
        {
            object value;
            return mProperties.TryGetValue(Shader.PropertyToID(name), out value) && value is T ? (T)value : defaultValue;
        }

        static Vector2 GetTextureValue(Dictionary<int, Vector2> values, string name, Vector2 defaultValue)
        {
            Vector2 value;
            return values.TryGetValue(Shader.PropertyToID(name), out value) ? value : defaultValue;
        }

        static void CopyInto<T>(Dictionary<int, T> source, Dictionary<int, T> target)
        {
            target.Clear();
            foreach (var pair in source)
            {
                target.Add(pair.Key, pair.Value);
            }
        }

        #endregion // PRIVATE_METHODS
    }
}
