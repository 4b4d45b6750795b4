/*
 * Plays a timed, camera-facing multi-layer sprite effect. The constructor clones every child of a
 * template object into hidden layer objects, each set slightly apart in z, and Start places and
 * reveals them. Animate must then be called once per frame: it advances the layers' UV animation,
 * turns each layer toward the camera with an extra spin from the stored angle, and hides
 * everything once the accumulated time reaches the animation length. Finished and TimeStamp let a
 * caller pool instances and choose which one to reuse.
 */
using UnityEngine;

public class GenericEffect
{
	AnimationUV[]	_animationUV;
	Animation[]		_animation;
	Vector3[]		_offset;
	
	GameObject[]	_planeLayer;
	
	int				_layerNumber;
	
	float			_animationTime;
	float			_currentAnimationTime;
	float			_angle;	
	
	bool			_finished;
	
	float _timeStamp;
	
	Camera 			_camera;
	
	public GenericEffect (float animationTime, GameObject effect)
	{	
		_camera = Camera.main;
		
		_animationTime = animationTime;
		
		Transform t	= effect.transform;
		_layerNumber = t.childCount;
		
		_planeLayer = new GameObject[_layerNumber];
		_animationUV = new AnimationUV[_layerNumber];
		_animation = new Animation[_layerNumber];
		_offset = new Vector3[_layerNumber];
		int i = 0;
		foreach (Transform child in t)
		{
			_planeLayer[i] = GameObject.Instantiate(child.gameObject) as GameObject;
			_planeLayer[i].renderer.enabled = false;
			_offset[i].x = 0.0f;
			_offset[i].y = 0.0f;
			// Each later layer sits 0.01 units further toward negative z, e.g. layer 3 at -0.03,
			// so overlapping planes never share one depth.
			_offset[i].z = -0.01f * i;
			_animationUV[i] = _planeLayer[i].GetComponent<AnimationUV>();
			_animation[i] = _planeLayer[i].animation;
			if (_animation[i])
			{
				foreach (AnimationState anim in _animation[i])
				{
					// Scales playback so every clip spans exactly _animationTime: a 2 s clip in a
					// 0.4 s effect gets speed 5.
					anim.speed = anim.length/_animationTime;
				}
			}
			i++;
		}
		
		// A new instance starts out finished, so a pool treats it as free.
		_finished = true;
	}
	
	public float TimeStamp { get{ return _timeStamp; } set {_timeStamp = value;} }
	
	public void Hide()
	{
		for (int i=0; i<_planeLayer.Length; i++) 
		{
			_planeLayer[i].renderer.enabled = false;
		}
	}
	
	public void Start(float angle, Vector3 position)
	{
		_timeStamp = Time.time;
		_angle = angle;
		_finished = false;
		
		for (int i=0; i<_layerNumber; i++) 
		{
			if (_animation[i])
			{
				_animation[i].Play();
			}
			_planeLayer[i].transform.position = position + _offset[i];
			_animationUV[i].Play(_animationTime);
		}
		// One step runs before the layers are shown, so they are already camera-aligned and
		// UV-updated when first drawn.
		Animate();
		ShowAllLayers();
	}
	
	
	public void Animate()
	{
		if (!_finished)
		{
			if (_currentAnimationTime >= _animationTime)
			{
				_finished = true;
				_currentAnimationTime = 0.0f;
				HideAllLayers();
				return;
			}
			AnimateUVLayers();
			AlignToCamera();
			// Time advances after drawing, so the first animated frame is drawn at time 0.
			_currentAnimationTime = _currentAnimationTime + Time.deltaTime;
		}
		
	}
	
	public void AnimateUVLayers()
	{
		for (int i=0; i<_layerNumber; i++) 
		{
			_animationUV[i].Animate(_currentAnimationTime);
		}
	}
	
	public void AlignToCamera()
	{
		for (int i=0; i<_planeLayer.Length; i++) 
		{
			Transform layer = _planeLayer[i].transform;
			// Points the layer's forward axis opposite the camera's forward so it faces the
			// camera, then spins it about world z by angle minus 90 degrees; an angle of 90 adds
			// no spin.
			layer.LookAt(layer.position + _camera.transform.rotation * Vector3.back, _camera.transform.rotation * Vector3.up);
			Vector3 v = new Vector3(0.0f,0.0f,_angle-90);
			layer.Rotate(v, Space.World);
		}
	}
	
	void HideAllLayers()
	{
		for (int i=0; i<_layerNumber; i++) 
		{
			_planeLayer[i].renderer.enabled = false;
		}
	}
	
	void ShowAllLayers()
	{
		for (int i=0; i<_layerNumber; i++) 
		{
			_planeLayer[i].renderer.enabled = true;
		}
	}
	
	public bool Finished()
	{
		return _finished;
	}
}
