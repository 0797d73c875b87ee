using System;
using System.Runtime.Serialization;

namespace devDept.Geometry
{
	/// <summary>
	/// A translation.
	/// </summary>
	[Serializable]
	public class Translation : Transformation
	{
		/// <summary>Messages the geometry helpers raise, from the library's string table (null where it is not embedded).</summary>
		internal static class Language
		{
			internal static readonly string CurveMustBePlanar = String("CurveMustBePlanar", "v2021");
		}

		/// <summary>Messages the environment raises, from the same string table (null where it is not embedded).</summary>
		internal static class TranslationString
		{
			internal static readonly string PrintingProblem = String("PrintingProblem", "v2021");
			internal static readonly string OrderCurves = String("OrderCurves", "v2021");
			internal static readonly string OrderCurvesNullElement = String("OrderCurvesNullElement", "v2021");
			internal static readonly string Curve = String("Curve", "v2021");
		}

		/// <summary>Creates a translation by a vector.</summary>
		public Translation(Vector3D delta)
		{
			base.Translation(delta);
		}

		/// <summary>Creates a translation by its components.</summary>
		public Translation(double dx, double dy, double dz)
		{
			base.Translation(dx, dy, dz);
		}

		/// <summary>
		/// Gets the message named <paramref name="name"/> from the library's string table of
		/// <paramref name="version"/>; null where no such table is embedded.
		/// </summary>
		internal static string String(string name, string version)
		{
			string text = null;
			try
			{
				text = new System.Resources.ResourceManager("devDept.Eyeshot." + version, typeof(Translation).Assembly).GetString(name);
			}
			catch (System.Resources.MissingManifestResourceException)
			{
			}
			return text;
		}

		/// <summary>Deserialization constructor.</summary>
		protected Translation(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
