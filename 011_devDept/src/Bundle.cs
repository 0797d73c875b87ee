/// <summary>
/// One frame of a sprite's frame list (Sprite.Frames2); the readers only carry it along.
/// </summary>
internal sealed class Bundle
{
}
