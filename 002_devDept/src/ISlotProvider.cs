/*
 * Creates and releases a slot by product index, each returning a Vector2D2.
 */
#pragma warning disable 114
#pragma warning disable 108

internal interface ISlotProvider {
    Vector2D2 CreateSlot(int productIndex);
    Vector2D2 ReleaseSlot(int productIndex);
}
