using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Boundary REPresentation creation and boolean operations on volumes
	/// </summary>
	public partial class Brep : Entity, IFace
	{
        #region Methods

        #region Revolve

        /// <summary>
        /// Removes a region of the brep by revolving it around an axis by a given angle.
        /// </summary>
        /// <param name="sketch">Sketch containing the region to revolve, can work for open and closed curves. For open curves it always create a surface, for closed check <see cref="CurveExtender.IsClosed(ICurve, double)"/></param>
        /// <param name="startAngle">Angle at which the parameterization of the curve should start</param>
        /// <param name="deltaAngle">Angle of revolvation, zero is equal with an empty surface and 2*PI with a closed surface</param>
        /// <param name="axis">Rotation axis</param>
        /// <param name="center">Center point for the rotation, for most cases Point3D.Origin</param>
        /// <returns></returns>
        public bool RevolveRemove(devDept.Geometry.ConstraintSolver.Sketch sketch, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
        {
            // The revolved regions are combined without uniting them, so they are subtracted
            // together in one difference. Only the first result piece is kept, and other pieces
            // are dropped.
            Brep extruded = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.RevolveAsBrep(startAngle, deltaAngle, axis, center, 0)).ToArray(), 0);
            Brep[] bs = Difference(this, extruded);
            if (bs != null)
            {
                SetTopology(bs[0]._vertices, bs[0].edgeItems, bs[0].faceArray, bs[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes a region of the brep by revolving it around an axis by a given angle.
        /// </summary>
        /// <param name="sketch">Sketch containing the region to revolve, can work for open and closed curves. For open curves it always create a surface, for closed check <see cref="CurveExtender.IsClosed(ICurve, double)"/></param>
        /// <param name="intervalAngle">Angle at which the parameterization of the curve should start</param>
        /// <param name="axis">Rotation axis</param>
        /// <param name="center">Center point for the rotation, for most cases Point3D.Origin</param>
        /// <returns></returns>
        public bool RevolveRemove(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval intervalAngle, Vector3D axis, Point3D center)
        {
            Brep extruded = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.RevolveAsBrep(intervalAngle, axis, center, 0)).ToArray(), 0);
            Brep[] bs = Difference(this, extruded);
            if (bs != null)
            {
                SetTopology(bs[0]._vertices, bs[0].edgeItems, bs[0].faceArray, bs[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Union with a region extruded by a given angle around an axis.
        /// </summary>
        /// <param name="reg">Region to revolve, can work for open and closed curves. For open curves it always create a surface, for closed check <see cref="CurveExtender.IsClosed(ICurve, double)"/></param>
        /// <param name="angle">Angle at which the parameterization of the curve should start</param>
        /// <param name="axis">Rotation axis</param>
        /// <param name="center">Center point for the rotation, for most cases Point3D.Origin</param>
        /// <returns></returns>
        public bool RevolveAdd(Region reg, double angle, Vector3D axis, Point3D center)
        {
            // The region always starts revolving at angle 0, and `angle` is the sweep extent.
            Brep bn = reg.RevolveAsBrep(0, angle, axis, center, mergeTolerance);
            Brep[] results = Union(this, bn);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Union with a region extruded by a given angle around an axis.
        /// </summary>
        /// <param name="reg">Region to revolve, can work for open and closed curves. For open curves it always create a surface, for closed check <see cref="CurveExtender.IsClosed(ICurve, double)"/></param>
        /// <param name="startAngle">Angle at which the parameterization of the curve should start</param>
        /// <param name="deltaAngle">Angle of revolvation, zero is equal with an empty surface and 2*PI with a closed surface</param>
        /// <param name="axis">Rotation axis</param>
        /// <param name="center">Center point for the rotation, for most cases Point3D.Origin</param>
        /// <returns></returns>
        public bool RevolveAdd(Region reg, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
        {
            Brep bn = reg.RevolveAsBrep(startAngle, deltaAngle, axis, center, mergeTolerance);
            Brep[] results = Union(this, bn);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Union with a region extruded by a given angle around an axis.
        /// </summary>
        /// <param name="reg">Region to revolve, can work for open and closed curves. For open curves it always create a surface, for closed check <see cref="CurveExtender.IsClosed(ICurve, double)"/></param>
        /// <param name="intervalAngle">Angle at which the parameterization of the curve should start</param>
        /// <param name="axis">Rotation axis</param>
        /// <param name="center">Center point for the rotation, for most cases Point3D.Origin</param>
        /// <returns></returns>
        public bool RevolveAdd(Region reg, Interval intervalAngle, Vector3D axis, Point3D center)
        {
            Brep bn = reg.RevolveAsBrep(intervalAngle, axis, center, mergeTolerance);
            Brep[] results = Union(this, bn);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        
        /// <summary>
        /// Union with a region extruded by a given angle around an axis.
        /// <param name="sketch">Sketch containing the region to revolve, can work for open and closed curves. For open curves it always create a surface, for closed check <see cref="CurveExtender.IsClosed(ICurve, double)"/></param>
        /// </summary>
        /// <param name="angle">Angle at which the parameterization of the curve should start</param>
        /// <param name="axis">Rotation axis</param>
        /// <param name="center">Center point for the rotation, for most cases Point3D.Origin</param>
        /// <returns></returns>
        public bool RevolveAdd(devDept.Geometry.ConstraintSolver.Sketch sketch, double angle, Vector3D axis, Point3D center)
        {
            Brep extruded = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.RevolveAsBrep(0, angle, axis, center, 0)).ToArray(), 0);
            Brep[] results = Union(this, extruded);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Union with a region extruded by a given angle around an axis.
        /// </summary>
        /// <param name="sketch">Sketch containing the region to revolve, can work for open and closed curves. For open curves it always create a surface, for closed check <see cref="CurveExtender.IsClosed(ICurve, double)"/></param>
        /// <param name="startAngle">Angle at which the parameterization of the curve should start</param>
        /// <param name="deltaAngle">Angle of revolvation, zero is equal with an empty surface and 2*PI with a closed surface</param>
        /// <param name="axis">Rotation axis</param>
        /// <param name="center">Center point for the rotation, for most cases Point3D.Origin</param>
        /// <returns></returns>
        public bool RevolveAdd(devDept.Geometry.ConstraintSolver.Sketch sketch, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
        {
            Brep extruded = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.RevolveAsBrep(startAngle, deltaAngle, axis, center, mergeTolerance)).ToArray(), 0);
            Brep[] results = Union(this, extruded);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Union with a region extruded by a given angle around an axis.
        /// </summary>
        /// <param name="sketch">Sketch containing the region to revolve, can work for open and closed curves. For open curves it always create a surface, for closed check <see cref="CurveExtender.IsClosed(ICurve, double)"/></param>
        /// <param name="intervalAngle">Angle at which the parameterization of the curve should start</param>
        /// <param name="axis">Rotation axis</param>
        /// <param name="center">Center point for the rotation, for most cases Point3D.Origin</param>
        /// <returns></returns>
        public bool RevolveAdd(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval intervalAngle, Vector3D axis, Point3D center)
        {
            Brep extruded = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.RevolveAsBrep(intervalAngle, axis, center, mergeTolerance)).ToArray(), 0);
            Brep[] results = Union(this, extruded);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Intersect with a region extruded by a given angle around an axis.
        /// </summary>
        /// <param name="reg">Region to revolve, can work for open and closed curves. For open curves it always create a surface, for closed check <see cref="CurveExtender.IsClosed(ICurve, double)"/></param>
        /// <param name="angle">Angle at which the parameterization of the curve should start</param>
        /// <param name="axis">Rotation axis</param>
        /// <param name="center">Center point for the rotation, for most cases Point3D.Origin</param>
        /// <returns></returns>
        public bool RevolveIntersect(Region reg, double angle, Vector3D axis, Point3D center)
        {
            Brep extruded = reg.RevolveAsBrep(0, angle, axis, center, mergeTolerance);
            Brep[] results = Intersection(this, extruded);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Intersect with a region extruded by a given angle around an axis.
        /// </summary>
        /// <param name="reg">Region to revolve, can work for open and closed curves. For open curves it always create a surface, for closed check <see cref="CurveExtender.IsClosed(ICurve, double)"/></param>
        /// <param name="startAngle">Angle at which the parameterization of the curve should start</param>
        /// <param name="deltaAngle">Angle of revolvation, zero is equal with an empty surface and 2*PI with a closed surface</param>
        /// <param name="axis">Rotation axis</param>
        /// <param name="center">Center point for the rotation, for most cases Point3D.Origin</param>
        /// <returns></returns>
        public bool RevolveIntersect(Region reg, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
        {
            Brep extruded = reg.RevolveAsBrep(startAngle, deltaAngle, axis, center, mergeTolerance);
            Brep[] results = Intersection(this, extruded);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Intersect with a region extruded by a given angle around an axis.
        /// </summary>
        /// <param name="sketch">Sketch containing the region to revolve, can work for open and closed curves. For open curves it always create a surface, for closed check <see cref="CurveExtender.IsClosed(ICurve, double)"/></param>
        /// <param name="angle">Angle at which the parameterization of the curve should start</param>
        /// <param name="axis">Rotation axis</param>
        /// <param name="center">Center point for the rotation, for most cases Point3D.Origin</param>
        /// <returns></returns>
        public bool RevolveIntersect(devDept.Geometry.ConstraintSolver.Sketch sketch, double angle, Vector3D axis, Point3D center)
        {
            Brep extruded = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.RevolveAsBrep(0, angle, axis, center, mergeTolerance)).ToArray(), mergeTolerance);
            Brep[] results = Intersection(this, extruded);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Intersect with a region extruded by a given angle around an axis.
        /// </summary>
        /// <param name="sketch">Sketch containing the region to revolve, can work for open and closed curves. For open curves it always create a surface, for closed check <see cref="CurveExtender.IsClosed(ICurve, double)"/></param>
        /// <param name="startAngle">Angle at which the parameterization of the curve should start</param>
        /// <param name="deltaAngle">Angle of revolvation, zero is equal with an empty surface and 2*PI with a closed surface</param>
        /// <param name="axis">Rotation axis</param>
        /// <param name="center">Center point for the rotation, for most cases Point3D.Origin</param>
        /// <returns></returns>
        public bool RevolveIntersect(devDept.Geometry.ConstraintSolver.Sketch sketch, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
        {
            Brep extruded = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.RevolveAsBrep(startAngle, deltaAngle, axis, center, mergeTolerance)).ToArray(), mergeTolerance);
            Brep[] results = Intersection(this, extruded);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }
        
        #endregion
        
        /// <summary>
        /// Removes an array of Breps.
        /// </summary>
        /// <param name="breps">Each brep is removed from the previous result.</param>
        /// <returns></returns>
        public bool Remove(params Brep[] breps)
        {
            return Remove(breps, out _);
        }

        /// <summary>
        /// Performs remove operation on the Brep model.
        /// </summary>
        /// <param name="breps">Input Breps.</param>
        /// <returns>Boolean result of remove operation. True if it was successful.</returns>
        public bool Remove(IList<Brep> breps, out Brep[] leftOvers)
        {
            Brep extruded = CombineSolids(breps, mergeTolerance);
            leftOvers = null;

            // The subtracted breps are combined first, so a single difference handles all of them.
            Brep[] bs = Difference(this, extruded);
            if (bs is {Length: > 0})
            {
                SetTopology(bs[0]._vertices, bs[0].edgeItems, bs[0].faceArray, bs[0].inners);
                // The first piece replaces this brep's topology. Any other pieces of a split solid
                // are returned in leftOvers. Otherwise leftOvers stays null.
                if (bs.Length > 1)
                {
                    leftOvers = new Brep[bs.Length - 1];
                    Array.Copy(bs, 1, leftOvers, 0, leftOvers.Length);
                }

                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        #region Sweep

        /// <summary>
        /// Uses the parameter region to create a sweep with the rail curve.
        /// </summary>
        /// <param name="reg">Region to sweep.</param>
        /// <param name="rail">Rail curve to use when sweeping the Sketch.</param>
        /// <param name="methodType">
        /// Specify the algorithm used to perform sweeping. 
        /// Keep attention because in some cases the method type PointOrientation has issues with the bi-normal direction.
        /// Default value is RotationMinimizingFrames.
        /// </param>
        /// <returns>Boolean result of sweep operation. True if it was successful.</returns>
        public bool SweepAdd(Region reg, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
        {
            Brep bn = reg.SweepAsBrep(rail, mergeTolerance, methodType);
            Brep[] results = Union(this, bn);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the parameter sketch to create a sweep with the rail curve.
        /// </summary>
        /// <param name="sketch">Sketch with C0 continuous curves.</param>
        /// <param name="rail">Rail curve to use when sweeping the Sketch.</param>
        /// <param name="methodType">
        /// Specify the algorithm used to perform sweeping. 
        /// Keep attention because in some cases the method type PointOrientation has issues with the bi-normal direction.
        /// Default value is RotationMinimizingFrames.
        /// </param>
        /// <returns>Boolean result of sweep operation. True if it was successful.</returns>
        public bool SweepAdd(devDept.Geometry.ConstraintSolver.Sketch sketch, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
        {
            Brep extruded = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.SweepAsBrep(rail, mergeTolerance, methodType)).ToArray(), mergeTolerance);
            Brep[] results = Union(this, extruded);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the parameter region to create a sweep with the rail curve.
        /// </summary>
        /// <param name="reg">Region to sweep.</param>
        /// <param name="rail">Rail curve to use when sweeping the Sketch.</param>
        /// <param name="methodType">
        /// Specify the algorithm used to perform sweeping. 
        /// Keep attention because in some cases the method type PointOrientation has issues with the bi-normal direction.
        /// Default value is RotationMinimizingFrames.
        /// </param>
        /// <returns>Boolean result of sweep operation. True if it was successful.</returns>
        public bool SweepIntersect(Region reg, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
        {
            Brep extruded = reg.SweepAsBrep(rail, mergeTolerance, methodType);
            Brep[] results = Intersection(this, extruded);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the parameter sketch to create a sweep with the rail curve.
        /// </summary>
        /// <param name="sketch">Sketch with C0 continuous curves.</param>
        /// <param name="rail">Rail curve to use when sweeping the Sketch.</param>
        /// <param name="methodType">
        /// Specify the algorithm used to perform sweeping. 
        /// Keep attention because in some cases the method type PointOrientation has issues with the bi-normal direction.
        /// Default value is RotationMinimizingFrames.
        /// </param>
        /// <returns>Boolean result of sweep operation. True if it was successful.</returns>
        public bool SweepIntersect(devDept.Geometry.ConstraintSolver.Sketch sketch, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
        {
            Brep extruded = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.SweepAsBrep(rail, mergeTolerance, methodType)).ToArray(), mergeTolerance);
            Brep[] results = Intersection(this, extruded);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

       /// <summary>
        /// Uses the parameter region to create a sweep with the rail curve.
        /// </summary>
        /// <param name="reg">Region to sweep.</param>
        /// <param name="rail">Rail curve to use when sweeping the Sketch.</param>
        /// <param name="methodType">
        /// Specify the algorithm used to perform sweeping. 
        /// Keep attention because in some cases the method type PointOrientation has issues with the bi-normal direction.
        /// Default value is RotationMinimizingFrames.
        /// </param>
        /// <returns>Boolean result of sweep operation. True if it was successful.</returns>
        public bool SweepRemove(Region reg, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
        {
            Brep extruded = reg.SweepAsBrep(rail, mergeTolerance, methodType);
            Brep[] results = Difference(this, extruded);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the parameter sketch to create a sweep with the rail curve.
        /// </summary>
        /// <param name="sketch">Sketch with C0 continuous curves.</param>
        /// <param name="rail">Rail curve to use when sweeping the Sketch.</param>
        /// <param name="methodType">
        /// Specify the algorithm used to perform sweeping. 
        /// Keep attention because in some cases the method type PointOrientation has issues with the bi-normal direction.
        /// Default value is RotationMinimizingFrames.
        /// </param>
        /// <returns>Boolean result of sweep operation. True if it was successful.</returns>
        public bool SweepRemove(devDept.Geometry.ConstraintSolver.Sketch sketch, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
        {
            Brep extruded = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.SweepAsBrep(rail, mergeTolerance, methodType)).ToArray(), mergeTolerance);
            Brep[] results = Difference(this, extruded);
            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

        #endregion
        /// <summary>
        /// Unites with Breps.
        /// </summary>
        /// <param name="solids">Input solid Breps.</param>
        /// <returns>Boolean result of add operation. True if it was successful.</returns>
        public bool Add(params Brep[] solids)
        {
            Brep extruded = CombineSolids(solids, mergeTolerance);

            Brep[] results;
            results = Union(this, extruded);

            if (results != null)
            {
                SetTopology(results[0]._vertices, results[0].edgeItems, results[0].faceArray, results[0].inners);
                RegenMode = regenType.RegenAndCompile;
                return true;
            }
            return false;
        }

		#region CombineSolids

		/// <summary>
		/// Merges a list of trimmed solids into one structure.
		/// </summary>
		/// <param name="breps">A list of trimmed solids resulting from an operation.</param>
		/// <param name="tolerance">Brep tolerance</param>
		/// <param name="keepInners">
		/// Used to force the resulting values to maintain inner loops.
		/// </param>
		/// <returns>Merged trimmed solid representing one valid solid.</returns>
		private static Brep CombineSolids(IList<Brep> breps, double tolerance, bool keepInners = false)
        {
            // A tolerance of zero means no tolerance was given, so a fixed tolerance of 0.001 is
            // used. Callers in the revolve methods pass 0 on purpose.
            if (tolerance == 0)
            {
                tolerance = 0.001;
            }

			Brep extruded;

            ///// STORE RESULT /////
            List<Point3D> allVertices = new List<Point3D>();
            List<Edge> allEdges = new List<Edge>();
            List<Face> allFaces = new List<Face>();
            // With keepInners the first brep is the outer shell and every later brep fills one
            // slot here, so the array holds Count - 1 entries. With an empty list and keepInners
            // set, the size is -1 and the allocation throws.
            Face[][] inners = keepInners ? new Face[breps.Count - 1][] : null;

            int numVertices = 0, numEdges = 0;

			for (int i = 0; i < breps.Count; i++)
            {
                // Clones are modified below: indices are shifted, parents are cleared and senses
                // are flipped. Working on clones keeps the caller's breps unchanged.
                extruded = (Brep)breps[i].Clone();

                ///// SORT & STORE /////
                ClearTopologyFlags(extruded.Vertices, extruded.Edges, extruded.Faces,
						 extruded.Inners, true);

                // Vertices are appended in brep order, so each brep's vertex indices must be
                // offset by numVertices, the count added before it. Example: if brep 0 has 8
                // vertices, brep 1's vertex 3 becomes 11.
                allVertices.AddRange(extruded.Vertices);

                #region Edges & Faces

                for (int e = 0; e < extruded.Edges.Length; e++)
                {
                    // update reference
                    extruded.Edges[e].StartPointIndex += numVertices;
                    extruded.Edges[e].EndPointIndex += numVertices;
                    // The parent links point into the source brep's faces, which are no longer
                    // valid once faces are renumbered into the combined brep.
                    extruded.Edges[e].Parents = null;

                    allEdges.Add(extruded.Edges[e]);
                }


                // Without keepInners every brep contributes outer faces, so the result is one brep
                // with several disjoint shells rather than a boolean union.
                if (i == 0 || !keepInners)
                {
                    for (int f = 0; f < extruded.Faces.Length; f++)
                    {
                        foreach (Loop loop in extruded.Faces[f].Loops)
                        {
                            for (int git = 0; git < loop.Segments.Length; git++)
                            {
                                // Loop segments index edges, so each segment is offset by the
                                // number of edges taken from earlier breps. This uses the same
                                // scheme as the vertex offset.
                                loop.Segments[git].CurveIndex += numEdges;
                            }
                        }

                        allFaces.Add(extruded.Faces[f]);
                    }
                }
                else
                {
                    inners[i - 1] = new Face[extruded.Faces.Length];

                    for (int f = 0; f < extruded.Faces.Length; f++)
                    {
                        foreach (Loop loop in extruded.Faces[f].Loops)
                        {
                            // Faces stored as inner shells are turned inside out: both the loop
                            // senses and the face sense are flipped. This makes them bound a
                            // cavity instead of a solid.
                            loop.Sense = !loop.Sense;

                            for (int git = 0; git < loop.Segments.Length; git++)
                            {
                                loop.Segments[git].CurveIndex += numEdges;
                            }

                        }

                        extruded.Faces[f].Sense = !extruded.Faces[f].Sense;
                        inners[i - 1][f] = extruded.Faces[f];
                    }
                }

                #endregion

                ///// refs storing /////
                numVertices += extruded.Vertices.Length;
                numEdges += extruded.Edges.Length;
            }

            return new Brep(allVertices.ToArray(), allEdges.ToArray(), allFaces.ToArray(), inners, tolerance);
        }

        #endregion

        /// <summary>
        /// Gets or sets the relative tolerance used when creating Brep.
        /// </summary>
        public double RebuildTolerance
        {
            get { return mergeTolerance; }
            set
            {
                // The tolerance is clamped from below to Utility.also. Any smaller, zero or
                // negative value is replaced by that floor.
                if (value > Utility.also)
                {
                    mergeTolerance = value;
                }
                else
                {
                    mergeTolerance = Utility.also;
                }
            }
        }


        #region Util

        private static bool AddSplitFaces(Brep brp, int fIndex,
                                            List<Edge> allEdges, Dictionary<int, List<int>> linkOldNew,
                                            Dictionary<int, int> vertLink, Dictionary<int, int> eLink,
                                            Dictionary<int, List<ICurve>> usedTrims, List<Edge> facesEdges,
                                            List<Point3D> allVertices, List<Face> allFaces,
                                            Color? color, string materialName, object faceData, bool reverse)
        {
            // BuildTrimLoops returns one set of loops per split piece of the face, and `trims` is
            // aligned with it by index. A null result means the face could not be split, and the
            // caller receives false.
            Loop[][] newLoops = brp.BuildTrimLoops(fIndex, 0,
                                         allEdges, facesEdges,
                                         linkOldNew, vertLink, eLink,
                                         allVertices, allFaces, usedTrims,
                                         out var trims, reverse);

            if (newLoops == null)
            {
                return false;
            }

            Face orig = brp.Faces[fIndex];

            for (int p = 0; p < newLoops.Length; p++)
            {
                Loop[] loops = newLoops[p];

                // Each piece gets its own copy of the plane, because it may be flipped below and
                // must not change the original face's plane.
                Plane pl = (orig.BooleanPlane != null) ? (Plane)orig.BooleanPlane.Clone() : null;

                // When reverse is set, the loop senses, the trim's U direction, the plane and the
                // face sense are all flipped together. Flipping only some of them would leave the
                // piece with inconsistent orientation.
                if (reverse)
                {
                    foreach (Loop loop in loops)
                    {
                        loop.Sense = !loop.Sense;
                    }

                    trims[p].ReverseU();

                    if (pl != null)
                    {
                        pl.Flip();
                    }
                }

                var localFace = new Face((AnalyticSurf)orig.Surface.Clone(), loops, reverse ? !orig.Sense : orig.Sense, null, null);
                localFace.SetParametric(new[] { trims[p] });
                localFace.HasBooleanPlane = orig.HasBooleanPlane;
                localFace.BooleanPlane = pl;
                // Explicit colour, material and data override the original face's values. A null
                // argument keeps the original face's value.
                localFace.Color = color ?? orig.Color;
                localFace.MaterialName = materialName ?? orig.MaterialName;
                localFace.FaceData = faceData ?? orig.FaceData;
                // The translation id is the face's index in allFaces at the moment it is added, so
                // it must be set before the Add call.
                localFace.Surface.TranslationID = new TranslationIdentifier(allFaces.Count);
                allFaces.Add(localFace);
            }

            return true;
        }

        private static int LocateVertex(Vertex u, Brep solid, TrimCurve trimCurve,
			List<Edge> allEdges, Dictionary<int, Dictionary<double, int>> newOnEdge,
			Dictionary<int, int> vertLink, List<Point3D> allVertices, bool reverse)
        {
            // check if point is on ... then take the min(vertex.ftol curve.length/100)
            double ftol = solid.RebuildTolerance;
            foreach (Loop loop in solid.Faces[trimCurve.ContourInfo.FaceIndex].Loops)
            {
                foreach (OrientedEdge o in loop.Segments)
                {
                    Edge e = allEdges[o.CurveIndex];
                    if (((Point3D)u).IsOnCurve(e.Curve, Utility.alsn))
                    {
                        ftol = Math.Min(ftol, e.Curve.Length() / 100);
                    }
                }
            }

            // The break below leaves only the inner segment loop, so later loops can still
            // overwrite vertInx. A result of -1 means no edge accepted the vertex.
            int vertInx = -1;
            foreach (Loop item in solid.Faces[trimCurve.ContourInfo.FaceIndex].Loops)
            {
                foreach (OrientedEdge o in item.Segments)
                {
                    Edge e = allEdges[o.CurveIndex];
                    if (solid.AddVertexOnCurve(e, u, allVertices,
                                                              newOnEdge, o.CurveIndex, vertLink, out vertInx,
                                                              reverse, ftol) != -1)
                    {
                        break;
                    }
                }
            }

            return vertInx;
        }

        private static void SplitEdges(Dictionary<int, Dictionary<double, int>> newOnEdge, List<Edge> allEdges,
                                     Dictionary<int, List<int>> linkOldNew, bool reverse)
        {
            foreach (int idEdge in newOnEdge.Keys)
            {
                // Each original edge is split once only. A later call for an edge that is already
                // in linkOldNew is ignored, even if new split points were added for it.
                if (!linkOldNew.ContainsKey(idEdge))
                {
                    // The edge is cloned before splitting, because SplitEdgeAt copies the
                    // original's attributes into every piece.
                    Edge[] slicedEdges = SplitEdgeAt((Edge)allEdges[idEdge].Clone(), newOnEdge[idEdge]);

                    linkOldNew.Add(idEdge, new List<int>());

                    for (int p = 0; p < slicedEdges.Length; p++)
                    {
                        int idspEdge;

                        // In reverse mode the first piece takes over the original edge's slot, so
                        // existing references to idEdge still lead to a valid piece. All other
                        // pieces are appended.
                        if (reverse && p == 0)
                        {
                            idspEdge = idEdge;
                            allEdges[idEdge] = slicedEdges[p];
                        }
                        else
                        {
                            idspEdge = allEdges.Count;
                            allEdges.Add(slicedEdges[p]);
                        }

                        linkOldNew[idEdge].Add(idspEdge);
                    }
                }
            }
        }

        private int AddVertex(int origVertexInx, List<Point3D> allVertices,
			Dictionary<int, int> vertLink, double ftol)
        {
            int vertInx;

            // init
            if (!vertLink.ContainsKey(origVertexInx))
            {
                // An existing vertex within ftol is reused, so coincident vertices from the two
                // operands collapse into one. Only when none is close is a clone appended.
                vertInx = allVertices.FindIndex((v) => ((Vertex)v).DistanceTo((Vertex)Vertices[origVertexInx]) < ftol);

                if (vertInx == -1)
                {
                    vertInx = allVertices.Count;
                    var vertex = (Vertex)Vertices[origVertexInx].Clone();
                    // Parent links belong to the source brep and are cleared on the copy that goes
                    // into the combined list.
                    vertex.Parents = null;
                    allVertices.Add(vertex);
                }

                vertLink.Add(origVertexInx, vertInx);
                ((Vertex)Vertices[origVertexInx]).Visited = true;
                ((Vertex)allVertices[vertInx]).Visited = true;
            }
            else
            {
                vertInx = vertLink[origVertexInx];
            }

            return vertInx;
        }

        private static Edge[] SplitEdgeAt(Edge original, Dictionary<double, int> parIndex)
        {
            Edge splittedEdge;

            double[] parKeys;

            parKeys = parIndex.Keys.ToArray();

            // The split parameters must be in increasing order so that the sub-curves run from the
            // domain low end to the high end without overlap. parIndex must not be empty:
            // parKeys[0] is read unconditionally.
            Array.Sort(parKeys);

            var edges = new List<Edge>();

            int startPointIndex = original.StartPointIndex;

            int endPointIndex = parIndex[parKeys[0]];

            splittedEdge = (Edge)original.Clone();

            // SubCurve fails when the split parameter is at the domain end. In that case no
            // leading piece is made. The same applies to the trailing piece below.
            if (original.Curve.SubCurve(original.Curve.Domain.Low, parKeys[0], out var subCurve))
            {
                splittedEdge.Curve = subCurve;

                splittedEdge.StartPointIndex = startPointIndex;
                splittedEdge.EndPointIndex = endPointIndex;

                splittedEdge.Kind = EdgeKind.StartLeftOver;

                // An endpoint index of -1 marks a missing vertex, and such a leftover piece is
                // dropped.
                if (startPointIndex != -1)
                {
                    edges.Add(splittedEdge);
                }
            }

            // Consecutive split parameters bound the interior pieces. With k split points there
            // are k - 1 of them, plus up to two leftovers at the ends.
            for (int p = 0; p < parKeys.Length - 1; p++)
            {
                startPointIndex = parIndex[parKeys[p]];
                endPointIndex = parIndex[parKeys[p + 1]];

                original.Curve.SubCurve(parKeys[p], parKeys[p + 1], out subCurve);

                splittedEdge = (Edge)original.Clone();
                splittedEdge.Curve = subCurve;

                splittedEdge.StartPointIndex = startPointIndex;
                splittedEdge.EndPointIndex = endPointIndex;

                splittedEdge.Kind = EdgeKind.Split;

                edges.Add(splittedEdge);
            }

            startPointIndex = parIndex[parKeys[parKeys.Length - 1]];

            endPointIndex = original.EndPointIndex;

            if (original.Curve.SubCurve(parKeys[parKeys.Length - 1], original.Curve.Domain.High, out subCurve))
            {
                splittedEdge = (Edge)original.Clone();
                splittedEdge.Curve = subCurve;

                splittedEdge.StartPointIndex = startPointIndex;
                splittedEdge.EndPointIndex = endPointIndex;

                splittedEdge.Kind = EdgeKind.EndLeftOver;

                if (endPointIndex != -1)
                {
                    edges.Add(splittedEdge);
                }
            }

            return edges.ToArray();
        }

        #endregion

        /// <summary>
        /// Performs difference operation between the input Breps.
        /// </summary>
        /// <param name="a">First: the Brep from which to subtract Breps.</param>
        /// <param name="b">Second: the Brep to subtract from the first.</param>
        /// <returns>Array that is result of difference operation. Null if it was not successful.</returns>
        public static Brep[] Difference(Brep a, Brep b)
        {
            Brep[] results = BooleanOperation(a, b, BooleanOperation2.Difference, out bool resultAreClosed);

            if (results != null)
            {
                for (int i = 0; i < results.Length; i++)
                {
                    // MergeFaces is attempted only when the boolean did not already produce closed
                    // results but this piece is closed. If the merge fails, the whole operation
                    // returns null rather than a partial result.
                    if (!resultAreClosed && results[i].IsClosed && results[i].MergeFaces() == -1)
                    {
                        return null;
                    }

                    // The result takes its attributes from the first operand, so the modified brep
                    // keeps its colour and layer.
                    results[i].CopyAttributes(a);
                }
            }

            return results;
        }

        /// <summary>
        /// Performs intersection operation between the input Breps.
        /// </summary>
        /// <param name="a">First.</param>
        /// <param name="b">Second.</param>
        /// <returns>Array of resulting geometries from the intersection operation.</returns>
        public static Brep[] Intersection(Brep a, Brep b)
        {
            Brep[] results = BooleanOperation(a, b, BooleanOperation2.Intersection, out _);

            // Intersection does not check for null here, unlike Difference and Union.
            foreach (Brep brep in results)
            {
                brep.CopyAttributes(a);
            }

            return results;
        }

        /// <summary>
        /// Performs union operation between the input Breps.
        /// </summary>
        /// <param name="a">First Brep.</param>
        /// <param name="b">Second Brep.</param>
        /// <returns>Array of resulting geometries from the union operation.</returns>
        public static Brep[] Union(Brep a, Brep b)
        {
            Brep[] results = BooleanOperation(a, b, BooleanOperation2.Union, out bool resultAreClosed);

            if (results != null)
            {
                for (int i = 0; i < results.Length; i++)
                {
                    if (!resultAreClosed && results[i].IsClosed && results[i].MergeFaces() == -1)
                    {
                        return null;
                    }

                    results[i].CopyAttributes(a);
                }
            }

            return results;
        }

        /// <summary>
		/// Performs union operation between a list of Breps.
		/// </summary>
		/// <param name="breps">List of Breps to unite.</param>
		/// <returns>Array of resulting geometries from the union operation.</returns>
		public static Brep[] Union(IList<Brep> breps)
        {
            // Zero or one brep is returned as a copy of the input, without any boolean operation.
            if (breps.Count <= 1)
            {
                return breps.ToArray();
            }

            List<Brep> results = new List<Brep>();
            bool[] usedBreps = new bool[breps.Count];

            int j = 0;
			bool endWhileLoop = false;
            // This uses greedy clustering. Starting from the first unused brep, the loop keeps
            // uniting with the remaining breps until a full pass changes nothing, and the result
            // becomes one output. It then moves on to the next unused brep.
            while (!endWhileLoop)
            {
                Brep current = breps[j];
                usedBreps[j] = true;

				bool sthChanged;
                do
                {
					sthChanged = false;

                    for (int i = j + 1; i < breps.Count; i++)
                    {
                        if (!usedBreps[i])
                        {
                            Brep brep2 = breps[i];

                            // Only breps after j are tried. Breps before j are already used by an
                            // earlier cluster.
                            Brep[] bs = Union(current, brep2);

                            // A single result means the two breps fused. Two results means they
                            // are disjoint and brep2 stays available for a later cluster. bs is
                            // not checked for null here.
                            if (bs.Length == 1)
                            {
                                // there was an union
                                current = bs[0];
                                usedBreps[i] = true;

                                sthChanged = true;
                            }
                        }
                    }
                } while (sthChanged);

                results.Add(current);

                // next 
                endWhileLoop = true;
                for (int i = j + 1; i < breps.Count; i++)
                {
                    if (!usedBreps[i])
                    {
                        endWhileLoop = false;
                        j = i;
                        break;
                    }
                }
            }

            return results.ToArray();
        }

        #region BooleanOperation

        internal static Brep[] BooleanOperation(Brep a, Brep b, BooleanOperation2 booleanOT, out bool resultAreClosed)
        {
			// Usage is recorded before any work, so failed operations are counted too.
			Diagnostic.Telemetry.Instance.AddUsage(StringResources.GetString(923179190), Diagnostic.Telemetry.moduleType.VolumeBoolean);

            // Both operands are rebuilt before the computation, so this operation modifies the
            // input breps themselves.
            a.Rebuild(0, true);
            b.Rebuild(0, true);

            Brep[] results = ComputeBooleanResult(a, b, booleanOT, out resultAreClosed, out _, out _);
            // The computation leaves flags on the inputs' topology. These are cleared so that a
            // later boolean on the same breps starts clean.
            ClearTopologyFlags(a.Vertices, a.Edges, a.Faces, a.Inners, false);
            ClearTopologyFlags(b.Vertices, b.Edges, b.Faces, b.Inners, false);

            return results;
        }

        #endregion

        #region [] Mirror
        /// <summary>
        /// Performs a mirroring operation on the specified <paramref name="solid"/> using the plane 
        /// defined by the face at <paramref name="planarFaceIndex"/>.
        /// </summary>
        /// <param name="planarFaceIndex">The index of the face used to define the mirroring plane. 
        /// The face must have a <see cref="PlanarSurf"/> surface.</param>
        /// <param name="solid">The solid to be mirrored.</param>
        /// <returns>
        /// An array of Breps - depending on whether the mirrored solid can be merged with the original, 
        /// returns either a single merged Brep or two separate Breps.
        /// </returns>
        /// <exception cref="EyeshotException">
        /// Thrown when the face at <paramref name="planarFaceIndex"/> does not have a <see cref="PlanarSurf"/> surface.
        /// </exception>
        public static Brep[] Mirror(int planarFaceIndex, Brep solid)
        {
            var planarSurface = solid.Faces[planarFaceIndex].Surface;
            // Only an exact PlanarSurf is accepted. A subclass with a different runtime type is
            // rejected as well.
            if (planarSurface.GetType() != typeof(PlanarSurf))
            {
               throw new EyeshotException(StringResources.GetString(923179179));
            }

            // The mirror is applied to a clone, so the union receives the original and its
            // reflection. Touching or overlapping halves give one brep, and separate halves give
            // two.
            var solidMirrored = (Brep)solid.Clone();
            solidMirrored.TransformBy(new Mirror(((PlanarSurf)planarSurface).Plane));

            var solids = Union(solid, solidMirrored);

            if (solids == null)
            {
                return null;
            }

            foreach (Brep solidResult in solids)
            {
                solidResult.CopyAttributes(solid);
            }

            return solids;
        }
        /// <summary>
        /// Performs a mirroring operation on the specified <paramref name="solid"/> using the plane 
        /// defined by the given <paramref name="planarFace"/>.
        /// </summary>
        /// <param name="planarFace">The planar face used to define the mirroring plane. 
        /// The face must have a <see cref="PlanarSurf"/> surface.</param>
        /// <param name="solid">The solid to be mirrored.</param>
        /// <returns>
        /// An array of Breps - depending on whether the mirrored solid can be merged with the original, 
        /// returns either a single merged Brep or two separate Breps.
        /// </returns>
        /// <exception cref="EyeshotException">
        /// Thrown when the specified <paramref name="planarFace"/> does not have a <see cref="PlanarSurf"/> surface.
        /// </exception>
        public static Brep[] Mirror(Face planarFace, Brep solid)
        {
            if (planarFace.Surface.GetType() != typeof(PlanarSurf))
            {
                throw new EyeshotException(StringResources.GetString(923179179));
            }

            var solidMirrored = (Brep)solid.Clone();
            solidMirrored.TransformBy(new Mirror(((PlanarSurf)planarFace.Surface).Plane));

            var solids = Union(solid, solidMirrored);

            if (solids == null)
            {
                return null;
            }

            foreach (Brep solidResult in solids)
            {
                solidResult.CopyAttributes(solid);
            }

            return solids;
        }
        /// <summary>
        /// Performs a mirroring operation on the specified <paramref name="solid"/> across the given <paramref name="mirrorPlane"/>.
        /// </summary>
        /// <param name="mirrorPlane">The plane used for mirroring the solid.</param>
        /// <param name="solid">The solid to be mirrored.</param>
        /// <returns>
        /// An array of Breps - depending on whether the mirrored solid can be merged with the original, 
        /// returns either a single merged Brep or two separate Breps.
        /// </returns>
        public static Brep[] Mirror(Plane mirrorPlane, Brep solid)
        {
            var solidMirrored = (Brep)solid.Clone();
            solidMirrored.TransformBy(new Mirror(mirrorPlane));

            var solids = Union(solid, solidMirrored);

            if (solids == null)
            {
                return null;
            }

            foreach (Brep solidResult in solids)
            {
                solidResult.CopyAttributes(solid);
            }

            return solids;
        }

        #endregion

        #region [] Merge
        /// <summary>
        /// Merges two trimmed solids while preserving the face identity of faces that remain 
        /// on the outside of the resulting brep. The function compares the centroids of faces from both 
        /// breps and determines whether they lie outside (on the same plane or position as the original faces) 
        /// or inside (redundant faces caused by overlapping areas). Only the outer faces are retained in the 
        /// final merged brep, ensuring that the original identity of those faces is not altered by the merge operation. 
        /// This guarantees that faces retain their unique characteristics, which may be essential for subsequent operations 
        /// like trimming, stamping, or user interaction.
        /// </summary>
        ///<param name="a">Trimmed solid resulted from an operation.</param>
        ///<param name="b">Trimmed solid resulted from an operation.</param>
        /// <returns>A new Brep that is the result of the merge operation or null if the trimmed solids do not touch, 
        /// or if there is partial intersection between them.</returns>
        public static Brep MergeAndKeepFaces(Brep a, Brep b)
        {
            // The faces of both breps are linked, both by intersection and by coincident type,
            // before the union. TrySimpleBoolean depends on these links.
            LinkIntersectingFaces(a, b, false);

            int nCoincident;
            LinkFacesWithTypes(a, b, out nCoincident, false);

            Brep[] rslt;

            // Only the simple union path is tried. When it does not apply, there is no general
            // boolean fallback and null is returned.
            if (TrySimpleBoolean(a, b, BooleanOperation2.Union, out rslt, true))
            {
                return rslt[0];
            }

            // clean the parents of the original breps from the left-overs of the operations
            ClearTopologyFlags(a.Vertices, a.Edges, a.Faces, a.Inners, false);
            ClearTopologyFlags(b.Vertices, b.Edges, b.Faces, b.Inners, false);

            return null;
        }
        /// <summary>
        /// Attempts to merge a list of Brep objects and determines whether they form a single, solid entity. 
        /// </summary>
        /// <param name="breps">List of Brep objects to be merged.</param>
        /// <param name="merged">The resulting merged Brep, or null if the breps cannot form a single solid.</param>
        /// <returns>True if the breps form a single, solid entity; otherwise, false.</returns>
        public static bool MergeAndKeepFaces(IList<Brep> breps, out Brep merged)
        {
            Brep[] rslvBreps = MergeAll(breps);
            if (rslvBreps == null || rslvBreps.Length == 0)
            {
                merged = null;
                return false;
            }

            merged = rslvBreps[0];

            return (rslvBreps.Length == 1);
        }
        /// <summary>
        /// Merges a list of Brep objects while preserving the identity of internal faces.
        /// This method recursively merges breps that overlap or intersect, and organizes
        /// disjoint ones separately.
        /// </summary>
        /// <param name="breps">The list of Brep objects to be merged.</param>
        /// <returns>An array of merged Brep objects. If merging results in separate solids, 
        /// multiple breps are returned; otherwise, a single merged brep is returned.</returns>
        private static Brep[] MergeAll(IList<Brep> breps)
        {
            List<Brep> merged = new List<Brep>(breps.Count);

            bool[] useBreps = new bool[breps.Count];
            Brep largestBrep = null;

            for (int i = 0; i < breps.Count; i++)
            {
                // A brep already consumed by a merge is skipped, except while a merge chain is
                // active. In that case `i--` has stepped back to re-scan with the grown
                // largestBrep.
                if ((largestBrep == null) && (useBreps[i]))
                    continue;

                useBreps[i] = true;
                bool merge = false;

                Brep current = breps[i];
                if (current == null)
                    continue;

                if (largestBrep == null)
                {
                    largestBrep = current;
                }

                for (int j = i + 1; j < breps.Count; j++)
                {
                    if (!useBreps[j])
                    {
                        // The accumulated brep is passed as the second operand, so the order of
                        // identity-preserving faces favours breps[j] first.
                        Brep newBrep = MergeAndKeepFaces(breps[j], largestBrep);
                        if (newBrep != null)
                        {
                            useBreps[j] = true;

                            merge = true;
                            largestBrep = newBrep;
                        }
                    }
                }

                if (merge)
                {
                    // try again 
                    i--;
                }
                else
                {
                    merged.Add(largestBrep);
                    largestBrep = null;
                }
            }

            return merged.ToArray();
        }
        /// <summary>
        /// Merges two trimmed solids, keeps the faces from the inside of the final solid
        /// and provides the option to edit materials for merged faces.
        /// </summary>
        /// <param name="a">Trimmed solid resulted from an operation.</param>
        /// <param name="b">Trimmed solid resulted from an operation.</param>
        /// <param name="materials"> The material to repaint the faces with, set their average color 
        /// from the diffuse color of the material.
        /// It will set the <paramref name="a"/>, <paramref name="b"/> Brep's material names if their 
        /// material name is not empty.</param>
        /// <returns></returns>
        public static Brep MergeAndKeepFaces(Brep a, Brep b, MaterialKeyedCollection materials = null)
        {
            Brep aCopy = a, bCopy = b;
            // Material repainting happens only when both breps have a material name. Clones are
            // repainted so the caller's breps keep their colours.
            if (materials != null && !string.IsNullOrEmpty(a.MaterialName) && !string.IsNullOrEmpty(b.MaterialName))
            {
                aCopy = (Brep)a.Clone();
                bCopy = (Brep)b.Clone();

                foreach (Face face in aCopy.Faces)
                {
                    face.Color = materials[aCopy.MaterialName].Diffuse;
                    // Subdomain uses the material name's hash to tag which operand each face came
                    // from. string.GetHashCode is not stable across processes, so the value must
                    // not be stored.
                    face.Subdomain = aCopy.MaterialName.GetHashCode();
                }
                foreach (Face face in bCopy.Faces)
                {
                    face.Color = materials[bCopy.MaterialName].Diffuse;
                    face.Subdomain = bCopy.MaterialName.GetHashCode();
                }
                // The copies are rebuilt after the face attributes are edited, so the merge sees
                // consistent data.
                aCopy.Rebuild(0, true);
                bCopy.Rebuild(0, true);
            }

            Brep merge = MergeAndKeepFaces(aCopy, bCopy);

            if (merge == null)
            {
                return null;
            }
            else
            {
                // The merged result is wrapped in a new Brep before it is returned.
                return new Brep(merge, false);
            }
        }

        #endregion

        #endregion
    }
}
