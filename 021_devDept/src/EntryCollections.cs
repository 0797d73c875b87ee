/*
 * Holds three separate typed lists, each created empty. The getters return the live lists, so a
 * caller's edits are seen by every other holder. The setters replace a list wholesale with
 * whatever reference they receive.
 */
using System.Collections.Generic;

internal sealed class EntryCollections
{
	private List<HomogeneousPoint> primaryEntries;

	private List<Entity2> secondaryEntries;

	private List<AnalysisModel> tertiaryEntries;

	public EntryCollections()
	{
		primaryEntries = new List<HomogeneousPoint>();
		secondaryEntries = new List<Entity2>();
		tertiaryEntries = new List<AnalysisModel>();
	}

	public List<HomogeneousPoint> GetPrimaryEntries()
	{
		return primaryEntries;
	}

	public List<Entity2> GetSecondaryEntries()
	{
		return secondaryEntries;
	}

	public void SetSecondaryEntries(List<Entity2> entries)
	{
		secondaryEntries = entries;
	}

	public List<AnalysisModel> GetTertiaryEntries()
	{
		return tertiaryEntries;
	}

	public void SetPrimaryEntries(List<HomogeneousPoint> entries)
	{
		primaryEntries = entries;
	}

	public void SetTertiaryEntries(List<AnalysisModel> entries)
	{
		tertiaryEntries = entries;
	}
}
