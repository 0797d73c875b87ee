internal interface IIndexedValue
{
    ChangeNotifier GetMode();
    int GetIndex();
    void SetIndex(int index);
}
