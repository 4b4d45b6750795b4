// Stand-in for UnityEngine: Material and Shader. Nothing is drawn; a material keeps its shader and
// the properties set on it (by name), a shader its name; the global shader keywords are kept too.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Shader mShader;
        private Dictionary<string, float> mFloats = new Dictionary<string, float>();
        private Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        private Dictionary<string, Vector4> mVectors = new Dictionary<string, Vector4>();
        private Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> mTextureOffsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> mTextureScales = new Dictionary<string, Vector2>();
        private Dictionary<string, Matrix4x4> mMatrices = new Dictionary<string, Matrix4x4>();

        /// <summary>
        /// Unity offers no public parameterless Material constructor; this one leaves the shader
        /// null.
        /// </summary>
        public Material()
        {
        }

        public Material(Shader shader)
        {
            mShader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            if (source != null)
            {
                name = source.name;
                mShader = source.mShader;
                mFloats = new Dictionary<string, float>(source.mFloats);
                mColors = new Dictionary<string, Color>(source.mColors);
                mVectors = new Dictionary<string, Vector4>(source.mVectors);
                mTextures = new Dictionary<string, Texture>(source.mTextures);
                mTextureOffsets = new Dictionary<string, Vector2>(source.mTextureOffsets);
                mTextureScales = new Dictionary<string, Vector2>(source.mTextureScales);
                mMatrices = new Dictionary<string, Matrix4x4>(source.mMatrices);
            }
        }

        internal override Object CloneAsset()
        {
            Material copy = new Material(this);
            copy.name = name + "(Clone)";
            copy.hideFlags = hideFlags;
            return copy;
        }

        public Shader shader
        {
            get { return mShader; }
            set { mShader = value; }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get
            {
                Vector2 value;
                return mTextureOffsets.TryGetValue("_MainTex", out value) ? value : Vector2.zero;
            }
            set { mTextureOffsets["_MainTex"] = value; }
        }

        public Vector2 mainTextureScale
        {
            get
            {
                Vector2 value;
                return mTextureScales.TryGetValue("_MainTex", out value) ? value : Vector2.one;
            }
            set { SetTextureScale("_MainTex", value); }
        }

        // A shader's properties are not known here: the material has those that were set on it.
        public bool HasProperty(string propertyName)
        {
            return mFloats.ContainsKey(propertyName) || mColors.ContainsKey(propertyName) || mVectors.ContainsKey(propertyName)
                || mTextures.ContainsKey(propertyName) || mTextureOffsets.ContainsKey(propertyName) || mTextureScales.ContainsKey(propertyName) || mMatrices.ContainsKey(propertyName);
        }

        public void SetFloat(string propertyName, float value) { mFloats[propertyName] = value; }
        public void SetColor(string propertyName, Color color) { mColors[propertyName] = color; }
        public void SetVector(string propertyName, Vector4 vector) { mVectors[propertyName] = vector; }
        public void SetTexture(string propertyName, Texture texture) { mTextures[propertyName] = texture; }
        public void SetMatrix(string propertyName, Matrix4x4 matrix) { mMatrices[propertyName] = matrix; }
        public void SetTextureScale(string propertyName, Vector2 scale) { mTextureScales[propertyName] = scale; }

        public Texture GetTexture(string propertyName)
        {
            Texture value;
            return mTextures.TryGetValue(propertyName, out value) ? value : null;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> msShaders = new Dictionary<string, Shader>();
        private static readonly List<string> msGlobalKeywords = new List<string>();

        // The shader of that name: one instance for each name asked for.
        public static Shader Find(string name)
        {
            // Unity returns null for a name with no shader available. Here any non-null name gives
            // a shader, so a caller's fallback for a missing shader never runs.
            if (name == null)
            {
                return null;
            }
            Shader shader;
            if (!msShaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                msShaders[name] = shader;
            }
            return shader;
        }

        public static void EnableKeyword(string keyword)
        {
            if (!msGlobalKeywords.Contains(keyword))
            {
                msGlobalKeywords.Add(keyword);
            }
        }

        public static void DisableKeyword(string keyword)
        {
            msGlobalKeywords.Remove(keyword);
        }
    }
}
