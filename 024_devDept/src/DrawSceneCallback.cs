/*
 * Callback signature that takes the Eyeshot environment's draw-scene parameters and returns
 * nothing.
 */
using devDept.Eyeshot;
using static devDept.Eyeshot.Environment;

internal delegate void DrawSceneCallback(DrawSceneParams parameters);
