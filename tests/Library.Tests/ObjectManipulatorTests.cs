using System;
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace Library.Tests
{
	public class ObjectManipulatorTests
	{
		[Fact]
		public void ApplyWritesTheHeldTransformationAndCancelDropsIt()
		{
			Line moved = new Line(new Point3D(0, 0, 0), new Point3D(1, 0, 0));
			ObjectManipulator manipulator = new ObjectManipulator();

			// Start from a move along X, then a drag adds a quarter turn about Z.
			manipulator.Enable(Transformation.CreateTranslation(2, 0, 0), new List<Entity> { moved });
			Assert.True(manipulator.Visible);
			Assert.True(manipulator.IsEditing());
			Assert.True(manipulator.RegenIsScheduled());
			manipulator.TransformBy(Transformation.CreateRotation(Math.PI / 2, Vector3D.AxisZ));

			// Nothing moves before Apply.
			Assert.True(Point3D.AreEqual(new Point3D(1, 0, 0), moved.EndPoint, 1e-9), "got " + moved.EndPoint);

			manipulator.Apply();
			Assert.True(Point3D.AreEqual(new Point3D(0, 2, 0), moved.StartPoint, 1e-9), "got " + moved.StartPoint);
			Assert.True(Point3D.AreEqual(new Point3D(0, 3, 0), moved.EndPoint, 1e-9), "got " + moved.EndPoint);
			Assert.False(manipulator.Visible);
			Assert.False(manipulator.IsEditing());

			// A cancelled edit leaves the entity where it is.
			manipulator.Enable(Transformation.CreateTranslation(5, 5, 5), new List<Entity> { moved });
			manipulator.Cancel();
			Assert.True(Point3D.AreEqual(new Point3D(0, 2, 0), moved.StartPoint, 1e-9), "got " + moved.StartPoint);
			Assert.False(manipulator.RegenIsScheduled());
		}
	}
}
