/// <summary>
/// Reports success and an expression, and offers a typed lookup limited to class types implementing
/// Expression2.
/// </summary>
internal interface IResultSource
{
	bool IsSuccess();

	Expression2 GetExpression();

	bool TryGetValue<T>(out T value) where T : class, Expression2;
}
