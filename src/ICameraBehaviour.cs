/*
 * Contract for a camera behaviour that is updated with a camera and can be stopped.
 */
using UnityEngine;

public interface ICameraBehaviour
{
    CameraController Controller { get; }

    void Update(Camera camera);
    void Stop();
}
