/// <summary>
/// Exposes a single parameterless Execute operation that returns nothing.
/// </summary>
internal interface IExecutable
{
  void Execute();
}
