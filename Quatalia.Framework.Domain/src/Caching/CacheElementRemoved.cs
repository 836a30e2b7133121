namespace Quatalia.Framework.Domain.Caching
{
	/// This delegate is used to register the requirements for listening 
	/// to cache removal events.
	public delegate void CacheElementRemoved(object key, object value);
}
