/*
 * Represents a plane surface as an IGES entity whose parameters are a point entity for the origin,
 * two direction entities and two scaling factors. For writing, CreateChildren builds the point and
 * the two direction children from the plane and records their ids, and BuildParameterString then
 * emits those ids with the factors. For reading, ReadParameterData fills the same fields from the
 * parameter text. GetGeometry resolves the stored ids against the entity list, so one of those two
 * paths must set the ids first.
 */
using devDept.Eyeshot.Iges;
using devDept.Geometry;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

internal sealed class PlaneSurfaceEntity : Entity
	{
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private int surfaceOriginId;
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private int rightExtensionId;
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private int upExtensionId;
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private double rightHandFactor;
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private double heightFactor;
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private Plane plane;

    public PlaneSurfaceEntity( Plane pln, double rightHandFactor, double heightFactor, string name ) : base( StringResolver.GetString( -436470304 ), false, name, Color.Black ) {
        plane = pln;
        this.rightHandFactor = rightHandFactor;
        this.heightFactor = heightFactor;
        // This constructor sets form 1, so the written parameters include the up extension, which
        // ReadParameterData reads only for that form.
        entityTypeNumber = 198;
        entityLabel = StringResolver.GetString( -436278122 );
        formNumber = 1;
        }

    // This constructor is needed to read IGES files.

    public PlaneSurfaceEntity( int formNumber, int directoryParameterEntry ) : base( formNumber, 0, 0, 0, true, false, directoryParameterEntry ) {
        }

    public override void CreateChildren( ref int nextID, string name ) {
        // SurfaceOrigin
        Entity surfOrigin = new cif( plane.Origin, name );
        // Each id is read from nextID just before AssignID receives that counter by reference, and
        // the same counter then passes to the next child, in origin, right, up order.
        surfaceOriginId = nextID;
        surfOrigin.AssignID( ref nextID );
        children.Add( surfOrigin );

        // RightBoundaryExtension
        Entity rightBoundaryExtension = new xi( plane.AxisZ, name );
        rightExtensionId = nextID;
        rightBoundaryExtension.AssignID( ref nextID );
        children.Add( rightBoundaryExtension );

        // UpBoundaryExtension
        Entity upBoundaryExtension = new xi( plane.AxisX, name );
        upExtensionId = nextID;
        upBoundaryExtension.AssignID( ref nextID );
        children.Add( upBoundaryExtension );
        }

    public override void BuildParameterString( Dictionary<string, int> sequencenumbers ) {
        // The base fields are written first; the five values follow in a fixed order, with ';'
        // ending the list after the up extension.
        base.BuildParameterString( sequencenumbers );
        // SurfaceOrigin
        AddIntegerParameter( surfaceOriginId, ',' );
        // RightBoundaryExtension
        AddIntegerParameter( rightExtensionId, ',' );
        // RightBoundaryHorizontalScalingFactor
        AddFloatingPointParameter( rightHandFactor, ',' );
        // UpBoundaryVerticalScalingFactor
        AddFloatingPointParameter( heightFactor, ',' );
        // UpBoundaryExtension
        AddIntegerParameter( upExtensionId, ';' );
        }

    public override void ReadParameterData( string parameterData, List<Entity> entities ) {
        // Fields are read from index 1 on; pars[0] is not used here.
        string[] pars = Entity.NormalizeString( parameterData );
        // SurfaceOriginPointer
        surfaceOriginId = IntParser.jif( pars[1] );
        MarkDependent( surfaceOriginId, entities );
        // RightBoundaryExtension
        rightExtensionId = IntParser.jif( pars[2] );
        // RightBoundaryHorizontalScalingFactor
        rightHandFactor = Utility.DoubleParse( pars[3] );
        // UpBoundaryVerticalScalingFactor
        heightFactor = Utility.DoubleParse( pars[4] );
        // UpBoundaryExtension. It's not present on Form = 0
        if (formNumber == 1)
            upExtensionId = IntParser.jif( pars[5] );
        }

    public void GetGeometry( List<Entity> ents, out Point3D origin, out Vector3D extensionX, out Vector3D extensionZ, out double rightHandFactor, out double heightFactor ) {
        // Stored ids become list indexes by integer halving, so an id of 5 reads ents[2]; an
        // entity of the wrong type at that index makes the cast throw.
        origin = ( (cif)ents[ surfaceOriginId / 2 ] ).zys();
        extensionX = ( (xi)ents[ rightExtensionId / 2 ] ).iva;
        extensionZ = ( (xi)ents[ upExtensionId / 2 ] ).iva;
        rightHandFactor = this.rightHandFactor;
        heightFactor = this.heightFactor;
        }
    }
