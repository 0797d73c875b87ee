internal delegate void DrawSceneHandler(devDept.Eyeshot.Environment.DrawSceneParams parameters);
