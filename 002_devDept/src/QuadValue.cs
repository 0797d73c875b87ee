/// <summary>
/// Holds four doubles and an integer tag; the tag is -1 unless the five-argument constructor sets
/// it. The CoordinateSet constructor takes the first three entries of pra() and fixes the fourth at
/// 1.0. GetValues returns the stored array itself, so changing that array changes this object.
/// Print writes a label and the code from CoordinateSet.prc as one line, then returns WriteLabel's
/// status.
/// </summary>
internal sealed class QuadValue
{
	private int tag;

	private double[] values;

	internal int GetTag()
	{
		return tag;
	}

	internal void SetTag(int value)
	{
		tag = value;
	}

	public QuadValue(double x, double y, double z, double w)
	{
		SetTag(-1);
		values = new double[4];
		values[0] = x;
		values[1] = y;
		values[2] = z;
		values[3] = w;
	}

	public QuadValue(double x, double y, double z, double w, int tag)
	{
		SetTag(tag);
		values = new double[4];
		values[0] = x;
		values[1] = y;
		values[2] = z;
		values[3] = w;
	}

	internal QuadValue(CoordinateSet coordinates)
	{
		SetTag(-1);
		values = new double[4];
		values[0] = coordinates.pra()[0];
		values[1] = coordinates.pra()[1];
		values[2] = coordinates.pra()[2];
		values[3] = 1.0;
	}

	public double[] GetValues()
	{
		return values;
	}

	internal int Print()
	{
		int code = CoordinateSet.prc(GetValues());
		string line = string.Empty;
		int status = GeometryExporter.WriteLabel(StringTable.plg(-908858027), ref line);
		string suffix = string.Format(StringTable.plg(-908857990), code);
		line += suffix;
		GeometryExporter.GetWriter().WriteLine(line);
		return status;
	}
}
