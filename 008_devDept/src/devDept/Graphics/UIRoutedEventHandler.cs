namespace devDept.Graphics
{
	/// <summary>
	/// Handler of the controls' routed PropertyChanged event.
	/// </summary>
	public delegate void UIRoutedEventHandler(object sender, UIRoutedEventArgs e);
}
