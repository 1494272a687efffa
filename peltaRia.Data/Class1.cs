/*
 * Declares an empty public class that has no members or behavior.
 */
namespace peltaRia.Data
{
    public class Class1
    {
    }
}
