using System.Collections.Generic;
using System.Diagnostics;

    internal sealed class Triple2<T0, T1, T2>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 first;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 second;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T2 third;

        [DebuggerHidden]
        public Triple2(T0 first, T1 second, T2 third)
        {
            
            this.first = first;
            this.second = second;
            this.third = third;
            return;
            
        }

        public T0 GetFirst()
        {
            return this.first;
        }

        public T1 GetSecond()
        {
            return this.second;
        }

        public T2 GetThird()
        {
            return this.third;
        }

        [DebuggerHidden]
        public override bool Equals(object obj)
        {
            Triple2<T0, T1, T2> other = obj as Triple2<T0, T1, T2>;
            
            return other != null && EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                    EqualityComparer<T1>.Default.Equals(this.second, other.second) &&
                    EqualityComparer<T2>.Default.Equals(this.third, other.third);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {

            // Combines the three hashes with a fixed seed and multiplier. Equal triples therefore
            // always get equal hashes, and order matters, so (a,b,c) and (b,a,c) differ.
            return ((1018323404 + EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295 +
                    EqualityComparer<T1>.Default.GetHashCode(this.second)) * -1521134295 +
                    EqualityComparer<T2>.Default.GetHashCode(this.third);
        }

        [DebuggerHidden]
        public override string ToString()
        {

            // Null members show as empty text, so (1,,3) means the middle member is null.
            return string.Format(null, "({0},{1},{2})", this.first!=null ? this.first.ToString() : null,
                    this.second!=null ? this.second.ToString() : null, this.third!=null ? this.third.ToString() : null);
        }
    }
