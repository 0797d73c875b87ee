using System;

internal sealed class UnitsReport {

	public UnitsReport() {
	}

	public static int WriteEntry(System.Collections.Generic.IList<int> a, System.Collections.Hashtable b, bool c, string d, devDept.Geometry.linearUnitsType e, devDept.Geometry.angularUnitsType f, StepExporter g) {
		int h = UnitsReport.WriteUnits(e, f, g);
		string i = string.Empty;
		string j = string.Empty;
		StepValueHelper.AppendIntSequence(a, ref j);
		i = (i + j) + StringResources.GetString(923167762);
		string k = StringResources.GetString(923148023) + System.Convert.ToString(h);
		i += k;
		i += StringResources.GetString(923167892);
		string l = ((StringResources.GetString(923148015) + d) + StringResources.GetString(923147986));
		// The same entity text is written twice; when c is set, the second id is mapped back to
		// the first in b and is returned.
		int m = g.WriteEntity(l, ref i);
		i = (i + j) + StringResources.GetString(923167762);
		k = StringResources.GetString(923148023) + System.Convert.ToString(h);
		i += k;
		i += StringResources.GetString(923167892);
		g.GetWriter().WriteLine(i);

		if (c) {
			int n = g.WriteEntity(l, ref i);
			b.Add(n, m);
			return n;
		}

		return m;
	}

	public static int WriteUnitsRecord(int a, devDept.Geometry.linearUnitsType b, devDept.Geometry.angularUnitsType c, StepExporter d) {
		int e = UnitsReport.WriteUnits(b, c, d);
		string f = string.Empty;
		int i = d.WriteEntity(StringResources.GetString(923147977), ref f);
		string g = StringResources.GetString(923148023) + System.Convert.ToString(a) + StringResources.GetString(923163380);
		f = (f + g) + StringResources.GetString(923167762);
		string h = StringResources.GetString(923148023) + System.Convert.ToString(e);
		f += h;
		f += StringResources.GetString(923167892);
		d.GetWriter().WriteLine(f);
		return i;
	}

	public static int WriteUnitsRecord(System.Collections.Generic.List<int> a, devDept.Geometry.linearUnitsType b, devDept.Geometry.angularUnitsType c, StepExporter d) {
		int e = UnitsReport.WriteUnits(b, c, d);
		string f = string.Empty;
		string g = string.Empty;
		StepValueHelper.AppendIntSequence(a, ref g);
		int i = d.WriteEntity(StringResources.GetString(923147932), ref f);
		f = (f + g) + StringResources.GetString(923167762);
		string h = StringResources.GetString(923148023) + System.Convert.ToString(e);
		f += h;
		f += StringResources.GetString(923167892);
		d.GetWriter().WriteLine(f);
		return i;
	}

	public static int WriteRecordWithRef(System.Collections.Generic.List<int> a, ref int b, devDept.Geometry.linearUnitsType c, devDept.Geometry.angularUnitsType d, StepExporter e) {
		b = UnitsReport.WriteUnits(c, d, e);
		string f = string.Empty;
		int i = e.WriteEntity(StringResources.GetString(923147888), ref f);
		string g = string.Empty;
		StepValueHelper.AppendEntityReferences(a, ref g);
		f = (f + g) + StringResources.GetString(923167762);
		string h = StringResources.GetString(923148023) + System.Convert.ToString(b);
		f += h;
		f += StringResources.GetString(923167892);
		e.GetWriter().WriteLine(f);
		return i;
	}

	public static int WriteUnits(devDept.Geometry.linearUnitsType a, StepExporter b) {
		if (b.GetWriter() == null) {
			return 0;
		}

		if (a != devDept.Geometry.linearUnitsType.Millimeters) {
			return UnitsReport.WriteUnits(a, devDept.Geometry.angularUnitsType.Degrees, b);
		}

		string c;
		int d;
		string e;
		string f;
		string g;
		string h;
		string j = string.Empty;
		int k = b.WriteEntity(StringResources.GetString(923147840), ref j);
		b.GetWriter().WriteLine(j);
		string l = string.Empty;
		int m = b.WriteEntity(StringResources.GetString(923147780), ref l);
		b.GetWriter().WriteLine(l);
		e = string.Empty;
		int n = b.WriteEntity(StringResources.GetString(923147722), ref e);
		c = string.Format(StringResources.GetString(923147685), k);
		e += c;
		b.GetWriter().WriteLine(e);
		g = string.Empty;
		int o = b.WriteEntity(StringResources.GetString(923147633), ref g);
		c = string.Format(StringResources.GetString(923147603), n, m);
		g += c;
		b.GetWriter().WriteLine(g);
		string p = string.Empty;
		int q = b.WriteEntity(StringResources.GetString(923147546), ref p);
		b.GetWriter().WriteLine(p);
		string r = string.Empty;
		d = b.WriteEntity(StringResources.GetString(923147483), ref r);
		b.GetWriter().WriteLine(r);
		f = string.Empty;
		int s = b.WriteEntity(StringResources.GetString(923147423), ref f);
		c = string.Format(StringResources.GetString(923147386), d);
		f += c;
		b.GetWriter().WriteLine(f);
		h = string.Empty;
		int t = b.WriteEntity(StringResources.GetString(923147310), ref h);
		c = string.Format(StringResources.GetString(923147229), s, o, q, d);
		h += c;
		b.GetWriter().WriteLine(h);
		return t;
	}

	public static int WriteUnits(devDept.Geometry.linearUnitsType a, devDept.Geometry.angularUnitsType b, StepExporter c) {
		// With no writer open nothing is written and 0 stands for no entity id.
		if (c.GetWriter() == null) {
			return 0;
		}

		string d;
		int e;
		string f = string.Empty;
		string g = string.Empty;
		string v = string.Empty;
		int i = c.WriteEntity(StringResources.GetString(923147546), ref g);
		c.GetWriter().WriteLine(g);
		int j = c.WriteEntity(StringResources.GetString(923147840), ref f);
		c.GetWriter().WriteLine(f);
		string k;
		int l;
		int m;
		// Only degrees need a conversion-based plane-angle unit; j is then updated to point to it
		// and not to the plain radian unit.
		if (b == devDept.Geometry.angularUnitsType.Degrees) {
			k = string.Empty;
			l = c.WriteEntity(StringResources.GetString(923147780), ref k);
			c.GetWriter().WriteLine(k);
			string w = string.Empty;
			m = c.WriteEntity(StringResources.GetString(923147722), ref w);
			d = string.Format(StringResources.GetString(923147685), j);
			w += d;
			c.GetWriter().WriteLine(w);
			string n = string.Empty;
			j = c.WriteEntity(StringResources.GetString(923147633), ref n);
			d = string.Format(StringResources.GetString(923147603), m, l);
			n += d;
			c.GetWriter().WriteLine(n);
		}

		string h = string.Empty;
		string o;
		int p;
		int q;

		switch(a) {
			case devDept.Geometry.linearUnitsType.Millimeters:
				e = c.WriteEntity(StringResources.GetString(923147483), ref h);
				c.GetWriter().WriteLine(h);
				break;
			case devDept.Geometry.linearUnitsType.Centimeters:
				e = c.WriteEntity(StringResources.GetString(923147130), ref h);
				c.GetWriter().WriteLine(h);
				break;
			case devDept.Geometry.linearUnitsType.Meters:
				e = c.WriteEntity(StringResources.GetString(923147070), ref h);
				c.GetWriter().WriteLine(h);
				break;
			case devDept.Geometry.linearUnitsType.Kilometers:
				e = c.WriteEntity(StringResources.GetString(923147016), ref h);
				c.GetWriter().WriteLine(h);
				break;
			// Imperial units are written as a conversion from a metric base unit; e ends up with
			// the id of the converted unit, not the base.
			case devDept.Geometry.linearUnitsType.Inches:
				e = c.WriteEntity(StringResources.GetString(923147070), ref h);
				c.GetWriter().WriteLine(h);
				o = string.Empty;
				p = c.WriteEntity(StringResources.GetString(923146957), ref o);
				c.GetWriter().WriteLine(o);
				q = c.WriteEntity(StringResources.GetString(923146899), ref v);
				d = string.Format(StringResources.GetString(923146867), e);
				v += d;
				c.GetWriter().WriteLine(v);
				k = string.Empty;
				int el = c.WriteEntity(StringResources.GetString(923147633), ref k);
				d = string.Format(StringResources.GetString(923146815), q, p);
				k += d;
				e = el;
				c.GetWriter().WriteLine(k);
				break;
			case devDept.Geometry.linearUnitsType.Feet:
				e = c.WriteEntity(StringResources.GetString(923147070), ref h);
				c.GetWriter().WriteLine(h);
				o = string.Empty;
				p = c.WriteEntity(StringResources.GetString(923147780), ref o);
				c.GetWriter().WriteLine(o);
				q = c.WriteEntity(StringResources.GetString(923146899), ref v);
				d = string.Format(StringResources.GetString(923146763), e);
				v += d;
				c.GetWriter().WriteLine(v);
				k = string.Empty;
				int em = c.WriteEntity(StringResources.GetString(923147633), ref k);
				d = string.Format(StringResources.GetString(923146727), q, p);
				k += d;
				e = em;
				c.GetWriter().WriteLine(k);
				break;
			case devDept.Geometry.linearUnitsType.Miles:
				e = c.WriteEntity(StringResources.GetString(923147070), ref h);
				c.GetWriter().WriteLine(h);
				o = string.Empty;
				p = c.WriteEntity(StringResources.GetString(923147780), ref o);
				c.GetWriter().WriteLine(o);
				q = c.WriteEntity(StringResources.GetString(923146899), ref v);
				d = string.Format(StringResources.GetString(923146675), e);
				v += d;
				c.GetWriter().WriteLine(v);
				k = string.Empty;
				int en = c.WriteEntity(StringResources.GetString(923147633), ref k);
				d = string.Format(StringResources.GetString(923146638), q, p);
				k += d;
				e = en;
				c.GetWriter().WriteLine(k);
				break;
			// Any other length unit, such as one set by the user, is rejected by throwing.
			default:
				throw (new System.Exception(StringResources.GetString(923146585) + a.ToString()));
		}

		string r = string.Empty;
		int s = c.WriteEntity(StringResources.GetString(923147423), ref r);
		d = string.Format(StringResources.GetString(923146549), e);
		r += d;
		c.GetWriter().WriteLine(r);
		String t = string.Empty;
		int u = c.WriteEntity(StringResources.GetString(923146484), ref t);
		// The last entity links the conversion-based unit (or a plain length unit), the length
		// entity, and the two entities written first; it is returned as the unit set's id.
		d = string.Format(StringResources.GetString(923146404), s, e, i, j);
		t += d;
		c.GetWriter().WriteLine(t);
		return u;
	}

}
