/*
 * Typed enumerator whose own Current hides the object-valued Current of License2 and adds Execute.
 */
using System.Runtime.CompilerServices;

internal interface ITypedEnumerator<T> : License2, IExecutable
{
  [SpecialName]
  new T Current();
}
