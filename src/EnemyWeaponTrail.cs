using UnityEngine;
using System.Security.Cryptography;

[RequireComponent (typeof (MeshRenderer))]
[RequireComponent (typeof (MeshFilter))]
public class EnemyWeaponTrail : MonoBehaviour 
{
	public const int MAX_SAMPLED_POINTS	= 50;
	public const float SAMPLE_DISTANCE_SQUARED_THRESHOLD = 0.01f;
	
	
	// Trail length parameters
	public float _lifeTime				= 0.6f;
	public float _maxTrailLength		= 4.0f;
	public float _fadeTime				= 0.2f;
	
	// Meshes
	private Mesh					_mesh;
	
	// Sampled data
	private Vector3[]				_sampledPositionsA;
	private Vector3[]				_sampledPositionsB;
	private float[]					_sampledDistance;
	private float					_totalDistance;
	private float[]					_sampleTimeStamp;
	private int						_sampleCurrentIndex;
	private int						_sampleStartIndex;
	private int 					_sampleNumber;
	
	private Vector3					_sampleVelocityA;
	private Vector3					_sampleVelocityB;
	
	private float 					_currentFadeTime;
	
	// Data from game
	private GameObject				_trailNodeA;
	private GameObject				_trailNodeB;
	
	// Trail status
	private bool					_stopping;
	
	// System
	private AnimationUtil			_animationUtil;
	
	/*-----------------------------------------------
	 |				Initialization
	 *----------------------------------------------*/
	void Start () 
	{
		// read mesh and clear it
		MeshFilter filter = 	GetComponent<MeshFilter>();
		_mesh			=		filter.mesh;
		_mesh.Clear();
		
		// Allocate array of samples
		_sampledPositionsA		= new Vector3[MAX_SAMPLED_POINTS];
		_sampledPositionsB		= new Vector3[MAX_SAMPLED_POINTS];
		
		_sampleTimeStamp		= new float[MAX_SAMPLED_POINTS];
		_sampledDistance		= new float[MAX_SAMPLED_POINTS];
		
		for(int sample = 0; sample < MAX_SAMPLED_POINTS; ++sample)
		{
			_sampledPositionsA[sample] = new Vector3(0.0f, 0.0f, 0.0f);
			_sampledPositionsB[sample] = new Vector3(0.0f, 0.0f, 0.0f);
		}
		
		// Remove effect
		_sampleCurrentIndex	= 0;
		_sampleStartIndex	= 0;
		_sampleNumber		= 0;
		
		_stopping			= true;
	}
	
	/*-----------------------------------------------
	 |				Initialization
	 *----------------------------------------------*/
	public void Init(GameObject weaponNodeEdge, GameObject weaponNodeBase, AnimationUtil animationUtil)
	{
		// save data		
		_trailNodeA		=	weaponNodeEdge;
		_trailNodeB		=	weaponNodeBase;
		_animationUtil	= 	animationUtil;
	}
	
	/*-----------------------------------------------
	 |				Update function
	 *----------------------------------------------*/
	void LateUpdate () 
	{
		if( Singleton<HdPlatform>.Instance.DeviceGeneration == eGeneration.Low )
		{
			return;
		}

		// Trail node must be defined
		if(_trailNodeA != null && _trailNodeB != null)
		{
			// Is it the first time we are moving the object?
			if(_sampleNumber == 0)
			{
				// Store the current position
				_sampledPositionsA[0]	= _trailNodeA.transform.position;
				_sampledPositionsB[0]	= _trailNodeB.transform.position;
				
				// Initialize sample time
				_sampleTimeStamp[0]		= 0.0f;
				
				// Reset sample indexes
				_sampleStartIndex		= 0;
				_sampleCurrentIndex		= 1;
				_sampleNumber			= 1;
			}
			else
			{
				// Compare previous sample b with current position
				int previousSampleIndex = this.GetSamplePreviousIndex();
				
				Vector3 deltaB			= _sampledPositionsB[previousSampleIndex] - _trailNodeB.transform.position;
				
				// If the last sample is far from the current position, we add a new sample		
				float distanceToLastB		= Vector3.Dot(deltaB, deltaB);
				if(distanceToLastB > SAMPLE_DISTANCE_SQUARED_THRESHOLD)
				{
					Vector3 nodeA		= _trailNodeA.transform.position;
					Vector3 nodeB		= _trailNodeB.transform.position;
	
					// Add new sample
					this.AddSample(nodeA, nodeB);
				}
				
				// Store the current position. This must happen after AddSample!
				_sampledPositionsA[_sampleCurrentIndex] = _trailNodeA.transform.position;
				_sampledPositionsB[_sampleCurrentIndex] = _trailNodeB.transform.position;
			   
				// Mount mesh
				if(_sampleNumber > 1)
					this.MountMesh();
				else
					_mesh.Clear();
				
				// Update life length
				this.UpdateTimeLife();
			}
		}
	}
	
	void AddSample(Vector3 nodeA, Vector3 nodeB)
	{
		if(!_stopping)
		{			
			// Store new sample
			_sampledPositionsA[_sampleCurrentIndex] = nodeA;
			_sampledPositionsB[_sampleCurrentIndex] = nodeB;
			
			// Reset time stamp
			_sampleTimeStamp[_sampleCurrentIndex] = 0.0f;
			
			// Get previous sample
			int previousSampleIndex = this.GetSamplePreviousIndex();
			
			_sampleVelocityA = (_sampledPositionsA[_sampleCurrentIndex] - _sampledPositionsA[previousSampleIndex])
							 / _sampleTimeStamp[previousSampleIndex];
			
			_sampleVelocityB = (_sampledPositionsB[_sampleCurrentIndex] - _sampledPositionsB[previousSampleIndex])
							  / _sampleTimeStamp[previousSampleIndex];
			
			// Increment points
			_sampleCurrentIndex = ++_sampleCurrentIndex % MAX_SAMPLED_POINTS;
			_sampleNumber++;					// Increment sample number
			
			// Is the queue full?
			if(_sampleNumber >= MAX_SAMPLED_POINTS)
			{
				_sampleNumber = MAX_SAMPLED_POINTS - 1;
				_sampleStartIndex = ++_sampleStartIndex % MAX_SAMPLED_POINTS;
			}
		}
		else if(_sampleNumber > 1 && _currentFadeTime < _fadeTime)
		{
			
			// Get previous sample
			int previousSampleIndex = this.GetSamplePreviousIndex();
			
			// If trail mesh is active let it fade away
			_sampledPositionsA[_sampleCurrentIndex] = 
						_sampledPositionsA[previousSampleIndex] + _sampleVelocityA * Time.deltaTime * _animationUtil.TimeScale;
			
			_sampledPositionsB[_sampleCurrentIndex] = 
						_sampledPositionsB[previousSampleIndex] + _sampleVelocityB * Time.deltaTime * _animationUtil.TimeScale;
			
			// Reset time stamp
			_sampleTimeStamp[_sampleCurrentIndex] = 0.0f;
			
			// Increment points
			_sampleCurrentIndex = ++_sampleCurrentIndex % MAX_SAMPLED_POINTS;
			_sampleNumber++;					// Increment sample number
			
			// Is the queue full?
			if(_sampleNumber >= MAX_SAMPLED_POINTS)
			{
				_sampleNumber = MAX_SAMPLED_POINTS - 1;
				_sampleStartIndex = ++_sampleStartIndex % MAX_SAMPLED_POINTS;
			}
		}
	}
	
	void RemoveSample()
	{					
		// Remove sample
		_sampleNumber--;
		
		// Increment star index
		_sampleStartIndex = ++_sampleStartIndex % MAX_SAMPLED_POINTS;
		
		// Modify current index
		_sampleCurrentIndex = (_sampleStartIndex + _sampleNumber) % MAX_SAMPLED_POINTS;
	}
	
	private void MountMesh()
	{
		int numberSamples;
		
		// If trail is static, do not display the last sample!
		if(_stopping)
			numberSamples	= _sampleNumber;
		else
			numberSamples	= _sampleNumber + 1;
		
		// Create mesh info
		Vector3[] vertices				= new Vector3[2 * numberSamples];
		Vector2[] uvs					= new Vector2[2 * numberSamples];
		Color[] colors					= new Color[2 * numberSamples];
		
		// Calculate number of triangles. Each trail segment is a quad with 2 triangles
		int[] triangles					= new int[6 * (numberSamples - 1)];
		
		// Calculate total distance and distance for each point. We use uv.x to
		// control texture horizontal scrolling
		_totalDistance					= 0.0f;
		_sampledDistance[_sampleStartIndex]		= 0.0f;
		
		for(int v = 0; v < numberSamples - 1; ++v)
		{
			int currentSample 	= (_sampleStartIndex + v) % MAX_SAMPLED_POINTS;
			int nextSample 		= (_sampleStartIndex + v + 1) % MAX_SAMPLED_POINTS;
		
			_totalDistance	+= (_sampledPositionsA[currentSample] - _sampledPositionsA[nextSample]).magnitude;
			
			_sampledDistance[nextSample]		= _totalDistance;
		}
		
		for(int v = 0; v < numberSamples; ++v)
		{
			int currentSample 				= (_sampleStartIndex + v) % MAX_SAMPLED_POINTS;
			
			// Vertices
			vertices[v * 2]						= _sampledPositionsA[currentSample];
			vertices[v * 2 + 1]					= _sampledPositionsB[currentSample];
			
			// UV
			float horizontalOffset				= Mathf.Clamp01(_sampledDistance[currentSample] / _totalDistance);
			if( float.IsNaN( horizontalOffset ) )
			{
				horizontalOffset				= 0.0f;
			}
			
			uvs[v*2 +0].x						= horizontalOffset;
			uvs[v*2 +0].y						= 0.0f;
			uvs[v*2 +1].x						= horizontalOffset;
			uvs[v*2 +1].y						= 1.0f;	
			
			// Colors - include alpha based on samples age
			float colorAlpha					= 1.0f - (_sampleTimeStamp[currentSample] / _lifeTime);
			if( float.IsNaN( colorAlpha ) )
			{
				colorAlpha						= 0.0f;
			}
			
			colors[v * 2].r						= 1.0f;
			colors[v * 2].g						= 1.0f;
			colors[v * 2].b						= 1.0f;
			colors[v * 2].a						= colorAlpha;
			
			colors[v * 2 + 1].r					= 1.0f;
			colors[v * 2 + 1].g					= 1.0f;
			colors[v * 2 + 1].b					= 1.0f;
			colors[v * 2 + 1].a					= colorAlpha;
		}
		
		// Triangles
		for(int v = 0; v < numberSamples - 1; ++v)
		{				
			triangles[v*6]				= v*2;
			triangles[v*6 + 1]			= v*2 + 1;
			triangles[v*6 + 2]			= v*2 + 2;
			
			triangles[v*6 + 3]			= v*2 + 2;
			triangles[v*6 + 4]			= v*2 + 1;
			triangles[v*6 + 5]			= v*2 + 3;			
		}
		
		// Enable mesh
		_mesh.Clear();
		_mesh.vertices	= vertices;
		_mesh.uv		= uvs;
		_mesh.colors	= colors;
		_mesh.triangles = triangles;
	}
	
	/*-----------------------------------------------
	 |					Time functions
	 *----------------------------------------------*/
	private int GetSamplePreviousIndex()
	{					
		int lastSampleindex = _sampleCurrentIndex - 1;
					
		if(lastSampleindex < 0)
			lastSampleindex = MAX_SAMPLED_POINTS - 1;
		
		return lastSampleindex;
	}
	
	private void UpdateTimeLife()
	{		
		int numberSamplesToRemove = 0;
		float distanceToRemove = _totalDistance - _maxTrailLength;
		
		// Update data
		for(int sample = 0; sample < _sampleNumber; ++sample)
		{
			int currentSample 			= (_sampleStartIndex + sample) % MAX_SAMPLED_POINTS;
			
			_sampleTimeStamp[currentSample] += Time.deltaTime * _animationUtil.TimeScale;
			
			float remainingDistance		= distanceToRemove - _sampledDistance[currentSample];
			
			// should remove ?
			if(remainingDistance > 0 || 
			   _sampleTimeStamp[currentSample] > _lifeTime)
			{
				numberSamplesToRemove++;
			}
		}
		
		// Remove Samples
		for(int sample = 0; sample < numberSamplesToRemove; ++sample)
		{
			this.RemoveSample();
		}
		
		// If getting remove effect, then play fade time
		if(_stopping)
		{
			_currentFadeTime += Time.deltaTime * _animationUtil.TimeScale;
		}
	}
	
	public void EnableEffect()
	{
		_sampleCurrentIndex				= 0;
		_sampleStartIndex				= 0;				
		_sampleNumber					= 0;
		
		_stopping						= false;
	}
	
	public void DisableEffect()
	{
		_stopping						= true;
		_currentFadeTime				= 0.0f;
	}
	
	void OnDestroy()
	{
		if(_mesh != null)
			Destroy(_mesh);
	}
	
}
