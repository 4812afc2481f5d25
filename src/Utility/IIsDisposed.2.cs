using System;

namespace Eltatra.Utility {
	/// <summary>
	/// a simple interface that defines similar semantics to IDisposable interface.
	/// </summary>
	public interface IIsDisposed {
		/// <summary>
		/// True once the object has been disposed; callers should not use it after that.
		/// </summary>
		bool IsDisposed { get; }
	}
}
