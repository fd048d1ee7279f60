/*
 * Declares an empty public class with no members or behavior.
 */
namespace NorbeVex.View 
{ 
    public class TopMenu
    {

    }
}
