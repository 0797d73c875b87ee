/*
 * Exposes products as an array, activations as a mutable collection and counts as an enumerable.
 */
#pragma warning disable 114
#pragma warning disable 108

internal interface IProductCatalog {
    Point2D2[] GetProducts();
    global::System.Collections.Generic.ICollection<Activation> GetActivations();
    global::System.Collections.Generic.IEnumerable<IVertexCounts> GetCounts();
}
