/// <summary>
/// Class with only a private constructor and no other members, so no instance can be created from
/// outside it.
/// </summary>
internal sealed class Helpers
{
    private Helpers()
    {
    }
}
