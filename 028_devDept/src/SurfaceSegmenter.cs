/*
 * Builds, for each node, edges from the nearby items of a milling geometry and adds them to that
 * node. ProcessNode narrows a query window around the node's origin along Y when mbx is set, or
 * along X when mby is set, optionally clipped by the attached bounds, and asks the geometry for
 * candidates. SegmentContext.ProcessItem handles the candidates in parallel: it filters each one,
 * optionally records it in a shared list, builds an Edge2 from its three sides and vertices, and
 * keeps the edge unless IsOutside rejects it. Kept edges collect in a concurrent bag and are added
 * to the node afterwards. Attach must supply the geometry first, because ProcessNode queries it.
 */
using System;

/// <summary>
/// A Coord3 tagged with a TopologyKind; constructors that take no kind use NONE, and the copy
/// constructor and CopyFrom carry the kind along.
/// </summary>
internal sealed class TypedPoint : Coord3 {
  public TopologyKind Kind;

  public TypedPoint() {
    Kind = TopologyKind.NONE;
  }

  public TypedPoint(double x, double y, double z) : base(x, y, z) {
    Kind = TopologyKind.NONE;
  }

  public TypedPoint(double x, double y, double z, TopologyKind kind) : base(x, y, z) {
    Kind = kind;
  }

  public TypedPoint(Coord3 point, TopologyKind kind) : base(point) {
    Kind = kind;
  }

  public TypedPoint(Coord3 point) : base(point) {
    Kind = TopologyKind.NONE;
  }

  public TypedPoint(TypedPoint other) : base(other.X, other.Y, other.Z) {
    Kind = other.Kind;
  }

  /// <summary>
  /// Overwrites this instance in place and returns it, so calls can chain; unlike the copy
  /// constructor, it makes no new object.
  /// </summary>
  public TypedPoint CopyFrom(TypedPoint other) {
    X = other.X;
    Y = other.Y;
    Z = other.Z;
    Kind = other.Kind;
    TypedPoint result = this;
    return result;
  }

  public override string ToString() {
    string text = StringResolver.GetString(-436320819) + X.ToString() + StringResolver.GetString(-436497321) + Y.ToString() + StringResolver.GetString(-436497321) + Z.ToString() + StringResolver.GetString(-436320777) + Kind.ToString() + StringResolver.GetString(-436497338);
    return text;
  }
}

/// <summary>
/// Resolves in steps driven by zec: zeb parses a target id from zeg, zea looks that id up through
/// zeq as a cmb, and zed only sets zeh. Any other state clears zeh and returns.
/// </summary>
internal sealed class ResolvedReference : BlockBase {
  private int targetId;

  internal cmb resolved;

  internal ResolvedReference(int id, string keyword, string content, System.Collections.Hashtable lookup) : base(id, keyword, content, lookup) {
    targetId = -1;
    resolved = null;
    // Construction runs one step at once, so a block in state zeb ends construction with targetId
    // parsed and zec at zea; the lookup waits for a later Resolve.
    Resolve();
  }

  internal override void Resolve() {
    zeh = false;
    ParseState2 state = zec;
    switch (state) {
      default: {
        return;
      }
      case ParseState2.zeb: {
        string remaining = zeg;
        string token = string.Empty;
        int id = -1;
        // Two tokens are read, and each is trimmed and loses its first character; only the second
        // is parsed. For "#42" the id is 42, and if parsing fails TryParse sets id to 0, not -1.
        TokenReader.zvz(ref remaining, ref token);
        token = token.Trim();
        token = token.Remove(0, 1);
        TokenReader.zvz(ref remaining, ref token);
        token = token.Trim();
        token = token.Remove(0, 1);
        int.TryParse(token, out id);
        targetId = id;
        zeh = false;
        zec = ParseState2.zea;
        return;
      }
      case ParseState2.zea: {
        // If the lookup yields no cmb, zec stays zea and zeh stays false, so the next Resolve
        // retries.
        resolved = zeq(targetId, zei) as cmb;
        if (resolved != null) {
          zeh = true;
          zec = ParseState2.zed;
          return;
        }
        break;
      }
      case ParseState2.zed: {
        zeh = true;
        break;
      }
    }
  }
}

internal sealed class SurfaceSegmenter : aji {
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private devDept.Eyeshot.Milling.Geometry3D geometry;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private BoundingBox bounds;

  public SurfaceSegmenter() {
  }

  public void Attach(devDept.Eyeshot.Milling.Geometry3D geometry, BoundingBox bounds) {
    this.geometry = geometry;
    this.bounds = bounds;
  }

  /// <summary>
  /// Each overload walks every node in mbw; passing no list means matching candidates are not
  /// recorded.
  /// </summary>
  public void Process(double margin, double height, ref int count) {
    foreach (Node3 node in mbw) {
      ProcessNode(node, margin, height, ref count, null);
    }
  }

  public void Process(double margin, double height, ref int count, System.Collections.Generic.List<ru> outputs) {
    foreach (Node3 node in mbw) {
      ProcessNode(node, margin, height, ref count, outputs);
    }
  }

  public void Process(Node3 node, double margin, double height, ref int count, System.Collections.Generic.List<ru> outputs) {
    ProcessNode(node, margin, height, ref count, outputs);
  }

  private void ProcessNode(Node3 node, double margin, double height, ref int count, System.Collections.Generic.List<ru> outputs) {
    SurfaceSegmenter.SegmentContext context = new SurfaceSegmenter.SegmentContext();
    context.owner = this;
    context.segment = node;
    context.margin = margin;
    context.outputs = outputs;
    context.origin = new aya();
    ScaleOptions options = new ScaleOptions();
    context.tolerance = zyg.zic();
    // With mbx set, the origin keeps the node's zur Y and Z with X zeroed, and candidates are
    // limited to Y ± tolerance; origin Y 10 with tolerance 0.5 gives [9.5, 10.5].
    if (mbx) {
      context.origin.X = 0d;
      context.origin.Y = context.segment.zur.Y;
      context.origin.Z = context.segment.zur.Z;
      devDept.Geometry.Interval span = new devDept.Geometry.Interval(context.origin.Y - context.tolerance, context.origin.Y + context.tolerance);
      options.hlo = span.Low;
      options.hlq = span.High;
      if (bounds != null) {
        devDept.Geometry.Interval boundsSpan = new devDept.Geometry.Interval(bounds.ybm.Y, bounds.ybl.Y);
        devDept.Geometry.Interval overlap = devDept.Geometry.Interval.Intersection(span, boundsSpan);
        // A zero-length overlap with the bounds' Y range skips the node, leaving count and the
        // node unchanged.
        if (overlap.Length == 0d) {
          return;
        }
        options.hlo = overlap.Low;
        options.hlq = overlap.High;
      }
    }
    else if (mby) {
      context.origin.X = context.segment.zur.X;
      context.origin.Y = 0d;
      context.origin.Z = context.segment.zur.Z;
      devDept.Geometry.Interval span = new devDept.Geometry.Interval(context.origin.X - context.tolerance, context.origin.X + context.tolerance);
      options.hlo = span.Low;
      options.hlq = span.High;
      if (bounds != null) {
        devDept.Geometry.Interval boundsSpan = new devDept.Geometry.Interval(bounds.ybm.X, bounds.ybl.X);
        devDept.Geometry.Interval overlap = devDept.Geometry.Interval.Intersection(span, boundsSpan);
        if (overlap.Length == 0d) {
          return;
        }
        options.hlo = overlap.Low;
        options.hlq = overlap.High;
      }
    }
    options.hlp = context.origin.Z;
    // The Z window starts at the origin's Z; with Z 2, height 5 and margin 0.5 it ends at 7.5,
    // while a height of zero or less ends it at Z plus zyg.zid().
    options.hlr = context.origin.Z + (height > 0d ? height + context.margin : zyg.zid());
    System.Collections.Generic.IEnumerable<ru> candidates;
    if (mbx) {
      candidates = geometry.akby(options);
    }
    else {
      candidates = geometry.akbz(options);
    }
    context.collected = new System.Collections.Concurrent.ConcurrentBag<Edge2>();
    // Every parallel call shares this one context; results go only into the concurrent bag, and
    // the node receives them through zuv after all calls finish.
    System.Threading.Tasks.Parallel.ForEach(candidates, context.ProcessItem);
    // count grows by the edges kept for this node, so the Process overloads total it across nodes.
    count += context.collected.Count;
    foreach (Edge2 edge in context.collected) {
      context.segment.zuv(edge);
    }
  }

  /// <summary>
  /// Works along X when mbx is set, otherwise along Y. jwf is reset to 0 when its point lies before
  /// zur, and jwe to 1 when its point lies past zus. A start at or past zus, or an end at or before
  /// zur, returns true. The edge's parameters can thus change even when it is rejected.
  /// </summary>
  private bool IsOutside(Node3 node, Edge2 edge) {
    if (mbx) {
      Coord3 start = node.zuz(edge.jwf);
      if (start.X < node.zur.X) {
        edge.jwf = 0d;
      }
      if (start.X >= node.zus.X) {
        return true;
      }
      Coord3 end = node.zuz(edge.jwe);
      if (end.X > node.zus.X) {
        edge.jwe = 1d;
      }
      if (end.X <= node.zur.X) {
        return true;
      }
    }
    else {
      Coord3 start = node.zuz(edge.jwf);
      if (start.Y < node.zur.Y) {
        edge.jwf = 0d;
      }
      if (start.Y >= node.zus.Y) {
        return true;
      }
      Coord3 end = node.zuz(edge.jwe);
      if (end.Y > node.zus.Y) {
        edge.jwe = 1d;
      }
      if (end.Y <= node.zur.Y) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Per-node state for the parallel ProcessItem calls; ProcessNode makes a fresh instance each
  /// time.
  /// </summary>
  private sealed class SegmentContext {
    public SurfaceSegmenter owner;

    public double tolerance;

    public Node3 segment;

    public aya origin;

    public double margin;

    public System.Collections.Generic.List<ru> outputs;

    public System.Collections.Concurrent.ConcurrentBag<Edge2> collected;

    public SegmentContext() {
    }

    internal void ProcessItem(ru item) {
      if (owner.mbx) {
        // The candidate's X extent, widened by tolerance, must overlap the node's zur..zus range;
        // with node range [0, 10], candidate [11, 12] and tolerance 0.5, low is 10.5 > 10, so the
        // candidate is skipped.
        double low = item.hiv.nok.ybm.X - tolerance;
        double high = item.hiv.nok.ybl.X + tolerance;
        if (low > segment.zus.X || high < segment.zur.X) {
          return;
        }
        // A probe spanning that widened extent at the node's zur Y, mapped through zuy, is passed
        // to zuw; a true result skips the candidate.
        Edge2 probe = new Edge2(segment.zuy(new Coord3(low, segment.zur.Y)), segment.zuy(new Coord3(high, segment.zur.Y)));
        if (segment.zuw(probe)) {
          return;
        }
      }
      else {
        double low = item.hiv.nok.ybm.Y - tolerance;
        double high = item.hiv.nok.ybl.Y + tolerance;
        if (low > segment.zus.Y || high < segment.zur.Y) {
          return;
        }
        Edge2 probe = new Edge2(segment.zuy(new Coord3(segment.zur.X, low)), segment.zuy(new Coord3(segment.zur.X, high)));
        if (segment.zuw(probe)) {
          return;
        }
      }
      // Candidates whose ybl Z matches the origin's Z within margin / 10 are skipped; margin 0.5
      // gives a tolerance of 0.05.
      if (devDept.Eyeshot.Milling.Machining.AreEqualZ(item.hiv.nok.ybl.Z, origin.Z, margin / 10d)) {
        return;
      }
      // outputs is a plain List shared across parallel calls, so this check and the Add run
      // under a lock on it.
      if (outputs != null) {
        lock (outputs) {
          if (!outputs.Contains(item)) {
            outputs.Add(item);
          }
        }
      }
      Edge2 edge = new Edge2();
      // Both caches are local to this call, so parallel calls never share them.
      System.Collections.Generic.HashSet<cax> edgeCache = new System.Collections.Generic.HashSet<cax>(new aub());
      System.Collections.Generic.HashSet<Record2> vertexCache = new System.Collections.Generic.HashSet<Record2>(new KeyEqualityComparer());
      owner.zyg.__n8a1d50a00815ae67dce3b45e(segment, edge, item.hiv, owner.geometry.akbr);
      // For each of the three sides, a cache miss has zim fill three arrays; the first six entries
      // of each go to jwm together with the side's start and its start-to-end vector.
      foreach (cax pair in new cax[] { new cax(item.hiv.V1, item.hiv.V2), new cax(item.hiv.V2, item.hiv.V3), new cax(item.hiv.V3, item.hiv.V1) }) {
        devDept.Geometry.Point3D p1 = owner.geometry.akbr[pair.V1];
        devDept.Geometry.Point3D p2 = owner.geometry.akbr[pair.V2];
        Coord3 start = new Coord3(p1.X, p1.Y, p1.Z);
        Coord3 end = new Coord3(p2.X, p2.Y, p2.Z);
        Coord3 direction = end - start;
        if (!edgeCache.TryGetValue(pair, out cax cached)) {
          cached = pair;
          owner.zyg.zim(segment, start, end, out cached.yab, out cached.yac, out cached.yad);
          edgeCache.Add(cached);
        }
        for (int index = 0; index < 6; index++) {
          edge.jwm(cached.yab[index], cached.yac[index], start, direction, cached.yad[index]);
        }
      }
      // Each vertex goes through zik as a VERTEX, and only a non-null zhp feeds jwj and jwk with
      // zhr and zhq mapped through zuy.
      foreach (Record2 vertex in new Record2[] { new Record2(item.hiv.V1), new Record2(item.hiv.V2), new Record2(item.hiv.V3) }) {
        devDept.Geometry.Point3D point = owner.geometry.akbr[vertex.zho];
        Coord3 position = new Coord3(point.X, point.Y, point.Z);
        if (!vertexCache.TryGetValue(vertex, out Record2 cached)) {
          cached = vertex;
          owner.zyg.zik(segment, position, TopologyKind.VERTEX, out cached.zhq, out cached.zhr, out cached.zhp);
          vertexCache.Add(cached);
        }
        if ((Coord3)cached.zhp != (Coord3)null) {
          edge.jwj(segment.zuy(cached.zhr), cached.zhp);
          edge.jwk(segment.zuy(cached.zhq), cached.zhp);
        }
      }
      // Only when zyg is a bpl and nom succeeds at the node's zur Z are its two points pinned to
      // that Z and passed to zik as VERTEX_CYL.
      if (owner.zyg is bpl) {
        Coord3 first = new Coord3();
        Coord3 second = new Coord3();
        if (item.hiv.nom(ref first, ref second, segment.zur.Z, owner.geometry.akbr)) {
          first.Z = segment.zur.Z;
          second.Z = segment.zur.Z;
          owner.zyg.zik(segment, edge, first, TopologyKind.VERTEX_CYL);
          owner.zyg.zik(segment, edge, second, TopologyKind.VERTEX_CYL);
        }
      }
      // IsOutside may clamp jwf or jwe before the edge is kept.
      if (owner.IsOutside(segment, edge)) {
        return;
      }
      collected.Add(edge);
    }
  }
}

/// <summary>
/// Wraps a cgn together with two indices and answers its overridden members by calling the wrapped
/// object.
/// </summary>
internal sealed class IndexedWrappedNode : rw {
  private cgn inner;

  private int primaryIndex;

  private int secondaryIndex;

  public IndexedWrappedNode(cgn inner, int primaryIndex, int secondaryIndex) {
    this.inner = inner;
    this.primaryIndex = primaryIndex;
    this.secondaryIndex = secondaryIndex;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override int __ne4a7fe1946eeb0dec7df54b6() {
    return inner.__ne4a7fe1946eeb0dec7df54b6();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override int[] Indices() {
    return inner.__n8fe6fea8796e0b707e74923b();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public override int[] __n6ba728ddbdade953a5213369() {
    return inner.__n6ba728ddbdade953a5213369();
  }

  /// <summary>
  /// The wrapped object is duplicated through its own method, two values read from this node are
  /// passed to the copy, and the parent is set. Each child is then cloned with the copy as its
  /// parent, so the whole subtree is duplicated.
  /// </summary>
  public override rw Clone(rw parent) {
    IndexedWrappedNode copy = new IndexedWrappedNode(inner.__n1605f005c89a947a84bd91fd(), primaryIndex, secondaryIndex);
    copy.__naa5bb69406f3d07d7d98b5f0(__neca2f1e91acf26329e5fadf8());
    copy.__n0c6c97f672c6ce02a446bfd2(__n8b7af0e356aa5c38ddfeed9c());
    copy.__n9bbaa3557d207e611145229e(parent);
    foreach (rw child in __nef9669fb605d06a9972eecbb()) {
      copy.__n519d94e95cf4c6908e11478d(child.Clone(copy));
    }
    return copy;
  }

  /// <summary>
  /// The header is read from the context before the wrapped object; its maf and mae values become
  /// the primary and secondary index.
  /// </summary>
  public static IndexedWrappedNode FromSource(ReadContext context) {
    aiy header = context.__n2150f19be72f6b69ad5052cc();
    return new IndexedWrappedNode(cgn.zmu(context), header.maf(), header.mae());
  }
}
