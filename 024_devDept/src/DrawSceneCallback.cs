using devDept.Eyeshot;

/// <summary>
/// Callback invoked with the Eyeshot draw-scene parameters.
/// </summary>
internal delegate void DrawSceneCallback(DrawSceneParams parameters);
