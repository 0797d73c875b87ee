/// <summary>
/// Contract for a consumer that accepts a float source and reports an integer order.
/// </summary>
internal interface ISegmentSink
{
    void Accept(FloatSource source);
    int GetOrder();
}
