/*
 * Declares a delegate type taking no arguments, returning nothing.
 */
namespace CompilerGenerated
{
	public delegate void ___callable0();
}
