#region Using Directives

#endregion

namespace NorbeVex.ChartBuilder.ServiceContracts.Constants
{
    /// <summary>
    /// This class contains the Public Read Only properties for Chart Sections
    /// </summary>
    public static class ChartSectionConstants
    {
        /// <summary>
        /// Properties of Chart
        /// </summary>
        public static string Chart
        {
            get
            {
                // Section identifiers. Chart, Legend and Title share the tail
                // "-540F-E111-B266-B8AC6F2D3722" while the others do not, so compare whole values,
                // never the tail.
                return "5EFD8340-540F-E111-B266-B8AC6F2D3722";
            }
        }

        /// <summary>
        /// Properties of Series 
        /// </summary>
        public static string Series
        {
            get
            {
                return "E42BE94A-01CD-4E1A-95FB-20C2802C9305";
            }
        }

        /// <summary>
        /// Properties of ChartArea 
        /// </summary>
        public static string ChartArea
        {
            get
            {
                return "8CC533A9-A8D4-4BDE-9BF1-00A639D3A0ED";
            }
        }

        /// <summary>
        /// Properties of AxisY 
        /// </summary>
        public static string AxisY
        {
            get
            {
                // AxisY and AxisYMajorGrid are separate sections with their own identifiers, as
                // are AxisX and AxisXMajorGrid, so a key under one differs from a key under the
                // other.
                return "FE573B47-A693-4D54-B6CA-350E5DF50949";
            }
        }

        /// <summary>
        /// Properties of AxisYMajorGrid 
        /// </summary>
        public static string AxisYMajorGrid
        {
            get
            {
                return "28234310-D79A-45C6-92A5-69426734B4FE";
            }
        }

        /// <summary>
        /// Properties of AxisX 
        /// </summary>
        public static string AxisX
        {
            get
            {
                // Not the same value as ChartAxesConstants.XAxis (C367317E…); one identifies a
                // section, the other an axis.
                return "26FEA14E-18AD-464B-B3C8-4598E2529549";
            }
        }

        /// <summary>
        /// Properties of AxisXMajorGrid 
        /// </summary>
        public static string AxisXMajorGrid
        {
            get
            {
                return "D9268BF1-5DA2-4320-8312-2B344F10E184";
            }
        }

        /// <summary>
        /// Properties of Area3DStyle 
        /// </summary>
        public static string Area3DStyle
        {
            get
            {
                return "E089BC3E-2E3C-4E8B-B0FF-BBE40360F595";
            }
        }

        /// <summary>
        /// Properties of Chart Area Legend 
        /// </summary>
        public static string Legend
        {
            get
            {
                // Legend (44588836…) and Title (43588836…) differ only in the second digit; a
                // one-character slip in either makes them equal.
                return "44588836-540F-E111-B266-B8AC6F2D3722";
            }
        }

        /// <summary>
        /// Properties of Chart Area Title
        /// </summary>
        public static string Title
        {
            get
            {
                return "43588836-540F-E111-B266-B8AC6F2D3722";
            }
        }

        /// <summary>
        /// Gets the border skin.
        /// </summary>
        /// <value>The border skin.</value>
        public static string BorderSkin
        {
            get
            {
                return "FE4D0702-4690-4548-A93E-5399606B3CB6";
            }
        }
    }
}
