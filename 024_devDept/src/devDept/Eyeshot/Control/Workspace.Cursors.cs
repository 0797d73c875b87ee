namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace
	{
		/// <summary>
		/// Readies the control's cursors: the map of cursor types, then the pick box cursor drawn
		/// at <see cref="PickBoxSize"/>.
		/// </summary>
		private void InitializeControl()
		{
			PopulateCursorTypes();
			LoadPickCursor();
		}
	}
}
