/*
 * Writes text lines to a file under Application.persistentDataPath. The file is created or
 * overwritten when the object is built. AutoFlush is off, so nothing reaches disk until flush or
 * close, and write and flush need the file still open.
 */
using System.IO;
using UnityEngine;


public class OutputFile
{
	// constructors
	public OutputFile(string filePath, bool consoleEcho)
	{
		internalInit(filePath, consoleEcho);
	}
	
	public OutputFile(string filePath)
	{
		internalInit(filePath, true);
	}
	
	public static string getAppRoot()
	{
			return Application.persistentDataPath + "/";
	}
	
	~OutputFile()
	{
		close();
	}
	
	public void write(string text)
	{
		mFile.WriteLine(text);
		if (mConsoleEcho)
		{
			Debug.Log(text);
		}
	}
	
	public void flush()
	{
		mFile.Flush();
	}
	
	public void close()
	{
		if (mFile == null)
		{
			return;
		}
		
		mFile.Close();
		mFile = null;
	}
	
	// private methods
	private void internalInit(string filePath, bool consoleEcho)
	{
		mConsoleEcho = consoleEcho;
		mFullPath = getAppRoot() + filePath;
		
		mFile = new StreamWriter(mFullPath);
		mFile.AutoFlush = false;
	}
	
	// attributes
	private StreamWriter mFile;
	private string mFullPath;
	private bool mConsoleEcho;
}
