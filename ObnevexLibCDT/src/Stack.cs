/*
 * An empty internal type in the root namespace, separate from the Operations Stack operation.
 */
using System.Collections;

namespace Obnevex.LibCDT;

internal class Stack
{
}
