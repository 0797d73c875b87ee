internal interface IIterable<T0>: IEnumerableSource
{
	ResultEnumerator<T0> GetEnumerator();
}
