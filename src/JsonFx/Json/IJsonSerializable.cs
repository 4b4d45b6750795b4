namespace JsonFx.Json
{
	/// <summary>
	/// Defines an interface for a type to handle its own reading and writing of JSON content
	/// </summary>
	public interface IJsonSerializable
	{
		#region Methods

		/// <summary>
		/// Called to read JSON data
		/// </summary>
		/// <param name="reader"></param>
		void ReadJson(JsonReader reader);

		/// <summary>
		/// Called to write JSON data
		/// </summary>
		/// <param name="writer"></param>
		void WriteJson(JsonWriter writer);

		#endregion Methods
	}
}
