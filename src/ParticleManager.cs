/*
 * Singleton that turns particle definitions from an XML text asset into one
 * ParticleInstanceManager per definition and routes requests to them by name. OnDataLoaded parses
 * xml/particles and builds the pools. CreateParticle, CreateParticleForManualControl and
 * StopParticle each use the first pool whose name matches ignoring case; with no match they return
 * null or do nothing. Update and ClearAllResources fan out to every pool.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class ParticleManager : Singleton<ParticleManager> 
{

    private List<ParticleData> allParticleData;
    private List<ParticleInstanceManager> particlePool;

#region Constructors/Destructors

    public ParticleManager ()
    {
        this.allParticleData = new List<ParticleData> ();
        this.particlePool = new List<ParticleInstanceManager> ();
    }

#endregion

#region Loading XML Data

    public void OnDataLoaded (UnityEngine.Object assetData, string filePath, string assetID)
{
        TextAsset xmlData = assetData as TextAsset;                
        HdXmlReader reader = new HdXmlReader (xmlData, filePath);
        XmlDocument xmlDoc = reader.GetDoc ();
        XmlNode particlesRoot = xmlDoc["xml"]["particles"];
        
        // Every child node of particles becomes a ParticleData, with no check on the element name.
        for (XmlNode child = particlesRoot.FirstChild; child != null; child = child.NextSibling)
        {            
            ParticleData particleData = new ParticleData (child);            
            this.allParticleData.Add (particleData);
        }
        
        
        InitializeAllParticles ();
}

    /// <summary>
    /// Builds a pool for every stored definition, not only the new ones, so a second load appends
    /// pools for the earlier entries again, while lookups keep finding the first of them.
    /// </summary>
    public void InitializeAllParticles ()
    {
        for (int i = 0; i < this.allParticleData.Count; i++)
        {
            ParticleInstanceManager particleInstanceManager = new ParticleInstanceManager (this.allParticleData[i]);
            this.particlePool.Add (particleInstanceManager);
        }
    }
    
    #endregion
    
    #region Generator Functions
    
    public GameObject CreateParticle (string name, Vector3 particlePosition, Vector3 groundPlanePosition, Quaternion rotation)
    {
        ParticleInstanceManager particleInstanceManager = null;

        for (int i = 0; i < this.particlePool.Count; i++)
        {
            if (this.particlePool [i].Data.Name.ToLower() == name.ToLower ())
            {
                particleInstanceManager = this.particlePool [i];
                break;
            }
        }

        if (particleInstanceManager != null)
        {
            return particleInstanceManager.InstantiateParticle (particlePosition, groundPlanePosition, rotation);

        }

        return null;
    }

    public GameObject CreateParticleForManualControl (string name)
    {
        // With zero positions and identity rotation, the effect spawns at the origin and its
        // GroundPlane child keeps the prefab's placement.
        return CreateParticleForManualControl (name, Vector3.zero, Vector3.zero, Quaternion.identity);
    }

    public GameObject CreateParticleForManualControl (string name, Vector3 position, Vector3 groundPlanePos, Quaternion rotation)
    {
        ParticleInstanceManager particleInstanceManager = null;

        for (int i = 0; i < this.particlePool.Count; i++)
        {
            if (this.particlePool [i].Data.Name.ToLower() == name.ToLower ())
            {
                particleInstanceManager = this.particlePool [i];
                break;
            }
        }

        if (particleInstanceManager != null)
        {
            return particleInstanceManager.InstantiateParticleForManualControl (position, groundPlanePos, rotation);
        }

        return null;
    }

	/// <summary>
	/// instanceId is passed straight through, so -1 stops all pooled instances of that effect.
	/// </summary>
	public void StopParticle(string name, int instanceId)
	{
		for (int i = 0; i < this.particlePool.Count; i++)
		{
			if (this.particlePool[i].Data.Name.ToLower() == name.ToLower())
			{
				particlePool[i].Stop(instanceId);
				break;
			}
		}		
	}
    #endregion    
    
#region Core Functions

    /// <summary>
    /// Each pool stops systems that have finished playing.
    /// </summary>
    public void Update (float deltaTime)
    {
        for (int i = 0; i < this.particlePool.Count; i++)
        {
            this.particlePool [i].Update ();
        }
    }

    /// <summary>
    /// Destroys pooled instances but keeps the pools and definitions, so effects can be created
    /// again without reloading.
    /// </summary>
    public void ClearAllResources ()
    {
        for (int i = 0; i < this.particlePool.Count; i++)
        {
            this.particlePool [i].ReleaseAllResources ();
        }       
    }

#endregion

}
