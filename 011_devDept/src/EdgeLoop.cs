internal struct EdgeLoop {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int firstIndex;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int secondIndex;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int thirdIndex;
    public EdgeLoop(int first, int second, int third) {
        firstIndex = first;
        secondIndex = second;
        thirdIndex = third;
    }
}
