/*
 * Describes one global variable entry read from a .NET configuration file, exposing its type,
 * assembly, variable name, scope and data type as typed properties over the element's attribute
 * store. The type, variable name, scope and data type attributes are all marked as keys, so
 * together they identify the element, while the assembly is plain data. The data type is read as
 * text and turned into the enum on every read.
 */
using NorbeVex.EL.Common.Configuration;
using System.Configuration;

namespace NorbeVex.Library.Configuration
{
    public class GlobalVariable : NamedConfigurationElement
    {
        /// <summary>
        /// Gets or Sets the Type
        /// </summary>
        [ConfigurationProperty("type", IsKey = true)]
        public string Type
        {
            get
            {
                return (string)this["type"];
            }
            set
            {
                this["type"] = value;
            }
        }

        /// <summary>
        /// Gets or Sets the Assembly
        /// </summary>
        [ConfigurationProperty("assembly")]
        public string Assembly
        {
            get
            {
                return (string)this["assembly"];
            }
            set
            {
                this["assembly"] = value;
            }
        }

        /// <summary>
        /// Gets or Sets VariableName
        /// </summary>
        [ConfigurationProperty("variablename", IsKey = true)]
        public string VariableName
        {
            get
            {
                return (string)this["variablename"];
            }
            set
            {
                this["variablename"] = value;
            }
        }

        /// <summary>
        /// Gets or sets VariableScope
        /// </summary>
        [ConfigurationProperty("scope", IsKey = true)]
        public string VariableScope
        {
            get
            {
                return (string)this["scope"];
            }
            set
            {
                this["scope"] = value;
            }
        }

        /// <summary>
        /// Gets or Sets Datatype
        /// </summary>
        [ConfigurationProperty("datatype", IsKey=true , DefaultValue = "String")]
        public GlobalVariableDataTypes DataType
        {
            get
            {
                // A missing or blank attribute falls back to String, matching the declared
                // default.
                if (this["datatype"] == null || string.IsNullOrEmpty(this["datatype"].ToString()))
                    return GlobalVariableDataTypes.String;
      

                // The stored text must name a GlobalVariableDataTypes member or give its number;
                // Enum.Parse is case-sensitive here and throws ArgumentException otherwise.
                return (GlobalVariableDataTypes)System.Enum.Parse(
                                    typeof(GlobalVariableDataTypes), this["datatype"].ToString());
            }
            set
            {
                // The enum value is stored as is; the getter's ToString then yields its member
                // name, which parses back to the same value.
                this["datatype"] = value;
            }
        }
    }
}
