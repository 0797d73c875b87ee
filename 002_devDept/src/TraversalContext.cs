/*
 * Adds traversal inputs to the base transformation and environment: a target type, a screen point,
 * a scale, a pixel width and height, a camera and an index array. All of these are public mutable
 * fields that the constructor fills. Each instance also carries its own stack of block references.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Environment = devDept.Eyeshot.Environment;
using Point = System.Drawing.Point;

/// <summary>
/// Contains data needed for blocks traversal.
/// </summary>
internal class TraversalContext : TraversalParams
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Type TargetType;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Point ScreenLocation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double Scale;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Camera Camera;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int[] Indices;
    /// <summary>
    /// A new empty stack is created per instance, so contexts never share one.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Stack<BlockReference> BlockStack = new Stack<BlockReference>();

    /// <summary>
    /// Initializes a new instance of the TraversalContext class.
    /// </summary>
    /// <param name="transformation">transformation</param>
    /// <param name="environment">environment</param>
    /// <param name="type">type</param>
    /// <param name="location">location</param>
    /// <param name="scale">scale</param>
    /// <param name="width">width</param>
    /// <param name="height">height</param>
    /// <param name="camera">camera</param>
    /// <param name="indices">indices</param>
    public TraversalContext(Transformation transformation, Environment environment, Type type, Point location, double scale,
        int width, int height, Camera camera, int[] indices)
        : base(transformation, environment)
    {
        // Stores the arguments as given without checks; the indices array is kept by reference.
        this.TargetType = type;
        this.ScreenLocation = location;
        this.Scale = scale;
        this.Width = width;
        this.Height = height;
        this.Camera = camera;
        this.Indices = indices;
    }
}
