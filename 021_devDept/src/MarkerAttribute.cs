/*
 * Defines an empty attribute that is itself marked with MarkerAttribute2.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;

[MarkerAttribute2]
internal sealed class MarkerAttribute : System.Attribute
{
	public MarkerAttribute()
	{
	}
}
