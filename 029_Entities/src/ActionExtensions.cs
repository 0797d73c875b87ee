/*
 * Offers AddMove overloads on Element; each builds a MoveToAction with the given duration, hands
 * it to the element's AddAction and returns whatever that call returns. The overloads differ only
 * in whether the caller supplies an easing, an anchor pair and AnimationOptions.
 */
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

internal static class ActionExtensions {

    /// <summary>
    /// When no easing is given, Easing.Linear is passed, so those moves are built with linear
    /// easing.
    /// </summary>
    public static Element AddMove(this Element element, float duration) {
        return element.AddAction(new MoveToAction(duration, Easing.Linear));
    }

    public static Element AddMove(this Element element, float duration, Easing easing) {
        return element.AddAction(new MoveToAction(duration, easing));
    }

    /// <summary>
    /// Overloads taking AnimationOptions pass them as AddAction's second argument; the rest call
    /// the one-argument AddAction.
    /// </summary>
    public static Element AddMove(this Element element, float duration, AnimationOptions options) {
        return element.AddAction(new MoveToAction(duration, Easing.Linear), options);
    }

    public static Element AddMove(this Element element, float duration, Easing easing, AnimationOptions options) {
        return element.AddAction(new MoveToAction(duration, easing), options);
    }

    /// <summary>
    /// Anchor overloads use the MoveToAction constructor that takes anchor and targetAnchor, passed
    /// in that order.
    /// </summary>
    public static Element AddMove(this Element element, float duration, Anchor anchor, Anchor targetAnchor) {
        return element.AddAction(new MoveToAction(duration, anchor, targetAnchor, Easing.Linear));
    }

    public static Element AddMove(this Element element, float duration, Anchor anchor, Anchor targetAnchor, Easing easing) {
        return element.AddAction(new MoveToAction(duration, anchor, targetAnchor, easing));
    }

    public static Element AddMove(this Element element, float duration, Anchor anchor, Anchor targetAnchor, AnimationOptions options) {
        return element.AddAction(new MoveToAction(duration, anchor, targetAnchor, Easing.Linear), options);
    }

    public static Element AddMove(this Element element, float duration, Anchor anchor, Anchor targetAnchor, Easing easing, AnimationOptions options) {
        return element.AddAction(new MoveToAction(duration, anchor, targetAnchor, easing), options);
    }
}
