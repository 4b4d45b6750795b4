using System.Collections.Generic;
using System.Xml;

// The particle names an armour adds to its hero's combos (ItemArmor's combo_effects):
// <combo_effects spawn_particle="..." exec_particle="...">
//     <hit_particles><p>name</p></hit_particles><blast_particles/><ground_fall_particles/>
// </combo_effects>
public class ComboEffectsData
{
	private string[] mHitParticles;
	private string[] mBlastParticles;
	private string[] mGroundFallParticles;
	private string mExecParticle;
	private string mSpawnParticle;

	public ComboEffectsData()
	{
		mHitParticles = new string[0];
		mBlastParticles = new string[0];
		mGroundFallParticles = new string[0];
		mExecParticle = string.Empty;
		mSpawnParticle = string.Empty;
	}

	public ComboEffectsData(XmlNode node)
	{
		mHitParticles = ReadNames(node, "hit_particles");
		mBlastParticles = ReadNames(node, "blast_particles");
		mGroundFallParticles = ReadNames(node, "ground_fall_particles");
		mExecParticle = HdXmlUtils.GetString(node, "exec_particle", string.Empty);
		mSpawnParticle = HdXmlUtils.GetString(node, "spawn_particle", string.Empty);
	}

	private static string[] ReadNames(XmlNode node, string listName)
	{
		List<string> names = new List<string>();
		XmlNode list = HdXmlUtils.GetChild(node, listName);
		if (list != null)
		{
			foreach (XmlNode child in list.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					names.Add(child.InnerText.Trim());
				}
			}
		}
		return names.ToArray();
	}

	public string[] HitParticles
	{
		get { return mHitParticles; }
	}

	public string[] BlastParticles
	{
		get { return mBlastParticles; }
	}

	public string[] GroundFallParticles
	{
		get { return mGroundFallParticles; }
	}

	public string ExecParticle
	{
		get { return mExecParticle; }
	}

	public string SpawnParticle
	{
		get { return mSpawnParticle; }
	}
}
