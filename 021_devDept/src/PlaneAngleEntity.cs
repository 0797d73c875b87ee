using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;

    internal sealed class PlaneAngleEntity : EntityBase
    {
        private int originRef;

        private int axisRef;

        private int directionRef;

        private double size;

        private double angle;

        private devDept.Geometry.Plane plane;

        public PlaneAngleEntity(devDept.Geometry.Plane plane, double size, double angle, string layer)
                : base(StringResolver.Lookup(966157161), false, layer, System.Drawing.Color.Black)
        {
            this.plane = plane;
            this.size = size;
            // The angle is given in radians and stored in degrees, which is the unit it is written
            // in. ParseFields converts it back to radians, so the stored unit depends on which
            // path filled the object.
            this.angle = devDept.Geometry.Utility.RadToDeg(angle);
            this.fdd = 194;
            this.fde = "67c2b152-c5c7-4ec7-80ea-b074d1917d5a";
            this.fdj = 1;
            return;
        }

        public PlaneAngleEntity(int id, int kind)
                : base(id, 0, 0, 0, true, false, kind)
        {
            return;
        }

        public override void __n0cafad94c324dcc8ae5fb022(ref int nextId, string layer)
        {

            PointLabel origin = new PointLabel(this.plane.Origin, layer);
            // Each reference is captured before fel advances nextId, so it holds the id given to
            // that child.
            this.originRef = nextId;
            origin.fel(ref nextId);
            this.fdh.Add(origin);
            VectorEntity axis = new VectorEntity(this.plane.AxisZ, layer);
            this.axisRef = nextId;
            axis.fel(ref nextId);
            this.fdh.Add(axis);
            VectorEntity direction = new VectorEntity(this.plane.AxisX, layer);
            this.directionRef = nextId;
            direction.fel(ref nextId);
            this.fdh.Add(direction);
            return;
            
        }

        public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> lookup)
        {

            base.__naa05eddb6fd2209db336fa15(lookup);
            // Fields are written in the order origin, axis, size, angle, direction, and the last
            // one ends with ';'. ParseFields reads fields 1 to 5 in the same order.
            this.fer(this.originRef, ',');
            this.fer(this.axisRef, ',');
            this.fet(this.size, ',');
            this.fet(this.angle, ',');
            this.fer(this.directionRef, ';');
            return;
        }

        public override void ParseFields(string line, List<EntityBase> entities)
        {

            string[] fields = EntityBase.few(line);
            this.originRef = StringUtility.ParseCount(fields[1]);
            this.fdv(this.originRef, entities);
            this.axisRef = StringUtility.ParseCount(fields[2]);
            this.size = devDept.Geometry.Utility.DoubleParse(fields[3]);
            this.angle = devDept.Geometry.Utility.DegToRad(devDept.Geometry.Utility.DoubleParse(fields[4]));
            // The direction field is read only when fdj is 1. The building constructor sets fdj to
            // 1.
            if (this.fdj == 1)
            {
                this.directionRef = StringUtility.ParseCount(fields[5]);
            }

            return;
        }

        public void GetParameters(List<EntityBase> entities, out devDept.Geometry.Point3D origin, out devDept.Geometry.Vector3D axis,
                out devDept.Geometry.Vector3D direction, out double size, out double angle)
        {
            // An id maps to list index id / 2. For example, reference 10 reads entities[5].
            origin = ((PointLabel)entities[this.originRef / 2]).GetPosition();
            axis = ((VectorEntity)entities[this.axisRef / 2]).Vector;
            direction = ((VectorEntity)entities[this.directionRef / 2]).Vector;
            size = this.size;
            angle = this.angle;
            return;
        }
    }
