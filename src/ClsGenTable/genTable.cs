/*
 * Declares an empty class that holds no members or behavior.
 */
namespace ClsGenTable
{
    public class genTable
    {
    }
}
