internal sealed class Evaluator2 {
    private RandomFactory sweepSolver;
    private SplineCoefficientCalculator splineCalculator;
    private LimitSet limitSet;
    private AdapterFactory adapterFactory;
    public Evaluator2(RandomFactory solver, SplineCoefficientCalculator calculator, LimitSet limits, AdapterFactory factory) {
        sweepSolver = solver;
        splineCalculator = calculator;
        limitSet = limits;
        adapterFactory = factory;
    }
    /// <summary>
    /// Builds its own dependencies. Machine, reader, estimator and pipeline all share one Context.
    /// </summary>
    public Evaluator2() {
        AdapterFactory factory;
        RandomFactory solver = new RandomFactory();
               StringMatcher matcher = new StringMatcher();
               Context context = new Context();
               LimitSet limits = new LimitSet();
               MachineParameters machine = new MachineParameters(context);
               ArrayReader reader = new ArrayReader(context);
               LevelEstimator estimator = new LevelEstimator(context);
               Pipeline pipeline = new Pipeline(context, machine, reader, estimator);
               factory = new AdapterFactory(matcher, pipeline);
               SplineCoefficientCalculator calculator=new SplineCoefficientCalculator(factory);
               sweepSolver = solver;
               splineCalculator = calculator;
               limitSet = limits;
               adapterFactory = factory;
           }
        public void RunBisection(int first,ref int last,ref double[] values,int offset,int pingPong,ref double minValue,ref double shift,ref double shiftError,ref double maxValue,ref int failures,ref int iterations,ref int divisions,bool ieee,ref int shiftType,ref double minValue1,ref double minValue2,ref double lastValue,ref double lastValue1,ref double lastValue2,ref double step) {
        int baseIndex,pos,index;
        double sum;
        int mirror=0;index=0;
        double temp,swap,toleranceSquared,tolerance;
        int originalLast=0;pos=0;
        double epsilon=0d;
        double safeMinimum;
        double gain=0d;
        temp=0d;safeMinimum=0d;sum=0d;swap=0d;tolerance=0d;toleranceSquared=0d;
        // Index k is addressed as values[k-1+offset], so the index arithmetic below is 1-based.
        baseIndex=-1+offset;
        originalLast=last;
        epsilon=adapterFactory.GetParameter(StringResources.GetString(923159813));
        safeMinimum=adapterFactory.GetParameter(StringResources.GetString(923160784));
        // Deflation threshold is 100 epsilon, compared in squared form. For example, epsilon 1e-16
        // gives tolerance 1e-14 and toleranceSquared 1e-28.
        tolerance=epsilon*100d;
        toleranceSquared=System.Math.Pow(tolerance,2d);
        gain=0;
        // Peels one or two trailing values off the block while their coupling terms are
        // negligible. It returns once the block is empty and breaks when neither test lets
        // anything deflate.
        while (true) {
            if (last<first) {
                return;
            }
            bool deflatePair=false;
            if (last!=first) {
                // Each index k uses four consecutive slots, and pingPong selects which of the
                // interleaved pair of rows is current.
                pos=4*last+pingPong;
                if (last==first+1) {
                    deflatePair=true;
                }
                else if (values[pos-5+baseIndex]>toleranceSquared*(shift+values[pos-3+baseIndex]) && values[pos-2*pingPong-4+baseIndex]>toleranceSquared*values[pos-7+baseIndex]) {
                    if (values[pos-9+baseIndex]>toleranceSquared*shift && values[pos-2*pingPong-8+baseIndex]>toleranceSquared*values[pos-11+baseIndex]) {
                        break;
                    }
                    deflatePair=true;
                }
            }
            // Single deflation happens when last equals first or when the trailing coupling term
            // at pos-5 is already negligible.
            if (!deflatePair) {
                // Deflated values get the accumulated shift added back before they leave the
                // active block.
                values[4*last-3+baseIndex]=values[4*last+pingPong-3+baseIndex]+shift;
                last=last-1;
                continue;
            }
            // Puts the larger value of the pair in slot pos-7 and the smaller in pos-3, which the
            // refinement below assumes.
            if (values[pos-3+baseIndex]>values[pos-7+baseIndex]) {
                temp=values[pos-3+baseIndex];
                values[pos-3+baseIndex]=values[pos-7+baseIndex];
                values[pos-7+baseIndex]=temp;
            }
            // Refines the pair only when the coupling term at pos-5 is not negligible against the
            // smaller value; otherwise both are taken as they are.
            if (values[pos-5+baseIndex]>values[pos-3+baseIndex]*toleranceSquared) {
                sum=0.5*(values[pos-7+baseIndex]-values[pos-3+baseIndex]+values[pos-5+baseIndex]);
                temp=values[pos-3+baseIndex]*(values[pos-5+baseIndex]/sum);
                // Both branches compute the same value, values[pos-3]*e/(s*(1+sqrt(1+t/s))). Since
                // s*(1+sqrt(1+t/s)) equals s+sqrt(s)*sqrt(s+t), the second form avoids the ratio
                // t/s when t exceeds s and never squares s.
                if (temp<=sum) {
                    temp=values[pos-3+baseIndex]*(values[pos-5+baseIndex]/(sum*(1d+System.Math.Sqrt(1d+temp/sum))));
                }
                else {
                    temp=values[pos-3+baseIndex]*(values[pos-5+baseIndex]/(sum+System.Math.Sqrt(sum)*System.Math.Sqrt(sum+temp)));
                }
                // The new pair keeps the product of the old pair: new smaller times new larger
                // equals old smaller times old larger.
                sum=values[pos-7+baseIndex]+(temp+values[pos-5+baseIndex]);
                values[pos-3+baseIndex]=values[pos-3+baseIndex]*(values[pos-7+baseIndex]/sum);
                values[pos-7+baseIndex]=sum;
            }
            values[4*last-7+baseIndex]=values[pos-7+baseIndex]+shift;
            values[4*last-3+baseIndex]=values[pos-3+baseIndex]+shift;
            last=last-2;
        }
        // Reversal is considered only before any shift is taken or after something has deflated.
        // It happens when the first value is less than two thirds of the last.
        if (minValue<=0d || last<originalLast) {
            if (1.5*values[4*first+pingPong-3+baseIndex]<values[4*last+pingPong-3+baseIndex]) {
                // Entry k is swapped with entry first+last-k. The two coupling slots pair with
                // mirror-index-5 and -4 rather than -1 and 0 because couplings sit between entries
                // and move one row over when the order flips.
                mirror=4*(first+last);
                index=4*first;
                for (; index<=2*(first+last-1); index+=4) {
                    swap=values[index-3+baseIndex];
                    values[index-3+baseIndex]=values[mirror-index-3+baseIndex];
                    values[mirror-index-3+baseIndex]=swap;
                    swap=values[index-2+baseIndex];
                    values[index-2+baseIndex]=values[mirror-index-2+baseIndex];
                    values[mirror-index-2+baseIndex]=swap;
                    swap=values[index-1+baseIndex];
                    values[index-1+baseIndex]=values[mirror-index-5+baseIndex];
                    values[mirror-index-5+baseIndex]=swap;
                    swap=values[index+baseIndex];
                    values[index+baseIndex]=values[mirror-index-4+baseIndex];
                    values[mirror-index-4+baseIndex]=swap;
                }
                if (last-first<=4) {
                    values[4*last+pingPong-1+baseIndex]=values[4*first+pingPong-1+baseIndex];
                    values[4*last-pingPong+baseIndex]=values[4*first-pingPong+baseIndex];
                }
                minValue2=System.Math.Min(minValue2,values[4*last+pingPong-1+baseIndex]);
                values[4*last+pingPong-1+baseIndex]=System.Math.Min(values[4*last+pingPong-1+baseIndex],System.Math.Min(values[4*first+pingPong-1+baseIndex],values[4*first+pingPong+3+baseIndex]));
                values[4*last-pingPong+baseIndex]=System.Math.Min(values[4*last-pingPong+baseIndex],System.Math.Min(values[4*first-pingPong+baseIndex],values[4*first-pingPong+4+baseIndex]));
                maxValue=System.Math.Max(maxValue,System.Math.Max(values[4*first+pingPong-3+baseIndex],values[4*first+pingPong+1+baseIndex]));
                // -0d compares equal to 0, so the minValue<0 test below is false after a reversal.
                minValue=-0d;
            }
        }
        bool accepted=false;
        // Attempts a shifted sweep when minValue is negative or the smallest trailing value is
        // large against safeMinimum times maxValue. Otherwise the unshifted fallback below runs.
        if (minValue<0d || safeMinimum*maxValue<System.Math.Min(values[4*last+pingPong-1+baseIndex],System.Math.Min(values[4*last+pingPong-9+baseIndex],minValue2+values[4*last-pingPong+baseIndex]))) {
            limitSet.ComputeStep(first,last,values,offset,pingPong,originalLast,minValue,minValue1,minValue2,lastValue,lastValue1,lastValue2,ref step,ref shiftType,ref gain);
            while (true) {
                sweepSolver.SolveSweep(first,last,ref values,offset,pingPong,step,ref minValue,ref minValue1,ref minValue2,ref lastValue,ref lastValue1,ref lastValue2,ieee);
                // Each sweep is counted as last-first+2 divisions.
                divisions=divisions+(last-first+2);
                iterations=iterations+1;
                if (minValue>=0d && minValue1>0d) {
                    accepted=true;
                    break;
                }
                // Accepts a slightly negative result when the last coupling term and lastValue are
                // both within tolerance of the shift. The tiny entry is then set to zero.
                if (minValue<0d && minValue1>0d && values[4*(last-1)-pingPong+baseIndex]<tolerance*(shift+lastValue1) && System.Math.Abs(lastValue)<tolerance*shift) {
                    values[4*(last-1)-pingPong+2+baseIndex]=0d;
                    minValue=0d;
                    accepted=true;
                    break;
                }
                if (minValue<0d) {
                    failures=failures+1;
                    // Each failure lowers shiftType by 11 or 12. If it starts at 0 and takes the
                    // -11 branch each time, the fourth failure sees -33 and retries with a zero
                    // step.
                    if (shiftType<-22) {
                        step=0d;
                    }
                    else if (minValue1>0d) {
                        // Moves the step toward the overshoot and shrinks it by a 2-epsilon margin
                        // so the retry lands just below the limit.
                        step=(step+minValue)*(1d-2d*epsilon);
                        shiftType=shiftType-11;
                    }
                    else {
                        step=step*0.25;
                        shiftType=shiftType-12;
                    }
                }
                else {
                    // NaN fails both the >=0 and <0 tests and lands here, and it is retried with a
                    // zero step. A non-NaN result here has minValue1 not above 0, and it leaves
                    // unaccepted for the fallback.
                    if (!double.IsNaN(minValue)) {
                        break;
                    }
                    step=0d;
                }
            }
        }
        // Runs when the shifted sweep was skipped or ended unaccepted. In that case the step taken
        // is zero.
        if (!accepted) {
            splineCalculator.ComputeSplineCoefficients(first,last,ref values,offset,pingPong,ref minValue,ref minValue1,ref minValue2,ref lastValue,ref lastValue1,ref lastValue2);
            divisions=divisions+(last-first+2);iterations=iterations+1;
            step=0d;
        }
        // Adds the step to shift with compensated summation, keeping the lost low-order bits in
        // shiftError. With shift=1, step=0.5 and error 0, the result is sum 1.5 and error back to
        // 0.
        if (step<shift) {
            shiftError=shiftError+step;
            sum=shift+shiftError;
            shiftError=shiftError+-(sum-shift);
        }
        else {
            sum=shift+step;
            shiftError=shift-(sum-step)+shiftError;
        }
        shift=sum;
    }
}
internal sealed class DrawingFileReader:LoaderBase {
    public string Owner;
    public string Creator;
    public string Description;
    public string Keywords;
    public System.DateTime CreatedDate;
    public string Author;
    public string Revision;
    public double UnitScale;
    public devDept.Geometry.linearUnitsType Units;
    public System.Collections.Generic.List<Entity2> Entities;
    public DrawingFileReader(){
    }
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
        lineNumber=0;
        int lineCount=0;
        // First pass counts lines as the progress total. Resetting Position afterwards needs a
        // seekable stream.
        while (reader.ReadLine()!=null) {
            lineCount++;
        }
        stream.Position=0;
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
            // Records shorter than 80 columns are skipped, with no progress report and no
            // lineNumber increment.
            if (line.Length>=80) {
                // Column 73 holds the section letter.
                section=line[72];
                int markerIndex;
                string levelText;
                int length,year,month,day,hour,minute,second,shortYear,month2,day2,hour2,minute2,second2;
                string labelText;
                int directoryPointer;
                switch (section) {
                    case 'G':
                        globalSection.Append(line,0,72);
                        break;
                    case 'D':
                        if (!headerParsed) {
                              // Global lines come before directory lines, so the header is parsed
                              // once, at the first 'D' record. A file without 'D' records keeps
                              // the defaults set above.
                              fields=new System.Collections.Generic.List<string>(globalSection.ToString().Split(',',System.StringSplitOptions.None));
                              // A field of the form count, 'H', text may have been split at
                              // separators inside its text. Following fields are appended back,
                              // joined by the separator string, until the text reaches the counted
                              // length.
                              for (fieldIndex=0;fieldIndex<fields.Count-1;fieldIndex++) {
                                  if (fields[fieldIndex].Contains(StringResources.GetString(923159378))) {
                                      markerIndex=fields[fieldIndex].IndexOf('H');
                                      length=StringCodec.ParseLengthPrefix(fields[fieldIndex].Substring(0,markerIndex));
                                      while (fields[fieldIndex].Length-markerIndex-1<length) {
                                          fields[fieldIndex]=fields[fieldIndex]+StringResources.GetString(923167762)+fields[fieldIndex+1];
                                          fields.RemoveAt(fieldIndex+1);
                                      }
                                  }
                              }
                              // Fields used: 2-5 text, 12 scale, 13 unit code, 17 date, and 20-21
                              // only when present.
                              if (fields.Count>12) {
                    Owner=StringCodec.StripBeforeMarker(fields[2]);
                    Creator=StringCodec.StripBeforeMarker(fields[3]);
                    Description=StringCodec.StripBeforeMarker(fields[4]);
                    Keywords=StringCodec.StripBeforeMarker(fields[5]);
                    // Tries a 15-character date with a four-digit year and a separator at position
                    // 8, then a 13-character form with a two-digit year.
                    dateText=fields.Count>17 ? StringCodec.StripBeforeMarker(fields[17]) : string.Empty;
                    try {
                        year=System.Convert.ToInt32(dateText.Substring(0,4));
                        month=System.Convert.ToInt32(dateText.Substring(4,2));
                        day=System.Convert.ToInt32(dateText.Substring(6,2));
                        hour=System.Convert.ToInt32(dateText.Substring(9,2));
                        minute=System.Convert.ToInt32(dateText.Substring(11,2));
                        second=System.Convert.ToInt32(dateText.Substring(13,2));
                        CreatedDate=new System.DateTime(year,month,day,hour,minute,second);
                    }
                    catch (System.Exception) {
                        try {
                            shortYear=System.Convert.ToInt32(dateText.Substring(0,2));
                            month2=System.Convert.ToInt32(dateText.Substring(2,2));
                            day2=System.Convert.ToInt32(dateText.Substring(4,2));
                            hour2=System.Convert.ToInt32(dateText.Substring(7,2));
                            minute2=System.Convert.ToInt32(dateText.Substring(9,2));
                            second2=System.Convert.ToInt32(dateText.Substring(11,2));
                            // Two-digit years are widened by the invariant calendar's
                            // two-digit-year window.
                            CreatedDate=new System.DateTime(System.Globalization.CultureInfo.InvariantCulture.Calendar.ToFourDigitYear(shortYear),month2,day2,hour2,minute2,second2);
                        }
                        catch (System.Exception) {
                            // If both date forms fail, only a log line is written and CreatedDate
                            // keeps its previous value.
                            log.AppendLine(devDept.Eyeshot.Translators.ReadFileAsyncWithBlocksAndLayers.sourceTag);
                        }
                    }
                    // Exponents written with 'D' become 'E', so "1.0D2" parses as 100.
                    UnitScale=devDept.Geometry.Utility.DoubleParse(fields[12].Replace('D','E'));
                    // Codes not listed, including 3, map to NotSupported.
                    switch (StringCodec.ParseLengthPrefix(fields[13])) {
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
                              if (fields.Count>21) {
                                  Author=StringCodec.StripBeforeMarker(fields[20]);
                                  Revision=StringCodec.StripBeforeMarker(fields[21]);
                              }
                              }
                        headerParsed=true;
                    }
                    levelText=line.Substring(32,8);
                    level=-1;
                    if (levelText!=StringResources.GetString(923234068)) {
                        level=StringCodec.ParseLengthPrefix(levelText);
                    }
                    transformText=line.Substring(48,8);
                    transformIndex=-1;
                    // Either sentinel string leaves the transform index at -1.
                    if (transformText!=StringResources.GetString(923234068) && transformText!=StringResources.GetString(923234053)) {
                        transformIndex=StringCodec.ParseLengthPrefix(transformText);
                    }
                    visible=false;
                    int blankStatus;
                    // A failed parse leaves 0, so an unreadable status counts as visible.
                    System.Int32.TryParse(line.Substring(64,2),out blankStatus);
                    if (blankStatus==0) {
                        visible=true;
                    }
                    dependent=false;
                    sequenceNumber=StringCodec.ParseLengthPrefix(line.Substring(73,7));
                    // The second directory line is read here and counted in lineNumber.
                    string secondLine=reader.ReadLine();
                    lineNumber++;
                    // A failed parse sets color or form to 0.
                    System.Int32.TryParse(secondLine.Substring(16,8),out color);
                    System.Int32.TryParse(secondLine.Substring(32,8),out form);
                    labelText=secondLine.Substring(56,8);
                    // Only columns 6-8 of the type field are read.
                    entityType=StringCodec.ParseLengthPrefix(line.Substring(5,3));
                        entity=null;
                        // Unknown types still get a placeholder entity so that list positions stay
                        // aligned with directory order, which the pointer/2 lookup relies on.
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
                            default:
                                  entity=new Entity2(StringResources.GetString(923234295),false,StringResources.GetString(923162260),System.Drawing.Color.Black);
                                break;
                        }
                        entity.SetComment(labelText);
                        Entities.Add(entity);
                        break;
                    case 'P':
                              // Columns 65-72 point back to the entity's first directory line.
                              directoryPointer=StringCodec.ParseLengthPrefix(line.Substring(64,8));
                              parameterData=new System.Text.StringBuilder(1000);
                              parameterData.Append(line.Substring(0,64).Trim());
                              terminatorIndex=line.IndexOf(';');
                              while (terminatorIndex<0) {
                                  line=reader.ReadLine();
                                  lineNumber++;
                                  parameterLine=line.Substring(0,64).Trim();
                                  terminatorIndex=parameterLine.LastIndexOf(';');
                                  // A ';' that is not the last non-blank character, for example
                                  // inside text, does not end the record.
                                  if (terminatorIndex!=-1 && terminatorIndex!=parameterLine.Length-1) {
                                      terminatorIndex=-1;
                                  }
                                  parameterData.Append(parameterLine);
                              }
                              // Each directory entry spans two lines, so pointers are odd and
                              // pointer/2 is the zero-based list index. For example, pointer 1
                              // gives 0 and pointer 3 gives 1.
                              int entityIndex=directoryPointer/2;
                              // Pointers outside the list are ignored. Parameters are applied only
                              // to entities whose directory record came earlier.
                              if (entityIndex>=0 && entityIndex<Entities.Count) {
                                  // The whole list is passed so that the entity can resolve
                                  // references to other entities.
                                  Entities[entityIndex].ProcessChildren(parameterData.ToString(),Entities);
                              }
                        break;
                    default:
                        break;
                }
                // A false return from the progress callback stops parsing and makes the method
                // return false.
                if (!ReportProgress(lineNumber,lineCount)) {
                    return false;
                }
                lineNumber++;
            }
        }
        return true;
    }
}
internal sealed class Workspace {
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
        centerBase=-1+centersOffset;
        leftBase=-1+leftOffset;
        rightBase=-1+rightOffset;
        // Depth is log2(count/(leafSize+1)). With count 100 and leafSize 10 that is about 3.18,
        // giving 4 levels and 15 nodes. Count 5 with leafSize 10 gives 0 levels, yet the root is
        // still written and nodeCount is 1.
        depth=System.Math.Log(System.Convert.ToDouble(System.Math.Max(1,count))/System.Convert.ToDouble(leafSize+1))/System.Math.Log(2d);
        levels=System.Convert.ToInt32(System.Math.Truncate(depth))+1;
        half=count/2;
        // Root covers positions 1..count with center half+1. Count 100 gives center 51, 50 items
        // on the left and 49 on the right.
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
                left+=2;
                right+=2;
                // Nodes use heap order: node p has children 2p and 2p+1, and the arrays need
                // nodeCount slots from each offset.
                parent=levelNodes+half;
                leftSizes[left+leftBase]=leftSizes[parent+leftBase]/2;
                rightSizes[left+rightBase]=leftSizes[parent+leftBase]-leftSizes[left+leftBase]-1;
                // Left child of the 100-item root holds 50 items with center 51-24-1=26. The right
                // child has center 51+24+1=76.
                centers[left+centerBase]=centers[parent+centerBase]-rightSizes[left+rightBase]-1;
                leftSizes[right+leftBase]=rightSizes[parent+rightBase]/2;
                rightSizes[right+rightBase]=rightSizes[parent+rightBase]-leftSizes[right+leftBase]-1;
                centers[right+centerBase]=centers[parent+centerBase]+leftSizes[right+leftBase]+1;
            }
            levelNodes*=2;
        }
        nodeCount=levelNodes*2-1;
    }
}
