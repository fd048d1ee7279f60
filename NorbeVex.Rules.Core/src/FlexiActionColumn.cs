/*
 * Action column whose cells may take several value types. On Initialise it reads the type names
 * from DefaultCellTypeName, treated as a StringSet, and loads them into DefaultCellTypes.
 */
using NorbeVex.Rules.Utils;
using System;
namespace NorbeVex.Rules.Core
{
    public class FlexiActionColumn : ActionColumn
    {
        public System.Collections.Generic.List<string> DefaultCellTypeNames = new System.Collections.Generic.List<string>();
        public TypeList DefaultCellTypes = new TypeList();

        /// <summary>
        /// The types are cleared before reloading, so calling this again does not add duplicates.
        /// </summary>
        public override void Initialise()
        {
            base.Initialise();
            this.ClearCellTypes();
            this.DefaultCellTypeNames.Clear();
            foreach (string typename in (StringSet)this.DefaultCellTypeName)
            {
                this.DefaultCellTypeNames.Add(typename);
            }

            foreach (string typeName in DefaultCellTypeNames)
            {
                if (typeName != null && typeName.Length > 0)
                {
                    // Type.GetType returns null for a name it cannot resolve, and that null is
                    // still added to the list.
                    DefaultCellTypes.Add(Type.GetType(typeName));
                }
            }
        }

        public override void ClearCellTypes()
        {
            DefaultCellTypes.Clear();
        }

        /// <summary>
        /// Only the type names are copied; the clone's DefaultCellTypes stays empty until
        /// Initialise rebuilds it.
        /// </summary>
        public override SingleColumnBase Clone()
        {
            FlexiActionColumn col = new FlexiActionColumn();
            this.CopyDetailsTo(col);
            foreach (string name in DefaultCellTypeNames)
            {
                col.DefaultCellTypeNames.Add(name);
            }
            return col;
        }
    }
}
