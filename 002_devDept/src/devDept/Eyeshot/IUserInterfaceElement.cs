namespace devDept.Eyeshot
{
		/// <summary>
		/// Thumbnail and bounds are both computed for the Viewport passed in, so one element can
		/// give different results in different viewports.
		/// </summary>
		public interface IUserInterfaceElement
		{
				/// <summary>
				/// Read-only through the interface. There is no Dispose member in this contract.
				/// </summary>
				bool Disposed { get; }

				/// <summary>
				/// The caller chooses the size and the background colour of the returned image.
				/// </summary>
				System.Drawing.Image GetThumbnail(Viewport viewport, System.Drawing.Size size, System.Drawing.Color backgroundColor);
				
				/// <summary>
				/// Returns a System.Drawing.Rectangle, so the bounds are in whole units.
				/// </summary>
				System.Drawing.Rectangle GetBounds(Viewport viewport);
				
				/// <summary>
				/// The argument is typed as the interface, so an implementation may receive an
				/// element of another concrete class.
				/// </summary>
				void Update(IUserInterfaceElement another);
		}
}
