/// <summary>
/// Has only a private empty constructor, so no outside code can create instances.
/// </summary>
internal sealed class UtilityHolder
{
  private UtilityHolder()
  {
  }
}
