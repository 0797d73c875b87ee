using System.Diagnostics.CodeAnalysis;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// The other names the state's fields are read and written under; each refers to the one
		/// field, so a value stored under one name is seen under all of them.
		/// </summary>
		public partial struct ReparamState
		{
			/// <summary>The surface before reparametrization (<see cref="OriginalSurface"/>).</summary>
			[UnscopedRef] public ref Surface Original => ref OriginalSurface;

			/// <inheritdoc cref="Original"/>
			[UnscopedRef] public ref Surface __baseProperty => ref OriginalSurface;

			/// <inheritdoc cref="Original"/>
			[UnscopedRef] internal ref Surface afbj => ref OriginalSurface;

			/// <inheritdoc cref="Original"/>
			[UnscopedRef] internal ref Surface source => ref OriginalSurface;

			/// <summary>The copy on [0, 1] x [0, 1] (<see cref="ReparametrizedSurface"/>).</summary>
			[UnscopedRef] public ref Surface Reparametrized => ref ReparametrizedSurface;

			/// <inheritdoc cref="Reparametrized"/>
			[UnscopedRef] public ref Surface __reparamSurface => ref ReparametrizedSurface;

			/// <inheritdoc cref="Reparametrized"/>
			[UnscopedRef] internal ref Surface afbk => ref ReparametrizedSurface;

			/// <inheritdoc cref="Reparametrized"/>
			[UnscopedRef] internal ref Surface normalized => ref ReparametrizedSurface;

			/// <summary>The U domain the copy was mapped from (<see cref="UInterval"/>).</summary>
			[UnscopedRef] public ref Interval Δ1 => ref UInterval;

			/// <inheritdoc cref="Δ1"/>
			[UnscopedRef] public ref Interval __uTransf => ref UInterval;

			/// <inheritdoc cref="Δ1"/>
			[UnscopedRef] internal ref Interval afbl => ref UInterval;

			/// <inheritdoc cref="Δ1"/>
			[UnscopedRef] internal ref Interval domainU => ref UInterval;

			/// <summary>The V domain the copy was mapped from (<see cref="VInterval"/>).</summary>
			[UnscopedRef] public ref Interval Δ2 => ref VInterval;

			/// <inheritdoc cref="Δ2"/>
			[UnscopedRef] public ref Interval __vTransf => ref VInterval;

			/// <inheritdoc cref="Δ2"/>
			[UnscopedRef] internal ref Interval afbm => ref VInterval;

			/// <inheritdoc cref="Δ2"/>
			[UnscopedRef] internal ref Interval domainV => ref VInterval;

			/// <summary>Whether U and V were exchanged (<see cref="transposed"/>).</summary>
			[UnscopedRef] public ref bool __crvTransform => ref transposed;

			/// <summary>Whether the surface was reversed (<see cref="reversed"/>).</summary>
			[UnscopedRef] public ref bool __rTransform => ref reversed;

			/// <summary>The analytic form of the face (<see cref="AnalyticSurface"/>).</summary>
			[UnscopedRef] public ref AnalyticSurf Analytic => ref AnalyticSurface;

			/// <inheritdoc cref="Analytic"/>
			[UnscopedRef] internal ref AnalyticSurf afbp => ref AnalyticSurface;
		}
	}
}

namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>Lets a struct member return a reference to one of the struct's own fields (the compiler reads it by name).</summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
	internal sealed class UnscopedRefAttribute : Attribute
	{
	}
}
