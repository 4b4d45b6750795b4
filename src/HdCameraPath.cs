/*
 * Gives a camera position and look-at point for a progress value t along a path, optionally
 * blending toward the end of another path. Init must run first. It initialises the path and, if an
 * end path is set, swaps in an instantiated copy placed under the same parent, so the copy is what
 * gets initialised and sampled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HdCameraPath : MonoBehaviour
{
	public bool Initialized
	{
		get;
		private set;
	}
	
	public float Time
	{
		get{ return m_time; }
		set{ m_time = value; }
	}
	
	//OPTIONS
	public bool LookAt
	{
		get{ return true; }
	}
	
	public float StartFoV
	{ 
		get{ return m_startFoV; }
		set{ m_startFoV = value; }
	}
	
	public float EndFoV
	{
		get{ return m_endFoV; }	
		set{ m_endFoV = value; }
	}
	
	//VALUES
	[SerializeField]
	private float			m_time;
	
	//PATH
	[SerializeField]
	private HdPath 			m_path;
	[SerializeField]
	private Transform 		m_lookAtObj;
	
	[SerializeField]
	private HdCameraPath	m_endPath;
	public int NumPathPoints { get { return m_path.GetNumberOfPoints(); } }
	public HdCameraPath EndPath { get { return m_endPath; } set { m_endPath = value; } }
	
    //TWEENING
    [SerializeField]
    private float m_startFoV = 40;
    [SerializeField]
    private float m_endFoV = 40;
	
    public void Init()
    {
		m_path.Init();	
		if( m_endPath != null )
		{
			//copy the path
			m_endPath = (GameObject.Instantiate( m_endPath.gameObject ) as GameObject).GetComponent<HdCameraPath>();
            if (transform.parent != null)
            {
                Utils.SetParent(m_endPath.transform, transform.parent);
            }
			m_endPath.Init();
		}
		Initialized = true;
    }
	
	//path
	public Vector3 GetPointAt( float t )
	{
        if (m_endPath == null)
        {
            return m_path.GetPointAt( t );
            
        }
		// Blends by t toward the end path's final point; e.g. t = 0.5 gives the midpoint between
		// this path's halfway point and that end point, and t = 1 gives the end point itself.
		return Vector3.Lerp(m_path.GetPointAt( t ), m_endPath.GetPointAt( 1 ), t);
	}
	
	public Vector3 GetLookAtPosition( float t )
	{
		// Without a look-at object the starting look-at point is the world origin.
		Vector3 startlookAtPosition = m_lookAtObj != null ? m_lookAtObj.position : Vector3.zero;
		if( m_endPath != null )
		{
			return Vector3.Lerp( startlookAtPosition, m_endPath.GetLookAtPosition( 1 ), t );
		}
		
		return startlookAtPosition;
	}
	
	//EDITOR STUFF
	public void SetPath( HdPath path )
	{
		m_path = path;
	}
	
    public void SetLookAt(Transform lookAtObj)
    {
        m_lookAtObj = lookAtObj;
    }
}
