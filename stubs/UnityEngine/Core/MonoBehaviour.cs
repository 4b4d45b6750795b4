// Stand-in for UnityEngine.MonoBehaviour (coroutines on top of the engine loop), ScriptableObject and TextAsset.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Coroutines

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                // A null routine gives null in this stub, unlike Unity, which throws a
                // NullReferenceException.
                return null;
            }
            if (mGameObject == null || !mGameObject.IsLive)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public sealed class TextAsset : Object
    {
        private byte[] mBytes;
        private string mText;

        public TextAsset()
        {
        }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            mBytes = bytes;
        }

        public string text
        {
            get
            {
                if (mText == null)
                {
                    mText = mBytes == null ? string.Empty : Resources.DecodeText(mBytes);
                }
                return mText;
            }
        }

        public byte[] bytes
        {
            get { return mBytes ?? new byte[0]; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
