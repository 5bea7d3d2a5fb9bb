/*
 * Passes any message straight through to Unity's Debug.Log.
 */
using UnityEngine;

public class Debugx
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}
}
