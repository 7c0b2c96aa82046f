/*
 * Two-valued enum naming a left or a right side.
 */
using Delaunay.Geo;

namespace Delaunay.LR {
	public enum Side {
		LEFT,
		RIGHT
	}
}
