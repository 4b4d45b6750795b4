// Stand-in for UnityEngine: Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter and Mesh. Nothing
// is drawn; renderers keep their materials, meshes keep their arrays.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool mEnabled = true;
        private Material[] mSharedMaterials = new Material[0];
        private bool mInstanced;

        public bool enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        public Material sharedMaterial
        {
            get { return mSharedMaterials.Length > 0 ? mSharedMaterials[0] : null; }
            set
            {
                if (mSharedMaterials.Length == 0)
                {
                    mSharedMaterials = new Material[1];
                }
                mSharedMaterials[0] = value;
                mInstanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mSharedMaterials.Clone(); }
            set
            {
                mSharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                mInstanced = false;
            }
        }

        // The renderer's own copies of its materials, made on first use (a blank material stands in
        // for missing art).
        public Material material
        {
            get
            {
                Material[] own = materials;
                return own.Length > 0 ? own[0] : null;
            }
            set
            {
                sharedMaterial = value;
                mInstanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!mInstanced)
                {
                    if (mSharedMaterials.Length == 0)
                    {
                        mSharedMaterials = new Material[] { new Material((Shader)null) };
                    }
                    for (int i = 0; i < mSharedMaterials.Length; i++)
                    {
                        Material shared = mSharedMaterials[i];
                        if (shared != null)
                        {
                            Material copy = new Material(shared);
                            copy.name = shared.name + " (Instance)";
                            mSharedMaterials[i] = copy;
                        }
                    }
                    mInstanced = true;
                }
                return (Material[])mSharedMaterials.Clone();
            }
            set
            {
                sharedMaterials = value;
                mInstanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public bool updateWhenOffscreen { get; set; }
    }

    public class MeshFilter : Component
    {
        private Mesh mSharedMesh;
        private bool mInstanced;

        public Mesh sharedMesh
        {
            get { return mSharedMesh; }
            set
            {
                mSharedMesh = value;
                mInstanced = false;
            }
        }

        // The filter's own copy of its mesh, made on first use (an empty mesh when it has none).
        public Mesh mesh
        {
            get
            {
                if (!mInstanced)
                {
                    mSharedMesh = mSharedMesh != null ? mSharedMesh.Copy() : new Mesh();
                    mInstanced = true;
                }
                return mSharedMesh;
            }
            set
            {
                mSharedMesh = value;
                mInstanced = true;
            }
        }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] mVertices = new Vector3[0];
        private Vector2[] mUv = new Vector2[0];
        private Color[] mColors = new Color[0];
        private int[] mTriangles = new int[0];

        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy.name = name;
            copy.mVertices = Copy(mVertices);
            copy.mUv = Copy(mUv);
            copy.mColors = Copy(mColors);
            copy.mTriangles = Copy(mTriangles);
            return copy;
        }

        internal override Object CloneAsset()
        {
            Mesh copy = Copy();
            copy.name = name + "(Clone)";
            return copy;
        }

        private static T[] Copy<T>(T[] value)
        {
            return value != null ? (T[])value.Clone() : new T[0];
        }

        public Vector3[] vertices { get { return Copy(mVertices); } set { mVertices = Copy(value); } }
        public Vector2[] uv { get { return Copy(mUv); } set { mUv = Copy(value); } }
        public Color[] colors { get { return Copy(mColors); } set { mColors = Copy(value); } }
        public int[] triangles { get { return Copy(mTriangles); } set { mTriangles = Copy(value); } }
        public int vertexCount { get { return mVertices.Length; } }

        public void Clear()
        {
            mVertices = new Vector3[0];
            mUv = new Vector2[0];
            mColors = new Color[0];
            mTriangles = new int[0];
        }
    }
}
