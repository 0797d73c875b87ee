using devDept.Eyeshot.Entities;
using devDept.Geometry.Properties;
using devDept.Graphics;
using MIConvexHull;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TriangleNet.Geometry;

namespace devDept.Geometry
{
	/// <summary>
	/// Extends Utility class.
	/// </summary>
	public partial class UtilityEx : Utility
	{
		/// <summary>
		/// Multicolor natures share the triangle type of their plain or smooth counterpart. The
		/// color is carried by the points instead, as CreateMeshPoint shows.
		/// </summary>
		internal static IndexTriangle InstantiateTriangle( Mesh.natureType meshNature )
		{
			switch( meshNature )
			{
				case Mesh.natureType.Plain:
				case Mesh.natureType.MulticolorPlain:
					return new IndexTriangle();

				case Mesh.natureType.ColorPlain:
					return new ColorTriangle();

				case Mesh.natureType.RichPlain:
					return new RichTriangle();

				case Mesh.natureType.Smooth:
				case Mesh.natureType.MulticolorSmooth:
					return new SmoothTriangle();

				case Mesh.natureType.ColorSmooth:
					return new ColorSmoothTriangle();

				case Mesh.natureType.RichSmooth:
					return new RichSmoothTriangle();

				default:
					// An unknown nature throws here, while CreateMeshPoint returns null for the
					// same case.
					throw new devDept.Eyeshot.EyeshotException( Settings.Default.Mesh_natureNotSupported );
			}
		}

		internal static IndexTriangle InstantiateTriangle( Mesh.natureType meshNature, int v1, int v2, int v3 )
		{
			var triangle = InstantiateTriangle( meshNature );
			triangle.V1 = v1;
			triangle.V2 = v2;
			triangle.V3 = v3;
			return triangle;
		}

		/// <summary>
		/// Create a triangle of the correct type according to Mesh.<paramref name="meshNature"/>.
		/// </summary>
		/// <param name="v1">Vertex index 1.</param>
		/// <param name="v2">Vertex index 2.</param>
		/// <param name="v3">Vertex index 3.</param>
		/// <param name="n1">Normal index 1 (not used for planar triangles).</param>
		/// <param name="n2">Normal index 2 (not used for planar triangles).</param>
		/// <param name="n3">Normal index 3 (not used for planar triangles).</param>
		public static IndexTriangle CreateTriangle( Mesh.natureType meshNature, int v1, int v2, int v3, int n1, int n2, int n3 )
		{
			var triangle = InstantiateTriangle( meshNature, v1, v2, v3 );

			var smoothTriangle = triangle as SmoothTriangle;

			if( smoothTriangle != null )
			{
				smoothTriangle.N1 = n1;
				smoothTriangle.N2 = n2;
				smoothTriangle.N3 = n3;
			}

			return triangle;
		}

		/// <summary>
		/// Create a triangle of the correct type according to Mesh.<paramref name="meshNature"/>.
		/// </summary>
		/// <param name="v1">Vertex index 1.</param>
		/// <param name="v2">Vertex index 2.</param>
		/// <param name="v3">Vertex index 3.</param>
		/// <param name="n1">Normal index 1 (not used for planar triangles).</param>
		/// <param name="n2">Normal index 2 (not used for planar triangles).</param>
		/// <param name="n3">Normal index 3 (not used for planar triangles).</param>
		/// <param name="t1">Texture coordinate index 1 (not used for planar triangles).</param>
		/// <param name="t2">Texture coordinate index 2 (not used for planar triangles).</param>
		/// <param name="t3">Texture coordinate index 3 (not used for planar triangles).</param>
		public static IndexTriangle CreateTriangle( Mesh.natureType meshNature, int v1, int v2, int v3, int n1, int n2, int n3, int t1, int t2, int t3 )
		{
			var triangle = InstantiateTriangle( meshNature, v1, v2, v3 );

			// RichSmoothTriangle is checked first because it is also a SmoothTriangle. Testing for
			// SmoothTriangle first would skip the texture indices.
			var rt = triangle as RichSmoothTriangle;

			if( rt != null )
			{
				//inherited from SmoothTriangle
				rt.N1 = n1;
				rt.N2 = n2;
				rt.N3 = n3;

				//texture coordinates only defined in RichSmoothTriangle and RichTriangle
				rt.T1 = t1;
				rt.T2 = t2;
				rt.T3 = t3;
			}
			else
			{
				var smoothTriangle = triangle as SmoothTriangle;

				if( smoothTriangle != null )
				{
					smoothTriangle.N1 = n1;
					smoothTriangle.N2 = n2;
					smoothTriangle.N3 = n3;
				}
			}

			return triangle;
		}

		internal static Point3D CreateMeshPoint( Mesh.natureType meshNature, double x, double y, double z )
		{
			switch( meshNature )
			{
				case Mesh.natureType.Plain:
				case Mesh.natureType.ColorPlain:
				case Mesh.natureType.RichPlain:
				case Mesh.natureType.Smooth:
				case Mesh.natureType.ColorSmooth:
				case Mesh.natureType.RichSmooth:
					return new Point3D( x, y, z );

				case Mesh.natureType.MulticolorPlain:
				case Mesh.natureType.MulticolorSmooth:
					// Multicolor meshes need PointRGB vertices, and they start out black.
					return new PointRGB( x, y, z, Color.Black );

				default:
					return null;
			}
		}

		/// <summary>
		/// Creates the vertices, triangles and optionally normals and texture coordinates of a uv-sphere.
		/// </summary>
		/// <param name="meshNature">Nature of the mesh the data is built for.</param>
		/// <param name="radius">Radius of the sphere.</param>
		/// <param name="slices">Number of slices along horizontal direction (longitudes).</param>
		/// <param name="stacks">Number of slices along vertical direction (latitudes).</param>
		/// <param name="computeNormals">If true the normals are computed.</param>
		/// <param name="wantTexture">If true the texture coordinates are computed.</param>
		internal static void GenerateSphere( Mesh.natureType meshNature, double radius, int slices, int stacks, bool computeNormals, bool wantTexture, out Point3D[] vertices, out IndexTriangle[] indexTri, out Vector3D[] normals, out PointF[] textures )
		{
			// with textures each ring repeats its first vertex and the poles become whole rings
			int ringSize = wantTexture ? slices + 1 : slices;

			int vertexCount = ringSize * ( stacks - 1 );

			if( wantTexture )
				vertexCount += 2 * ringSize;
			else
				vertexCount += 2;

			vertices = new Point3D[vertexCount];

			normals = null;

			if( computeNormals )
				normals = new Vector3D[vertices.Length];

			// These tables hold only slices entries. A textured ring reads its extra seam vertex
			// through s % slices, so that vertex lands on the same position as the ring's first
			// vertex.
			double[] cosTheta = new double[slices];
			double[] sinTheta = new double[slices];

			double theta = 0;
			double thetaStep = 2 * System.Math.PI / slices;

			for( int s = 0; s < slices; s++ )
			{
				cosTheta[s] = System.Math.Cos( theta );
				sinTheta[s] = System.Math.Sin( theta );
				theta += thetaStep;
			}

			// The angle starts at the bottom pole, and the ring loop increments it before use, so
			// rings run from -PI/2 + phiStep up to PI/2 - phiStep.
			double phi = -System.Math.PI / 2;
			double phiStep = System.Math.PI / stacks;

			if( wantTexture )
				textures = new PointF[vertexCount];
			else
				textures = null;

			int index = 0;

			// rings between the poles
			for( int stack = 1; stack < stacks; stack++ )
			{
				phi += phiStep;

				double cosPhi = System.Math.Cos( phi );
				double sinPhi = System.Math.Sin( phi );

				for( int s = 0; s < ringSize; s++, index++ )
					SetSpherePoint( meshNature, 0, radius, index, cosTheta[s % slices], sinTheta[s % slices], cosPhi, sinPhi, computeNormals, vertices, normals );

				if( wantTexture )
				{
					// The texture pass goes back over the ring just written, so that the positions
					// and UVs of the same vertices share one index range.
					index -= ringSize;

					for( int s = 0; s < ringSize; s++, index++ )
						textures[index] = new PointF( (float)s / slices, (float)stack / stacks );
				}
			}

			// poles
			if( wantTexture )
			{
				for( int s = 0; s < ringSize; s++, index++ )
				{
					SetSpherePoint( meshNature, 0, radius, index, cosTheta[0], sinTheta[0], System.Math.Cos( -System.Math.PI / 2 ), System.Math.Sin( -System.Math.PI / 2 ), computeNormals, vertices, normals );
					textures[index] = new PointF( (float)s / slices, 0f );
				}

				for( int s = 0; s < ringSize; s++, index++ )
				{
					SetSpherePoint( meshNature, 0, radius, index, cosTheta[0], sinTheta[0], System.Math.Cos( System.Math.PI / 2 ), System.Math.Sin( System.Math.PI / 2 ), computeNormals, vertices, normals );
					textures[index] = new PointF( (float)s / slices, 1f );
				}
			}
			else
			{
				SetSpherePoint( meshNature, 0, radius, index, cosTheta[0], sinTheta[0], System.Math.Cos( -System.Math.PI / 2 ), System.Math.Sin( -System.Math.PI / 2 ), computeNormals, vertices, normals );
				index++;
				SetSpherePoint( meshNature, 0, radius, index, cosTheta[0], sinTheta[0], System.Math.Cos( System.Math.PI / 2 ), System.Math.Sin( System.Math.PI / 2 ), computeNormals, vertices, normals );
			}

			// The body has (stacks - 2) bands of 2*slices triangles, and each pole cap adds slices
			// more, which gives slices*(stacks-1)*2 in total. For example, slices 8 and stacks 4
			// give 48.
			indexTri = new IndexTriangle[slices * ( stacks - 1 ) * 2];

			int ti = 0;
			int v1, v2, v3;

			index = 0;

			if( wantTexture )
			{
				//body
				for( int stack = 1; stack < stacks - 1; stack++ )
				{
					for( int s = 0; s < slices; s++, index++ )
					{
						v1 = index;
						v2 = index + 1;
						v3 = index + ringSize + 1;
						indexTri[ti++] = CreateTriangle( meshNature, v1, v2, v3, v1, v2, v3, v1, v2, v3 );

						v2 = index + ringSize + 1;
						v3 = index + ringSize;
						indexTri[ti++] = CreateTriangle( meshNature, v1, v2, v3, v1, v2, v3, v1, v2, v3 );
					}

					// This skips the seam vertex at the end of each ring, so that index starts the
					// next ring. The last quad of the band has already used it as index + 1.
					index++;
				}

				//bottom cap
				v1 = ringSize * ( stacks - 1 );
				index = 0;

				for( int s = 0; s < slices; s++, index++, v1++ )
				{
					v2 = index + 1;
					v3 = index;
					indexTri[ti++] = CreateTriangle( meshNature, v1, v2, v3, v1, v2, v3, v1, v2, v3 );
				}

				//top cap
				v3 = ringSize * stacks;
				index = ringSize * ( stacks - 2 );

				for( int s = 0; s < slices; s++, index++, v3++ )
				{
					v1 = index;
					v2 = index + 1;
					indexTri[ti++] = CreateTriangle( meshNature, v1, v2, v3, v1, v2, v3, v1, v2, v3 );
				}

				return;
			}

			//body
			for( int stack = 1; stack < stacks - 1; stack++ )
			{
				for( int s = 0; s < slices; s++, index++ )
				{
					v1 = index;

					// Without textures there is no seam copy, so the last slice wraps back to the
					// first vertex of the same ring.
					if( s + 1 < slices )
						v2 = index + 1;
					else
						v2 = ( stack - 1 ) * slices;

					// This test is the same as s + 1 < slices. On the last slice, the upper
					// neighbour wraps to the start of the next ring.
					if( s + slices + 1 < slices * 2 )
						v3 = index + slices + 1;
					else
						v3 = slices + ( stack - 1 ) * slices;

					indexTri[ti++] = CreateTriangle( meshNature, v1, v2, v3, v1, v2, v3, v1, v2, v3 );

					if( s + slices + 1 < slices * 2 )
						v2 = index + slices + 1;
					else
						v2 = slices + ( stack - 1 ) * slices;

					v3 = index + slices;
					indexTri[ti++] = CreateTriangle( meshNature, v1, v2, v3, v1, v2, v3, v1, v2, v3 );
				}
			}

			//bottom cap
			v1 = slices * ( stacks - 1 );
			index = 0;

			for( int s = 0; s < slices; s++, index++ )
			{
				if( s + 1 < slices )
					v2 = index + 1;
				else
					v2 = 0;

				v3 = index;
				indexTri[ti++] = CreateTriangle( meshNature, v1, v2, v3, v1, v2, v3, v1, v2, v3 );
			}

			//top cap
			v3 = slices * ( stacks - 1 ) + 1;
			index = slices * ( stacks - 2 );

			for( int s = 0; s < slices; s++, index++ )
			{
				v1 = index;

				if( s + 1 < slices )
					v2 = index + 1;
				else
					v2 = slices * ( stacks - 2 );

				indexTri[ti++] = CreateTriangle( meshNature, v1, v2, v3, v1, v2, v3, v1, v2, v3 );
			}
		}

		/// <summary>
		/// With ringRadius 0 this produces a plain sphere point. The normal is the unit direction
		/// (cosPhi*cosTheta, cosPhi*sinTheta, sinPhi) and does not depend on either radius.
		/// </summary>
		internal static void SetSpherePoint( Mesh.natureType meshNature, double ringRadius, double radius, int index, double cosTheta, double sinTheta, double cosPhi, double sinPhi, bool computeNormals, IList<Point3D> vertices, IList<Vector3D> normals )
		{
			double x = cosPhi * cosTheta;
			double y = cosPhi * sinTheta;

			if( computeNormals )
				normals[index] = new Vector3D( x, y, sinPhi );

			// For a multicolor nature the point created here is a PointRGB.
			vertices[index] = CreateMeshPoint( meshNature, ringRadius * cosTheta + x * radius, ringRadius * sinTheta + y * radius, sinPhi * radius );
		}

		internal static void DrawCap( RenderContextBase renderContext, double startRadius, double endRadius, int slices, int stacks, bool flipNormal )
		{
			ComputeUnitCircle( slices, out double[] cosValues, out double[] sinValues );

			int count = slices;

			if( startRadius > 0 )
			{
				count += slices;
			}

			var normal = flipNormal ? new Vector3D( 0, 0, -1 ) : new Vector3D( 0, 0, 1 );

			// A zero start radius gives a full disc, drawn as a fan around the centre at index 0.
			// Any other value gives a ring between two circles.
			if( startRadius == 0 )
			{
				var vertices = new Point3D[count + 1];
				vertices[0] = new Point3D( 0, 0, 0 );
				FillCirclePoints( Mesh.natureType.Plain, startRadius, 0, slices, sinValues, cosValues, 1, vertices );

				renderContext.DrawTrianglesFan( vertices, normal );
			}
			else
			{
				var vertices = new Point3D[count];
				FillCirclePoints( Mesh.natureType.Plain, startRadius, 0, slices, sinValues, cosValues, 0, vertices );
				FillCirclePoints( Mesh.natureType.Plain, endRadius, 0, slices, sinValues, cosValues, slices, vertices );

				// Each of the slices segments of the ring takes two triangles of 3 indices.
				var triangles = new int[slices * 6];

				//counter-clockwise

				int ti = 0;

				//body
				for( int k = 0; k < slices - 1; ++k )
				{
					triangles[ti++] = k;
					triangles[ti++] = k + slices;
					triangles[ti++] = k + 1;

					triangles[ti++] = k + 1;
					triangles[ti++] = k + slices;
					triangles[ti++] = k + slices + 1;
				}

				// This closing pair joins the last vertex of each circle back to the first one,
				// which the loop above stops short of.
				triangles[ti++] = slices - 1;
				triangles[ti++] = 2 * slices - 1;
				triangles[ti++] = 0;

				triangles[ti++] = 0;
				triangles[ti++] = 2 * slices - 1;
				triangles[ti++] = slices;

				renderContext.DrawTrianglesPlanar( vertices, triangles, normal );
			}
		}

		/// <summary>
		/// Creates the data of a smooth mesh with vertices, triangles and normals.
		/// </summary>
		internal static void GenerateSmoothSphere( double startRadius, double endRadius, double length, int slices, int stacks, out Point3D[] vertices, out IndexTriangle[] indexTri, out Vector3D[] normals )
		{
			Mesh.natureType meshNature = Mesh.natureType.Smooth;

			BuildCylinderGeometry( meshNature, startRadius, endRadius, length, slices, true, out int en, out int indT, out vertices, out indexTri, out normals );
		}

		/// <summary>
		/// Creates the necessary data to construct a 3D mesh uv-sphere. Normals and triangles are also computed.
		/// </summary>
		/// <param name="radius">Radius of the sphere.</param>
		/// <param name="u">Number of slices along horizontal direction (longitudes).</param>
		/// <param name="v">Number of slices along vertical direction (latitudes).</param>
		/// <param name="wantTexture">If true the texture coordinates are computed too.</param>
		internal static void GenerateRichSphere( double radius, int u, int v, bool wantTexture, out Point3D[] vertices, out IndexTriangle[] indexTri, out Vector3D[] normals, out PointF[] textures )
		{
			Mesh.natureType meshNature = Mesh.natureType.RichSmooth;

			GenerateSphere( meshNature, radius, u, v, true, wantTexture, out vertices, out indexTri, out normals, out textures );
		}

		internal static void DrawTriangleSet( RenderContextBase rc, Point3D[] vertices, IndexTriangle[] indexTri, Vector3D[] normals, PointF[] textures )
		{
			rc.DrawTriangles( vertices, normals, indexTri, textures );
		}


		internal static bool SplitCurveAtPoints( ICurve curve, IList<Point3D> points, out ICurve[] result )
		{
			List<ICurve> parts = new List<ICurve>();

			// Computes closest point and splitting parameters.
			List<double> splittingParams = new List<double>();

			for( int i = 0; i < points.Count; i++ )
			{
				var refPt = points[i];

				// Only the curve parameter of the closest point is kept, so points that lie off
				// the curve still split it at their projection.
				curve.ClosestPointTo( refPt, out double closestPtParam );

				// Duplicates are dropped only when they are exactly equal. Two parameters that are
				// nearly equal both stay.
				if( !splittingParams.Contains( closestPtParam ) )
					splittingParams.Add( closestPtParam );
			}

			// SplitCurveRecursive expects the parameters in ascending order.
			splittingParams.Sort();

			if( SplitCurveRecursive( curve, splittingParams, parts ) )
			{
				result = parts.ToArray();
				return true;
			}

			result = new ICurve[0];
			return false;
		}

		/// <summary>
		///   Split the given curve at the given sorted parameters.
		/// </summary>
		/// <param name="crv">Curve to split.</param>
		/// <param name="parameters">Splitting parameters.</param>
		/// <param name="parts">Resulting parts.</param>
		internal static bool SplitCurveRecursive( ICurve crv, IEnumerable<double> parameters, List<ICurve> parts )
		{
			var distParameters = new List<double>( parameters );

			// Adjustment : if the first or the last item are equal to their relative curve end params they are removed from the params to avoid curveAt returning null points
			if( distParameters.Count > 0 )
			{
				// The tolerance is relative to the domain length, so this check scales with the
				// curve.
				if( Utility.AreEqual( distParameters[0], crv.Domain.Low, crv.Domain.Length ) )
					distParameters.RemoveAt( 0 );
			}
			if( distParameters.Count > 0 )
			{
				if( Utility.AreEqual( distParameters[distParameters.Count - 1], crv.Domain.High, crv.Domain.Length ) )
					distParameters.RemoveAt( distParameters.Count - 1 );
			}

			// The split happens at the largest parameter. The end part is final, and the beginning
			// part is split again with the remaining parameters.
			if( distParameters.Count > 0 && crv.SplitAt( distParameters[distParameters.Count - 1], out ICurve outbeg, out ICurve outend ) )
			{
				distParameters.RemoveAt( distParameters.Count - 1 );

				if( distParameters.Count > 0 )
				{
					// When the beginning part cannot be split further, that whole piece is added.
					// Otherwise only the tail is added, after the parts the recursion produced.
					if( !SplitCurveRecursive( outbeg, distParameters, parts ) )
						parts.Add( outbeg );
					else
						parts.Add( outend );
				}
				else
				{
					parts.Add( outbeg );
					parts.Add( outend );
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// The plane of coplanar triangles: through the first vertex of the first triangle, with
		/// the normal of the triangles summed by area, so slivers do not tilt it.
		/// </summary>
		private static Plane GetTrianglesPlane( IList<IndexTriangle> triangles, IList<Point3D> vertices )
		{
			Vector3D normal = new Vector3D( 0, 0, 0 );
			foreach( IndexTriangle t in triangles )
			{
				Vector3D cross = Vector3D.Cross( new Vector3D( vertices[t.V1], vertices[t.V2] ), new Vector3D( vertices[t.V1], vertices[t.V3] ) );
				normal = normal + cross;
			}
			normal.Normalize();
			return new Plane( (Point3D)vertices[triangles[0].V1].Clone(), normal );
		}

		/// <summary>
		/// Checks whether a mesh (based on coplanar triangles) has normals pointing upward.
		/// </summary>
		/// <param name="triangles">Mesh.</param>
		/// <param name="vertices">Vertices.</param>
		/// <param name="maxNormal">Upward sense.</param>
		internal static bool IsFacingPlaneNormal( IList<IndexTriangle> triangles, IList<Point3D> vertices, Vector3D maxNormal )
		{
			// Computes mesh plane.
			Plane meshPlane = GetTrianglesPlane( triangles, vertices );

			// Only a dot product above 1e-6 counts as facing, so a perpendicular normal returns
			// false.
			return Vector3D.Dot( maxNormal, meshPlane.AxisZ ) > 1e-6;
		}

		internal static bool IsFarthestPointNegative( IList<IndexTriangle> triangles, IList<Point3D> vertices, int numVerticesToRotate, Vector3D ray, Point3D shift, bool rotateAboutOrigin )
		{
			Plane plane = GetTrianglesPlane( triangles, vertices );
			Point3D origin;

			// The ray is cloned before the plane work, so the caller's vector is never changed
			// here.
			Vector3D clonedRay = (Vector3D)ray.Clone();

			//rotate to point near positive X semi axis
			Vector2D vec = (Vector2D)(plane.Project( clonedRay ) - plane.Project( new Vector3D( 0, 0, 0 ) ));
			vec.Normalize();

			var angle = System.Math.Acos( vec.X );
			// This maps the projected ray direction onto the plane's Y axis, depending on the half
			// plane it lies in.
			if( vec.Y < 0 )
				angle = System.Math.PI * 1.5 - angle;
			else
				angle = angle - System.Math.PI / 2;

			origin = (Point3D)plane.Origin.Clone();

			plane.Translate( -origin.X, -origin.Y, -origin.Z );
			plane.Rotate( angle, plane.AxisZ );
			plane.Translate( origin.X, origin.Y, origin.Z );

			Point3D shift_ = shift - origin;

			// When the rotated Y axis still points away from the ray, a half turn around Z aligns
			// it.
			if( Vector3D.Dot( plane.AxisY, clonedRay ) < 0.0 )
			{
				origin = (Point3D)plane.Origin.Clone();

				plane.Translate( -origin.X, -origin.Y, -origin.Z );
				plane.Rotate( System.Math.PI, plane.AxisZ );
				plane.Translate( origin.X, origin.Y, origin.Z );
			}

			//translate to world origin
			plane.Translate( shift_.AsVector );

			//get furthest point from Y
			Point2D furthestPt = null;

			double maxY = 0;
			// Only the first numVerticesToRotate vertices are scanned. If none has a nonzero
			// projected X, the result is false.
			for( int i = 0; i < numVerticesToRotate; i++ )
			{
				Point2D tp = plane.Project( vertices[i] );
				double temp = System.Math.Abs( tp.X );
				if( temp > maxY )
				{
					furthestPt = tp;
					maxY = temp;
				}
			}

			if( furthestPt == null )
				return false;

			//check half plane
			return furthestPt.X < 0;
		}

		/// <summary>
		/// Checks if a float array may represent a correct normal array (3 components per vertex).
		/// </summary>
		/// <param name="normals">float array of normal components to check.</param>
		/// <param name="references">Referring vertices array.</param>
		internal static bool HasMatchingNormalCount( float[] normals, byte[] references )
		{
			// Three floats per reference are expected. For example, 4 references need 12 floats.
			// Integer division also accepts 13 or 14.
			return ( references.Length == normals.Length / 3 );
		}

		/// <summary>
		/// Computes the quickhull of a set of points.
		/// </summary>
		/// <param name="points">Input cloud of points.</param>
		/// <param name="domainSize">Used as base scaling unit.</param>
		/// <param name="fixNormal">If true normal orientations are verified and corrected.</param>
		/// <param name="getFaces">If false only return the points of the convex hull. Connectivity is set to empty array.</param>
		public static devDept.Eyeshot.Entities.Mesh ConvexHull( IList<Point3D> points, double domainSize = 0, bool fixNormal = true, bool getFaces = true )
		{

			// A zero domainSize falls back to the diagonal of the points' bounding box.
			if( domainSize == 0 )
			{
				ComputeBoundingBox( points, out Point3D bbMin, out Point3D bbMax );
				domainSize = new Size3D( bbMin, bbMax ).Diagonal;
			}
			Point3D[] hullPoints;
			IndexTriangle[] hullTriangles;
			ConvexHull( points, domainSize, out hullPoints, out hullTriangles, getFaces, fixNormal );
			return new devDept.Eyeshot.Entities.Mesh( hullPoints, hullTriangles );
		}

		/// <summary>
		/// Computes the quickhull of a set of points.
		/// </summary>
		/// <param name="points">Input cloud of points.</param>
		/// <param name="domainSize">Used as base scaling unit.</param>
		/// <param name="iVertices">Output points of the convex hull.</param>
		/// <param name="iTriangles">Output the connectivity of the convex hull.</param>
		/// <param name="getFaces">If false only return the points of the convex hull.</param>
		/// <param name="fixNormals">If true normals orientations are verified and corrected.</param>
		public static void ConvexHull( IList<Point3D> points, double domainSize, out Point3D[] iVertices, out IndexTriangle[] iTriangles, bool getFaces, bool fixNormals )
		{
			List<DefaultVertex> sourcePoints = new List<DefaultVertex>( points.Count );
			// The fixed seed makes the jitter, and so the hull, repeat from run to run for the
			// same input.
			var random = new Random( 0 );
			// Each coordinate is moved by less than 1e-9 of the domain size. This breaks exact
			// coplanar or collinear cases before the hull is built.
			var relativeDistanceThreshold = domainSize * 1e-9;
			for( int i = 0; i < points.Count; ++i )
			{
				var p = points[i].Clone() as Point3D;
				// Only the library input carries the jitter. OriginaryVertex keeps the input index
				// so that the output can use the original coordinates.
				sourcePoints.Add( new DefaultVertex()
				{
					Position = new double[] { p.X += random.NextDouble() * relativeDistanceThreshold,
											p.Y += random.NextDouble() * relativeDistanceThreshold,
											p.Z += random.NextDouble() * relativeDistanceThreshold },
					OriginaryVertex = i
				} );
			}
			var res = MIConvexHull.ConvexHull.Create( sourcePoints, 1e-10 );
			// A null result gives empty vertex and triangle arrays, not an exception.
			if( res.Result == null )
			{
				iVertices = new Point3D[0];
				iTriangles = new IndexTriangle[0];
				return;
			}
			var vertices = res.Result.Points.ToArray();
			iVertices = new Point3D[res.Result.Points.Count()];
			// This maps an input index to its position in iVertices. The entry is meaningful only
			// for points that end up on the hull.
			int[] reverseIndexes = new int[points.Count];
			for( int j = 0; j < vertices.Length; ++j )
			{
				var vertex = vertices[j];
				iVertices[j] = ( points[vertex.OriginaryVertex].Clone() as Point3D );
				reverseIndexes[vertex.OriginaryVertex] = j;
			}
			if( getFaces )
			{
				var resFaces = res.Result.Faces.ToArray();
				iTriangles = new IndexTriangle[res.Result.Faces.Count()];
				for( int i = 0; i < resFaces.Length; ++i )
				{
					var c = resFaces[i];
					int a = reverseIndexes[c.Vertices[0].OriginaryVertex];
					int b = reverseIndexes[c.Vertices[1].OriginaryVertex];
					int e = reverseIndexes[c.Vertices[2].OriginaryVertex];

					Vector3D norm = ( new Plane( iVertices[a], iVertices[b], iVertices[e] ) ).AxisZ;
					// When fixNormals is set, the winding is reversed wherever the triangle normal
					// points against the library's face normal, so that all faces match the
					// library orientation.
					if( Vector3D.Dot( new Vector3D( c.Normal[0], c.Normal[1], c.Normal[2] ), norm ) > 0 || !fixNormals )
						iTriangles[i] = new IndexTriangle( a, b, e );
					else
						iTriangles[i] = new IndexTriangle( a, e, b );
				}
			}
			else
			{
				iTriangles = new IndexTriangle[0];
				return;
			}
		}

		/// <summary>
		/// Computes the convex hull of a set of 2D points.
		/// </summary>
		/// <param name="points">Input cloud of points</param>
		/// <returns>A LinearPath defined by the convex hull points in XY plane</returns>
		public static devDept.Eyeshot.Entities.LinearPath ConvexHull2D( IList<Point2D> points )
		{
			// A null result from the hull means no path, and null is returned.
			Point2D[] sortedPoints = ConvexHull2D( points, true );

			if( sortedPoints == null )
				return null;
			else
				return new devDept.Eyeshot.Entities.LinearPath( Plane.XY, sortedPoints );
		}

		/// <summary>
		/// Computes the convex hull of a set of 2D points.
		/// </summary>
		/// <param name="points">Input cloud of points.</param>
		/// <param name="sorted">If true will compute a list with consequent points of the hull points. If false returns the points in arbitrary order.</param>
		/// <returns>An array of Point2D</returns>
		public static Point2D[] ConvexHull2D( IList<Point2D> points, bool sorted )
		{
			List<DefaultVertex> sourcePoints = new List<DefaultVertex>( points.Count );
			for( int i = 0; i < points.Count; ++i )
			{
				sourcePoints.Add( new DefaultVertex()
				{
					Position = new double[] { points[i].X, points[i].Y },
					OriginaryVertex = i
				} );
			}
			// The points are used as given, with no jitter, unlike in the 3D hull.
			var result = MIConvexHull.ConvexHull.Create<DefaultVertex, DefaultConvexFace<DefaultVertex>>( sourcePoints, 1e-10 );

			if( result.Result != null )
			{
				DefaultVertex[] resPoints = result.Result.Points.ToArray();

				List<Point2D> simplePoints = new List<Point2D>( result.Result.Points.Count() );

				for( int i = 0; i < resPoints.Length; ++i )
				{
					DefaultVertex vertex = resPoints[i];
					simplePoints.Add( points[vertex.OriginaryVertex] );
				}

				//Now compute sequentially sorted list of point
				if( sorted )
				{
					DefaultConvexFace<DefaultVertex> temp = result.Result.Faces.ElementAt( 0 );
					List<Point2D> output = new List<Point2D>();

					//First point
					DefaultVertex firstPoint = temp.Vertices[0];
					output.Add( points[firstPoint.OriginaryVertex] );

					// In 2D each face is an edge. Following Adjacency[0] from face to face walks
					// around the hull until it returns to the starting face.
					for( DefaultConvexFace<DefaultVertex> iter = temp.Adjacency[0]; iter != temp; iter = iter.Adjacency[0] )
					{
						DefaultVertex vertex = iter.Vertices[0];
						output.Add( points[vertex.OriginaryVertex] );
					}

					//Last Point
					DefaultVertex lastPoint = result.Result.Faces.ElementAt( 0 ).Vertices[0];
					output.Add( points[lastPoint.OriginaryVertex].Clone() as Point2D );

					return output.ToArray();
				}
				else
				{
					return simplePoints.ToArray();
				}
			}
			else
				return null;
		}

		/// <summary>
		/// Returns true if the entity is a Line
		/// </summary>
		public static bool IsLine( ICurve itfCurve )
		{
			if( itfCurve is devDept.Eyeshot.Entities.Line )
				return true;
			else
				return false;
		}

		/// <summary>
		/// Finds the reverse arc (arc complement).
		/// </summary>
		/// <returns>Returns null if the input arc is a circle. Otherwise returns the complement of the original arc.</returns>
		internal static Arc RotateArcCopy( Arc arc )
		{
			if( arc.IsCircle )
				return null;

			Arc arc2 = (Arc)arc.Clone();
			// The copy is rotated about its own plane normal and origin, by PI minus the mid
			// parameter of its domain.
			arc2.Rotate( System.Math.PI - arc2.Domain.Mid, arc2.Plane.AxisZ, arc2.Plane.Origin );
			return arc2;
		}

		/// <summary>
		/// The result is the graphics unit size in millimetres divided by the factor for the linear
		/// units.
		/// </summary>
		internal static double GetUnitsScale( GraphicsUnit graphicsUnit, linearUnitsType units )
		{
			return GetGraphicsUnitScale( graphicsUnit ) / GetUnitsToMmFactor( units );
		}

		/// <summary>
		/// Returns a multiplier to convert the given linear units to millimeters.
		/// </summary>
		public static double GetUnitsToMmFactor( linearUnitsType units )
		{
			double factor = 1;
			switch( units )
			{
				case linearUnitsType.Centimeters:
					factor = 10;
					break;
				case linearUnitsType.Decimeters:
					factor = 100;
					break;
				case linearUnitsType.Meters:
					factor = 1000;
					break;
				case linearUnitsType.Kilometers:
					factor = 1000000;
					break;
				case linearUnitsType.Inches:
					factor = 25.4;
					break;
				case linearUnitsType.Feet:
					factor = 304.8;
					break;
				case linearUnitsType.Miles:
					factor = 1609344;
					break;
				default:
					break;
			}
			return factor;
		}

		/// <summary>
		/// Returns a factor representing the conversion of a GraphicsUnit to Millimeter.
		/// </summary>
		private static float GetGraphicsUnitScale( GraphicsUnit graphicsUnit )
		{
			// With f = 1, any unit not listed here is treated as an inch, which gives 25.4 mm.
			float f = 1f;

			switch( graphicsUnit )
			{
				case GraphicsUnit.Display:
					f = 100f;
					break;
				case GraphicsUnit.Document:
					f = 300f;
					break;
				case GraphicsUnit.Point:
					f = 72f;
					break;
				case GraphicsUnit.Millimeter:
					f = 25.4f;
					break;
			}

			// This gives millimetres per unit. For example, Point gives 25.4 / 72, about 0.353 mm,
			// and Document gives 25.4 / 300.
			return (float)( 25.4 / f );
		}

		/// <summary>
		/// Uses the Triangle.NET library to triangulate a polygon.
		/// </summary>
		/// <param name="outerLoop">Collection of 3D points representing the loop bounding the polygon.</param>
		/// <param name="innerLoops">Optional loops defining holes in polygon.</param>
		/// <param name="points">Optional points to be used in triangulation.</param>
		/// <param name="segments">Optional segments to be used in triangulation.</param>
		/// <returns>2d Mesh created with triangles resulting from triangulation of the polygon.</returns>
		public static Mesh Triangulate( IList<Point3D> outerLoop, IList<IList<Point3D>> innerLoops, IList<Point3D> points, IList<Segment3D> segments )
		{
			if( outerLoop == null )
				throw new ArgumentException( Resources.Triangulate_ContourDataCannotBeNull, "outerLoop" );
			// The loop is expected to be closed with its last point equal to the first, so 4
			// points is the minimum for a triangle.
			if( outerLoop.Count < 4 )
				throw new ArgumentException( Resources.Triangulate_ContourDataTooSmall, "outerLoop" );

			//outer contour:
			var pol = new TriangleNet.Geometry.Polygon();

			//first we add the outline

			Vertex[] contourPts = new Vertex[outerLoop.Count - 1];

			int i, j, k, l;
			// The repeated closing point is left out of the contour.
			for( i = 0; i < outerLoop.Count - 1; i++ ) //Last equal to first
			{
				Point3D p = outerLoop[i];
				contourPts[i] = new ContourVertex( p.X, p.Y, p.Z );
			}

			// The outer contour gets mark 0 and each hole gets the next mark, starting at 1.
			int boundaryMark = 0;
			pol.AddContour( contourPts, boundaryMark, false, Utility.IsPolygonConvex( outerLoop ) );

			//inner contours
			if( innerLoops != null )
			{
				foreach( IList<Point3D> l_2 in innerLoops )
				{
					// Inner loops are also closed, so their last point is dropped too.
					contourPts = new Vertex[l_2.Count - 1];

					for( j = 0; j < l_2.Count - 1; j++ )
					{
						Point3D p = l_2[j];
						contourPts[j] = new ContourVertex( p.X, p.Y, p.Z );
					}

					++boundaryMark;

					pol.AddContour( contourPts, boundaryMark, true, Utility.IsPolygonConvex( l_2 ) );
				}
			}

			// additional points (feature points)
			if( points != null )
			{
				for( k = 0; k < points.Count; k++ )
				{
					Point3D p = points[k];
					pol.Points.Add( new ContourVertex( p.X, p.Y, p.Z ) );

				}

			}
			// additional segments
			if( segments != null )
			{
				for( l = 0; l < segments.Count; l++ )
				{
					Point3D p0 = segments[l].P0;
					Point3D p1 = segments[l].P1;
					// The index is read before each Add, so it points at the vertex that is about
					// to be appended.
					int firstIndex = pol.Points.Count;
					pol.Points.Add( new ContourVertex( p0.X, p0.Y, p0.Z ) );
					int secondIndex = pol.Points.Count;
					pol.Points.Add( new ContourVertex( p1.X, p1.Y, p1.Z ) );

					pol.Segments.Add( new TriangleNet.Geometry.Edge( firstIndex, secondIndex ) );
				}
			}

			Point2D[] points2d;
			IndexTriangle[] indexTri;
			TriangleNet.Meshing.IMesh triangleNetMesh;
			if( TriangulatePolygon( out points2d, out indexTri, pol, out triangleNetMesh ) )
			{
				Point3D[] vertices = new Point3D[points2d.Length];

				// The type of the first returned point decides how all the points are converted to
				// 3D.
				if( points2d[0] is Point3D )
				{
					for( int n = 0; n < points2d.Length; n++ )
					{
						vertices[n] = ( Point3D )points2d[n];
					}
				}
				else
				{
					for( int m = 0; m < points2d.Length; m++ )
					{
						// When the points are 2D, Z is set by the two-argument Point3D
						// constructor.
						vertices[m] = new Point3D( points2d[m].X, points2d[m].Y );
					}

				}

				return new Mesh( vertices, indexTri );
			}

			// Null is returned when triangulation fails.
			return null;
		}
	}
}
