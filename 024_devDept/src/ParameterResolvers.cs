/// <summary>
/// Reads required entries from a PropertyMap and throws DataFormatException, with the map in the
/// message, when an entry is unusable. The two count resolvers each check one fixed key and accept
/// only a NumericObject, so a present but non-numeric value fails the same way as a missing one.
/// ResolveRelated fetches a nested map under its key through the compiler, throws if it is not
/// found, and passes it with the compiler to ColorSpace.ptk.
/// </summary>
internal static class ParameterResolvers {
  public static int ResolveFirstCount( PropertyMap map ) {
    if ( map.TryGet( InternedString.Key196, out Expression2 value ) && value is NumericObject number ) {
      return number.ToInt();
    }

    throw new DataFormatException( string.Format( StringTable.lha( 873971348 ), ( object ) map ) );
  }

  public static int ResolveSecondCount( PropertyMap map ) {
    if ( map.TryGet( InternedString.Key280, out Expression2 value ) && value is NumericObject number ) {
      return number.ToInt();
    }

    throw new DataFormatException( string.Format( StringTable.lha( 873971348 ), ( object ) map ) );
  }

  public static RenderSettings ResolveRelated( IBlobCompiler compiler, PropertyMap map ) {
    if ( !ByteSequenceMerger.irt<PropertyMap>( map, InternedString.Key212, compiler, out PropertyMap related ) ) {
      throw new DataFormatException( string.Format( StringTable.lha( 873971527 ), ( object ) map ) );
    }

    return ColorSpace.ptk( related, compiler );
  }
}
