using System.IO;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Text;
using System.Xml;

namespace NorbeVex.Library.Utilities
{
    /// <summary>
    /// Utility to transform xml to any format
    /// </summary>
    public static class XmlTransformer
    {
        /// <summary>
        /// Method which converts the xml string into any format using the xslt string
        /// </summary>
        /// <param name="xmlString">Xml string</param>
        /// <param name="xslString">Xslt string</param>
        /// <returns>Converted format</returns>
        public static string Transform(string xmlString, string xslString)
        {
            using (MemoryStream xslStream = new MemoryStream(Encoding.UTF8.GetBytes(xslString)))
            {
                // Compile the XSLT file
                XslCompiledTransform xslTransformer = new XslCompiledTransform();
                // The stylesheet is compiled on every call; a malformed xslString throws here,
                // before the XML is parsed.
                xslTransformer.Load(XmlReader.Create(xslStream));

                // Load the XML document to transform
                using (MemoryStream xmlStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlString)))
                {
                    // XPathDocument is a read-only store suited to XSLT input.
                    XPathDocument xPathDoc = new XPathDocument(XmlReader.Create(xmlStream));

                    // Create a stream writer to hold the transformation results
                    using (MemoryStream outputStream = new MemoryStream())
                    {
                        // Writing through an XmlWriter means the stylesheet's xsl:output settings
                        // are not applied; bytes are written as ASCII and read back as UTF-8,
                        // which agree for ASCII text.
                        using (XmlTextWriter writer = new XmlTextWriter(outputStream, Encoding.ASCII))
                        {
                            // Transform the data
                            xslTransformer.Transform(xPathDoc, null, writer);

                            // Write out the results
                            return Encoding.UTF8.GetString(outputStream.ToArray());
                        }
                    }
                }
            }
        }
    }
}
