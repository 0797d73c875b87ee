using System;

internal interface IColorSource
{
	ColorSpaceKind CreateSource();

	ValueTuple<double, double, double> GetColorTriple();
}
