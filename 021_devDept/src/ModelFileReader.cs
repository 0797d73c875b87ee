/*
 * Reads an IGES model from a stream into a flat entity list and sets the model scale and length
 * units. A first pass counts lines for progress. The parsing pass then routes each 80-column line
 * by its section letter in column 73. Global lines are gathered and parsed once, at the first
 * directory line. Each two-line directory entry adds one entity, using a placeholder for unknown
 * types. Each parameter record is handed to the entity its back-pointer names. ReportProgress runs
 * after each handled line, and a false result stops loading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using devDept.Geometry;

internal sealed class ModelFileReader : LoaderBase {
 public linearUnitsType Units;

 public double ScaleFactor;

 public List<EntityBase> Entities;

 public ModelFileReader() {}

 /// <summary>
 /// Returns true when the stream is exhausted and false as soon as ReportProgress declines to go
 /// on. ScaleFactor and Units are reset to 1 and Undefined first, so a file with 12 or fewer global
 /// parameters keeps those values.
 /// </summary>
 public bool Load(Stream stream) {
  EntityBase entity;
  int sequence, form, level, matrix;
  bool visible;
  int color;
  bool subordinate;
  int entityType;
  string line;
  List<string> globalParams;
  int index, lineIndex, terminator;
  TextReader reader = new StreamReader(stream, Encoding.ASCII);
  lineIndex = 0;
  int lineCount = 0;
  while(reader.ReadLine() != null) {
   lineCount++;
  }
  // Sets the stream back to its start before the parsing pass. lineCount is the total used as the
  // progress denominator.
  stream.Position = 0L;
  ScaleFactor = 1;
  Units = linearUnitsType.Undefined;
  Entities = new List<EntityBase>();
  char section;
  string matrixField;
  StringBuilder parameterData;
  string dataLine;
  StringBuilder globalSection = new StringBuilder();
  bool globalParsed = false;
  while((line = reader.ReadLine()) != null) {
   // Lines shorter than 80 characters are ignored altogether, without advancing lineIndex or
   // reporting progress.
   if(line.Length >= 80) {
    section = line[72];
    int hollerithIndex;
    string levelField;
    int hollerithLength;
    string label;
    int pointer;
    switch(section) {
    case 'G':
     // Only columns 1-72 carry global data, so the section letter and sequence number are dropped.
     globalSection.Append(line, 0, 72);
     break;
    case 'D':
     if(!globalParsed) {
      // Splitting on commas also breaks Hollerith strings that contain commas, and the loop below
      // rejoins them. For example, "3Ha,b" splits into "3Ha" and "b". Only one character follows
      // the H, fewer than 3, so ",b" is appended back, giving "3Ha,b".
      globalParams = new List<string>(globalSection.ToString().Split(new char[]{ ',' }));
      for(index = 0; index < globalParams.Count - 1; index++) {
       if(globalParams[index].IndexOf('H') > 0 && int.TryParse(globalParams[index].Substring(0, globalParams[index].IndexOf('H')), out hollerithLength)) {
        hollerithIndex = globalParams[index].IndexOf('H');
        hollerithLength = StringUtility.ParseCount(globalParams[index].Substring(0, hollerithIndex));
        while(index + 1 < globalParams.Count && globalParams[index].Length - hollerithIndex - 1 < hollerithLength) {
         globalParams[index] += "," + globalParams[index + 1];
         globalParams.RemoveAt(index + 1);
        }
       }
      }
      // Index 12 holds the model scale and index 13 holds the units code. A missing units code, or
      // any code not listed, leaves the units undefined.
      if(globalParams.Count > 12) {
       // Real values may use a D exponent, so "1.0D0" becomes "1.0E0" before parsing.
       ScaleFactor = Utility.DoubleParse(globalParams[12].Replace('D', 'E'));
       switch(globalParams.Count > 13 ? StringUtility.ParseCount(globalParams[13]) : 0) {
       case 1:
        Units = linearUnitsType.Inches;
        break;
       case 2:
        Units = linearUnitsType.Millimeters;
        break;
       case 4:
        Units = linearUnitsType.Feet;
        break;
       case 5:
        Units = linearUnitsType.Miles;
        break;
       case 6:
        Units = linearUnitsType.Meters;
        break;
       case 7:
        Units = linearUnitsType.Kilometers;
        break;
       case 8:
        Units = linearUnitsType.Mils;
        break;
       case 9:
        Units = linearUnitsType.Microns;
        break;
       case 10:
        Units = linearUnitsType.Centimeters;
        break;
       case 11:
        Units = linearUnitsType.Microinches;
        break;
       default:
        Units = linearUnitsType.Undefined;
        break;
       }
      }
      globalParsed = true;
     }
     // The level sits in columns 33-40, and an all-blank field leaves level at -1.
     levelField = line.Substring(32, 8);
     level = -1;
     if(levelField != "        ") {
      level = StringUtility.ParseCount(levelField);
     }
     matrixField = line.Substring(48, 8);
     matrix = -1;
     if(matrixField != "        " && matrixField != "        ") {
      matrix = StringUtility.ParseCount(matrixField);
     }
     visible = false;
     int status;
     // A status that fails to parse, such as a blank one, leaves 0, so the entity counts as
     // visible. Only a nonzero value in columns 65-66 hides it.
     int.TryParse(line.Substring(64, 2), out status);
     if(status == 0) {
      visible = true;
     }
     subordinate = false;
     sequence = StringUtility.ParseCount(line.Substring(73, 7));
     // The second directory line is read here, so this case consumes two lines and advances
     // lineIndex for the extra one. Color comes from columns 17-24, form from 33-40 and label from
     // 57-64.
     string secondLine = reader.ReadLine();
     lineIndex++;
     int.TryParse(secondLine.Substring(16, 8), out color);
     int.TryParse(secondLine.Substring(32, 8), out form);
     label = secondLine.Substring(56, 8);
     // The entity type comes from columns 6-8. Unknown numbers fall through to a placeholder
     // entity, so list positions stay in step with directory entries.
     entityType = StringUtility.ParseCount(line.Substring(5, 3));
     entity = null;
     switch(entityType) {
     case 100:
      entity = new ArcEntity(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 102:
      entity = new GroupWidget(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 104:
      entity = new ConicArcEntity(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 106:
      entity = new PointListEntity(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 108:
      entity = new PlaneAnnotation(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 110:
      entity = new LineEntity(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 112:
      entity = new SplineCurveEntity(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 114:
      entity = new MatrixTable(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 116:
      entity = new PointLabel(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 118:
      entity = new DegreeCurve(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 120:
      entity = new AxisArcItem(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 122:
      entity = new PositionedItem(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 124:
      entity = new TransformEntity(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 126:
      entity = new NurbsCurve(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 128:
      entity = new NurbsSurfaceEntity(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 140:
      entity = new OffsetSurfaceEntity(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 141:
      entity = new CurveBoundaryEntity(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 142:
      entity = new SectionRecord(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 143:
      entity = new IntegerArray(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 144:
      entity = new SequenceField(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 212:
      entity = new PointSet(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 308:
      entity = new SubfigureEntity(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 314:
      entity = new ColorMarker(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 402:
      entity = new ConnectionElement(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 406:
      entity = new ItemCollection(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 408:
      entity = new SurfaceHatch(sequence, color, level, matrix, false, visible, form);
      break;
     case 410:
      entity = new ParsedEntity(sequence, color, level, matrix, false, visible, form);
      break;
     case 502:
      entity = new Point3DEntity(sequence, form);
      break;
     case 504:
      entity = new MultiSegmentEntity(sequence, form);
      break;
     case 508:
      entity = new PolylineEntity(sequence, form);
      break;
     case 510:
      entity = new FaceEntity(sequence, form);
      break;
     case 514:
      entity = new FlagTable(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 186:
      entity = new IndexedGroup2(sequence, color, level, matrix, subordinate, visible, form);
      break;
     case 190:
      entity = new PlaneSketch(sequence, form);
      break;
     case 192:
      entity = new PlaneEntity2(sequence, form);
      break;
     case 194:
      entity = new PlaneAngleEntity(sequence, form);
      break;
     case 196:
      entity = new PlaneDimension(sequence, form);
      break;
     case 198:
      entity = new PlaneFrameFeature(sequence, form);
      break;
     case 123:
      entity = new VectorEntity(sequence, form);
      break;
     default:
      entity = new EntityBase("System entity", false, "DXF", Color.Black);
      break;
     }
     entity.SetLabel(label);
     Entities.Add(entity);
     break;
    case 'P':
     // The back-pointer in columns 65-72 is the odd sequence number of the owning directory entry.
     // Since each entry adds one entity, pointer / 2 is its list index; for example, pointer 1
     // gives 0 and pointer 5 gives 2. The owning entry must already have been read.
     pointer = StringUtility.ParseCount(line.Substring(64, 8));
     parameterData = new StringBuilder(1000);
     parameterData.Append(line.Substring(0, 64).Trim());
     // On the first line any semicolon ends the record. Continuation lines end it only with a
     // semicolon as the last character of their trimmed data, so one inside text does not cut it
     // short.
     terminator = line.IndexOf(';');
     while(terminator < 0) {
      line = reader.ReadLine();
      lineIndex++;
      dataLine = line.Substring(0, 64).Trim();
      terminator = dataLine.LastIndexOf(';');
      if(terminator != -1 && terminator != dataLine.Length - 1) {
       terminator = -1;
      }
      parameterData.Append(dataLine);
     }
     // LoadAttributes receives the joined parameter text and the whole entity list.
     Entities[pointer / 2].LoadAttributes(parameterData.ToString(), Entities);
     break;
    }
    // A false result abandons loading immediately, leaving Entities partly filled.
    if(!ReportProgress(lineIndex, lineCount)) {
     return false;
    }
    lineIndex++;
   }
  }
  return true;
 }
}
