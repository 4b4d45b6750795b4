/*
 * Contract for lending a MonoBehaviour to callers and releasing it afterwards.
 */
using UnityEngine;

namespace Zenmetor.PushNotifications.Routining
{
    public interface IMonoBehaviourProvider
    {
        MonoBehaviour monoBehaviour { get; }
        void Release();
    }
}
