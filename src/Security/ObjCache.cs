using System.Collections.Generic;

namespace Eltatra.Security
{
	/// <summary>
	/// Base of the in-memory object caches: the cached objects by key, and the lock that guards
	/// them. A limit of 0 means no limit on the number of items.
	/// </summary>
	public abstract class ObjCache<T, U>
		where U : class
	{
		protected readonly Dictionary<T, U> m_Cache = new Dictionary<T, U>();

		protected readonly object m_LockObject = new object();

		protected readonly int m_MaxNumberOfCachedObjects;

		protected ObjCache()
			: this(0)
		{
		}

		protected ObjCache(int maxNumberOfCachedObjects)
		{
			m_MaxNumberOfCachedObjects = maxNumberOfCachedObjects;
		}
	}
}
