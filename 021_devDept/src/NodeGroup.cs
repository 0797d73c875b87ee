/*
 * Holds a named, labelled collection of model elements, built either directly from a list of
 * elements or from a stored record. The direct constructor sorts the incoming elements by runtime
 * type into Children, Groups or Items. The record constructor keeps only integer indexes of the
 * children and relies on ResolveState. Each call to ResolveState advances a small state machine by
 * one step: the first call only leaves the original state, and a later call looks the indexes up
 * in the current model to rebuild Children.
 */
using System.Collections;

internal sealed class NodeGroup : Element2
{
    /// <summary>
    /// Holds the resolved elements; for deserialized instances it stays null until ResolveState
    /// reaches its lookup step.
    /// </summary>
    internal System.Collections.Generic.List<Element2> Children;
    /// <summary>
    /// Indexes read from the record; only the deserializing constructor assigns this list.
    /// </summary>
    internal System.Collections.Generic.List<int> ChildIndexes;
    internal string Label;
    internal System.Collections.Generic.List<Element2> Groups;
    internal System.Collections.Generic.List<Element2> Items;

    //Deserialize
    internal NodeGroup(ConfigRecord info, Hashtable dataTranslationHashTable) : base(info.Model, info.ApplicationDataSerializationFunction, string.Empty, dataTranslationHashTable)
    {
        ActionName = info.GetString(0);
        Label = info.GetString(1);
        ChildIndexes = new System.Collections.Generic.List<int>();
        // Value list 0 holds the child indexes, which are resolved against the model later rather
        // than here.
        info.GetValueList(0, ref ChildIndexes);
        ResolveState();
    }

    //Constructor
    public NodeGroup(System.Collections.Generic.List<Element2> entities, string actionName, string label)
    {
        Children = new System.Collections.Generic.List<Element2>();
        Groups = new System.Collections.Generic.List<Element2>();
        Items = new System.Collections.Generic.List<Element2>();

        // Type tests run in order and the first match decides the list; elements of any other type
        // are dropped. ActionName and Label are assigned only when at least one element matches,
        // so an empty or fully unmatched list leaves them unset.
        foreach (Element2 ent in entities)
            if (ent is PairedVectorTask)
            {
                Children.Add(ent);
                ActionName = actionName;
                Label = label;
            }
            else if (ent is ControlPoint)
            {
                Children.Add(ent);
                ActionName = actionName;
                Label = label;
            }
            else if (ent is ParsedSolidItem)
            {
                Children.Add(ent);
                ActionName = actionName;
                Label = label;
            }
            else if (ent is Arc2)
            {
                Children.Add(ent);
                ActionName = actionName;
                Label = label;
            }
            else if (ent is RunSegmentParser)
            {
                Children.Add(ent);
                ActionName = actionName;
                Label = label;
            }
            else if (ent is ImportedCurve)
            {
                Children.Add(ent);
                ActionName = actionName;
                Label = label;
            }
            else if (ent is Cylinder)
            {
                Children.Add(ent);
                ActionName = actionName;
                Label = label;
            }
            else if (ent is PlaneEntity)
            {
                Children.Add(ent);
                ActionName = actionName;
                Label = label;
            }
            else if (ent is ParsedDimension)
            {
                Children.Add(ent);
                ActionName = actionName;
                Label = label;
            }
            else if (ent is ParsedItemList)
            {
                Children.Add(ent);
                ActionName = actionName;
                Label = label;
            }
            else if (ent is AnalysisModel)
            {
                Groups.Add(ent);
                ActionName = actionName;
                Label = label;
            }
            else if (ent is ModelGroup)
            {
                Items.Add(ent);
                ActionName = actionName;
                Label = label;
            }
            else if (ent is BoundaryEntry)
            {
                Items.Add(ent);
                ActionName = actionName;
                Label = label;
            }
    }

    internal override void ResolveState()
    {
        IsCompleted = false;
        ParseState currentState = State;
        switch (currentState)
        {
            case ParseState.StateOriginal:
                IsCompleted = false;
                // Returns without resolving children; the lookup happens on the next call, once
                // the state is StateModifyingDeleteIfApplicable.
                State = ParseState.StateModifyingDeleteIfApplicable;
                return;

            case ParseState.StateModifyingDeleteIfApplicable:
                // Children is rebuilt from scratch, and indexes that do not resolve are skipped.
                // If none resolve, State stays unchanged and IsCompleted stays false, so a later
                // call retries; a single hit is enough to mark the group completed.
                Children = new System.Collections.Generic.List<Element2>();
                foreach (int value in ChildIndexes)
                {
                    Element2 restoredEntity = LookForEntity(value, CurrentModelKey);
                    if (restoredEntity != null)
                    {
                        Children.Add(restoredEntity);
                        IsCompleted = true;
                        State = ParseState.StateCompleted;
                    }
                }

                break;

            case ParseState.StateCompleted:
                IsCompleted = true;
                break;
        }
    }
}
