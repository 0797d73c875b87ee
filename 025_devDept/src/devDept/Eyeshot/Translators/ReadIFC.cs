/*
 * Converts IFC products, spatial containers and opening elements into Eyeshot entities, meshes,
 * blocks and block references. Each product first resolves its placement chain through
 * CreatePlacementHierarchy and ToPlane, then its representations go through
 * CreateProductRepresentation, CreateEntityFromRepresentation and the shared geometry builders.
 * When a product or representation yields more than one entity, they are collected into a named
 * Block added to Blocks and the caller gets a BlockReference. ReadContainer and EntityGeometry
 * recurse through decomposition relations, link children to parents by GUID, and write problems to
 * the shared log instead of stopping the whole import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Xbim.Common;
using Xbim.Ifc4;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.SharedComponentElements;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.PresentationOrganizationResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.SharedFacilitiesElements;
using Xbim.Ifc4.StructuralElementsDomain;
using Xbim.Ifc4.SharedMgmtElements;
using Xbim.Ifc4.HvacDomain;
using Xbim.Ifc4.Interfaces;

using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
	public partial class ReadIFC : ReadFileAsyncWithBlocksAndLayers
    {
        /// <summary>
        /// Builds the cutting geometry for one opening element: one GeometryItem per usable
        /// representation item goes into cAr, and a single merged Mesh of all of them in global
        /// coordinates goes into mesh. Returns true only if at least one GeometryItem was produced.
        /// Properties are read into the mesh even when nothing was built.
        /// </summary>
        private bool ExtrudeOpeningElement(IIfcOpeningElement opEl, bool useOriginalPos, out List<GeometryItem> cAr, out Mesh mesh)
        {
            cAr = new List<GeometryItem>();

            mesh = new Mesh(0, 0, Mesh.natureType.Plain);

            GeometryItem cAndR;

            Transformation tran = new Identity();
            Transformation globalPlac = new Identity();
            Transformation objPlac = new Identity();
            Transformation containerPlac = new Identity();

            ConversionContext context = new ConversionContext { useProfile = true };

            bool continue_;

            // The flag passed to every GeometryItem comes from ObjectType when alpl is Ifc2X3,
            // where it is false only for the label "SPACE". For other schemas it is true only when
            // PredefinedType is OPENING.
            if (alpl == Xbim.Common.Step21.XbimSchemaVersion.Ifc2X3)
            {
                continue_ = opEl.ObjectType == null || !opEl.ObjectType.Value.Equals("SPACE");
            }
            else
            {
                continue_ = opEl.PredefinedType == IfcOpeningElementTypeEnum.OPENING;
            }

            if (opEl is IIfcOpeningStandardCase)
            {
                log.AppendLine("IfcOpeningStandardCase");
            }

            // With useOriginalPos the step geometry is placed by the full global placement.
            // Otherwise it uses only the element's own local placement, and the container part is
            // added back to the mesh later.
            if (opEl.ObjectPlacement != null)
            {
                globalPlac = CreatePlacementHierarchy(opEl.ObjectPlacement, out objPlac, out containerPlac);
                tran = useOriginalPos ? globalPlac : objPlac;
            }

            if (opEl.Representation != null)
            {
                foreach (IIfcRepresentation rep in opEl.Representation.Representations)
                {
                    string noIfcLabel_string = (string)(rep.RepresentationIdentifier ?? string.Empty);

                    // Only "Body" and "Profile" representations are used here, matched exactly.
                    // The branch is picked from the type of the first item, and every item is then
                    // cast to that type, so all items in a representation must share it or the
                    // cast throws.
                    if (noIfcLabel_string.Equals("Body") || noIfcLabel_string.Equals("Profile"))
                    {
                        if (rep.Items.Count == 0) continue;
                        switch (rep.Items.First())
                        {
                            case IIfcExtrudedAreaSolid _:
                                foreach (IIfcRepresentationItem repItem in rep.Items)
                                {
                                    cAndR = new GeometryItem(continue_, true);

                                    IIfcExtrudedAreaSolid extrDA = (IIfcExtrudedAreaSolid)repItem;
                                    // A missing Position means the swept area already lies in the
                                    // XY frame. Otherwise it is aligned from Plane.XY onto the
                                    // placement plane.
                                    Transformation areaPlac = extrDA.Position == null ? (Transformation)new Identity() : new Align3D(Plane.XY, ToPlane(extrDA.Position));

                                    Point3D axisPt;

                                    Region region = IfcProfileDef(extrDA.SweptArea, out axisPt, context.useProfile);

                                    if (region != null)
                                    {
                                        // Order matters: the profile is first moved into the
                                        // solid's own frame and then into the element frame held
                                        // by tran. The extrusion direction below goes through the
                                        // same two steps so that it stays consistent with the
                                        // region.
                                        region.TransformBy(areaPlac);
                                        region.TransformBy(tran);
                                        cAndR.stepCurve = region;

                                        Vector3D extrusionDir = VectorConverter.ToVector3D(extrDA.ExtrudedDirection);
                                        extrusionDir.TransformBy(areaPlac);
                                        extrusionDir.TransformBy(tran);
                                        cAndR.dirStep = extrusionDir;
                                        cAndR.dst = extrDA.Depth;

                                        cAndR.surfaceArea = GetAreaOfRegion(region, true);

                                        // The mesh is built from the already transformed region.
                                        // When useOriginalPos is false, tran is only the local
                                        // placement, and applying containerPlac afterwards gives
                                        // containerPlac * objPlac, the same global placement. The
                                        // merged mesh therefore always ends up in global
                                        // coordinates.
                                        Mesh tmp = region.ExtrudeAsMesh(extrusionDir * cAndR.dst, cAndR.surfaceArea, 0, Mesh.natureType.Plain);
                                        
                                        if (!useOriginalPos)
                                            tmp.TransformBy(containerPlac);

                                        mesh.MergeWith(tmp, true, true);

                                        // The layer and color are taken only while the mesh is
                                        // still on the default layer, so the first item that has a
                                        // layer assignment decides them for the whole merged mesh.
                                        if (mesh.LayerName.Equals(Layer.DefaultLayerName))
                                        {
                                            IIfcPresentationLayerAssignment[] layers = extrDA.LayerAssignment.ToArray();

                                            if (layers.Length != 0)
                                                AssignLayerColor(mesh, layers[0]);
                                        }

                                        cAr.Add(cAndR);
                                    }
                                }
                                break;
                            case IIfcFacetedBrep _:
                                foreach (IIfcRepresentationItem repItem in rep.Items)
                                {
                                    cAndR = new GeometryItem(continue_, false);

                                    IIfcFacetedBrep facetBrep = (IIfcFacetedBrep)repItem;

                                    // Faceted breps are turned into a smooth mesh, welded with a
                                    // tolerance derived from that mesh, and converted to a solid
                                    // for stepBrep. The solid is placed with tran, while the
                                    // display mesh always gets globalPlac.
                                    Mesh tmp = GetMeshFromManifold(GetFaces(facetBrep.Outer).ToArray(), 0, Mesh.natureType.Smooth);
                                    tmp.Weld(GetWeldTolerance(tmp), false);

                                    cAndR.stepBrep = tmp.ConvertToSolid();
                                    cAndR.stepBrep.TransformBy(tran);
                                    tmp.TransformBy(globalPlac);

                                    mesh.MergeWith(tmp, true, true);

                                    if (mesh.LayerName.Equals(Layer.DefaultLayerName))
                                    {
                                        IIfcPresentationLayerAssignment[] layers = facetBrep.LayerAssignment.ToArray();

                                        if (layers.Length != 0)
                                            AssignLayerColor(mesh, layers[0]);
                                    }

                                    cAr.Add(cAndR);
                                }
                                break;
                            case IIfcMappedItem _:
                                foreach (IIfcRepresentationItem repItem in rep.Items)
                                {
                                    cAndR = new GeometryItem(continue_, false);

                                    IIfcMappedItem mappedItem = (IIfcMappedItem)repItem;

                                    IIfcRepresentationMap repMap = mappedItem.MappingSource;

                                    // Mapped items reuse a shared representation. The result may
                                    // be a BlockReference returned from the block cache in
                                    // CreateEntityFromRepresentation, and that result then falls
                                    // into the logged branch below because it is neither a Solid
                                    // nor a Mesh.
                                    Entity entity = CreateEntityFromRepresentation(repMap.MappedRepresentation, ref context);
                                    if (entity != null)
                                    {
                                        // The mapped geometry is first moved from XY onto the
                                        // mapping origin and then by the transformation that
                                        // CreatePlacementHierarchy builds from the mapped item,
                                        // before the element placements are applied.
                                        Plane origin = ToPlane((IIfcPlacement)repMap.MappingOrigin);
                                        Align3D align = new Align3D(Plane.XY, origin);
                                        entity.TransformBy(align);

                                        Transformation trans = CreatePlacementHierarchy(mappedItem);
                                        entity.TransformBy(trans);

                                        if (entity is Solid solid)
                                        {
                                            // The display mesh is taken from the solid before the
                                            // solid is moved by tran. The two objects are
                                            // therefore placed independently: step geometry in the
                                            // tran frame, mesh in global coordinates.
                                            Mesh tmpMesh = solid.ConvertToMesh(0, 0, Mesh.natureType.Smooth, true);
                                            cAndR.stepBrep = solid;
                                            cAndR.stepBrep.TransformBy(tran);
                                            tmpMesh.TransformBy(globalPlac);
                                            mesh.MergeWith(tmpMesh, true, true);
                                        }
                                        else if (entity is Mesh tmpMesh)
                                        {
                                            cAndR.stepBrep = tmpMesh.ConvertToSolid();
                                            cAndR.stepBrep.TransformBy(tran);
                                            tmpMesh.TransformBy(globalPlac);
                                            mesh.MergeWith(tmpMesh, true, true);
                                        }
                                        else
                                        {
                                            log.AppendLine("- Check this class (EntityGeometry): " + opEl.EntityLabel);
                                            // Entities of any other kind are logged and skipped,
                                            // so they add nothing to cAr or the mesh.
                                            continue;
                                        }

                                        cAr.Add(cAndR);
                                    }
                                    else
                                    {
                                        log.AppendLine("- Check this class (EntityGeometry): " + opEl.EntityLabel);
                                    }
                                }
                                break;
                            default:
                                foreach (IIfcRepresentationItem repItem in rep.Items)
                                {
                                    cAndR = new GeometryItem(continue_, false);

                                    // Any other item type is built by CreateGeometry and kept only
                                    // if the result is a Mesh. Other results are logged with the
                                    // opening's entity label.
                                    Mesh tmp = CreateGeometry(repItem, ref context) as Mesh;

                                    if (tmp != null)
                                    {
                                        cAndR.stepBrep = tmp.ConvertToSolid();
                                        cAndR.stepBrep.TransformBy(tran);
                                        tmp.TransformBy(globalPlac);

                                        mesh.MergeWith(tmp, true, true);
                                        cAr.Add(cAndR);
                                    }
                                    else
                                    {
                                        log.AppendLine("- Check this class (EntityGeometry): " + opEl.EntityLabel);
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            ReadProperties(mesh, opEl, objPlac, globalPlac, context);

            return cAr.Count > 0;
        }

        /// <summary>
        /// Returns the global placement of a chain of local placements and, through the out
        /// parameters, the innermost local part and the complete placement of its container. For
        /// example, a container moving by (10,0,0) with a local move of (0,5,0) gives a global
        /// placement that sends the origin to (10,5,0), while containerPlac alone sends it to
        /// (10,0,0).
        /// </summary>
        private Transformation CreatePlacementHierarchy(IIfcObjectPlacement objPlacement, out Transformation localPlac, out Transformation containerPlac)
        {
            localPlac = new Identity();
            containerPlac = new Identity();

            if (objPlacement is IIfcLocalPlacement locPlac)
            {
                Plane origin = ToPlane(locPlac.RelativePlacement);

                // The local frame is an alignment from the world XY plane onto the placement
                // plane, so geometry modelled at the origin lands on that plane.
                localPlac = new Align3D(Plane.XY, origin);

                if (locPlac.PlacementRelTo == null) //there is no container
                {
                    return localPlac;
                }
                else
                {
                    // The recursion walks PlacementRelTo up to the root. The parent's result
                    // already includes every level above it, so containerPlac is the parent's full
                    // global placement. Multiplying it on the left means the local placement is
                    // applied first and the container's after.
                    containerPlac = CreatePlacementHierarchy(locPlac.PlacementRelTo, out _, out _);
                    return containerPlac * localPlac;
                }
            }
            else if (objPlacement is IIfcGridPlacement)
            {
                // Grid placements are not converted; this exception reaches the caller, and
                // ReadContainer's catch blocks write its message to the log.
                throw new Exception("TODO: check this case in your IFC file");
            }

            // unknown object placement
            return null;
        }

        /// <summary>
        /// Converts an IFC axis placement to a Plane. Axis1 placements give a plane from the
        /// location and Z direction only. Axis2 placements give a plane from the location and two
        /// in-plane axes.
        /// </summary>
        private Plane ToPlane(IIfcPlacement place)
        {
            Point3D origin = Point3D.Origin; // default origin
            Vector3D vx = null, vy = null;

            switch (place)
            {
                case IIfcAxis1Placement placement1:
                    {
                        origin = ToPoint3DFromCartesian(placement1.Location);
                        Vector3D vz1 = VectorConverter.ToVector3D(placement1.Z);
                        return new Plane(origin, vz1);
                    }
                case IIfcAxis2Placement2D placement2D:
                    origin = ToPoint3DFromCartesian(placement2D.Location);
                    // For 2D placements the two reference directions are taken as they come from P
                    // and are not adjusted.
                    vx = VectorConverter.ToVector3D(((IfcAxis2Placement)placement2D).P[0]);
                    vy = VectorConverter.ToVector3D(((IfcAxis2Placement)placement2D).P[1]);
                    break;
                case IIfcAxis2Placement3D placement3D:
                    origin = ToPoint3DFromCartesian(placement3D.Location);
                    vx = VectorConverter.ToVector3D(((IfcAxis2Placement)placement3D).P[0]);
                    // A zero X reference is replaced with the world X axis so that the cross
                    // products below do not collapse.
                    if (vx.IsZero)
                        vx = Vector3D.AxisX; // default axis X
                    Vector3D vz = VectorConverter.ToVector3D(((IfcAxis2Placement)placement3D).P[2]);
                    // The two cross products rebuild X so that it is perpendicular to Z while
                    // staying in the plane spanned by Z and the given X. For example, X=(1,0,1)
                    // and Z=(0,0,1) give Y=(0,1,0) and then X=(1,0,0).
                    vy = Vector3D.Cross(vz, vx);
                    vx = Vector3D.Cross(vy, vz);
                    break;
            }

            return new Plane(origin, vx, vy);
        }

        /// <summary>
        /// Builds a cylinder surface whose axis passes through the placement origin along its Z
        /// axis, with the placement X axis as reference direction and the IFC radius.
        /// </summary>
        private CylindricalSurf ToCylindricalSurface(IIfcCylindricalSurface cylSur)
        {
            Plane pos = ToPlane(cylSur.Position);

            return new CylindricalSurf(pos.Origin, pos.AxisZ, pos.AxisX, (double)cylSur.Radius, 0);
        }

        /// <summary>
        /// Reads one spatial container: its properties, its own geometry if it has any, its
        /// systems, and its spatial children, recursively. Child containers are added to Containers
        /// here, but the container returned for the top call must be registered by its caller.
        /// </summary>
        private IfcContainer ReadContainer(IIfcSpatialElement ifcCont)
        {
            IfcContainer container = new IfcContainer();

            try
            {
                Entity geometry;

                Transformation localPlacement = new Identity();
                Transformation entityPlacement = new Identity();

                if (ifcCont.ObjectPlacement != null)
                {
                    // Only the local placement and the full global placement are needed here; the
                    // container part is discarded.
                    entityPlacement = CreatePlacementHierarchy(ifcCont.ObjectPlacement, out localPlacement, out _);
                }

                ReadCommonProperties(container, ifcCont, localPlacement, entityPlacement);

                if (ifcCont.Representation != null)
                {
                    try
                    {
                        ConversionContext cAndR = new ConversionContext();
                        geometry = CreateProductRepresentation(ifcCont.Representation, ref cAndR);

                        if (geometry != null)
                        {
                            // Geometry and the Curve2D curves collected in the context are moved
                            // together to the container's global placement, so they share one
                            // coordinate system.
                            geometry.TransformBy(entityPlacement);

                            foreach (ICurve curve in cAndR.stepCurvesList)
                                ((Entity)curve).TransformBy(entityPlacement);

                            ReadProperties(geometry, ifcCont, localPlacement, entityPlacement, cAndR);

                            // The geometry is linked to the container by GUID in both directions:
                            // its Parent is the container and the container lists it in
                            // ContainedElements.
                            geometry.IfcProperties.Parent = container.GUID; // required to build IFC hierarchy
                            alpn.Add(geometry);
                            container.ContainedElements.Add(geometry.IfcProperties.GUID);
                        }
                        else
                        {
                            log.AppendLine("No geoemtry for container (" + ifcCont.ExpressType.ExpressName + ") #" + ifcCont.GlobalId + StringLookup.GetString(1159890142));
                            log.AppendLine();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.AppendLine(ex.Message);
                        log.AppendLine("No geoemtry for container (" + ifcCont.ExpressType.ExpressName + ") #" + ifcCont.GlobalId + StringLookup.GetString(1159890142));
                        log.AppendLine();
                    }
                }

                foreach (IIfcRelServicesBuildings serv in ifcCont.ServicedBySystems)
                {
                    // Systems is keyed by the system GlobalId, so a system serving several
                    // containers keeps one entry, written again with the same name each time. A
                    // missing name is stored as null.
                    Systems[serv.RelatingSystem.GlobalId] = serv.RelatingSystem.Name.HasValue ? (string)serv.RelatingSystem.Name.Value : null;
                    container.Systems.Add(serv.RelatingSystem.GlobalId);
                }

                // Spatial children are collected from both aggregation and containment relations;
                // non-spatial products in these relations are ignored here. Each child is read
                // recursively, parented to this container and registered in Containers by GUID.
                foreach (IIfcRelAggregates ifRelAggs in ifcCont.IsDecomposedBy)
                {
                    foreach (IIfcObjectDefinition obj in ifRelAggs.RelatedObjects)
                    {
                        if (obj is IIfcSpatialElement ifSEl1)
                        {
                            IfcContainer cont = ReadContainer(ifSEl1);
                            cont.Parent = container.GUID;
                            Containers.Add(cont.GUID, cont);
                            container.Childs.Add(cont.GUID);
                        }
                    }
                }

                foreach (IIfcRelContainedInSpatialStructure rel in ifcCont.ContainsElements)
                {
                    foreach (IIfcProduct prod in rel.RelatedElements)
                    {
                        if (prod is IIfcSpatialElement ifSEl2)
                        {
                            IfcContainer cont = ReadContainer(ifSEl2);
                            cont.Parent = container.GUID;
                            Containers.Add(cont.GUID, cont);
                            container.Childs.Add(cont.GUID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.AppendLine(ex.Message);
                log.AppendLine("  Check this container (" + ifcCont.ExpressType.ExpressName + ") #" + ifcCont.GlobalId);
                log.AppendLine();
            }

            return container;
        }

        /// <summary>
        /// Builds the entity for one product, including aggregated parts and openings, and returns
        /// it with IFC properties read. It returns null when neither the product nor a void it
        /// fills has geometry. With forEmbedding, used for aggregated parts, the result is already
        /// in global coordinates.
        /// </summary>
        private Entity EntityGeometry(IIfcProduct buildProd, bool forEmbedding)
        {
            Entity eB = null;

            Transformation globalPlac = new Identity();
            bool embedded = false;

            Transformation locPlac = new Identity();

            ConversionContext cAndR = new ConversionContext();

            if (buildProd.ObjectPlacement != null)
            {
                globalPlac = CreatePlacementHierarchy(buildProd.ObjectPlacement, out locPlac, out _);
            }

            if (buildProd.Representation != null)
            {
                alpt = ((IPersistEntity)buildProd).ExpressType.ExpressName.Equals("IfcCurveBoundedPlane");
                eB = CreateProductRepresentation(buildProd.Representation, ref cAndR);
                // Curve2D curves are always moved to the global placement here, whatever happens
                // to the body geometry below.
                foreach (ICurve curve in cAndR.stepCurvesList)
                    ((Entity)curve).TransformBy(globalPlac);
            }

            // decomposition
            IIfcRelAggregates[] aggregates = buildProd.IsDecomposedBy.ToArray();
            // Embedded means the global placement has already been applied. The flag is tracked so
            // that the body is transformed exactly once, either here, before the boolean step, or
            // at the end.
            if (forEmbedding || aggregates.Length != 0)
            {
                if (eB != null)
                    eB.TransformBy(globalPlac);
                embedded = true;
            }

            if (aggregates.Length != 0)
            {
                // Aggregates become a block named from the IFC type and entity label, such as
                // "IfcWall(42" for label 42. It holds the product's own geometry and one sub-block
                // reference per aggregation relation.
                Block aggregateBlock = new Block(((IPersistEntity)buildProd).ExpressType.ExpressName + "(" + ((IPersistEntity)buildProd).EntityLabel);

                if (eB != null)
                {
                    eB.EntityData = ((IPersistEntity)buildProd.Representation).EntityLabel;
                    aggregateBlock.Entities.Add(eB);
                }

                foreach (IIfcRelAggregates relAgg in aggregates)
                {
                    Block subAggregateBlock = new Block("IfcRelAggregate(" + ((IPersistEntity)relAgg).EntityLabel);

                    foreach (IIfcObjectDefinition elAggregate in relAgg.RelatedObjects)
                    {
                        if (elAggregate is IIfcProduct prod)
                        {
                            // Parts are built with forEmbedding set, so they are already in global
                            // coordinates and the block references need no further transformation.
                            Entity entity = EntityGeometry(prod, true);

                            if (entity != null)
                            {
                                subAggregateBlock.Entities.Add(entity);
                                entity.IfcProperties.Parent = buildProd.GlobalId; // required to build IFC hierarchy
                            }
                        }
                    }

                    // Relations whose parts produced no geometry create no sub-block and no
                    // reference.
                    if (subAggregateBlock.Entities.Count > 0)
                    {
                        Blocks.Add(subAggregateBlock);
                        BlockReference bR = new BlockReference(subAggregateBlock.Name);
                        aggregateBlock.Entities.Add(bR);
                    }
                }

                Blocks.Add(aggregateBlock);
                eB = new BlockReference(aggregateBlock.Name);
            }

            bool isBuildingElement = buildProd is IIfcElement;

            if (eB != null)
            {
                List<Entity> openings = null;

                if (isBuildingElement)
                {
                    IIfcRelVoidsElement[] voidsElements = ((IIfcElement)buildProd).HasOpenings.ToArray();

                    if (voidsElements.Length != 0)
                    {
                        if (eB is Brep)
                        {
                            log.AppendLine("Warning: the use of booleans subtraction with Brep may cause unexpected results.");
                        }

                        // If the geometry is not yet placed but any opening passes the VoidFilter
                        // check against this product's placement label, the geometry is moved to
                        // global coordinates before the boolean. The embedded flag then stops it
                        // from being moved twice.
                        if (!embedded)
                        {
                            var comparer = new VoidFilter { buildingElementPlacementLabel = buildProd.ObjectPlacement?.EntityLabel };

                            if (voidsElements.Any(comparer.Compare))
                            {
                                eB.TransformBy(globalPlac);
                                embedded = true;
                            }
                        }
                        // The boolean step receives the embedded flag and returns the cut entity
                        // together with the opening entities, which are stored on the result's
                        // properties. Openings stays null when the element has no openings.
                        eB = DoBooleanWithOpeningElements(eB, ((IIfcElement)buildProd), embedded, out openings);
                    }
                }

                if (!embedded)
                    eB.TransformBy(globalPlac);

                ReadProperties(eB, buildProd, locPlac, globalPlac, cAndR);
                eB.IfcProperties.Openings = openings;

                return eB;
            }
            else if (isBuildingElement)
            {
                // An element without its own representation, such as a filling, borrows the
                // representation of the first opening it fills. That geometry is placed by the
                // opening's global placement, not the element's.
                IIfcRelFillsElement[] fillsElements = ((IIfcElement)buildProd).FillsVoids.ToArray();

                if (fillsElements.Length != 0)
                {
                    IIfcOpeningElement opEl = fillsElements[0].RelatingOpeningElement;

                    if (opEl.Representation != null)
                    {
                        Transformation objectPlacement = new Identity();

                        if (opEl.ObjectPlacement != null)
                            objectPlacement = CreatePlacementHierarchy(opEl.ObjectPlacement, out _, out _);
                        
                        eB = CreateProductRepresentation(opEl.Representation, ref cAndR);
                        if (eB != null)
                            eB.TransformBy(objectPlacement);
                        ReadProperties(eB, buildProd, locPlac, globalPlac, cAndR);

                        return eB;
                    }
                }                
            }

            return null;
        }

        /// <summary>
        /// Gathers the geometry of all supported representations of a product. Body, Facetation and
        /// Profile give entities. Curve2D items give curves that are only stored in the context's
        /// stepCurvesList and not returned. Other identifiers are logged. Several entities are
        /// wrapped in a block, one is returned directly, none gives null.
        /// </summary>
        private Entity CreateProductRepresentation(IIfcProductRepresentation prodRep, ref ConversionContext cAndR)
        {
            List<Entity> entities = new List<Entity>();

            foreach (IIfcRepresentation rep in prodRep.Representations)
            {
                string noIfcLabel_string = (string)(rep.RepresentationIdentifier ?? string.Empty);

                // Body is matched as a prefix, so any identifier beginning with "Body" is
                // accepted, while Facetation and Profile must match exactly.
                if (noIfcLabel_string.StartsWith("Body") || noIfcLabel_string.Equals("Facetation") || noIfcLabel_string.Equals("Profile"))
                {
                    Entity eB = CreateEntityFromRepresentation(rep, ref cAndR);

                    if (eB != null)
                    {
                        eB.EntityData = rep.EntityLabel;
                        entities.Add(eB);
                    }
                }
                else if (noIfcLabel_string.Equals("Curve2D"))
                {
                    foreach (IIfcRepresentationItem repIt in rep.Items)
                    {
                        if (repIt is IIfcCurve ifCurve)
                        {
                            ICurve curveEn = CreateCurveEntity(ifCurve, inverted: false);

                            if (curveEn != null)
                                cAndR.stepCurvesList.Add(curveEn);
                        }
                    }
                }
                else
                {
                    log.AppendLine("Unsupported IIfcRepresentation.RepresentationIdentifier " + noIfcLabel_string);
                }
            }

            if (entities.Count > 1)
            {
                // The block name uses the product representation's label, while
                // CreateEntityFromRepresentation uses the label of the single representation with
                // the same prefix. The two can share a name only if those labels are equal.
                Block blockRep = new Block("Representation(" + prodRep.EntityLabel);

                foreach (Entity eB in entities)
                    blockRep.Entities.Add(eB);

                Blocks.Add(blockRep);

                return new BlockReference(blockRep.Name);
            }
            else if (entities.Count > 0)
            {
                return entities[0];
            }

            return null;
        }

        /// <summary>
        /// Converts the items of one representation into an entity. Results are cached by a block
        /// name built from the representation label: a representation already turned into a block
        /// returns a new reference to it. A single-item result is not stored as a block, so it is
        /// built again on every call.
        /// </summary>
        private Entity CreateEntityFromRepresentation(IIfcRepresentation rep, ref ConversionContext cAndR)
        {
            List<Entity> entities = new List<Entity>();

            string key = "Representation(" + ((IPersistEntity)rep).EntityLabel;
            if (Blocks.Contains(key))
            {
                return new BlockReference(key);
            }

            foreach (IIfcRepresentationItem repItem in rep.Items)
            {
                Entity eB = CreateGeometry(repItem, ref cAndR);

                if (eB != null)
                {
                    eB.EntityData = ((IPersistEntity)repItem).EntityLabel;

                    // Layer data is applied only when the geometry builder left the entity on the
                    // default layer. Only the first presentation layer assignment is used. Without
                    // one, the entity goes to a fixed fallback layer, created in Layers the first
                    // time it is needed.
                    if (eB.LayerName.Equals(Layer.DefaultLayerName))
                    {
                        IIfcPresentationLayerAssignment[] layers = rep.LayerAssignments.ToArray();

                        if (layers.Length != 0)
                        {
                            AssignLayerColor(eB, layers[0]); //  only the first
                        }
                        else // forcing here some default layers
                        {
                            string noAssoc = StringLookup.GetString(1159890575);
                            if (!Layers.Contains(noAssoc))
                                Layers.Add(noAssoc);
                            eB.LayerName = noAssoc;
                        }
                    }

                    entities.Add(eB);
                }
            }

            if (entities.Count > 1)
            {
                Block blockRep = new Block(key);

                foreach (Entity ent in entities)
                    blockRep.Entities.Add(ent);

                Blocks.Add(blockRep);

                // The reference takes its color from its parent, so the colors assigned to the
                // items inside the block are what get displayed.
                return new BlockReference(blockRep.Name) { ColorMethod = colorMethodType.byParent };
            }
            else if (entities.Count > 0)
            {
                return entities[0];
            }

            return null;
        }
	}
}
