/*
 * Adds export, text dumping, face selection and edge bookkeeping to the mesh entity. Vertices,
 * Normals, TextureCoords and Triangles feed several outputs: a flat per-triangle coordinate table,
 * the scene serializer, an OBJ writer whose face-line layout depends on MeshNature, and a triangle
 * writer that picks one normal per triangle. The OBJ writer shares running vertex, texture and
 * normal counters with its caller, so meshes written one after another into the same file index
 * past the entries written before them. Face selection goes through SelectionInfoSubItems, and a
 * permanent clear puts SelectionMode back to whole-entity selection. Small nested types hold edge
 * records, their sort orders, boundary points and the triangle lists of faces.
 */
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;

namespace devDept.Eyeshot.Entities;

/// <summary>
/// Represents a mesh entity.
/// </summary>
public partial class Mesh : Entity, IFace, ICloneable, IFaceSelectable, ISelectableSubItems
{
	/// <summary>
	/// Internal method
	/// </summary>
	/// <param name="zoomFitMultiplier"></param>
	/// <param name="maxWorkingArea"></param>
	/// <param name="blocks"></param>
	/// <returns></returns>
	internal override double[,] BuildTriangleCoordinates(double zoomFitMultiplier, double maxWorkingArea, BlockKeyedCollection blocks)
	{
		// Each row is one triangle: corner V1, then V2, then V3, each as X, Y, Z, so columns 0-2,
		// 3-5 and 6-8 hold the three corners.
		double[,] array = new double[Triangles.Length, 9];
		for (int i = 0; i < Triangles.Length; i++)
		{
			IndexTriangle indexTriangle = Triangles[i];
			array[i, 0] = Vertices[indexTriangle.V1].X;
			array[i, 1] = Vertices[indexTriangle.V1].Y;
			array[i, 2] = Vertices[indexTriangle.V1].Z;
			array[i, 3] = Vertices[indexTriangle.V2].X;
			array[i, 4] = Vertices[indexTriangle.V2].Y;
			array[i, 5] = Vertices[indexTriangle.V2].Z;
			array[i, 6] = Vertices[indexTriangle.V3].X;
			array[i, 7] = Vertices[indexTriangle.V3].Y;
			array[i, 8] = Vertices[indexTriangle.V3].Z;
		}
		return array;
	}

	/// <summary>
	/// Gets the tessellated form of the entity.
	/// </summary>
	/// <returns></returns>
	public virtual Mesh[] GetTessellation()
	{
		// A mesh is already in tessellated form, so the result is a one-element array holding this
		// same instance; changing the returned mesh changes this entity.
		return new Mesh[1] { this };
	}

	/// <summary>
	/// Internal method
	/// </summary>
	/// <param name="actual"></param>
	internal override void SerializeGeometry(ExportTraversalParams actual)
	{
		// The raw arrays go to the scene writer in a single call, passed as they are.
		SceneTextWriter.WriteFlatMesh(actual, Vertices, Normals, Triangles, TextureCoords);
	}

	/// <summary>
	/// Internal method
	/// </summary>
	/// <param name="objGroupsCounter"></param>
	/// <param name="objFileSw"></param>
	/// <param name="objCounter"></param>
	/// <param name="textureCoordCounter"></param>
	/// <param name="normalsCounter"></param>
	/// <param name="mtlFileSw"></param>
	/// <param name="layers"></param>
	/// <param name="materialName"></param>
	/// <param name="materials"></param>
	/// <param name="actualDzToMapTexCoordinate"></param>
	/// <param name="maxWorkingArea"></param>
	/// <param name="blocks"></param>
	/// <param name="linearUnits"></param>
	internal override void ExportObj(ref int objGroupsCounter, TextWriter objFileSw, ref int objCounter, ref int textureCoordCounter, ref int normalsCounter, TextWriter mtlFileSw, LayerKeyedCollection layers, string materialName, MaterialKeyedCollection materials, double actualDzToMapTexCoordinate, double maxWorkingArea, BlockKeyedCollection blocks, linearUnitsType linearUnits)
	{
		// A mesh without vertices writes nothing, not even a material reference, and leaves every
		// counter untouched.
		if (Vertices == null || Vertices.Length == 0)
		{
			return;
		}
		// The generic material reference is written unless the mesh is a rich nature with texture
		// coordinates (which names its own material later) or ColorPlain, ColorSmooth or
		// MulticolorSmooth (which write their own color lines). For example, RichPlain with null
		// TextureCoords and MulticolorPlain both get this line.
		if (MeshNature != natureType.RichPlain && MeshNature != natureType.RichSmooth || TextureCoords == null)
		{
			if (MeshNature != natureType.ColorPlain && MeshNature != natureType.ColorSmooth && MeshNature != natureType.MulticolorSmooth)
			{
				WriteUsemtl(objGroupsCounter, objFileSw, mtlFileSw, layers);
			}
		}
		// Whether vertex colors are appended is decided from the first vertex alone; the cast
		// inside the loop then requires every vertex to be a PointRGB.
		bool hasColors = Vertices[0] is PointRGB;
		Point3D[] vertices = Vertices;
		foreach (Point3D point3D in vertices)
		{
			// Numbers are formatted with the invariant culture, so the decimal separator does not
			// depend on the machine's locale.
			string value = StringResources.GetString(923198080) + point3D.X.ToString(StringResources.GetString(923161942), CultureInfo.InvariantCulture.NumberFormat) + StringResources.GetString(923160859) + point3D.Y.ToString(StringResources.GetString(923161942), CultureInfo.InvariantCulture.NumberFormat) + StringResources.GetString(923160859) + point3D.Z.ToString(StringResources.GetString(923161942), CultureInfo.InvariantCulture.NumberFormat);
			if (hasColors)
			{
				PointRGB pointRGB = (PointRGB)point3D;
				// Byte channels are scaled into 0..1, for example R = 255 gives 1 and R = 51 gives
				// 0.2.
				double red = pointRGB.R / 255f;
				double green = pointRGB.G / 255f;
				double blue = pointRGB.B / 255f;
				value = value + StringResources.GetString(923160859) + red.ToString(StringResources.GetString(923161942), CultureInfo.InvariantCulture.NumberFormat) + StringResources.GetString(923160859) + green.ToString(StringResources.GetString(923161942), CultureInfo.InvariantCulture.NumberFormat) + StringResources.GetString(923160859) + blue.ToString(StringResources.GetString(923161942), CultureInfo.InvariantCulture.NumberFormat);
			}
			objFileSw.WriteLine(value);
		}
		// Normals and texture coordinates are written in array order, so the file index of entry k
		// is k plus the running counter plus one.
		if (Normals != null)
		{
			Vector3D[] normals = Normals;
			foreach (Vector3D vector3D in normals)
			{
				objFileSw.WriteLine(StringResources.GetString(923186090) + vector3D.X.ToString(StringResources.GetString(923161942), CultureInfo.InvariantCulture.NumberFormat) + StringResources.GetString(923160859) + vector3D.Y.ToString(StringResources.GetString(923161942), CultureInfo.InvariantCulture.NumberFormat) + StringResources.GetString(923160859) + vector3D.Z.ToString(StringResources.GetString(923161942), CultureInfo.InvariantCulture.NumberFormat));
			}
		}
		if (TextureCoords != null)
		{
			PointF[] textureCoords = TextureCoords;
			foreach (PointF pointF in textureCoords)
			{
				objFileSw.WriteLine(StringResources.GetString(923181930) + pointF.X.ToString(StringResources.GetString(923161942), CultureInfo.InvariantCulture.NumberFormat) + StringResources.GetString(923160859) + pointF.Y.ToString(StringResources.GetString(923161942), CultureInfo.InvariantCulture.NumberFormat));
			}
		}
		// Face lines take their layout from the nature. Vertex indices are always offset by
		// objCounter + 1 because file indices are 1-based and count across all meshes already
		// written: V1 = 0 with objCounter = 120 is written as 121.
		switch (MeshNature)
		{
		case natureType.ColorPlain:
		{
			// writtenColors keeps each color's material from being written twice per mesh, and
			// currentColor keeps a run of same-colored triangles from repeating the switch line; a
			// color that comes back after another gets a new switch line but no second material.
			List<Color> writtenColors = new List<Color>();
			Color currentColor = Color.Empty;
			for (int triangleIndex = 0; triangleIndex < Triangles.Length; triangleIndex++)
			{
				// Every triangle must be a ColorTriangle; the normal index used for all three
				// corners is the triangle's own index, one normal per triangle.
				ColorTriangle colorTriangle = (ColorTriangle)Triangles[triangleIndex];
				Color color = Color.FromArgb(colorTriangle.R, colorTriangle.G, colorTriangle.B);
				if (color != currentColor)
				{
					if (!writtenColors.Contains(color))
					{
						// The material name is built from objGroupsCounter and the color's name,
						// the same text the switch line below refers to.
						new Material(string.Empty, color).WriteObj(StringResources.GetString(923181920) + objGroupsCounter + StringResources.GetString(923181906) + color.Name, mtlFileSw, null);
						writtenColors.Add(color);
					}
					objFileSw.WriteLine(StringResources.GetString(923181889) + objGroupsCounter + StringResources.GetString(923181906) + color.Name);
					currentColor = color;
				}
				objFileSw.WriteLine(StringResources.GetString(923198071) + (colorTriangle.V1 + objCounter + 1) + StringResources.GetString(923186080) + (triangleIndex + normalsCounter + 1) + StringResources.GetString(923160859) + (colorTriangle.V2 + objCounter + 1) + StringResources.GetString(923186080) + (triangleIndex + normalsCounter + 1) + StringResources.GetString(923160859) + (colorTriangle.V3 + objCounter + 1) + StringResources.GetString(923186080) + (triangleIndex + normalsCounter + 1));
			}
			break;
		}
		case natureType.Plain:
		case natureType.MulticolorPlain:
		{
			// Plain layouts pair each corner with the triangle's single normal, at index i4 +
			// normalsCounter + 1.
			for (int i4 = 0; i4 < Triangles.Length; i4++)
			{
				IndexTriangle indexTriangle2 = Triangles[i4];
				objFileSw.WriteLine(StringResources.GetString(923198071) + (indexTriangle2.V1 + objCounter + 1) + StringResources.GetString(923186080) + (i4 + normalsCounter + 1) + StringResources.GetString(923160859) + (indexTriangle2.V2 + objCounter + 1) + StringResources.GetString(923186080) + (i4 + normalsCounter + 1) + StringResources.GetString(923160859) + (indexTriangle2.V3 + objCounter + 1) + StringResources.GetString(923186080) + (i4 + normalsCounter + 1));
			}
			break;
		}
		case natureType.ColorSmooth:
		{
			// Same color grouping as ColorPlain, but the normal indices come from each corner's
			// N1, N2 and N3 instead of the triangle index.
			List<Color> writtenColors = new List<Color>();
			Color currentColor = Color.Empty;
			for (int j = 0; j < Triangles.Length; j++)
			{
				ColorSmoothTriangle colorSmoothTriangle = (ColorSmoothTriangle)Triangles[j];
				Color color2 = Color.FromArgb(colorSmoothTriangle.R, colorSmoothTriangle.G, colorSmoothTriangle.B);
				if (color2 != currentColor)
				{
					if (!writtenColors.Contains(color2))
					{
						new Material(string.Empty, color2).WriteObj(StringResources.GetString(923181920) + objGroupsCounter + StringResources.GetString(923181906) + color2.Name, mtlFileSw, null);
						writtenColors.Add(color2);
					}
					objFileSw.WriteLine(StringResources.GetString(923181889) + objGroupsCounter + StringResources.GetString(923181906) + color2.Name);
					currentColor = color2;
				}
				objFileSw.WriteLine(StringResources.GetString(923198071) + (colorSmoothTriangle.V1 + objCounter + 1) + StringResources.GetString(923186080) + (colorSmoothTriangle.N1 + normalsCounter + 1) + StringResources.GetString(923160859) + (colorSmoothTriangle.V2 + objCounter + 1) + StringResources.GetString(923186080) + (colorSmoothTriangle.N2 + normalsCounter + 1) + StringResources.GetString(923160859) + (colorSmoothTriangle.V3 + objCounter + 1) + StringResources.GetString(923186080) + (colorSmoothTriangle.N3 + normalsCounter + 1));
			}
			break;
		}
		case natureType.Smooth:
		case natureType.MulticolorSmooth:
		{
			// The cast requires each triangle to be a SmoothTriangle so that per-corner normal
			// indices exist.
			IndexTriangle[] triangles = Triangles;
			foreach (IndexTriangle indexTriangle3 in triangles)
			{
				SmoothTriangle smoothTriangle = (SmoothTriangle)indexTriangle3;
				objFileSw.WriteLine(StringResources.GetString(923198071) + (smoothTriangle.V1 + objCounter + 1) + StringResources.GetString(923186080) + (smoothTriangle.N1 + normalsCounter + 1) + StringResources.GetString(923160859) + (smoothTriangle.V2 + objCounter + 1) + StringResources.GetString(923186080) + (smoothTriangle.N2 + normalsCounter + 1) + StringResources.GetString(923160859) + (smoothTriangle.V3 + objCounter + 1) + StringResources.GetString(923186080) + (smoothTriangle.N3 + normalsCounter + 1));
			}
			break;
		}
		case natureType.RichPlain:
			// Texture indices are used only when TextureCoords exist, and they are offset by
			// textureCoordCounter the way vertex indices are offset by objCounter.
			if (TextureCoords != null)
			{
				// The mesh's own material is named before its faces, since the generic material
				// line above was skipped for textured rich meshes.
				WriteUsemtl(MaterialName, objFileSw);
				for (int l = 0; l < Triangles.Length; l++)
				{
					RichTriangle richTriangle = (RichTriangle)Triangles[l];
					objFileSw.WriteLine(StringResources.GetString(923198071) + (richTriangle.V1 + objCounter + 1) + StringResources.GetString(923149633) + (richTriangle.T1 + textureCoordCounter + 1) + StringResources.GetString(923149633) + (l + normalsCounter + 1) + StringResources.GetString(923160859) + (richTriangle.V2 + objCounter + 1) + StringResources.GetString(923149633) + (richTriangle.T2 + textureCoordCounter + 1) + StringResources.GetString(923149633) + (l + normalsCounter + 1) + StringResources.GetString(923160859) + (richTriangle.V3 + objCounter + 1) + StringResources.GetString(923149633) + (richTriangle.T3 + textureCoordCounter + 1) + StringResources.GetString(923149633) + (l + normalsCounter + 1));
				}
			}
			else
			{
				// Without texture coordinates a RichPlain mesh falls back to the plain layout,
				// with one normal per triangle.
				for (int k = 0; k < Triangles.Length; k++)
				{
					IndexTriangle indexTriangle = Triangles[k];
					objFileSw.WriteLine(StringResources.GetString(923198071) + (indexTriangle.V1 + objCounter + 1) + StringResources.GetString(923186080) + (k + normalsCounter + 1) + StringResources.GetString(923160859) + (indexTriangle.V2 + objCounter + 1) + StringResources.GetString(923186080) + (k + normalsCounter + 1) + StringResources.GetString(923160859) + (indexTriangle.V3 + objCounter + 1) + StringResources.GetString(923186080) + (k + normalsCounter + 1));
				}
			}
			break;
		case natureType.RichSmooth:
			if (TextureCoords != null)
			{
				// Each corner writes vertex, texture and normal indices, each with its own counter
				// offset.
				WriteUsemtl(MaterialName, objFileSw);
				for (int n = 0; n < Triangles.Length; n++)
				{
					RichSmoothTriangle richSmoothTriangle = (RichSmoothTriangle)Triangles[n];
					objFileSw.WriteLine(StringResources.GetString(923198071) + (richSmoothTriangle.V1 + objCounter + 1) + StringResources.GetString(923149633) + (richSmoothTriangle.T1 + textureCoordCounter + 1) + StringResources.GetString(923149633) + (richSmoothTriangle.N1 + normalsCounter + 1) + StringResources.GetString(923160859) + (richSmoothTriangle.V2 + objCounter + 1) + StringResources.GetString(923149633) + (richSmoothTriangle.T2 + textureCoordCounter + 1) + StringResources.GetString(923149633) + (richSmoothTriangle.N2 + normalsCounter + 1) + StringResources.GetString(923160859) + (richSmoothTriangle.V3 + objCounter + 1) + StringResources.GetString(923149633) + (richSmoothTriangle.T3 + textureCoordCounter + 1) + StringResources.GetString(923149633) + (richSmoothTriangle.N3 + normalsCounter + 1));
				}
			}
			else
			{
				// Without texture coordinates the triangles are read as SmoothTriangle for their
				// per-corner normal indices.
				IndexTriangle[] triangles = Triangles;
				foreach (IndexTriangle indexTriangle4 in triangles)
				{
					SmoothTriangle smoothTriangle2 = (SmoothTriangle)indexTriangle4;
					objFileSw.WriteLine(StringResources.GetString(923198071) + (smoothTriangle2.V1 + objCounter + 1) + StringResources.GetString(923186080) + (smoothTriangle2.N1 + normalsCounter + 1) + StringResources.GetString(923160859) + (smoothTriangle2.V2 + objCounter + 1) + StringResources.GetString(923186080) + (smoothTriangle2.N2 + normalsCounter + 1) + StringResources.GetString(923160859) + (smoothTriangle2.V3 + objCounter + 1) + StringResources.GetString(923186080) + (smoothTriangle2.N3 + normalsCounter + 1));
				}
			}
			break;
		}
		// Counters move only after all lines are written and by the full array lengths, so the
		// next mesh's indices begin after this mesh's entries; a null array leaves its counter
		// unchanged.
		objCounter += Vertices.Length;
		if (TextureCoords != null)
		{
			textureCoordCounter += TextureCoords.Length;
		}
		if (Normals != null)
		{
			normalsCounter += Normals.Length;
		}
	}

	internal override void WriteTriangles(TextWriter output, int level, double zoomFitMultiplier, double maxWorkingArea, BlockKeyedCollection blocks)
	{
		// All triangles go between the begin and end block calls, each with the one normal chosen
		// below.
		BeginTriangleBlock(output, level);
		for (int i = 0; i < Triangles.Length; i++)
		{
			IndexTriangle indexTriangle = Triangles[i];
			Vector3D vector3D;
			switch (MeshNature)
			{
			case natureType.Plain:
			case natureType.ColorPlain:
			case natureType.MulticolorPlain:
			case natureType.RichPlain:
				// Plain natures store one normal per triangle, read by triangle index. Smooth
				// natures store their normals per corner, so a face normal is computed from the
				// three vertices.
				vector3D = Normals[i];
				break;
			default:
				vector3D = new Vector3D(Vertices[indexTriangle.V1], Vertices[indexTriangle.V2], Vertices[indexTriangle.V3]);
				break;
			}
			WriteTriangle(Vertices[indexTriangle.V1], Vertices[indexTriangle.V2], Vertices[indexTriangle.V3], vector3D, output);
		}
		EndTriangleBlock(output);
	}

	internal override SilhoWireData PreProcessSilhouettes(PreProcessSilhouettesParams sharedParams)
	{
		// A lightweight mesh yields null and so adds no silhouette data; otherwise the vertex,
		// triangle and edge arrays and the closed flag are handed over.
		if (!LightWeight)
		{
			return HiddenLinesView.CreateSilhoWireData(this, sharedParams.Parents, Vertices, Triangles, Edges, IsClosed, 0d);
		}
		return null;
	}

	/// <summary>
	/// Returns a string that describes in detail the actual instance.
	/// </summary>
	/// <param name="linearUnits">Linear measurement unit the two parameters area and volume refers to</param>
	/// <param name="massUnits">Mass measurement unit the parameter mass refers to</param>
	/// <param name="layers"></param>
	/// <param name="materials"></param>
	/// <param name="blocks"></param>
	/// <returns></returns>
	public override string Dump(linearUnitsType linearUnits = linearUnitsType.Unitless, massUnitsType massUnits = massUnitsType.Unitless, LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
	{
		// The base dump gets the materials but no layers or blocks; mesh lines follow for nature,
		// closed flag, edge style, normal averaging, triangle count, edge line count (0 when there
		// are none) and angle threshold.
		StringBuilder stringBuilder = new StringBuilder(base.Dump(linearUnits, massUnits, null, materials, null));
		stringBuilder.AppendLine(StringResources.GetString(923181868) + nature);
		StringBuilder stringBuilder2 = stringBuilder;
		string value = StringResources.GetString(923175583);
		bool isClosed = IsClosed;
		stringBuilder2.AppendLine(value + isClosed);
		stringBuilder.AppendLine(StringResources.GetString(923181847) + edgeStyle);
		StringBuilder stringBuilder3 = stringBuilder;
		string value2 = StringResources.GetString(923181828);
		normalAveragingType normalAveragingMode = NormalAveragingMode;
		stringBuilder3.AppendLine(value2 + normalAveragingMode);
		StringBuilder stringBuilder4 = stringBuilder;
		string value3 = StringResources.GetString(923181797);
		int num = TriangleIndices.Length;
		stringBuilder4.AppendLine(value3 + num);
		StringBuilder stringBuilder5 = stringBuilder;
		string value4 = StringResources.GetString(923181769);
		num = ((edgeLines != null) ? edgeLines.Length : 0);
		stringBuilder5.AppendLine(value4 + num);
		stringBuilder.AppendLine(StringResources.GetString(923181745) + AngleThreshold);
		// The texture coordinate count appears only when texture coordinates exist.
		if (textureCoords != null)
		{
			StringBuilder stringBuilder6 = stringBuilder;
			string value5 = StringResources.GetString(923181721);
			num = textureCoords.Length;
			stringBuilder6.AppendLine(value5 + num);
		}
		Point3D areaCenter;
		Point3D volumeCenter;
		double convertedDensity;
		// Area and volume are computed with their centers, and mass uses the material resolved
		// from the materials and layers; the density converted to the requested units comes back
		// through convertedDensity and is dumped too.
		return Brep.AddDumpItems(stringBuilder, GetArea(out areaCenter), areaCenter, GetVolume(out volumeCenter), volumeCenter, GetMass(GetMaterial(materials, layers, null), linearUnits, massUnits, out convertedDensity), convertedDensity, linearUnits, massUnits, materials, layers).ToString();
	}

	/// <summary>
	/// Calculates the mass of the actual instance given density of its material.
	/// </summary>
	/// <param name="material"></param>
	/// <param name="linearUnits">Linear measurement unit the parameter volume refers to</param>
	/// <param name="massUnits">Mass measurement unit</param>
	/// <param name="convertedDensity"></param>
	/// <returns></returns>
	public double GetMass(Material material, linearUnitsType linearUnits, massUnitsType massUnits, out double convertedDensity)
	{
		Point3D zeroCenter;
		// Only the volume feeds the mass, and its center point is dropped; the entity's
		// MaterialName is passed along with the material.
		return UtilityEx.ComputeMass(material, MaterialName, massUnits, linearUnits, GetVolume(out zeroCenter), out convertedDensity);
	}

	/// <summary>
	/// Gives the exported element the colour (red, green and blue from 0 to 1) and adds it to the
	/// elements of the entity's layer; a layer not in the dictionary gets nothing.
	/// </summary>
	private void AssignColors(Element2 element, Color color, Dictionary<string, List<Element2>> elementsByLayer)
	{
		element.Coordinates = new double[3] { color.R / 255.0, color.G / 255.0, color.B / 255.0 };
		if (elementsByLayer.TryGetValue(LayerName, out List<Element2> elements))
		{
			elements.Add(element);
		}
	}

	/// <summary>
	/// Entity means no sub-item selection is active; SelectedInternal reports true for any other
	/// mode.
	/// </summary>
	private selectionFilterType _selectionMode = selectionFilterType.Entity;

	/// <summary>
	/// Gets or sets selection method.
	/// </summary>
	public selectionFilterType SelectionMode
	{
		get
		{
			return _selectionMode;
		}
		set
		{
			_selectionMode = value;
		}
	}

	/// <summary>
	/// Internal method
	/// </summary>
	/// <returns></returns>
	protected internal override bool SelectedInternal()
	{
		return SelectionMode != selectionFilterType.Entity;
	}

	/// <summary>
	/// Internal method
	/// </summary>
	/// <param name="unselect"></param>
	internal override void ClearSelectionFaces(selectionStatusType unselect)
	{
		// After the sub-item flags are reset, a permanent clear also returns SelectionMode to
		// Entity; a temporary clear leaves the mode as it is.
		SelectionInfoSubItems.ResetSelection(unselect, this, FacesSelectionInfo);
		if (unselect == selectionStatusType.Permanent)
		{
			SelectionMode = selectionFilterType.Entity;
		}
	}

	/// <summary>
	/// Sets this face temporary or permanent selection state.
	/// </summary>
	[Obsolete("Use SetFaceSelection()")]
	public void SelectFace(int faceIndex, bool selectionState, Stack<BlockReference> parents = null)
	{
		SelectionInfoSubItems.SetSubItemSelected<FaceElement>(selectionFilterType.Face, faceIndex, selectionState, this, Faces, FacesSelectionInfo, parents);
	}

	/// <summary>
	/// Internal method
	/// </summary>
	/// <param name="parents"></param>
	/// <param name="unselect"></param>
	/// <returns></returns>
	internal override List<SelectedSubItem> ClearSelectionFaces(Stack<BlockReference> parents, selectionStatusType unselect)
	{
		// A null Faces collection is treated as zero faces.
		return GetSelectedFaceItems(parents, this, FacesSelectionInfo, unselect, (Faces != null) ? Faces.Count : 0);
	}

	internal static List<SelectedSubItem> GetSelectedFaceItems(Stack<BlockReference> parents, ISelectableItem item, List<SelectionInfoSubItems> selectionInfo, selectionStatusType status, int count)
	{
		List<SelectedSubItem> list = new List<SelectedSubItem>();
		SelectionInfoSubItems selectionInfoSubItems = Eyeshot.SelectionInfoItemBase.FindInstanceOrCreate<SelectionInfoSubItems>(parents, item, null, selectionInfo, count, null);
		// A missing record, or one with no sub-items, gives an empty list.
		if (selectionInfoSubItems == null || selectionInfoSubItems.SubItems == null || selectionInfoSubItems.SubItems.Length == 0)
		{
			return list;
		}
		for (int i = 0; i < selectionInfoSubItems.SubItems.Length; i++)
		{
			// Each sub-item carrying the status flag becomes a SelectedFace with its index, and
			// the flag is cleared on every sub-item whether or not it was set, so a second call
			// with the same status returns nothing.
			if (selectionInfoSubItems.SubItems[i].IsFlagSet(status))
			{
				list.Add(new SelectedFace(parents, item, i));
			}
			selectionInfoSubItems.SubItems[i].UnsetFlag(status);
		}
		return list;
	}

	/// <summary>
	/// Edges are keyed by an ordered vertex pair. The pair (v1, v2) is tried first; if it is absent
	/// the reversed pair is read and isForward becomes false, so callers must make sure one of the
	/// two directions is present.
	/// </summary>
	private static int FindEdgeIndex(int v1, int v2, out bool isForward, ref EdgeIndexMap map)
	{
		isForward = true;
		if (!map.edgeIndices.TryGetValue(new ValueTuple<int, int>(v1, v2), out var value))
		{
			value = map.edgeIndices[new ValueTuple<int, int>(v2, v1)];
			isForward = false;
		}
		return value;
	}

	internal sealed class EdgeRecord
	{
		public SharedEdge Edge;

		public int Index;

		public bool IsFlipped;

		internal Point3D Point;

		public EdgeKind Kind;

		/// <summary>
		/// The parameterless form starts with a fresh SharedEdge, so GetEdgeV2 and SetEdgeV2 have
		/// an edge to work on.
		/// </summary>
		internal EdgeRecord()
		{
			Edge = new SharedEdge();
		}

		internal EdgeRecord(int index, Point3D point, EdgeKind kind, SharedEdge edge)
		{
			Index = index;
			Point = point;
			Edge = edge;
			Kind = kind;
		}

		public void SetEdgeV2(int v2)
		{
			Edge.V2 = v2;
		}

		public int GetEdgeV2()
		{
			return Edge.V2;
		}

		/// <summary>
		/// A record whose Kind is still the enum's default value counts as having no owner.
		/// </summary>
		public bool HasNoOwner()
		{
			return Kind == default(EdgeKind);
		}

		public override string ToString()
		{
			return string.Format(StringResources.GetString(923182848), Index, GetEdgeV2(), IsFlipped);
		}
	}

	/// <summary>
	/// Pairs an index with a byte flag, which is 0 when the one-argument constructor is used.
	/// </summary>
	private struct IndexFlagPair
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal int Index;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal byte Flag;

		internal IndexFlagPair(int index)
		{
			Index = index;
			Flag = 0;
		}

		internal IndexFlagPair(int index, byte flag)
		{
			Index = index;
			Flag = flag;
		}
	}

	/// <summary>
	/// Orders records by Index alone, so records with equal Index compare as equal and their
	/// relative order after a sort is not fixed.
	/// </summary>
	internal sealed class EdgeIndexComparer : IComparer<EdgeRecord>
	{
		public int Compare(EdgeRecord x, EdgeRecord y)
		{
			if (x.Index < y.Index)
			{
				return -1;
			}
			if (x.Index > y.Index)
			{
				return 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Two boundary points are equal when their points are equal; the Edge takes no part, so points
	/// at the same position on different edges compare equal.
	/// </summary>
	private sealed class BoundaryPoint : ICloneable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Point3D Point;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public SharedEdge Edge;

		public BoundaryPoint(Point3D point, SharedEdge edge)
		{
			Point = point;
			Edge = edge;
		}

		public bool IsSamePoint(BoundaryPoint other)
		{
			return Point == other.Point;
		}

		public object Clone()
		{
			// The clone gets its own copy of the point but shares the same Edge.
			return new BoundaryPoint((Point3D)Point.Clone(), Edge);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is BoundaryPoint other))
			{
				return false;
			}
			return IsSamePoint(other);
		}

		public static bool operator ==(BoundaryPoint left, BoundaryPoint right)
		{
			// Both operators go through object.Equals, so two nulls are equal and null never
			// equals an instance.
			return object.Equals(left, right);
		}

		public static bool operator !=(BoundaryPoint left, BoundaryPoint right)
		{
			return !object.Equals(left, right);
		}
	}

	internal class EdgeData2
	{
		public double Weight;

		public IndexLine[] Lines;

		public int Index;

		/// <summary>Hatch pattern type the displaced edges are drawn with.</summary>
		public int Mode;
	}

	/// <summary>
	/// Orders by Index, then by the edge's V2: (3, V2 = 7) sorts before (3, V2 = 9), which sorts
	/// before (4, V2 = 0).
	/// </summary>
	internal sealed class EdgeIndexAndV2Comparer : IComparer<EdgeRecord>
	{
		public int Compare(EdgeRecord x, EdgeRecord y)
		{
			if (x.Index < y.Index)
			{
				return -1;
			}
			if (x.Index > y.Index)
			{
				return 1;
			}
			if (x.GetEdgeV2() < y.GetEdgeV2())
			{
				return -1;
			}
			if (x.GetEdgeV2() > y.GetEdgeV2())
			{
				return 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Collection of mesh faces.
	/// </summary>
	public class FaceCollection : EyeshotDisposableCollection<FaceElement>
	{
		/// <summary>
		/// Clears the collection when none of the faces is selected.
		/// </summary>
		/// <param name="selectedFaces"></param>
		public void ClearIfNotSelected(List<SelectionInfoSubItems> selectedFaces)
		{
			if (!SelectionInfoSubItems.IsAnySelected(selectedFaces))
			{
				Clear();
			}
		}
	}

	/// <summary>
	/// A face of the mesh, defined by a list of triangle indices.
	/// </summary>
	public partial class FaceElement : IDisposable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<int> faceTriangles;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal EntityGraphicsData graphicsData;

		/// <summary>
		/// Creates a face from the given triangle indices.
		/// </summary>
		/// <param name="triangles"></param>
		public FaceElement(List<int> triangles)
		{
			Triangles = triangles;
		}
	}
}
