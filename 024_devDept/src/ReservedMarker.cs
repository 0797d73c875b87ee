internal sealed class ReservedMarker
{
}
