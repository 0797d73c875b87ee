using devDept.Eyeshot;

namespace devDept.Geometry
{
	public partial class UtilityEx : Utility
	{
		private sealed partial class DelegateCache
		{
			/// <summary>
			/// Returns false for null. Otherwise DrawingSurface.doj() must be true and pxa() false,
			/// plus at least one of: dirty entities, frontSurface.doj() false, or isLoaded.
			/// </summary>
			internal bool IsActiveEnvironment(Eyeshot.Environment environment)
			{
				if (environment != null)
				{
					if (environment.isEntitiesDirty || !environment.frontSurface.doj() || environment.isLoaded)
					{
						if (environment.DrawingSurface.doj())
						{
							return !environment.pxa();
						}
					}
				}
				return false;
			}
		}
	}
}
