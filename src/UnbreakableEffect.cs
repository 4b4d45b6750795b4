/*
 * Makes a particle effect follow an anchor at a fixed height and destroy itself once its longest
 * child particle system should be finished, plus a margin.
 */
using UnityEngine;

public class UnbreakableEffect : MonoBehaviour {
	
	public Transform _anchor;	
	public float _posY;
	float _time = 0.0f;
	public float _extraTimeAutoDestroy = 1.0f;
	
	float _timeAutoDestroy = -1.0f;
	
	public Transform Anchor{
		get{
			return _anchor;
		}
		set{
			_anchor = value;
		}
	}
	
	public float PosY {
		get{
			return _posY;
		}
		set{
			_posY = value;
		}
		
	} 
	
	void Start()
	{
		ParticleSystem[] psarray = GetComponentsInChildren<ParticleSystem>();
		
		if(psarray.GetLength(0) > 0)
		{
			for(int i = 0; i < psarray.GetLength(0); i++)
			{
				// The largest duration plus start delay wins; with no particle systems the time
				// stays -1, so the default margin of 1 gives 0.
				if((psarray[i].duration + psarray[i].startDelay) > _timeAutoDestroy)
				{
					_timeAutoDestroy = psarray[i].duration + psarray[i].startDelay;
				}
			}
		}
		
		_timeAutoDestroy += _extraTimeAutoDestroy;
	}
	
	void Update () {
		if(_anchor != null){
			Vector3 newPos = _anchor.position;
			newPos.y = _posY;
			transform.position = newPos;
		}
		
		// Checked before deltaTime is added, so destruction happens on the first frame after the
		// elapsed time passes the limit.
		if(_time > _timeAutoDestroy)
		{
			DestroyObject(this.gameObject);
		}
		_time += Time.deltaTime;
	}
}
