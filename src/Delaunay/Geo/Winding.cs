/*
 * Three-state enum for winding direction: none, clockwise or counterclockwise.
 */
using Delaunay;

namespace Delaunay.Geo {
	public enum Winding {
		NONE,
		CLOCKWISE,
		COUNTERCLOCKWISE
	}
}
