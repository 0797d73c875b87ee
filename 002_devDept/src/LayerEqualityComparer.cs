/// <summary>
/// Compares Eyeshot layers by passing hashing to each layer's own GetHashCode and equality to the
/// default comparer for Layer.
/// </summary>
internal sealed class LayerEqualityComparer : System.Collections.Generic.EqualityComparer<devDept.Eyeshot.Layer>
{
  public LayerEqualityComparer()
  {
  }

  public override int GetHashCode(devDept.Eyeshot.Layer layer)
  {
    return layer.GetHashCode();
  }

  public override bool Equals(devDept.Eyeshot.Layer x, devDept.Eyeshot.Layer y)
  {
    // The default comparer deals with null arguments itself before calling the layer's Equals.
    return System.Collections.Generic.EqualityComparer<devDept.Eyeshot.Layer>.Default.Equals(x, y);
  }
}
