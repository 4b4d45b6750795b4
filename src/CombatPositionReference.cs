using UnityEngine;
using System.Collections.Generic;

public class CombatPositionReference : MonoBehaviour {

	public List<GameObject> mCombatPosition = new List<GameObject>();
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
