/*
 * Declares an internal class with no members at all.
 */
namespace NorbeVex.WorkFlow.Model
{
    class OutcomeChange    
    {
      
    }

}
