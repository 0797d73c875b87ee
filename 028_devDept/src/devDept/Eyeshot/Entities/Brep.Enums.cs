namespace devDept.Eyeshot.Entities
{
	public partial class Brep:Entity, IFace, ISelectionModeHost, IFaceSelectable
	{
		/// <summary>
		/// Boolean operation type
		/// </summary>
		public enum booleanOperationType { 
			/// <summary>
			/// Union
			/// </summary>
			Union,
			/// <summary>
			/// Intersection
			/// </summary>
			Intersection, 
			/// <summary>
			/// Difference
			/// </summary>
			Difference
		};

		/// <summary>
		/// Mesh silhouette drawing option
		/// </summary>
		public enum silhouettesDrawingType 
		{ 
			/// <summary> 
			/// standard drawing mode, all the silhouette lines are drawn 
			/// </summary>
			Standard,

			/// <summary>
			/// in this mode we are skipping those polygon arcs that join two faces lying on the same plane. 
			/// </summary>
			SkipPlanars,

			/// <summary>
			/// here the faces are "inner" and "outer", and their normals are pointing, respectively, inside and outside of the mesh. The mode skips the polygon parts common to the "inner" and "outer" surfaces. 
			/// </summary>
			SkipInwardPrimitives 
		}

		#region Nested Types

		/// <summary>
		/// Classifies each piece of an edge when faces are split. NotAssigned is explicitly zero,
		/// so a default-initialized status means the piece has not been classified yet.
		/// </summary>
		internal enum SplitEdgeStatus
		{
			/// <summary>
			/// Default condition
			/// </summary>
			NotAssigned=0,

			/// <summary>
			/// The whole edge is to be included in the inner or outer loop
			/// </summary>
			Included,

			/// <summary>
			/// The whole edge is only partly kept. It must be split and trimmed before its pieces
			/// can join a loop, unlike Included or Discarded, which keep or drop the edge as a
			/// whole.
			/// </summary>
			NeedToTrim,

			/// <summary>
			/// The whole edge must not be included in any loop
			/// </summary>
			Discarded,

			/// <summary>
			/// Split edge is starting from edge vertex of the source edge
			/// </summary>
			StartFromVertex,

			/// <summary>
			/// Split edge is ending to edge vertex of the source edge
			/// </summary>
			EndToVertex,

			/// <summary>
			/// Split edge is included by both boundaries. It is at the intersection.
			/// </summary>
			OnBothEdges,

			/// <summary>
			/// Split edge is a new edge connecting two split points
			/// </summary>
			NewEdge,

			/// <summary>
			/// Middle sub-edges are discarded.
			/// </summary>
			MiddleSubEdge,
		}

		#endregion
	}

}
