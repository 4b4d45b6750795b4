// Stand-in for UnityEngine's yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame)
// and AsyncOperation / AssetBundleRequest, which the engine loop's coroutine runner waits on.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal object mWaitingOn;
        internal float mWaitUntil;
        internal int mYieldFrame;
        internal bool mDone;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool mIsDone;
        internal float mProgress;

        public AsyncOperation()
        {
        }

        public bool isDone
        {
            get { return mIsDone; }
        }

        public float progress
        {
            get { return mIsDone ? 1f : mProgress; }
        }

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>
        /// isDone stays false until this internal call, which also sets progress to 1.
        /// </summary>
        internal void Complete()
        {
            mProgress = 1f;
            mIsDone = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object mAsset;

        public Object asset
        {
            get { return mAsset; }
        }
    }
}
