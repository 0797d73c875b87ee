namespace devDept.Eyeshot
{
	public partial class Camera
	{
		/// <summary>
		/// Starts a keyboard navigation of this camera: <paramref name="state"/> keeps the camera,
		/// the keys held and the speed of the first step, the navigation speed of the active
		/// viewport of <paramref name="environment"/> times <paramref name="factor"/>.
		/// </summary>
		internal void StartNavigation(Environment environment, PressedKeys keys, NavigationState state, double factor)
		{
			state.Camera = this;
			state.Keys = keys;
			state.Speed = environment.GetActiveViewport().Navigation.Speed * factor;
		}
	}
}
