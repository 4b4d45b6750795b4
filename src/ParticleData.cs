using System.Xml;

/// <summary>
/// Container and loader for particle data. holds the number of particle can be created too.
/// </summary>
public class ParticleData
{
	#region Constructor
	public ParticleData()
	{
	}
	
	public ParticleData(XmlNode node)
	{
		name = HdXmlUtils.GetString(node, "name", string.Empty);
		path = HdXmlUtils.GetString(node, "path", string.Empty);
		maxInstance = HdXmlUtils.GetInt(node, "max_possible_instance", 1);
	}	
	#endregion
	
	#region Property
	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <value>The name.</value>
	public string Name
	{
		get { return name; }
	}
	
	/// <summary>
	/// Gets the path.
	/// </summary>
	/// <value>The path.</value>
	public string Path
	{
		get { return path; }
	}
	
	/// <summary>
	/// Gets the max instance.
	/// </summary>
	/// <value>The max instance.</value>
	public int MaxInstance
	{
		get { return maxInstance; }
	}
	#endregion
	
	#region Variables
	
	private string name;
	private string path;
	private int maxInstance;		
	#endregion
}
