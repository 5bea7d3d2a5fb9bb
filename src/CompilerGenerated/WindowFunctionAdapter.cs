/*
 * Wraps a parameterless ___callable0 so it can be passed where Unity GUI expects a window
 * function.
 */
using UnityEngine;

namespace CompilerGenerated 
{
	[System.Serializable]
    internal sealed class WindowFunctionAdapter
	{
		protected ___callable0 callable;
		public WindowFunctionAdapter (___callable0 from) => callable = from;
		/// <summary>
		/// The window ID is ignored because the wrapped callable takes no arguments.
		/// </summary>
		public void Invoke (int windowID) => callable ();
    	public static GUI.WindowFunction Adapt (___callable0 from) => new GUI.WindowFunction (new WindowFunctionAdapter (from) .Invoke);
	}
}
