/*
 * Turns a four-vertex CAD solid into an entity, and logs a note when it turns the solid into a
 * line. A nonzero thickness is attached, with the normal as its extrusion direction.
 */
using System.Collections.Generic;
using System.Text;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators {
	public class AutodeskUtility	{
		internal static Entity ReadSolid( Point3D[] vertices, Vector3D normal, double thickness, string name, StringBuilder log ) {
			Point3D[] uniquePts;
			Entities.Entity ent;
			// Only exactly two distinct points give a line. For example, vertices A,A,B,B give the
			// unique points A and B. Three distinct points still go to the hatch.
			if( ArePointsTheSame( vertices, out uniquePts ) && uniquePts.Length == 2 ) {
				log.AppendLine(string.Format( "Solid \"{0}\" has 2 equal points in the same place and was therefore considered as a line.", name ) );
				ent = new Line( uniquePts[0], uniquePts[1] );
			}
			else
			#region Connecting Vertices
			{
				Plane pl = new Plane( vertices[0], normal );
				// Triangles 0-1-2 and 1-2-3 share edge 1-2, so the four corners are read as two
				// triangles, not as a polygon in order.
				LinearPath lp1 = new LinearPath( new Point3D[] { vertices[0], vertices[1], vertices[2] } );
				LinearPath lp2 = new LinearPath( new Point3D[] { (Point3D)vertices[1].Clone(), (Point3D)vertices[2].Clone(), (Point3D)vertices[3].Clone() } );

				ent = new Entities.Hatch( "AutodeskSolid", new LinearPath[] { lp1, lp2 }, pl );
			}
			#endregion
			if( thickness != 0 ) {
				ent.AutodeskProperties = new AutodeskMiscProperties() {
					Thickness = thickness, ExtrusionDir = normal
				};
			}
			return ent;
		}


		private static bool ArePointsTheSame( Point3D[] vertices, out Point3D[] uniquePts ) {
			uniquePts = null;

			// Keeps the first occurrence of each point in order, compared with the Point3D
			// equality operator.
			List<Point3D> recurrentsContained = new List<Point3D>(2) { vertices[0] };
			for (int i = 1; i < vertices.Length; i++){
				int contained = 0;
				for (int j = 0; j < recurrentsContained.Count; j++){
					if( vertices[i] == recurrentsContained[j] ){
						contained++;
				}	}
				if( contained == 0 ) recurrentsContained.Add( vertices[i] );
			}
			// All vertices distinct: returns false and leaves uniquePts null.
			if( recurrentsContained.Count == vertices.Length ) return false;
			uniquePts = recurrentsContained.ToArray();
			return true;
		}
	} //eof class
} //eof namespace
