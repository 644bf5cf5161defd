/*
 * Declares an empty public class with no members in this namespace.
 */
namespace TELREBEX.Base
{
    public class Class1
    {
    }
}
