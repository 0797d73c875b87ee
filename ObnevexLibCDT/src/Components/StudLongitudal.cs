/*
 * A stud tagged STL that takes all parsing and writing from Stud unchanged.
 */
namespace Obnevex.LibCDT.Components
{
    [Component("STL")]
    public class StudLongitudal : Stud
    {

    }
}
