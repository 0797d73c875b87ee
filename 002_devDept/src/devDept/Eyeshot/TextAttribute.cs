/*
 * TextAttribute carries an optional text, at most once per method or parameter.
 */
using System;
using System.Diagnostics;

namespace devDept.Eyeshot
{
	#pragma warning disable 1591

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, AllowMultiple = false)]
	internal sealed class TextAttribute : Attribute
	{
		#region Constructors

		/// <summary>
		/// This constructor leaves Text null.
		/// </summary>
		public TextAttribute()
		{}

		public TextAttribute([NonLocalized] string text)
		{
			this.Text = text;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Text can only be set by the constructor, and it is hidden from debugger views.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[DebugHidden]
		public string Text { get; private set; }
		#endregion
	}

	#pragma warning restore 1591
}
