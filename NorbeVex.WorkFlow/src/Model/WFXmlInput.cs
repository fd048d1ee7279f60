/*
 * Workflow input carried as an XML string, with helpers that look up a node by XPath and convert
 * its text to int, double, decimal, DateTime, bool or string. Every helper goes through one
 * private lookup that reparses XmlInput on each call and returns empty text when nothing is found.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;

namespace NorbeVex.WorkFlow.Model
{    
    [Serializable]
    [DataContract]
    public class WFXmlInput : WorkflowInput
    {
        [DataMember]
        public string XmlInput
        {
            get;
            set;
        } 

		public int ConvertElementToInt(string node)
        {
			string value = GetElemnetValueFromInputXml(node);

			// Missing input, no match and an element with empty text all give 0. Other text goes
			// to Convert, which uses the current culture and throws on bad text.
			if (!string.IsNullOrEmpty(value))
				return Convert.ToInt32(value);

			return 0;
        }

		public string ConvertElementToString(string node)
        {
			return GetElemnetValueFromInputXml(node);
        }

		public double ConvertElementToDouble(string node)
        {
			string value = GetElemnetValueFromInputXml(node);

			if (!string.IsNullOrEmpty(value))
				return Convert.ToDouble(value);

			return 0.0;
        }

		public DateTime ConvertElementToDateTime(string node)
        {
			string value = GetElemnetValueFromInputXml(node);

			if (!string.IsNullOrEmpty(value))
				return Convert.ToDateTime(value);

			return DateTime.MinValue;
        }

		public bool ConvertElementToBoolean(string node)
        {
			string value = GetElemnetValueFromInputXml(node);

			// Convert.ToBoolean accepts 'True' or 'False' in any case; '1' or 'yes' throws
			// FormatException.
			return (!string.IsNullOrEmpty(value) && Convert.ToBoolean(value));
		}

		public decimal ConvertElementToDecimal(string node)
        {
			string value = GetElemnetValueFromInputXml(node);

			if (! string.IsNullOrEmpty(value))
				return Convert.ToDecimal(value);

			return decimal.Zero;
        }

		private string GetElemnetValueFromInputXml(string node)
        {
			string s = string.Empty;

			if (!string.IsNullOrEmpty(XmlInput))
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(XmlInput);

				// node is an XPath expression, and only the first match counts. E.g. with XmlInput
				// '<Order><Qty>5</Qty></Order>', '/Order/Qty' yields '5' and '/Order/Price' yields
				// empty text.
				XmlNodeList nodeList = xmlDoc.SelectNodes(node);

				if (nodeList != null && nodeList.Count > 0)
				{
					s = nodeList[0].InnerText;
				}
			}

			return s;
		}
    }
}
