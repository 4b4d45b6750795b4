/*
 * Contract for one video ad source: it can be activated and shown when available, and it raises
 * start, finish and reward events, the reward carrying an amount.
 */
using System;

namespace Zenmetor.VideoAds.Providers
{
    public interface IProviderImpl
    {
        event Action onStarted;
        event Action onFinished;
        event Action<uint> onReward;

        void Activate();
        void Deactivate();
        void Show();
        bool isAvailable { get; }
        uint GetExpectedReward();

        string debugInfo { get; }
    }
}
