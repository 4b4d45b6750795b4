/*
 * Progress generators that return values from 0 to 1 on each Current call. Linear steps a fixed
 * amount per call. EasyInOut follows an accelerate, cruise, decelerate motion over frame time, and
 * Reset restarts either one from 0.
 */
using UnityEngine;

interface Interpolation {
    void Reset();
    float Current();
}

public class Linear : Interpolation {
    private float _speed;
    private float _progress;

    public Linear(float speed) {
        _speed = speed;
    }

    public void Reset() {
        _progress = 0;
    }

    public float Current() {
        // Progress advances before sampling, so the first call returns _speed rather than 0, and
        // Mathf.Lerp clamps the result at 1: speed 0.25 gives 0.25, 0.5, 0.75, 1, 1.
        return Mathf.Lerp(0f, 1f, _progress += _speed);
    }
}

public class EasyInOut : Interpolation {

    private float _currentValue;

    private float _totalTime;
    private float _elapsedTime;

    private float _t1;
    private float _t2;
    private float _t3;

    private float _s1;
    private float _s2;
    private float _s3;

    private float _maxVel;
    private float _acceleration;
    private float _deceleration;

    public EasyInOut(float maxVel, float acceleration, float deceleration) {
        Setup(maxVel, acceleration, deceleration);
    }

    public void Reset() {
        Setup(_maxVel, _acceleration, _deceleration);
    }

    /// <summary>
    /// The phases cover a total distance of 1. Example: maxVel 1, acceleration 4, deceleration 4
    /// gives t1 0.25, s1 0.125, t3 0.25, s3 0.125, s2 0.75, t2 0.75, and a total of 1.25 seconds.
    /// </summary>
    public void Setup(float maxVel, float acceleration, float deceleration) {
        _maxVel = maxVel;
        _acceleration = acceleration;
        _deceleration = deceleration;

        _t1 = _maxVel / _acceleration;
        _s1 = _acceleration * (_t1 * _t1) / 2;

        _t3 = _maxVel / _deceleration;
        _s3 = _maxVel * _t3 - _deceleration * (_t3 * _t3) / 2;

        _s2 = 1 - _s3 - _s1;
        _t2 = (_s2) / _maxVel;

        _totalTime = _t1 + _t2 + _t3;
        _elapsedTime = 0;
        _currentValue = 0;
    }

    /// <summary>
    /// Samples at the elapsed time before adding Time.deltaTime, so the first call returns 0; once
    /// the total time has passed it returns exactly 1.
    /// </summary>
    public float Current() {
        if (_elapsedTime < _totalTime) {
            float s = 0;
            float t = 0;

            if (_elapsedTime < _t1) {
                t = _elapsedTime;
                s = _acceleration * (t * t) / 2;
            }
            else if (_elapsedTime < _t1 + _t2) {
                t = _elapsedTime - _t1;
                s = _s1 + _maxVel * t;
            }
            else {
                t = _elapsedTime - _t1 - _t2;
                s = _s1 + _s2 + _maxVel * t - _deceleration * (t * t) / 2;
            }
            _elapsedTime += Time.deltaTime;
            _currentValue = s;
        }
        else {
            _currentValue = 1;
        }
        return _currentValue;
    }
}
