/*
 * Routed event arguments that also carry a DependencyProperty, set once in the constructor and
 * exposed read-only.
 */
using System.Diagnostics;
using System.Windows;

namespace devDept.Graphics
{
	public class UIRoutedEventArgs : RoutedEventArgs
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly DependencyProperty property;

		public UIRoutedEventArgs(RoutedEvent routedEvent, object source, DependencyProperty property) : base(routedEvent, source)
		{
			this.property = property;
		}

		public DependencyProperty Property { get { return property; } }
	}
}
