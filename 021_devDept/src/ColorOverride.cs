/*
 * Reads colour overrides and mesh, render and integer-map data that other elements and readers
 * consume. ColorOverride loads a target id and a list of entry ids from a record. Its ResolveState
 * turns those ids into elements, reads one colour triple from the first usable entry and pushes it
 * into the target through the target's ApplyValues. MeshData4 and IntMapTable are built by static
 * readers that consume an EntitySnapshot's buffer in a fixed order and reject unsupported format
 * or version values. RenderParams2 carries traversal state and picks a material or colour,
 * preferring a named material over its defaults.
 */
using devDept.Eyeshot;
using static devDept.Eyeshot.Environment;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Color = System.Drawing.Color;
using Utility = devDept.Geometry.Utility;

/// <summary>
/// Nothing is resolved at construction. Only ResolveState fills target and entries, so Traverse
/// does nothing until ResolveState has run and found a target.
/// </summary>
internal class ColorOverride : Element2
{
  /// <summary>
  /// Rebuilt from entryIds on each ResolveState call. It holds only ids that resolved to a
  /// CacheSlotEntry, and only its first item is ever read.
  /// </summary>
  private List<CacheSlotEntry> entries;
  private Element2 target;
  private List<int> entryIds;
  /// <summary>
  /// Three colour components, each -1 until a colour is read. TryReadColor writes into this same
  /// array, and the same array instance is handed to the target's ApplyValues.
  /// </summary>
  private double[] colorValues;
  private CompositeEntry context;
  /// <summary>
  /// Starts at -1, and the constructor replaces it with the value record.ffr returns for slot 1.
  /// </summary>
  private int targetId = -1;
  /// <summary>
  /// Slot 0 of the record fills entryIds through ffs and slot 1 gives targetId. The colour starts
  /// as (-1, -1, -1), so a triple that is never overwritten stays recognisable.
  /// </summary>
  internal ColorOverride(ConfigRecord record, Hashtable table) : base(record.ffa, record.fez, string.Empty, table)
  {
    this.entryIds = new List<int>();
    record.ffs(0, ref this.entryIds);
    this.targetId = record.ffr(1, 0);
    this.colorValues = new double[3];
    this.colorValues[0] = -1;
    this.colorValues[1] = -1;
    this.colorValues[2] = -1;
  }
  /// <summary>
  /// The target is assigned only when lqf returns an element, so a failed lookup on a later call
  /// keeps the target from an earlier call. The colour step runs only when a target exists and at
  /// least one entry resolved.
  /// </summary>
  internal override void ResolveState()
  {
    Element2 element = this.lqf(this.targetId, this.lpx);
    if (element != null)
    {
      this.target = element;
    }
    this.entries = new List<CacheSlotEntry>();
    ValueParser valueParser;
    ResolvedGroup resolvedGroup;
    BoundaryEntry boundaryEntry;
    PairedVectorTask pairedVectorTask;
    ParsedSolidItem solidItem;
    SignatureNode signatureNode;
    ImportedCurve importedCurve;
    Arc2 arc;
    RunSegmentParser runSegmentParser;
    GroupLoader groupLoader;
    IndexedGroup indexedGroup;
    ParsedDimension parsedDimension;
    ControlPoint controlPoint;
    Cylinder cylinder;
    PlaneEntity planeEntity;
    CoordinateFrame coordinateFrame;
    GroupNode2 groupNode;
    Binding binding;
    ComponentListParser componentListParser;
    CacheSlotEntry entry;
    // Ids that resolve to nothing are dropped silently. A repeated id adds the same entry twice,
    // which changes nothing because only entries[0] is read.
    foreach (var id in this.entryIds)
    {
      element = this.lqf(id, this.lpx);
      if (element != null)
      {
        // The "as" cast yields null for an element that is not a CacheSlotEntry, and such an
        // element is skipped, so entries[0] in TryReadColor is always a real entry.
        entry = element as CacheSlotEntry;
        if (entry != null)
        {
          this.entries.Add(entry);
        }
      }
    }
    // The Count check keeps TryReadColor's entries[0] from throwing ArgumentOutOfRangeException on
    // an empty list.
    if (this.target != null && this.entries.Count > 0)
    {
      // Each cast gives null unless the target is of that type. The else chain below takes the
      // first type that matches, in its fixed order, so a target matching several types is handled
      // by the earliest branch only.
      valueParser = this.target as ValueParser;
      resolvedGroup = this.target as ResolvedGroup;
      boundaryEntry = this.target as BoundaryEntry;
      pairedVectorTask = this.target as PairedVectorTask;
      solidItem = this.target as ParsedSolidItem;
      signatureNode = this.target as SignatureNode;
      importedCurve = this.target as ImportedCurve;
      arc = this.target as Arc2;
      runSegmentParser = this.target as RunSegmentParser;
      groupLoader = this.target as GroupLoader;
      indexedGroup = this.target as IndexedGroup;
      parsedDimension = this.target as ParsedDimension;
      controlPoint = this.target as ControlPoint;
      cylinder = this.target as Cylinder;
      planeEntity = this.target as PlaneEntity;
      coordinateFrame = this.target as CoordinateFrame;
      groupNode = this.target as GroupNode2;
      binding = this.target as Binding;
      componentListParser = this.target as ComponentListParser;
      string parserName, groupName, boundaryName, pointName, frameName, dimensionName, cylinderName, planeName, taskName, solidName, signatureName, curveName, arcName, segmentName, loaderName, nodeName, indexedName, bindingName, componentName;
      // Each branch starts its name empty. When TryReadColor finds neither a shape nor a source,
      // ApplyValues gets that initial name and whatever colorValues already held, which is (-1,
      // -1, -1) on a first call.
      if (valueParser != null)
      {
        parserName = string.Empty;
        if (this.TryReadColor(ref this.colorValues, ref parserName))
        {
          valueParser.ApplyValues(this.colorValues, parserName);
          return;
        }
      }
      else
      {
        if (resolvedGroup != null)
        {
          groupName = string.Empty;
          if (this.TryReadColor(ref this.colorValues, ref groupName))
          {
            resolvedGroup.ApplyValues(this.colorValues, groupName);
            return;
          }
        }
        else
        {
          if (boundaryEntry != null)
          {
            boundaryName = string.Empty;
            if (this.TryReadColor(ref this.colorValues, ref boundaryName))
            {
              boundaryEntry.ApplyValues(this.colorValues, boundaryName);
              return;
            }
          }
          else
          {
            if (controlPoint != null)
            {
              pointName = string.Empty;
              // Only this branch also requires all three components to differ from -1. For
              // example, a source path that matches no colour name resets the triple to (-1, -1,
              // -1), so nothing is applied here, while the other branches pass the triple on as
              // is.
              if (this.TryReadColor(ref this.colorValues, ref pointName) && this.colorValues[0] != -1 && this.colorValues[1] != -1 && this.colorValues[2] != -1)
              {
                controlPoint.ApplyValues(this.colorValues, pointName);
                return;
              }
            }
            else
            {
              if (coordinateFrame != null)
              {
                frameName = string.Empty;
                if (this.TryReadColor(ref this.colorValues, ref frameName))
                {
                  coordinateFrame.ApplyValues(this.colorValues, frameName);
                  return;
                }
              }
              else
              {
                if (parsedDimension != null)
                {
                  dimensionName = string.Empty;
                  if (this.TryReadColor(ref this.colorValues, ref dimensionName))
                  {
                    parsedDimension.ApplyValues(this.colorValues, dimensionName);
                    return;
                  }
                }
                else
                {
                  if (cylinder != null)
                  {
                    cylinderName = string.Empty;
                    if (this.TryReadColor(ref this.colorValues, ref cylinderName))
                    {
                      cylinder.ApplyValues(this.colorValues, cylinderName);
                      return;
                    }
                  }
                  else
                  {
                    if (planeEntity != null)
                    {
                      planeName = string.Empty;
                      if (this.TryReadColor(ref this.colorValues, ref planeName))
                      {
                        planeEntity.ApplyValues(this.colorValues, planeName);
                        return;
                      }
                    }
                    else
                    {
                      if (pairedVectorTask != null)
                      {
                        taskName = string.Empty;
                        if (this.TryReadColor(ref this.colorValues, ref taskName))
                        {
                          pairedVectorTask.ApplyValues(this.colorValues, taskName);
                          return;
                        }
                      }
                      else
                      {
                        if (solidItem != null)
                        {
                          solidName = string.Empty;
                          if (this.TryReadColor(ref this.colorValues, ref solidName))
                          {
                            solidItem.ApplyValues(this.colorValues, solidName);
                            return;
                          }
                        }
                        else
                        {
                          if (signatureNode != null)
                          {
                            signatureName = string.Empty;
                            if (this.TryReadColor(ref this.colorValues, ref signatureName))
                            {
                              signatureNode.ApplyValues(this.colorValues, signatureName);
                              return;
                            }
                          }
                          else
                          {
                            if (importedCurve != null)
                            {
                              curveName = string.Empty;
                              if (this.TryReadColor(ref this.colorValues, ref curveName))
                              {
                                importedCurve.ApplyValues(this.colorValues, curveName);
                                return;
                              }
                            }
                            else
                            {
                              if (arc != null)
                              {
                                arcName = string.Empty;
                                if (this.TryReadColor(ref this.colorValues, ref arcName))
                                {
                                  arc.ApplyValues(this.colorValues, arcName);
                                  return;
                                }
                              }
                              else
                              {
                                if (runSegmentParser != null)
                                {
                                  segmentName = string.Empty;
                                  if (this.TryReadColor(ref this.colorValues, ref segmentName))
                                  {
                                    runSegmentParser.ApplyValues(this.colorValues, segmentName);
                                    return;
                                  }
                                }
                                else
                                {
                                  if (groupLoader != null)
                                  {
                                    loaderName = string.Empty;
                                    if (this.TryReadColor(ref this.colorValues, ref loaderName))
                                    {
                                      groupLoader.ApplyValues(this.colorValues, loaderName);
                                      return;
                                    }
                                  }
                                  else
                                  {
                                    if (groupNode != null)
                                    {
                                      nodeName = string.Empty;
                                      if (this.TryReadColor(ref this.colorValues, ref nodeName))
                                      {
                                        groupNode.ApplyValues(this.colorValues, nodeName);
                                        return;
                                      }
                                    }
                                    else
                                    {
                                      if (indexedGroup != null)
                                      {
                                        indexedName = string.Empty;
                                        if (this.TryReadColor(ref this.colorValues, ref indexedName))
                                        {
                                          indexedGroup.ApplyValues(this.colorValues, indexedName);
                                          return;
                                        }
                                      }
                                      else
                                      {
                                        if (binding != null)
                                        {
                                          bindingName = string.Empty;
                                          if (this.TryReadColor(ref this.colorValues, ref bindingName))
                                          {
                                            binding.ApplyValues(this.colorValues, bindingName);
                                            return;
                                          }
                                        }
                                        else
                                        {
                                          if (componentListParser != null)
                                          {
                                            componentName = string.Empty;
                                            if (this.TryReadColor(ref this.colorValues, ref componentName))
                                            {
                                              componentListParser.ApplyValues(this.colorValues, componentName);
                                              return;
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
  }
  /// <summary>
  /// Resolves the first entry, then finds a shape or a source through the first non-null link among
  /// jow, jox and joy. A shape takes precedence: its X, Y and Z are clamped into 0..1 and its lpu
  /// becomes the name. Otherwise a source path is parsed as a colour name and also becomes the
  /// name. Every path shown ends by returning true.
  /// </summary>
  private bool TryReadColor(ref double[] values, ref string name)
  {
    CacheSlotEntry entry = this.entries[0];
    // The entry is resolved before its jow, jox and joy links are read. Because this runs on every
    // call, the entry is re-resolved each time.
    entry.ResolveState();
    ItemShape shape = null;
    SourceEntry source = null;
    // If jow is set but neither mmu nor mmv is, shape and source both stay null. jox and joy are
    // not consulted in that case, because they sit in the else branch.
    if (entry.jow != null)
    {
      if (entry.jow.hys.icm.mmu != null)
      {
        shape = entry.jow.hys.icm.mmu.eya.jca;
        source = entry.jow.hys.icm.mmu.eya.jcb;
      }
      else
      {
        if (entry.jow.hys.icm.mmv != null)
        {
          shape = entry.jow.hys.icm.mmv.jca;
          source = entry.jow.hys.icm.mmv.jcb;
        }
      }
    }
    else
    {
      if (entry.jox != null)
      {
        shape = entry.jox.hcq;
        source = entry.jox.hcr;
      }
      else
      {
        // joy supplies only a shape, never a source.
        if (entry.joy != null)
        {
          shape = entry.joy.lxl;
        }
      }
    }
    if (shape != null)
    {
      values[0] = shape.X;
      values[1] = shape.Y;
      values[2] = shape.Z;
      // LimitRange clamps each component into 0..1. For example, (1.4, -0.2, 0.5) becomes (1, 0,
      // 0.5).
      Utility.LimitRange(0, ref values[0], 1);
      Utility.LimitRange(0, ref values[1], 1);
      Utility.LimitRange(0, ref values[2], 1);
      name = shape.lpu;
    }
    else
    {
      if (source != null)
      {
        // A path that matches no known name resets the triple to -1s, so a colour from an earlier
        // call does not carry over. The path is still returned as the name.
        if (!this.TryParseColorName(ref values, source.SourcePath))
        {
          values[0] = -1;
          values[1] = -1;
          values[2] = -1;
        }
        name = source.SourcePath;
      }
    }
    return true;
  }
  /// <summary>
  /// Compares the name with eight looked-up strings using string ==, which is an exact,
  /// case-sensitive ordinal match. Each match writes a different combination of 0 and 1 into the
  /// three components and returns true. A null or unmatched name returns false and leaves values
  /// untouched.
  /// </summary>
  private bool TryParseColorName(ref double[] values, string name)
  {
    if (name != null)
    {
      if (name == StringResolver.Lookup(966213777))
      {
        values[0] = 0;
        values[1] = 0;
        values[2] = 0;
        return true;
      }
      if (name == StringResolver.Lookup(966213741))
      {
        values[0] = 1;
        values[1] = 0;
        values[2] = 0;
        return true;
      }
      if (name == StringResolver.Lookup(966213735))
      {
        values[0] = 0;
        values[1] = 1;
        values[2] = 0;
        return true;
      }
      if (name == StringResolver.Lookup(966213747))
      {
        values[0] = 0;
        values[1] = 0;
        values[2] = 1;
        return true;
      }
      if (name == StringResolver.Lookup(966213710))
      {
        values[0] = 1;
        values[1] = 1;
        values[2] = 0;
        return true;
      }
      if (name == StringResolver.Lookup(966213723))
      {
        values[0] = 1;
        values[1] = 0;
        values[2] = 1;
        return true;
      }
      if (name == StringResolver.Lookup(966213673))
      {
        values[0] = 0;
        values[1] = 1;
        values[2] = 1;
        return true;
      }
      if (name == StringResolver.Lookup(966213668))
      {
        values[0] = 1;
        values[1] = 1;
        values[2] = 1;
        return true;
      }
    }
    return false;
  }
  /// <summary>
  /// Replaces any context stored earlier.
  /// </summary>
  internal override void SetContext(CompositeEntry context)
  {
    this.context = context;
  }
  /// <summary>
  /// Delegates to the resolved target and adds nothing of its own. It has no effect before
  /// ResolveState has found a target.
  /// </summary>
  internal override void Traverse(NodeGroup group)
  {
    if (this.target != null)
    {
      this.target.Traverse(group);
    }
  }
}


/// <summary>
/// Holds a mesh's index list and a single vertex source. ReadMeshData sets exactly one of
/// vertexData and vertexSubset.
/// </summary>
internal sealed class MeshData4
{
  private IList<int> indices;
  private VertexData vertexData;
  private VertexSubset vertexSubset;

  /// <summary>
  /// Stores references to the given index list and vertex sources. The format values and the header
  /// are not kept.
  /// </summary>
  public MeshData4(int count, int formatA, int formatB, int formatC, IntQuad header, IList<int> indices, VertexData vertexData, VertexSubset vertexSubset)
  {
    this.indices = indices;
    this.vertexData = vertexData;
    this.vertexSubset = vertexSubset;
  }
  public IList<int> GetIndices()
  {
    return this.indices;
  }
  /// <summary>
  /// This accessor and the two after it read from vertexData when it is present, and otherwise from
  /// vertexSubset.
  /// </summary>
  public IList<double> GetPositions()
  {
    if (this.vertexData != null)
    {
      return this.vertexData.GetPositions();
    }
    return this.vertexSubset.GetSelectedPoints();
  }
  public IList<double> GetCoordinates()
  {
    if (this.vertexData != null)
    {
      return this.vertexData.GetTangents();
    }
    return this.vertexSubset.GetSelectedNormals();
  }
  public IList<float> GetColors()
  {
    if (this.vertexData != null)
    {
      return this.vertexData.GetNormals();
    }
    return this.vertexSubset.GetSelectedColors();
  }
  /// <summary>
  /// Reads fields in a fixed sequence: a ushort count, three format bytes, an IntQuad header, an
  /// index sequence and then the vertex block. Changing the order would misread every field that
  /// follows. For example, formatA = 4 throws ArgumentException, with the value appended to the
  /// message, before the header is read.
  /// </summary>
  public static MeshData4 ReadMeshData(EntitySnapshot snapshot)
  {
    ByteBuffer buffer = snapshot.GetSource();
    int count = buffer.ReadUShortCount();
    int formatA = buffer.ReadByteValue();
    // Each format byte must lie in 0..3 inclusive.
    if (formatA < 0 || formatA > 3)
    {
      throw new ArgumentException(StringResolver.Lookup(966224135) + formatA);
    }
    int formatB = buffer.ReadByteValue();
    if (formatB < 0 || formatB > 3)
    {
      throw new ArgumentException(StringResolver.Lookup(966224124) + formatB);
    }
    int formatC = buffer.ReadByteValue();
    if (formatC < 0 || formatC > 3)
    {
      throw new ArgumentException(StringResolver.Lookup(966224045) + formatC);
    }
    IntQuad header = IntQuad.ReadFrom(snapshot);
    IList<int> collection = SequenceDecoder.DecodeValues(snapshot, ElementKind2.Index);
    VertexData vertexData = null;
    VertexSubset vertexSubset = null;
    // The header's first value selects the vertex layout: 0 reads a full VertexData, and any other
    // value reads a VertexSubset.
    if (header.GetValueA() == 0)
    {
      // Both readers receive the formats in the order formatB, formatC, formatA, which differs
      // from the order in which they were read.
      vertexData = VertexData.ReadVertexData(snapshot, formatB, formatC, formatA);
    }
    else
    {
      vertexSubset = VertexSubset.Create(snapshot, formatB, formatC, formatA);
    }
    return new MeshData4(count, formatA, formatB, formatC, header, collection, vertexData, vertexSubset);
  }
}


/// <summary>
/// Traversal parameters for rendering: a name builder, layer and material collections, a default
/// material and x and y scales. The current attributes in graphicsAttributes decide which material
/// or colour the resolve methods return.
/// </summary>
internal sealed class RenderParams2 : TraversalParams
{
  /// <summary>
  /// DebuggerBrowsable Never hides these fields from the debugger's variable windows.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  internal GfxAttributesRendered graphicsAttributes = new GfxAttributesRendered();

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool flagged;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public StringBuilder nameBuilder;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public LayerKeyedCollection layers;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public MaterialKeyedCollection materials;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private devDept.Eyeshot.Material defaultMaterial;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public double scaleX;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public double scaleY;
  public RenderParams2(StringBuilder nameBuilder, devDept.Geometry.Transformation transformation, LayerKeyedCollection layers, MaterialKeyedCollection materials, devDept.Eyeshot.Material defaultMaterial, double scaleX, double scaleY, BlockKeyedCollection blocks) : base(transformation, blocks)
  {
    this.nameBuilder = nameBuilder;
    this.layers = layers;
    this.materials = materials;
    this.defaultMaterial = defaultMaterial;
    this.scaleX = scaleX;
    this.scaleY = scaleY;
  }
  internal bool GetFlagged()
  {
    return this.flagged;
  }
  internal void SetFlagged(bool value)
  {
    this.flagged = value;
  }
  /// <summary>
  /// A non-empty MaterialName is looked up in materials. A null or empty name returns
  /// defaultMaterial exactly as it was passed in, null included.
  /// </summary>
  public devDept.Eyeshot.Material ResolveMaterial()
  {
    if (!string.IsNullOrEmpty(this.graphicsAttributes.MaterialName))
    {
      return this.materials[this.graphicsAttributes.MaterialName];
    }
    return this.defaultMaterial;
  }
  /// <summary>
  /// Follows the same rule as ResolveMaterial but returns the named material's Diffuse colour. A
  /// named material therefore overrides graphicsAttributes.Color; for example, an empty
  /// MaterialName yields graphicsAttributes.Color.
  /// </summary>
  public Color ResolveColor()
  {
    if (!string.IsNullOrEmpty(this.graphicsAttributes.MaterialName))
    {
      return this.materials[this.graphicsAttributes.MaterialName].Diffuse;
    }
    return this.graphicsAttributes.Color;
  }
}



/// <summary>
/// Maps integer keys to IntMapReader items read from a snapshot.
/// </summary>
internal sealed class IntMapTable
{
  private Dictionary<int, IntMapReader> entries;

  public IntMapTable(int version, Dictionary<int, IntMapReader> entries)
  {
    this.entries = entries;
  }
  /// <summary>
  /// Returns null for an absent id instead of throwing. The lookup uses ContainsKey and then the
  /// indexer.
  /// </summary>
  public IntMapReader FindById(int id)
  {
    if (this.entries.ContainsKey(id))
    {
      return this.entries[id];
    }
    return null;
  }
  /// <summary>
  /// The ushort version must equal 1, or ArgumentException is thrown with the version appended. A
  /// count follows, then that many key and reader pairs. A count of zero or less gives an empty
  /// table.
  /// </summary>
  public static IntMapTable Read(EntitySnapshot snapshot)
  {
    ByteBuffer buffer = snapshot.GetSource();
    Dictionary<int, IntMapReader> dictionary = new Dictionary<int, IntMapReader>();
    int version = buffer.ReadUShortCount();
    if (version != 1)
    {
      throw new ArgumentException(StringResolver.Lookup(966225575) + version);
    }
    int count = buffer.ReadCount();
    for (int i = 0; i < count; i++)
    {
      int key = buffer.ReadCount();
      // Assigning through the indexer lets a repeated key keep its last reader, where Add would
      // throw.
      dictionary[key] = IntMapReader.ReadFrom(buffer);
    }
    return new IntMapTable(version, dictionary);
  }
}
