/*
 * A named list of System.Type used for a column's default cell types.
 */
using System;
using System.Collections.Generic;


namespace NorbeVex.Rules.Core
{
    public class TypeList : System.Collections.Generic.List<Type>
    {
    }
}
