using System;
using System.Threading;
using System.Reflection;

namespace Eltatra.Utility {
	/// <summary>
	/// Disposable class that handles multiple calls to Dispose.
	/// </summary>
	public abstract class DisposableBase : IDisposable, IIsDisposed {

		/// <summary>
		/// Count of the number of times we've call Dispose.
		/// \note This starts at 0 so the first decrement reaches -1 and marks the object disposed.
		/// </summary>
		private int _disposedCallCount;

		/// <summary>
		/// Called by dispose to actually handle the disposing.
		/// This will only be called once.
		/// </summary>
		protected abstract void OnDispose(bool inIsDisposing);

		/// <summary>
		/// Safely dispose an object that is still IDisposable inside a try catch block,
		/// forward to our OnSafeDispose so you can decide what to do.
		/// </summary>
		public static void SafeDispose(Object inObject) {
			// Null or non-IDisposable input does nothing.
			System.IDisposable CastedObject = inObject as System.IDisposable;
			if (CastedObject != null) {
				try {
					CastedObject.Dispose();
				}
				catch (System.Exception) {
				}
			}
		}


		/// <summary>
		/// Safely dispose an object that is still IDisposable inside a try catch block,
		/// and null out the reference.  Forwards to our non templated version of SafeDispose
		/// so those can decide what to do.
		/// </summary>
		public static void SafeDispose<T>(ref T ioObject) where T : class {
			Object Temp = ioObject;
			// The caller's reference is cleared before disposing, so it ends null even if Dispose
			// throws.
			ioObject = default(T);
			SafeDispose(Temp);
		}

		/// <summary>
		/// Finalizer.
		/// Calls Dispose.
		/// </summary>
		~DisposableBase() {
			// A count still at 0 here means Dispose was never called.
			if (IsDisposed == false) {
				// We didn't clean this up, this is a problem which needs fixing!
				// Below is some debug code to make it easier to figure out who called it in the logs.

				// Find the entry assembly to show who instantiated this object.
				Assembly FinalizerAssembly = null;
				try {
					FinalizerAssembly = Assembly.GetEntryAssembly();
					if (FinalizerAssembly == null) {
						FinalizerAssembly = Assembly.GetExecutingAssembly();
					}
				}
				catch (Exception) {
				}

				// Break into the debugger
				DebugUtility.CheckDebuggerBreak();				
			}

			// Cleanup finalizer
			Dispose(false);
		}

		/// <summary>
		/// Check if this object has been disposed yet.
		/// </summary>
		public bool IsDisposed {
			get {
				// Any negative count means Dispose ran at least once.
				return _disposedCallCount < 0;
			}
		}

		/// <summary>
		/// Call our derived classes Dispose method, track multiple calls
		/// so we do not attempt to free an object twice.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			// Stops the finalizer, so an object disposed here is never reported as undisposed.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Call our derived classes Dispose method, track multiple calls
		/// so we do not attempt to free an object twice.
		/// </summary>
		protected virtual void Dispose(bool inIsDisposing) {
			// The count goes from 0 to -1 only on the first call, even when calls race; later
			// calls reach -2, -3 and skip OnDispose.
			if (Interlocked.Decrement(ref _disposedCallCount) == -1) {
				OnDispose(inIsDisposing);
			}
		}

	}
}
