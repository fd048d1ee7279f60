/*
 * Defines an attribute that tags code with a settable feature name.
 */
using System;

namespace NorbeVex.View
{
    public class FeatureAttribute : System.Attribute
    {
        public string Name {  get; set; }
    }
}
