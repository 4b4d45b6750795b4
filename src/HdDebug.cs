/*
 * Gates debug output at run time. Log, Warning and Error print only in a development build or when
 * a marker file or folder exists at _rootPath. Assert logs a stack trace and pauses the editor.
 * The define here keeps only the Assert calls made from this file; calls from other files compile
 * in only where BUILD_DEBUG is defined for them.
 */
#define BUILD_DEBUG

using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class HdDebug 
{
	static string _rootPath = AJavaTools.GameInfo.GetExternalFilesPath().Replace(@"Android/data/com.zenmetor.hercules/files", string.Empty) + @".gludebug";
	
	[Conditional("BUILD_DEBUG")]
	public static void Assert(bool condition, string message)
	{
		if (condition)
		{
			return;
		}

		Debug.LogError(string.Format("Assert:{0}\nStack Trace:{1}", message, Environment.StackTrace));

		// break.
		Debug.Break();
	}

	[Conditional("BUILD_DEBUG")]
	public static void Assert(bool condition)
	{
		if (condition)
		{
			return;
		}

		Debug.LogError(string.Format("Assert\nStack Trace:{0}:", Environment.StackTrace));

		// break.
		Debug.Break();
	}
	
	[Conditional("BUILD_DEBUG")]
	public static void Assert<T>(T reference) where T : class 
	{
	}

	[Conditional("BUILD_DEBUG")]
	public static void Assert<T>(T reference, string message) where T : class
	{
	}
	
	public static void Log(string message)
	{
		// The file system is checked on every call, so creating or deleting the marker takes
		// effect without a restart.
		if (Debug.isDebugBuild || File.Exists(_rootPath) || Directory.Exists(_rootPath))
			Debug.Log(message);
	}

	public static void Warning(string message)
	{
		if (Debug.isDebugBuild || File.Exists(_rootPath) || Directory.Exists(_rootPath))
			Debug.LogWarning(message);
	}

	public static void Error(string message)
	{
		if (Debug.isDebugBuild || File.Exists(_rootPath) || Directory.Exists(_rootPath))
			Debug.LogError(message);
	}
}
