/// <summary>
/// Immutable rate, tier, fee and discount on top of cyh, filled from the nested DocumentBuilder.
/// The constructor hands the builder to the base and then copies the four values, so later builder
/// changes do not reach documents already built. Create uses a fresh builder, giving 0 for rate,
/// fee and discount and null for tier.
/// </summary>
internal sealed class Document : cyh
{
    private readonly decimal rate;
    private readonly int? tier;
    private readonly decimal fee;
    private readonly decimal discount;

    public Document(DocumentBuilder builder)
        : base(builder)
    {
        rate = builder.GetRate();
        tier = builder.GetTier();
        fee = builder.GetFee();
        discount = builder.GetDiscount();
    }

    public decimal GetRate()
    {
        return rate;
    }

    public int? GetTier()
    {
        return tier;
    }

    public decimal GetFee()
    {
        return fee;
    }

    public decimal GetDiscount()
    {
        return discount;
    }

    public static Document Create()
    {
        return new DocumentBuilder().Build();
    }

    /// <summary>
    /// Setters store values without checks, and each Build call makes a new Document from the
    /// builder's current values.
    /// </summary>
    public sealed class DocumentBuilder : cyh.cyi
    {
        private decimal rate;
        private int? tier;
        private decimal fee;
        private decimal discount;

        public decimal GetRate()
        {
            return rate;
        }

        public void SetRate(decimal value)
        {
            rate = value;
        }

        public int? GetTier()
        {
            return tier;
        }

        public void SetTier(int? value)
        {
            tier = value;
        }

        public decimal GetFee()
        {
            return fee;
        }

        public void SetFee(decimal value)
        {
            fee = value;
        }

        public decimal GetDiscount()
        {
            return discount;
        }

        public void SetDiscount(decimal value)
        {
            discount = value;
        }

        public Document Build()
        {
            return new Document(this);
        }
    }
}
