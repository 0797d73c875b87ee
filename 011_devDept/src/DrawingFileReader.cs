/// <summary>
/// Reads a fixed-column text drawing file with 80-character records from a stream, in two passes:
/// the first counts lines for progress reporting, and the second handles each record according to
/// the section letter at index 72. Global-section text is gathered until the first directory
/// record. At that point it is split into header fields that fill the public owner, date, unit and
/// author fields. Each two-line directory entry becomes one object in Entities, chosen by its type
/// number, and each parameter record passes its text to the entity its directory pointer selects.
/// Workspace, in the same file, lays out an implicit balanced binary tree over a counted range,
/// recording each node's center and the sizes of its left and right sub-ranges.
/// </summary>
internal sealed class DrawingFileReader:LoaderBase {
    /// <summary>
    /// Owner, Creator, Description and Keywords come from header fields 2 to 5, and Author and
    /// Revision from fields 20 and 21; each keeps its previous value if the header has too few
    /// fields.
    /// </summary>
    public string Owner;
    public string Creator;
    public string Description;
    public string Keywords;
    /// <summary>
    /// CreatedDate keeps its previous value when header field 17 fits neither date layout.
    /// </summary>
    public System.DateTime CreatedDate;
    public string Author;
    public string Revision;
    /// <summary>
    /// Reset to 1 at the start of each parse, and overwritten from header field 12 only when the
    /// header has more than 12 fields.
    /// </summary>
    public double UnitScale;
    public devDept.Geometry.linearUnitsType Units;
    /// <summary>
    /// Holds exactly one object per directory entry, in file order, so parameter records can find
    /// their owner by position.
    /// </summary>
    public System.Collections.Generic.List<Entity2> Entities;
    public DrawingFileReader(){
    }
    /// <summary>
    /// Returns false as soon as ReportProgress declines to continue, and true after the whole
    /// stream is read; log gets a line only when the creation date fails both layouts.
    /// </summary>
    public bool ParseStream(System.IO.Stream stream,System.Text.StringBuilder log) {
        Entity2 entity;
        int sequenceNumber,form,level,transformIndex;
        bool visible;
        int color;
        bool dependent;
        System.Collections.Generic.List<string> fields;
        int entityType;
        string line,dateText;
        int fieldIndex,lineNumber,terminatorIndex;
        System.IO.TextReader reader=new System.IO.StreamReader(stream,System.Text.Encoding.ASCII);
        // The first pass only counts lines, so ReportProgress has a total to compare lineNumber
        // against.
        lineNumber=0;
        int lineCount=0;
        while (reader.ReadLine()!=null) {
            lineCount++;
        }
        stream.Position=0;
        // Defaults are reset on each call, so a header without unit information leaves a scale of
        // 1 and Unitless units.
        UnitScale=1d;
        Units=devDept.Geometry.linearUnitsType.Unitless;
        Entities=new System.Collections.Generic.List<Entity2>();
        char section;
        string transformText;
        System.Text.StringBuilder parameterData;
        string parameterLine;
        System.Text.StringBuilder globalSection=new System.Text.StringBuilder();
        bool headerParsed=false;
        while ((line=reader.ReadLine())!=null) {
            // Lines shorter than 80 characters are skipped entirely, with no progress report and
            // no lineNumber increment.
            if (line.Length>=80) {
                section=line[72];
                int markerIndex;
                string levelText;
                int length,year,month,day,hour,minute,second,shortYear,month2,day2,hour2,minute2,second2;
                string labelText;
                int directoryPointer;
                switch (section) {
                    case 'G':
                        // Only the first 72 columns are data; later columns hold the section
                        // letter and sequence number, so they are cut off before the joined text
                        // is split.
                        globalSection.Append(line,0,72);
                        break;
                    case 'D':
                        // The header is parsed on the first directory line, which assumes every
                        // global line comes before any directory line; headerParsed keeps this to
                        // once per call.
                        if (!headerParsed) {
                              // Splitting on commas also breaks length-prefixed strings that
                              // contain commas; the loop below joins those pieces again.
                              fields=new System.Collections.Generic.List<string>(globalSection.ToString().Split(',',System.StringSplitOptions.None));
                              for (fieldIndex=0;fieldIndex<fields.Count-1;fieldIndex++) {
                                  if (fields[fieldIndex].Contains(StringResources.GetString(923159378))) {
                                      // The digits before 'H' give the declared string length.
                                      // While the text after 'H' is shorter than that, the next
                                      // field is appended with the resource separator and removed,
                                      // until the length is reached or no fields remain.
                                      markerIndex=fields[fieldIndex].IndexOf('H');
                                      length=StringCodec.ParseLengthPrefix(fields[fieldIndex].Substring(0,markerIndex));
                                      while (fieldIndex+1<fields.Count && fields[fieldIndex].Length-markerIndex-1<length) {
                                          fields[fieldIndex]=fields[fieldIndex]+StringResources.GetString(923167762)+fields[fieldIndex+1];
                                          fields.RemoveAt(fieldIndex+1);
                                      }
                                  }
                              }
                              // Header values are read only when at least 13 fields exist;
                              // otherwise every header field keeps its previous value.
                              if (fields.Count>12) {
                    Owner=StringCodec.StripBeforeMarker(fields[2]);
                    Creator=StringCodec.StripBeforeMarker(fields[3]);
                    Description=StringCodec.StripBeforeMarker(fields[4]);
                    Keywords=StringCodec.StripBeforeMarker(fields[5]);
                    // Field 17 is optional; an empty string makes both Substring attempts throw,
                    // which ends in the log entry.
                    dateText=fields.Count>17 ? StringCodec.StripBeforeMarker(fields[17]) : string.Empty;
                    try {
                        // First layout: four-digit year, then month and day in positions 0 to 7,
                        // one skipped character, then hour, minute and second at 9, 11 and 13.
                        year=System.Convert.ToInt32(dateText.Substring(0,4));
                        month=System.Convert.ToInt32(dateText.Substring(4,2));
                        day=System.Convert.ToInt32(dateText.Substring(6,2));
                        hour=System.Convert.ToInt32(dateText.Substring(9,2));
                        minute=System.Convert.ToInt32(dateText.Substring(11,2));
                        second=System.Convert.ToInt32(dateText.Substring(13,2));
                        CreatedDate=new System.DateTime(year,month,day,hour,minute,second);
                    }
                    catch (System.Exception) {
                        // The fallback layout is the same with a two-digit year, so every later
                        // position moves left by two; the invariant calendar's ToFourDigitYear
                        // expands the year.
                        try {
                            shortYear=System.Convert.ToInt32(dateText.Substring(0,2));
                            month2=System.Convert.ToInt32(dateText.Substring(2,2));
                            day2=System.Convert.ToInt32(dateText.Substring(4,2));
                            hour2=System.Convert.ToInt32(dateText.Substring(7,2));
                            minute2=System.Convert.ToInt32(dateText.Substring(9,2));
                            second2=System.Convert.ToInt32(dateText.Substring(11,2));
                            CreatedDate=new System.DateTime(System.Globalization.CultureInfo.InvariantCulture.Calendar.ToFourDigitYear(shortYear),month2,day2,hour2,minute2,second2);
                        }
                        catch (System.Exception) {
                            log.AppendLine(devDept.Eyeshot.Translators.ReadFileAsyncWithBlocksAndLayers.sourceTag);
                        }
                    }
                    // Exponents written with 'D' are changed to 'E' so DoubleParse accepts them.
                    UnitScale=devDept.Geometry.Utility.DoubleParse(fields[12].Replace('D','E'));
                    // Header field 13 holds the unit code. A missing field becomes 0, and 0, code
                    // 3 or any unlisted code maps to Undefined.
                    switch (fields.Count>13 ? StringCodec.ParseLengthPrefix(fields[13]) : 0) {
                        case 1:
                            Units=devDept.Geometry.linearUnitsType.Inches;
                            break;
                        case 2:
                            Units=devDept.Geometry.linearUnitsType.Millimeters;
                            break;
                        case 4:
                            Units=devDept.Geometry.linearUnitsType.Feet;
                            break;
                        case 5:
                            Units=devDept.Geometry.linearUnitsType.Miles;
                            break;
                        case 6:
                            Units=devDept.Geometry.linearUnitsType.Meters;
                            break;
                        case 7:
                                          Units=devDept.Geometry.linearUnitsType.Kilometers;
                            break;
                        case 8:
                                          Units=devDept.Geometry.linearUnitsType.Mils;
                            break;
                        case 9:
                                          Units=devDept.Geometry.linearUnitsType.Microns;
                            break;
                        case 10:
                                          Units=devDept.Geometry.linearUnitsType.Centimeters;
                            break;
                        case 11:
                                          Units=devDept.Geometry.linearUnitsType.Microinches;
                            break;
                        default:
                            Units=devDept.Geometry.linearUnitsType.Undefined;
                            break;
                    }
                              // Author and Revision need at least 22 fields.
                              if (fields.Count>21) {
                                  Author=StringCodec.StripBeforeMarker(fields[20]);
                                  Revision=StringCodec.StripBeforeMarker(fields[21]);
                              }
                              }
                        headerParsed=true;
                    }
                    // Columns 32 to 39 of the first directory line hold the level; it stays -1
                    // when the text equals the resource placeholder.
                    levelText=line.Substring(32,8);
                    level=-1;
                    if (levelText!=StringResources.GetString(923234068)) {
                        level=StringCodec.ParseLengthPrefix(levelText);
                    }
                    // The transform pointer is in columns 48 to 55; either of two placeholder
                    // texts leaves transformIndex at -1.
                    transformText=line.Substring(48,8);
                    transformIndex=-1;
                    if (transformText!=StringResources.GetString(923234068) && transformText!=StringResources.GetString(923234053)) {
                        transformIndex=StringCodec.ParseLengthPrefix(transformText);
                    }
                    visible=false;
                    int blankStatus;
                    // The first two characters of the status field at column 64 are read; TryParse
                    // gives 0 on failure, so an unreadable status also counts as visible.
                    System.Int32.TryParse(line.Substring(64,2),out blankStatus);
                    if (blankStatus==0) {
                        visible=true;
                    }
                    // dependent is always false here and is passed unchanged to the constructors
                    // that take it.
                    dependent=false;
                    sequenceNumber=StringCodec.ParseLengthPrefix(line.Substring(73,7));
                    // A directory entry spans two lines, so the second is read here directly, and
                    // lineNumber is advanced for it to keep progress in step.
                    string secondLine=reader.ReadLine();
                    lineNumber++;
                    // Color is in columns 16 to 23, form in 32 to 39 and the label in 56 to 63 of
                    // the second line; an unparseable color or form becomes 0.
                    System.Int32.TryParse(secondLine.Substring(16,8),out color);
                    System.Int32.TryParse(secondLine.Substring(32,8),out form);
                    labelText=secondLine.Substring(56,8);
                    // The type number in columns 5 to 7 of the first line picks the class built
                    // below.
                    entityType=StringCodec.ParseLengthPrefix(line.Substring(5,3));
                        entity=null;
                        // Constructors differ by type: some get only the sequence and form
                        // numbers, one gets form, color and level, and two always get false for
                        // the dependent flag.
                        switch (entityType) {
                            case 100:
                                  entity=new ArcShape(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 102:
                                  entity=new IndexedEntity(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 104:
                                  entity=new QuadricCurve(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 106:
                                  entity=new PolygonEntity(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 108:
                                  entity=new PlaneEntity(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 110:
                                  entity=new SegmentRecord(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 112:
                                  entity=new bje(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 114:
                                  entity=new NurbsSurfaceData(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 116:
                                  entity=new PointEntity(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 118:
                                  entity=new ProfileSegment(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 120:
                                  entity=new DimensionAnnotation(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 122:
                                  entity=new LocatedElement(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 124:
                                  entity=new TransformationRecord(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 126:
                                  entity=new NurbsCurveEntity(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 128:
                                  entity=new NurbsEntity(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 140:
                                  entity=new Vector3DItem(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 141:
                                  entity=new BoundaryCurveGroup(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 142:
                                  entity=new ChildElement(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 143:
                                  entity=new IndexListElement(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 144:
                                  entity=new CompoundNode(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 212:
                                  entity=new yp(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 308:
                                  entity=new ChildGroup(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 314:
                                  entity=new ColorElement(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 402:
                                  entity=new ConfiguredEntry(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 406:
                                  entity=new yr(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 408:
                                  entity=new TransformedSection(sequenceNumber,color,level,transformIndex,false,visible,form);
                                break;
                            case 410:
                                  entity=new RecordParser(sequenceNumber,color,level,transformIndex,false,visible,form);
                                break;
                            case 502:
                                  entity=new PointCloudRecord(sequenceNumber,form);
                                break;
                            case 504:
                                  entity=new CompositeEntity(sequenceNumber,form);
                                break;
                            case 508:
                                  entity=new LoopRecord(sequenceNumber,form);
                                break;
                            case 510:
                                  entity=new FaceEntity2(sequenceNumber,form,color,level);
                                break;
                            case 514:
                                  entity=new ElementBlock(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 186:
                                  entity=new BrepEntityRecord(sequenceNumber,color,level,transformIndex,dependent,visible,form);
                                break;
                            case 190:
                                  entity=new PlaneSectionNode(sequenceNumber,form);
                                break;
                            case 192:
                                  entity=new CylinderEntity(sequenceNumber,form);
                                break;
                            case 194:
                                  entity=new ConeEntity(sequenceNumber,form);
                                break;
                            case 196:
                                  entity=new SphereEntity(sequenceNumber,form);
                                break;
                            case 198:
                                  entity=new TorusEntity(sequenceNumber,form);
                                break;
                            case 123:
                                  entity=new AxisNode(sequenceNumber,form);
                                break;
                            // Unknown types still add a placeholder Entity2, so Entities stays
                            // one-to-one with directory entries, which the directoryPointer/2
                            // lookup in the parameter section relies on.
                            default:
                                  entity=new Entity2(StringResources.GetString(923234295),false,StringResources.GetString(923162260),System.Drawing.Color.Black);
                                break;
                        }
                        // The label from the second directory line is attached as the entity's
                        // comment before the entity is added.
                        entity.SetComment(labelText);
                        Entities.Add(entity);
                        break;
                    case 'P':
                              // Columns 64 to 71 of a parameter line point back to the owning
                              // directory entry.
                              directoryPointer=StringCodec.ParseLengthPrefix(line.Substring(64,8));
                              parameterData=new System.Text.StringBuilder(1000);
                              // Only the first 64 columns carry parameter data; each line is
                              // trimmed and joined with no separator.
                              parameterData.Append(line.Substring(0,64).Trim());
                              // The first line is searched for ';' across its full width.
                              // Continuation lines count a ';' only when it is the last character
                              // of their trimmed data, so a ';' in the middle of continuation data
                              // does not end the record.
                              terminatorIndex=line.IndexOf(';');
                              while (terminatorIndex<0) {
                                  line=reader.ReadLine();
                                  lineNumber++;
                                  parameterLine=line.Substring(0,64).Trim();
                                  terminatorIndex=parameterLine.LastIndexOf(';');
                                  if (terminatorIndex!=-1 && terminatorIndex!=parameterLine.Length-1) {
                                      terminatorIndex=-1;
                                  }
                                  parameterData.Append(parameterLine);
                              }
                              // With two lines per directory entry, sequence numbers 1, 3 and 5
                              // become indices 0, 1 and 2; for example, pointer 5 selects the
                              // third entity.
                              int entityIndex=directoryPointer/2;
                              // A pointer outside the list is ignored, and that record's data is
                              // dropped.
                              if (entityIndex>=0 && entityIndex<Entities.Count) {
                                  // The whole entity list is passed with the text so the entity
                                  // can reach other entries it refers to.
                                  Entities[entityIndex].ProcessChildren(parameterData.ToString(),Entities);
                              }
                        break;
                    default:
                        break;
                }
                // A false result aborts the parse and leaves the public fields partly filled.
                if (!ReportProgress(lineNumber,lineCount)) {
                    return false;
                }
                lineNumber++;
            }
        }
        return true;
    }
}
/// <summary>
/// Holds no state; BuildTreeLevels returns all its results through ref parameters.
/// </summary>
internal sealed class Workspace {
    /// <summary>
    /// Node p of the tree has children 2p and 2p+1, numbered from 1 from each array's offset, and
    /// each node stores its 1-based center position and the sizes of the sub-ranges on each side.
    /// Arrays need at least 2^levels-1 slots past each offset.
    /// </summary>
    public void BuildTreeLevels(int count,ref int levels,ref int nodeCount,ref int[] centers,int centersOffset,ref int[] leftSizes,int leftOffset,ref int[] rightSizes,int rightOffset,int leafSize) {
        int half=0;
        int left=0;
        int right=0;
        int leftBase,parent;
        int levelNodes=0;
        parent=0;
        int rightBase,centerBase;
        int level=0;
        double depth=0d;
        // Subtracting 1 from each offset lets 1-based node numbers serve directly as indices.
        centerBase=-1+centersOffset;
        leftBase=-1+leftOffset;
        rightBase=-1+rightOffset;
        // depth is log2 of count over leafSize+1. With count=10 and leafSize=1 this is log2 5,
        // about 2.32, so levels=3. When count is at most leafSize+1, levels is 1 or less and the
        // loop below does not run.
        depth=System.Math.Log(System.Convert.ToDouble(System.Math.Max(1,count))/System.Convert.ToDouble(leafSize+1))/System.Math.Log(2d);
        levels=System.Convert.ToInt32(System.Math.Truncate(depth))+1;
        // The root takes the middle element: for count=10, half is 5, so the center is 6, the left
        // size 5 and the right size 4.
        half=count/2;
        centers[1+centerBase]=half+1;
        leftSizes[1+leftBase]=half;
        rightSizes[1+rightBase]=count-half-1;
        left=0;
        right=1;
        levelNodes=1;
        level=1;
        for (;level<=levels-1; level++) {
            half=0;
            for (;half<=levelNodes-1; half++) {
                // left and right step through child numbers 2,3 then 4,5,6,7, while parent runs
                // from levelNodes to 2*levelNodes-1, so each pair is children 2p and 2p+1 of
                // parent p.
                left+=2;
                right+=2;
                parent=levelNodes+half;
                // The left child splits its parent's left range: with left size 5 and center 6, it
                // gets left size 2, right size 2 and center 6-2-1=3.
                leftSizes[left+leftBase]=leftSizes[parent+leftBase]/2;
                rightSizes[left+rightBase]=leftSizes[parent+leftBase]-leftSizes[left+leftBase]-1;
                centers[left+centerBase]=centers[parent+centerBase]-rightSizes[left+rightBase]-1;
                // The right child splits its parent's right range: with right size 4 and center 6,
                // it gets left size 2, right size 1 and center 6+2+1=9.
                leftSizes[right+leftBase]=rightSizes[parent+rightBase]/2;
                rightSizes[right+rightBase]=rightSizes[parent+rightBase]-leftSizes[right+leftBase]-1;
                centers[right+centerBase]=centers[parent+centerBase]+leftSizes[right+leftBase]+1;
            }
            levelNodes*=2;
        }
        // levelNodes is 2^(levels-1) here, so nodeCount is 2^levels-1, for example 7 for levels=3;
        // it is 1 whenever the loop did not run.
        nodeCount=levelNodes*2-1;
    }
}
