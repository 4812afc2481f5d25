using System;

namespace Eltatra.Utility {
	/// <summary>
	/// Allows checking whether an object has been disposed.
	/// a simple interface that defines similar semantics to IDisposable interface.
	/// </summary>
	public interface IIsDisposed {
		/// <summary>
		/// Lets callers check whether an object is disposed before using it.
		/// True once the object has been disposed; callers should not use it after that.
		/// </summary>
		bool IsDisposed { get; }
	}
}
