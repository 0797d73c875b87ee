/*
 * Holds mutable placement data for an annotation: a lower and an upper value, four points, a
 * style, and an owner that is reached only through GetOwner and SetOwner.
 */
using devDept.Eyeshot;
using devDept;
using devDept.Eyeshot.Entities;
using System.Drawing.Design;
using devDept.Geometry;

sealed class PlacementState
{
  private Annotation owner;
  public double Lower;
  public double Upper;
  public Vertex3 StartPoint;
  public Vertex3 EndPoint;
  public Vertex3 ControlPoint;
  public Vertex3 ReferencePoint;
  public Vec3Store Style;
  public PlacementState()
  {

  }

  public Annotation GetOwner()
  {
     return owner;
  }

  public void SetOwner(Annotation annotation)
  {
     this.owner = annotation;
  }
}
