/*
 * Marks an index as visited once: an in-range, unvisited value is flagged in the shared visited
 * list and appended to the shared store, while repeated or out-of-range values are ignored.
 */
using System.Collections.Generic;

#region Class FlagNotifier

internal sealed class FlagNotifier
{
    #region Properties
    private UIntVector std_store;  // vettore intero 
    private List<bool> std_visits; // mappa lo stato visited(stato di visita)
    #endregion

    #region Ctors

    public FlagNotifier(UIntVector std_store, List<bool> std_visits)
    {
        this.std_store = std_store;
        this.std_visits = std_visits;
    }

    #endregion

    #region Method

    public void Mark(uint val)
    {
        if (val < std_visits.Count && !std_visits[(int)val])
        {
            std_visits[(int)val] = true;
            std_store.Append(val);
        }
    }

    #endregion
}

#endregion
