/// <summary>
/// Abstract base over a native SharpDX object that reads and writes elements, rows and columns in
/// index ranges. Subclasses supply the Fill primitives. The Get methods allocate an array of the
/// requested count and let the subclass fill it. The Set methods turn managed wrappers into native
/// pointers, a zero pointer standing for null, and pass a pointer to those pointers together with a
/// count.
/// </summary>
internal abstract class NativeCollectionBase : SharpDX.CppObject
{
    internal abstract void FillColumns(int start, int count, NativeColumn[] target);

    internal abstract void FillRows(int start, int count, NativeRow[] target);

    internal abstract void FillElements(int start, int count, NativeElement[] target);

    internal abstract void FillColumnPointers(int start, int count, System.IntPtr pointers);

    internal abstract void FillRowPointers(int start, int count, System.IntPtr pointers);

    internal abstract void FillElementPointers(int start, int count, System.IntPtr pointers);

    public abstract void ApplyBatch(DocumentHandle2 document, BatchItem[] items, int count);

    internal abstract void TransferRange(int start, int count, System.IntPtr source, System.IntPtr target);

    protected NativeCollectionBase(System.IntPtr pointer) : base(pointer)
    {
    }

    public NativeElement[] GetElements(int start, int count)
    {
        // A negative count makes the array creation throw OverflowException before the native
        // call; a count of zero passes an empty array.
        NativeElement[] result = new NativeElement[count];
        FillElements(start, count, result);
        return result;
    }

    public NativeRow[] GetRows(int start, int count)
    {
        NativeRow[] result = new NativeRow[count];
        FillRows(start, count, result);
        return result;
    }

    public NativeColumn[] GetColumns(int start, int count)
    {
        NativeColumn[] result = new NativeColumn[count];
        FillColumns(start, count, result);
        return result;
    }

    public unsafe void SetElement(int index, NativeElement element)
    {
        // The address passed is that of a stack local, so it is valid only for the duration of
        // this call and FillElementPointers must not keep it. A null element is sent as a zero
        // pointer.
        var pointer = element == null ? System.IntPtr.Zero : element.GetNativePointer();
        FillElementPointers(index, 1, new System.IntPtr(&pointer));
    }

    public void SetElements(int index, NativeElement[] elements)
    {
        // A null array is treated as a count of zero rather than rejected.
        this.SetElementsRange(index, elements == null ? 0 : elements.Length, elements);
    }

    public void SetElements(int index, TypedCollection<NativeElement> elements)
    {
        this.SetElementsRange(index, elements == null ? 0 : elements.GetCount(), elements);
    }

    public unsafe void SetRow(int index, NativeRow row)
    {
        var pointer = row == null ? System.IntPtr.Zero : row.GetNativePointer();
        FillRowPointers(index, 1, new System.IntPtr(&pointer));
    }

    public void SetRows(int index, NativeRow[] rows)
    {
        this.SetRowsRange(index, rows == null ? 0 : rows.Length, rows);
    }

    public void SetRows(int index, TypedCollection<NativeRow> rows)
    {
        this.SetRowsRange(index, rows == null ? 0 : rows.GetCount(), rows);
    }

    public unsafe void SetColumn(int index, NativeColumn column)
    {
        var pointer = column == null ? System.IntPtr.Zero : column.GetNativePointer();
        FillColumnPointers(index, 1, new System.IntPtr(&pointer));
    }

    public void SetColumns(int index, NativeColumn[] columns)
    {
        // Unlike the row and element overloads, this one reads columns.Length without a null
        // check, so a null array throws NullReferenceException.
        this.SetColumnsRange(index, columns.Length, columns);
    }

    public void SetColumns(int index, TypedCollection<NativeColumn> columns)
    {
        this.SetColumnsRange(index, columns.GetCount(), columns);
    }

    public void SetColumnsRange(int index, int count, TypedCollection<NativeColumn> columns)
    {
        this.FillColumnPointers(index, count, columns.GetPointer());
    }

    public void SetRowsRange(int index, int count, TypedCollection<NativeRow> rows)
    {
        // A null collection sends a zero pointer together with the given count.
        this.FillRowPointers(index, count, rows == null ? System.IntPtr.Zero : rows.GetPointer());
    }

    public void SetElementsRange(int index, int count, TypedCollection<NativeElement> elements)
    {
        this.FillElementPointers(index, count, elements == null ? System.IntPtr.Zero : elements.GetPointer());
    }
}
