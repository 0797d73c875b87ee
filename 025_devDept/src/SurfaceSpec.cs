/*
 * Describes a surface by kind. Each constructor sets Kind and only the fields that kind uses, and
 * leaves the rest at their defaults. Readers should therefore check Kind before using Plane,
 * Boundary, Axis, Center or Angle.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using System.Drawing.Design;
using devDept.Geometry;

sealed class SurfaceSpec
{
   internal Surface BaseSurface;
   internal SurfaceKind Kind;
   internal Plane Plane;
   internal ICurve Boundary;
   internal Vector3D Axis;
   internal double Angle;
   internal Point3D Center;

   internal SurfaceSpec(Surface surface)
   {
      BaseSurface = surface;
      Kind = SurfaceKind.Generic;
   }

   internal SurfaceSpec(Surface surface,Plane plane)
   {
      BaseSurface = surface;
      Plane = plane;
      Kind = SurfaceKind.Planar;
   }

   internal SurfaceSpec(Surface surface,ICurve curve,Vector3D axis)
   {
      BaseSurface = surface;
      Boundary = curve;
      Axis = axis;
      Kind = SurfaceKind.Extrusion;
   }

   /// <summary>
   /// The revolution form has the extrusion fields plus a center and an angle.
   /// </summary>
   internal SurfaceSpec(Surface surface,ICurve curve,Vector3D axis,Point3D center,double angle)
   {
      BaseSurface = surface;
      Boundary = curve;
      Axis = axis;
      Center = center;
      Angle = angle;
      Kind = SurfaceKind.Revolution;
   }

   /// <summary>
   /// Generic carries only BaseSurface; each other kind matches one constructor.
   /// </summary>
   internal enum SurfaceKind
   {
       Generic,
       Planar,
       Extrusion,
       Revolution
   }
}
