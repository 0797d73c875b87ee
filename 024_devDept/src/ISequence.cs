/*
 * Extends ISequenceBase with a GetEnumerator that returns a typed IValueSource.
 */
using System.Windows.Forms;

internal interface ISequence<T> : ISequenceBase
{
	IValueSource<T> GetEnumerator();
}
