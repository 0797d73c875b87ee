/*
 * Precomputes 257-entry tables of cosines and sines for two angle sequences; each lookup returns
 * one entry from each pair as a Rect. With E the constant below, the first pair uses
 * asin(tan(E·(256−i)/256)) and the second uses E·i/256.
 */
using System;

internal sealed class TrigTable
{
	private double[] firstBase;
	private double[] second;
	private double[] slop;
	private double[] trail;

	public TrigTable()
	{
		int numPoints = 256;

		firstBase = new double[numPoints + 1];
		second = new double[numPoints + 1];
		slop = new double[numPoints + 1];
		trail = new double[numPoints + 1];

		double longExtent = 0.615479709;

		for (int i = 0; i <= numPoints; ++i)
		{
			double lat, lon;
			lat = Math.Asin(Math.Tan(longExtent * (numPoints - i) / numPoints));
			lon = longExtent * i / numPoints;

			firstBase[i] = Math.Cos(lat);
			second[i] = Math.Sin(lat);
			slop[i] = Math.Cos(lon);
			trail[i] = Math.Sin(lon);
		}
	}

	#region Public functions

	public Rect Lookup(long r, long f, long level)
	{
		// Indices are scaled up to level 8 by shifting left 8 − level bits: level 6 with r = 5
		// gives index 20. Results must stay within 0..256 to fit the tables.
		long shift = 8 - level;
		long m = ((int)r) << ((int)shift);
		m = m & 0xffffffff;
		long n = ((int)f) << ((int)shift);
		n = n & 0xffffffff;

		return new Rect(firstBase[(int) m], second[(int) m], slop[(int) n], trail[(int) n]);
	}

	#endregion
}
