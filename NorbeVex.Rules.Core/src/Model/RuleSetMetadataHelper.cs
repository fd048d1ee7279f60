using System;

namespace NorbeVex.Rules.Core.Model
{
    /// <summary>
    /// Metadata which is used to generally create rules.
    /// </summary>
    public static class RuleSetMetadataHelper
    {
        #region Public Static Methods

        /// <summary>
        /// Get the rule name of the Preprocessor rule.
        /// </summary>
        /// <param name="entityIdentifier">Indentifier for which the rule to be created.</param>
        /// <returns>The rule name.</returns>
        public static string GetPreProcessorRuleName(string entityIdentifier)
        {
            // Null, empty and whitespace-only identifiers all yield null. A non-blank identifier
            // is used untrimmed, so " Order" keeps its leading space.
            if (!String.IsNullOrWhiteSpace(entityIdentifier))
            {
                return entityIdentifier + " Pre-processor Rule";
            }

            // Callers get null rather than an empty string when no name can be built.
            return null;
        }

        /// <summary>
        /// Get the rule name of the Validation rule for the given identifier.
        /// </summary>
        /// <param name="entityIdentifier">Indentifier for which the rule to be created.</param>
        /// <returns>The rule name.</returns>
        public static string GetValidationRuleName(string entityIdentifier)
        {
            if (!String.IsNullOrWhiteSpace(entityIdentifier))
            {
                return entityIdentifier + " Validation Rule";
            }

            return null;
        }

        /// <summary>
        /// Get the rule code of the Validation Ruleset.
        /// </summary>
        /// <param name="entityIdentifier">Indentifier for which the rule to be created.</param>
        /// <returns>The rule code.</returns>
        public static string GetValidationRuleCode(string entityIdentifier)
        {
            if (!String.IsNullOrWhiteSpace(entityIdentifier))
            {
                // For "Order" this gives "Order_ValidationRule".
                return entityIdentifier + "_ValidationRule";
            }

            return null;
        }

        /// <summary>
        /// Get the rule code of the Preprocessor Ruleset.
        /// </summary>
        /// <param name="entityIdentifier">Indentifier for which the rule to be created.</param>
        /// <returns>The rule code.</returns>
        public static string GetPreProcessorRuleCode(string entityIdentifier)
        {
            if (!String.IsNullOrWhiteSpace(entityIdentifier))
            {
                // The code spells "Preprocessor" without the hyphen used in the display name, so
                // "Order" gives "Order_PreprocessorRule". Lookups by code must match this exact
                // text.
                return entityIdentifier + "_PreprocessorRule";
            }

            return null;
        }

        #endregion Public Static Methods
    }
}
