using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Operand stack maintained for a <see cref="CommandRegistry"/>.
/// </summary>
internal sealed class ExecutionContext
{ 
    /// <summary>
    /// Constructs the context.
    /// </summary>
    /// <param name="owner">Registry which uses this context.</param>
    public ExecutionContext(CommandRegistry owner)
    {
        this.owner = owner;
    }

    /// <summary>
    /// Operands stack. 
    /// </summary>
    private Stack<object> stack = new Stack<object>();

    /// <summary>
    /// Gets operands stack. 
    /// </summary>
    /// <returns>Operand stack.</returns>
    public Stack<Object> GetStack()
    {
        return stack;
    }

    /// <summary>
    /// Sets operands stack. 
    /// </summary>
    /// <param name="newStack">New operand stack.</param>
    private void SetStack(Stack<Object> newStack)
    {
        stack = newStack;
    }

    /// <summary>
    /// Adds objects to the operand stack. 
    /// </summary>
    /// <param name="args">Arguments to be added to the operand stack.</param>
    internal void PushAll(IEnumerable<object> args)
    {
        // Arguments end up above the old operands, first argument on top. With args [a,b] over
        // stack x (top), y, pops return a, b, x, y. The stack object is replaced, so references
        // taken earlier from GetStack no longer see new pushes.
        List<object> arguments = args.ToList();
        arguments.AddRange(GetStack());
        arguments.Reverse();

        SetStack(new Stack<Object>(arguments));
    }

    /// <summary>
    /// Owning registry instance.
    /// </summary>
    private readonly CommandRegistry owner;

    
    /// <summary>
    /// Gets the owning registry. 
    /// </summary>
    /// <returns>Registry instance.</returns>
    public CommandRegistry GetOwner()
    {
        return owner;
    }

    /// <summary>
    /// Return a number from the stack
    /// </summary>
    /// <returns></returns>
    public Object PopNumber() 
    {
        // The value is removed even when the type check fails. Only boxed int, double and float
        // pass, so long or decimal are rejected.
        Object value = GetStack().Pop();
        if ((value is int) || (value is double) || (value is float))
        {
            return value;
        }
        throw new InvalidCastException(ResourceStrings.GetString(984698451));
    }

    /// <summary>
    /// Return an integer from the stack
    /// </summary>
    /// <returns></returns>
    public int PopInt() 
    {
        Object value = GetStack().Pop();
        // No conversion is done, so a boxed 2.0 is rejected and still consumed.
        if (value is int)
            {
            int val = (int)value;
            
            return val;
            }
        throw new InvalidCastException(ResourceStrings.GetString(984698394));
    }

    /// <summary>
    /// Return a double value
    /// </summary>
    /// <returns></returns>
    public double PopDouble() // return the double value
    {
        // Accepts any convertible operand, e.g. the string "1.5" parsed with the current culture.
        // A null operand gives 0.
        return Convert.ToDouble(GetStack().Pop());
    }
}
