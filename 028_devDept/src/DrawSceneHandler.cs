/// <summary>
/// Callback signature that receives a DrawSceneParams object and returns nothing.
/// </summary>
internal delegate void DrawSceneHandler(devDept.Eyeshot.Environment.DrawSceneParams data);
