    /// <summary>
    /// Solves a system with n unknowns for rhsCount right-hand sides from a factorized matrix and
    /// its pivot indices, overwriting rhs with the result. It checks the arguments first and
    /// reports a bad one to the error log. Otherwise one branch swaps rhs rows by the pivots and
    /// then runs two triangular solves. The other branch runs two triangular solves in the opposite
    /// order and applies the pivots afterwards in the -1 direction.
    /// </summary>
    internal sealed class ModeDispatcher
    {
        private StringMatcher matcher;
        private DataCache dataCache;
        private SplitHelper splitHelper;
        private ErrorLog errorLog;

        public ModeDispatcher(StringMatcher matcher, DataCache dataCache, SplitHelper splitHelper, ErrorLog errorLog)
        {
            this.matcher = matcher;
            this.dataCache = dataCache;
            this.splitHelper = splitHelper;
            this.errorLog = errorLog;
        }


        /// <summary>
        /// The SplitHelper gets the same StringMatcher and ErrorLog as the dispatcher, so its
        /// reports go to the same log.
        /// </summary>
        public ModeDispatcher()
        {
            StringMatcher stringMatcher = new StringMatcher();
            DataCache cache = new DataCache();
            ErrorLog log = new ErrorLog();
            SplitHelper helper = new SplitHelper(stringMatcher, log);
            matcher = stringMatcher;
            dataCache = cache;
            splitHelper = helper;
            errorLog = log;
        }


        public void ApplyMode(string mode, int n, int rhsCount, double[] matrix, int matrixOffset, int matrixLeadingDim, int[] pivots, int pivotsOffset, ref double[] rhs, int rhsOffset, int rhsLeadingDim, ref int info)
        {
            bool noTranspose = false;
            // Only the first character decides the mode, and mode needs at least one character
            // because Substring(0, 1) throws otherwise.
            mode = mode.Substring(0, 1);
            info = 0;
            // The mode must match one of three initials, and the first of them selects the
            // swap-then-solve branch.
            noTranspose = matcher.IsSameInitial(mode, StringResources.GetString(923160896));
            if (!noTranspose && !matcher.IsSameInitial(mode, StringResources.GetString(923160620)) && !matcher.IsSameInitial(mode, StringResources.GetString(923160612)))
            {
                info = -1;
            }
            else if (n < 0)
            {
                info = -2;
            }
            else if (rhsCount < 0)
            {
                info = -3;
            }
            else if (matrixLeadingDim < System.Math.Max(1, n))
            {
                // The error codes number the arguments without counting offsets, so
                // matrixLeadingDim is 5 and rhsLeadingDim is 8.
                info = -5;
            }
            else if (rhsLeadingDim < System.Math.Max(1, n))
            {
                info = -8;
            }
            if (info != 0)
            {
                // The positive argument position goes to the log, and rhs is left untouched.
                errorLog.ReportIllegalValue(StringResources.GetString(923159933), -info);
                return;
            }
            // When there is nothing to solve, the call returns with info 0.
            if (n == 0 || rhsCount == 0)
            {
                return;
            }
            if (noTranspose)
            {
                dataCache.SwapRows(rhsCount, ref rhs, rhsOffset, rhsLeadingDim, 1, n, pivots, pivotsOffset, 1);
                splitHelper.SolveTriangular(StringResources.GetString(923160654), StringResources.GetString(923160643), StringResources.GetString(923160699), StringResources.GetString(923160631), n, rhsCount, 1d, matrix, matrixOffset, matrixLeadingDim, ref rhs, rhsOffset, rhsLeadingDim);
                // This solve works on the output of the previous one, so the two calls cannot
                // change places.
                splitHelper.SolveTriangular(StringResources.GetString(923160654), StringResources.GetString(923160591), StringResources.GetString(923160699), StringResources.GetString(923160579), n, rhsCount, 1d, matrix, matrixOffset, matrixLeadingDim, ref rhs, rhsOffset, rhsLeadingDim);
                return;
            }
            splitHelper.SolveTriangular(StringResources.GetString(923160654), StringResources.GetString(923160591), StringResources.GetString(923160564), StringResources.GetString(923160579), n, rhsCount, 1d, matrix, matrixOffset, matrixLeadingDim, ref rhs, rhsOffset, rhsLeadingDim);
            splitHelper.SolveTriangular(StringResources.GetString(923160654), StringResources.GetString(923160643), StringResources.GetString(923160564), StringResources.GetString(923160631), n, rhsCount, 1d, matrix, matrixOffset, matrixLeadingDim, ref rhs, rhsOffset, rhsLeadingDim);
            // Here the pivots are applied last, the mirror of the other branch, where they come
            // first.
            dataCache.SwapRows(rhsCount, ref rhs, rhsOffset, rhsLeadingDim, 1, n, pivots, pivotsOffset, -1);
        }
    }
