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
                return null;
            }
            if (mGameObject == null || !mGameObject.IsLive)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = MessageCache.FindMessage(GetType(), methodName, value);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            IEnumerator routine = m.Invoke(this, args) as IEnumerator;
            if (routine == null || mGameObject == null || !mGameObject.IsLive)
            {
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(System.Type type)
        {
            ScriptableObject so = (ScriptableObject)System.Activator.CreateInstance(type, true);
            MethodInfo awake = MessageCache.FindMessage(type, "Awake", null);
            if (awake != null)
            {
                EngineLoop.SafeInvoke(so, awake, null);
            }
            return so;
        }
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
