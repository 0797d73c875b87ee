/*
 * Sketch stores its curves and constraints in dictionaries keyed by Id and exposes lookup, add and
 * remove operations on them. It feeds those items to a ConstraintSystemSolver to check solvability
 * and redundancy. The copy constructor clones parent curves together with their sub-curves.
 * Constraints shared between curves are cloned once, and the original enumeration order of curves
 * and constraints is restored afterwards. Clone and GetCachedParam share a per-thread Param map,
 * which must exist before the copy constructor runs. State round-trips through XML
 * (WriteXml/ReadXml) and through ISerializable (GetObjectData and the serialization constructor,
 * which use the same keys).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Threading;
using devDept;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Geometry.ConstraintSolver;

#region Sketch

/// <summary>
/// Class representing a Sketch.
/// </summary>
[Serializable]
public sealed partial class Sketch : SketchBase
{
	#region Constructors
	/// <summary>
	/// Default constructor.
	/// </summary>
	public Sketch()
		: base()
	{
	}

	/// <summary>
	/// Copy constructor.
	/// </summary>
	/// <param name="original">Original object.</param>
	protected Sketch(Sketch original)
		: base(original)
	{
		// Maps each original constraint to its single clone, so a constraint shared by several
		// curves is cloned once and every copied curve references the same clone.
		Dictionary<Constraint, Constraint> constraintsRefs = new Dictionary<Constraint, Constraint>();
		// Holds each original curve's enumeration position; CopyConstraints adds each cloned
		// constraint's position in the original constraint list, which OrderComparer uses below.
		Dictionary<Id, int> idMap = new Dictionary<Id, int>();
		int index = 0;
		foreach (KeyValuePair<Id, SketchCurve> pair in original.sketchCurves)
		{
			idMap[pair.Key] = index++;
		}
		sketchCurves = new Dictionary<Id, SketchCurve>(original.sketchCurves.Count);
		constraints = new Dictionary<Id, Constraint>(original.constraints.Count);
		foreach (KeyValuePair<Id, SketchCurve> pair in original.sketchCurves)
		{
			Id id = pair.Key;
			SketchCurve curve = pair.Value;
			// Sub-curves arrive through the parent clone's SubCurves and are registered in the
			// loop below, so cloning them here as well would create a second copy.
			if (curve.ParentCurve == null)	//copy only parent curves
			{
				sketchCurves[id] = (SketchCurve)curve.Clone();
				sketchCurves[id].SetDocument(this);
				// Snapshot of the original constraint order; CopyConstraints looks up each
				// constraint's position in it.
				List<Constraint> constraintsToBeAdded = original.GetConstraints().ToList();
				foreach (var subCurve in sketchCurves[id].SubCurves)
				{
					subCurve.SetDocument(this);
					AddCurve(subCurve);

					// Linear search by the id's value to find the original sub-curve, whose
					// constraint list is then copied onto the cloned sub-curve.
					KeyValuePair<Id, SketchCurve> originalSubCurve = original.sketchCurves.FirstOrDefault(kvp => kvp.Key.value == subCurve.GetId().value);
					if (originalSubCurve.Value != null)
					{
						CopyConstraints(subCurve, constraintsToBeAdded, originalSubCurve.Value.constraints, constraintsRefs, idMap);
					}
					else
					{
						// A cloned sub-curve with no counterpart id in the original sketch aborts
						// the copy with an exception.
						throw new devDept.Eyeshot.EyeshotException(StringResources.GetString(922894380) + subCurve.GetId().value + StringResources.GetString(922894336));
					}
				}
				CopyConstraints(sketchCurves[id], constraintsToBeAdded, curve.constraints, constraintsRefs, idMap);
			}
		}
		{
			// Parents and their sub-curves were inserted interleaved above, so the dictionary is
			// rebuilt in the original's enumeration order; only ids present in both are kept.
			Dictionary<Id, SketchCurve> tmpCurves = new Dictionary<Id, SketchCurve>(original.sketchCurves.Count);
			foreach (KeyValuePair<Id, SketchCurve> pair in original.sketchCurves)
			{
				if (sketchCurves.ContainsKey(pair.Key))
				{
					tmpCurves[pair.Key] = sketchCurves[pair.Key];
				}
			}
			sketchCurves = tmpCurves;
		}

		{
			// Sorts constraints by their recorded original position and copies them back into a
			// plain dictionary in that order. Example: originals c1,c2,c3 reached as c3 then c1
			// come out as c1,c3.
			SortedDictionary<Id, Constraint> sortedConstraints = new SortedDictionary<Id, Constraint>(constraints, new OrderComparer(idMap));
			constraints = sortedConstraints.ToDictionary(s => s.Key, s => s.Value);
		}

		if (original.IdAliases != null)
		{
			// A new dictionary with the same pairs, so later edits to the clone's aliases leave
			// the original's unchanged.
			IdAliases = original.IdAliases.ToDictionary(t => t.Key, t => t.Value);
		}

		WorkPlane = original.WorkPlane;

		// Continuing from the original's last id keeps ids generated later in the clone from
		// clashing with the copied ones.
		idGenerator.lastID = original.idGenerator.lastID;
	}

	/// <summary>
	/// Serialization constructor.
	/// </summary>
	/// <param name="info">Serialization information.</param>
	/// <param name="context">Streaming context.</param>
	protected Sketch(SerializationInfo info, StreamingContext context) : base(info, context)
	{
		// Keys must match those written in GetObjectData; IdAliases is stored under
		// "constraintRefs".
		IdAliases = (Dictionary<Id, Id>)info.GetValue("constraintRefs", typeof(Dictionary<Id, Id>));
		sketchCurves = (Dictionary<Id, SketchCurve>)info.GetValue("sketchCurves", typeof(Dictionary<Id, SketchCurve>));
		constraints = (Dictionary<Id, Constraint>)info.GetValue("constraints", typeof(Dictionary<Id, Constraint>));
		idGenerator.lastID = info.GetInt32("lastID");
		WorkPlane = (Plane)info.GetValue("plane", typeof(Plane));
	}
	#endregion

	#region Methods
	/// <summary>
	/// Per-thread map from an original Param to its copy, keyed by managed thread id, so clones
	/// running on different threads keep separate maps.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	static ConcurrentDictionary<int/*System.Threading.Thread.CurrentThread.ManagedThreadId*/, Dictionary<Param, Param>> paramsRefs = new ConcurrentDictionary<int, Dictionary<Param, Param>>();

	/// <summary>
	/// Replaces the curve's constraint list with clones of the given originals. Each original is
	/// cloned only the first time it is seen and stored in this sketch under the original's id. The
	/// original's index in constraintsToBeAdded is recorded under the clone's id; IndexOf gives -1
	/// for an absent constraint, which sorts it first.
	/// </summary>
	void CopyConstraints(SketchCurve sketchCurve, List<Constraint> constraintsToBeAdded, List<Constraint> constraints, Dictionary<Constraint, Constraint> constraintsRefs, Dictionary<Id, int> idMap)
	{
		sketchCurve.constraints.Clear();
		foreach (Constraint originalConstraint in constraints)
		{
			if (!constraintsRefs.ContainsKey(originalConstraint))
			{
				constraintsRefs[originalConstraint] = (Constraint)originalConstraint.Clone();
				this.constraints[originalConstraint.GetId()] = constraintsRefs[originalConstraint];
				this.constraints[originalConstraint.GetId()].SetDocument(this);

				int index = constraintsToBeAdded.IndexOf(originalConstraint);
				idMap[constraintsRefs[originalConstraint].GetId()] = index;
			}
			sketchCurve.constraints.Add(constraintsRefs[originalConstraint]);
		}
	}

	/// <summary>
	/// Gets all the curves in the sketch.
	/// </summary>
	/// <returns>The list of curves in the sketch.</returns>
	public List<SketchCurve> GetCurves()
	{
		// Returns a new list, so changing it does not add or remove curves in the sketch.
		return sketchCurves.Values.ToList();
	}

	/// <summary>
	/// Indicates whether the curve and constraint collections of the sketch exist.
	/// </summary>
	/// <returns><b>true</b> if both collections exist, <b>false</b> otherwise</returns>
	internal bool IsInitialized()
	{
		return sketchCurves != null && constraints != null;
	}

	/// <summary>
	/// Gets all the constraints in the sketch.
	/// </summary>
	/// <returns>The list of constraints in the sketch.</returns>
	public IEnumerable<Constraint> GetConstraints()
	{
		// A live view of the dictionary: adding or removing constraints while enumerating it
		// throws InvalidOperationException.
		return constraints.Values.AsEnumerable();
	}

	internal override Id GetId()
	{
		return id;
	}

	internal override void SetId(Id value)
	{
		id = value;
	}

	internal override SketchBase GetSketchBase()
	{
		return null;
	}

	/// <summary>
	/// Adds a curve to the sketch, unless a curve with the same id is already there.
	/// </summary>
	public void AddCurve(SketchCurve curve)
	{
		// A duplicate id is ignored silently and the curve already stored is kept.
		if (sketchCurves.ContainsKey(curve.GetId()))
		{
			return;
		}
		sketchCurves.Add(curve.GetId(), curve);
	}

	/// <summary>
	/// Gets the curve with the given id, or null.
	/// </summary>
	public SketchCurve FindCurve(Id curveId)
	{
		SketchCurve curve = null;
		sketchCurves.TryGetValue(curveId, out curve);
		return curve;
	}

	/// <summary>
	/// Gets the constraint with the given id, or null.
	/// </summary>
	public Constraint FindConstraint(Id constraintId)
	{
		Constraint constraint = null;
		constraints.TryGetValue(constraintId, out constraint);
		return constraint;
	}

	/// <summary>
	/// Adds a constraint to the sketch, unless a constraint with the same id is already there.
	/// </summary>
	public void AddConstraint(Constraint constraint)
	{
		if (constraints.ContainsKey(constraint.GetId()))
		{
			return;
		}
		constraints.Add(constraint.GetId(), constraint);
	}

	/// <summary>
	/// Loads the solver with variables and equations. Dependency equations are always added. With a
	/// start item that is not a fixed curve, a depth-first walk runs from that item and every
	/// selected non-fixed curve, adding params and basis values of each reached item once (tracked
	/// by visited). Non-fixed curves expand to parent, points and constraints. Constraints expand
	/// to their entities unless excluded. Otherwise every non-fixed curve and every constraint
	/// except the excluded one is added.
	/// </summary>
	internal void CollectSolveItems(ConstraintSystemSolver solver, Constraint excludedConstraint, SketchItem startItem)
	{
		solver.AddEquations(DependencyItems);
		if (startItem != null)
		{
			SketchCurve startCurve = startItem as SketchCurve;
			if (startCurve == null || !startCurve.Fixed)
			{
				Stack<SketchItem> stack = new Stack<SketchItem>();
				HashSet<SketchItem> visited = new HashSet<SketchItem>();
				stack.Push(startItem);
				visited.Add(startItem);
				foreach (SketchCurve selectedCurve in sketchCurves.Values)
				{
					if (!selectedCurve.Fixed && selectedCurve.GetEntity().Selected && visited.Add(selectedCurve))
					{
						stack.Push(selectedCurve);
					}
				}
				while (stack.Count > 0)
				{
					SketchItem item = stack.Pop();
					// Every popped item contributes its params and basis values, including a fixed
					// curve reached through a constraint; only the branches below decide whether
					// it expands further.
					solver.AddVariables(item.EnumerateParams());
					solver.AddEquations(item.EnumerateBasisValues());
					SketchCurve curve = item as SketchCurve;
					if (curve != null && !curve.Fixed)
					{
						if (curve.ParentCurve != null && visited.Add(curve.ParentCurve))
						{
							stack.Push(curve.ParentCurve);
						}
						foreach (SketchPoint point in curve.EnumeratePoints())
						{
							if (visited.Add(point))
							{
								stack.Push(point);
							}
						}
						foreach (Constraint curveConstraint in curve.Constraints)
						{
							if (visited.Add(curveConstraint))
							{
								stack.Push(curveConstraint);
							}
						}
					}
					else
					{
						Constraint constraint = item as Constraint;
						// An excluded constraint still contributes its own params and values if
						// reached, but its entities are not followed from it.
						if (constraint != null && !ReferenceEquals(constraint, excludedConstraint))
						{
							foreach (SketchCurve entity in constraint.GetEntities())
							{
								if (visited.Add(entity))
								{
									stack.Push(entity);
								}
							}
						}
					}
				}
				// Returning here skips the whole-sketch collection below.
				return;
			}
		}

		foreach (KeyValuePair<Id, SketchCurve> pair in sketchCurves)
		{
			SketchCurve curve = pair.Value;
			if (!curve.Fixed)
			{
				solver.AddVariables(curve.EnumerateParams());
				solver.AddEquations(curve.EnumerateBasisValues());
			}
		}
		foreach (Constraint constraint in constraints.Values.Where(c => !ReferenceEquals(c, excludedConstraint)))
		{
			solver.AddVariables(constraint.EnumerateParams());
			solver.AddEquations(constraint.EnumerateBasisValues());
		}
	}

	internal override ISketchBase FindById(Id itemId)
	{
		SketchCurve curve = FindCurve(itemId);
		if (curve != null)
		{
			return curve;
		}
		return FindConstraint(itemId);
	}

	/// <summary>
	/// Gets the constraints whose removal lowers the redundancy of the sketch.
	/// </summary>
	public IEnumerable<Constraint> GetRedundantConstraints()
	{
		// Solves the sketch once per constraint with that constraint left out. A constraint is
		// reported when leaving it out lowers redundancy below the stored RedundantCount. Example:
		// RedundantCount 2 and redundancy 1 without c reports c. RedundantCount comes from the
		// last CheckItemSolvability call.
		List<Constraint> redundant = new List<Constraint>();
		if (RedundantCount <= 0)
		{
			return new List<Constraint>();
		}
		foreach (Constraint constraint in GetConstraints())
		{
			ConstraintSystemSolver solver = new ConstraintSystemSolver();
			CollectSolveItems(solver, constraint, null);
			solver.Solve();
			int index;
			if (RedundantCount > solver.GetRedundancy(out index))
			{
				redundant.Add(constraint);
			}
		}
		return redundant;
	}

	/// <summary>
	/// Solves the whole sketch and returns false on a Redundant or DidntConverge result. Otherwise
	/// it solves again without the constraint and returns false if redundancy drops. Example: 1
	/// with and 0 without gives false; 0 and 0 gives true.
	/// </summary>
	internal bool IsConstraintIndependent(Constraint constraint)
	{
		ConstraintSystemSolver solver = new ConstraintSystemSolver();
		CollectSolveItems(solver, null, null);
		solveFailureType result = solver.Solve();
		if (result == solveFailureType.Redundant || result == solveFailureType.DidntConverge)
		{
			return false;
		}
		int index;
		int redundancy = solver.GetRedundancy(out index);
		solver = new ConstraintSystemSolver();
		CollectSolveItems(solver, constraint, null);
		solver.Solve();
		if (redundancy > solver.GetRedundancy(out index))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Solves around the item. Only a full success with no free equations updates RedundantCount
	/// and RedundantIndex, and otherwise they keep their previous values. A positive count turns
	/// the Success result into Redundant.
	/// </summary>
	internal solveFailureType CheckItemSolvability(SketchItem item)
	{
		ConstraintSystemSolver solver = new ConstraintSystemSolver();
		CollectSolveItems(solver, null, item);
		solveFailureType result = solver.Solve();
		if (solver.IsSolved() && result == solveFailureType.Success && !solver.HasFreeEquations())
		{
			RedundantCount = solver.GetRedundancy(out RedundantIndex);
			if (RedundantCount > 0)
			{
				result = solveFailureType.Redundant;
			}
		}
		return result;
	}
	#endregion

	#region Fields
	/// <summary>
	/// Its lastID is carried over by the copy constructor and serialized as "lastID".
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal IdGenerator idGenerator = new IdGenerator();

	/// <summary>
	/// Added as equations on every CollectSolveItems call, whether or not a start item is given.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal List<Scalar> DependencyItems = new List<Scalar>();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	Dictionary<Id, SketchCurve> sketchCurves = new Dictionary<Id, SketchCurve>();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	Dictionary<Id, Constraint> constraints = new Dictionary<Id, Constraint>();

	/// <summary>
	/// Written by CheckItemSolvability and read as the baseline by GetRedundantConstraints.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int RedundantIndex, RedundantCount;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal IVectorSet AuxiliaryData;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool HasChanges;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	Id id;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Plane WorkPlane = Plane.XY;

	/// <summary>
	/// Serialized under "constraintRefs", copied by the copy constructor, and replaced by an empty
	/// dictionary when ReadXml is called with newId.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Dictionary<Id, Id> IdAliases;
	#endregion

	#region ICloneable implementation

	/// <summary>
	/// IClonable interface implementation.
	/// </summary>
	/// <returns>An object that is a clone of the current instance.</returns>
	public override object Clone()
	{
		// The thread's map must exist before the copy constructor runs, because GetCachedParam
		// indexes it directly and would throw KeyNotFoundException otherwise; it is removed once
		// the copy is done.
		paramsRefs[Thread.CurrentThread.ManagedThreadId] = new Dictionary<Param, Param>();
		Sketch clone = new Sketch(this);
		paramsRefs[Thread.CurrentThread.ManagedThreadId].Clear();
		paramsRefs.TryRemove(Thread.CurrentThread.ManagedThreadId, out var unused);
		return clone;
	}

	#endregion

	#region ISketchBase Members

	/// <summary>
	/// Omits the entities or constraints element when that collection is empty; numbers are written
	/// with the current culture's ToString.
	/// </summary>
	public void WriteXml(XmlTextWriter writer)
	{
		if (sketchCurves.Count > 0)
		{
			writer.WriteStartElement("entities");

			//geometric entities
			foreach (KeyValuePair<Id, SketchCurve> pair in sketchCurves)
			{
				SketchCurve curve = pair.Value;
				// Sub-curves are not written as separate elements.
				if (curve.ParentCurve == null)
				{
					curve.WriteXml(writer);
				}
			}

			writer.WriteEndElement();
		}

		if (constraints.Count > 0)
		{
			writer.WriteStartElement("constraints");
			foreach (Constraint constraint in constraints.Values)
			{
				constraint.WriteXml(writer);
			}
			writer.WriteEndElement();
		}

		if (WorkPlane != null)
		{
			writer.WriteStartElement("plane");

			writer.WriteStartElement("origin");
			writer.WriteAttributeString("x", WorkPlane.Origin.X.ToString());
			writer.WriteAttributeString("y", WorkPlane.Origin.Y.ToString());
			writer.WriteAttributeString("z", WorkPlane.Origin.Z.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("axisX");
			writer.WriteAttributeString("x", WorkPlane.AxisX.X.ToString());
			writer.WriteAttributeString("y", WorkPlane.AxisX.Y.ToString());
			writer.WriteAttributeString("z", WorkPlane.AxisX.Z.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("axisY");
			writer.WriteAttributeString("x", WorkPlane.AxisY.X.ToString());
			writer.WriteAttributeString("y", WorkPlane.AxisY.Y.ToString());
			writer.WriteAttributeString("z", WorkPlane.AxisY.Z.ToString());
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		if (WorkPlane != null)
		{
			writer.WriteStartElement("plane");

			writer.WriteStartElement("origin");
			writer.WriteAttributeString("x", WorkPlane.Origin.X.ToString());
			writer.WriteAttributeString("y", WorkPlane.Origin.Y.ToString());
			writer.WriteAttributeString("z", WorkPlane.Origin.Z.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("axisX");
			writer.WriteAttributeString("x", WorkPlane.AxisX.X.ToString());
			writer.WriteAttributeString("y", WorkPlane.AxisX.Y.ToString());
			writer.WriteAttributeString("z", WorkPlane.AxisX.Z.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("axisY");
			writer.WriteAttributeString("x", WorkPlane.AxisY.X.ToString());
			writer.WriteAttributeString("y", WorkPlane.AxisY.Y.ToString());
			writer.WriteAttributeString("z", WorkPlane.AxisY.Z.ToString());
			writer.WriteEndElement();

			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Reads entities, constraints and plane children; other child names are ignored. After each
	/// section the dictionary is rebuilt from its values under each item's current GetId; two items
	/// ending up with the same id would make Add throw ArgumentException.
	/// </summary>
	public void ReadXml(XmlNode node, bool newId)
	{
		if (newId)
		{
			IdAliases = new Dictionary<Id, Id>();
		}

		foreach (XmlNode child in node.ChildNodes)
		{
			if (child.Name == "entities")
			{
				foreach (XmlNode subChild in child.ChildNodes)
				{
					if (subChild.Name != "curve")
					{
						continue;
					}

					SketchCurve sketchCurve = SketchCurve.FromId(subChild.Attributes["type"].Value, this);
					if (subChild.Attributes["construction"] != null)
					{
						sketchCurve.Construction = bool.Parse(subChild.Attributes["construction"].Value);
					}

					sketchCurve.ReadXml(subChild);
				}

				List<SketchCurve> curves = sketchCurves.Values.ToList();
				sketchCurves.Clear();

				//since id has change I must re-create the dictionary
				foreach (SketchCurve curve in curves)
				{
					sketchCurves.Add(curve.GetId(), curve);
				}
			}
			if (child.Name == "constraints")
			{
				foreach (XmlNode subChild in child.ChildNodes)
				{
					if (subChild.Name != "constraint")
					{
						continue;
					}

					Constraint.FromId(subChild.Attributes["type"].Value, this).ReadXml(subChild);
				}

				//since id has change I must re-create the dictionary
				List<Constraint> cons = constraints.Values.ToList();
				constraints.Clear();
				foreach (Constraint constraint in cons)
				{
					constraints.Add(constraint.GetId(), constraint);
				}
			}
			if (child.Name == "plane")
			{
				// Defaults used for any missing child: origin (0,0,0), axisX (1,0,0), axisY
				// (0,1,0).
				double ox = 0, oy = 0, oz = 0, ax = 1, ay = 0, az = 0, bx = 0, by = 1, bz = 0;
				foreach (XmlNode subChild in child.ChildNodes)
				{
					if (subChild.Name == "origin")
					{
						ParsePoint(subChild, out ox, out oy, out oz);
					}
					else if (subChild.Name == "axisX")
					{
						ParsePoint(subChild, out ax, out ay, out az);
					}
					else if (subChild.Name == "axisY")
					{
						ParsePoint(subChild, out bx, out by, out bz);
					}
				}
				WorkPlane = new Plane(new Point3D(ox, oy, oz), new Vector3D(ax, ay, az), new Vector3D(bx, by, bz));
			}
		}
	}

	/// <summary>
	/// Ignores items whose document is another sketch. Destroy runs only when the item was actually
	/// removed, so removing the same item twice has no further effect.
	/// </summary>
	public void RemoveItem(SketchItem entityOrConstraint)
	{
		if (!ReferenceEquals(entityOrConstraint.GetDocument(), this))
		{
			return;
		}

		if (entityOrConstraint is Constraint)
		{
			Constraint constraint = entityOrConstraint as Constraint;
			if (constraints.Remove(constraint.GetId()))
			{
				constraint.Destroy();
			}
		}

		if (entityOrConstraint is SketchCurve)
		{
			SketchCurve curve = entityOrConstraint as SketchCurve;
			if (sketchCurves.Remove(curve.GetId()))
			{
				curve.Destroy();
			}
		}
	}

	/// <summary>
	/// Each Destroy call has to take the item out of its dictionary, since these loops only end
	/// when the counts reach zero.
	/// </summary>
	public void ClearAll()
	{
		while (sketchCurves.Count > 0)
		{
			sketchCurves.First().Value.Destroy();
		}
		while (constraints.Count > 0)
		{
			constraints.First().Value.Destroy();
		}
	}

	#endregion

	#region ISerializable Members
	/// <summary>
	/// Keys match those read by the serialization constructor.
	/// </summary>
	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);

		info.AddValue("constraintRefs", IdAliases);
		info.AddValue("sketchCurves", sketchCurves);
		info.AddValue("constraints", constraints);
		info.AddValue("lastID", idGenerator.lastID);
		info.AddValue("plane", WorkPlane);
	}

	/// <param name="context">Streaming context.</param>
	[OnDeserialized]
	public void RestoreAfterDeserialization(StreamingContext context)
	{
		// Completes deserialization of the two dictionaries, whose contents are available only
		// after OnDeserialization is called.
		sketchCurves.OnDeserialization(this);
		constraints.OnDeserialization(this);
	}

	#endregion

	#region Utility methods

	/// <summary>
	/// Within the current thread's clone, returns one copy per original Param: asking again for the
	/// same original yields the same copy, so shared params stay shared. Outside Clone the thread
	/// has no entry and this throws KeyNotFoundException.
	/// </summary>
	internal static Param GetCachedParam(Param param)
	{
		Param output;
		if (!paramsRefs[Thread.CurrentThread.ManagedThreadId].TryGetValue(param, out output))
		{
			output = new Param(param);
			paramsRefs[Thread.CurrentThread.ManagedThreadId].Add(param, output);
		}
		return output;
	}

	/// <summary>
	/// Parses with the current culture; a missing attribute makes the Value access throw
	/// NullReferenceException.
	/// </summary>
	internal static void ParsePoint(XmlNode node, out double x, out double y, out double z)
	{
		x = double.Parse(node.Attributes["x"].Value);
		y = double.Parse(node.Attributes["y"].Value);
		z = double.Parse(node.Attributes["z"].Value);
	}
	#endregion

	#region Nested types

	/// <summary>
	/// Orders ids by their mapped integer; an id absent from the map makes Compare throw
	/// KeyNotFoundException.
	/// </summary>
	private sealed class OrderComparer : Comparer<Id>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Dictionary<Id, int> order;

		public OrderComparer(Dictionary<Id, int> order)
		{
			this.order = order;
		}

		public override int Compare(Id x, Id y)
		{
			return order[x].CompareTo(order[y]);
		}
	}

	#endregion
}
#endregion
