/*
 * Holds what is needed to outline one line of a text, multiline text or dimension entity: the four
 * corners of its frame, the wire attributes, the string and the font. The constructor flattens the
 * 4×3 corner matrix into twelve values, and GetEdges turns those back into the four sides of the
 * closed frame.
 */
using devDept.Eyeshot;
using static devDept.Eyeshot.Environment;

internal sealed class TextGlyphInfo {
	internal TextGlyphInfo() {
	}

	internal TextGlyphInfo(double[,] plane, GfxAttributesWire gfxAttributesWire, AssemblyLeaf assemblyItem, TextStyle style, int lineIndex = 0)
	{
		// Only the row count is checked; columns 0 to 2 of each row are read, so each row needs at
		// least three.
		if (plane.GetLength(0) != 4)
			throw new devDept.Eyeshot.EyeshotException(StringResources.GetString(923207235));
		this.plane = new double[] {
		                          	plane[0, 0], plane[0, 1], plane[0, 2],
		                          	plane[1, 0], plane[1, 1], plane[1, 2],
		                          	plane[2, 0], plane[2, 1], plane[2, 2],
		                          	plane[3, 0], plane[3, 1], plane[3, 2]
		                          };
		this.gfxAttributesWire = gfxAttributesWire;
		setAssemblyLeafItem(assemblyItem);
		this.fontFamilyName = style.FontFamilyName;
		this.fontStyle = style.Style;

		// MultilineText and Dimension give the line at lineIndex; any other entity is cast
		// straight to Text, so an entity of another type throws InvalidCastException.
		devDept.Eyeshot.Entities.MultilineText text = assemblyItem.Entity as devDept.Eyeshot.Entities.MultilineText;
		if (text != null) {
			this.stringText = text.Lines[lineIndex];
		} else {
			devDept.Eyeshot.Entities.Dimension dim = assemblyItem.Entity as devDept.Eyeshot.Entities.Dimension;
			if (dim != null) {
				this.stringText = dim.TextLines[lineIndex];
				// Only a dimension sets this flag; for all other entities IsFlipped gives false.
				this.bboxValueIsNegative = dim.IsValueNegative;
			} else
				this.stringText = ((devDept.Eyeshot.Entities.Text)assemblyItem.Entity).TextString;
		}
	}
	
	/// <summary>
	/// Returns the stored array itself, not a copy, so a caller that writes to it changes the
	/// corners.
	/// </summary>
	public double[] GetTransform() {
		return plane;
	}
	
	public System.Collections.Generic.List<OutputSegment> GetEdges()
	{
		System.Collections.Generic.List<OutputSegment> list = new System.Collections.Generic.List<OutputSegment>();

		// Each segment holds start x, y, z then end x, y, z: corners 0 to 1, 1 to 2, 2 to 3, and 3
		// back to 0 to close the frame.
		list.Add(new OutputSegment { Coefficients = new double[6] {
		                                               	GetTransform()[0], GetTransform()[1], GetTransform()[2],
		                                               	GetTransform()[3], GetTransform()[4], GetTransform()[5]
		                                               } });
		list.Add(new OutputSegment { Coefficients = new double[6] {
		                                               	GetTransform()[3], GetTransform()[4], GetTransform()[5],
		                                               	GetTransform()[6], GetTransform()[7], GetTransform()[8]
		                                               } });
		list.Add(new OutputSegment { Coefficients = new double[6] {
		                                               	GetTransform()[6], GetTransform()[7], GetTransform()[8],
		                                               	GetTransform()[9], GetTransform()[10], GetTransform()[11]
		                                               } });
		list.Add(new OutputSegment { Coefficients = new double[6] {
		                                               	GetTransform()[9], GetTransform()[10], GetTransform()[11],
		                                               	GetTransform()[0], GetTransform()[1], GetTransform()[2]
		                                               } });
		return list;
	}
	
	internal AssemblyLeaf GetOwner() {
		return assemblyLeafItem;
	}
	
	private void setAssemblyLeafItem(AssemblyLeaf assemblyItem) {
		this.assemblyLeafItem = assemblyItem;
	}
	
	public bool IsFlipped() {
		return this.bboxValueIsNegative;
	}
	
	public GfxAttributesWire GetAttributes() {
		return gfxAttributesWire;
	}
	
	public string GetText() {
		return this.stringText;
	}
	
	public string GetFontFamily() {
		return this.fontFamilyName;
	}
	
	public fontStyle GetFontStyle() {
		return this.fontStyle;
	}
	
	#region OBJECTS
	/// <summary>
	/// Corner j takes entries 3j to 3j + 2, in x, y, z order.
	/// </summary>
	private readonly double[] plane;
	private AssemblyLeaf assemblyLeafItem;
	private readonly bool bboxValueIsNegative = false;
	private readonly GfxAttributesWire gfxAttributesWire;
	private readonly string stringText;
	private readonly string fontFamilyName;
	private readonly fontStyle fontStyle;
	#endregion
}
