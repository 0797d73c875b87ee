internal sealed class SymbolHolder {

    char firstChar;

    public SymbolHolder() {
    }

    //Get and set value of char storage
    public char GetSymbol() {
        return firstChar;
    }

    public void SetSymbol(char value) {
        firstChar = value;
    }

}
