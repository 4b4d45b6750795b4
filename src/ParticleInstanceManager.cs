/*
 * Pools live instances of the one particle prefab described by a ParticleData and caps them at its
 * MaxInstance. The prefab is loaded from Resources on first use and then kept. InstantiateParticle
 * either adds a new instance or, once the cap is reached or the oldest has finished, recycles the
 * oldest. allInstancedParticles is ordered oldest first, because new and recycled instances both
 * go to the end. Update, Stop and ReleaseAllResources act only on pooled instances, never on those
 * made for manual control.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ParticleInstanceManager 
{

    private ParticleData data;
    private int currentInstanceCount;
    private UnityEngine.Object particleObject;
    private List<GameObject> allInstancedParticles;
       
#region Public Properties

    public int CurrentInstanceCount
    {
        get { return this.currentInstanceCount; }
    }

    public ParticleData Data
    {
        get { return this.data; }
    }

    public UnityEngine.Object ParticleObject
    {   
        get { return this.particleObject; }
    }

#endregion

#region Constructors/Destructors

    /// <summary>
    /// Leaves data and the instance list unset; the methods below depend on both, so pooling goes
    /// through the other constructor.
    /// </summary>
    public ParticleInstanceManager ()
    {
        
    }

    public ParticleInstanceManager (ParticleData data)
    {
        this.data = data;
        this.currentInstanceCount = 0;
        this.particleObject = null;
        this.allInstancedParticles = new List<GameObject> ();
    }

#endregion

#region Public Functions
    
    public GameObject InstantiateParticle (Vector3 particlePosition, Vector3 groundPlanePosition, Quaternion rotation) 
    {
        if (this.particleObject == null)
        {
            // Loaded once and reused for every later instance, including after
            // ReleaseAllResources.
            this.particleObject = Resources.Load (this.data.Path);
        }

        bool result = CheckValidityOfInstance ();

        if (result)
        {            
            GameObject instantiatedParticle = UnityEngine.Object.Instantiate (this.particleObject, particlePosition, rotation) as GameObject;

            GameObject groundPlane = GameObjectUtils.FindChildRecursively(instantiatedParticle, "GroundPlane");
            
            if (groundPlane != null)
            {
                // A zero position means the GroundPlane child keeps the place the prefab gives it;
                // any other value moves it there.
                if (groundPlanePosition != Vector3.zero)
                    groundPlane.transform.position = groundPlanePosition;
            }

            this.allInstancedParticles.Add (instantiatedParticle);
            return instantiatedParticle;
        }
        else
        {
            // Reached when the cap is hit or the oldest instance has stopped playing; the returned
            // object may be null if that oldest entry was already destroyed.
            return ReplaceOldestParticle (particlePosition, groundPlanePosition, rotation);
        }

   }

    public GameObject InstantiateParticleForManualControl (Vector3 position, Vector3 groundPlanePos, Quaternion rotation)
    {
        if (this.particleObject == null)
        {
            this.particleObject = Resources.Load (this.data.Path);
        }

        // Not added to the pool, so it counts against no cap, and the caller owns stopping and
        // destroying it.
        GameObject newParticle = UnityEngine.Object.Instantiate(this.particleObject, position, rotation) as GameObject;

        GameObject groundPlane = GameObjectUtils.FindChildRecursively(newParticle, "GroundPlane");
        
        if (groundPlane != null)
        {
            if (groundPlanePos != Vector3.zero)
                groundPlane.transform.position = groundPlanePos;
        }

        return newParticle;
    }

    public void Update ()
    {        
        for (int i = 0; i < this.allInstancedParticles.Count; i++)
        {
            ParticleSystem ps = this.allInstancedParticles[i].GetComponentInChildren<ParticleSystem>();
            
            if (ps != null)
            {
                // Calls Stop with children included on any system that is no longer playing.
                if (!ps.isPlaying) 
                {
                    ps.Stop (true);            
                }                
            }
        }        
    }        

    public void ReleaseAllResources ()
    {
        // Destroys from the end so that each removal leaves the indices still to visit unchanged.
        for (int i = this.allInstancedParticles.Count - 1 ; i >= 0 ; i--)
        {
            UnityEngine.Object.Destroy (this.allInstancedParticles[i]);
            this.allInstancedParticles.RemoveAt (i);
        }

        this.allInstancedParticles.Clear ();
    }

	/// <summary>
	/// An instanceId of -1 stops every pooled instance. Any other value is a position in
	/// allInstancedParticles, which shifts as recycling moves the oldest to the end, and
	/// out-of-range values do nothing.
	/// </summary>
	public void Stop(int instanceId) 
	{
		if (instanceId == -1)
		{
			//Stop all
			for (int i = 0; i < this.allInstancedParticles.Count; i++)
			{
				if (this.allInstancedParticles[i] != null)
				{
					ParticleSystem ps = this.allInstancedParticles[i].GetComponentInChildren<ParticleSystem>();
					if (ps != null)
					{
						ps.Stop(true);
					}
				}
			}
		}
		else if (instanceId >= 0 && instanceId < this.data.MaxInstance && instanceId < this.allInstancedParticles.Count && this.allInstancedParticles[instanceId] != null)
		{
			ParticleSystem ps = this.allInstancedParticles[instanceId].GetComponentInChildren<ParticleSystem>();
			if (ps != null)
			{
				ps.Stop(true);
			}
		}
	}
    #endregion


    #region Private Functions

    /// <summary>
    /// False means recycle instead of create. For example, with MaxInstance 3 and three instances,
    /// or with one instance whose system has stopped, the next request reuses index 0.
    /// </summary>
    private bool CheckValidityOfInstance ()
    {
        if (this.allInstancedParticles.Count >= this.data.MaxInstance)
        {
            return false;
        }
        else
        {
            if (this.allInstancedParticles.Count > 0)
            {
                if (this.allInstancedParticles [0] != null)
                {
                    ParticleSystem ps = this.allInstancedParticles [0].GetComponentInChildren<ParticleSystem> ();
                    if (!ps.isPlaying)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Takes index 0 off the list, and if that object was destroyed it returns null, leaving the
    /// pool one shorter. With a ParticleSystem found, the object is stopped, moved, re-added at the
    /// end and replayed. Without one it is returned where it was and is no longer tracked.
    /// </summary>
    private GameObject ReplaceOldestParticle (Vector3 particlePosition, Vector3 groundPlanePosition, Quaternion rotation)
    {
        GameObject oldestParticle = this.allInstancedParticles[0];
        this.allInstancedParticles.RemoveAt (0);   


        if (oldestParticle == null)
        {
            return null;
        }
            
        ParticleSystem particleSystem = oldestParticle.GetComponentInChildren<ParticleSystem> ();


        if (particleSystem != null)
        {
            particleSystem.Stop (true);
            // The object stays inactive while it is moved and is re-enabled before Play(true)
            // restarts it and its children.
            oldestParticle.SetActive (false);
            oldestParticle.transform.position = particlePosition;
            oldestParticle.transform.rotation = rotation;

            GameObject groundPlane = GameObjectUtils.FindChildRecursively (oldestParticle, "GroundPlane");

            if (groundPlane != null)
            {
                if (groundPlanePosition != Vector3.zero)
                    groundPlane.transform.position = groundPlanePosition;
            }

            this.allInstancedParticles.Add (oldestParticle);

            oldestParticle.SetActive (true);
            particleSystem.Play (true);
        }

        return oldestParticle;
    }

   
    #endregion

}
