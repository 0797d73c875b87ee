/// <summary>
/// Callback type that takes one DrawSceneParams object and returns nothing.
/// </summary>
internal delegate void DrawSceneHandler(devDept.Eyeshot.Environment.DrawSceneParams data);
