/*
 * Defines the JSON reading contracts. A reader names the content type it handles and turns text
 * into an object of a requested type. A provider picks a reader from a content-type header.
 */
#region Namespace Imports

using System;
using System.IO;

#endregion Namespace Imports

namespace JsonFx.Json
{
	#region IDataReader
	
	/// <summary>
	/// Defines an interface for classes that can be used for reading structured data
	/// </summary>
	public interface IDataReader
	{
		#region Properties

		/// <summary>
		/// Gets the MIME content types that this reader is capable of processing
		/// </summary>
		string ContentType
		{
			get;
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Returns Object, so callers must cast the result to the type they asked for.
		/// </summary>
		Object Deserialize(TextReader input, Type data);
		
		#endregion Methods
	}

	#endregion IDataReader

	#region IDataReaderProvider

	/// <summary>
	/// Defines an interface for classes that can be used to load structured data deserializers
	/// </summary>
	public interface IDataReaderProvider
	{
		#region Methods

		IDataReader Find(string contentTypeHeader);

		#endregion Methods
	}

	#endregion IDataReaderProvider
} // JsonFx
