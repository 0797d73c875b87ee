/// <summary>
/// Wraps one spherical profile of the given width and height, added with width / 2, height and 0,
/// and sets Radius3 to height.
/// </summary>
internal sealed class ProfileShape : CompositeProfile {
 public ProfileShape() {}

 public ProfileShape(double width, double height) {
  TriangleHitTester profile = new SphericalProfile(width, height);
  AddChild(profile, width / 2, height, 0);
  Radius3 = height;
 }
}
