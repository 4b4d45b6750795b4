/*
 * Maps content types to data readers and picks the reader for a Content-Type header. The
 * constructor indexes the given readers by their ContentType, ignoring case, and Find looks up the
 * key that DataWriterProvider.ParseMediaType returns for the header.
 */
using System;
using System.Collections.Generic;

namespace JsonFx.Json
{
	/// <summary>
	/// Default implementation of IDataReaderProvider.
	/// </summary>
	public class DataReaderProvider : IDataReaderProvider
	{
		#region Fields

		/// <summary>
		/// Keys ignore case, so "application/json" and "Application/JSON" find the same reader.
		/// </summary>
		private readonly IDictionary<string, IDataReader> ReadersByMime =
			new Dictionary<string, IDataReader>(StringComparer.OrdinalIgnoreCase);

		#endregion Fields

		#region Init

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="readers">collection of available readers</param>
		public DataReaderProvider(IEnumerable<IDataReader> readers)
		{
			if (readers != null)
			{
				foreach (IDataReader reader in readers)
				{
					// A reader with a null or empty content type could never be found, so it is
					// left out; a null readers collection gives an empty provider.
					if (!String.IsNullOrEmpty(reader.ContentType))
					{
						// Indexer assignment rather than Add, so when two readers share a content
						// type the later one replaces the earlier one instead of throwing.
						this.ReadersByMime[reader.ContentType] = reader;
					}
				}
			}
		}

		#endregion Init

		#region IDataReaderProvider Members

		public IDataReader Find(string contentTypeHeader)
		{
			string mimeType = DataWriterProvider.ParseMediaType(contentTypeHeader);

			if (this.ReadersByMime.ContainsKey(mimeType))
			{
				return this.ReadersByMime[mimeType];
			}

			// A media type with no registered reader gives null, not an exception.
			return null;
		}

		#endregion IDataReaderProvider Members
	}
}
