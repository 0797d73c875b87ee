/*
 * Replays recorded tokens against a bch. Each string names a handler found through wud().abcq and
 * run at once, and an unknown name throws InvalidOperationException. Every other token is pushed
 * on the wua() stack, and afterwards any macros on top of that stack are popped and executed in
 * turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class Macro
{
    private readonly List<object> tokens = new List<object>();

    public void AppendString(string a)
    {
        tokens.Add(a);
    }

    public void AppendInt(int a)
    {
        tokens.Add(a);
    }

    public void AppendDouble(double a)
    {
        tokens.Add(a);
    }

    public void AppendBool(bool a)
    {
        tokens.Add(a);
    }

    public void AppendMacro(Macro a)
    {
        tokens.Add(a);
    }

    public void Execute(bch a)
    {
        foreach (var token in tokens)
        {
            var tt = token as string;
            if (tt != null)
            {
                var mh = a.wud().abcq(tt);
                if (mh != null) mh.HandleItem(a); else throw new InvalidOperationException(ResourceStrings.GetString(984698402) + tt);
                continue;
            }
            a.wua().Push(token);
        }
        while (a.wua().Any() && a.wua().Peek() is Macro) ((Macro)a.wua().Pop()).Execute(a);
    }
}
