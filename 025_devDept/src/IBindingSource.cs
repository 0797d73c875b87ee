/*
 * A disposable component that binds and unbinds named dictionaries of values and reports whether a
 * name is currently bound.
 */
using System;
using System.ComponentModel;

internal interface IBindingSource : IComponent, IDisposable
{
  bool IsBound(string name);
  void Bind(string name, ObservableStringDictionary values);
  void Unbind(string name, ObservableStringDictionary values);
}
