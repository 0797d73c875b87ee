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
