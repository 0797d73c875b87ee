/*
 * Resolves a reference element in steps driven by the inherited lpr state. First it parses two
 * indices from the text in lpv, then it looks both up through lqf, and once both are found it sets
 * lpw. LogIndexResolution then writes one output line holding counts taken from the resolved
 * target and context.
 */
using System;
using System.Windows.Media.Media3D;
using System.Linq.Expressions;

internal sealed class ParsedReference : Element2
{
	private int sheIndCurrentELementMachine;
	private int sheIndPropUp;
	internal Element2 target;
	internal ConnectedPair context;
	internal ParsedReference(int currEl, string _Attr, string _Val, System.Collections.Hashtable lims)
		: base(currEl, _Attr, _Val, lims)
	{
		sheIndCurrentELementMachine = -1;
		sheIndPropUp = -1;
		target = null;
		context = null;
		// Runs only the parsing step here; the lookups happen on a later ResolveState call.
		ResolveState();
	}

	/// <summary>
	/// Builds an already resolved reference from a model and a pair, without running ResolveState.
	/// </summary>
	public ParsedReference(AnalysisModel sps, ConnectedPair mdf)
	{
		target = sps.Model;
		context = mdf;
	}

	internal override void ResolveState()
	{
		lpw = false;
		switch (lpr)
		{
			case ParseState.no_mdf:
				int sps;
				string _ccrAt = lpv;
				string capt = string.Empty;
				ValueTextHelper.SplitTopLevelComma(ref _ccrAt, ref capt);
				capt = capt.Trim();
				// Each piece split off is trimmed and loses its first character before parsing, so
				// " #12" gives 12. Text that does not parse gives -1, and an empty piece makes
				// Remove throw.
				capt = capt.Remove(0, 1);
				if (int.TryParse(capt, out sps))
				{
					sheIndCurrentELementMachine = sps;
				}
				else
				{
					sheIndCurrentELementMachine = -1;
				}
				ValueTextHelper.SplitTopLevelComma(ref _ccrAt, ref capt);
				capt = capt.Trim();
				capt = capt.Remove(0, 1);
				if (int.TryParse(capt, out sps))
				{
					sheIndPropUp = sps;
				}
				else
				{
					sheIndPropUp = -1;
				}
				lpw = false;
				lpr = ParseState.qil_analyze;
				break;
			case ParseState.qil_analyze:
				target = lqf(sheIndCurrentELementMachine, lpx);
				context = lqf(sheIndPropUp, lpx) as ConnectedPair;
				// If either lookup fails, or the context is not a ConnectedPair, the state stays
				// qil_analyze so that a later call retries.
				if (target != null && context != null)
				{
					lpw = true;
					lpr = ParseState.rhat_update;
				}
				break;
			case ParseState.rhat_update:
				lpw = true;
				return;
			default:
				break;
		}
	}

	internal int LogIndexResolution()
	{
		int sheIndExpCnt = -1;
		// The first matching type in this order supplies the count; any other target leaves -1.
		if (target is NurbsSurfaceSection)
			sheIndExpCnt = (target as NurbsSurfaceSection).Write();
		else if (target is ReferenceEntry2)
			sheIndExpCnt = (target as ReferenceEntry2).WriteSummary();
		else if (target is BoundaryRecord)
			sheIndExpCnt = (target as BoundaryRecord).kfe();
		else if (target is ShapeRecord)
			sheIndExpCnt = (target as ShapeRecord).WriteRecord();
		else if (target is CoordinateRecord2)
			sheIndExpCnt = (target as CoordinateRecord2).Report();
		else if (target is TracedValue)
			sheIndExpCnt = (target as TracedValue).ReportValue();
		else if (target is ValueTracker)
			sheIndExpCnt = (target as ValueTracker).Read();

		int ProBackCnt = context.WriteReport();
		string tzk = string.Empty;
		// The return value comes from BeginRecord, and the formatted counts are appended to its
		// record text before the line is written.
		int ret = ModelExporter.BeginRecord(StringResolver.Lookup(966216690), ref tzk);

		string pr = string.Format(StringResolver.Lookup(966212400), sheIndExpCnt, ProBackCnt);
		tzk += pr;
		ModelExporter.GetOutput().WriteLine(tzk);

		return ret;
	}

	/// <summary>
	/// Copies only the first three entries of valN, which must hold at least three.
	/// </summary>
	internal void SetPositionAndLabel(double[] valN, string ndAt)
	{
		lqd = true;
		lqb = new double[3];
		lqb[0] = valN[0];
		lqb[1] = valN[1];
		lqb[2] = valN[2];
		lqc = ndAt;
	}
}
