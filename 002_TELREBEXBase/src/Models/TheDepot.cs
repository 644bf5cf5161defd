/*
 * An empty internal class with no members or behaviour.
 */
namespace TELREBEX.Base.Models
{
    class TheDepot
    {
    }
}
