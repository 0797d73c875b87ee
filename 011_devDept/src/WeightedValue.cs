internal struct WeightedValue
{
	internal double Weight;
	internal int Order;
}
