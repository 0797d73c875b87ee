/*
 * Applies a block update to a column-major matrix C held in a flat double array, using k vectors
 * stored in v, a k-by-k matrix in t and a scratch array work. ApplyPanelUpdate picks one of eight
 * paths from the first letters of storev, direct and side. Each letter is compared with resource
 * strings through StringMatcher.IsSameInitial, and a flag that matches none of the tested strings
 * leaves C untouched. Every path follows the same pattern. It copies k rows or columns of C into
 * work, then multiplies work in place through GradientCalc.Multiply by a k-by-k block of V, by T,
 * and again by the V block. Between those multiplies, Builder.MultiplyMatrices adds in the rest of
 * C and V and then subtracts the rest of V times work from the rest of C. Finally work is
 * subtracted from the copied rows or columns.
 */
using devDept.Geometry;

internal sealed class Assembler2
{
	/// <summary>
	/// Stores the given collaborators without checks; a null one only fails when ApplyPanelUpdate
	/// first calls it.
	/// </summary>
	public Assembler2(StringMatcher matcher, WorkspaceBuffer workspace, Builder builder, GradientCalc gradient)
	{
		this.matcher = matcher;
		this.workspace = workspace;
		this.builder = builder;
		this.gradient = gradient;
	}

	/// <summary>
	/// Builds a private set of collaborators, passing the same StringMatcher to Builder and
	/// GradientCalc and giving both one shared ErrorLog.
	/// </summary>
	public Assembler2()
	{
		StringMatcher matcher = new StringMatcher();
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		ErrorLog errorLog = new ErrorLog();
		Builder builder = new Builder(matcher, errorLog);
		GradientCalc gradient = new GradientCalc(matcher, errorLog);
		this.matcher = matcher;
		this.workspace = workspace;
		this.builder = builder;
		this.gradient = gradient;
	}

	/// <summary>
	/// work must hold k columns of ldwork entries starting at workOffset, and ldwork must cover the
	/// length copied into each column: n on the row-copying side, m on the column-copying side. c
	/// is updated in place and work is overwritten.
	/// </summary>
	public void ApplyPanelUpdate(string side, string trans, string direct, string storev, int m, int n, int k, double[] v, int vOffset, int ldv, double[] t, int tOffset, int ldt, ref double[] c, int cOffset, int ldc, ref double[] work, int workOffset, int ldwork)
	{
		string transT = new string(' ', 1);
		int j;
		int workColumn;
		workColumn = (j = 0);
		int cColumnA = 0;
		int cColumnB = 0;
		int cColumnC = 0;
		// The shifts turn 1-based (row, column) pairs into array positions in column-major order:
		// element (i, j) of C is c[i + j * ldc + cShift], which is cOffset + (i - 1) + (j - 1) *
		// ldc. For ldc = 5 and cOffset = 0, element (2, 3) is c[2 + 15 - 6] = c[11]. v and work
		// use the same scheme with ldv and ldwork.
		int vShift = -1 - ldv + vOffset;
		int cShift = -1 - ldc + cOffset;
		int workShift = -1 - ldwork + workOffset;
		// Only the first character of each flag is kept. An empty flag makes Substring throw
		// ArgumentOutOfRangeException, and a null one throws NullReferenceException.
		side = side.Substring(0, 1);
		trans = trans.Substring(0, 1);
		direct = direct.Substring(0, 1);
		storev = storev.Substring(0, 1);
		// With no rows or no columns there is nothing to update, so neither c nor work is touched.
		if (m <= 0 || n <= 0)
		{
			return;
		}
		// transT is set to resource string 923160620 when trans matches string 923160896, and to
		// 923160896 for any other trans. Branches that copy rows of C pass transT to the multiply
		// by T, while branches that copy columns pass trans itself.
		if (this.matcher.IsSameInitial(trans, StringResources.GetString(923160896)))
		{
			MathUtil.SetMid(ref transT, StringResources.GetString(923160620));
		}
		else
		{
			MathUtil.SetMid(ref transT, StringResources.GetString(923160896));
		}
		// In this storev branch the k-by-k block of V and the rest of V are split by row. The rest
		// starts at row k + 1, or the block starts at row m - k + 1 or n - k + 1. In the other
		// storev branch the same split is made by column.
		if (this.matcher.IsSameInitial(storev, StringResources.GetString(923160612)))
		{
			// The direct test chooses which k rows or columns of C are copied: here the first k,
			// in the else branch the last k. In the else branch the remaining leading part starts
			// at cOffset.
			if (this.matcher.IsSameInitial(direct, StringResources.GetString(923160757)))
			{
				// This side copies row j of C (n entries, stride ldc) into column j of work, so
				// work holds the first k rows of C transposed as an n-by-k block.
				if (this.matcher.IsSameInitial(side, StringResources.GetString(923160904)))
				{
					for (j = 1; j <= k; j++)
					{
						this.workspace.CopyVector(n, c, j + ldc + cShift, ldc, ref work, 1 + j * ldwork + workShift, 1);
					}
					// Multiplies work in place by the leading k-by-k block of V, which starts at
					// vOffset.
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160643), StringResources.GetString(923160699), StringResources.GetString(923160631), n, k, 1.0, v, vOffset, ldv, ref work, workOffset, ldwork);
					// With m equal to k there are no trailing rows, so both products with the rest
					// of C and V are skipped.
					if (m > k)
					{
						// Adds, with alpha and beta both 1.0, the product of the trailing m - k
						// rows of C (from row k + 1) and the matching rows of V into work.
						this.builder.MultiplyMatrices(StringResources.GetString(923160564), StringResources.GetString(923160699), n, k, m - k, 1.0, c, k + 1 + ldc + cShift, ldc, v, k + 1 + ldv + vShift, ldv, 1.0, ref work, workOffset, ldwork);
					}
					// Applies T to work in place, with transT as the flag.
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160591), transT, StringResources.GetString(923160579), n, k, 1.0, t, tOffset, ldt, ref work, workOffset, ldwork);
					if (m > k)
					{
						// Subtracts, with alpha -1.0 and beta 1.0, the product of the trailing
						// rows of V and work from the trailing rows of C.
						this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160564), m - k, n, k, -1.0, v, k + 1 + ldv + vShift, ldv, work, workOffset, ldwork, 1.0, ref c, k + 1 + ldc + cShift, ldc);
					}
					// A second multiply by the same leading block of V, with a different third
					// flag than the first one, prepares work for the final subtraction.
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160643), StringResources.GetString(923160564), StringResources.GetString(923160631), n, k, 1.0, v, vOffset, ldv, ref work, workOffset, ldwork);
					// Work entry (i, j) is subtracted from C entry (j, i), which reverses the
					// transpose made at the copy.
					for (j = 1; j <= k; j++)
					{
						workColumn = j * ldwork + workShift;
						for (int i = 1; i <= n; i++)
						{
							c[j + i * ldc + cShift] -= work[i + workColumn];
						}
					}
					return;
				}
				// This side copies column j of C (m entries, stride 1) into column j of work, so
				// work holds the first k columns of C as an m-by-k block with no transpose.
				if (this.matcher.IsSameInitial(side, StringResources.GetString(923160765)))
				{
					for (j = 1; j <= k; j++)
					{
						this.workspace.CopyVector(m, c, 1 + j * ldc + cShift, 1, ref work, 1 + j * ldwork + workShift, 1);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160643), StringResources.GetString(923160699), StringResources.GetString(923160631), m, k, 1.0, v, vOffset, ldv, ref work, workOffset, ldwork);
					// With n equal to k there are no trailing columns to fold in or update.
					if (n > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160699), m, k, n - k, 1.0, c, 1 + (k + 1) * ldc + cShift, ldc, v, k + 1 + ldv + vShift, ldv, 1.0, ref work, workOffset, ldwork);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160591), trans, StringResources.GetString(923160579), m, k, 1.0, t, tOffset, ldt, ref work, workOffset, ldwork);
					if (n > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160564), m, n - k, k, -1.0, work, workOffset, ldwork, v, k + 1 + ldv + vShift, ldv, 1.0, ref c, 1 + (k + 1) * ldc + cShift, ldc);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160643), StringResources.GetString(923160564), StringResources.GetString(923160631), m, k, 1.0, v, vOffset, ldv, ref work, workOffset, ldwork);
					for (j = 1; j <= k; j++)
					{
						// Subtracts work from the first k columns of C entry by entry.
						cColumnA = j * ldc + cShift;
						workColumn = j * ldwork + workShift;
						for (int i = 1; i <= m; i++)
						{
							c[i + cColumnA] -= work[i + workColumn];
						}
					}
					return;
				}
			}
			else
			{
				// Here the last k rows of C, m - k + 1 to m, are copied, and the k-by-k block of V
				// starts at row m - k + 1. The leading m - k rows of C and V are read from cOffset
				// and vOffset.
				if (this.matcher.IsSameInitial(side, StringResources.GetString(923160904)))
				{
					for (j = 1; j <= k; j++)
					{
						this.workspace.CopyVector(n, c, m - k + j + ldc + cShift, ldc, ref work, 1 + j * ldwork + workShift, 1);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160591), StringResources.GetString(923160699), StringResources.GetString(923160631), n, k, 1.0, v, m - k + 1 + ldv + vShift, ldv, ref work, workOffset, ldwork);
					if (m > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160564), StringResources.GetString(923160699), n, k, m - k, 1.0, c, cOffset, ldc, v, vOffset, ldv, 1.0, ref work, workOffset, ldwork);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160643), transT, StringResources.GetString(923160579), n, k, 1.0, t, tOffset, ldt, ref work, workOffset, ldwork);
					if (m > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160564), m - k, n, k, -1.0, v, vOffset, ldv, work, workOffset, ldwork, 1.0, ref c, cOffset, ldc);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160591), StringResources.GetString(923160564), StringResources.GetString(923160631), n, k, 1.0, v, m - k + 1 + ldv + vShift, ldv, ref work, workOffset, ldwork);
					// Row m - k + j of C loses column j of work; for m = 6 and k = 2, rows 5 and 6
					// are updated.
					for (j = 1; j <= k; j++)
					{
						workColumn = j * ldwork + workShift;
						for (int i = 1; i <= n; i++)
						{
							c[m - k + j + i * ldc + cShift] -= work[i + workColumn];
						}
					}
					return;
				}
				// Same scheme with columns: the last k columns of C, n - k + 1 to n, are copied
				// into work and updated at the end.
				if (this.matcher.IsSameInitial(side, StringResources.GetString(923160765)))
				{
					for (j = 1; j <= k; j++)
					{
						this.workspace.CopyVector(m, c, 1 + (n - k + j) * ldc + cShift, 1, ref work, 1 + j * ldwork + workShift, 1);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160591), StringResources.GetString(923160699), StringResources.GetString(923160631), m, k, 1.0, v, n - k + 1 + ldv + vShift, ldv, ref work, workOffset, ldwork);
					if (n > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160699), m, k, n - k, 1.0, c, cOffset, ldc, v, vOffset, ldv, 1.0, ref work, workOffset, ldwork);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160643), trans, StringResources.GetString(923160579), m, k, 1.0, t, tOffset, ldt, ref work, workOffset, ldwork);
					if (n > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160564), m, n - k, k, -1.0, work, workOffset, ldwork, v, vOffset, ldv, 1.0, ref c, cOffset, ldc);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160591), StringResources.GetString(923160564), StringResources.GetString(923160631), m, k, 1.0, v, n - k + 1 + ldv + vShift, ldv, ref work, workOffset, ldwork);
					for (j = 1; j <= k; j++)
					{
						// For n = 6 and k = 2 this walks columns 5 and 6 of C.
						cColumnB = (n - k + j) * ldc + cShift;
						workColumn = j * ldwork + workShift;
						for (int i = 1; i <= m; i++)
						{
							c[i + cColumnB] -= work[i + workColumn];
						}
					}
				}
			}
		}
		else if (this.matcher.IsSameInitial(storev, StringResources.GetString(923160765)))
		{
			// Same sequence as the first storev branch, except that the trailing part of V starts
			// at column k + 1 and several of the multiply flags are swapped.
			if (this.matcher.IsSameInitial(direct, StringResources.GetString(923160757)))
			{
				if (this.matcher.IsSameInitial(side, StringResources.GetString(923160904)))
				{
					for (j = 1; j <= k; j++)
					{
						this.workspace.CopyVector(n, c, j + ldc + cShift, ldc, ref work, 1 + j * ldwork + workShift, 1);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160591), StringResources.GetString(923160564), StringResources.GetString(923160631), n, k, 1.0, v, vOffset, ldv, ref work, workOffset, ldwork);
					if (m > k)
					{
						// The rest of V is read from column k + 1, 1 + (k + 1) * ldv + vShift,
						// instead of from row k + 1.
						this.builder.MultiplyMatrices(StringResources.GetString(923160564), StringResources.GetString(923160564), n, k, m - k, 1.0, c, k + 1 + ldc + cShift, ldc, v, 1 + (k + 1) * ldv + vShift, ldv, 1.0, ref work, workOffset, ldwork);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160591), transT, StringResources.GetString(923160579), n, k, 1.0, t, tOffset, ldt, ref work, workOffset, ldwork);
					if (m > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160564), StringResources.GetString(923160564), m - k, n, k, -1.0, v, 1 + (k + 1) * ldv + vShift, ldv, work, workOffset, ldwork, 1.0, ref c, k + 1 + ldc + cShift, ldc);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160591), StringResources.GetString(923160699), StringResources.GetString(923160631), n, k, 1.0, v, vOffset, ldv, ref work, workOffset, ldwork);
					for (j = 1; j <= k; j++)
					{
						workColumn = j * ldwork + workShift;
						for (int i = 1; i <= n; i++)
						{
							c[j + i * ldc + cShift] -= work[i + workColumn];
						}
					}
					return;
				}
				if (this.matcher.IsSameInitial(side, StringResources.GetString(923160765)))
				{
					for (j = 1; j <= k; j++)
					{
						this.workspace.CopyVector(m, c, 1 + j * ldc + cShift, 1, ref work, 1 + j * ldwork + workShift, 1);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160591), StringResources.GetString(923160564), StringResources.GetString(923160631), m, k, 1.0, v, vOffset, ldv, ref work, workOffset, ldwork);
					if (n > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160564), m, k, n - k, 1.0, c, 1 + (k + 1) * ldc + cShift, ldc, v, 1 + (k + 1) * ldv + vShift, ldv, 1.0, ref work, workOffset, ldwork);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160591), trans, StringResources.GetString(923160579), m, k, 1.0, t, tOffset, ldt, ref work, workOffset, ldwork);
					if (n > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160699), m, n - k, k, -1.0, work, workOffset, ldwork, v, 1 + (k + 1) * ldv + vShift, ldv, 1.0, ref c, 1 + (k + 1) * ldc + cShift, ldc);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160591), StringResources.GetString(923160699), StringResources.GetString(923160631), m, k, 1.0, v, vOffset, ldv, ref work, workOffset, ldwork);
					for (j = 1; j <= k; j++)
					{
						cColumnA = j * ldc + cShift;
						workColumn = j * ldwork + workShift;
						for (int i = 1; i <= m; i++)
						{
							c[i + cColumnA] -= work[i + workColumn];
						}
					}
					return;
				}
			}
			else
			{
				// Backward variants with V split by column: the k-by-k block starts at column m -
				// k + 1 on the row side and at n - k + 1 on the column side.
				if (this.matcher.IsSameInitial(side, StringResources.GetString(923160904)))
				{
					for (j = 1; j <= k; j++)
					{
						this.workspace.CopyVector(n, c, m - k + j + ldc + cShift, ldc, ref work, 1 + j * ldwork + workShift, 1);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160643), StringResources.GetString(923160564), StringResources.GetString(923160631), n, k, 1.0, v, 1 + (m - k + 1) * ldv + vShift, ldv, ref work, workOffset, ldwork);
					if (m > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160564), StringResources.GetString(923160564), n, k, m - k, 1.0, c, cOffset, ldc, v, vOffset, ldv, 1.0, ref work, workOffset, ldwork);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160643), transT, StringResources.GetString(923160579), n, k, 1.0, t, tOffset, ldt, ref work, workOffset, ldwork);
					if (m > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160564), StringResources.GetString(923160564), m - k, n, k, -1.0, v, vOffset, ldv, work, workOffset, ldwork, 1.0, ref c, cOffset, ldc);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160643), StringResources.GetString(923160699), StringResources.GetString(923160631), n, k, 1.0, v, 1 + (m - k + 1) * ldv + vShift, ldv, ref work, workOffset, ldwork);
					for (j = 1; j <= k; j++)
					{
						workColumn = j * ldwork + workShift;
						for (int i = 1; i <= n; i++)
						{
							c[m - k + j + i * ldc + cShift] -= work[i + workColumn];
						}
					}
					return;
				}
				if (this.matcher.IsSameInitial(side, StringResources.GetString(923160765)))
				{
					for (j = 1; j <= k; j++)
					{
						this.workspace.CopyVector(m, c, 1 + (n - k + j) * ldc + cShift, 1, ref work, 1 + j * ldwork + workShift, 1);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160643), StringResources.GetString(923160564), StringResources.GetString(923160631), m, k, 1.0, v, 1 + (n - k + 1) * ldv + vShift, ldv, ref work, workOffset, ldwork);
					if (n > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160564), m, k, n - k, 1.0, c, cOffset, ldc, v, vOffset, ldv, 1.0, ref work, workOffset, ldwork);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160643), trans, StringResources.GetString(923160579), m, k, 1.0, t, tOffset, ldt, ref work, workOffset, ldwork);
					if (n > k)
					{
						this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160699), m, n - k, k, -1.0, work, workOffset, ldwork, v, vOffset, ldv, 1.0, ref c, cOffset, ldc);
					}
					this.gradient.Multiply(StringResources.GetString(923160509), StringResources.GetString(923160643), StringResources.GetString(923160699), StringResources.GetString(923160631), m, k, 1.0, v, 1 + (n - k + 1) * ldv + vShift, ldv, ref work, workOffset, ldwork);
					for (j = 1; j <= k; j++)
					{
						cColumnC = (n - k + j) * ldc + cShift;
						workColumn = j * ldwork + workShift;
						for (int i = 1; i <= m; i++)
						{
							c[i + cColumnC] -= work[i + workColumn];
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Compares flag initials against resource strings; the parameterless constructor also hands it
	/// to the builder and to gradient.
	/// </summary>
	private StringMatcher matcher;

	/// <summary>
	/// Copies strided rows or columns of C into work.
	/// </summary>
	private WorkspaceBuffer workspace;

	/// <summary>
	/// Multiply-accumulate with alpha and beta, used for the parts of C and V outside the k-by-k
	/// block.
	/// </summary>
	private Builder builder;

	/// <summary>
	/// Multiplies work in place by a k-by-k block of V or by T.
	/// </summary>
	private GradientCalc gradient;
}
