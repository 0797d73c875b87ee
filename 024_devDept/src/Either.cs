using System;

/// <summary>
/// Holds exactly one value: either a first-kind value or a second-kind value.
/// </summary>
internal abstract class Either<TFirst, TSecond>
{
    private Either()
    {
    }

    public static Either<TFirst, TSecond> FromFirst(TFirst value)
    {
        return new First(value);
    }

    public static Either<TFirst, TSecond> FromSecond(TSecond value)
    {
        return new Second(value);
    }

    public abstract bool TryGetFirst(out TFirst value);

    public abstract bool TryGetSecond(out TSecond value);

    private sealed class First : Either<TFirst, TSecond>
    {
        private readonly TFirst value;

        public First(TFirst value)
        {
            this.value = value;
        }

        public override bool TryGetFirst(out TFirst result)
        {
            result = value;
            return true;
        }

        public override bool TryGetSecond(out TSecond result)
        {
            result = default(TSecond);
            return false;
        }

        public override string ToString()
        {
            return Convert.ToString(value);
        }
    }

    private sealed class Second : Either<TFirst, TSecond>
    {
        private readonly TSecond value;

        public Second(TSecond value)
        {
            this.value = value;
        }

        public override bool TryGetFirst(out TFirst result)
        {
            result = default(TFirst);
            return false;
        }

        public override bool TryGetSecond(out TSecond result)
        {
            result = value;
            return true;
        }

        public override string ToString()
        {
            return Convert.ToString(value);
        }
    }
}
