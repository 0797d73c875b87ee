/*
 * Sealed handler adding no behavior; its constructor passes the collection and true to
 * HandlerBase.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

// ForwardingHandler : HandlerBase
internal sealed class ForwardingHandler : HandlerBase
{
    public ForwardingHandler(KeyedCollection collection) : base(collection, true)
    {
    }
}
