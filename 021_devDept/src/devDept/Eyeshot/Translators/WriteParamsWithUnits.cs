/*
 * Adds linear units and three descriptive strings (author, organization, originating system) to
 * the basic write parameters. The strings default to empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	public class WriteParamsWithUnits : WriteParams
	{
		/// <summary>
		/// Units come from the environment's GetLinearUnits.
		/// </summary>
		public WriteParamsWithUnits(Environment environment, bool selectedOnly = false) : base(environment, selectedOnly)
		{
			Units = environment.GetLinearUnits();
		}

		/// <summary>
		/// Millimeters is used when no units are given.
		/// </summary>
		public WriteParamsWithUnits(IList<Entity> entities = null, LayerKeyedCollection layers = null, BlockKeyedCollection blocks = null, linearUnitsType units = linearUnitsType.Millimeters, bool selectedOnly = false) : base(entities, layers, blocks, selectedOnly)
		{
			Units = units;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		linearUnitsType __units;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string __author = string.Empty;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string __organization = string.Empty;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string __originatingSystem = string.Empty;

		public linearUnitsType Units
		{
			get { return __units; }
			set { __units = value; }
		}

		public string Author
		{
			get { return __author; }
			set { __author = value; }
		}

		public string Organization
		{
			get { return __organization; }
			set { __organization = value; }
		}

		public string OriginatingSystem
		{
			get { return __originatingSystem; }
			set { __originatingSystem = value; }
		}
	}
}
