/*
 * Keeps a UI element positioned over a world point. Each frame, when enabled and a main camera
 * exists, it projects _worldPosition to the screen with the main camera, maps that point back to
 * world space with the UI camera, and writes the result as the element's local position.
 */
using UnityEngine;

public class WorldToScreenFixer : MonoBehaviour 
{
    #region private fields
	
	private Transform _transform;
    private Transform _uiCameraTransform;

    #endregion //private fields
    
    #region unity hooks
	
    void Start()
    {
    	_transform = this.gameObject.transform;
		// _uiCamera must be assigned before Start, because Update relies on both cached
		// transforms.
		_uiCameraTransform = _uiCamera.transform;
    }    
    
	void Update()
    {
        if(_autoSetScreenPosition && Camera.main != null)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(_worldPosition);
			Vector3 _uiPosition = _uiCamera.ScreenToWorldPoint(screenPos);
			
			// Offset y by the UI camera height and keep z zero
			_uiPosition = new Vector3(_uiPosition.x, _uiPosition.y - _uiCameraTransform.position.y, 0);
			_transform.localPosition = _uiPosition;
        }
    }

    #endregion //unity hooks
    
    #region public fields
    
	public Vector3 _worldPosition;
	public bool _autoSetScreenPosition;
	public Camera _uiCamera;
    
    #endregion //public fields
}
