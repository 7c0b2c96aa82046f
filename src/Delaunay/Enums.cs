/*
 * Two two-valued enums: a minimum/maximum selector and a vertex-or-site tag.
 */
namespace Delaunay {
	public enum KruskalType {
		MINIMUM,
		MAXIMUM
	}

	public enum VertexOrSite {
		VERTEX,
		SITE
	}
}
