/*
 * Marks whether a rule column holds a condition or an action.
 */
using System;
using GalaSoft.MvvmLight;

namespace NorbeVex.BusinessRules.UI.Models
{
    public enum ColumnType
    {
        Condition,
        Action     
    }
}
