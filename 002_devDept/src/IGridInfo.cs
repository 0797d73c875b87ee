/// <summary>
/// Grid description with row and column counts, start and end positions, a scale, a level and
/// nested sub-grids reachable by index.
/// </summary>
internal interface IGridInfo
{
	int GetRowCount();
	void SetRowCount(int value);
	int GetColumnCount();
	int GetStartRow();
	int GetStartColumn();
	ShapeElement GetElement(int index);
	bool IsEmpty();
	int GetEndRow();
	int GetEndColumn();
	int GetSize();
	IGridInfo GetSubGrid(int index);
	IViewportProvider GetSubGridOf(int index);
	double GetScale();
	void SetScale(double value);
	int GetLevel();
}
