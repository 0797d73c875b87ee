using System;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	/// <summary>
	/// One light of the scene: directional, point or spot, with its colors, its attenuation and
	/// whether it moves with the camera (stationary) or stays fixed in the model.
	/// </summary>
	[Serializable]
	public class LightSettings
	{
		public LightSettings(Vector3D direction, Color color, Color specular, bool active, bool stationary, bool yieldShadow)
			: this(direction, color, specular, active, stationary, yieldShadow, lightType.Directional, Point3D.Origin, 0, 180, 1, 0, 0)
		{
		}

		public LightSettings(Vector3D direction, Color color, Color specular, bool active, bool stationary, bool yieldShadow,
			lightType type, Point3D position, double spotExponent, double spotHalfAngle,
			double constantAttenuation, double linearAttenuation, double quadraticAttenuation)
		{
			Direction = direction;
			Color = color;
			Specular = specular;
			Active = active;
			Stationary = stationary;
			YieldShadow = yieldShadow;
			Type = type;
			Position = position;
			SpotExponent = spotExponent;
			SpotHalfAngle = spotHalfAngle;
			ConstantAttenuation = constantAttenuation;
			LinearAttenuation = linearAttenuation;
			QuadraticAttenuation = quadraticAttenuation;
		}

		/// <summary>
		/// Gets or sets the direction the light shines along (directional and spot lights).
		/// </summary>
		public Vector3D Direction { get; set; }

		/// <summary>
		/// Gets or sets the diffuse color of the light.
		/// </summary>
		public Color Color { get; set; }

		public Color Specular { get; set; }

		public bool Active { get; set; }

		/// <summary>
		/// Gets or sets whether the light keeps its place relative to the camera; when false it keeps
		/// its place in the model.
		/// </summary>
		public bool Stationary { get; set; }

		/// <summary>
		/// Gets or sets whether the light casts shadows.
		/// </summary>
		public bool YieldShadow { get; set; }

		public lightType Type { get; set; }

		/// <summary>
		/// Gets or sets where the light is (point and spot lights).
		/// </summary>
		public Point3D Position { get; set; }

		public double SpotExponent { get; set; }

		/// <summary>
		/// Gets or sets half the angle of the cone of a spot light, in degrees.
		/// </summary>
		public double SpotHalfAngle { get; set; }

		public double ConstantAttenuation { get; set; }

		public double LinearAttenuation { get; set; }

		public double QuadraticAttenuation { get; set; }

		/// <summary>
		/// Gets the light position in homogeneous coordinates (w = 0 for a directional light, whose
		/// position is the way towards the light) and the unit direction the light shines along,
		/// both taken through <paramref name="modelViewMatrix"/> (column-major 4x4) when it is not null.
		/// </summary>
		public void GetLightDirection(double[] modelViewMatrix, out float[] lightDir, out float[] unitDir)
		{
			Vector3D dir = (Vector3D)Direction.Clone();
			dir.Normalize();

			double[] pos = Type == lightType.Directional
				? new double[] { -dir.X, -dir.Y, -dir.Z, 0 }
				: new double[] { Position.X, Position.Y, Position.Z, 1 };
			double[] axis = { dir.X, dir.Y, dir.Z, 0 };

			if (modelViewMatrix != null)
			{
				pos = Multiply(modelViewMatrix, pos);
				axis = Multiply(modelViewMatrix, axis);
			}

			double length = Math.Sqrt(axis[0] * axis[0] + axis[1] * axis[1] + axis[2] * axis[2]);
			if (length > 0)
			{
				axis[0] /= length;
				axis[1] /= length;
				axis[2] /= length;
			}

			lightDir = new float[] { (float)pos[0], (float)pos[1], (float)pos[2], (float)pos[3] };
			unitDir = new float[] { (float)axis[0], (float)axis[1], (float)axis[2] };
		}

		private static double[] Multiply(double[] m, double[] v)
		{
			double[] r = new double[4];
			for (int i = 0; i < 4; i++)
				r[i] = m[i] * v[0] + m[4 + i] * v[1] + m[8 + i] * v[2] + m[12 + i] * v[3];
			return r;
		}
	}
}
