namespace Eltatra.Utility {
	/// <summary>
	/// Allows checking whether an object has been disposed.
	/// </summary>
	public interface IIsDisposed {
		/// <summary>
		/// Lets callers check whether an object is disposed before using it.
		/// </summary>
		bool IsDisposed { get; }
	}
}
