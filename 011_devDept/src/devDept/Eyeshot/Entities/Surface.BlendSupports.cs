using System.Collections.Generic;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// The states of the two rows of faces a blend rolls between: each surface with its copy
		/// reparametrized onto [0, 1] x [0, 1] (<see cref="Reparametrize"/>) and the domains it
		/// came from; reversedA and reversedB are kept in the states (the edge runs against the
		/// faces' sense) for the blend and for mapping trims back.
		/// </summary>
		public static void PrepareBlendSupports(Surface[] surfacesA, Surface[] surfacesB, bool reversedA, bool reversedB, out ReparamState[] statesA, out ReparamState[] statesB)
		{
			statesA = PrepareSupports(surfacesA, reversedA);
			statesB = PrepareSupports(surfacesB, reversedB);
		}

		private static ReparamState[] PrepareSupports(Surface[] surfaces, bool reversed)
		{
			ReparamState[] states = new ReparamState[surfaces.Length];
			for (int i = 0; i < surfaces.Length; i++)
			{
				states[i].OriginalSurface = surfaces[i];
				Reparametrize(surfaces[i], out states[i].UInterval, out states[i].VInterval, out states[i].ReparametrizedSurface);
				states[i].reversed = reversed;
			}
			return states;
		}

		/// <summary>The reparametrized surfaces of the two rows of states, in order.</summary>
		public static void ExtractSupportSurfaces(ReparamState[] statesA, ReparamState[] statesB, out List<Surface> supportsA, out List<Surface> supportsB)
		{
			supportsA = new List<Surface>(statesA.Length);
			foreach (ReparamState state in statesA)
				supportsA.Add(state.ReparametrizedSurface);
			supportsB = new List<Surface>(statesB.Length);
			foreach (ReparamState state in statesB)
				supportsB.Add(state.ReparametrizedSurface);
		}
	}
}
