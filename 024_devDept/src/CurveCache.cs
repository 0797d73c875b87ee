/*
 * Builds series data from named curve definitions and caches each result by key. GetCurve resolves
 * a definition, with one fixed fallback key, and builds it under a lock, so the lookup, the build
 * and the insert happen as one step. CreateCurve pushes each sample into a builder. In the gaps
 * around the samples it runs, as stages, the segments assigned to each gap. The first stage with a
 * recognised name may also append an offset taken from scaleY or depth.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;

internal sealed class CurveCache {
  private readonly IReadOnlyDictionary<string, CurveDefinition> curveDefinitions;

  private readonly object syncRoot = new();

  private readonly Dictionary<string, OptionalSeriesData> cache = new();

  public CurveCache( IReadOnlyDictionary<string, CurveDefinition> curveDefinitions ) {
    this.curveDefinitions = curveDefinitions ?? throw new ArgumentNullException( StringTable.lha( 873862159 ) );
  }

  public IReadOnlyDictionary<string, CurveDefinition> GetCurveDefinitions() {
    return this.curveDefinitions;
  }

  /// <summary>
  /// depth and scaleY are not part of the cache key, so the first call for a key fixes the curve
  /// that every later call with that key gets.
  /// </summary>
  public OptionalSeriesData GetCurve( string key, double depth, double scaleY ) {
    lock ( this.syncRoot ) {
      if ( this.cache.TryGetValue( key, out var result ) ) {
        return result;
      }

      // A missing key falls back to the definition under the fixed default key; only if that is
      // absent too does the call throw.
      if ( !this.GetCurveDefinitions()
                .TryGetValue( key, out var template ) && !this.GetCurveDefinitions()
                                                              .TryGetValue( StringTable.lha( 873862266 ), out template ) ) {
        throw new InvalidOperationException( StringTable.lha( 873862244 ) + key + StringTable.lha( 873862321 ) );
      }

      try {
        var created = CreateCurve( lt: template, depth: depth, scaleY: scaleY );
        // The curve is stored under the requested key, not the fallback key. On failure nothing is
        // stored, so the next call for the key tries the build again.
        this.cache[ key ] = created;
        return created;
      }
      catch ( Exception e ) {
        throw new InvalidOperationException( string.Format( StringTable.lha( 873862314 ), ( object ) key, ( object ) template ), e );
      }
    }
  }

  private static OptionalSeriesData CreateCurve( CurveDefinition lt, double depth, double scaleY ) {
    var builder = new clc();

    var pen = false;
    // Starting at -1 runs the id 0 segments before the first sample: with samples [a, b], id 0
    // runs first, id 1 after a and id 2 after b.
    for ( var i = -1; i < lt.GetSamples().Count; i++ ) {
      if ( i >= 0 ) {
        var scale = lt.GetSamples()[ i ];
        builder.abei().xut( scale );
      }

      foreach ( var dash in lt.EnumerateSegments( 1 + i ) ) {
        var stage = aiz.mft( dash );
        // True only when there are no samples and one segment, since 0 + 1 == 1 and at least one
        // segment is being enumerated here.
        var isFirst = lt.GetSamples()
                        .Count + lt.GetSegments()
                                   .Count ==
                          1;

        // Only the first stage with a matched name appends an offset; an unmatched name resets
        // pen, so the next stage is checked.
        if ( !pen ) {
          pen = true;
          var name = stage.GetName();

          if ( name == StringTable.lha( 873861625 ) || name == StringTable.lha( 873861605 ) ||
               name == StringTable.lha( 873862759 ) || name == StringTable.lha( 873862831 ) ) {
            // Appends only when xup() is odd: 3 appends and 4 does not.
            if ( builder.abei().xup() % 2 != 0 ) {
              builder.aben( scaleY + builder.abei().xus() );
            }
          }
          else if ( name == StringTable.lha( 873862845 ) || name == StringTable.lha( 873861585 ) ) {
            AppendOffset( builder: builder,
                          offset: scaleY,
                          position: 1 );
          }
          else if ( name == StringTable.lha( 873862835 ) ) {
            AppendOffset( builder: builder,
                          offset: scaleY,
                          position: 2 );
          }
          else if ( name == StringTable.lha( 873862720 ) || name == StringTable.lha( 873862737 ) ) {
            AppendOffset( builder: builder,
                          offset: scaleY,
                          position: 0 );
          }
          else if ( name == StringTable.lha( 873862773 ) ) {
            // A lone segment gets the raw depth instead of scaleY.
            if ( isFirst ) {
              builder.aben( depth );
            }
            else {
              AppendOffset( builder: builder,
                            offset: scaleY,
                            position: 0 );
            }
          }
          else {
            pen = false;
          }
        }

        stage.Process( builder );
      }
    }

    return new OptionalSeriesData( builder.abej(), builder.abem() );
  }

  /// <summary>
  /// Appends offset plus xus() only when xup() exceeds position: with position 1, an xup() of 2
  /// appends and an xup() of 1 does not.
  /// </summary>
  private static void AppendOffset( clc builder, double offset, int position ) {
    if ( builder.abei().xup() > position ) {
      builder.aben( offset + builder.abei().xus() );
    }
  }

  public sealed class CurveDefinition {
    private readonly IReadOnlyList<float> samples;

    private readonly IReadOnlyList<CurveSegment> segments;

    public CurveDefinition( IReadOnlyList<float> samples, IReadOnlyList<CurveSegment> segments ) {
      this.samples = samples;
      this.segments = segments;
    }

    public IReadOnlyList<float> GetSamples() {
      return this.samples;
    }

    public IReadOnlyList<CurveSegment> GetSegments() {
      return this.segments;
    }

    public IEnumerable<CurveSegment> EnumerateSegments( int segment ) {
      foreach ( var dash in this.GetSegments() ) {
        if ( dash.GetId() == segment ) {
          yield return dash;
        }
      }
    }

    public override string ToString() {
      StringBuilder result = new();

      // Follows the same gap order as CreateCurve, listing samples in the invariant culture and
      // segments by stage name.
      for ( var segment = -1; segment < this.GetSamples()
                                            .Count; segment++ ) {
        if ( segment >= 0 ) {
          var sf = this.GetSamples()[ segment ];
          result.AppendLine( value: sf.ToString( StringTable.lha( 873862151 ),
                                                 CultureInfo.InvariantCulture ) );
        }

        foreach ( var dash in this.EnumerateSegments( segment + 1 ) ) {
          result.AppendLine( value: aiz.mft( dash ).GetName() );
        }
      }

      return result.ToString();
    }

    /// <summary>
    /// Id n places the segment in the gap after sample n - 1, with 0 meaning before the first
    /// sample.
    /// </summary>
    public struct CurveSegment {
      [DebuggerBrowsable( DebuggerBrowsableState.Never )]
      private readonly int id;

      [DebuggerBrowsable( DebuggerBrowsableState.Never )]
      private readonly bool isActive;

      [DebuggerBrowsable( DebuggerBrowsableState.Never )]
      private readonly byte weight;

      public CurveSegment( int id, bool isActive, byte weight ) {
        this.id = id;
        this.isActive = isActive;
        this.weight = weight;
      }

      public readonly int GetId() {
        return this.id;
      }

      public readonly bool GetIsActive() {
        return this.isActive;
      }

      public readonly byte GetWeight() {
        return this.weight;
      }
    }
  }
}
