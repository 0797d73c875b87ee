/*
 * Binds a CoordinateFrame and a CompositeRecord named by two numeric references in a text argument
 * list. ResolveState advances a state machine: Parse reads both indices, Resolve looks them up
 * through lqf, Solved sets lpw.
 */
using System;
using System.Collections;

internal sealed class ItemBinding : Element2 {

	internal CoordinateFrame Face;
	internal CompositeRecord Edge;
	private int iSurfCurv;
	private int iProfCurv;

	internal ItemBinding(int nInstance, string anID, string aType, Hashtable ht) : base(nInstance, anID, aType, ht) {
		Face = null;
		Edge = null;
		ResolveState();
	}

	internal override void ResolveState() {

		lpw = false;
		switch (lpr) {
			case ParseState.Parse: {
					string args = lpv;
					int i = args.IndexOf('(');

					// Drops the first character until no '(' remains, then every ')': "(#12,#34)"
					// becomes "#12,#34".
					while (i > -1) {
						args = args.Remove(0, 1);
						i = args.IndexOf('(');
					}

					i = args.IndexOf(')');
					while (i > -1) {
						args = args.Remove(i, 1);
						i = args.IndexOf(')');
					}

					string token = String.Empty;

					ValueTextHelper.SplitTopLevelComma(ref args, ref token);
					token = token.Trim();
					// Each field loses its leading character before parsing; a non-numeric rest
					// gives -1.
					token = token.Remove(0, 1);

					int curv;
					if (!Int32.TryParse(token, out curv))
						iSurfCurv = -1;
					else
						iSurfCurv = curv;


					ValueTextHelper.SplitTopLevelComma(ref args, ref token);
					token = token.Trim();
					token = token.Remove(0, 1);

					if (!Int32.TryParse(token, out curv))
						iProfCurv = -1;
					else
						iProfCurv = curv;

					lpw = false;
					lpr = ParseState.Resolve;
					break;
				}
			case ParseState.Resolve:
				// The as casts leave Face or Edge null when the referenced item has another type.
				Face = lqf(iSurfCurv, lpx) as CoordinateFrame;
				Edge = lqf(iProfCurv, lpx) as CompositeRecord;
				break;
			case ParseState.Solved:
				lpw = true;

				break;
		}

	}
}
