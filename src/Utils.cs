/*
 * Static helpers for Unity objects: null-checked destruction, copying and resetting transforms
 * through extension methods, finding GameObjects across the scene, tinting meshes, converting
 * points between cameras and projecting them onto planes, and mapping a hardware string to a
 * device model.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Utils  
{
	public enum IphoneGeneration {iPhone1, iPhone3G, iPhone3GS, iPhone4, iPhone4S, iPhone5, iPod1Gen, iPod2Gen, iPod3Gen, iPod4Gen, iPad1, iPad2, iPad3, Unknown};
	/// <summary>
	/// Uses deferred Destroy, so the object remains until the end of the current frame.
	/// </summary>
	public static void SafeDestroy( Object obj ) { if( obj != null ) Object.Destroy( obj ); }
	/// <summary>
	/// Unlike the single-object overload, this destroys at once, and with allowDestroyingAssets set
	/// to true it can remove assets permanently.
	/// </summary>
	public static void SafeDestroy( Object[] objArray ) { 
		if( objArray != null && objArray.Length > 0)
		{
			foreach(Object obj in objArray)
			{
				if(obj != null)
				{
					Object.DestroyImmediate(obj, true);					
				}
			}
		}
	}
	
	/// <summary>
	/// Tint a initialized gameObject.
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	/// <param name='tint'>
	/// Tint.
	/// </param>
	public static void Tint(GameObject obj, Color tint)
	{
		// obj must have a MeshFilter. Reading mf.mesh gives the filter its own mesh instance, so
		// only this object is tinted, and every vertex gets the same colour.
		MeshFilter mf = obj.GetComponent<MeshFilter>();
		Color[] colors = new Color[mf.mesh.vertexCount];
		for (int i = 0; i < colors.Length; i++)
			colors[i] = tint;
		mf.mesh.colors = colors; 
	}

	/// <summary>
	/// Writes the old world position into localPosition and puts back the old local rotation and
	/// scale, so the old world coordinates become offsets from the new parent.
	/// </summary>
	public static void SetParent(this Transform transform, Transform parent)
	{
		Vector3 savedGlobalPosition = transform.position;
		Quaternion savedGlobalRotation = transform.localRotation;
		Vector3 savedGlobalScale = transform.localScale;
		transform.parent = parent;
		transform.localPosition = savedGlobalPosition;
		transform.localRotation = savedGlobalRotation;
		transform.localScale = savedGlobalScale;
	}
	
	public static void SetLocal(this Transform transform, Transform newTransform)
	{
		transform.localPosition = newTransform.localPosition;
		transform.localRotation = newTransform.localRotation;
		transform.localScale = newTransform.localScale;
	}

	public static void SetLocal(this Transform transform, HdSQT newTransform)
	{
		transform.localPosition = newTransform.Translation;
		transform.localRotation = newTransform.Rotation;
		transform.localScale = newTransform.Scale;
	}

	public static void DestroyAllChildren(this Transform transform)
	{
		// childCount is read once, and Destroy is deferred, so children keep their indices while
		// the loop runs.
		int childCount = transform.childCount;
		for (int ii = 0; ii < childCount; ii++)
		{
			UnityEngine.Object.Destroy(transform.GetChild(ii).gameObject);
		}
	}

	public static List<GameObject> FindGameObjectsWithName(string name) {		
		// Scans every active GameObject in the loaded scenes, comparing names without regard to
		// case; the cost grows with scene size.
		return UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Select(x => x as GameObject).Where(x => x.name.Equals(name, System.StringComparison.OrdinalIgnoreCase)).ToList();
	}

	public static List<GameObject> FindGameObjectsWithComponent<T>( ) where T : Component {
		// Distinct collapses GameObjects that carry several T components into one entry.
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Select( x => (x as Component).gameObject).Distinct().ToList();
	}

	public static void DestroyComponent(Component component) {
		UnityEngine.Object.Destroy(component);
	}

	public static void DestroyGameObject(GameObject gameObj) {
		UnityEngine.Object.Destroy(gameObj);
	}

	public static void DestroyGameObjectImmediate(GameObject gameObj) {
		UnityEngine.Object.DestroyImmediate(gameObj);
	}

	public static Vector3 GetUIPosFrom3DPoint( Vector3 position3d ) {
		return Vector3.zero;
	}

	/// <summary>
	/// Goes from world to screen through Camera.main, then back into world space through uiCamera,
	/// and subtracts the UI camera's height from y. Returns zero when there is no main camera.
	/// </summary>
	public static Vector3 GetUIPosFrom3DPointWorldMap( Vector3 position3d, Camera uiCamera ) {
		if(Camera.main != null)
		{
			Vector3 worldPoint = Camera.main.WorldToScreenPoint( position3d );
			Vector3 uiPoint = uiCamera.ScreenToWorldPoint( worldPoint );
			uiPoint = new Vector3( uiPoint.x, uiPoint.y - uiCamera.transform.position.y, uiPoint.z );
			return uiPoint;
		}
		
		return Vector3.zero;
	}

	/// <summary>
	/// GetDistanceToPoint is signed along the normal, so subtracting normal times distance lands
	/// the point on the plane. planeForward should be unit length, because the plane normalises it
	/// when measuring but the subtraction uses it as given.
	/// </summary>
	public static Vector3 ProjectPointOnPlane( Vector3 worldPoint, Vector3 planePoint, Vector3 planeForward){
		Vector3 projectedPoint = Vector3.zero;
		
		Plane p = new Plane(planeForward, planePoint );
		float dist = p.GetDistanceToPoint(worldPoint);
		projectedPoint = worldPoint - planeForward * dist;
		return projectedPoint;
	}
	
	
	public static Vector3 GetUIPosFrom3DPoint( Transform position3d ) {
		return GetUIPosFrom3DPoint( position3d.position );
	}	

	/// <summary>
	/// Sets the local transform to identity: origin, no rotation, unit scale.
	/// </summary>
	public static void ResetXform(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
		transform.localScale = Vector3.one;
	}

	public static string GetIPhoneHWMachine() {
		return null;
	}
	
	public static bool IsIphoneGeneration(string id) {
		return GetIPhoneHWMachine().StartsWith(id);
	}

	/// <summary>
	/// The first matching prefix wins. "iPhone1,1" and "iPhone1,2" are told apart by their full
	/// prefix, later families match on the family number alone, and any other string stays Unknown.
	/// </summary>
	public static IphoneGeneration GetIphoneGeneration() {
		IphoneGeneration generation = IphoneGeneration.Unknown;
		if (GetIPhoneHWMachine().StartsWith("iPhone1,1")) {
			generation = IphoneGeneration.iPhone1;
		} else if (GetIPhoneHWMachine().StartsWith("iPhone1,2")) {
			generation = IphoneGeneration.iPhone3G;
		} else if (GetIPhoneHWMachine().StartsWith("iPhone2")) {
			generation = IphoneGeneration.iPhone3GS;
		} else if (GetIPhoneHWMachine().StartsWith("iPhone3")) {
			generation = IphoneGeneration.iPhone4;
		} else if (GetIPhoneHWMachine().StartsWith("iPhone4")) {
			generation = IphoneGeneration.iPhone4S;
		} else if (GetIPhoneHWMachine().StartsWith("iPhone5")) {
			generation = IphoneGeneration.iPhone5;
		} else if (GetIPhoneHWMachine().StartsWith("iPod1")) {
			generation = IphoneGeneration.iPod1Gen;
		} else if (GetIPhoneHWMachine().StartsWith("iPod2")) {
			generation = IphoneGeneration.iPod2Gen;
		} else if (GetIPhoneHWMachine().StartsWith("iPod3")) {
			generation = IphoneGeneration.iPod3Gen;
		} else if (GetIPhoneHWMachine().StartsWith("iPod4")) {
			generation = IphoneGeneration.iPod4Gen;
		} else if (GetIPhoneHWMachine().StartsWith("iPad1")) {
			generation = IphoneGeneration.iPad1;
		} else if (GetIPhoneHWMachine().StartsWith("iPad2")) {
			generation = IphoneGeneration.iPad2;
		} else if (GetIPhoneHWMachine().StartsWith("iPad3")) {
			generation = IphoneGeneration.iPad3;
		}
		return generation;
	}
}
