internal static class PivotExtensions
{
  public static Element SetPivot(this Element element)
  {
    return SetPivot(element, ContextExtensions.GetOrCreate(element));
  }

  public static Element SetPivot(this Element element, Anchor anchor)
  {
    return SetPivot(element, ContextExtensions.GetOrCreate(element), anchor);
  }

  public static Element SetPivot(this Element element, float x, float y)
  {
    return SetPivot(element, ContextExtensions.GetOrCreate(element), x, y);
  }

  public static Element SetPivot(this Element element, AnimationOptions options)
  {
    return SetPivot(element, ContextExtensions.GetOrCreate(element), options);
  }

  public static Element SetPivot(this Element element, Anchor anchor, float x, float y, AnimationOptions options)
  {
    return SetPivot(element, ContextExtensions.GetOrCreate(element), anchor, x, y, options);
  }

  public static Element SetPivot(this Element element, Bounds bounds)
  {
    return ApplyPivot(element, bounds, Anchor.Center, PivotValue.RelativeX(0.5f), PivotValue.RelativeY(0.5f));
  }

  public static Element SetPivot(this Element element, Bounds bounds, Anchor anchor)
  {
    return ApplyPivot(element, bounds, anchor, PivotValue.RelativeX(0.5f), PivotValue.RelativeY(0.5f));
  }

  public static Element SetPivot(this Element element, Bounds bounds, float x, float y)
  {
    return ApplyPivot(element, bounds, Anchor.Center, (PivotValue)x, (PivotValue)y);
  }

  public static Element SetPivot(this Element element, Bounds bounds, AnimationOptions options)
  {
    return ApplyPivot(element, bounds, Anchor.Center, PivotValue.RelativeX(0.5f), PivotValue.RelativeY(0.5f), options);
  }

  public static Element SetPivot(this Element element, Bounds bounds, Anchor anchor, float x, float y, AnimationOptions options)
  {
    return ApplyPivot(element, bounds, anchor, (PivotValue)x, (PivotValue)y, options);
  }

  private static Element ApplyPivot(this Element element, Bounds bounds, Anchor anchor, PivotValue x, PivotValue y, AnimationOptions options)
  {
    return element.RunAction(new PivotOperation(bounds, anchor, x, y), options);
  }

  private static Element ApplyPivot(this Element element, Bounds bounds, Anchor anchor, PivotValue x, PivotValue y)
  {
    return element.RunAction(new PivotOperation(bounds, anchor, x, y));
  }
}
