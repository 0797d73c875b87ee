/*
 * Places a profile through a coordinate frame and two offsets. A record built from text goes
 * through Unparsed, Parsed and Resolved steps: the body loses its bracket markers and is split
 * into a frame id and two numbers, then the frame is looked up by id, and only a found frame makes
 * the record active. The direct constructor builds the frame from values instead. WriteSummary
 * emits the frame first to get its index, then writes a labeled line with that index and both
 * offsets.
 */
#pragma warning disable 0162, 1522, 612, 618, 660, 661, 1591, 169
using System;
using System.Collections;
using devDept.Geometry;

internal sealed class ProfilePlacement : CachedNode {
	
	public MatrixRecord Frame;
	
	public double OffsetU;
	
	public double OffsetV;
	
	private string label;
	
	private int frameIndex;
	internal ProfilePlacement (int a, string b, string c, Hashtable d) : base(a, b, c, d){
		Prefix = null;
		Frame = null;
		frameIndex=-1;
		OffsetU=0;
		OffsetV=0;
		Resolve();
	}
	
	internal ProfilePlacement (double[] origin, double[] line_v, double[] face_v, double start, double end){
		double[] cross = new double[3];
		// The cross product line × face becomes the frame's second argument. Example: line (1,0,0)
		// and face (0,1,0) give (0,0,1).
		cross[0] = line_v[1] * face_v[2] - line_v[2] * face_v[1];
		cross[1] = line_v[2] * face_v[0] - line_v[0] * face_v[2];
		cross[2] = line_v[0] * face_v[1] - line_v[1] * face_v[0];
		Frame = new MatrixRecord(origin, cross, line_v);
		OffsetU = start;
		OffsetV = end;
	}
	
	public string GetLabel() {
		return label;
	}
	
	public void SetLabel(string value) {
		label = value;
	}
	
	internal override void Resolve(){
		IsActive=false;
		string txt;
		int i;
		string strNum,strAux;
		switch(Kind) {
		case ParseState2.Unparsed:
		txt = Body;
		i = txt.IndexOf(StringTable.plg(-908939393));
		// Removes the first character while an open marker remains anywhere, which drops
		// everything up to and including the last open marker. Example: "AB[x" becomes "x".
		while (i>-1)
		{
			txt=txt.Remove(0,1);
			i = txt.IndexOf(StringTable.plg(-908939393));
		}
		i = txt.IndexOf(StringTable.plg(-908939401));
		// Close markers are removed wherever they occur.
		while (i>-1)
		{
			txt=txt.Remove(i,1);
			i = txt.IndexOf(StringTable.plg(-908939401));
		}
		strAux = string.Empty;
		ArgumentText.SplitFirstField(ref txt,ref strAux);
		strAux = strAux.Trim();
		// The frame field loses its first character before parsing; text that is not an integer
		// sets the index to -1, and FindById then receives -1.
		strAux = strAux.Remove(0,1);
		int tmp_int1;
		if (int.TryParse(strAux, out tmp_int1)) {
			frameIndex = tmp_int1;
		}else{
			frameIndex= -1;
		}
		strNum = string.Empty;
		ArgumentText.SplitFirstField(ref txt,ref strNum);
		strNum = strNum.Trim();
		OffsetU = Utility.DoubleParse (strNum);
		ArgumentText.SplitFirstField(ref txt,ref strNum);
		strNum = strNum.Trim();
		OffsetV = Utility.DoubleParse (strNum);
		IsActive = false;
		Kind = ParseState2.Parsed;
		break;
		case ParseState2.Parsed:
		// A missing frame leaves the record in Parsed and inactive, so a later Resolve tries the
		// lookup again.
		Frame = FindById(frameIndex, Registry) as MatrixRecord;
		if(Frame != null) {
			IsActive = true;
			Kind = ParseState2.Resolved;
		}
		break;
		case ParseState2.Resolved:
		{
		IsActive = true;
		}
		break;
		}
	}
	internal int WriteSummary (){
		int ind;
		int retCode;
		string dataStr,tmpStr;
		// Frame must already be resolved. The number Emit returns is written as the reference on
		// this line.
		ind = Frame.Emit();
		dataStr = string.Empty;
		retCode = GeometryExporter.WriteLabel (StringTable.plg(-908857685), ref dataStr);
		// Invariant culture keeps the decimal separator fixed whatever the machine's locale.
		tmpStr = string.Format (StringTable.plg(-908858916), ind, OffsetU.ToString(StringTable.plg(-908942919), System.Globalization.CultureInfo.InvariantCulture.NumberFormat), OffsetV.ToString(StringTable.plg(-908942919), System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
		dataStr+=tmpStr;
		GeometryExporter.GetWriter().WriteLine(dataStr);
		return retCode;
	}
}
