    /// <summary>
    /// Gives every segment the same weight of 1 and ignores the matrix, metrics and segment. The
    /// two generic overloads suit callers that pass one or two context values.
    /// </summary>
    internal sealed class UnitCostProvider
    {
        private Segment2 defaultSegment = new Segment2();


        public UnitCostProvider()
        {
        }


        public static double UnitWeight<PosMatrix>(PosMatrix matrix, Segment2 segment)
        {
            return 1d;
        }


        public static double UnitWeight<PosMatrix, Metrics>(PosMatrix matrix, Metrics metrics, Segment2 segment)
        {
            return 1d;
        }
    }
