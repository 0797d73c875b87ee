/*
 * Solves a set of scalar equations in Param unknowns by damped Gauss-Newton iteration. Callers
 * fill Equations, optional per-equation derivative maps and Variables, and every change marks the
 * system dirty. The next Solve rebuilds working copies, folds away equalities between params that
 * already hold equal values, and builds a symbolic Jacobian once. Each iteration evaluates
 * residuals and the Jacobian at the current param values, solves the damped normal equations and
 * subtracts the step from the active params. On success the folded params take their partner's
 * value; on failure the starting values can be put back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using devDept.Geometry.ConstraintSolver;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;


internal sealed class ConstraintSystemSolver
{
    public Point3D Origin;

    /// <summary>
    /// Symbolic partial derivatives with one row per active equation or derivative map and one
    /// column per active variable; Prepare builds it and later code only evaluates it.
    /// </summary>
    private Scalar[,] jacobian;

    private double[,] jacobianValues;

    /// <summary>
    /// Last evaluated value of each active equation, with soft equations set to zero while they are
    /// skipped.
    /// </summary>
    private double[] residuals;

    /// <summary>
    /// Per-variable step from SolveLinearStep, which Solve subtracts from each active variable.
    /// </summary>
    private double[] steps;

    /// <summary>
    /// Snapshot of every entry in Variables taken at the start of Solve so that a failed run can be
    /// undone.
    /// </summary>
    private double[] savedValues;

    /// <summary>
    /// Maps each param folded out by BuildSubstitutions to the param that replaced it in the
    /// equations.
    /// </summary>
    private Dictionary<Param, Param> substitutions;

    public ExpVector Anchor;

    private string statusMessage;

    private bool solved;

    public int Iterations;

    /// <summary>
    /// Every mutator sets this, and the next Solve then makes Prepare rebuild all working state; it
    /// starts true so the first Solve always prepares.
    /// </summary>
    private bool dirty = true;

    /// <summary>
    /// Bounds the loop counter in Solve; the loop body runs for counts 0 through MaxIterations + 1,
    /// which is 102 passes with the default.
    /// </summary>
    public int MaxIterations = 100;

    /// <summary>
    /// Iterations 0 through MaxRestarts include soft equations and later ones ignore them, so the
    /// default of 4 keeps them for the first five passes.
    /// </summary>
    public int MaxRestarts = 4;

    public bool RestoreOnFailure = true;

    public List<Scalar> Equations = new List<Scalar>();

    /// <summary>
    /// When non-empty, each map becomes one Jacobian row keyed by param, so the maps must line up
    /// index by index with Equations.
    /// </summary>
    public List<Dictionary<Param, Scalar>> EquationParams = new List<Dictionary<Param, Scalar>>();

    public List<Param> Variables = new List<Param>();

    /// <summary>
    /// Working lists copied by Prepare; substitution removes entries from them, so their indexes
    /// can differ from those of the public lists.
    /// </summary>
    private List<Scalar> activeEquations = new List<Scalar>();

    private List<Dictionary<Param, Scalar>> activeEquationParams = new List<Dictionary<Param, Scalar>>();

    private List<Param> activeVariables = new List<Param>();

    public ConstraintSystemSolver()
    {
    }

    public bool IsDirty()
    {
        return dirty;
    }

    public void AddEquation(Scalar equation)
    {
        Equations.Add(equation);
        dirty = true;
    }

    /// <summary>
    /// One vector equation adds three scalar rows: x, y and z in that order.
    /// </summary>
    public void AddEquation(ExpVector equation)
    {
        Equations.Add(equation.x);
        Equations.Add(equation.y);
        Equations.Add(equation.z);
        dirty = true;
    }

    public void AddEquations(IEnumerable<Scalar> equations)
    {
        Equations.AddRange(equations);
        dirty = true;
    }

    /// <summary>
    /// Removes the first match and the derivative map at the same index, keeping the two lists
    /// aligned; the system is marked dirty even when nothing matched.
    /// </summary>
    public void RemoveEquation(Scalar equation)
    {
        int index = Equations.IndexOf(equation);
        if (index >= 0)
        {
            Equations.RemoveAt(index);
            if (index < EquationParams.Count)
            {
                EquationParams.RemoveAt(index);
            }
        }
        dirty = true;
    }

    public void AddVariable(Param variable)
    {
        Variables.Add(variable);
        dirty = true;
    }

    public void AddVariables(IEnumerable<Param> variables)
    {
        Variables.AddRange(variables);
        dirty = true;
    }

    /// <summary>
    /// Builds the mate's equations first if either list is missing, then adds all vector rows
    /// before all scalar rows and appends its derivative maps to EquationParams.
    /// </summary>
    public void AddMate(Mate mate)
    {
        if (mate.VectorEquations == null || mate.ScalarEquations == null)
        {
            mate.BuildEquations();
        }
        foreach (ExpVector vector in mate.VectorEquations)
        {
            AddEquation(vector);
        }
        foreach (Scalar scalar in mate.ScalarEquations)
        {
            AddEquation(scalar);
        }
        foreach (Dictionary<Param, Scalar> derivatives in mate.ParamDerivatives)
        {
            EquationParams.Add(derivatives);
        }
    }

    public void RemoveVariable(Param variable)
    {
        Variables.Remove(variable);
        dirty = true;
    }

    /// <summary>
    /// The values array must hold at least activeEquations.Count entries; soft rows read zero when
    /// skipSoft is set, so they add nothing to the error or to the convergence test.
    /// </summary>
    public void CollectResiduals(ref double[] values, bool skipSoft)
    {
        for (int i = 0; i < activeEquations.Count; i++)
        {
            if (skipSoft && activeEquations[i].IsSoft())
            {
                values[i] = 0.0;
            }
            else
            {
                values[i] = activeEquations[i].Evaluate();
            }
        }
    }

    public void ComputeDeltas(out Vector<double> deltas, Vector<double> values, bool skipSoft)
    {
        deltas = new DenseVector(activeEquations.Count);
        for (int i = 0; i < Variables.Count; i++)
        {
            Variables[i].SetValue(values[i]);
        }
        for (int i = 0; i < activeEquations.Count; i++)
        {
            if (skipSoft && activeEquations[i].IsSoft())
            {
                residuals[i] = 0.0;
            }
            else
            {
                deltas[i] = -activeEquations[i].Evaluate();
            }
        }
        for (int i = 0; i < activeVariables.Count; i++)
        {
            activeVariables[i].SetValue(steps[i]);
        }
    }

    /// <summary>
    /// Reads residuals as last filled by CollectResiduals, so it must be called after that; every
    /// considered residual must be below 1e-12 in magnitude, and passing ignoreResiduals as true
    /// makes the result true.
    /// </summary>
    public bool IsConverged(bool includeSoft, bool ignoreResiduals)
    {
        for (int i = 0; i < activeEquations.Count; i++)
        {
            if (includeSoft || !activeEquations[i].IsSoft())
            {
                if (!(Math.Abs(residuals[i]) < 1e-12) && !ignoreResiduals)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Copies all Variables, not just the active ones, because ApplySubstitutions also writes to
    /// the params that were folded out.
    /// </summary>
    private void SaveValues()
    {
        savedValues = new double[Variables.Count];
        for (int i = 0; i < Variables.Count; i++)
        {
            savedValues[i] = Variables[i].GetValue();
        }
    }

    private void RestoreValues()
    {
        for (int i = 0; i < Variables.Count; i++)
        {
            Variables[i].SetValue(savedValues[i]);
        }
    }

    /// <summary>
    /// Without derivative maps, each entry is the symbolic Derivative of an equation by a variable;
    /// with maps, row i comes from map i, and a param missing from a map gets a constant zero.
    /// </summary>
    private static Scalar[,] BuildJacobian(List<Dictionary<Param, Scalar>> derivatives, List<Scalar> equations, List<Param> variables)
    {
        if (derivatives.Count == 0)
        {
            Scalar[,] result = new Scalar[equations.Count, variables.Count];
            for (int i = 0; i < equations.Count; i++)
            {
                Scalar equation = equations[i];
                for (int j = 0; j < variables.Count; j++)
                {
                    result[i, j] = equation.Derivative(variables[j]);
                }
            }
            return result;
        }
        Scalar[,] matrix = new Scalar[derivatives.Count, variables.Count];
        for (int i = 0; i < derivatives.Count; i++)
        {
            for (int j = 0; j < variables.Count; j++)
            {
                Scalar derivative;
                if (derivatives[i].TryGetValue(variables[j], out derivative))
                {
                    matrix[i, j] = derivative;
                }
                else
                {
                    matrix[i, j] = (Scalar)0.0;
                }
            }
        }
        return matrix;
    }

    public bool HasFreeEquations()
    {
        return activeEquations.Any(equation => equation.IsSoft());
    }

    /// <summary>
    /// Row i's softness is read from activeEquations[i], so source rows must match the active
    /// equations; skipped soft rows are zeroed so they do not pull on the step.
    /// </summary>
    public void FillJacobianValues(Scalar[,] source, ref double[,] values, bool skipSoft)
    {
        for (int i = 0; i < source.GetLength(0); i++)
        {
            if (skipSoft && activeEquations[i].IsSoft())
            {
                for (int j = 0; j < source.GetLength(1); j++)
                {
                    values[i, j] = 0.0;
                }
            }
            else
            {
                for (int j = 0; j < source.GetLength(1); j++)
                {
                    values[i, j] = source[i, j].Evaluate();
                }
            }
        }
    }

    /// <summary>
    /// Solves (JᵀJ + damping) step = Jᵀr by Cholesky, where r is the residual vector; the caller
    /// subtracts the step, which gives the damped Gauss-Newton update x − step.
    /// </summary>
    public static void SolveLinearStep(double[,] jacobian, double[] residuals, ref double[] steps, double damping)
    {
        Matrix<double> matrix = SparseMatrix.OfArray(jacobian);
        Matrix<double> transposed = matrix.Transpose();
        Vector<double> residualVector = new DenseVector(residuals);
        Vector<double> rhs = transposed * residualVector;
        Matrix<double> normal = transposed * matrix;
        // Damping grows each diagonal entry: with d = 4 and damping 1 the entry becomes max(8, 5)
        // = 8, and with d = 0.5 it becomes max(1, 1.5) = 1.5, which keeps the matrix away from
        // singular.
        for (int i = 0; i < normal.RowCount; i++)
        {
            if (normal[i, i] >= 0.0)
            {
                normal[i, i] = Math.Max(normal[i, i] * (1.0 + damping), normal[i, i] + damping);
            }
            else
            {
                normal[i, i] = Math.Min(normal[i, i] * (1.0 + damping), normal[i, i] - damping);
            }
        }
        bool singular = false;
        int size = normal.RowCount;
        double[,] lower;
        // Yields the lower factor L with normal = L·Lᵀ.
        NurbsBase.Cholesky(normal.ToArray(), size, out lower);
        double[] forward = new double[size];
        // Forward substitution solves L·y = rhs and stops at a pivot below 1e-12.
        for (int i = 0; i < size; i++)
        {
            double sum = 0.0;
            for (int k = 0; k < i; k++)
            {
                sum += lower[i, k] * forward[k];
            }
            if (Math.Abs(lower[i, i]) < 1e-12)
            {
                singular = true;
                break;
            }
            forward[i] = (rhs[i] - sum) / lower[i, i];
        }
        // Back substitution solves Lᵀ·step = y; reading lower[k, i] uses column i of L as row i of
        // Lᵀ.
        for (int i = size - 1; i >= 0; i--)
        {
            double sum = 0.0;
            for (int k = i + 1; k < size; k++)
            {
                sum += lower[k, i] * steps[k];
            }
            if (Math.Abs(lower[i, i]) < 1e-12)
            {
                singular = true;
                break;
            }
            steps[i] = (forward[i] - sum) / lower[i, i];
        }
        // When the system is singular or the gradient Jᵀr vanishes while residuals remain, a
        // random step is drawn to leave that point; for a largest residual of 0.5, each step falls
        // within ±0.05.
        if (singular || rhs.AbsoluteMaximum() < Utility.ZeroTolerance)
        {
            double maximum = residualVector.AbsoluteMaximum();
            if (maximum > Utility.ZeroTolerance)
            {
                IContinuousDistribution distribution = new ContinuousUniform(-maximum / 10.0, maximum / 10.0);
                steps = DenseVector.CreateRandom(steps.Length, distribution).ToArray();
            }
        }
    }

    /// <summary>
    /// Uses the jacobian that Prepare builds, evaluated at the current values and including soft
    /// rows. For 3 equations, 2 variables and rank 2, it returns 1 redundant equation with
    /// freeCount 0.
    /// </summary>
    public int GetRedundancy(out int freeCount)
    {
        FillJacobianValues(jacobian, ref jacobianValues, false);
        int rank = GaussianMethod.Rank(jacobianValues);
        freeCount = jacobianValues.GetLength(1) - rank;
        return jacobianValues.GetLength(0) - rank;
    }

    private void Prepare()
    {
        if (dirty)
        {
            // BuildSubstitutions calls ReplaceParam on these Clone results rather than on the
            // objects held in Equations.
            activeEquations = Equations.Select(equation => (Scalar)equation.Clone()).ToList();
            activeVariables = Variables.ToList();
            activeEquationParams = EquationParams.ToList();
            // Substitution has to come before BuildJacobian because it removes equation rows and
            // variable columns.
            substitutions = BuildSubstitutions();
            jacobian = BuildJacobian(activeEquationParams, activeEquations, activeVariables);
            dirty = false;
            jacobianValues = new double[activeEquations.Count, activeVariables.Count];
            residuals = new double[activeEquations.Count];
            steps = new double[activeVariables.Count];
            for (int i = 0; i < activeVariables.Count; i++)
            {
                steps[i] = activeVariables[i].GetValue();
            }
            savedValues = new double[Variables.Count];
            SetSolved(true);
        }
    }

    /// <summary>
    /// Writes each kept param's value into the param it replaced, so both sides of a folded
    /// equality end equal after the kept param has moved.
    /// </summary>
    private void ApplySubstitutions(Dictionary<Param, Param> map)
    {
        if (map == null)
        {
            return;
        }
        for (int i = 0; i < Variables.Count; i++)
        {
            Param variable = Variables[i];
            if (map.ContainsKey(variable))
            {
                variable.SetValue(map[variable].GetValue());
            }
        }
    }

    /// <summary>
    /// Folds each param-equality equation whose two params already agree within 1e-12: the equation
    /// and its derivative row are dropped, one param leaves the active variables, and the other
    /// takes its place in the remaining equations. Unsatisfied equalities stay for the solver to
    /// drive.
    /// </summary>
    private Dictionary<Param, Param> BuildSubstitutions()
    {
        Dictionary<Param, Param> result = new Dictionary<Param, Param>();
        for (int i = 0; i < activeEquations.Count; i++)
        {
            Scalar equation = activeEquations[i];
            if (!equation.IsParamEquality())
            {
                continue;
            }
            Param keep = equation.GetFirstParam();
            Param replaced = equation.GetSecondParam();
            if (Math.Abs(keep.GetValue() - replaced.GetValue()) > 1e-12)
            {
                continue;
            }
            // The param removed should be an active variable, so the pair is swapped when the
            // second one is not.
            if (!activeVariables.Contains(replaced))
            {
                Param swap = keep;
                keep = replaced;
                replaced = swap;
            }
            // Redirects earlier entries so chains collapse: folding a into b and then b into c
            // leaves a mapped straight to c.
            foreach (Param key in result.Keys.ToList())
            {
                if (ReferenceEquals(result[key], replaced))
                {
                    result[key] = keep;
                }
            }
            result[replaced] = keep;
            if (i < activeEquationParams.Count)
            {
                activeEquationParams.RemoveAt(i);
            }
            // The decrement makes the loop revisit this index, which now holds the next equation.
            activeEquations.RemoveAt(i--);
            activeVariables.Remove(replaced);
            for (int j = 0; j < activeEquations.Count; j++)
            {
                activeEquations[j].ReplaceParam(replaced, keep);
            }
        }
        return result;
    }

    public string GetStatusMessage()
    {
        return statusMessage;
    }

    private void SetStatusMessage(string value)
    {
        statusMessage = value;
    }

    public bool IsSolved()
    {
        return solved;
    }

    private void SetSolved(bool value)
    {
        solved = value;
    }

    public solveFailureType Solve()
    {
        SetSolved(false);
        Prepare();
        // With no unknowns left, the result is success only if no equations remain either.
        if (activeVariables.Count == 0)
        {
            if (activeEquations.Count == 0)
            {
                return solveFailureType.Success;
            }
            return solveFailureType.DidntConverge;
        }
        SaveValues();
        int iteration = 0;
        // The first pass always divides, because previousError starts at MaxValue, so the first
        // step uses damping 1.
        double damping = 10.0;
        double previousError = double.MaxValue;
        do
        {
            bool includeSoft = iteration <= MaxRestarts;
            CollectResiduals(ref residuals, !includeSoft);
            double error = 0.0;
            for (int i = 0; i < residuals.Length; i++)
            {
                error += residuals[i] * residuals[i];
            }
            // Damping drops tenfold when the squared error falls and rises tenfold otherwise; the
            // step is applied either way, never rejected.
            if (previousError > error)
            {
                damping /= 10.0;
            }
            else
            {
                damping *= 10.0;
            }
            if (IsConverged(includeSoft, false))
            {
                // IsSolved turns true here only after at least one step; on iteration 0 it keeps
                // what Prepare left, which is true after a rebuild and false otherwise.
                if (iteration > 0)
                {
                    SetSolved(true);
                }
                // The status text is a resource format string filled with the active equation and
                // variable counts.
                SetStatusMessage(string.Format(StringResources.GetString(922896205), activeEquations.Count, activeVariables.Count));
                ApplySubstitutions(substitutions);
                return solveFailureType.Success;
            }
            previousError = error;
            FillJacobianValues(jacobian, ref jacobianValues, !includeSoft);
            SolveLinearStep(jacobianValues, residuals, ref steps, damping);
            // Subtracting the step moves each variable along the solution of the damped normal
            // equations.
            for (int i = 0; i < activeVariables.Count; i++)
            {
                Param variable = activeVariables[i];
                variable.SetValue(variable.GetValue() - steps[i]);
            }
        }
        while (iteration++ <= MaxIterations);
        // On failure, every variable returns to the value saved at the start of Solve.
        if (RestoreOnFailure)
        {
            RestoreValues();
            SetSolved(false);
        }
        return solveFailureType.DidntConverge;
    }
}
