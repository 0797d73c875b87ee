/// <summary>
/// Each overload builds one TweenAnimation and passes it to the element's AddAction, returning what
/// AddAction returns so calls can be chained. The overloads differ only in where the arguments come
/// from. When the target point or easing is not passed in, it is read from the Bounds that
/// ContextExtensions.GetOrCreate gives for the element. Overloads that take a Bounds directly also
/// read the duration from it. Overloads without an EasingKind argument use EasingKind.Linear. For
/// example, AddTween(property, target, 0.5f) uses the given target, the element's Bounds easing,
/// Linear and a duration of 0.5.
/// </summary>
internal static class TweenExtensions
{
    public static Element AddTween(this Element element, AnimationProperty property, float duration)
    {
        Bounds bounds = ContextExtensions.GetOrCreate(element);
        return element.AddAction(new TweenAnimation(property, EasingKind.Linear, bounds.GetPoint(), bounds.GetEasing(), duration));
    }

    public static Element AddTween(this Element element, AnimationProperty property, Point2 target, float duration)
    {
        return element.AddAction(new TweenAnimation(property, EasingKind.Linear, target, ContextExtensions.GetOrCreate(element).GetEasing(), duration));
    }

    public static Element AddTween(this Element element, AnimationProperty property, Point2 target, Easing2 easing, float duration)
    {
        return element.AddAction(new TweenAnimation(property, EasingKind.Linear, target, easing, duration));
    }

    public static Element AddTween(this Element element, AnimationProperty property, Bounds bounds)
    {
        return element.AddAction(new TweenAnimation(property, EasingKind.Linear, bounds.GetPoint(), bounds.GetEasing(), bounds.GetDuration()));
    }

    public static Element AddTween(this Element element, AnimationProperty property, EasingKind kind, float duration)
    {
        Bounds bounds = ContextExtensions.GetOrCreate(element);
        return element.AddAction(new TweenAnimation(property, kind, bounds.GetPoint(), bounds.GetEasing(), duration));
    }

    public static Element AddTween(this Element element, AnimationProperty property, EasingKind kind, Point2 target, float duration)
    {
        return element.AddAction(new TweenAnimation(property, kind, target, ContextExtensions.GetOrCreate(element).GetEasing(), duration));
    }

    public static Element AddTween(this Element element, AnimationProperty property, EasingKind kind, Point2 target, Easing2 easing, float duration)
    {
        return element.AddAction(new TweenAnimation(property, kind, target, easing, duration));
    }

    public static Element AddTween(this Element element, AnimationProperty property, EasingKind kind, Bounds bounds)
    {
        return element.AddAction(new TweenAnimation(property, kind, bounds.GetPoint(), bounds.GetEasing(), bounds.GetDuration()));
    }
}
