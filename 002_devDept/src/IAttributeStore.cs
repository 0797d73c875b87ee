using System;

/// <summary>
/// Disposable store of integer attributes; the two-argument GetItem supplies a default value.
/// </summary>
internal interface IAttributeStore : IDisposable
{
	System.IO.Stream GetStream();
	IntegerValue GetItem(Expression2 key);
	IntegerValue GetItem(Expression2 key, IntegerValue defaultValue);
	IntegerValue GetCurrent();
	void SetTolerance(decimal tolerance);
	void Replace(IntegerValue left, IntegerValue right);
}
