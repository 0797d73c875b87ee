/*
 * A scene node that renders each attached Item2 against triangles from a target Context and counts
 * the render items produced in Depth. SetTarget loads the target triangles into the DataSource,
 * first enabling the X or Y axis according to the flags that Validate or Refresh set. Update and
 * Process use the parallel variant, which queries the source at each item's position with the
 * chosen coordinate zeroed. ApplyToAll instead renders every item against every target triangle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using devDept.Geometry;

internal class ToolpathGroup : SourceSceneNode
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<Item2> items;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected bool isOffsetX;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected bool isOffsetY;

	public ToolpathGroup()
	{
		items = new List<Item2>();
		base.Depth = 0;
		base.Offset = 1u;
		base.Context = null;
		base.Flags = 1u;
		base.Source = new DataSource();
	}

	public override void Dispose()
	{
		// Disposes each item, then the source, before the base cleanup.
		if (items != null)
		{
			foreach (Item2 item in items)
			{
				item.Dispose();
			}
		}
		if (base.Source != null)
		{
			base.Source.Dispose();
		}
		base.Dispose();
	}

	public override void SetTarget(Context target)
	{
		base.Target = target;
		// Flags and the axis choice reach the source before Load, so Validate or Refresh must run
		// before SetTarget to take effect; with neither flag set, no axis is enabled.
		base.Source.SetFlags((int)base.Flags);
		if (isOffsetX)
		{
			base.Source.EnableX();
		}
		else if (isOffsetY)
		{
			base.Source.EnableY();
		}
		base.Source.Load(target.Triangles);
	}

	public override void Validate()
	{
		// Validate and Refresh set both flags as a pair, so at most one axis is active.
		isOffsetX = true;
		isOffsetY = false;
	}

	public override void Refresh()
	{
		isOffsetX = false;
		isOffsetY = true;
	}

	public override void Attach(Item2 item)
	{
		items.Add(item);
	}

	public override void Update()
	{
		// Update passes no points, while Process forwards its array to every Render call.
		ApplyParallel(null);
	}

	public void Process(Point3D[] points)
	{
		ApplyParallel(points);
	}

	public override List<Item2> GetLayouts()
	{
		return items;
	}

	public override void Reset()
	{
		items.Clear();
	}

	protected void ApplyToAll()
	{
		// Depth ends as items times target triangles, one per render item.
		base.Depth = 0;
		foreach (Item2 item in items)
		{
			foreach (ShellTriangle triangle in base.Target.Triangles)
			{
				RenderItem renderItem = new RenderItem();
				base.Context.Render(item, renderItem, triangle, null);
				item.AddRenderItem(renderItem);
				base.Depth++;
			}
		}
	}

	protected void ApplyFiltered()
	{
		base.Depth = 0;
		foreach (Item2 item in items)
		{
			ControlPoint point = new ControlPoint();
			// With neither flag set, the query point keeps the ControlPoint's initial coordinates.
			if (isOffsetX)
			{
				point.X = 0.0;
				point.Y = item.Position.Y;
				point.Z = item.Position.Z;
			}
			else if (isOffsetY)
			{
				point.X = item.Position.X;
				point.Y = 0.0;
				point.Z = item.Position.Z;
			}
			foreach (ShellTriangle triangle in base.Source.Query(base.Context, point))
			{
				RenderItem renderItem = new RenderItem();
				base.Context.Render(item, renderItem, triangle, null);
				item.AddRenderItem(renderItem);
				base.Depth++;
			}
		}
	}

	protected void ApplyParallel(Point3D[] points)
	{
		base.Depth = 0;
		List<Item2> items = this.items;
		int count = 0;
		// Each index runs in exactly one iteration; count is shared across iterations and
		// incremented atomically.
		Action<int> body = delegate(int i)
		{
			ControlPoint point = new ControlPoint();
			if (isOffsetX)
			{
				point.X = 0.0;
				point.Y = items[i].Position.Y;
				point.Z = items[i].Position.Z;
			}
			else if (isOffsetY)
			{
				point.X = items[i].Position.X;
				point.Y = 0.0;
				point.Z = items[i].Position.Z;
			}
			foreach (ShellTriangle triangle in Source.Query(Context, point))
			{
				RenderItem renderItem = new RenderItem();
				{
					Context.Render(items[i], renderItem, triangle, points);
					items[i].AddRenderItem(renderItem);
					Interlocked.Increment(ref count);
				}
			}
		};
		Parallel.For(0, items.Count, body);
		// Parallel.For returns only after all iterations finish, so count is final when copied
		// into Depth.
		base.Depth = count;
	}
}
