/*
 * Reads the display and behaviour settings shared by single decision-table columns, after the base
 * constructor has read the common identity fields. Missing flags get defaults: visible, required,
 * editable and with no operator shown. Missing text values stay empty, Operator stays null and a
 * missing width stays 0. A value that is present but cannot be converted is not caught here, so
 * the conversion exception leaves the constructor.
 */
using NorbeVex.Rules.Utils;
using System;


namespace NorbeVex.Rules.Execution
{
    public abstract class SingleColumnConfigBase : DTColumnConfigBase
    {
        public double ColumnWidth;
        public string VariableName = string.Empty;
        public bool IsVisible;
        public bool IsRequired;
        public bool IsReadOnly;
        public bool ShowOperator;
        public string DisplayVariable = string.Empty;
        public string Operator;
        public string DefaultCellTypeName = string.Empty;
        public string DefaultRowValue = string.Empty;

        public SingleColumnConfigBase(IHierarchicalData node)
            : base(node)
        {
            if (node["ColumnWidth"].IsValid())
            {
                this.ColumnWidth = Convert.ToDouble(node["ColumnWidth"]);
            }

            if (node["IsVisible"].IsValid())
            {
                // Convert.ToBoolean accepts only 'true' or 'false' in any case, with surrounding
                // spaces; a value such as '1' or 'yes' throws FormatException.
                IsVisible = Convert.ToBoolean(node["IsVisible"]);
            }
            else
            {
                IsVisible = true;
            }

            if (node["IsRequired"].IsValid())
            {
                IsRequired = Convert.ToBoolean(node["IsRequired"]);
                // Only an explicit false draws a warning, because a missing value defaults to
                // required.
                if (!IsRequired)
                {
                    RuleAudit.GlobalLog.Warning("[{0}]: IsRequired Value is false in the column '{1}'", ColumnCode, node.Name);
                }
            }
            else
            {
                IsRequired = true;
            }

            if (node["IsReadOnly"].IsValid())
            {
                IsReadOnly = Convert.ToBoolean(node["IsReadOnly"]);
            }
            else
            {
                IsReadOnly = false;
            }

            if (node["ShowOperator"].IsValid())
            {
                ShowOperator = Convert.ToBoolean(node["ShowOperator"]);
            }
            else
            {
                ShowOperator = false;
            }

            if (node["Operator"].IsValid())
            {
                Operator = node["Operator"];
            }

            if (node["VariableName"].IsValid())
            {
                VariableName = node["VariableName"];
            }
            else
            {
                RuleAudit.GlobalLog.Warning("[{0}]: VariableName is empty in the column '{1}'", ColumnCode, node.Name);
            }

            if (node["DisplayVariable"].IsValid())
            {
                DisplayVariable = node["DisplayVariable"];
            }

            if (node["DefaultCellTypeName"].IsValid())
            {
                // A short name gets the NorbeVex.Rules.Core prefix, as with 'TextCell'.
                // FlexiActionColumnConfig later replaces this value with a per-entry version.
                DefaultCellTypeName = GetQualifiedClassname(node["DefaultCellTypeName"]);
            }

            if (node["DefaultRowValue"].IsValid())
            {
                DefaultRowValue = node["DefaultRowValue"];
            }
        }

    }
}
