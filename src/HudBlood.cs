/*
 * Shows directional blood splatters at the screen edges. Awake clones eight templates, hidden, and
 * lays them out around the orthographic camera on this object, one per compass direction. Each
 * direction gets the template named for the opposite side, so a hit from North shows the down
 * sprite at the bottom edge. Splash reveals one splatter and restarts its timer. Update fades each
 * visible splatter's alpha linearly to zero over _lifeTime and then hides it, and hides every
 * visible splatter at once while HdPlatform reports violence disabled.
 */
using UnityEngine;

public class HudBlood : MonoBehaviour
{	
	public GameObject _bloodUp = null;
	public GameObject _bloodDown = null;
	public GameObject _bloodRight = null;
	public GameObject _bloodLeft = null;
	public GameObject _bloodUpRight = null;
	public GameObject _bloodUpLeft = null;
	public GameObject _bloodDownLeft = null;
	public GameObject _bloodDownRight = null;
	
	public float _lifeTime = 1.0f;
	
	private GameObject[] _blood;
	private float[] _currentTime;
	
	private Camera _camera;
	
	void Awake()
	{
		// Eight slots indexed by the cast CombatEnums.Direction value, so the directions used here
		// must cast to 0 through 7.
		_blood = new GameObject[8];
		
		_currentTime = new float[8];
		
		// Instantiate all bloods
			_blood[(int)CombatEnums.Direction.North] = GameObject.Instantiate(_bloodDown) as GameObject;
			_blood[(int)CombatEnums.Direction.North].renderer.enabled = false;
			
			_blood[(int)CombatEnums.Direction.South] = GameObject.Instantiate(_bloodUp) as GameObject;
			_blood[(int)CombatEnums.Direction.South].renderer.enabled = false;
			
			_blood[(int)CombatEnums.Direction.East] = GameObject.Instantiate(_bloodLeft) as GameObject;
			_blood[(int)CombatEnums.Direction.East].renderer.enabled = false;
			
			_blood[(int)CombatEnums.Direction.West] = GameObject.Instantiate(_bloodRight) as GameObject;
			_blood[(int)CombatEnums.Direction.West].renderer.enabled = false;
			
			_blood[(int)CombatEnums.Direction.NorthEast] = GameObject.Instantiate(_bloodDownLeft) as GameObject;
			_blood[(int)CombatEnums.Direction.NorthEast].renderer.enabled = false;
			
			_blood[(int)CombatEnums.Direction.NorthWest] = GameObject.Instantiate(_bloodDownRight) as GameObject;
			_blood[(int)CombatEnums.Direction.NorthWest].renderer.enabled = false;
			
			_blood[(int)CombatEnums.Direction.SouthEast] = GameObject.Instantiate(_bloodUpLeft) as GameObject;
			_blood[(int)CombatEnums.Direction.SouthEast].renderer.enabled = false;
			
			_blood[(int)CombatEnums.Direction.SouthWest] = GameObject.Instantiate(_bloodUpRight) as GameObject;
			_blood[(int)CombatEnums.Direction.SouthWest].renderer.enabled = false;
		
		_camera = gameObject.GetComponent<Camera>();
		
		
		float	halfOrthographicSize;
		float	aspect;
		float	cameraDepth;
		
		halfOrthographicSize	= _camera.orthographicSize;
		aspect					= _camera.aspect;
		// Splatters are placed one unit along +z from the camera. Their x and y are absolute, so
		// the layout matches the screen edges while the camera is centred on the origin.
		cameraDepth				= _camera.transform.position.z + 1;
		
		Vector3 v = new Vector3(0.0f, 0.0f, 0.0f);
		
		// orthographicSize is half the view height, so plus or minus halfOrthographicSize is the
		// top or bottom edge, and that value times aspect is the right or left edge.
		_blood[(int)CombatEnums.Direction.North].transform.position = new Vector3(0, -halfOrthographicSize, cameraDepth);
		_blood[(int)CombatEnums.Direction.South].transform.position = new Vector3(0, halfOrthographicSize, cameraDepth);
		_blood[(int)CombatEnums.Direction.West].transform.position = new Vector3(-halfOrthographicSize * aspect, 0, cameraDepth);
		
		// Angle of the screen diagonal in degrees (57.29578 converts radians). At a 16:9 aspect of
		// 1.778, Atan2(1, 1.778) is about 29.4 degrees, so the corner sprite tilts to follow the
		// diagonal. This is added to the template's own rotation.
		v.z = Mathf.Atan2( (      1), aspect) * 57.29578f;
		_blood[(int)CombatEnums.Direction.NorthWest].transform.position = new Vector3(-halfOrthographicSize * aspect, -halfOrthographicSize, cameraDepth);
		_blood[(int)CombatEnums.Direction.NorthWest].transform.Rotate(v, Space.World );
		
		// The top-left and bottom-right corners use the negative diagonal angle, about -29.4
		// degrees at 16:9. The other two corners use the positive angle.
		v.z = Mathf.Atan2( (    - 1), aspect) * 57.29578f;
		_blood[(int)CombatEnums.Direction.SouthWest].transform.position = new Vector3(-halfOrthographicSize * aspect, halfOrthographicSize, cameraDepth);
		_blood[(int)CombatEnums.Direction.SouthWest].transform.Rotate(v, Space.World );
		
		_blood[(int)CombatEnums.Direction.East].transform.position = new Vector3(halfOrthographicSize * aspect, 0.0f, cameraDepth);
		
		v.z = Mathf.Atan2( (    - 1), aspect) * 57.29578f;
		_blood[(int)CombatEnums.Direction.NorthEast].transform.position = new Vector3(halfOrthographicSize * aspect, -halfOrthographicSize, cameraDepth);
		_blood[(int)CombatEnums.Direction.NorthEast].transform.Rotate(v, Space.World );
		
		v.z = Mathf.Atan2( (      1), aspect) * 57.29578f;
		_blood[(int)CombatEnums.Direction.SouthEast].transform.position = new Vector3(halfOrthographicSize * aspect, halfOrthographicSize, cameraDepth);
		_blood[(int)CombatEnums.Direction.SouthEast].transform.Rotate(v, Space.World );
		
	}
	
	public void Splash(CombatEnums.Direction direction)
	{
		int directionIndex = (int)direction;
		_blood[directionIndex].renderer.enabled = true;
		// Resetting the timer restarts the fade from full alpha, even if this splatter was already
		// fading.
		_currentTime[(int)direction] = 0;
	}
	
    void Update()
    {
		int numberBlood = _blood.Length;
		
		Color newColor;
		// One mid-grey colour is reused across the loop, and only its alpha changes per splatter.
		newColor.r = 0.5f;
		newColor.g = 0.5f;
		newColor.b = 0.5f;
		newColor.a = 1f;
		for (int i=0; i<numberBlood; i++)
		{
			if (_blood[i].renderer.enabled)
			{
				if (!HdPlatform.Instance.ViolenceEnabled)
				{
					_blood[i].renderer.enabled = false;
					continue;
				}
				
				_currentTime[i] += Time.deltaTime;
				// Linear fade: with _lifeTime 1, alpha is 0.75 after 0.25 s. The splatter is
				// hidden on the first frame alpha drops below zero.
				float alpha = 1 - _currentTime[i] / _lifeTime;
				if (alpha < 0)
				{
					_blood[i].renderer.enabled = false;
				}
				else
				{
					newColor.a = alpha;
					// Reading renderer.material gives this renderer its own material instance, so
					// each splatter fades independently.
					_blood[i].renderer.material.SetColor("_Color", newColor);
				}
			}
		}
    }
}
