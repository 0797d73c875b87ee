/*
 * Serializes a bottom sill as a BS line: dimensions, position, type, length, measurement and
 * quality, in that order.
 */
using System;

namespace Obnevex.LibCDT.Components;

[Component("BS")]
public class BottomSill : Sill
    {
        public override void Write(ICDTWriter builder)
        {
            builder.WriteLine("BS", Dimensions, Position, Type, Length, Measurement, Quality);
        }
    }
