/*
 * Declares a single handler that acts on an ExecutionContext and returns nothing.
 */
using System.Threading;
using System.Windows.Forms;

internal interface IRequestHandler
{
	void Handle(ExecutionContext context);
}
