/*
 * Declares what a traced instrument-I/O message exposes to the viewer: its source, method, return
 * code, kind and timestamp, flags for enter, exit, error and merged state, and per-parameter
 * queries for buffers and arrays. Messages can be compared by event time, merged with a matching
 * exit message, shown as list-view rows and written to XML. The enums alongside sort messages by
 * kind and parameters by direction and value type.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace Agilent.TMFramework.InstrumentIO.Tracing
{
    internal interface IMessage
    {
        #region "IMessage member"

        string MessageSource
        {
            get;
        }

        string MethodName
        {
            get;
        }

        int ReturnCode
        {
            get;
        }

        MessageType Type
        {
            get;
        }

        bool IsEnter
        {
            get;
        }

        bool IsExit
        {
            get;
        }

        bool IsError
        {
            get;
        }

        // for merged entries, this means End-of-result
        bool IsMerged
        {
            get;
        }

        MessageTimeStamp TimeStamp
        {
            get;
        }

        // used to pass via Event when user selects a contextual message
        string ApiDetailTitle
        {
            get;
        }

        int CompareEventTime(IMessage message);
        /// <summary>
        /// Takes the exit message of the same call so that one entry can carry both the enter data
        /// and the exit data.
        /// </summary>
        bool Merge(IMessage exitMessage);

        ListViewItem GetListViewItem();

        ListViewItem[] GetParamEntries();

        string[][] GetParamBufferValueList(string name, bool displayOutBuffer);

        string[] GetArrayParameterValues(string name);

        bool IsBufferIn(string parameterName);

        bool IsBufferOut(string parameterName);

        bool HasArrayParameter(string parameterName);

        bool DumpToXml(XmlTextWriter writer);

        bool DumpToXml(XmlTextWriter writer, bool undoMerge);
#endregion       

}

    public enum MessageHasBuffer
    {
        None,
        In,
        Out,
        InOut

    }

    /// <summary>
    /// VisaSiclParameter uses MethodEnter to pick the input side and MethodExit or MethodError to
    /// pick the output side of a parameter.
    /// </summary>
    public enum MessageType
    {

        Empty,
        Information,
        Warning,
        Error,
        Control,
        MethodEnter,
        MethodExit,
        MethodError,
        MethodComplete,

        MethodUnexpected

    }

    public enum ParameterDirection
    {
        In,
        Out,
        InOut,
        ReturnValue

    }

    public enum ParameterType
    {

        Empty,
        Null,
        Byte,
        Integer,
        Float,
        String,
        Bool,
        Object,
        HResult,
        ByteArray,
        IntegerArray,
        RealArray,
        StringArray,
        BoolArray,
        Unrecognized = 13

    }
}
