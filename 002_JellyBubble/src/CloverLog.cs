/*
 * Holds a lazily created single instance and private helpers that send a message to Unity's debug
 * log by severity, to the standard console, or append it as a line to a file.
 */
using System;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class CloverLog
{
    private enum Type
    {
        Log = 1,
        Warning = 2,
        Error = 3,
        Exception = 4
    }

    private static CloverLog mInstance = null;

    /// <summary>
    /// Created on the first read and the same object returned on every later read.
    /// </summary>
    public static CloverLog instance
	{
		get
		{
			if( mInstance == null )
			{
				mInstance = new CloverLog();
			}
			return mInstance;
		}
	}

    public static void Log(string message)
    {
    }

    public static void Log(string format, params object[] args)
    {
    }
    public static void LogWarning(string message)
    {
    }
    public static void LogWarning(string format, params object[] args)
    {
    }
    public static void LogError(string message)
    {
    }
    public static void LogError(string format, params object[] args)
    {
    }
    public static void LogException(System.Exception e)
    {
    }
    private void OutputToUnityEngine(Type type, string message)
    {
        // Only Log, Warning and Error are written here; Exception matches no case and prints
        // nothing, since exceptions go through the overload taking the exception itself.
        switch (type)
        {
            case Type.Log:
                UnityEngine.Debug.Log(message);
                break;
            case Type.Warning:
                UnityEngine.Debug.LogWarning(message);
                break;
            case Type.Error:
                UnityEngine.Debug.LogError(message);
                break;
        }
    }
    private void OutputToUnityEngine(System.Exception e)
    {
        UnityEngine.Debug.LogException(e);
    }
    private void OutputToConsole(string message)
    {
        System.Console.WriteLine(message);
    }
    private void OutputToFile(string path, string value)
    {
        // Opens in append mode, creating the file if absent, and closes it after each line.
        using (var streamWriter = new StreamWriter(path, true))
        using (TextWriter tw = TextWriter.Synchronized(streamWriter))
        {
            tw.WriteLine(value);
        }
    }
}
