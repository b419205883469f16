/*
 * Builds one parameter description from an XML element. Its attributes give the name, the type and
 * the in, out and return-value flags, and its child elements give the values. Flag text is parsed
 * only after all attributes are read, and it falls back to false. Each child's value attribute
 * fills the next slot of Values, while a binhexvalue attribute sets the single BinHexValue.
 */
namespace Agilent.TMFramework.InstrumentIO.Tracing
{
    using System;
    using System.Xml;

    internal class ESParameter
    {
        private string m_name = string.Empty;
        private string m_type = string.Empty;
        /// <summary>
        /// Sized to the number of child nodes. Slots for children that carry no value attribute
        /// stay null.
        /// </summary>
        private string[] m_values;
        private string m_strIsInParameter = string.Empty;
        private string m_strIsOutParameter = string.Empty;
        private string m_strIsRetval = string.Empty;
        private bool m_isInParameter = false;
        private bool m_isOutParameter = false;
        private bool m_isRetval = false;
        private string m_binHexValue = string.Empty;


        internal string Name
        {
            get
            {
                return m_name;
            }
        }
        internal string Type
        {
            get
            {
                return m_type;
            }
        }
        internal bool IsInParameter
        {
            get
            {
                return m_isInParameter;
            }
        }
        internal bool IsOutParameter
        {
            get
            {
                return m_isOutParameter;
            }
        }
        internal bool IsRetval
        {
            get
            {
                return m_isRetval;
            }
        }
        internal string BinHexValue
        {
            get 
            { 
                return m_binHexValue; 
            }
        }
        internal string[] Values
        {
            get
            {
                return m_values;
            }
        }

        internal ESParameter(XmlNode xmlParamData)
        {
            XmlNodeList xmlParams = xmlParamData.ChildNodes;
            XmlAttributeCollection xmlAttribs = xmlParamData.Attributes;

            foreach (XmlAttribute xmlAttrib in xmlAttribs)
            {
                // Names are lowercased, so matching is case-insensitive, and unknown attributes
                // are skipped.
                switch (xmlAttrib.Name.ToLower())
                {
                    case "name":
                        m_name = xmlAttrib.Value;
                        break;
                    case "paramtype":
                        m_type = xmlAttrib.Value;
                        break;
                    case "inparam":
                        m_strIsInParameter = xmlAttrib.Value;
                        break;
                    case "outparam":
                        m_strIsOutParameter = xmlAttrib.Value;
                        break;
                    case "retval":
                        m_strIsRetval = xmlAttrib.Value;
                        break;
                    default:
                        break;
                }
            }
            // bool.Parse accepts "true" or "false" in any case, with surrounding whitespace. Text
            // such as "1", or a missing attribute, makes it throw, and the flag stays false.
            try { m_isInParameter = bool.Parse(m_strIsInParameter); }
            catch { }
            try { m_isOutParameter = bool.Parse(m_strIsOutParameter); }
            catch { }
            try { m_isRetval = bool.Parse(m_strIsRetval); }
            catch { }

            if (xmlParams != null)
            {
                GetParameterValue(xmlParams);
            }
        }

        /// <summary>
        /// The foreach casts every child to XmlElement, so a text or comment child throws
        /// InvalidCastException. valueCount advances only on a value attribute, which packs values
        /// at the front and leaves trailing nulls. For example, with three children where the
        /// second has only binhexvalue, the result is ["a","c",null].
        /// </summary>
        private void GetParameterValue(XmlNodeList valueNodes)
        {
            if (valueNodes.Count > 0)
            {
                m_values = new string[valueNodes.Count];

                int valueCount = 0;
                foreach (XmlElement valueNode in valueNodes)
                {
                    XmlAttributeCollection xmlAttribs = valueNode.Attributes;
                    foreach (XmlAttribute xmlAttrib in xmlAttribs)
                    {
                        switch (xmlAttrib.Name.ToLower())
                        {
                            case "value":
                                {
                                    m_values[valueCount++] = xmlAttrib.Value;
                                    continue;
                                }
                            case "binhexvalue":
                                {
                                    // Each binhexvalue overwrites the previous one, so the last
                                    // child that has one wins.
                                    m_binHexValue = xmlAttrib.Value;
                                    continue;
                                }
                        }
                    }
                }
            }
            else
            {
                // With no children, Values is an empty array rather than null.
                m_values = new string[0];
            }
        }
    }
}
