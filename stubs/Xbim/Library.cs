// Stand-in for the xBIM toolkit, continued: what the CAD library's IFC and STEP readers (011, 025) name beyond SimplificadorIFC's needs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Common.Step21;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.Interfaces
{
    public interface IIfcPlacement : IIfcRepresentationItem
    {
        IIfcCartesianPoint Location { get; }
    }

    public interface IIfcAxis1Placement : IIfcPlacement
    {
        XbimVector3D Z { get; }
    }

    public interface IIfcAxis2Placement2D : IIfcPlacement, IIfcAxis2Placement
    {
    }

    public interface IIfcCylindricalSurface : IIfcRepresentationItem
    {
        IIfcAxis2Placement3D Position { get; }
        double Radius { get; }
    }

    public interface IIfcSpatialElement : IIfcProduct
    {
    }

    public interface IIfcOpeningStandardCase : IIfcOpeningElement
    {
    }

    public interface IIfcGridPlacement : IIfcObjectPlacement
    {
    }

    public interface IIfcSystem : IIfcObjectDefinition
    {
    }

    public interface IIfcRelContainedInSpatialStructure : IPersistEntity
    {
        IItemSet<IIfcProduct> RelatedElements { get; }
        IIfcSpatialElement RelatingStructure { get; }
    }

    public interface IIfcRelServicesBuildings : IPersistEntity
    {
        IIfcSystem RelatingSystem { get; }
        IItemSet<IIfcSpatialElement> RelatedBuildings { get; }
    }

    public enum IfcOpeningElementTypeEnum
    {
        OPENING,
        RECESS,
        USERDEFINED,
        NOTDEFINED
    }

    /// <summary>
    /// Attributes the library's IFC reader reads beyond SimplificadorIFC's: direct ones from the entity's
    /// values in IFC4 schema order, inverse ones by searching the model for the entities that refer
    /// to it.
    /// </summary>
    public static class IfcEntityAttributes
    {
        static object Raw(IPersistEntity entity, int index)
        {
            object[] values = (entity as PersistEntity)?.Values;
            return values != null && index < values.Length ? values[index] : null;
        }

        static IfcLabel? Label(IPersistEntity entity, int index)
        {
            object value = Raw(entity, index);
            string text = value as string ?? (value as StepTypedValue)?.Value as string;
            return text == null ? (IfcLabel?)null : new IfcLabel(text);
        }

        static List<T> ReferringTo<T>(IPersistEntity entity, Func<T, bool> refers) where T : IPersistEntity
        {
            return entity.Model == null ? new List<T>() : entity.Model.Instances.OfType<T>().Where(refers).ToList();
        }

        static bool Holds(object list, IPersistEntity entity)
        {
            return list is StepList items && items.Items.Contains(entity);
        }

        extension(IIfcObjectDefinition definition)
        {
            public string GlobalId => Raw(definition, 0) as string;
            public IfcLabel? Name => Label(definition, 2);
            public IEnumerable<IIfcRelAggregates> IsDecomposedBy => ReferringTo<IIfcRelAggregates>(definition, r => Raw(r, 4) == definition);
        }

        extension(IIfcProduct product)
        {
            public IfcLabel? ObjectType => Label(product, 4);
        }

        extension(IIfcElement element)
        {
            public IEnumerable<IIfcRelVoidsElement> HasOpenings => ReferringTo<IIfcRelVoidsElement>(element, r => r.RelatingBuildingElement == element);
            public IEnumerable<IIfcRelFillsElement> FillsVoids => ReferringTo<IIfcRelFillsElement>(element, r => Raw(r, 5) == element);
        }

        extension(IIfcOpeningElement opening)
        {
            public IfcOpeningElementTypeEnum? PredefinedType =>
                Raw(opening, 8) is StepEnum value && Enum.TryParse(value.Name, out IfcOpeningElementTypeEnum type) ? type : (IfcOpeningElementTypeEnum?)null;
        }

        extension(IIfcRelFillsElement fills)
        {
            public IIfcOpeningElement RelatingOpeningElement => Raw(fills, 4) as IIfcOpeningElement;
        }

        extension(IIfcSpatialElement spatial)
        {
            public IEnumerable<IIfcRelContainedInSpatialStructure> ContainsElements => ReferringTo<IIfcRelContainedInSpatialStructure>(spatial, r => r.RelatingStructure == spatial);
            public IEnumerable<IIfcRelServicesBuildings> ServicedBySystems => ReferringTo<IIfcRelServicesBuildings>(spatial, r => Holds(Raw(r, 5), spatial));
        }

        extension(IIfcExtrudedAreaSolid solid)
        {
            public IIfcAxis2Placement3D Position => Raw(solid, 1) as IIfcAxis2Placement3D;
            public IIfcDirection ExtrudedDirection => Raw(solid, 2) as IIfcDirection;
            public double Depth => Raw(solid, 3) is IConvertible depth ? depth.ToDouble(CultureInfo.InvariantCulture) : 0.0;
        }

        extension(IIfcRepresentationItem item)
        {
            public IEnumerable<IIfcPresentationLayerAssignment> LayerAssignment => ReferringTo<IIfcPresentationLayerAssignment>(item, l => l.AssignedItems.Contains(item));
        }

        extension(IIfcRepresentation representation)
        {
            public IEnumerable<IIfcPresentationLayerAssignment> LayerAssignments => ReferringTo<IIfcPresentationLayerAssignment>(representation, l => l.AssignedItems.Contains(representation));
        }

        extension(IIfcRepresentationMap map)
        {
            public IIfcAxis2Placement MappingOrigin => Raw(map, 0) as IIfcAxis2Placement;
        }
    }
}

namespace Xbim.Ifc4.ProductExtension
{
    public class IfcOpeningStandardCase : IfcOpeningElement, IIfcOpeningStandardCase { }

    /// <summary>Site, building, storey or space.</summary>
    public class IfcSpatialElement : Kernel.IfcProduct, IIfcSpatialElement { }

    public class IfcSystem : PersistEntity, IIfcSystem { }

    public class IfcRelContainedInSpatialStructure : PersistEntity, IIfcRelContainedInSpatialStructure
    {
        public IItemSet<IIfcProduct> RelatedElements => GetSet<IIfcProduct>(4);
        public IIfcSpatialElement RelatingStructure => Get<IIfcSpatialElement>(5);
    }

    public class IfcRelServicesBuildings : PersistEntity, IIfcRelServicesBuildings
    {
        public IIfcSystem RelatingSystem => Get<IIfcSystem>(4);
        public IItemSet<IIfcSpatialElement> RelatedBuildings => GetSet<IIfcSpatialElement>(5);
    }
}

namespace Xbim.Ifc4.GeometricConstraintResource
{
    public class IfcGridPlacement : PersistEntity, IIfcGridPlacement { }
}

namespace Xbim.Common.Metadata
{
    public class ExpressType
    {
        public ExpressType(string expressName)
        {
            ExpressName = expressName;
        }

        public string ExpressName { get; }
    }
}

namespace Xbim.Ifc4.GeometryResource
{
    /// <summary>The axes of a placement: X, Y and (in 3D) Z, in that order.</summary>
    public interface IfcAxis2Placement
    {
        List<XbimVector3D> P { get; }
    }
}

// Namespaces the IFC reader imports without naming anything in them.
namespace Xbim.Ifc4.MaterialResource { internal static class NamespaceMarker { } }
namespace Xbim.Ifc4.PropertyResource { internal static class NamespaceMarker { } }
namespace Xbim.Ifc4.SharedBldgElements { internal static class NamespaceMarker { } }
namespace Xbim.Ifc4.SharedComponentElements { internal static class NamespaceMarker { } }
namespace Xbim.Ifc4.SharedFacilitiesElements { internal static class NamespaceMarker { } }
namespace Xbim.Ifc4.StructuralElementsDomain { internal static class NamespaceMarker { } }
namespace Xbim.Ifc4.SharedMgmtElements { internal static class NamespaceMarker { } }
namespace Xbim.Ifc4.HvacDomain { internal static class NamespaceMarker { } }

namespace Xbim.IO.Step21
{
    /// <summary>
    /// Decodes the escapes of a STEP (ISO 10303-21) string: '' for a quote, \\ for a backslash,
    /// \S\c for an upper-half ISO 8859 character, \X\hh for one 8-bit code, \X2\...\X0\ and
    /// \X4\...\X0\ for UTF-16 and UTF-32 runs, and \P?\ code page switches, which are dropped.
    /// </summary>
    public class XbimP21StringDecoder
    {
        /// <param name="text">The string's content, without its enclosing quotes.</param>
        /// <param name="codePage">ISO 8859 part for \S\ escapes; -1 for part 1 (Latin-1).</param>
        public string Unescape(string text, int codePage)
        {
            if (text == null)
                return null;
            var result = new StringBuilder(text.Length);
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\'' && i + 1 < text.Length && text[i + 1] == '\'')
                {
                    result.Append('\'');
                    i += 2;
                }
                else if (c == '\\' && i + 1 < text.Length)
                {
                    i = Escape(text, i, codePage, result);
                }
                else
                {
                    result.Append(c);
                    i++;
                }
            }
            return result.ToString();
        }

        static int Escape(string text, int i, int codePage, StringBuilder result)
        {
            string rest = text.Substring(i);
            if (rest.StartsWith("\\\\"))
            {
                result.Append('\\');
                return i + 2;
            }
            if (rest.StartsWith("\\S\\") && rest.Length > 3)
            {
                result.Append(Upper(rest[3], codePage));
                return i + 4;
            }
            if (rest.StartsWith("\\X\\") && rest.Length >= 5 && IsHex(rest, 3, 2))
            {
                result.Append((char)int.Parse(rest.Substring(3, 2), NumberStyles.HexNumber));
                return i + 5;
            }
            if (rest.StartsWith("\\X2\\") || rest.StartsWith("\\X4\\"))
            {
                int width = rest[2] == '2' ? 4 : 8;
                int end = rest.IndexOf("\\X0\\", 4, StringComparison.Ordinal);
                if (end > 0)
                {
                    for (int k = 4; k + width <= end; k += width)
                    {
                        int code = int.Parse(rest.Substring(k, width), NumberStyles.HexNumber);
                        result.Append(char.ConvertFromUtf32(code));
                    }
                    return i + end + 4;
                }
            }
            if (rest.Length >= 4 && rest[1] == 'P' && rest[3] == '\\')
                return i + 4;
            result.Append('\\');
            return i + 1;
        }

        static char Upper(char c, int codePage)
        {
            int part = codePage > 0 ? codePage : 1;
            byte b = (byte)(c + 128);
            try
            {
                return Encoding.GetEncoding("iso-8859-" + part).GetString(new[] { b })[0];
            }
            catch (ArgumentException)
            {
                return (char)b;
            }
        }

        static bool IsHex(string s, int start, int count)
        {
            for (int k = start; k < start + count; k++)
                if (!Uri.IsHexDigit(s[k]))
                    return false;
            return true;
        }
    }
}
