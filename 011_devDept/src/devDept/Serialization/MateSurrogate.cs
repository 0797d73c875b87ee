using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
    /// <summary>
    /// Serializable copy of an assembly mate: the data of its two faces and whether it is flipped;
    /// each kind of mate has its own subclass, made by the mate's ConvertToSurrogate.
    /// </summary>
    public abstract class MateSurrogate : Surrogate<Mate>
    {
        internal ConstraintDataSurrogate Data1;

        internal ConstraintDataSurrogate Data2;

        public bool Flipped;

        protected MateSurrogate(Mate mate) : base(mate)
        {
        }

        protected override void CopyDataFromObject(Mate mate)
        {
            Data1 = mate.Data1?.ConvertToSurrogate();
            Data2 = mate.Data2?.ConvertToSurrogate();
            Flipped = mate.Flipped;
        }

        /// <summary>The mate's data is all read by its constructor from the surrogate.</summary>
        protected override void CopyDataToObject(Mate mate)
        {
        }

        /// <summary>A null surrogate gives a null mate.</summary>
        public static implicit operator Mate(MateSurrogate surrogate)
        {
            return (object)surrogate == null ? null : surrogate.ConvertToObject();
        }
    }

    /// <summary>A parallel mate's copy.</summary>
    public class ParallelMateSurrogate : MateSurrogate
    {
        public ParallelMateSurrogate(ParallelMate mate) : base(mate)
        {
        }

        protected override Mate ConvertToObject()
        {
            return new ParallelMate(this);
        }
    }

    /// <summary>A perpendicular mate's copy.</summary>
    public class PerpendicularMateSurrogate : MateSurrogate
    {
        public PerpendicularMateSurrogate(PerpendicularMate mate) : base(mate)
        {
        }

        protected override Mate ConvertToObject()
        {
            return new PerpendicularMate(this);
        }
    }
}
