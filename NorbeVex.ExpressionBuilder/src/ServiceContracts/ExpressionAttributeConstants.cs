/*
 * Shared attribute names, so every reader and writer uses one spelling. Each read-only property
 * returns a string equal to its own name.
 */
using System;
using NorbeVex.ExpressionBuilder.Functions;

namespace NorbeVex.ExpressionBuilder.ServiceContracts
{
    public static class ExpressionAttributeConstants
    {
        public static string Name
        {
            get { return "Name"; }
        }

        public static string Ordinal
        {
            get { return "Ordinal"; }
        }

        public static string Type
        {
            get { return "Type"; }
        }

        public static string TranslatedContent
        {
            get { return "TranslatedContent"; }
        }

        /// <summary>
        /// FunctionId and Id are separate keys. Changing either string changes every place that
        /// reads or writes it, so stored data written with the old spelling would no longer match.
        /// </summary>
        public static string FunctionId
        {
            get { return "FunctionId"; }
        }

        public static string Id
        {
            get { return "Id"; }
        }

        public static string Format
        {
            get { return "Format"; }
        }

        public static string Value
        {
            get { return "Value"; }
        }

        public static string IsFreeFlowExpression
        {
            get { return "IsFreeFlowExpression"; }
        }
    }
}
