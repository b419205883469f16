/*
 * Builds event-server XML for traced calls and runs it through the same parse-and-merge path the
 * IO monitor uses. Create wraps one event element around Parameter fragments made by Param or
 * Buffer. The event always has the method viRead, the app Bench.exe, process 100, thread 2 and a
 * GPIB address. Collect feeds the parsed messages into a fresh MessageCollection, and Read chains
 * both steps to yield one finished viRead call.
 */
namespace Agilent.TMFramework.InstrumentIO.Tracing.Tests
{
    /// <summary>
    /// Builds traced calls as the event server sends them and collects them as the IO monitor does.
    /// </summary>
    internal static class Events
    {
        /// <summary>
        /// The arguments are concatenated without XML escaping, so they must not contain quotes,
        /// angle brackets or ampersands; attributes is spliced raw into the element and must be
        /// empty or well-formed name="value" pairs.
        /// </summary>
        internal static VisaSiclMessage Create(string type, string source, long timestamp, string attributes, params string[] parameters)
        {
            return VisaSiclMessage.Create("<Event><EventData><" + type + " Source=\"" + source + "\" MethodName=\"viRead\" Timestamp=\"" + timestamp
                + "\" AppName=\"Bench.exe\" ProcessID=\"100\" ThreadID=\"2\" Address=\"GPIB0::22::INSTR\" " + attributes
                + "/></EventData><Parameters>" + string.Concat(parameters) + "</Parameters></Event>");
        }

        /// <param name="direction">in, out, inout or ret</param>
        internal static string Param(string name, string type, string direction, params string[] values)
        {
            // With no values the Parameter has no Element children, which is how Read models the
            // enter side of the return parameter.
            string elements = string.Empty;
            foreach (string value in values)
            {
                elements += "<Element Value=\"" + value + "\"/>";
            }
            return ParamXml(name, type, direction, elements);
        }

        internal static string Buffer(string name, string direction, string binHex)
        {
            // A null binHex gives a buffer parameter with no Element, standing for an out buffer
            // the call has not filled yet.
            return ParamXml(name, "array->ViByte", direction, binHex == null ? "" : "<Element BinHexValue=\"" + binHex + "\"/>");
        }

        private static string ParamXml(string name, string type, string direction, string elements)
        {
            // Concatenating the bools writes "True"/"False": "in" gives True/False/False, "out"
            // False/True/False, "inout" True/True/False and "ret" False/True/True.
            return "<Parameter Name=\"" + name + "\" ParamType=\"" + type + "\" InParam=\"" + direction.StartsWith("in")
                + "\" OutParam=\"" + (direction != "in") + "\" RetVal=\"" + (direction == "ret") + "\">" + elements + "</Parameter>";
        }

        internal static MessageCollection Collect(params VisaSiclMessage[] events)
        {
            MessageCollection messages = new MessageCollection(new IOMonitorSettings());
            foreach (VisaSiclMessage message in events)
            {
                IMessage enterMessage = null;
                // Enters are added directly; an exit is added on its own only when Merge returns a
                // negative index because no matching enter was found, and then the second
                // CapturedMessage argument is false.
                if (!message.IsExit || messages.Merge(message, ref enterMessage) < 0)
                {
                    messages.AddInOrder(new CapturedMessage(message, !message.IsExit));
                }
            }
            return messages;
        }

        /// <summary>
        /// A viRead on "Agilent VISA" and its exit (or error) with the given HRESULT and returned status.
        /// </summary>
        internal static MessageCollection Read(long timestamp, string exitType, int hResult, string status)
        {
            // The exit's 12 buffer bytes match retCount 12, and ElapsedNS 2000000000 is the value
            // the list-view row later shows as 2000.
            return Collect(
                Create("Method_Enter", "Agilent VISA", timestamp, "",
                    Param("vi", "ViSession", "in", "12345"), Buffer("buf", "out", null), Param("count", "ViUInt32", "in", "100"),
                    Param("retCount", "ViUInt32", "inout", "0"), Param("return", "ViStatus", "ret")),
                Create(exitType, "Agilent VISA", timestamp, "ElapsedNS=\"2000000000\" HRESULT=\"" + hResult + "\"",
                    Param("vi", "ViSession", "in", "12345"), Buffer("buf", "out", "2B312E32333435363738390A"), Param("count", "ViUInt32", "in", "100"),
                    Param("retCount", "ViUInt32", "inout", "12"), Param("return", "ViStatus", "ret", status)));
        }
    }
}
