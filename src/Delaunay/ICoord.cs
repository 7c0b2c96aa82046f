/*
 * Interface for any object that exposes a read-only 2D position.
 */
using UnityEngine;
using Delaunay.Geo;

namespace Delaunay {
	public interface ICoord {
		Vector2 Coord { get; }
	}
}
