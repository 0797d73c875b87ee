/*
 * Circle2 holds a CartesianPointData header and a Vector3Record origin, built either directly from
 * arrays or from a STEP record in stages. Reset is a state machine on Kind: state 0 parses two
 * entity ids out of Text, state 1 resolves them through the parent map, and state 2 only marks the
 * element visited. Callers therefore repeat Reset until Visited is true. WriteRecord works in the
 * other direction, writing the point and direction records before the line that cites their ids.
 */
using System;
using System.Collections.Generic;

internal sealed class Circle2 : Element2
{
	internal CartesianPointData Header;

	internal Vector3Record Origin;

	private int headerId;

	private int originId;

	internal Circle2(int objnId, string sLName, string sEHdl, Dictionary<int, Element2> hashParent, ref int iEt, bool readmode)
		: base(objnId, sLName, sEHdl, hashParent, ref iEt, readmode)
	{
		headerId = -1;
		originId = -1;
		Reset(hashParent, readmode);
	}

	internal Circle2(double[] vectNorm, double[] vectPtIns)
	{
		Header = new CartesianPointData(vectNorm);
		if (vectPtIns != null)
		{
			Origin = new Vector3Record(vectPtIns);
		}
	}

	internal override void Reset(Dictionary<int, Element2> hashParent, bool readmode)
	{
		Visited = false;
		ParseState2 state = Kind;
		switch (state)
		{
		default:
			return;
		case (ParseState2)0:
		{
			string text = Text;
			// The first character is dropped until the marker no longer occurs anywhere in the
			// text.
			int num = text.IndexOf(StringResources.GetString(923163388));
			while (num > -1)
			{
				text = text.Remove(0, 1);
				num = text.IndexOf(StringResources.GetString(923163388));
			}
			num = text.IndexOf(StringResources.GetString(923163380));
			while (num > -1)
			{
				text = text.Remove(num, 1);
				num = text.IndexOf(StringResources.GetString(923163380));
			}
			string objsName = string.Empty;
			// The first split field becomes headerId and the second becomes originId. Each is
			// trimmed and loses its leading character before parsing, so " #12" gives 12, while a
			// field that does not parse leaves -1.
			StepValueHelper.SplitTopLevelComma(ref text, ref objsName);
			objsName = objsName.Trim();
			objsName = objsName.Remove(0, 1);
			int result;
			if (!int.TryParse(objsName, out result))
			{
				headerId = -1;
			}
			else
			{
				headerId = result;
			}
			StepValueHelper.SplitTopLevelComma(ref text, ref objsName);
			objsName = objsName.Trim();
			objsName = objsName.Remove(0, 1);
			if (!int.TryParse(objsName, out result))
			{
				originId = -1;
			}
			else
			{
				originId = result;
			}
			Visited = false;
			Kind = (ParseState2)1;
			break;
		}
		case (ParseState2)1:
			Header = Element2.Find(headerId, hashParent) as CartesianPointData;
			Origin = Element2.Find(originId, hashParent) as Vector3Record;
			// A missing origin becomes a zero vector, so only a missing header keeps the element
			// in state 1.
			if (Origin == null)
			{
				double[] components = new double[3];
				Origin = new Vector3Record(components);
			}
			if (Header != null && Origin != null)
			{
				Visited = true;
				Kind = (ParseState2)2;
			}
			break;
		case (ParseState2)2:
			Visited = true;
			break;
		}
	}

	/// <summary>
	/// Copies only the first three entries, so extrusion must hold at least three, and marks the
	/// element loaded.
	/// </summary>
	internal void SetPayload(double[] extrusion, string sBlockSize)
	{
		IsLoaded = true;
		Coordinates = new double[3];
		Coordinates[0] = extrusion[0];
		Coordinates[1] = extrusion[1];
		Coordinates[2] = extrusion[2];
		Label = sBlockSize;
	}

	internal int WriteRecord(StepExporter exporter)
	{
		string buffer;
		// The point and direction records are written first so that their ids exist before the
		// entity line lists them. A null Origin writes a zero direction, and the id from
		// WriteEntity is the result.
		int buffer2 = CartesianPointData.Write(Header.GetPoint(), exporter);
		int buffer3 = 0;
		double[] array = new double[3];
		if (Origin != null)
		{
			array = Origin.components;
		}
		WriteDirection(array, ref buffer3, exporter);
		string buffer4 = string.Empty;
		int num = exporter.WriteEntity(StringResources.GetString(923146166), ref buffer4);
		List<int> list = new List<int>();
		list.Add(buffer2);
		list.Add(buffer3);
		buffer = string.Empty;
		StepValueHelper.AppendEntityReferences(list, ref buffer);
		buffer = buffer.Remove(0, 1);
		buffer = buffer.Remove(buffer.Length - 1, 1);
		buffer4 += buffer;
		buffer4 += StringResources.GetString(923167892);
		exporter.GetWriter().WriteLine(buffer4);
		return num;
	}

	/// <summary>
	/// Writes only the first two components under a fresh id from NextId, handed back through
	/// isWriteExt. Invariant culture keeps the decimal separator independent of the machine's
	/// locale.
	/// </summary>
	private void WriteDirection(double[] extrusion, ref int isWriteExt, StepExporter exporter)
	{
		double buffer = extrusion[0];
		double buffer2 = extrusion[1];
		isWriteExt = exporter.NextId();
		string value = string.Format(StringResources.GetString(923146137), isWriteExt, buffer.ToString(StringResources.GetString(923161942), System.Globalization.CultureInfo.InvariantCulture.NumberFormat), buffer2.ToString(StringResources.GetString(923161942), System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
		exporter.GetWriter().WriteLine(value);
	}
}
