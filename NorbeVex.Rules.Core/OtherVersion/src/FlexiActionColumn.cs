/*
 * Action column that can take several default cell types. Initialise reads the base
 * DefaultCellTypeName as a StringSet, adds each name to DefaultCellTypeNames, and resolves every
 * non-empty name with Type.GetType into DefaultCellTypes. Clone copies only the names, so a
 * clone's resolved types stay empty until its own Initialise runs.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class FlexiActionColumn : ActionColumn
    {
        public List<string> DefaultCellTypeNames = new List<string>();
        public TypeList DefaultCellTypes = new TypeList();
        
        public override void Initialise()
        {
            base.Initialise();
            ClearCellTypes();

            StringSet list = (StringSet)DefaultCellTypeName;
            foreach (string cellTypeName in list)
                DefaultCellTypeNames.Add(cellTypeName);

            // Type.GetType returns null for a name it cannot resolve, so DefaultCellTypes may hold
            // null entries.
            foreach (string colTypeName in DefaultCellTypeNames)
                if (colTypeName != null && colTypeName.Length > 0)
                    DefaultCellTypes.Add(
                        Type.GetType(colTypeName)
                        );
        }

        /// <summary>
        /// Clears only this class's resolved types and does not call the base method.
        /// </summary>
        public override void ClearCellTypes()
        {
            this.DefaultCellTypes.Clear();
        }

        public override SingleColumnBase Clone()
        {
            FlexiActionColumn col = new FlexiActionColumn();
            this.CopyDetailsTo(col);
            foreach (string s in this.DefaultCellTypeNames)
                col.DefaultCellTypeNames.Add(s);
            return col;
        }
    }
    public class TypeList : List<Type>
    {

    }
}
