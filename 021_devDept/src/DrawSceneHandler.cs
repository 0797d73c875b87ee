#region delegate

internal delegate void DrawSceneHandler(devDept.Eyeshot.Environment.DrawSceneParams p0);

#endregion
