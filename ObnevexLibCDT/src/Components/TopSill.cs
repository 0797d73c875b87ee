/*
 * A top sill parsed exactly like a stud but written with the TS function id instead of ST.
 */
using System;

namespace Obnevex.LibCDT.Components
{
    [Component("TS")]
    public class TopSill : Sill
    {
        public override void Write(ICDTWriter builder)
        {
            builder.WriteLine("TS", 
                Dimensions, Position,
                Type,
                Length,
                Measurement,
                Quality);
        }
    }
}
