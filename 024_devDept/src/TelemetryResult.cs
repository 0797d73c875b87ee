using System;
using System.Collections.Generic;



[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
internal sealed class LabelAttribute : Attribute
{

	public LabelAttribute([NonLocalized] string label)
	{
		this.Label = label;
	}


	[NonLocalized]
	public string Label { get; private set; }
}




internal sealed class OptionalSeriesData
{

	public OptionalSeriesData(IReadOnlyList<VectorPath> series, double? threshold)
	{
		// The series list is required; the threshold may be null.
		this.series = (series ?? throw new ArgumentNullException(StringTable.lha(873862357)));
		this.threshold = threshold;
	}


	public IReadOnlyList<VectorPath> GetSeries()
	{
		return this.series;
	}


	public double? GetThreshold()
	{
		return this.threshold;
	}



	private readonly IReadOnlyList<VectorPath> series;


	private readonly double? threshold;
}
