using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// A three-dimensional solid or surface defined by trimmed B-Spline surfaces.
	/// </summary>
	public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
	{
        /// <summary>
        /// Adds to Brep a patterned extrude described by the provided Sketch applied to Brep's faces or the sketch plane itself.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the Sketch patterns are extruded. It can be either positive or negative.</param>
        /// <param name="draftAngleInRadians">Angle in radians applied along extrusion direction.</param>
        /// <param name="spacingX">Vector of spacing for X pattern.</param>
        /// <param name="numberX">Number of patterns in X direction. Must be &gt;= 1.</param>
        /// <param name="spacingY">Vector of spacing for Y pattern.</param>
        /// <param name="numberY">Number of patterns in Y direction. Must be &gt;= 1.</param>
        public bool ExtrudeAddPattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, double draftAngleInRadians, double spacingX, int numberX, double spacingY, int numberY)
        {
            // The pattern plane defaults to the sketch plane, so the X and Y copies are laid out
            // in the plane the loops were drawn in.
            return ExtrudeAddPattern(sketch, amount, draftAngleInRadians, sketch.SketchPlane, spacingX, numberX, spacingY, numberY);
        }

        /// <summary>
        /// Adds to Brep a patterned extrude described by the provided Sketch applied to pattern plane.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the Sketch patterns are extruded. It can be either positive or negative.</param>
        /// <param name="draftAngleInRadians">Angle in radians applied along extrusion direction.</param>
        /// <param name="patternPln">Plane where pattern is replicated.</param>
        /// <param name="spacingX">Vector of spacing for X pattern.</param>
        /// <param name="numberX">Number of patterns in X direction. Must be &gt;= 1.</param>
        /// <param name="spacingY">Vector of spacing for Y pattern.</param>
        /// <param name="numberY">Number of patterns in Y direction. Must be &gt;= 1.</param>
        public bool ExtrudeAddPattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, double draftAngleInRadians, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            // All pattern overloads pass the sketch on as one Region from ConvertToRegion. The
            // non-pattern Sketch overloads below instead build one solid per Region from
            // ConvertToRegions(true).
            return ExtrudeAddPattern(sketch.ConvertToRegion(), amount, draftAngleInRadians, patternPln, spacingX, numberX, spacingY, numberY);
        }

        /// <summary>
        /// Adds to Brep a polar patterned extrude described by the provided Sketch applied to Brep's faces or the sketch plane itself. Pattern is replicated in a circular way.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the BrepFace is extruded. It can be either positive or negative.</param>
        /// <param name="draftAngleInRadians">Angle in radians applied along extrusion direction.</param>
        /// <param name="center">Center of polar pattern.</param>
        /// <param name="angleInRadians">Angle in radians to place copies at.</param>
        /// <param name="number">Number of patterns. Must be &gt;= 1.</param>
        public bool ExtrudeAddPattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, double draftAngleInRadians, Point3D center, double angleInRadians, int number)
        {
            // The polar axis defaults to the sketch plane normal, so the copies turn about
            // 'center' within the sketch plane.
            return ExtrudeAddPattern(sketch, amount, draftAngleInRadians, sketch.SketchPlane.AxisZ, center, angleInRadians, number);
        }

        /// <summary>
        /// Adds to Brep a polar patterned extrude described by the provided Sketch applied to pattern plane. Pattern is replicated in a circular way.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the BrepFace is extruded. It can be either positive or negative.</param>
        /// <param name="draftAngleInRadians">Angle in radians applied along extrusion direction.</param>
        /// <param name="axis">Axis of the polar pattern.</param>
        /// <param name="center">Center of polar pattern.</param>
        /// <param name="angleInRadians">Angle in radians to place copies at.</param>
        /// <param name="number">Number of patterns. Must be &gt;= 1.</param>
        public bool ExtrudeAddPattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, double draftAngleInRadians, Vector3D axis, Point3D center, double angleInRadians, int number)
        {
            // Converted once here, so every polar copy is made from the same Region.
            return ExtrudeAddPattern(sketch.ConvertToRegion(), amount, draftAngleInRadians, axis, center, angleInRadians, number);
        }

        /// <summary>
        /// Adds to Brep a patterned extrude described by the provided Sketch applied to Brep's faces or the sketch plane itself.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the Sketch patterns are extruded. It can be either positive or negative.</param>
        /// <param name="spacingX">Vector of spacing for X pattern.</param>
        /// <param name="numberX">Number of patterns in X direction. Must be &gt;= 1.</param>
        /// <param name="spacingY">Vector of spacing for Y pattern.</param>
        /// <param name="numberY">Number of patterns in Y direction. Must be &gt;= 1.</param>
        public bool ExtrudeAddPattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, double spacingX, int numberX, double spacingY, int numberY)
        {
            // A draft angle of 0.0 gives a straight extrusion with parallel side walls.
            return ExtrudeAddPattern(sketch, amount, 0.0, sketch.SketchPlane, spacingX, numberX, spacingY, numberY);
        }

        /// <summary>
        /// Adds to Brep a patterned extrude described by the provided Sketch applied to pattern plane.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the Sketch patterns are extruded. It can be either positive or negative.</param>
        /// <param name="patternPln">Plane where pattern is replicated.</param>
        /// <param name="spacingX">Vector of spacing for X pattern.</param>
        /// <param name="numberX">Number of patterns in X direction. Must be &gt;= 1.</param>
        /// <param name="spacingY">Vector of spacing for Y pattern.</param>
        /// <param name="numberY">Number of patterns in Y direction. Must be &gt;= 1.</param>
        public bool ExtrudeAddPattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeAddPattern(sketch, amount, 0, patternPln, spacingX, numberX, spacingY, numberY);
        }

        /// <summary>
        /// Adds to Brep a polar patterned extrude described by the provided Sketch applied to Brep's faces or the sketch plane itself. Pattern is replicated in a circular way.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the BrepFace is extruded. It can be either positive or negative.</param>
        /// <param name="center">Center of polar pattern.</param>
        /// <param name="angleInRadians">Angle in radians to place copies at.</param>
        /// <param name="number">Number of patterns. Must be &gt;= 1.</param>
        public bool ExtrudeAddPattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, Point3D center, double angleInRadians, int number)
        {
            // A draft angle of 0 is combined with the sketch plane normal as the polar axis.
            return ExtrudeAddPattern(sketch, amount, 0, sketch.SketchPlane.AxisZ, center, angleInRadians, number);
        }

        /// <summary>
        /// Adds to Brep a polar patterned extrude described by the provided Sketch applied to pattern plane. Pattern is replicated in a circular way.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the BrepFace is extruded. It can be either positive or negative.</param>
        /// <param name="axis">Axis of the polar pattern.</param>
        /// <param name="center">Center of polar pattern.</param>
        /// <param name="angleInRadians">Angle in radians to place copies at.</param>
        /// <param name="number">Number of patterns. Must be &gt;= 1.</param>
        public bool ExtrudeAddPattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, Vector3D axis, Point3D center, double angleInRadians, int number)
        {
            return ExtrudeAddPattern(sketch, amount, 0.0, axis, center, angleInRadians, number);
        }

        /// <summary>
        /// Removes from Brep a patterned extrude described by the provided Sketch applied to Brep's faces or the sketch plane itself.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the Sketch patterns are extruded. It can be either positive or negative.</param>
        /// <param name="angleInRadians">Angle in radians applied along extrusion direction.</param>
        /// <param name="spacingX">Vector of spacing for X pattern.</param>
        /// <param name="numberX">Number of patterns in X direction. Must be &gt;= 1.</param>
        /// <param name="spacingY">Vector of spacing for Y pattern.</param>
        /// <param name="numberY">Number of patterns in Y direction. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount, double angleInRadians, double spacingX, int numberX, double spacingY, int numberY)
        {
            // The pattern plane defaults to the sketch plane. The scalar 'amount' still goes
            // through the overload that turns it into an Interval.
            return ExtrudeRemovePattern(sketch, amount, angleInRadians, sketch.SketchPlane, spacingX, numberX, spacingY, numberY);
        }

        /// <summary>
        /// Removes from Brep a patterned extrude described by the provided Sketch applied to pattern plane.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the Sketch patterns are extruded. It can be either positive or negative.</param>
        /// <param name="angleInRadians">Angle in radians applied along extrusion direction.</param>
        /// <param name="patternPln">Plane where pattern is replicated.</param>
        /// <param name="spacingX">Vector of spacing for X pattern.</param>
        /// <param name="numberX">Number of patterns in X direction. Must be &gt;= 1.</param>
        /// <param name="spacingY">Vector of spacing for Y pattern.</param>
        /// <param name="numberY">Number of patterns in Y direction. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount, double angleInRadians, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            // The Interval is always ordered low to high whatever the sign of 'amount'. For
            // example, 4 gives [0, 4], -4 gives [-4, 0], and 0 falls to the else branch as [0, 0].
            if (amount > 0)
                return ExtrudeRemovePattern(sketch, new Interval(0, amount), angleInRadians, patternPln, spacingX, numberX, spacingY, numberY);
            else
                return ExtrudeRemovePattern(sketch, new Interval(amount, 0), angleInRadians, patternPln, spacingX, numberX, spacingY, numberY);
        }

        /// <summary>
        /// Removes from Brep a polar patterned extrude described by the provided Sketch applied to Brep's faces or the sketch plane itself. Pattern is replicated in a circular way.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the BrepFace is extruded. It can be either positive or negative.</param>
        /// <param name="draftAngleInRadians">Angle in radians applied along extrusion direction.</param>
        /// <param name="center">Center of polar pattern.</param>
        /// <param name="angleInRadians">Angle in radians to place copies at.</param>
        /// <param name="number">Number of patterns. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount, double draftAngleInRadians, Point3D center, double angleInRadians, int number)
        {
            // The polar axis defaults to the sketch plane normal. The scalar 'amount' is turned
            // into an Interval by the next overload.
            return ExtrudeRemovePattern(sketch, amount, draftAngleInRadians, sketch.SketchPlane.AxisZ, center, angleInRadians, number);
        }

        /// <summary>
        /// Removes from Brep a polar patterned extrude described by the provided Sketch applied to pattern plane. Pattern is replicated in a circular way.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the BrepFace is extruded. It can be either positive or negative.</param>
        /// <param name="draftAngleInRadians">Angle in radians applied along extrusion direction.</param>
        /// <param name="axis">Axis of the polar pattern.</param>
        /// <param name="center">Center of polar pattern.</param>
        /// <param name="angleInRadians">Angle in radians to place copies at.</param>
        /// <param name="number">Number of patterns. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount, double draftAngleInRadians, Vector3D axis, Point3D center, double angleInRadians, int number)
        {
            // Same ordering as the rectangular case: a positive 'amount' gives [0, amount], and
            // zero or negative gives [amount, 0].
            if (amount > 0)
                return ExtrudeRemovePattern(sketch, new Interval(0, amount), draftAngleInRadians, axis, center, angleInRadians, number);
            else
                return ExtrudeRemovePattern(sketch, new Interval(amount, 0), draftAngleInRadians, axis, center, angleInRadians, number);
        }

        /// <summary>
        /// Removes from Brep a patterned extrude described by the provided Sketch applied to Brep's faces or the sketch plane itself.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the Sketch patterns are extruded. It can be either positive or negative.</param>
        /// <param name="spacingX">Vector of spacing for X pattern.</param>
        /// <param name="numberX">Number of patterns in X direction. Must be &gt;= 1.</param>
        /// <param name="spacingY">Vector of spacing for Y pattern.</param>
        /// <param name="numberY">Number of patterns in Y direction. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount, double spacingX, int numberX, double spacingY, int numberY)
        {
            // Goes through the scalar overload so the sign-to-Interval rule applies before the
            // sketch reaches the Region overloads.
            return ExtrudeRemovePattern(sketch, amount, 0, sketch.SketchPlane, spacingX, numberX, spacingY, numberY);
        }

        /// <summary>
        /// Removes from Brep a patterned extrude described by the provided Sketch applied to pattern plane.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the Sketch patterns are extruded. It can be either positive or negative.</param>
        /// <param name="patternPln">Plane where pattern is replicated.</param>
        /// <param name="spacingX">Vector of spacing for X pattern.</param>
        /// <param name="numberX">Number of patterns in X direction. Must be &gt;= 1.</param>
        /// <param name="spacingY">Vector of spacing for Y pattern.</param>
        /// <param name="numberY">Number of patterns in Y direction. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeRemovePattern(sketch, amount, 0, patternPln, spacingX, numberX, spacingY, numberY);
        }

        /// <summary>
        /// Removes from Brep a polar patterned extrude described by the provided Sketch applied to Brep's faces or the sketch plane itself. Pattern is replicated in a circular way.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the BrepFace is extruded. It can be either positive or negative.</param>
        /// <param name="center">Center of polar pattern.</param>
        /// <param name="angleInRadians">Angle in radians to place copies at.</param>
        /// <param name="number">Number of patterns. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount, Point3D center, double angleInRadians, int number)
        {
            // A draft of 0 and the sketch plane normal as axis, then the same sign-to-Interval
            // rule as the overloads above.
            return ExtrudeRemovePattern(sketch, amount, 0, sketch.SketchPlane.AxisZ, center, angleInRadians, number);
        }

        /// <summary>
        /// Removes from Brep a polar patterned extrude described by the provided Sketch applied to pattern plane. Pattern is replicated in a circular way.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the BrepFace is extruded. It can be either positive or negative.</param>
        /// <param name="axis">Axis of the polar pattern.</param>
        /// <param name="center">Center of polar pattern.</param>
        /// <param name="angleInRadians">Angle in radians to place copies at.</param>
        /// <param name="number">Number of patterns. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount, Vector3D axis, Point3D center, double angleInRadians, int number)
        {
            return ExtrudeRemovePattern(sketch, amount, 0, axis, center, angleInRadians, number);
        }

        /// <summary>
        /// Removes from Brep a patterned extrude described by the provided Sketch applied to Brep's faces or the sketch plane itself.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the Sketch patterns are extruded. It can be either positive or negative.</param>
        /// <param name="angleInRadians">Angle in radians applied along extrusion direction.</param>
        /// <param name="spacingX">Vector of spacing for X pattern.</param>
        /// <param name="numberX">Number of patterns in X direction. Must be &gt;= 1.</param>
        /// <param name="spacingY">Vector of spacing for Y pattern.</param>
        /// <param name="numberY">Number of patterns in Y direction. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, double angleInRadians, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeRemovePattern(sketch, amount, angleInRadians, sketch.SketchPlane, spacingX, numberX, spacingY, numberY);
        }

        /// <summary>
        /// Removes from Brep a patterned extrude described by the provided Sketch applied to pattern plane.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the Sketch patterns are extruded. It can be either positive or negative.</param>
        /// <param name="angleInRadians">Angle in radians applied along extrusion direction.</param>
        /// <param name="patternPln">Plane where pattern is replicated.</param>
        /// <param name="spacingX">Vector of spacing for X pattern.</param>
        /// <param name="numberX">Number of patterns in X direction. Must be &gt;= 1.</param>
        /// <param name="spacingY">Vector of spacing for Y pattern.</param>
        /// <param name="numberY">Number of patterns in Y direction. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, double angleInRadians, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            // The Interval is passed through unchanged, so the caller must order its ends.
            return ExtrudeRemovePattern(sketch.ConvertToRegion(), amount, angleInRadians, patternPln, spacingX, numberX, spacingY, numberY);
        }

        /// <summary>
        /// Removes from Brep a polar patterned extrude described by the provided Sketch applied to Brep's faces or the sketch plane itself. Pattern is replicated in a circular way.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the BrepFace is extruded. It can be either positive or negative.</param>
        /// <param name="draftAngleInRadians">Angle in radians applied along extrusion direction.</param>
        /// <param name="center">Center of polar pattern.</param>
        /// <param name="angleInRadians">Angle in radians to place copies at.</param>
        /// <param name="number">Number of patterns. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, double draftAngleInRadians, Point3D center, double angleInRadians, int number)
        {
            return ExtrudeRemovePattern(sketch, amount, draftAngleInRadians, sketch.SketchPlane.AxisZ, center, angleInRadians, number);
        }

        /// <summary>
        /// Removes from Brep a polar patterned extrude described by the provided Sketch applied to pattern plane. Pattern is replicated in a circular way.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the BrepFace is extruded. It can be either positive or negative.</param>
        /// <param name="draftAngleInRadians">Angle in radians applied along extrusion direction.</param>
        /// <param name="axis">Axis of the polar pattern.</param>
        /// <param name="center">Center of polar pattern.</param>
        /// <param name="angleInRadians">Angle in radians to place copies at.</param>
        /// <param name="number">Number of patterns. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, double draftAngleInRadians, Vector3D axis, Point3D center, double angleInRadians, int number)
        {
            // The sketch becomes one Region, and the polar copies are made from it by the Region
            // overload.
            return ExtrudeRemovePattern(sketch.ConvertToRegion(), amount, draftAngleInRadians, axis, center, angleInRadians, number);
        }

        /// <summary>
        /// Removes from Brep a patterned extrude described by the provided Sketch applied to Brep's faces or the sketch plane itself.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the Sketch patterns are extruded. It can be either positive or negative.</param>
        /// <param name="spacingX">Vector of spacing for X pattern.</param>
        /// <param name="numberX">Number of patterns in X direction. Must be &gt;= 1.</param>
        /// <param name="spacingY">Vector of spacing for Y pattern.</param>
        /// <param name="numberY">Number of patterns in Y direction. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeRemovePattern(sketch, amount, 0, sketch.SketchPlane, spacingX, numberX, spacingY, numberY);
        }

        /// <summary>
        /// Removes from Brep a patterned extrude described by the provided Sketch applied to pattern plane.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the Sketch patterns are extruded. It can be either positive or negative.</param>
        /// <param name="patternPln">Plane where pattern is replicated.</param>
        /// <param name="spacingX">Vector of spacing for X pattern.</param>
        /// <param name="numberX">Number of patterns in X direction. Must be &gt;= 1.</param>
        /// <param name="spacingY">Vector of spacing for Y pattern.</param>
        /// <param name="numberY">Number of patterns in Y direction. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, Plane patternPln, double spacingX, int numberX, double spacingY, int numberY)
        {
            return ExtrudeRemovePattern(sketch, amount, 0, patternPln, spacingX, numberX, spacingY, numberY);
        }

        /// <summary>
        /// Removes from Brep a polar patterned extrude described by the provided Sketch applied to Brep's faces or the sketch plane itself. Pattern is replicated in a circular way.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the BrepFace is extruded. It can be either positive or negative.</param>
        /// <param name="center">Center of polar pattern.</param>
        /// <param name="angleInRadians">Angle in radians to place copies at.</param>
        /// <param name="number">Number of patterns. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, Point3D center, double angleInRadians, int number)
        {
            return ExtrudeRemovePattern(sketch, amount, 0, sketch.SketchPlane.AxisZ, center, angleInRadians, number);
        }

        /// <summary>
        /// Removes from Brep a polar patterned extrude described by the provided Sketch applied to pattern plane. Pattern is replicated in a circular way.
        /// </summary>
        /// <param name="sketch">A 'Sketch' of valid closed loops. Loops must lay all on the same plane.</param>
        /// <param name="amount">The amount the BrepFace is extruded. It can be either positive or negative.</param>
        /// <param name="axis">Axis of the polar pattern.</param>
        /// <param name="center">Center of polar pattern.</param>
        /// <param name="angleInRadians">Angle in radians to place copies at.</param>
        /// <param name="number">Number of patterns. Must be &gt;= 1.</param>
        public bool ExtrudeRemovePattern(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount, Vector3D axis, Point3D center, double angleInRadians, int number)
        {
            return ExtrudeRemovePattern(sketch, amount, 0, axis, center, angleInRadians, number);
        }

        /// <summary>
        /// Adds a Region to this Brep along direction determined by Region's plane.
        /// </summary>
        public bool ExtrudeAdd(Region reg, double amount)
		{
			// The scalar overload leaves the direction to ExtrudeAsBrep, and the Brep is built
			// with _rebuildTol.
			Brep tmp = reg.ExtrudeAsBrep(amount, 0, _rebuildTol);
			
			// Only the first piece of the Union is kept. Any further disjoint pieces are dropped,
			// and on null this Brep is left untouched.
			Brep[] res = Union(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				return true;	
			}
			else
				return false;
		}

		/// <summary>
		/// Adds a Region to this Brep along direction determined by Region's plane and scaled by 'amount'.
		/// </summary>
		/// <param name="reg">Region to be added.</param>
		/// <param name="angleInRadians">Draft angle in radians.</param>
		public bool ExtrudeAdd(Region reg, double amount, double angleInRadians)
		{
			// The direction is the Region plane normal scaled by 'amount', so a negative amount
			// extrudes to the back of the plane. The draft angle applies along that vector.
			Brep tmp = reg.ExtrudeAsBrep(reg.Plane.AxisZ * amount, angleInRadians, _rebuildTol);

			Brep[] res = Union(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Adds a Region to this Brep along direction determined by Region's plane.
		/// </summary>
        /// <param name="amount">Interval of extrusion values. Can be negative for an instance.</param>
		public bool ExtrudeAdd(Region reg, Interval amount)
		{
			Brep tmp = reg.ExtrudeAsBrep(amount, 0, _rebuildTol);

			Brep[] res = Union(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Adds a Region to this Brep along direction determined by Region's plane.
		/// </summary>
		public bool ExtrudeAdd(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount)
		{
			// Each Region from ConvertToRegions(true) is extruded on its own, and the solids are
			// combined with tolerance 0 before one Union with this Brep. An error in any single
			// Region therefore breaks the whole call.
			Brep tmp = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.ExtrudeAsBrep(amount, 0, _rebuildTol)).ToArray(), 0, false);

			Brep[] res = Union(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				// The topology has just been replaced, so the entity must be regenerated and
				// compiled again before it is drawn.
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Adds a Region to this Brep along direction determined by Region's plane and scaled by 'amount'.
		/// </summary>
		/// <param name="sketch">Sketch to be added.</param>
		/// <param name="angleInRadians">Draft angle in radians.</param>
		public bool ExtrudeAdd(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount, double angleInRadians)
		{
			// Every Region gets the same scalar amount and draft angle, and the extrusions are
			// combined before the Union.
			Brep tmp = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.ExtrudeAsBrep(amount, angleInRadians, _rebuildTol)).ToArray(), 0, false);

			Brep[] res = Union(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Adds a Region to this Brep along direction determined by Region's plane.
		/// </summary>
		public bool ExtrudeAdd(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount)
		{
			// The Interval gives start and end offsets along each Region's own plane normal.
			Brep tmp = CombineSolids(sketch.ConvertToRegions(true).Select(a => a.ExtrudeAsBrep(amount, 0, _rebuildTol)).ToArray(), 0, false);

			Brep[] res = Union(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Intersects the Region with this Brep along direction determined by Region's plane.
		/// </summary>
		/// <remarks>
		/// Region could lay on multiple non coplanar planes.
		/// If Region could not be extruded into a 3D solid, result isn't determined.
		/// </remarks>
		public bool ExtrudeIntersect(Region reg, double amount)
		{
			// With Intersection, only what lies inside both this Brep and the extrusion remains,
			// and only the first resulting piece is kept.
			Brep tmp = reg.ExtrudeAsBrep(amount, 0, _rebuildTol);

			Brep[] res = Intersection(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Intersects the Region with this Brep along direction determined by Region's plane and scaled by 'amount'.
		/// </summary>
		/// <remarks>
		/// Region could lay on multiple non coplanar planes.
		/// If Region could not be extruded into a 3D solid, result isn't determined.
		/// </remarks>
		public bool ExtrudeIntersect(Region reg, double amount, double angleInRadians)
		{
			// The vector is the plane normal times 'amount', as in the matching ExtrudeAdd.
			Brep tmp = reg.ExtrudeAsBrep(reg.Plane.AxisZ * amount, angleInRadians, _rebuildTol);

			Brep[] res = Intersection(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Intersects the Region with this Brep along direction determined by Region's plane.
		/// If Region could not be extruded into a 3D solid, result isn't determined.
		/// </summary>
		/// <param name="reg">Region to be intersected.</param>
		/// <param name="amount">Interval of extrusion values. Can be negative for an instance.</param>
		public bool ExtrudeIntersect(Region reg, Interval amount)
		{
			// The Interval can lie wholly on the negative side of the Region plane.
			Brep tmp = reg.ExtrudeAsBrep(amount, 0, _rebuildTol);

			Brep[] res = Intersection(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Intersects the Region with this Brep along direction determined by Region's plane.
		/// </summary>
		/// <remarks>
		/// Region could lay on multiple non coplanar planes.
		/// If Region could not be extruded into a 3D solid, result isn't determined.
		/// </remarks>
		public bool ExtrudeIntersect(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount)
		{
			// The lambda captures this local copy, and the extruded value is the same as the
			// parameter.
			var amount1 = amount;
			// Unlike the Add overloads, which combine with 0, the Intersect and Sweep overloads
			// combine the per-Region solids with _rebuildTol.
			Brep tmp = CombineSolids(
				    sketch.ConvertToRegions(true)
					.Select(
						a => a.ExtrudeAsBrep(amount1, 0, _rebuildTol)
					).ToArray(), _rebuildTol, false
				);

			// Returns false with no change when Intersection yields null.
			Brep[] res = Intersection(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Intersects the Region with this Brep along direction determined by Region's plane and scaled by 'amount'.
		/// </summary>
		/// <remarks>
		/// Region could lay on multiple non coplanar planes.
		/// If Region could not be extruded into a 3D solid, result isn't determined.
		/// </remarks>
		public bool ExtrudeIntersect(devDept.Geometry.ConstraintSolver.Sketch sketch, double amount, double angleInRadians)
		{
			var amount1 = amount;
			var angleInRadians1 = angleInRadians;
			// Amount and draft angle are the same for every Region of the sketch.
			Brep tmp = CombineSolids(
				    sketch.ConvertToRegions(true)
					.Select(
						a => a.ExtrudeAsBrep(amount1, angleInRadians1, _rebuildTol)
					).ToArray(), _rebuildTol, false
				);

			Brep[] res = Intersection(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Intersects the Region with this Brep along direction determined by Region's plane.
		/// If Region could not be extruded into a 3D solid, result isn't determined.
		/// </summary>
		/// <param name="sketch">Sketch to be intersected.</param>
		/// <param name="amount">Interval of extrusion values. Can be negative for an instance.</param>
		public bool ExtrudeIntersect(devDept.Geometry.ConstraintSolver.Sketch sketch, Interval amount)
		{
			var amount1 = amount;
			// Every Region is extruded over the same Interval before the solids are combined.
			Brep tmp = CombineSolids(
				    sketch.ConvertToRegions(true)
					.Select(
						a => a.ExtrudeAsBrep(amount1, 0, _rebuildTol)
					).ToArray(), _rebuildTol, false
				);

			Brep[] res = Intersection(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Extrudes BrepFace along his Plane direction.
		/// </summary>
		public void ExtrudeFace(int faceIndex, double amount)
		{
			// Only planar faces can be extruded by a scalar, because the direction comes from the
			// face plane normal.
			Plane pln = Faces[faceIndex].IsPlanar();
			// Thrown before anything is changed, so the Brep stays as it was.
			if (pln == null) throw new EyeshotException(devDept.Eyeshot.Translators.LocalizationResourcesManager.GetString("FaceNotAssociatedToAPlane"));

			// A negative amount extrudes against the face normal. The vector overload decides from
			// that sign whether normals are inverted.
			ExtrudeFace(faceIndex, pln.AxisZ * amount);
			RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>
		/// Extrudes BrepFace by 'amount' vector.
		/// </summary>
		public void ExtrudeFace(int faceIndex, Vector3D amount, double angleInRadians = 0)
		{
			// An out-of-range faceIndex throws here, before any change.
			Face aFaceToExtrude = Faces[faceIndex];
			if (aFaceToExtrude.IsPlanar() == null) throw new EyeshotException(devDept.Eyeshot.Translators.LocalizationResourcesManager.GetString("FaceNotAssociatedToAPlane"));

			// The profile is rebuilt from the face's own oriented trim loops, so holes in the face
			// become holes in the extrusion.
			Region reg = new Region(aFaceToExtrude.GetOrientedTrimLoops(Edges));
			// Built with tolerance 0, unlike the Region-based Add and Intersect overloads, which
			// use _rebuildTol.
			Brep tmp = reg.ExtrudeAsBrep(amount, angleInRadians, 0);

			// MergeBrep takes the last two faces of the extruded Brep as the outer and inner
			// projection faces. The order in which ExtrudeAsBrep emits its faces must match this.
			int projOuterIndex = tmp.Faces.Length - 2;
			int projInnerIndex = tmp.Faces.Length - 1;

			// Normals are inverted when the extrusion does not point along the face plane normal.
			// With normal (0,0,1), amount (0,0,-2) gives dot -2 and inverts, and amount (0,0,2)
			// gives 2 and does not. A direction lying in the plane, such as (1,0,0), gives 0 and
			// also inverts. The 1e-6 test is on the unnormalized dot product, so a very short
			// extrusion along the normal also counts as inverted.
			var invertNormals = Vector3D.Dot(amount, reg.Plane.AxisZ) < 1e-6;

			// The original face is replaced by the extruded body, which is glued on through the
			// two projection faces.
			MergeBrep(new[] { faceIndex }, tmp, new [] { projOuterIndex }, new[] { projInnerIndex }, invertNormals);

			// Set after the merge, because the merge changes the faces that are drawn.
			RegenMode = regenType.RegenAndCompile;
		}
		
		/// <summary>
		/// Revolves BrepFace by 'deltaAngle' around 'axis' starting from point 'center'.
		/// </summary>
		public void RevolveFace(int faceIndex, double deltaAngle, Vector3D axis, Point3D center)
		{
			// The face must be planar. Its plane gives the Region and the rotation sense used
			// below.
			Face aFaceToRevolve = Faces[faceIndex];
			if (aFaceToRevolve.IsPlanar() == null) throw new EyeshotException(devDept.Eyeshot.Translators.LocalizationResourcesManager.GetString("FaceNotAssociatedToAPlane"));

			Region reg = new Region(aFaceToRevolve.GetOrientedTrimLoops(Edges));
			// Built with tolerance 0, like ExtrudeFace.
			Brep tmp = reg.RevolveAsBrep(deltaAngle, axis, center, 0);
			// When the interval returned by FixRevAngle for (0, deltaAngle) no longer starts at 0,
			// the last two faces of the revolved Brep swap the outer and inner roles.
			bool swapped = Utility.FixRevAngle(0, deltaAngle).t0 != 0;
			int projOuterIndex = 0;
			int projInnerIndex = 0;
			if (swapped)
			{
				// With a shifted start, the last face is the outer projection and the one before
				// it the inner.
				projOuterIndex = tmp.Faces.Length - 1;
				projInnerIndex = tmp.Faces.Length - 2;
			}
			else
			{
				// Unshifted order, the same as ExtrudeFace: second to last is outer, last is
				// inner.
				projOuterIndex = tmp.Faces.Length - 2;
				projInnerIndex = tmp.Faces.Length - 1;
			}

			// The normals flip when the rotation direction flag equals the swap flag. Changing
			// either flag alone reverses the result, so the two must stay paired.
			var invertNormals = Utility.GetRotationDirection(reg.ContourList[0], reg.Plane.AxisZ, axis, center) == swapped;

			// As in ExtrudeFace, the face at faceIndex is replaced by the revolved body.
			MergeBrep(new[] { faceIndex }, tmp, new[] { projOuterIndex }, new[] { projInnerIndex }, invertNormals);

			RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>
		/// Adds Flange helper.
		/// </summary>
		/// <param name="edgeIndex">Index of the edge.</param>
		/// <param name="radius">Radius of rotation.</param>
		/// <param name="amount">Extension along flange direction.</param>
		/// <param name="angle">Angle of rotation from face normal.</param>
		public bool AddFlange(int edgeIndex, double radius, double amount, double angle = Math.PI / 2)
		{
			// Only a straight edge gives a single fixed axis for the bend.
			if (!Edges[edgeIndex].Curve.IsLinear(RebuildTolerance, out _))
				throw new EyeshotException("Edge isn't linear");
			// Angles in (-RebuildTolerance, RebuildTolerance] are accepted and treated as zero, so
			// no revolve happens. For example, with a tolerance of 0.001, -0.0005 passes and skips
			// the bend.
			if (angle <= -RebuildTolerance)
				throw new EyeshotException("Only positive values for 'angle' are allowed.");

			// When no parent face is found, the call returns false before any change.
			var faceIndex = GetPreferredParentFace(edgeIndex);
			if (faceIndex == -1) return false;
			var aFaceToRevolve = Faces[faceIndex];
			// With the default angle of PI/2, the face is bent by a right angle before any
			// straight extension.
			if (angle > RebuildTolerance)
			{
				Vector3D axis = null;
				// Only the outer loop, Loops[0], is searched, so an edge that belongs only to an
				// inner loop ends in the exception below.
				for (var i = 0; i < Faces[faceIndex].Loops[0].Segments.Length; i++)
				{
					if (aFaceToRevolve.Loops[0].Segments[i].CurveIndex == edgeIndex)
					{
						// The axis is cloned so that negating and normalizing do not alter the
						// edge curve's tangent.
						axis = (Vector3D)Edges[edgeIndex].Curve.StartTangent.Clone();
						// The axis follows the loop's traversal direction. A segment used against
						// the loop sense has its tangent reversed so the bend always turns the
						// same way relative to the face.
						if (aFaceToRevolve.Loops[0].Sense != aFaceToRevolve.Loops[0].Segments[i].Sense) axis.Negate();
						axis.Normalize();
						break;
					}
				}

				// Reached when the edge is not a segment of the face's outer loop.
				if (axis == null) throw new EyeshotException(devDept.Eyeshot.Translators.LocalizationResourcesManager.GetString("ErrorInDataStructure"));

				// The bend direction lies in the face plane, perpendicular to the edge. For axis
				// (1,0,0) and face normal (0,0,1), the cross product is (0,-1,0).
				var dir = Vector3D.Cross(axis, aFaceToRevolve.plane.AxisZ);
				dir.Normalize();
				// The rotation centre is offset from the edge start by 'radius' along that
				// direction. With start (5,0,0), direction (0,-1,0) and radius 2, the centre is
				// (5,-2,0).
				var center = Edges[edgeIndex].Curve.StartPoint + dir * radius;

				// The revolve runs first. The straight extension below then reuses faceIndex, so
				// it starts from whatever face holds that index once the revolve has merged.
				RevolveFace(faceIndex, angle, axis, center);
			}

			// Amounts below RebuildTolerance, including any negative amount, add no straight part.
			if (amount >= RebuildTolerance)
				ExtrudeFace(faceIndex, amount);
			else
			{
				// When neither the bend nor the extension ran, the Brep is unchanged and the call
				// reports false.
				if (angle < RebuildTolerance)
					return false;
			}

			RegenMode = regenType.RegenAndCompile;
			return true;
		}

		/// <summary>
		/// Removes Region from this Brep along direction determined by 'axis'.
		/// </summary>
		public bool RevolveRemove(Region reg, double angle, Vector3D axis, Point3D center)
		{
			// The sweep starts at angle 0 and the solid is built with tolerance 0.
			Brep tmp = reg.RevolveAsBrep(0, angle, axis, center, 0);

			// Difference removes the revolved solid, and only the first remaining piece is kept.
			Brep[] res = Difference(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Removes Region from this Brep along a phase shifted direction lying on plane orthogonal to 'axis' through 'center'.
		/// </summary>
		public bool RevolveRemove(Region reg, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
		{
			// startAngle shifts where the sweep begins, and deltaAngle is its extent from there.
			Brep tmp = reg.RevolveAsBrep(startAngle, deltaAngle, axis, center, 0);

			Brep[] res = Difference(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Removes Region from this Brep along direction determined by 'axis'.
		/// </summary>
		public bool RevolveRemove(devDept.Geometry.ConstraintSolver.Sketch sketch, double angle, Vector3D axis, Point3D center)
		{
			var angle1 = angle;
			var axis1 = axis;
			var center1 = center;
			// The per-Region revolutions are combined with tolerance 0 so one Difference is
			// enough.
			Brep tmp = CombineSolids(
				    sketch.ConvertToRegions(true)
					.Select(
						a => a.RevolveAsBrep(0, angle1, axis1, center1, 0)
					).ToArray(), 0, false
				);

			Brep[] res = Difference(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Removes Region from this Brep along a phase shifted direction lying on plane orthogonal to 'axis' through 'center'.
		/// </summary>
		public bool RevolveRemove(devDept.Geometry.ConstraintSolver.Sketch sketch, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
		{
			var startAngle1 = startAngle;
			var deltaAngle1 = deltaAngle;
			var axis1 = axis;
			var center1 = center;
			Brep tmp = CombineSolids(
				    sketch.ConvertToRegions(true)
					.Select(
						a => a.RevolveAsBrep(startAngle1, deltaAngle1, axis1, center1, 0)
					).ToArray(), 0, false
				);

			Brep[] res = Difference(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Adds Region to this Brep along direction determined by 'axis'.
		/// </summary>		
		public bool RevolveAdd(Region reg, double angle, Vector3D axis, Point3D center)
		{
			// The Add overloads for Region build the revolution with _rebuildTol, while the Remove
			// overloads use 0.
			Brep tmp = reg.RevolveAsBrep(0, angle, axis, center, _rebuildTol);

			Brep[] res = Union(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Adds Region to this Brep along a phase shifted direction lying on plane orthogonal to 'axis' through 'center'.
		/// </summary>
		public bool RevolveAdd(Region reg, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
		{
            Brep tmp = reg.RevolveAsBrep(startAngle, deltaAngle, axis, center, _rebuildTol);

			Brep[] res = Union(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Adds Region to this Brep along direction determined by 'axis'.
		/// </summary>		
		public bool RevolveAdd(devDept.Geometry.ConstraintSolver.Sketch sketch, double angle, Vector3D axis, Point3D center)
		{
			var angle1 = angle;
			var axis1 = axis;
			var center1 = center;
			// In the Sketch overload each Region is revolved with tolerance 0, although the Region
			// overload uses _rebuildTol.
			Brep tmp = CombineSolids(
				    sketch.ConvertToRegions(true)
					.Select(
						a => a.RevolveAsBrep(0, angle1, axis1, center1, 0)
					).ToArray(), 0, false
				);

			Brep[] res = Union(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Adds Region to this Brep along a phase shifted direction lying on plane orthogonal to 'axis' through 'center'.
		/// </summary>
		public bool RevolveAdd(devDept.Geometry.ConstraintSolver.Sketch sketch, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
		{
			var startAngle1 = startAngle;
			var deltaAngle1 = deltaAngle;
			var axis1 = axis;
			var center1 = center;
			var this1 = this;
			// Each Region is revolved with _rebuildTol, then combined with tolerance 0.
			Brep tmp = CombineSolids(
				    sketch.ConvertToRegions(true)
					.Select(
						a => a.RevolveAsBrep(startAngle1, deltaAngle1, axis1, center1, _rebuildTol)
					).ToArray(), 0, false
				);

			Brep[] res = Union(this1, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Intersects Region with this Brep along direction determined by 'axis'.
		/// </summary>		
		public bool RevolveIntersect(Region reg, double angle, Vector3D axis, Point3D center)
		{
			// Only the part of this Brep inside the revolved solid survives, keeping the first
			// piece.
			Brep tmp = reg.RevolveAsBrep(0, angle, axis, center, _rebuildTol);

			Brep[] res = Intersection(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Intersects Region with this Brep along a phase shifted direction lying on plane orthogonal to 'axis' through 'center'.
		/// </summary>
		public bool RevolveIntersect(Region reg, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
		{
			Brep tmp = reg.RevolveAsBrep(startAngle, deltaAngle, axis, center, _rebuildTol);

			Brep[] res = Intersection(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Intersects Region with this Brep along direction determined by 'axis'.
		/// </summary>
		public bool RevolveIntersect(devDept.Geometry.ConstraintSolver.Sketch sketch, double angle, Vector3D axis, Point3D center)
		{
			var angle1 = angle;
			var axis1 = axis;
			var center1 = center;
			var this1 = this;
			// Both the revolutions and their combination use _rebuildTol.
			Brep tmp = CombineSolids(
				    sketch.ConvertToRegions(true)
					.Select(
						a => a.RevolveAsBrep(0, angle1, axis1, center1, _rebuildTol)
					).ToArray(), _rebuildTol, false
				);

			Brep[] res = Intersection(this1, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Intersects Region with this Brep along a phase shifted direction lying on plane orthogonal to 'axis' through 'center'.
		/// </summary>
		public bool RevolveIntersect(devDept.Geometry.ConstraintSolver.Sketch sketch, double startAngle, double deltaAngle, Vector3D axis, Point3D center)
		{
			var startAngle1 = startAngle;
			var deltaAngle1 = deltaAngle;
			var axis1 = axis;
			var center1 = center;
			var this1 = this;
			Brep tmp = CombineSolids(
				    sketch.ConvertToRegions(true)
					.Select(
						a => a.RevolveAsBrep(startAngle1, deltaAngle1, axis1, center1, _rebuildTol)
					).ToArray(), _rebuildTol, false
				);

			Brep[] res = Intersection(this1, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Removes breps from this Brep.
		/// </summary>
		public bool Remove(params Brep[] breps)
		{
			Brep[] l;
			// Any separated pieces are discarded, and only this Brep reports success.
			return Remove(breps, out l);
		}

		/// <summary>
		/// Removes breps from this Brep. If breps result separated from this Brep they are returned into leftOvers.
		/// </summary>
		public bool Remove(IList<Brep> breps, out Brep[] leftOvers)
		{
			// The breps to remove are first merged into one solid, so overlaps among them do not
			// need separate Difference calls.
			Brep tmp = CombineSolids(breps, _rebuildTol, false);

			// leftOvers stays null on failure and when the result is a single piece.
			leftOvers = null;

			Brep[] res = Difference(this, tmp);
			// An empty result counts as failure and leaves this Brep unchanged.
			if (res != null && res.Length != 0)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);

				// The first piece becomes this Brep and the rest go to leftOvers. For example,
				// three pieces give a leftOvers array of two, holding pieces 1 and 2.
				if (res.Length > 1)
				{
					leftOvers = new Brep[res.Length - 1];
					Array.Copy(res, 1, leftOvers, 0, leftOvers.Length);
				}

				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Sweeps Region 'reg' into this Brep using the sketch.
		/// </summary>
		/// <param name="reg">Region to be added.</param>
		public bool SweepAdd(Region reg, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
		{
			// The Region is swept along 'rail' with the chosen frame method. The default is
			// rotation-minimizing frames.
			Brep tmp = reg.SweepAsBrep(rail, _rebuildTol, methodType);

			// Only the first piece of the Union is kept.
			Brep[] res = Union(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Sweeps Region 'reg' into this Brep using the sketch.
		/// </summary>
		/// <param name="sketch">Sketch to be added.</param>
		public bool SweepAdd(devDept.Geometry.ConstraintSolver.Sketch sketch, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
		{
			var rail1 = rail;
			var this1 = this;
			var methodType1 = methodType;
			// Each Region is swept along the same rail, and the results are combined with
			// _rebuildTol before the Union.
			Brep tmp = CombineSolids(
				    sketch.ConvertToRegions(true)
					.Select(
						a => a.SweepAsBrep(rail1, _rebuildTol, methodType1)
					).ToArray(), _rebuildTol, false
				);

			Brep[] res = Union(this1, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Intersects this Brep with 'reg'. If nothing is left, method returns false.
		/// </summary>
		public bool SweepIntersect(Region reg, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
		{
			Brep tmp = reg.SweepAsBrep(rail, _rebuildTol, methodType);

			// A null Intersection returns false with no change to this Brep.
			Brep[] res = Intersection(this, tmp);
			if (res != null)
			{
				// works on this Brep
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else 
				return false;
		}

		/// <summary>
		/// Intersects this Brep with 'sketch'.If nothing is left, method returns false.
		/// </summary>
		public bool SweepIntersect(devDept.Geometry.ConstraintSolver.Sketch sketch, ICurve rail, sweepMethodType methodType = sweepMethodType.RotationMinimizingFrames)
		{
			var rail1 = rail;
			var this1 = this;
			var methodType1 = methodType;
			// All Regions share the rail and the frame method. The combined solid is intersected
			// once with this Brep.
			Brep tmp = CombineSolids(
				    sketch.ConvertToRegions(true)
					.Select(
						a => a.SweepAsBrep(rail1, _rebuildTol, methodType1)
					).ToArray(), _rebuildTol, false
				);

			Brep[] res = Intersection(this, tmp);
			if (res != null)
			{
				SetTopology(res[0]._vertices, res[0]._edges, res[0]._faces, res[0]._inners);
				RegenMode = regenType.RegenAndCompile;
				return true;
			}
			else 
				return false;
		}
	}
}
