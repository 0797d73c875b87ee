/*
 * Finds one root of a secular equation 1/rho + sum of weights[j]^2/(poles[j] - root) = 0 by
 * safeguarded, bracketed iteration with a tolerance read from injected parameters. The same file
 * holds several unrelated helpers. A capacity-bounded history notifies listeners on every write
 * and step. A layout adds one circular profile child. A routine applies a sequence of plane
 * rotations to two strided vectors. A bundle flattens a 4x3 transform next to its segments and
 * payload. A plain holder groups contours with three counters. SplineSolver holds the only
 * cross-call state: a three-slot workspace passed to its channel source.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

/// <summary>
/// Tracks how far a reader has moved back from the newest entry (position) and how many older
/// entries remain reachable (depth), and raises the change event after every write, step or reset.
/// </summary>
internal sealed class ObservableHistory<T0> : CircularBuffer<T0>
{
    /// <summary>
    /// Change listeners, read and replaced through AddChanged and RemoveChanged rather than
    /// assigned directly.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EventHandler changed;
    /// <summary>
    /// Number of steps taken back from the newest write; each Write and ResetPosition sets it to 0.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int position;
    /// <summary>
    /// Count of entries available for stepping back; Write raises it by one, but never past
    /// items.Length - 1.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int depth;

    public ObservableHistory(int capacity) : base(capacity)
    {
    }

    /// <summary>
    /// Combines the handler into the delegate and publishes it with CompareExchange, retrying
    /// whenever another thread replaced the field between the read and the exchange.
    /// </summary>
    public void AddChanged(EventHandler handler)
    {
        EventHandler prior = changed;
        EventHandler current;
        do
        {
            current = prior;
            EventHandler combined = (EventHandler)Delegate.Combine(current, handler);
            prior = Interlocked.CompareExchange(ref changed, combined, current);
        }
        while (!ReferenceEquals(prior, current));
    }

    /// <summary>
    /// Mirror of AddChanged using Delegate.Remove; removing a handler that was never added leaves
    /// the delegate as it was, and the loop still ends.
    /// </summary>
    public void RemoveChanged(EventHandler handler)
    {
        EventHandler prior = changed;
        EventHandler current;
        do
        {
            current = prior;
            EventHandler reduced = (EventHandler)Delegate.Remove(current, handler);
            prior = Interlocked.CompareExchange(ref changed, reduced, current);
        }
        while (!ReferenceEquals(prior, current));
    }

    /// <summary>
    /// Reads the field once through the null-conditional call, so a concurrent removal between
    /// check and call cannot throw; nothing happens with no listeners.
    /// </summary>
    private void OnChanged()
    {
        changed?.Invoke(this, EventArgs.Empty);
    }

    public int Position()
    {
        return position;
    }

    private void SetPosition(int value)
    {
        position = value;
    }

    public int Depth()
    {
        return depth;
    }

    private void SetDepth(int value)
    {
        depth = value;
    }

    /// <summary>
    /// Needs depth above 1, so at least one older entry stays behind the one currently in view.
    /// </summary>
    public bool CanStepBack()
    {
        return Depth() > 1;
    }

    /// <summary>
    /// Forward is possible only after at least one StepBack not yet undone by a Write or reset.
    /// </summary>
    public bool CanStepForward()
    {
        return Position() > 0;
    }

    /// <summary>
    /// Appending discards any forward steps by setting position to 0. Example with items.Length 4:
    /// successive writes give depth 1, 2, 3, 3.
    /// </summary>
    public override void Write(T0 value)
    {
        // The cap keeps depth from exceeding the slots a full buffer can hold behind the newest
        // entry.
        if (Depth() < items.Length - 1)
        {
            int current = Depth();
            SetDepth(current + 1);
        }
        SetPosition(0);
        base.Write(value);
        OnChanged();
    }

    /// <summary>
    /// Depth is clamped at 0 and position grows by one before the base class moves. Listeners see
    /// the state after the move.
    /// </summary>
    public override T0 StepBack()
    {
        SetDepth(Math.Max(0, Depth() - 1));
        int current = Position();
        SetPosition(current + 1);
        T0 result = base.StepBack();
        OnChanged();
        return result;
    }

    /// <summary>
    /// Reverses StepBack: depth grows by one and position shrinks, clamped at 0. The base class
    /// returns the entry moved to.
    /// </summary>
    public override T0 StepForward()
    {
        int current = Depth();
        SetDepth(current + 1);
        SetPosition(Math.Max(0, Position() - 1));
        T0 result = base.StepForward();
        OnChanged();
        return result;
    }

    /// <summary>
    /// Returns to the newest entry's position without touching depth or the buffer, then notifies
    /// listeners.
    /// </summary>
    public void ResetPosition()
    {
        SetPosition(0);
        OnChanged();
    }
}

/// <summary>
/// Layout whose only child, when built with dimensions, is one circular profile; the parameterless
/// constructor adds no children.
/// </summary>
internal sealed class SketchLine2 : LayoutBase
{
    public SketchLine2()
    {
    }

    public SketchLine2(double width, double height)
    {
        Cutter profile = new CircularProfile(width, height);
        // Places the profile at half the width horizontally and at full height, with zero on the
        // third axis, then records the height in hky.
        AddChild(profile, width / 2d, height, 0d);
        hky = height;
    }
}

/// <summary>
/// Solves for one root of the secular function with poles and weights given as 1-based slices of
/// caller arrays. Two-pole problems and three-pole step computations go to injected collaborators.
/// </summary>
internal sealed class SplineSolver
{
    private AdapterFactory parameters;
    private TangentSolver tangentSolver;
    private ChannelSource channelSource;
    /// <summary>
    /// Scratch coefficients for the three-pole step. Every call on this instance reuses the same
    /// array and overwrites slots 0 and 2 from the neighbours and slot 1 from the pivot weight.
    /// </summary>
    private double[] workspace = new double[3];

    public SplineSolver(AdapterFactory parameters, TangentSolver tangentSolver, ChannelSource channelSource)
    {
        this.parameters = parameters;
        this.tangentSolver = tangentSolver;
        this.channelSource = channelSource;
    }

    /// <summary>
    /// Builds the default collaborator graph. MachineParameters, ArrayReader, LevelEstimator and
    /// Pipeline share one Context, and the factory supplies the convergence tolerance.
    /// </summary>
    public SplineSolver()
    {
        StringMatcher matcher = new StringMatcher();
        Context context = new Context();
        TangentSolver tangent = new TangentSolver();
        MachineParameters machine = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator estimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machine, reader, estimator);
        AdapterFactory factory = new AdapterFactory(matcher, pipeline);
        ChannelSource channel = new ChannelSource(factory);
        parameters = factory;
        tangentSolver = tangent;
        channelSource = channel;
    }

    /// <summary>
    /// Computes the index-th root, counted 1-based, as an anchor pole plus an offset tau. On
    /// return, shifts[j] holds poles[j] - root for every j. Status 0 means converged. Status 1
    /// means 30 iterations ran out, with the last estimate still stored. A nonzero status from the
    /// channel source returns at once without writing root. Poles are taken in increasing order.
    /// </summary>
    public void SolveKnotRoot(int count, int index, double[] poles, int polesOffset, double[] weights, int weightsOffset, ref double[] shifts, int shiftsOffset, double rho, ref double root, ref int status)
    {
        // Subtracting 1 from each offset lets the loops index from 1 through count.
        int dBase = polesOffset - 1;
        int zBase = weightsOffset - 1;
        int sBase = shiftsOffset - 1;
        int j;
        int pivot;
        int iteration;
        double temp;
        double qa, qb, qc;
        double tau;
        double step = 0d;
        double lower, upper, midpoint, gap;
        double psi, dPsi, phi, dPhi, secular, errorBound;

        // Status starts cleared, so only the iteration limit or the channel source can set it.
        status = 0;
        // With one pole the root is closed form. Example: poles 2, weight 0.5, rho 4 gives 2 +
        // 4*0.25 = 3, and the single shift is set to 1.
        if (count == 1)
        {
            root = poles[1 + dBase] + rho * weights[1 + zBase] * weights[1 + zBase];
            shifts[1 + sBase] = 1d;
            return;
        }
        // Two poles are handed to the tangent solver, which fills shifts and root itself.
        if (count == 2)
        {
            tangentSolver.SolveTangent(index, poles, polesOffset, weights, weightsOffset, ref shifts, shiftsOffset, rho, ref root);
            return;
        }

        // Relative tolerance. A root is accepted when the secular value is within eps times the
        // accumulated rounding bound errorBound.
        double eps = parameters.GetParameter(StringResources.GetString(923160827));
        double inverseRho = 1d / rho;

        // The last root lies above the largest pole, within rho of it, so its bracket is (0, rho]
        // measured from poles[count].
        if (index == count)
        {
            pivot = count - 1;
            iteration = 1;
            // The sign of the function at rho/2 past the last pole tells which half of (0, rho]
            // holds the root.
            midpoint = rho / 2d;
            for (j = 1; j <= count; j++)
            {
                shifts[j + sBase] = poles[j + dBase] - poles[index + dBase] - midpoint;
            }
            psi = 0d;
            for (j = 1; j <= count - 2; j++)
            {
                psi += weights[j + zBase] * weights[j + zBase] / shifts[j + sBase];
            }
            qc = inverseRho + psi;
            secular = qc + weights[pivot + zBase] * weights[pivot + zBase] / shifts[pivot + sBase]
                + weights[count + zBase] * weights[count + zBase] / shifts[count + sBase];
            // A non-positive value at the midpoint puts the root in (rho/2, rho]. If qc does not
            // exceed the two-pole value at rho, the search starts at rho itself.
            if (secular <= 0d)
            {
                temp = weights[count - 1 + zBase] * weights[count - 1 + zBase] / (poles[count + dBase] - poles[count - 1 + dBase] + rho)
                    + weights[count + zBase] * weights[count + zBase] / rho;
                if (qc <= temp)
                {
                    tau = rho;
                }
                else
                {
                    gap = poles[count + dBase] - poles[count - 1 + dBase];
                    qa = -qc * gap + weights[count - 1 + zBase] * weights[count - 1 + zBase] + weights[count + zBase] * weights[count + zBase];
                    qb = weights[count + zBase] * weights[count + zBase] * gap;
                    // Both formulas give the same root of qc*t^2 - qa*t - qb = 0. The one chosen
                    // adds the square root to a same-signed term, avoiding cancellation.
                    if (qa < 0d)
                        tau = 2d * qb / (Math.Sqrt(qa * qa + 4d * qb * qc) - qa);
                    else
                        tau = (qa + Math.Sqrt(qa * qa + 4d * qb * qc)) / (2d * qc);
                }
                lower = midpoint;
                upper = rho;
            }
            else
            {
                gap = poles[count + dBase] - poles[count - 1 + dBase];
                qa = -qc * gap + weights[count - 1 + zBase] * weights[count - 1 + zBase] + weights[count + zBase] * weights[count + zBase];
                qb = weights[count + zBase] * weights[count + zBase] * gap;
                if (qa < 0d)
                    tau = 2d * qb / (Math.Sqrt(qa * qa + 4d * qb * qc) - qa);
                else
                    tau = (qa + Math.Sqrt(qa * qa + 4d * qb * qc)) / (2d * qc);
                // A positive value at the midpoint confines the root to (0, rho/2].
                lower = 0d;
                upper = midpoint;
            }

            // The shifts now hold poles[j] minus the current estimate, so every later sum divides
            // by the distance to the root guess.
            for (j = 1; j <= count; j++)
            {
                shifts[j + sBase] = poles[j + dBase] - poles[index + dBase] - tau;
            }

            dPsi = 0d;
            psi = 0d;
            errorBound = 0d;
            // Psi gathers poles 1..count-1 with their derivative terms, and phi takes only the
            // last pole. The running psi partial sums feed the rounding bound.
            for (j = 1; j <= pivot; j++)
            {
                temp = weights[j + zBase] / shifts[j + sBase];
                psi += weights[j + zBase] * temp;
                dPsi += temp * temp;
                errorBound += psi;
            }
            errorBound = Math.Abs(errorBound);
            temp = weights[count + zBase] / shifts[count + sBase];
            phi = weights[count + zBase] * temp;
            dPhi = temp * temp;
            // Bound on the rounding error in the secular value, built from the partial sums, the
            // term sizes and tau times the derivative.
            errorBound = 8d * (-phi - psi) + errorBound - phi + inverseRho + Math.Abs(tau) * (dPsi + dPhi);
            secular = inverseRho + phi + psi;

            // Converged on the initial guess, so the iteration is skipped.
            if (Math.Abs(secular) <= eps * errorBound)
            {
                root = poles[index + dBase] + tau;
                return;
            }
            // The sign of the function shows which side of tau the root is on, so the bracket
            // shrinks toward it.
            if (secular <= 0d)
                lower = Math.Max(lower, tau);
            else
                upper = Math.Min(upper, tau);

            iteration++;
            // Builds a quadratic model from the two largest poles and the derivative sums. Its
            // root near zero is the proposed step.
            qc = secular - shifts[count - 1 + sBase] * dPsi - shifts[count + sBase] * dPhi;
            qa = (shifts[count - 1 + sBase] + shifts[count + sBase]) * secular - shifts[count - 1 + sBase] * shifts[count + sBase] * (dPsi + dPhi);
            qb = shifts[count - 1 + sBase] * shifts[count + sBase] * secular;
            // Only this first step flips a negative qc and falls back to moving to the upper bound
            // when qc is zero.
            if (qc < 0d)
                qc = Math.Abs(qc);
            if (qc == 0d)
                step = upper - tau;
            else if (qa >= 0d)
                step = (qa + Math.Sqrt(Math.Abs(qa * qa - 4d * qb * qc))) / (2d * qc);
            else
                step = 2d * qb / (qa - Math.Sqrt(Math.Abs(qa * qa - 4d * qb * qc)));
            // A step in the same direction as the function's sign goes away from the root, so a
            // Newton step -secular/derivative replaces it.
            if (secular * step > 0d)
                step = -secular / (dPsi + dPhi);
            temp = tau + step;
            // A step leaving [lower, upper] is replaced by half the distance to the bound on the
            // side where the root lies.
            if (temp > upper || temp < lower)
            {
                if (secular < 0d)
                    step = (upper - tau) / 2d;
                else
                    step = (lower - tau) / 2d;
            }
            // Moving every shift by the step keeps shifts[j] equal to poles[j] minus the new
            // estimate without recomputing from the poles.
            for (j = 1; j <= count; j++)
            {
                shifts[j + sBase] -= step;
            }
            tau += step;

            dPsi = 0d;
            psi = 0d;
            errorBound = 0d;
            for (j = 1; j <= pivot; j++)
            {
                temp = weights[j + zBase] / shifts[j + sBase];
                psi += weights[j + zBase] * temp;
                dPsi += temp * temp;
                errorBound += psi;
            }
            errorBound = Math.Abs(errorBound);
            temp = weights[count + zBase] / shifts[count + sBase];
            phi = weights[count + zBase] * temp;
            dPhi = temp * temp;
            errorBound = 8d * (-phi - psi) + errorBound - phi + inverseRho + Math.Abs(tau) * (dPsi + dPhi);
            secular = inverseRho + phi + psi;

            iteration++;
            // The iteration count starts at 3 here, so at most 28 more tests run before giving up.
            for (; iteration <= 30; iteration++)
            {
                if (Math.Abs(secular) <= eps * errorBound)
                {
                    root = poles[index + dBase] + tau;
                    return;
                }
                if (secular <= 0d)
                    lower = Math.Max(lower, tau);
                else
                    upper = Math.Min(upper, tau);

                qc = secular - shifts[count - 1 + sBase] * dPsi - shifts[count + sBase] * dPhi;
                qa = (shifts[count - 1 + sBase] + shifts[count + sBase]) * secular - shifts[count - 1 + sBase] * shifts[count + sBase] * (dPsi + dPhi);
                qb = shifts[count - 1 + sBase] * shifts[count + sBase] * secular;
                if (qa >= 0d)
                    step = (qa + Math.Sqrt(Math.Abs(qa * qa - 4d * qb * qc))) / (2d * qc);
                else
                    step = 2d * qb / (qa - Math.Sqrt(Math.Abs(qa * qa - 4d * qb * qc)));
                if (secular * step > 0d)
                    step = -secular / (dPsi + dPhi);
                temp = tau + step;
                if (temp > upper || temp < lower)
                {
                    if (secular < 0d)
                        step = (upper - tau) / 2d;
                    else
                        step = (lower - tau) / 2d;
                }
                for (j = 1; j <= count; j++)
                {
                    shifts[j + sBase] -= step;
                }
                tau += step;

                dPsi = 0d;
                psi = 0d;
                errorBound = 0d;
                for (j = 1; j <= pivot; j++)
                {
                    temp = weights[j + zBase] / shifts[j + sBase];
                    psi += weights[j + zBase] * temp;
                    dPsi += temp * temp;
                    errorBound += psi;
                }
                errorBound = Math.Abs(errorBound);
                temp = weights[count + zBase] / shifts[count + sBase];
                phi = weights[count + zBase] * temp;
                dPhi = temp * temp;
                errorBound = 8d * (-phi - psi) + errorBound - phi + inverseRho + Math.Abs(tau) * (dPsi + dPhi);
                secular = inverseRho + phi + psi;
            }
            // Out of iterations: status flags non-convergence, but the latest estimate is still
            // returned.
            status = 1;
            root = poles[index + dBase] + tau;
            return;
        }

        // Interior root, strictly between poles[index] and poles[index+1]. Example: poles 1 and 3
        // give gap 2, and the function is first evaluated at 2.
        iteration = 1;
        int next = index + 1;
        gap = poles[next + dBase] - poles[index + dBase];
        midpoint = gap / 2d;
        for (j = 1; j <= count; j++)
        {
            shifts[j + sBase] = poles[j + dBase] - poles[index + dBase] - midpoint;
        }
        psi = 0d;
        for (j = 1; j <= index - 1; j++)
        {
            psi += weights[j + zBase] * weights[j + zBase] / shifts[j + sBase];
        }
        phi = 0d;
        // Phi sums the poles right of the pair and psi those left of it. The pair's own two terms
        // are added separately below.
        for (j = count; j >= index + 2; j--)
        {
            phi += weights[j + zBase] * weights[j + zBase] / shifts[j + sBase];
        }
        qc = inverseRho + psi + phi;
        secular = qc + weights[index + zBase] * weights[index + zBase] / shifts[index + sBase]
            + weights[next + zBase] * weights[next + zBase] / shifts[next + sBase];

        bool fromLeft;
        // A positive value at the midpoint places the root in the left half, so tau is measured
        // from poles[index] within (0, gap/2]. Otherwise it is measured from poles[index+1] within
        // [-gap/2, 0).
        if (secular > 0d)
        {
            fromLeft = true;
            qa = qc * gap + weights[index + zBase] * weights[index + zBase] + weights[next + zBase] * weights[next + zBase];
            qb = weights[index + zBase] * weights[index + zBase] * gap;
            if (qa > 0d)
                tau = 2d * qb / (qa + Math.Sqrt(Math.Abs(qa * qa - 4d * qb * qc)));
            else
                tau = (qa - Math.Sqrt(Math.Abs(qa * qa - 4d * qb * qc))) / (2d * qc);
            lower = 0d;
            upper = midpoint;
        }
        else
        {
            fromLeft = false;
            qa = qc * gap - weights[index + zBase] * weights[index + zBase] - weights[next + zBase] * weights[next + zBase];
            qb = weights[next + zBase] * weights[next + zBase] * gap;
            if (qa < 0d)
                tau = 2d * qb / (qa - Math.Sqrt(Math.Abs(qa * qa + 4d * qb * qc)));
            else
                tau = -(qa + Math.Sqrt(Math.Abs(qa * qa + 4d * qb * qc))) / (2d * qc);
            lower = -midpoint;
            upper = 0d;
        }

        // Offsets are taken from the nearer pole, which keeps the differences near the root small
        // and accurate.
        double anchor = fromLeft ? poles[index + dBase] : poles[next + dBase];
        for (j = 1; j <= count; j++)
        {
            shifts[j + sBase] = poles[j + dBase] - anchor - tau;
        }

        // The pivot is the pole the root is nearest. Psi covers the poles before it and phi the
        // poles after it, and its own term is added separately.
        pivot = fromLeft ? index : index + 1;
        int before = pivot - 1;
        int after = pivot + 1;

        dPsi = 0d;
        psi = 0d;
        errorBound = 0d;
        for (j = 1; j <= before; j++)
        {
            temp = weights[j + zBase] / shifts[j + sBase];
            psi += weights[j + zBase] * temp;
            dPsi += temp * temp;
            errorBound += psi;
        }
        errorBound = Math.Abs(errorBound);
        dPhi = 0d;
        phi = 0d;
        for (j = count; j >= after; j--)
        {
            temp = weights[j + zBase] / shifts[j + sBase];
            phi += weights[j + zBase] * temp;
            dPhi += temp * temp;
            errorBound += phi;
        }
        secular = inverseRho + phi + psi;

        // A three-pole model is used when the function's sign at the first guess points away from
        // the anchor pole, but never when the pivot is the first or last pole, which lack a
        // neighbour on one side.
        bool useThreePoles = false;
        if (fromLeft)
        {
            if (secular < 0d)
                useThreePoles = true;
        }
        else if (secular > 0d)
        {
            useThreePoles = true;
        }
        if (pivot == 1 || pivot == count)
            useThreePoles = false;

        temp = weights[pivot + zBase] / shifts[pivot + sBase];
        double derivative = dPsi + dPhi + temp * temp;
        temp *= weights[pivot + zBase];
        secular += temp;
        // The interior rounding bound counts rho's reciprocal twice and the pivot term three
        // times, plus tau times the full derivative.
        errorBound = 8d * (phi - psi) + errorBound + 2d * inverseRho + 3d * Math.Abs(temp) + Math.Abs(tau) * derivative;

        if (Math.Abs(secular) <= eps * errorBound)
        {
            root = anchor + tau;
            return;
        }
        if (secular <= 0d)
            lower = Math.Max(lower, tau);
        else
            upper = Math.Min(upper, tau);

        iteration++;
        double ratio;
        // Two-pole model: a quadratic through the pair's poles, with the other side's derivative
        // weighted by the squared pivot ratio.
        if (!useThreePoles)
        {
            if (fromLeft)
                qc = secular - shifts[next + sBase] * derivative - (poles[index + dBase] - poles[next + dBase]) * Math.Pow(weights[index + zBase] / shifts[index + sBase], 2d);
            else
                qc = secular - shifts[index + sBase] * derivative - (poles[next + dBase] - poles[index + dBase]) * Math.Pow(weights[next + zBase] / shifts[next + sBase], 2d);
            qa = (shifts[index + sBase] + shifts[next + sBase]) * secular - shifts[index + sBase] * shifts[next + sBase] * derivative;
            qb = shifts[index + sBase] * shifts[next + sBase] * secular;
            // If qc is zero the quadratic degrades to a linear step qb/qa. If qa is also zero it
            // is rebuilt from the pivot weight and the neighbour's shift.
            if (qc == 0d)
            {
                if (qa == 0d)
                {
                    if (fromLeft)
                        qa = weights[index + zBase] * weights[index + zBase] + shifts[next + sBase] * shifts[next + sBase] * (dPsi + dPhi);
                    else
                        qa = weights[next + zBase] * weights[next + zBase] + shifts[index + sBase] * shifts[index + sBase] * (dPsi + dPhi);
                }
                step = qb / qa;
            }
            else if (qa <= 0d)
            {
                step = (qa - Math.Sqrt(Math.Abs(qa * qa - 4d * qb * qc))) / (2d * qc);
            }
            else
            {
                step = 2d * qb / (qa + Math.Sqrt(Math.Abs(qa * qa - 4d * qb * qc)));
            }
        }
        else
        {
            // Three-pole model: workspace slots 0 and 2 get the outer neighbours' coefficients and
            // slot 1 the squared pivot weight. The channel source gets the shifts starting at the
            // before pole.
            temp = inverseRho + psi + phi;
            if (fromLeft)
            {
                ratio = weights[before + zBase] / shifts[before + sBase];
                ratio *= ratio;
                qc = temp - shifts[after + sBase] * (dPsi + dPhi) - (poles[before + dBase] - poles[after + dBase]) * ratio;
                workspace[0] = weights[before + zBase] * weights[before + zBase];
                workspace[2] = shifts[after + sBase] * shifts[after + sBase] * (dPsi - ratio + dPhi);
            }
            else
            {
                ratio = weights[after + zBase] / shifts[after + sBase];
                ratio *= ratio;
                qc = temp - shifts[before + sBase] * (dPsi + dPhi) - (poles[after + dBase] - poles[before + dBase]) * ratio;
                workspace[0] = shifts[before + sBase] * shifts[before + sBase] * (dPsi + (dPhi - ratio));
                workspace[2] = weights[after + zBase] * weights[after + zBase];
            }
            workspace[1] = weights[pivot + zBase] * weights[pivot + zBase];
            channelSource.otw(iteration, fromLeft, qc, shifts, before + sBase, workspace, 0, secular, ref step, ref status);
            // A failure status from the channel source ends the solve immediately, leaving root
            // unchanged.
            if (status != 0)
                return;
        }

        // Unlike the last-root loop, a zero product also forces the Newton step here.
        if (secular * step >= 0d)
            step = -secular / derivative;
        temp = tau + step;
        if (temp > upper || temp < lower)
        {
            if (secular < 0d)
                step = (upper - tau) / 2d;
            else
                step = (lower - tau) / 2d;
        }
        // The value before the step is kept to judge how much the step reduced the function.
        double previousW = secular;
        for (j = 1; j <= count; j++)
        {
            shifts[j + sBase] -= step;
        }

        dPsi = 0d;
        psi = 0d;
        errorBound = 0d;
        for (j = 1; j <= before; j++)
        {
            temp = weights[j + zBase] / shifts[j + sBase];
            psi += weights[j + zBase] * temp;
            dPsi += temp * temp;
            errorBound += psi;
        }
        errorBound = Math.Abs(errorBound);
        dPhi = 0d;
        phi = 0d;
        for (j = count; j >= after; j--)
        {
            temp = weights[j + zBase] / shifts[j + sBase];
            phi += weights[j + zBase] * temp;
            dPhi += temp * temp;
            errorBound += phi;
        }
        temp = weights[pivot + zBase] / shifts[pivot + sBase];
        derivative = dPsi + dPhi + temp * temp;
        temp *= weights[pivot + zBase];
        secular = inverseRho + phi + psi + temp;
        errorBound = 8d * (phi - psi) + errorBound + 2d * inverseRho + 3d * Math.Abs(temp) + Math.Abs(tau + step) * derivative;

        // If the first step moved the function to the far side of zero and its size exceeds one
        // tenth of the previous value, the iteration starts in the switched model.
        bool switched = false;
        if (fromLeft)
        {
            if (-secular > Math.Abs(previousW) / 10d)
                switched = true;
        }
        else if (secular > Math.Abs(previousW) / 10d)
        {
            switched = true;
        }

        tau += step;
        iteration++;
        for (; iteration <= 30; iteration++)
        {
            if (Math.Abs(secular) <= eps * errorBound)
            {
                root = anchor + tau;
                return;
            }
            if (secular <= 0d)
                lower = Math.Max(lower, tau);
            else
                upper = Math.Min(upper, tau);

            // In the switched two-pole variant the pivot's derivative goes into psi or phi for its
            // side, and qc uses both adjacent shifts symmetrically.
            if (!useThreePoles)
            {
                if (!switched)
                {
                    if (fromLeft)
                        qc = secular - shifts[next + sBase] * derivative - (poles[index + dBase] - poles[next + dBase]) * Math.Pow(weights[index + zBase] / shifts[index + sBase], 2d);
                    else
                        qc = secular - shifts[index + sBase] * derivative - (poles[next + dBase] - poles[index + dBase]) * Math.Pow(weights[next + zBase] / shifts[next + sBase], 2d);
                }
                else
                {
                    temp = weights[pivot + zBase] / shifts[pivot + sBase];
                    if (fromLeft)
                        dPsi += temp * temp;
                    else
                        dPhi += temp * temp;
                    qc = secular - shifts[index + sBase] * dPsi - shifts[next + sBase] * dPhi;
                }
                qa = (shifts[index + sBase] + shifts[next + sBase]) * secular - shifts[index + sBase] * shifts[next + sBase] * derivative;
                qb = shifts[index + sBase] * shifts[next + sBase] * secular;
                if (qc == 0d)
                {
                    if (qa == 0d)
                    {
                        if (!switched)
                        {
                            if (fromLeft)
                                qa = weights[index + zBase] * weights[index + zBase] + shifts[next + sBase] * shifts[next + sBase] * (dPsi + dPhi);
                            else
                                qa = weights[next + zBase] * weights[next + zBase] + shifts[index + sBase] * shifts[index + sBase] * (dPsi + dPhi);
                        }
                        else
                        {
                            qa = shifts[index + sBase] * shifts[index + sBase] * dPsi + shifts[next + sBase] * shifts[next + sBase] * dPhi;
                        }
                    }
                    step = qb / qa;
                }
                else if (qa <= 0d)
                {
                    step = (qa - Math.Sqrt(Math.Abs(qa * qa - 4d * qb * qc))) / (2d * qc);
                }
                else
                {
                    step = 2d * qb / (qa + Math.Sqrt(Math.Abs(qa * qa - 4d * qb * qc)));
                }
            }
            else
            {
                temp = inverseRho + psi + phi;
                // In the switched three-pole variant both outer coefficients come from shifts and
                // the one-sided derivatives, with no pivot-ratio correction.
                if (switched)
                {
                    qc = temp - shifts[before + sBase] * dPsi - shifts[after + sBase] * dPhi;
                    workspace[0] = shifts[before + sBase] * shifts[before + sBase] * dPsi;
                    workspace[2] = shifts[after + sBase] * shifts[after + sBase] * dPhi;
                }
                else if (fromLeft)
                {
                    ratio = weights[before + zBase] / shifts[before + sBase];
                    ratio *= ratio;
                    qc = temp - shifts[after + sBase] * (dPsi + dPhi) - (poles[before + dBase] - poles[after + dBase]) * ratio;
                    workspace[0] = weights[before + zBase] * weights[before + zBase];
                    workspace[2] = shifts[after + sBase] * shifts[after + sBase] * (dPsi - ratio + dPhi);
                }
                else
                {
                    ratio = weights[after + zBase] / shifts[after + sBase];
                    ratio *= ratio;
                    qc = temp - shifts[before + sBase] * (dPsi + dPhi) - (poles[after + dBase] - poles[before + dBase]) * ratio;
                    workspace[0] = shifts[before + sBase] * shifts[before + sBase] * (dPsi + (dPhi - ratio));
                    workspace[2] = weights[after + zBase] * weights[after + zBase];
                }
                channelSource.otw(iteration, fromLeft, qc, shifts, before + sBase, workspace, 0, secular, ref step, ref status);
                if (status != 0)
                    return;
            }

            if (secular * step >= 0d)
                step = -secular / derivative;
            temp = tau + step;
            if (temp > upper || temp < lower)
            {
                if (secular < 0d)
                    step = (upper - tau) / 2d;
                else
                    step = (lower - tau) / 2d;
            }
            for (j = 1; j <= count; j++)
            {
                shifts[j + sBase] -= step;
            }
            tau += step;
            previousW = secular;

            dPsi = 0d;
            psi = 0d;
            errorBound = 0d;
            for (j = 1; j <= before; j++)
            {
                temp = weights[j + zBase] / shifts[j + sBase];
                psi += weights[j + zBase] * temp;
                dPsi += temp * temp;
                errorBound += psi;
            }
            errorBound = Math.Abs(errorBound);
            dPhi = 0d;
            phi = 0d;
            for (j = count; j >= after; j--)
            {
                temp = weights[j + zBase] / shifts[j + sBase];
                phi += weights[j + zBase] * temp;
                dPhi += temp * temp;
                errorBound += phi;
            }
            temp = weights[pivot + zBase] / shifts[pivot + sBase];
            derivative = dPsi + dPhi + temp * temp;
            temp *= weights[pivot + zBase];
            secular = inverseRho + phi + psi + temp;
            errorBound = 8d * (phi - psi) + errorBound + 2d * inverseRho + 3d * Math.Abs(temp) + Math.Abs(tau) * derivative;
            // When a step keeps the same sign and shrinks the function by less than a factor of
            // ten, the model variant is toggled for the next step.
            if (secular * previousW > 0d && Math.Abs(secular) > Math.Abs(previousW) / 10d)
                switched = !switched;
        }
        // Iteration limit reached: status 1 with the last estimate from the nearer pole.
        status = 1;
        root = anchor + tau;
    }
}

internal sealed class Collector
{
    /// <summary>
    /// Applies the k-th rotation to the k-th pair of elements: x becomes c*x + s*y and y becomes
    /// c*y - s*x. Example: c 0 and s 1 turn (x, y) into (y, -x).
    /// </summary>
    public void ApplyRotation(int count, ref double[] x, int xOffset, int xStride, ref double[] y, int yOffset, int yStride, double[] cosines, int cosinesOffset, double[] sines, int sinesOffset, int rotationStride)
    {
        int xBase = xOffset - 1;
        int yBase = yOffset - 1;
        int cosBase = cosinesOffset - 1;
        int sinBase = sinesOffset - 1;
        int ix = 1;
        int iy = 1;
        int ir = 1;
        for (int k = 1; k <= count; k++)
        {
            double xValue = x[ix + xBase];
            double yValue = y[iy + yBase];
            // xValue and yValue are read before writing, so the update of y still uses the
            // original x.
            x[ix + xBase] = cosines[ir + cosBase] * xValue + sines[ir + sinBase] * yValue;
            y[iy + yBase] = cosines[ir + cosBase] * yValue - sines[ir + sinBase] * xValue;
            ix += xStride;
            iy += yStride;
            ir += rotationStride;
        }
    }
}

/// <summary>
/// Holds a row-major copy of a 4x3 transform together with output segments, wire attributes, an
/// owner leaf and raw bytes.
/// </summary>
internal sealed class TransformedBundle
{
    private readonly double[] transform;
    private readonly List<OutputSegment> segments;
    private readonly byte[] payload;
    private devDept.Eyeshot.AssemblyLeaf owner;
    private readonly devDept.Eyeshot.Environment.GfxAttributesWire attributes;

    public TransformedBundle(double[,] matrix, List<OutputSegment> segments, devDept.Eyeshot.Environment.GfxAttributesWire attributes, devDept.Eyeshot.AssemblyLeaf owner, byte[] payload)
    {
        // Copies rows 0 to 3, columns 0 to 2, into a flat array of 12 values. The matrix must be
        // at least 4 by 3, or indexing throws.
        transform = new double[]
        {
            matrix[0, 0], matrix[0, 1], matrix[0, 2],
            matrix[1, 0], matrix[1, 1], matrix[1, 2],
            matrix[2, 0], matrix[2, 1], matrix[2, 2],
            matrix[3, 0], matrix[3, 1], matrix[3, 2]
        };
        this.segments = segments;
        this.attributes = attributes;
        SetOwner(owner);
        this.payload = payload;
    }

    /// <summary>
    /// Returns the stored array itself, so writes through it change this bundle.
    /// </summary>
    public double[] Transform()
    {
        return transform;
    }

    public List<OutputSegment> Segments()
    {
        return segments;
    }

    public byte[] Payload()
    {
        return payload;
    }

    /// <summary>
    /// Both accessors read the flattened array. X is matrix[0,0] and Y is matrix[0,1].
    /// </summary>
    public double TranslationX()
    {
        return Transform()[0];
    }

    public double TranslationY()
    {
        return Transform()[1];
    }

    /// <summary>
    /// Coefficient 0 minus coefficient 3 of the first segment. The second accessor uses
    /// coefficients 1 and 4 of the second segment. With too few segments the list indexer throws.
    /// </summary>
    public double FirstSegmentLength()
    {
        return Segments()[0].GetCoefficient0() - Segments()[0].GetCoefficient3();
    }

    public double SecondSegmentLength()
    {
        return Segments()[1].GetCoefficient1() - Segments()[1].GetCoefficient4();
    }

    internal devDept.Eyeshot.AssemblyLeaf Owner()
    {
        return owner;
    }

    private void SetOwner(devDept.Eyeshot.AssemblyLeaf value)
    {
        owner = value;
    }

    public devDept.Eyeshot.Environment.GfxAttributesWire Attributes()
    {
        return attributes;
    }
}

/// <summary>
/// Plain holder: three unsigned counters with public fields and a contour list created empty, so
/// Contours is never null after construction.
/// </summary>
internal sealed class PathSet
{
    public uint Low;
    public uint Middle;
    public uint High;
    public List<Contour> Contours = new List<Contour>();
}
