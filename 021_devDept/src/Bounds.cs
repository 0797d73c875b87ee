using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using ZaltaVex.Licensing.v5;

internal sealed class Bounds
{
	private double left;
	private double bottom;
	private double right;
	private double top;

	public Bounds(double a, double b, double c, double d)
	{
		left = a;
		bottom = b;
		right = c;
		top = d;
	}

	public double GetLeft()
	{
		return left;
	}

	public double GetBottom()
	{
		return bottom;
	}

	public double GetRight()
	{
		return right;
	}

	public double GetTop()
	{
		return top;
	}
}
