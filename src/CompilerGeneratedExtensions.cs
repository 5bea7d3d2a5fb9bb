/*
 * Extension methods that start a ___callable0 asynchronously, passing null for whichever callback
 * or state arguments are omitted.
 */
using CompilerGenerated;

public sealed class CompilerGeneratedExtensions
{
	/// <summary>
	/// The private constructor prevents instances.
	/// </summary>
	CompilerGeneratedExtensions () {}
	[Boo.Lang.Extension]
	public static System.IAsyncResult BeginInvoke (___callable0 self) => self.BeginInvoke(null, null);
	[Boo.Lang.Extension]
	public static System.IAsyncResult BeginInvoke (___callable0 self, System.AsyncCallback callback) => self.BeginInvoke (callback, null);
}
