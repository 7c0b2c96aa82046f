/*
 * Interface declaring one parameterless Dispose method, a type distinct from System.IDisposable.
 */
using System;

namespace Delaunay.Utils {
	public interface IDisposable {
		void Dispose();
	}
}
