/*
 * Loads a text asset and parses it into an XmlDocument, recording success in IsOkay. Callers
 * should check IsOkay before using GetDoc. Both constructors lead into InternalLoad; the path-only
 * one first loads the asset through HdResources.
 */
using System;
using System.Xml;
using System.IO;
using UnityEngine;

internal class HdXmlReader
{
	private XmlDocument mXmlDoc;
	private bool mIsOkay;

	public HdXmlReader(string filePath)
	{
		// Path.ChangeExtension with null drops the extension, so "Config/a.xml" becomes
		// "Config/a".
		string resName = Path.ChangeExtension(filePath, null);
		TextAsset textAsset = HdResources.Load(resName, typeof(TextAsset)) as TextAsset;

		InternalLoad(textAsset, filePath);
	}

	public HdXmlReader(TextAsset textAsset, string filePath)
	{
		InternalLoad(textAsset, filePath);
	}

	//////////////////////////////////////////////////

	public XmlDocument GetDoc()
	{
		return mXmlDoc;
	}

	//////////////////////////////////////////////////

	public bool IsOkay
	{
		get { return mIsOkay; }
	}

	private void InternalLoad(TextAsset textAsset, string filePath)
	{
		// When the asset is missing or empty, IsOkay stays false and GetDoc returns null.
		mIsOkay = false;

		HdDebug.Log(string.Format("Loading XML File: {0}...", filePath));

		if (textAsset == null)
		{
			HdDebug.Error(string.Format("Failed to load text assest '{0}'.\n", filePath));
			return;
		}

		if (textAsset.bytes.Length == 0)
		{
			HdDebug.Log(string.Format("Text assest '{0}' has zero size.\n", filePath));
			return;
		}
		
		MemoryStream inputStream = new MemoryStream(textAsset.bytes);
		if (inputStream == null)
		{
			HdDebug.Log(string.Format("Failed to create memory stream."));
			return;
		}
		inputStream.Seek(0, SeekOrigin.Begin);

		// Set before parsing so that only the caught exceptions below clear it; other exception
		// types propagate to the caller.
		mIsOkay = true;
		
		XmlReaderSettings settings = new XmlReaderSettings();
		// Comments are left out of the document, so callers walking child nodes see no comment
		// nodes.
		settings.IgnoreComments = true;
		mXmlDoc = new XmlDocument();
		
		try
		{
			XmlReader xmlReader = XmlReader.Create(inputStream, settings);
			mXmlDoc.Load(xmlReader);
		}
		catch (FileNotFoundException ex)
		{
			HdDebug.Log(string.Format("Exception: {0}", ex));
			mIsOkay = false;
		}
		catch (System.IO.IsolatedStorage.IsolatedStorageException ex)
		{
			HdDebug.Log(string.Format("Exception: {0}", ex));
			mIsOkay = false;
		}
		catch (XmlException ex)
		{
			HdDebug.Log(string.Format("Exception: {0}", ex));
			mIsOkay = false;
		}
		catch (ArgumentOutOfRangeException ex)
		{
			HdDebug.Log(string.Format("Exception: {0}", ex));
			mIsOkay = false;
		}
		
		if (mIsOkay)
		{
			HdDebug.Log(string.Format("Loaded XML {0} with size {1}.", filePath, textAsset.bytes.Length));
		}
		else
		{
			HdDebug.Error(string.Format("Failed to load XML {0} with size {1}.", filePath, textAsset.bytes.Length));
		}
	}
}
