/*
 * Abstract base for sills; parsing and writing come from Stud unless overridden.
 */
namespace Obnevex.LibCDT.Components
{
    public abstract class Sill : Stud
    {
        protected Sill() : base() { }
    }
}
