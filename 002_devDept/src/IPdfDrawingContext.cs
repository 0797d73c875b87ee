/*
 * Drawing state for replaying PDF content stream operators. It holds a fill style, a current point
 * and a text matrix state, and it keeps a stack of saved states. It takes separate calls for path
 * construction, painting, clipping and graphics-state settings. Path building and painting are
 * split into separate members, as PDF splits construction operators from painting operators.
 */
using System.Collections.Generic;

internal interface IPdfDrawingContext
{
	IVectorEditor GetFillStyle();
	Point2 GetCurrentState();
	void SetCurrentState(Point2 state);
	TextMatrixState<PdfMatrix> GetTextStyle();
	int GetStateDepth();
	/// <summary>
	/// Pairs with RestoreState, as the PDF q and Q operators do, and GetStateDepth reports the
	/// current depth.
	/// </summary>
	void SaveState();
	void RestoreState();
	void LoadState(IStreamReader reader);
	void DrawLines(IReadOnlyList<Expression2> items);
	void MoveTo(PdfName name);
	void ClosePath();
	Point2? GetOptionalState();
	void BeginPath();
	void SetClip(bool value);
	void DrawShape(BooleanFormat format, bool close);
	void FillShape(BooleanFormat format, bool close);
	void LineTo(double p0, double p1);
	void CurveTo(double p0, double p1, double p2, double p3, double p4, double p5);
	void CurveTo(double p0, double p1, double p2, double p3);
	void Translate(double p0, double p1);
	void AddRectangle(double p0, double p1, double p2, double p3);
	void Stroke();
	void Fill();
	void DrawArc(PdfName first, PdfName second, PdfDictionary values);
	void CloseFigure();
	void SetOrigin(PdfName name);
	void Clear();
	void ApplyProperties(IReadOnlyDictionary<PdfName, Expression2> properties);
	void WriteBytes(IReadOnlyList<byte> bytes);
	void SetColor(BooleanFormat format);
	void SetWidth(decimal width);
	void SetDash(LineCap2 cap);
	void SetFont(WeightedSeries font);
	void SetImage(LineJoin join);
	void SetMiterLimit(decimal limit);
	void SetOpacity(decimal opacity);
	void ResetTransform();
	void ScaleBy(PdfName name, double factor);
	void SetRotation(double angle);
	void SetSkew(double value);
	void SetBlendMode(PathPaintMode mode);
	void SetScaleX(double scale);
	void SetScaleY(double scale);
	void SetMatrix(double[] values);
	void SetSpacing(double value);
}
