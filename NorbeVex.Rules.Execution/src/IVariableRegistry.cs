using System;

namespace NorbeVex.Rules.Execution
{
    using NorbeVex.Rules.Utils;
    using NorbeVex.Rules.Core;

    /// <summary>
    /// Defines the interface for variable system
    /// </summary>
    public interface IVariableRegistry : IRegistry<RuleVariableInfo, RuleVariableInfo>
    {
        /// <summary>
        /// Register a boolean variable
        /// </summary>
        /// <param name="name">Name of the variable</param>
        /// <param name="source"></param>
        /// <param name="RequiresDynamicUpdation"></param>
        /// <param name="activity"></param>
        void RegisterBool(string name, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false);

        /// <summary>
        /// Register a integer variable
        /// </summary>
        /// <param name="name">Name of the variable</param>
        /// <param name="source"></param>
        /// <param name="RequiresDynamicUpdation"></param>
        /// <param name="activity"></param>
        void RegisterInt(string name, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false);

        /// <summary>
        /// Register a double variable
        /// </summary>
        /// <param name="name">Name of the variable</param>
        /// <param name="source"></param>
        /// <param name="RequiresDynamicUpdation"></param>
        /// <param name="activity"></param>
        void RegisterDouble(string name, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false);

        /// <summary>
        /// Register a date variable
        /// </summary>
        /// <param name="name">Name of the variable</param>
        /// <param name="source"></param>
        /// <param name="RequiresDynamicUpdation"></param>
        /// <param name="activity"></param>
        void RegisterDate(string name, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false);

        /// <summary>
        /// Register a string variable
        /// </summary>
        /// <param name="name">Name of the variable</param>
        /// <param name="source"></param>
        /// <param name="RequiresDynamicUpdation"></param>
        /// <param name="activity"></param>
        void RegisterString(string name, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false);

        /// <summary>
        /// Register a expression variable.
        /// </summary>
        /// <param name="name">Expression name</param>
        /// <param name="Values">Expression data</param>
        /// <param name="source"></param>
        /// <param name="RequiresDynamicUpdation"></param>
        /// <param name="activity"></param>
        void RegisterExpressionList(string name, ExpressionList Values, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false);

        /// <summary>
        /// Register a LookupList variable.
        /// </summary>
        /// <param name="name">Lookup Name</param>
        /// <param name="Values">Lookup Data</param>
        /// <param name="source"></param>
        /// <param name="RequiresDynamicUpdation"></param>
        /// <param name="activity"></param>
        void RegisterLookup(string name, LookupList Values, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false);

        /// <summary>
        /// Registers a bool data list.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Keys">The keys.</param>
        /// <param name="source">The source.</param>
        /// <param name="RequiresDynamicUpdation">if set to <c>true</c> [requires dynamic updation].</param>
        /// <param name="activity">The activity</param>
        void RegisterBoolDataList(string name, LookupList Keys, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false);

        /// <summary>
        /// Registers a string data list.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Values">The values.</param>
        /// <param name="source">The source.</param>
        /// <param name="RequiresDynamicUpdation">if set to <c>true</c> [requires dynamic updation].</param>
        /// <param name="activity">The activity</param>
        void RegisterStringDataList(string name, LookupList Values, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false);

        /// <summary>
        /// Registers the int dictionary.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Keys">The keys.</param>
        /// <param name="source">The source.</param>
        /// <param name="RequiresDynamicUpdation">if set to <c>true</c> [requires dynamic updation].</param>
        /// <param name="activity">The activity</param>
        void RegisterIntDictionary(string name, LookupList Keys, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false);

        /// <summary>
        /// Registers the decimal dictionary.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Keys">The keys.</param>
        /// <param name="source">The source.</param>
        /// <param name="RequiresDynamicUpdation">if set to <c>true</c> [requires dynamic updation].</param>
        /// <param name="activity">The activity</param>
        void RegisterDecimalDictionary(string name, LookupList Keys, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false);

        /// <summary>
        /// Registers the string dictionary.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="Keys">The keys.</param>
        /// <param name="source">The source.</param>
        /// <param name="RequiresDynamicUpdation">if set to <c>true</c> [requires dynamic updation].</param>
        /// <param name="activity">The activity</param>
        void RegisterStringDictionary(string name, LookupList Keys, string source, IRuleActivity activity, bool RequiresDynamicUpdation = false);

        /// <summary>
        /// Registers variables defined as properties of given type
        /// </summary>
        /// <param name="type">The type</param>
        /// <param name="source">Registration source</param>
        /// <param name="activity">RegistrationActivity</param>
        void RegisterType(Type type, string source, IRuleActivity activity);

        /// <summary>
        /// Registers an input xml as the variable.
        /// </summary>
        /// <param name="inputXml">The input XML.</param>
        /// <param name="source">The source.</param>
        /// <param name="activity">The activity</param>
        void RegisterXml(string inputXml, string source, IRuleActivity activity);

        /// <summary>
        /// Converts this instance to a variable list.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        RuleVariableList ToList(ScreenContext context);

        /// <summary>
        /// Gets the <see cref="NorbeVex.Rules.Core.IRuleVariable"/> with the specified variable name.
        /// </summary>
        /// <value></value>
        IRuleVariable this[string variableName] { get; }

        /// <summary>
        /// Determines whether [has variable] [the specified variable name].
        /// </summary>
        /// <param name="variableName">Name of the variable.</param>
        /// <param name="source">The source.</param>
        /// <param name="variableType">Type of the variable.</param>
        /// <param name="activity"></param>
        /// <returns>
        ///   <c>true</c> if [has variable] [the specified variable name]; otherwise, <c>false</c>.
        /// </returns>
        bool HasVariable(string variableName, string source, VariableType variableType, IRuleActivity activity);

        /// <summary>
        /// Gets or sets the var context registry.
        /// </summary>
        /// <value>The var context registry.</value>
        IVariableContextConfigRegistry VarContextRegistry { get; set; }
    }
}
