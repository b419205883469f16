/*
 * Parses one XML event string into a flat set of method-trace fields and a name-keyed set of
 * parameters. The constructor loads the document and takes the root's first grandchild as the
 * event element. That element's name picks one of three attribute readers, which store text into
 * the fields. Numeric fields are read as strings first and converted afterwards, and each failed
 * conversion silently leaves zero. When the root has more than one child, each child of its last
 * child becomes an ESParameter.
 */
namespace Agilent.TMFramework.InstrumentIO.Tracing
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    internal class ESMessage
    {
        /////////////////////////////////////////
        //////  Error Source and Attributes
        /////////////////////////////////////////
        private string m_typeName = string.Empty;
        private string m_errorDescription = string.Empty;
        private string m_errorSource = string.Empty;
        private int m_errorHelpContext = 0;
        /// <summary>
        /// The m_str fields hold attribute text exactly as read. The constructor converts each one
        /// into its typed partner only after all attributes are in, so a missing or unparsable
        /// value leaves the typed field at 0.
        /// </summary>
        private string m_strErrorHelpContext = string.Empty;
        private string m_errorHelpFile = string.Empty;

        public string TypeName { get { return m_typeName; } }
        public string ErrorDescription { get { return m_errorDescription; } }
        public string ErrorSource { get { return m_errorSource; } }
        public int ErrorHelpContext { get { return m_errorHelpContext; } }
        public string ErrorHelpFile { get { return m_errorHelpFile; } }

        /////////////////////////////////////////
        //////  Common Method Attributes
        /////////////////////////////////////////
        private string m_methodName = string.Empty;
        public string MethodName { get { return m_methodName; } }

        private string m_strTimeStamp = string.Empty;
        /// <summary>
        /// Each read parses the stored attribute text again into a new MessageTimeStamp. The raw
        /// text is kept so that timestamps can be matched as strings as well as compared as times.
        /// </summary>
        public MessageTimeStamp TimeStamp { get { return new MessageTimeStamp(m_strTimeStamp); } }

        private double m_elapsedNS = 0;
        private string m_strElapsedNS = string.Empty;
        public double ElapsedNS { get { return m_elapsedNS; } }

        private string m_appName = string.Empty;
        public string AppName { get { return m_appName; } }

        private uint m_processID = 0;
        private string m_strProcessID = string.Empty;
        public uint ProcessID { get { return m_processID; } }

        private uint m_threadID = 0;
        private string m_strThreadID = string.Empty;
        public uint ThreadID { get { return m_threadID; } }

        private int m_hResult = 0;
        private string m_strHResult = string.Empty;
        public int HRESULT { get { return m_hResult; } }

        private string m_address = string.Empty;
        public string Address { get { return m_address; } }

        private byte m_paramCount = 0;
        private string m_strParamCount = string.Empty;
        public byte ParamCount { get { return m_paramCount; } }

        private string m_eventSource = string.Empty;
        public string EventSource { get { return m_eventSource; } }

        /// <summary>
        /// Keyed by parameter name, so enumeration runs in name order rather than document order.
        /// Adding a second parameter with the same name throws ArgumentException from
        /// SortedDictionary.Add.
        /// </summary>
        private SortedDictionary<string, ESParameter> m_parameters = new SortedDictionary<string, ESParameter>();
        public SortedDictionary<string, ESParameter> Parameters { get { return m_parameters; } }

        public ESMessage(string esEvent)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // LoadXml throws XmlException on malformed input, so no ESMessage is created from it.
            xmlDoc.LoadXml(esEvent);
            XmlNode xmlEventType;
            XmlNodeList xmlParamList;

            XmlElement eventElement = xmlDoc.DocumentElement;
            XmlNodeList xmlEventData = eventElement.ChildNodes;

            // The event element is the first child of the root's first child. Its element name,
            // such as Method_Enter, is the event type that selects the attribute reader below.
            xmlEventType = eventElement.FirstChild.FirstChild;
            m_typeName = xmlEventType.Name;
            // With a single child, LastChild is the same node as FirstChild. This check stops the
            // event wrapper from being read as a parameter list.
            if (xmlEventData.Count > 1)
            {
                xmlParamList = eventElement.LastChild.ChildNodes;
            }
            else
            {
                xmlParamList = null;
            }
            XmlAttributeCollection xmlAttribs = xmlEventType.Attributes;
            // Type names are matched case-sensitively. An unknown type reads no attributes, so
            // every field keeps its default and only the parameters are filled.
            switch (m_typeName)
            {
                case "Method_Enter":
                    GetMethodEnterAttributes(xmlAttribs);
                    break;
                case "Method_Exit":
                    GetMethodExitAttributes(xmlAttribs);
                    break;
                case "Method_Error":
                    GetMethodErrorAttributes(xmlAttribs);
                    break;
                default:
                    break;
            }
            // Each conversion runs on its own so that one bad value does not block the others.
            // int.Parse with its default style takes decimal text only, so a hex string such as
            // 0x10 leaves 0. A paramcount of "300" overflows byte and also leaves 0.
            try { m_errorHelpContext = int.Parse(m_strErrorHelpContext); }
            catch { }
            try { m_paramCount = byte.Parse(m_strParamCount); }
            catch { }
            try { m_processID = UInt32.Parse(m_strProcessID); }
            catch { }
            try { m_threadID = UInt32.Parse(m_strThreadID); }
            catch { }
            // double.Parse uses the current culture, so the decimal separator in the elapsed value
            // must match that culture; otherwise the value stays 0.
            try { m_elapsedNS = double.Parse(m_strElapsedNS); }
            catch { }
            try { m_hResult = int.Parse(m_strHResult); }
            catch { }

            if (xmlParamList != null)
            {
                // Retrieve parameters
                if (xmlParamList.Count > 0)
                {
                    foreach (XmlNode xmlParamData in xmlParamList)
                    {
                        ESParameter tempParameter = new ESParameter(xmlParamData);
                        m_parameters.Add(tempParameter.Name, tempParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Attribute names are lowercased, so matching is case-insensitive. Each continue moves on
        /// to the next attribute, and unknown names are ignored. Enter events read neither elapsed
        /// time nor hresult, so those stay 0.
        /// </summary>
        private void GetMethodEnterAttributes(XmlAttributeCollection xmlMethodAttributes)
        {
            foreach (XmlAttribute xmlAttrib in xmlMethodAttributes)
            {
                switch (xmlAttrib.Name.ToLower())
                {
                    case "methodname":
                        m_methodName = xmlAttrib.Value;
                        continue;
                    case "timestamp":
                        m_strTimeStamp = xmlAttrib.Value;
                        continue;
                    case "appname":
                        m_appName = xmlAttrib.Value;
                        continue;
                    case "processid":
                        m_strProcessID = xmlAttrib.Value;
                        continue;
                    case "threadid":
                        m_strThreadID = xmlAttrib.Value;
                        continue;
                    case "address":
                        m_address = xmlAttrib.Value;
                        continue;
                    case "paramcount":
                        m_strParamCount = xmlAttrib.Value;
                        continue;
                    case "source":
                        m_eventSource = xmlAttrib.Value;
                        continue;
                }
            }
        }
        private void GetMethodExitAttributes(XmlAttributeCollection xmlMethodAttributes)
        {
            foreach (XmlAttribute xmlAttrib in xmlMethodAttributes)
            {
                switch (xmlAttrib.Name.ToLower())
                {
                    case "methodname":
                        m_methodName = xmlAttrib.Value;
                        continue;
                    case "timestamp":
                        m_strTimeStamp = xmlAttrib.Value;
                        continue;
                    // Both spellings feed the same field. If both attributes are present, the
                    // later one in document order wins.
                    case "elapsedtime":
                    case "elapsedns":
                        m_strElapsedNS = xmlAttrib.Value;
                        continue;
                    case "appname":
                        m_appName = xmlAttrib.Value;
                        continue;
                    case "processid":
                        m_strProcessID = xmlAttrib.Value;
                        continue;
                    case "threadid":
                        m_strThreadID = xmlAttrib.Value;
                        continue;
                    case "hresult":
                        m_strHResult = xmlAttrib.Value;
                        continue;
                    case "address":
                        m_address = xmlAttrib.Value;
                        continue;
                    case "paramcount":
                        m_strParamCount = xmlAttrib.Value;
                        continue;
                    case "source":
                        m_eventSource = xmlAttrib.Value;
                        continue;
                }
            }
        }

        /// <summary>
        /// Reads the same fields as the exit reader, plus the error description, error source, help
        /// context and help file. Here "source" fills the event source, while "errorsource" is kept
        /// separately.
        /// </summary>
        private void GetMethodErrorAttributes(XmlAttributeCollection xmlMethodAttributes)
        {
            foreach (XmlAttribute xmlAttrib in xmlMethodAttributes)
            {
                switch (xmlAttrib.Name.ToLower())
                {
                    case "description":
                        m_errorDescription = xmlAttrib.Value;
                        continue;
                    case "source":
                        m_eventSource = xmlAttrib.Value;
                        continue;
                    case "errorsource":
                        m_errorSource = xmlAttrib.Value;
                        continue;
                    case "helpcontext":
                        m_strErrorHelpContext = xmlAttrib.Value;
                        continue;
                    case "helpfile":
                        m_errorHelpFile = xmlAttrib.Value;
                        continue;
                    case "methodname":
                        m_methodName = xmlAttrib.Value;
                        continue;
                    case "timestamp":
                        m_strTimeStamp = xmlAttrib.Value;
                        continue;
                    case "elapsedtime":
                    case "elapsedns":
                        m_strElapsedNS = xmlAttrib.Value;
                        continue;
                    case "appname":
                        m_appName = xmlAttrib.Value;
                        continue;
                    case "processid":
                        m_strProcessID = xmlAttrib.Value;
                        continue;
                    case "threadid":
                        m_strThreadID = xmlAttrib.Value;
                        continue;
                    case "hresult":
                        m_strHResult = xmlAttrib.Value;
                        continue;
                    case "address":
                        m_address = xmlAttrib.Value;
                        continue;
                    case "paramcount":
                        m_strParamCount = xmlAttrib.Value;
                        continue;
                }
            }
        }
    }
}
