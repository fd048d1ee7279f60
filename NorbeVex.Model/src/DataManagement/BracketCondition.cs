#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// A condition that is wrapped in brackets.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BracketCondition : Condition
    {
    }
}
