/*
 * Callback given a changed aspect's name and its old and new values.
 */
namespace Quatalia.Framework.Domain
{
	public delegate void Changed(string Aspect, object OldValue, object NewValue);
}
