/*
 * The typed GetHeldValue hides IValueHolder's object-returning version through the new modifier.
 */
using System.Runtime.CompilerServices;

internal interface IGenericAccessor<T> : IValueHolder, IRefreshable
{
    [SpecialName]
    new T GetHeldValue();
}
