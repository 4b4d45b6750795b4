// Stand-in for UnityEngine: Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter and Mesh. Nothing
// is drawn; renderers keep their materials, meshes keep their arrays.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool mEnabled = true;
        private Material[] mSharedMaterials = new Material[0];
        // The renderer whose own materials these are: a copy made by Instantiate makes its own again.
        private Renderer mInstancedBy;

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
                Material[] shared = (Material[])mSharedMaterials.Clone();
                shared[0] = value;
                mSharedMaterials = shared;
                mInstancedBy = null;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mSharedMaterials.Clone(); }
            set
            {
                mSharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                mInstancedBy = null;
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
                mInstancedBy = this;
            }
        }

        public Material[] materials
        {
            get
            {
                if (mInstancedBy != this)
                {
                    Material[] shared = mSharedMaterials.Length > 0 ? mSharedMaterials : new Material[] { new Material((Shader)null) };
                    Material[] own = new Material[shared.Length];
                    for (int i = 0; i < shared.Length; i++)
                    {
                        if (shared[i] != null)
                        {
                            own[i] = new Material(shared[i]);
                            own[i].name = shared[i].name + " (Instance)";
                        }
                    }
                    mSharedMaterials = own;
                    mInstancedBy = this;
                }
                return (Material[])mSharedMaterials.Clone();
            }
            set
            {
                sharedMaterials = value;
                mInstancedBy = this;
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
        // As in Unity, a renderer with no bones gives an empty array.
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
    }

    public class MeshFilter : Component
    {
        private Mesh mSharedMesh;
        private MeshFilter mInstancedBy;

        public Mesh sharedMesh
        {
            get { return mSharedMesh; }
            set
            {
                mSharedMesh = value;
                mInstancedBy = null;
            }
        }

        // The filter's own copy of its mesh, made on first use (an empty mesh when it has none).
        public Mesh mesh
        {
            get
            {
                if (mInstancedBy != this)
                {
                    // The copy keeps the mesh's name unchanged here, whereas Unity gives the
                    // filter's own copy the name with " Instance" added.
                    mSharedMesh = mSharedMesh != null ? mSharedMesh.Copy() : new Mesh();
                    mInstancedBy = this;
                }
                return mSharedMesh;
            }
            set
            {
                mSharedMesh = value;
                mInstancedBy = this;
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
        /// <summary>
        /// Arrays are stored here whatever their length, whereas Unity rejects uv or colors whose
        /// length differs from the vertex count and logs an error.
        /// </summary>
        public Vector2[] uv { get { return Copy(mUv); } set { mUv = Copy(value); } }
        public Color[] colors { get { return Copy(mColors); } set { mColors = Copy(value); } }
        /// <summary>
        /// Indices are stored unchecked here, whereas Unity refuses triangles that point past the
        /// vertex count and logs an error.
        /// </summary>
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
