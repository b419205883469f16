/*
 * Turns one trace event string into a message that can be shown in a list view or written to XML.
 * The constructor parses the string into an ESMessage and builds a table of VisaSiclParameter
 * objects sorted by name, and each parameter is given the message type. An enter message can later
 * take in its matching exit or error message through Merge. After that, ReturnCode, ElapsedTime
 * and the displayed row read from the stored exit message, and the shared parameters carry the
 * exit values. GetListViewItem builds one row, and DumpToXml writes the enter element followed by
 * the exit element when the message is merged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Agilent.TMFramework.InstrumentIO.CommonUI;
using System.Drawing;
using System.Xml;

namespace Agilent.TMFramework.InstrumentIO.Tracing
{
    /// <summary>
    /// One traced call event, either on its own or as an enter event merged with its exit or error
    /// event; callers handle it through IMessage and the extra public members.
    /// </summary>
    class VisaSiclMessage : IMessage
    {
        /// <summary>
        /// Parsed event that every property reads from; nothing in this class replaces it after
        /// construction.
        /// </summary>
        private ESMessage m_esMessage;
        private string m_messageSource;
        /// <summary>
        /// Parameters keyed and sorted by name, so list rows, XML output and the first-buffer
        /// search all follow name order rather than call order; a duplicate name makes the
        /// constructor's Add throw ArgumentException.
        /// </summary>
        private SortedDictionary<string, VisaSiclParameter> m_parameters = new SortedDictionary<string, VisaSiclParameter>();
        /// <summary>
        /// Stays null until Merge succeeds; a non-null value is what IsMerged tests and what
        /// ReturnCode and ElapsedTime read instead of this message.
        /// </summary>
        private VisaSiclMessage m_exitMessage;

        /// <summary>
        /// Parses the event in full and then returns null for any type other than enter, exit or
        /// error, so callers can drop unrecognised events by checking for null.
        /// </summary>
        public static VisaSiclMessage Create(string esEvent)
        {
            VisaSiclMessage result = new VisaSiclMessage(esEvent);

            if (result.Type == MessageType.MethodUnexpected)
            {
                return null;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// m_esMessage must be assigned before the loop, because this.Type is computed from it and
        /// is passed to every parameter as it is built.
        /// </summary>
        public VisaSiclMessage(string esEvent)
        {
            m_esMessage = new ESMessage(esEvent);
            m_messageSource = m_esMessage.EventSource;

            foreach (KeyValuePair<string, ESParameter> pair in m_esMessage.Parameters)
            {
                VisaSiclParameter param = new VisaSiclParameter(pair.Value, this.Type);
                m_parameters.Add(param.Name, param);
            }
        }

        #region Public Properties
        public string MessageSource
        {
            get { return m_esMessage.EventSource; }
        }

        public string MethodName
        {
            get { return m_esMessage.MethodName; }
        }

        /// <summary>
        /// An enter event carries no result, so a merged message reads the exit message's HRESULT.
        /// Sources other than the three names compared below (trimmed, lowercase) return the raw
        /// HRESULT. For those three sources, a negative HRESULT is passed through and any zero or
        /// positive value becomes VI_SUCCESS. For example, -5 comes back as -5, and 5 comes back as
        /// VI_SUCCESS.
        /// </summary>
        public int ReturnCode
        {
            get 
            {
                VisaSiclMessage message = IsMerged ? m_exitMessage : this;

                // Filter Out All The Cases We Don't Want
                string MySource = message.MessageSource.ToLower().Trim();
                bool IsVisaApi = (MySource == "visacom") || (MySource == "agilent visa") || (MySource == "instrument driver ivi-com");
                
                if (!IsVisaApi)
                {
                    // Not a Visa Api, Just Return The HRESULT
                    return message.EventServerMessage.HRESULT;
                }
                else if (message.EventServerMessage.HRESULT < 0)
                {
                    // A Problem, So Return The Error
                    return message.EventServerMessage.HRESULT;
                }

                // Else, return VI_SUCCESS
                return VisaStatusCode.VI_SUCCESS;
            }
        }

        /// <summary>
        /// Maps the raw type name onto MessageType; any other name becomes MethodUnexpected, which
        /// Create rejects.
        /// </summary>
        public MessageType Type
        {
            get
            {
                switch(m_esMessage.TypeName)
                {
                    case "Method_Enter":
                        return MessageType.MethodEnter;
                    case "Method_Exit":
                        return MessageType.MethodExit;
                    case "Method_Error":
                        return MessageType.MethodError;
                    default:
                        return MessageType.MethodUnexpected;
                }
            }
        }

        public bool IsEnter
        {
            get { return m_esMessage.TypeName == "Method_Enter"; }
        }

        public bool IsExit
        {
            // Counts error events as exits as well, so both kinds get HRESULT and ElapsedNS
            // attributes in the XML output.
            get { return (m_esMessage.TypeName == "Method_Exit" || m_esMessage.TypeName == "Method_Error");}
        }

        public bool IsError
        {
            get { return (m_esMessage.TypeName == "Method_Error");}
        }

        public bool IsMerged
        {
            get { return m_exitMessage != null; }
        }
        
        /// <summary>
        /// Always taken from this message, so a merged pair sorts and matches by its enter time.
        /// </summary>
        public MessageTimeStamp TimeStamp
        {
            get { return m_esMessage.TimeStamp; }
        }

        /// <summary>
        /// Builds the detail heading from resource strings: method name, dash separator, process
        /// label and id, semicolon separator, then thread label and id.
        /// </summary>
        public string ApiDetailTitle
        {
            get
            {
                return MethodName + IOMonitorStrings.VisaSiclSeparatorDash +
                    IOMonitorStrings.VisaSiclApiTitleProcID + " " + m_esMessage.ProcessID +
                    IOMonitorStrings.VisaSiclSeparatorSemiColon + IOMonitorStrings.VisaSiclApiTitleThreadID + " " +
                    m_esMessage.ThreadID;
            }
        }

        /// <summary>
        /// Turns nanoseconds into milliseconds by casting ElapsedNS to long and multiplying by
        /// 1e-6. For example, 2500000 ns becomes "2.5", formatted with the current culture. A
        /// merged message uses the exit event's time.
        /// </summary>
        public string ElapsedTime
        {
            get 
            {
                VisaSiclMessage message = IsMerged ? m_exitMessage : this;
                return (((long)message.EventServerMessage.ElapsedNS) * 1e-6).ToString();
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made by callers are seen by this
        /// message.
        /// </summary>
        public SortedDictionary<string, VisaSiclParameter> Parameters
        {
            get { return m_parameters; }
        }

        public ESMessage EventServerMessage
        {
            get { return m_esMessage; }
        }
        #endregion


        #region Public Method
        /// <summary>
        /// Casts the argument, so any other IMessage type throws InvalidCastException; ordering is
        /// left to the timestamp comparison.
        /// </summary>
        public int CompareEventTime(IMessage message)
        {
            VisaSiclMessage m = (VisaSiclMessage)message;
            return TimeStamp.CompareTime(m.TimeStamp);
        }

        /// <summary>
        /// Accepts an exit only when this message is an enter event, the sources match exactly
        /// (case-sensitive) and the timestamps match. On success, each parameter that both messages
        /// share takes in the exit values. Parameters found only in the exit message are not added,
        /// and the exit message is stored for later reads. Returns false and changes nothing when
        /// any check fails.
        /// </summary>
        public bool Merge(IMessage exitMessage)
        {
            VisaSiclMessage message = (VisaSiclMessage)exitMessage;

            if (Type != MessageType.MethodEnter)
            {
                return false;
            }

            if (message.MessageSource != MessageSource)
            {
                return false;
            }

            // When a parsed timestamp exists, SameTime decides whether the exit event belongs to
            // this call.
            if (this.TimeStamp != null)
            {
                if (!this.TimeStamp.SameTime(message.TimeStamp))
                {
                    return false;
                }
            }
            else
            {
                if (this.TimeStamp.InputTimeStampString != message.TimeStamp.InputTimeStampString)
                {
                    return false;
                }
                else if (this.IsMerged)
                {
                    return false;
                }
            }

            // Looks up by Value.Name rather than by the dictionary key, which are the same because
            // the constructor adds each parameter under its own Name.
            foreach (KeyValuePair<string, VisaSiclParameter> pair in message.Parameters)
            {
                if (this.Parameters.ContainsKey(pair.Value.Name))
                {
                    this.Parameters[pair.Value.Name].Merge(pair.Value);
                }
            }

            // From here on IsMerged is true, and ReturnCode, ElapsedTime and the list row read
            // their result fields from this exit message.
            m_exitMessage = message;
            return true;
        }

        /// <summary>
        /// The columns are filled in a fixed order that the list's headers must match: time,
        /// application, address, source label, method, first buffer, return value, elapsed time and
        /// raw timestamp.
        /// </summary>
        public ListViewItem GetListViewItem()
        {
            ListViewItem vi = new ListViewItem();

            vi.Text = this.EventServerMessage.TimeStamp.DateTimeString;

            vi.SubItems.Add(this.EventServerMessage.AppName);
            vi.SubItems.Add(this.EventServerMessage.Address);
			// The checks are lowercase substring tests done in order, so a source that contains
			// both "top" and "sicl" is labelled "SICL"; a source that matches none is shown as it
			// is.
			if (this.MessageSource.ToLower().Contains("top"))
			{
  		        vi.SubItems.Add("SICL");
			}
			else if (this.MessageSource.ToLower().Contains("sicl"))
			{
                vi.SubItems.Add("SICL Detail");
			}
			else if (this.MessageSource.ToLower().Contains("ivi-com"))
			{
				vi.SubItems.Add("IVI-COM");
			}
			else
			{
				// Unknown Event Source
				vi.SubItems.Add(this.MessageSource);
			}
            vi.SubItems.Add(this.MethodName);
            vi.SubItems.Add(this.GetFirstBuffer());

            // A result exists only once the message is merged or is itself an exit or error event;
            // an unmerged enter event gets "--" and a zero elapsed time instead.
            if (this.IsMerged  || (this.Type == MessageType.MethodExit) || (this.Type == MessageType.MethodError))
            {
                vi.SubItems.Add(this.ReturnValueToString());
                vi.SubItems.Add(this.ElapsedTime);
            }
            else
            {
                vi.SubItems.Add("--");
                vi.SubItems.Add(0.ToString("D"));
            }

            vi.SubItems.Add(this.TimeStamp.InputTimeStampString);

            // For an unmerged enter event, ReturnCode reads that event's own HRESULT; any negative
            // code colours the item and each of its subitems red.
            if (this.ReturnCode < 0)
            {
                // Mark As Error
                vi.ForeColor = System.Drawing.Color.Red;
                foreach (ListViewItem.ListViewSubItem si in vi.SubItems)
                {
                    si.ForeColor = System.Drawing.Color.Red;
                }

            }

            return vi;
        }

        /// <summary>
        /// The array is sized from the parameter count and filled in name order, one list item per
        /// parameter.
        /// </summary>
        public ListViewItem[] GetParamEntries()
        {
            ListViewItem[] ret = new ListViewItem[m_parameters.Count];
            int i = 0;
            foreach(KeyValuePair<string,VisaSiclParameter> kvp in this.Parameters)
            {
                ret[i++] = kvp.Value.GetParameterListViewItem();
            }
            return ret;
        }

        /// <summary>
        /// Indexes the dictionary directly, so an unknown name throws KeyNotFoundException; the
        /// flag picks the out or in buffer, and its hex text is split into display rows.
        /// </summary>
        public string[][] GetParamBufferValueList(string name, bool displayOutBuffer)
        {
            return MessageUtilities.BinHexToList(m_parameters[name].GetBinHexValueForDisplay(displayOutBuffer));
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name, unlike the IsBuffer and HasArray
        /// checks, which return false.
        /// </summary>
        public string[] GetArrayParameterValues(string name)
        {
            return this.Parameters[name].GetArrayValues();
        }

        /// <summary>
        /// Sorts a parameter into one of four buffer kinds from its two flags; both flags set gives
        /// InOut, and an unknown name throws rather than returning None.
        /// </summary>
        public MessageHasBuffer GetParamBufferCountMap(string parameterName)
        {
            VisaSiclParameter vsp = m_parameters[parameterName];
            if (vsp.IsBufferIn && vsp.IsBufferOut)
            {
                return MessageHasBuffer.InOut;
            }
            else if (vsp.IsBufferIn)
            {
                return MessageHasBuffer.In;
            }
            else if (vsp.IsBufferOut)
            {
                return MessageHasBuffer.Out;
            }
            else
            {
                return MessageHasBuffer.None;
            }
        }

        public bool IsBufferIn(string parameterName)
        {
            // The ContainsKey guard makes an unknown name read as false instead of throwing.
            return (m_parameters.ContainsKey(parameterName) && m_parameters[parameterName].IsBufferIn);
        }

        public bool IsBufferOut(string parameterName)
        {
            return (m_parameters.ContainsKey(parameterName) && m_parameters[parameterName].IsBufferOut);
        }

        /// <summary>
        /// True when the named parameter is an array in either direction; an unknown name gives
        /// false.
        /// </summary>
        public bool HasArrayParameter(string parameterName)
        {
            if (m_parameters.ContainsKey(parameterName))
            {
                return (m_parameters[parameterName].IsArrayIn || m_parameters[parameterName].IsArrayOut);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Delegates with undoMerge set to false.
        /// </summary>
        public bool DumpToXml(XmlTextWriter writer)
        {
            return this.DumpToXml(writer, false);
        }

        /// <summary>
        /// Writes this message first, then, only if that succeeded and the message is merged,
        /// writes the exit message as a sibling element. A merged pair therefore comes out as two
        /// separate elements, enter before exit.
        /// </summary>
        public bool DumpToXml(XmlTextWriter writer, bool undoMerge)
        {
            bool result = DumpMessageToXml(writer, this);

            if (result)
            {
                if (this.IsMerged)
                {
                    result = DumpMessageToXml(writer, this.m_exitMessage);
                }
            }

            return result;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Any exception from the writer or a parameter is caught and reported as a false result
        /// instead of being thrown.
        /// </summary>
        private bool DumpMessageToXml(XmlTextWriter writer, VisaSiclMessage message)
        {
            bool result = true;
            try
            {
                string tagName = string.Empty;

                // The element name repeats the known type names; any other type is written as
                // Method_Unknown.
                switch(message.m_esMessage.TypeName)
                {
                    case "Method_Enter":
                        tagName = "Method_Enter";
                        break;
                    case "Method_Exit":
                        tagName = "Method_Exit";
                        break;
                    case "Method_Error":
                        tagName = "Method_Error";
                        break;
                    default:
                        tagName = "Method_Unknown";
                        break;
                }

                writer.WriteStartElement(tagName);
                writer.WriteAttributeString("TraceSource", message.MessageSource);
                writer.WriteAttributeString("MethodName", message.m_esMessage.MethodName);
                writer.WriteAttributeString("Timestamp", message.m_esMessage.TimeStamp.InputTimeStampString);
                writer.WriteAttributeString("AppName", message.m_esMessage.AppName);
                writer.WriteAttributeString("ThreadID", message.m_esMessage.ThreadID.ToString());
                writer.WriteAttributeString("ProcessID", message.m_esMessage.ProcessID.ToString());
                writer.WriteAttributeString("Address", message.m_esMessage.Address);
                writer.WriteAttributeString("ParamCount", message.m_esMessage.ParamCount.ToString());
                // HRESULT and ElapsedNS only have meaning once the call has returned, so they are
                // written only for exit and error events.
                if (message.IsExit)
                {
                    writer.WriteAttributeString("HRESULT", message.m_esMessage.HRESULT.ToString());
                    writer.WriteAttributeString("ElapsedNS", message.m_esMessage.ElapsedNS.ToString());
                }

                // Each parameter writes its own child element in name order, inside the open
                // method element.
                foreach (KeyValuePair<string, VisaSiclParameter> pair in message.Parameters)
                {
                    pair.Value.DumpToXml(writer);
                }

                writer.WriteEndElement();
                // Flushes after every element so that output written before a later failure
                // reaches the underlying stream.
                writer.Flush();
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Walks the parameters in name order and, for each one, tries its out buffer before its in
        /// buffer. It returns the first non-empty hex text converted to a string, or an empty
        /// string when no parameter has a buffer.
        /// </summary>
        private string GetFirstBuffer()
        {
            string bufferTxt = string.Empty;

            foreach (KeyValuePair<string, VisaSiclParameter> pair in m_parameters)
            {
                bufferTxt = pair.Value.GetBinHexValueForDisplay(true);
                if (bufferTxt.Length > 0)
                {
                    return MessageUtilities.BinHexToString(bufferTxt);
                }

                bufferTxt = pair.Value.GetBinHexValueForDisplay(false);
                if (bufferTxt.Length > 0)
                {
                    return MessageUtilities.BinHexToString(bufferTxt);
                }
            }

            return "";
        }

        /// <summary>
        /// Chooses a display text for the call result. The first branch requires the source to
        /// equal the VISA source name exactly, which is case-sensitive, unlike ReturnCode's trimmed
        /// lowercase test.
        /// </summary>
        private String ReturnValueToString()
        {
            string s = string.Empty;
            int code = 0;

            if (this.MessageSource == "Agilent VISA")
            {
                // The loop does not stop at a match, so the last parameter in name order that has
                // a return value sets the code. If none has one, code stays 0 and s stays empty,
                // and 0 is then looked up like any other value.
                foreach (KeyValuePair<string, VisaSiclParameter> pair in m_parameters)
                {
                    if (pair.Value.HasReturnValue)
                    {
                        s = pair.Value.GetScalarValueForDisplay(true);
                        try
                        {
                            // A display value that is not an integer makes Convert throw, and that
                            // text is returned as it is instead of a status name.
                            code = Convert.ToInt32(s);
                        }
                        catch
                        {
                            // Failed To Convert, maybe a dotNet value, just leave it up to the parameter
                            return s;
                        }
                    }
                }

                // Maps a known status code to its constant name; each case must be a distinct
                // VisaStatusCode constant, or the switch will not compile.
                switch (code)
                {
                    case VisaStatusCode.VI_SUCCESS:
                        return "VI_SUCCESS";
                    case VisaStatusCode.VI_ERROR_SYSTEM_ERROR:
                        return "VI_ERROR_SYSTEM_ERROR";
                    case VisaStatusCode.VI_ERROR_INV_OBJECT:
                        return "VI_ERROR_INV_OBJECT";
                    case VisaStatusCode.VI_ERROR_RSRC_LOCKED:
                        return "VI_ERROR_RSRC_LOCKED";
                    case VisaStatusCode.VI_ERROR_INV_EXPR:
                        return "VI_ERROR_INV_EXPR";
                    case VisaStatusCode.VI_ERROR_RSRC_NFOUND:
                        return "VI_ERROR_RSRC_NFOUND";
                    case VisaStatusCode.VI_ERROR_INV_RSRC_NAME:
                        return "VI_ERROR_INV_RSRC_NAME";
                    case VisaStatusCode.VI_ERROR_INV_ACC_MODE:
                        return "VI_ERROR_INV_ACC_MODE";
                    case VisaStatusCode.VI_ERROR_TMO:
                        return "VI_ERROR_TMO";
                    case VisaStatusCode.VI_ERROR_CLOSING_FAILED:
                        return "VI_ERROR_CLOSING_FAILED";
                    case VisaStatusCode.VI_ERROR_INV_DEGREE:
                        return "VI_ERROR_INV_DEGREE";
                    case VisaStatusCode.VI_ERROR_INV_JOB_ID:
                        return "VI_ERROR_INV_JOB_ID";
                    case VisaStatusCode.VI_ERROR_NSUP_ATTR:
                        return "VI_ERROR_NSUP_ATTR";
                    case VisaStatusCode.VI_ERROR_NSUP_ATTR_STATE:
                        return "VI_ERROR_NSUP_ATTR_STATE";
                    case VisaStatusCode.VI_ERROR_ATTR_READONLY:
                        return "VI_ERROR_ATTR_READONLY";
                    case VisaStatusCode.VI_ERROR_INV_LOCK_TYPE:
                        return "VI_ERROR_INV_LOCK_TYPE";
                    case VisaStatusCode.VI_ERROR_INV_ACCESS_KEY:
                        return "VI_ERROR_INV_ACCESS_KEY";
                    case VisaStatusCode.VI_ERROR_INV_EVENT:
                        return "VI_ERROR_INV_EVENT";
                    case VisaStatusCode.VI_ERROR_INV_MECH:
                        return "VI_ERROR_INV_MECH";
                    case VisaStatusCode.VI_ERROR_HNDLR_NINSTALLED:
                        return "VI_ERROR_HNDLR_NINSTALLED";
                    case VisaStatusCode.VI_ERROR_INV_HNDLR_REF:
                        return "VI_ERROR_INV_HNDLR_REF";
                    case VisaStatusCode.VI_ERROR_INV_CONTEXT:
                        return "VI_ERROR_INV_CONTEXT";
                    case VisaStatusCode.VI_ERROR_QUEUE_OVERFLOW:
                        return "VI_ERROR_QUEUE_OVERFLOW";
                    case VisaStatusCode.VI_ERROR_NENABLED:
                        return "VI_ERROR_NENABLED";
                    case VisaStatusCode.VI_ERROR_ABORT:
                        return "VI_ERROR_ABORT";
                    case VisaStatusCode.VI_ERROR_RAW_WR_PROT_VIOL:
                        return "VI_ERROR_RAW_WR_PROT_VIOL";
                    case VisaStatusCode.VI_ERROR_RAW_RD_PROT_VIOL:
                        return "VI_ERROR_RAW_RD_PROT_VIOL";
                    case VisaStatusCode.VI_ERROR_OUTP_PROT_VIOL:
                        return "VI_ERROR_OUTP_PROT_VIOL";
                    case VisaStatusCode.VI_ERROR_INP_PROT_VIOL:
                        return "VI_ERROR_INP_PROT_VIOL";
                    case VisaStatusCode.VI_ERROR_BERR:
                        return "VI_ERROR_BERR";
                    case VisaStatusCode.VI_ERROR_IN_PROGRESS:
                        return "VI_ERROR_IN_PROGRESS";
                    case VisaStatusCode.VI_ERROR_INV_SETUP:
                        return "VI_ERROR_INV_SETUP";
                    case VisaStatusCode.VI_ERROR_QUEUE_ERROR:
                        return "VI_ERROR_QUEUE_ERROR";
                    case VisaStatusCode.VI_ERROR_ALLOC:
                        return "VI_ERROR_ALLOC";
                    case VisaStatusCode.VI_ERROR_INV_MASK:
                        return "VI_ERROR_INV_MASK";
                    case VisaStatusCode.VI_ERROR_IO:
                        return "VI_ERROR_IO";
                    case VisaStatusCode.VI_ERROR_INV_FMT:
                        return "VI_ERROR_INV_FMT";
                    case VisaStatusCode.VI_ERROR_NSUP_FMT:
                        return "VI_ERROR_NSUP_FMT";
                    case VisaStatusCode.VI_ERROR_LINE_IN_USE:
                        return "VI_ERROR_LINE_IN_USE";
                    case VisaStatusCode.VI_ERROR_NSUP_MODE:
                        return "VI_ERROR_NSUP_MODE";
                    case VisaStatusCode.VI_ERROR_SRQ_NOCCURRED:
                        return "VI_ERROR_SRQ_NOCCURRED";
                    case VisaStatusCode.VI_ERROR_INV_SPACE:
                        return "VI_ERROR_INV_SPACE";
                    case VisaStatusCode.VI_ERROR_INV_OFFSET:
                        return "VI_ERROR_INV_OFFSET";
                    case VisaStatusCode.VI_ERROR_INV_WIDTH:
                        return "VI_ERROR_INV_WIDTH";
                    case VisaStatusCode.VI_ERROR_NSUP_OFFSET:
                        return "VI_ERROR_NSUP_OFFSET";
                    case VisaStatusCode.VI_ERROR_NSUP_VAR_WIDTH:
                        return "VI_ERROR_NSUP_VAR_WIDTH";
                    case VisaStatusCode.VI_ERROR_WINDOW_NMAPPED:
                        return "VI_ERROR_WINDOW_NMAPPED";
                    case VisaStatusCode.VI_ERROR_RESP_PENDING:
                        return "VI_ERROR_RESP_PENDING";
                    case VisaStatusCode.VI_ERROR_NLISTENERS:
                        return "VI_ERROR_NLISTENERS";
                    case VisaStatusCode.VI_ERROR_NCIC:
                        return "VI_ERROR_NCIC";
                    case VisaStatusCode.VI_ERROR_NSYS_CNTLR:
                        return "VI_ERROR_NSYS_CNTLR";
                    case VisaStatusCode.VI_ERROR_NSUP_OPER:
                        return "VI_ERROR_NSUP_OPER";
                    case VisaStatusCode.VI_ERROR_INTR_PENDING:
                        return "VI_ERROR_INTR_PENDING";
                    case VisaStatusCode.VI_ERROR_ASRL_PARITY:
                        return "VI_ERROR_ASRL_PARITY";
                    case VisaStatusCode.VI_ERROR_ASRL_FRAMING:
                        return "VI_ERROR_ASRL_FRAMING";
                    case VisaStatusCode.VI_ERROR_ASRL_OVERRUN:
                        return "VI_ERROR_ASRL_OVERRUN";
                    case VisaStatusCode.VI_ERROR_TRIG_NMAPPED:
                        return "VI_ERROR_TRIG_NMAPPED";
                    case VisaStatusCode.VI_ERROR_NSUP_ALIGN_OFFSET:
                        return "VI_ERROR_NSUP_ALIGN_OFFSET";
                    case VisaStatusCode.VI_ERROR_USER_BUF:
                        return "VI_ERROR_USER_BUF";
                    case VisaStatusCode.VI_ERROR_RSRC_BUSY:
                        return "VI_ERROR_RSRC_BUSY";
                    case VisaStatusCode.VI_ERROR_NSUP_WIDTH:
                        return "VI_ERROR_NSUP_WIDTH";
                    case VisaStatusCode.VI_ERROR_INV_PARAMETER:
                        return "VI_ERROR_INV_PARAMETER";
                    case VisaStatusCode.VI_ERROR_INV_PROT:
                        return "VI_ERROR_INV_PROT";
                    case VisaStatusCode.VI_ERROR_INV_SIZE:
                        return "VI_ERROR_INV_SIZE";
                    case VisaStatusCode.VI_ERROR_WINDOW_MAPPED:
                        return "VI_ERROR_WINDOW_MAPPED";
                    case VisaStatusCode.VI_ERROR_NIMPL_OPER:
                        return "VI_ERROR_NIMPL_OPER";
                    case VisaStatusCode.VI_ERROR_INV_LENGTH:
                        return "VI_ERROR_INV_LENGTH";
                    case VisaStatusCode.VI_ERROR_INV_MODE:
                        return "VI_ERROR_INV_MODE";
                    case VisaStatusCode.VI_ERROR_SESN_NLOCKED:
                        return "VI_ERROR_SESN_NLOCKED";
                    case VisaStatusCode.VI_ERROR_MEM_NSHARED:
                        return "VI_ERROR_MEM_NSHARED";
                    case VisaStatusCode.VI_ERROR_LIBRARY_NFOUND:
                        return "VI_ERROR_LIBRARY_NFOUND";
                    case VisaStatusCode.VI_ERROR_NSUP_INTR:
                        return "VI_ERROR_NSUP_INTR";
                    case VisaStatusCode.VI_ERROR_INV_LINE:
                        return "VI_ERROR_INV_LINE";
                    case VisaStatusCode.VI_ERROR_FILE_ACCESS:
                        return "VI_ERROR_FILE_ACCESS";
                    case VisaStatusCode.VI_ERROR_FILE_IO:
                        return "VI_ERROR_FILE_IO";
                    case VisaStatusCode.VI_ERROR_NSUP_LINE:
                        return "VI_ERROR_NSUP_LINE";
                    case VisaStatusCode.VI_ERROR_NSUP_MECH:
                        return "VI_ERROR_NSUP_MECH";
                    case VisaStatusCode.VI_ERROR_INTF_NUM_NCONFIG:
                        return "VI_ERROR_INTF_NUM_NCONFIG";
                    case VisaStatusCode.VI_ERROR_CONN_LOST:
                        return "VI_ERROR_CONN_LOST";
                    case VisaStatusCode.VI_SUCCESS_EVENT_EN:
                        return "VI_SUCCESS_EVENT_EN";
                    case VisaStatusCode.VI_SUCCESS_EVENT_DIS:
                        return "VI_SUCCESS_EVENT_DIS";
                    case VisaStatusCode.VI_SUCCESS_QUEUE_EMPTY:
                        return "VI_SUCCESS_QUEUE_EMPTY";
                    case VisaStatusCode.VI_SUCCESS_TERM_CHAR:
                        return "VI_SUCCESS_TERM_CHAR";
                    case VisaStatusCode.VI_SUCCESS_MAX_CNT:
                        return "VI_SUCCESS_MAX_CNT";
                    case VisaStatusCode.VI_SUCCESS_DEV_NPRESENT:
                        return "VI_SUCCESS_DEV_NPRESENT";
                    case VisaStatusCode.VI_SUCCESS_TRIG_MAPPED:
                        return "VI_SUCCESS_TRIG_MAPPED";
                    case VisaStatusCode.VI_SUCCESS_QUEUE_NEMPTY:
                        return "VI_SUCCESS_QUEUE_NEMPTY";
                    case VisaStatusCode.VI_SUCCESS_NCHAIN:
                        return "VI_SUCCESS_NCHAIN";
                    case VisaStatusCode.VI_SUCCESS_NESTED_SHARED:
                        return "VI_SUCCESS_NESTED_SHARED";
                    case VisaStatusCode.VI_SUCCESS_NESTED_EXCLUSIVE:
                        return "VI_SUCCESS_NESTED_EXCLUSIVE";
                    case VisaStatusCode.VI_SUCCESS_SYNC:
                        return "VI_SUCCESS_SYNC";
                    case VisaStatusCode.VI_WARN_QUEUE_OVERFLOW:
                        return "VI_WARN_QUEUE_OVERFLOW";
                    case VisaStatusCode.VI_WARN_CONFIG_NLOADED:
                        return "VI_WARN_CONFIG_NLOADED";
                    case VisaStatusCode.VI_WARN_NULL_OBJECT:
                        return "VI_WARN_NULL_OBJECT";
                    case VisaStatusCode.VI_WARN_NSUP_ATTR_STATE:
                        return "VI_WARN_NSUP_ATTR_STATE";
                    case VisaStatusCode.VI_WARN_UNKNOWN_STATUS:
                        return "VI_WARN_UNKNOWN_STATUS";
                    case VisaStatusCode.VI_WARN_NSUP_BUF:
                        return "VI_WARN_NSUP_BUF";
                    case VisaStatusCode.VI_WARN_EXT_FUNC_NIMPL:
                        return "VI_WARN_EXT_FUNC_NIMPL";
                    // An unlisted code falls back to the parameter's own display text, which is
                    // empty when no parameter had a return value.
                    default:
                        return s;
                }
            }
            else
            {
                // For other sources, the first parameter in name order that has a return value
                // wins, and its display text is returned without conversion.
                foreach (KeyValuePair<string, VisaSiclParameter> pair in m_parameters)
                {
                    if (pair.Value.HasReturnValue)
                    {
                        s = pair.Value.GetScalarValueForDisplay(true);
                        return s;
                    }
                }

                // With no return value parameter, a non-zero code is shown in lowercase
                // hexadecimal. Convert.ToString gives the two's-complement form for negatives, so
                // -1 becomes "0xffffffff".
                if (this.ReturnCode != 0)
                {
                    // A Non-Success Code, Return The Hex Value
                    return "0x" + Convert.ToString(this.ReturnCode, 16);
                }
                else
                {
                    // It Looks Like A Success, If IVI-COM, Return S_OK
                    if (MessageSource.Contains("IVI-COM"))
                    {
                        return "S_OK";
                    }

                    return s;
                }
            }
        }
        #endregion


    }
}
