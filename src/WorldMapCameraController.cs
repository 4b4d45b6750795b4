/*
 * Moves a world-map camera by single-finger touch drags and by scripted moves. Each Update first
 * gathers touch state and sets the field of view. It then either glides or snaps toward a target
 * set by MoveToPosition or JumpToPosition, or turns the drag since the last frame into an
 * acceleration on the y = 0 ground plane and integrates speed with damping and a speed cap. Every
 * position is clamped to a box built from WorldBoundsCenter and WorldBoundsSize. Listeners get
 * EventUserDidSwipe when a touch ends and EventMovedToTarget when a target is reached.
 */
using UnityEngine;
using System;

/// <summary>
/// The WorldMapCameraController manages the camera movment. It moves in 2D allowing the user to move fast.
/// </summary>
[RequireComponent(typeof(Camera))]
public class WorldMapCameraController : MonoBehaviour
{	
	#region Public accessors
	public bool MovingToTarget
	{
		get { return _movingToTarget; }
	}
	
	public Vector3 WorldBoundsCenter
	{
		get { return _worldBoundsCenter;  }
		set {  _worldBoundsCenter = value; }
	}
	
	public Vector3 WorldBoundsSize
	{
		get { return _worldBoundsSize; }
		set { _worldBoundsSize = value; }
	}

	#endregion
	#region Unity hooks
	
	void Awake ()
	{
		_hasTouched = false;
	}
	
	void Start()
	{
		// Places the camera at a fixed local position, replacing wherever it sat in the scene.
		gameObject.transform.localPosition = _perspPos;
	}
	#endregion
			
	#region Public methods
	public void Destroy() 
	{
	}
	
	/// <summary>
	/// Changes the MovingToTarget to true
	/// </summary>
	/// <param name='position'>
	/// Position.
	/// </param>
	public void MoveToPosition(Vector3 position)
	{
		if(_ignoreHorizontal)
		{
			// With _ignoreHorizontal set, the target takes the given x and z; otherwise it takes
			// only x and keeps the camera's current z. Height never changes in either case.
			_targetPosition = new Vector3(position.x, gameObject.transform.position.y, position.z);
		}
		else
		{
			_targetPosition = new Vector3(position.x, gameObject.transform.position.y, gameObject.transform.position.z);
		}

		_movingToTarget = true;
		// Zeroing the speed stops drag momentum from carrying on after the scripted move ends.
		_speed = Vector3.zero;
	}

	/// <summary>
	/// Changes the MovingToTarget to false
	/// </summary>
	/// <param name='position'>
	/// Position.
	/// </param>
	public void JumpToPosition(Vector3 position)
	{
		if(_ignoreHorizontal)
		{
			_targetPosition = new Vector3(position.x, gameObject.transform.position.y, position.z);
		}
		else
		{
			_targetPosition = new Vector3(position.x, gameObject.transform.position.y, gameObject.transform.position.z);
		}
		
		_movingToTarget = false;
		// The jump flag makes the next MoveToTargetUpdate place the camera at the clamped target
		// at once and raise EventMovedToTarget.
		_jumpingToTarget = true;
		_speed = Vector3.zero;
	}
	
	public void EnableInput()
	{
		_inputEnable = true;
	}
	
	public void DisableInput()
	{
		_inputEnable = false;
	}
	
	#endregion
	
	#region Unity Hooks
	
	void Update()
	{
		if (_inputEnable)
		{
			if (Input.touches.Length > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					// On the first began-phase touch, the start point is stored for the swipe
					// length. _lastPointerPosition is reset so that the first drag frame moves
					// nothing.
					_pointerPosition = Input.GetTouch(0).position;
					if (!_hasTouched)
					{
						_initialPosition = _pointerPosition;
					}
					_hasTouched = true;
					_lastPointerPosition = _pointerPosition;
				}
			}
			
			if (Input.touches.Length > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Ended ||
				    Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					if (_hasTouched)
					{
						if (EventUserDidSwipe != null)
						{
							// The swipe length is the screen-pixel distance from where the touch
							// began to the pointer position that ControlUpdate last consumed.
							EventUserDidSwipe(Math.Abs((_initialPosition - _lastPointerPosition).magnitude));
						}
					}
					_hasTouched = false;
				}
			}
			

			if (_hasTouched)
			{
				if (Input.touches.Length > 0)
				{
					_pointerPosition = Input.GetTouch(0).position;
				}
				else
				{
					_hasTouched = false;
				}
			}
		}
		
		// _fov is set only to 55 in this class, so the floor of 1 matters only if that value is
		// changed.
		if (_fov < 1)
		{
			camera.fieldOfView = 1;
		}
		else
		{
			camera.fieldOfView = _fov;
		}

		// Scripted moves take priority. While one runs, touches still update the pointer state but
		// do not move the camera.
		if (_movingToTarget || _jumpingToTarget)
		{
			MoveToTargetUpdate();
		}
		else
		{
			ControlUpdate();
		}
	}
	
	/// <summary>
	/// Moves the camera towards the target position
	/// </summary>
	void MoveToTargetUpdate()
	{
		// Clamp target and move position to the bounds
		Bounds worldBounds = new Bounds(_worldBoundsCenter, _worldBoundsSize);
		// Clamping the target means a target outside the bounds ends at the nearest point of the
		// box, and arrival is measured against that point.
		_targetPosition	= ClampToBounds(_targetPosition, worldBounds);
		
		Vector3 targetDirection = _targetPosition - gameObject.transform.position;
		
		float distance = targetDirection.magnitude;
		
		if (distance < _minClampDistance || _jumpingToTarget)
		{
			gameObject.transform.position = _targetPosition;
			if (EventMovedToTarget != null)
			{
				EventMovedToTarget();
			}
			
			_movingToTarget = false;
			_jumpingToTarget = false;
			return;
		}

		// Each step is proportional to the remaining distance, so the approach slows steadily.
		// With speed 4 at 60 fps, each frame covers about 4/60, or 6.7 percent, of the gap until
		// the gap falls below _minClampDistance.
		gameObject.transform.position += (targetDirection * _moveToTargetSpeed * Time.deltaTime);
	}
	
	/// <summary>
	/// Controls User Update
	/// </summary>
	void ControlUpdate()
	{
		// Calculate desired acceleration
		_acceleration = Vector3.zero;
		
		if (_hasTouched)
		{
			Vector3 lastPosition = RaycastIntoPlane(_lastPointerPosition);
			Vector3 currentPosition = RaycastIntoPlane(_pointerPosition);
			Vector3 dist = lastPosition - currentPosition;
			_lastPointerPosition = _pointerPosition;
			
			// Both screen points are projected onto the ground plane, so the drag is measured in
			// world units. Because dist is last minus current, the camera moves opposite to the
			// finger. The acceleration that follows scales the gap between drag velocity and
			// current speed by 1/deltaTime and the smoother, so a smoother of 0.6 closes about 60
			// percent of that gap in one frame, up to the 3500 cap.
			Vector3 velocity = dist * (1.0f / Time.deltaTime);
			
			// Increase / reduce acceleration based on the difference with the current speed
			_acceleration = (velocity - _speed) * (1.0f / Time.deltaTime) * _accelerationSmoother;
			
			// Clamp to max acceleration
			if (_acceleration.magnitude > _maxAcceleration) 
			{
				_acceleration = (_maxAcceleration / _acceleration.magnitude) * _acceleration;
			}
			
			if(_ignoreHorizontal)
			{
				// This zeroes z, not x, so with _ignoreHorizontal set a drag pans only along x; y
				// is already zero because both projected points lie on the plane.
				_acceleration = new Vector3(_acceleration.x, _acceleration.y, 0);
			}
		}

		Integrate();
	}

	void Integrate()
	{
		Bounds bounds = new Bounds(_worldBoundsCenter, _worldBoundsSize);
		
		// Update speed
		_speed += _acceleration * Time.deltaTime;
		
		// Update position
		gameObject.transform.position = 
			ClampToBounds(gameObject.transform.position + _speed * Time.deltaTime, bounds);
		
		// Apply damping
		_speed -= _speed * Time.deltaTime * _damping;
		
		// Damping removes deltaTime × 5 of the speed each frame, about 8 percent at 60 fps. The
		// cap of 70 units per second is applied after damping, so the speed stored between frames
		// never exceeds it.
		if (_speed.magnitude > _maxSpeed) 
		{
			_speed = (_maxSpeed / _speed.magnitude) * _speed;
		}
	}

	#region Private methods
	
	Vector3 ClampToBounds(Vector3 position, Bounds bounds)
	{
		// Clamps each axis separately to the box edges; a 100 × 100 × 100 box centred at the
		// origin limits x, y and z to −50..50.
		return Vector3.Max(bounds.min, Vector3.Min(position, bounds.max));
	}

	Vector3 RaycastIntoPlane(Vector3 pointerPosition) 
	{
		// The plane through the origin with an upward normal is the ground at y = 0; the hit point
		// is read from the ray at the distance Raycast reports.
		Plane plane = new Plane(new Vector3(0, 1, 0), 0);
		float enter; //outputs where the ray intersects the plane
		Ray ray = camera.ScreenPointToRay(pointerPosition);
		plane.Raycast(ray, out enter);
		return ray.GetPoint(enter);
	}
	#endregion
	#endregion 
	#region Public fields
	public Vector3 _worldBoundsCenter;
	public bool _ignoreHorizontal;
	#endregion
	#region Private fields
	public float _damping = 5f;
	public float _accelerationSmoother = 0.6f;
	public Vector3 _worldBoundsSize = new Vector3(100, 100, 100);
	bool _hasTouched;
	Vector3 _pointerPosition;
	Vector3 _lastPointerPosition;
	bool _inputEnable = true;
	
	Vector3 _targetPosition;
	bool _movingToTarget;
	bool _jumpingToTarget;
	
	float _maxSpeed = 70;
	float _maxAcceleration = 3500;
	
	Vector3 _speed;
	Vector3 _acceleration;
	/// <summary>
	/// This is the fraction of the remaining distance covered per second during a glide, not a
	/// fixed speed.
	/// </summary>
	public float _moveToTargetSpeed = 4;
	public float _minClampDistance = 0.05f;
	Vector3 _initialPosition;
	
	float _fov = 55;
	
	Vector3 _perspPos = new Vector3(24, 52, -12);
	
	public Action EventMovedToTarget;
	public Action<float> EventUserDidSwipe;
	#endregion
}
