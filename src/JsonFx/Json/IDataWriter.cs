/*
 * Defines the JSON writing contracts. A writer reports its encoding, content type and file
 * extension, and serializes an object to text. A provider offers a default writer and finds one
 * either by file extension or by accept and content-type headers.
 */
#region Namespace Imports

using System;
using System.IO;
using System.Text;

#endregion Namespace Imports

namespace JsonFx.Json
{
	#region IDataWriter

	/// <summary>
	/// Defines an interface for classes that can be used for writing structured data
	/// </summary>
	public interface IDataWriter
	{
		#region Properties

		/// <summary>
		/// Gets the string contents of the Accept header used when fetching as a service
		/// </summary>
		Encoding ContentEncoding
		{
			get;
		}

		/// <summary>
		/// Gets the string contents of the Content-Type header used when serving as a service
		/// </summary>
		string ContentType
		{
			get;
		}

		/// <summary>
		/// Gets the file extension used when saving data to disk
		/// </summary>
		string FileExtension
		{
			get;
		}

		#endregion Properties

		#region Methods

		void Serialize(TextWriter output, Object data);

		#endregion Methods
	}

	#endregion IDataWriter

	#region IDataWriterProvider
	
	/// <summary>
	/// Defines an interface for classes that can be used to load structured data serializers
	/// </summary>
	public interface IDataWriterProvider
	{
		#region Properties

		IDataWriter DefaultDataWriter { get; }

		#endregion Properties

		#region Methods

		IDataWriter Find(string extension);
		/// <summary>
		/// This two-argument overload matches on request headers, while the one-argument overload
		/// matches on file extension.
		/// </summary>
		IDataWriter Find(string acceptHeader, string contentTypeHeader);

		#endregion Methods
	}

	#endregion IDataWriterProvider
} // JsonFx
