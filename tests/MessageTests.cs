/*
 * Checks how VisaSiclMessage parses event-server XML, how MessageCollection orders and merges
 * messages, and how a merged call is shown as list-view rows, parameter rows, buffer dumps and
 * saved XML. Most tests build their input through Events: Create for one parsed message, Collect
 * for enter/exit pairs sent through Merge, and Read for a finished viRead whose exit carries a
 * 12-byte response. The expected strings record the exact display formats the code produces.
 */
namespace Agilent.TMFramework.InstrumentIO.Tracing.Tests
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;
    using Xunit;
    using static Events;

    public class MessageTests
    {
        private const string Visa = "Agilent VISA";
        /// <summary>
        /// Used both as the HRESULT and as the returned ViStatus; the row test expects it shown as
        /// VI_ERROR_TMO.
        /// </summary>
        private const string Timeout = "-1073807339";

        [Fact]
        public void CreateReadsEnterExitAndErrorEvents()
        {
            // The ParamCount attribute is parsed into a number, separate from the Parameter
            // elements themselves.
            VisaSiclMessage enter = Create("Method_Enter", Visa, 5000000000, "ParamCount=\"1\"", Param("count", "ViUInt32", "in", "6"));
            Assert.Equal(MessageType.MethodEnter, enter.Type);
            Assert.True(enter.IsEnter && !enter.IsExit);
            Assert.Equal("viRead", enter.MethodName);
            Assert.Equal(Visa, enter.MessageSource);
            Assert.Equal("GPIB0::22::INSTR", enter.EventServerMessage.Address);
            Assert.Equal(1, enter.EventServerMessage.ParamCount);
            Assert.Equal(new[] { "6" }, enter.EventServerMessage.Parameters["count"].Values);

            // An exit without a Parameters body still parses, and ElapsedNS is read as a number.
            VisaSiclMessage exit = Create("Method_Exit", Visa, 5000000000, "ElapsedNS=\"800000\" HRESULT=\"0\"");
            Assert.True(exit.IsExit && !exit.IsError);
            Assert.Equal(800000, exit.EventServerMessage.ElapsedNS);

            // Method_Error counts as an exit as well as an error, so it takes the same merge path
            // as Method_Exit.
            VisaSiclMessage error = Create("Method_Error", Visa, 5000000000, "HRESULT=\"" + Timeout + "\" Description=\"Timeout expired\"");
            Assert.Equal(MessageType.MethodError, error.Type);
            Assert.True(error.IsExit && error.IsError);
            Assert.Equal(-1073807339, error.EventServerMessage.HRESULT);
            Assert.Equal("Timeout expired", error.EventServerMessage.ErrorDescription);
        }

        [Fact]
        public void CreateGivesNullForAnotherEventType()
        {
            // An event element of any other type gives null instead of a message or an exception.
            Assert.Null(VisaSiclMessage.Create("<Event><EventData><Information Source=\"Agilent VISA\" Timestamp=\"1\"/></EventData></Event>"));
        }

        [Fact]
        public void AddInOrderKeepsMessagesInTimeOrder()
        {
            MessageCollection messages = new MessageCollection(new IOMonitorSettings());
            // AddInOrder returns the insert position: 3 s goes to 0, 5 s after it to 1, 1 s before
            // both to 0, and 4 s between 3 s and 5 s to 2.
            Assert.Equal(0, messages.AddInOrder(new CapturedMessage(Create("Method_Enter", Visa, 3000000000, ""), true)));
            Assert.Equal(1, messages.AddInOrder(new CapturedMessage(Create("Method_Enter", Visa, 5000000000, ""), true)));
            Assert.Equal(0, messages.AddInOrder(new CapturedMessage(Create("Method_Enter", Visa, 1000000000, ""), true)));
            Assert.Equal(2, messages.AddInOrder(new CapturedMessage(Create("Method_Enter", Visa, 4000000000, ""), true)));

            Assert.Equal(new[] { "1000000000", "3000000000", "4000000000", "5000000000" },
                messages.Select(m => m.Message.TimeStamp.InputTimeStampString));
            // Timestamps are nanoseconds: 3000000000 minus 1000000000 is 2000000000 ns, which the
            // TimeStamp values turn into 2 seconds.
            Assert.Equal(TimeSpan.FromSeconds(2), messages[1].Message.TimeStamp.TimeStamp - messages[0].Message.TimeStamp.TimeStamp);
        }

        [Fact]
        public void MergeJoinsTheExitToItsEnter()
        {
            MessageCollection messages = Read(5000000000, "Method_Exit", 0, "0");

            // The exit is folded into its enter, so a call is a single entry, and that entry is
            // displayed.
            CapturedMessage captured = Assert.Single(messages);
            Assert.True(captured.IsDisplayed);
            VisaSiclMessage merged = (VisaSiclMessage)captured.Message;
            Assert.True(merged.IsMerged);
            // For an inout parameter, true gives the exit's value 12 and false gives the enter's
            // value 0.
            Assert.Equal("12", merged.Parameters["retCount"].GetScalarValueForDisplay(true));
            Assert.Equal("0", merged.Parameters["retCount"].GetScalarValueForDisplay(false));
        }

        [Theory]
        [InlineData(Visa, 6000000000)]
        [InlineData("SICL", 5000000000)]
        public void MergeFailsForAnotherSourceOrTimestamp(string source, long timestamp)
        {
            MessageCollection messages = Collect(Create("Method_Enter", Visa, 5000000000, ""));
            IMessage enterMessage = null;

            // Merge needs both the source and the timestamp to match; when either differs it
            // returns -1, leaves enterMessage null and does not mark the enter as merged.
            Assert.Equal(-1, messages.Merge(Create("Method_Exit", source, timestamp, "HRESULT=\"0\""), ref enterMessage));
            Assert.Null(enterMessage);
            Assert.False(messages[0].Message.IsMerged);
        }

        [Fact]
        public void ListViewRowShowsTheCallAndIsRedWhenItFailed()
        {
            ListViewItem row = Read(5000000000, "Method_Error", -1073807339, Timeout)[0].Message.GetListViewItem();

            Assert.Matches(@"^\d\d:\d\d:\d\d\.\d{3} \(\d{4}-\d\d-\d\d\)$", row.Text);
            // Columns after the time are app, address, source label, method, the buffer as text
            // with the newline escaped, the return as a status name, elapsed milliseconds
            // (2000000000 ns gives 2000) and the raw timestamp.
            Assert.Equal(new[] { "Bench.exe", "GPIB0::22::INSTR", Visa, "viRead", "+1.23456789\\n", "VI_ERROR_TMO", "2000", "5000000000" },
                row.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(s => s.Text));
            Assert.Equal(Color.Red, row.ForeColor);
            // Sub-item 6 is the return column, and it is red as well as the whole row.
            Assert.Equal(Color.Red, row.SubItems[6].ForeColor);

            ListViewItem enterRow = Collect(Create("Method_Enter", Visa, 5000000000, ""))[0].Message.GetListViewItem();
            // An enter with no exit shows "--" as its return and 0 as its elapsed time.
            Assert.Equal(new[] { "--", "0" }, new[] { enterRow.SubItems[6].Text, enterRow.SubItems[7].Text });
            Assert.NotEqual(Color.Red, enterRow.ForeColor);
        }

        [Theory]
        [InlineData("SICL Top Level", "SICL")]
        [InlineData("SICL", "SICL Detail")]
        [InlineData("Instrument Driver IVI-COM", "IVI-COM")]
        [InlineData("VisaCom", "VisaCom")]
        public void ListViewRowNamesTheSource(string source, string label)
        {
            // Sub-item 3 holds the source label; note that "SICL" becomes "SICL Detail" while
            // "SICL Top Level" becomes "SICL".
            Assert.Equal(label, Create("Method_Enter", source, 1, "").GetListViewItem().SubItems[3].Text);
        }

        [Theory]
        [InlineData(Visa, 0, "1073676294", "VI_SUCCESS_MAX_CNT")]
        [InlineData(Visa, 0, "12", "12")]
        [InlineData("SICL", 0, "7", "7")]
        [InlineData("Instrument Driver IVI-COM", -2147467259, null, "0x80004005")]
        [InlineData("Instrument Driver IVI-COM", 0, null, "S_OK")]
        public void ReturnValueIsShownAsText(string source, int hResult, string returned, string text)
        {
            // A known VISA status shows as its name and an unknown one as its number, while SICL
            // shows the raw value. IVI-COM with no return parameter falls back to the HRESULT: 0
            // gives S_OK, and -2147467259 as unsigned hex gives 0x80004005. ReturnCode equals the
            // HRESULT in every case.
            string[] parameters = returned == null ? new string[0] : new[] { Param("return", "ViStatus", "ret", returned) };
            MessageCollection messages = Collect(Create("Method_Enter", source, 1, "", parameters),
                Create("Method_Exit", source, 1, "HRESULT=\"" + hResult + "\"", parameters));

            Assert.Equal(text, messages[0].Message.GetListViewItem().SubItems[6].Text);
            Assert.Equal(hResult, messages[0].Message.ReturnCode);
        }

        [Fact]
        public void ParameterRowsGiveNameDirectionTypeAndValue()
        {
            ListViewItem[] rows = Read(5000000000, "Method_Exit", 0, "0")[0].Message.GetParamEntries();

            // Rows come sorted by parameter name. Only the buffer row has a first-column label,
            // and the inout type appears twice, joined by a slash.
            Assert.Equal(new[]
                {
                    "Buffer|buf|out: ViByte[]|+1.23456789\\n",
                    "|count|in: ViUInt32|100",
                    "|retCount|inout: ViUInt32/ViUInt32|12",
                    "|return|ret: ViStatus|0",
                    "|vi|in: ViSession|12345",
                },
                rows.Select(r => string.Join("|", r.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
        }

        [Fact]
        public void BufferParameterGivesItsHexDump()
        {
            IMessage message = Read(5000000000, "Method_Exit", 0, "0")[0].Message;

            // Buffer direction follows the parameter's flags, and a non-buffer or unknown name
            // gives false.
            Assert.True(message.IsBufferOut("buf"));
            Assert.False(message.IsBufferIn("buf"));
            Assert.False(message.IsBufferOut("count"));
            Assert.False(message.IsBufferOut("none"));
            Assert.Equal(MessageHasBuffer.Out, ((VisaSiclMessage)message).GetParamBufferCountMap("buf"));
            Assert.Equal(MessageHasBuffer.None, ((VisaSiclMessage)message).GetParamBufferCountMap("count"));
            string[][] dump = message.GetParamBufferValueList("buf", true);
            // Each dump row holds 8 bytes: an 8-digit hex offset, the bytes as hex and an ASCII
            // column. The last row's 4 bytes are padded with 12 spaces to keep the width, and 0A
            // is written as \n.
            Assert.Equal(new[] { "00000000", " 2B 31 2E 32 33 34 35 36", "+1.23456" }, dump[0]);
            Assert.Equal(new[] { "00000008", " 37 38 39 0A            ", "789\\n" }, dump[1]);
            Assert.Equal(2, dump.Length);

            VisaSiclMessage write = Create("Method_Enter", Visa, 1, "", Buffer("buf", "in", "2A49444E3F"));
            Assert.True(write.IsBufferIn("buf"));
            Assert.Equal(MessageHasBuffer.In, write.GetParamBufferCountMap("buf"));
            // A lone enter message with an in buffer also gives a dump, whose first ASCII cell
            // reads *IDN?.
            Assert.Equal("*IDN?", write.GetParamBufferValueList("buf", false)[0][2]);
        }

        [Fact]
        public void ArrayParameterGivesItsValues()
        {
            const string Ivi = "Instrument Driver IVI-COM";
            IMessage message = Collect(
                Create("Method_Enter", Ivi, 1, "", Param("Reading", "Array_Double", "out"), Param("MaxTime", "Integer", "in", "1000")),
                Create("Method_Exit", Ivi, 1, "HRESULT=\"0\"", Param("Reading", "Array_Double", "out", "0.0125", "0.0126"), Param("MaxTime", "Integer", "in", "1000")))[0].Message;

            Assert.True(message.HasArrayParameter("Reading"));
            Assert.False(message.HasArrayParameter("MaxTime"));
            Assert.Equal(new[] { "0.0125", "0.0126" }, message.GetArrayParameterValues("Reading"));
            // MaxTime sorts before Reading, so the array's row is at index 1.
            ListViewItem row = message.GetParamEntries()[1];
            // The Array_ prefix is removed from the shown type, and the value column shows the
            // first element followed by "......".
            Assert.Equal(new[] { "Array", "Reading", "out: Double", "0.0125......" }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

            // A ViByte buffer does not count as an array parameter.
            Assert.False(Read(1, "Method_Exit", 0, "0")[0].Message.HasArrayParameter("buf"));
        }

        [Fact]
        public void DetailTitleNamesMethodProcessAndThread()
        {
            Assert.Equal("viRead - Process ID: 100; Thread ID: 2", Create("Method_Enter", Visa, 1, "").ApiDetailTitle);
        }

        [Fact]
        public void DumpToXmlWritesTheEnterAndItsExit()
        {
            // DumpToXml writes the enter and then the error as two sibling elements inside the
            // element the caller has opened.
            IMessage message = Read(5000000000, "Method_Error", -1073807339, Timeout)[0].Message;
            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            writer.WriteStartElement("Messages");
            Assert.True(message.DumpToXml(writer));
            writer.WriteEndElement();

            XmlDocument saved = new XmlDocument();
            saved.LoadXml(text.ToString());
            XmlElement enter = (XmlElement)saved.DocumentElement.ChildNodes[0];
            XmlElement error = (XmlElement)saved.DocumentElement.ChildNodes[1];
            Assert.Equal(2, saved.DocumentElement.ChildNodes.Count);
            Assert.Equal("Method_Enter", enter.Name);
            Assert.Equal("Method_Error", error.Name);
            // The Source attribute is saved as TraceSource, and the enter element has no HRESULT.
            Assert.Equal(new[] { Visa, "5000000000", "100", "2" }, new[] { error.GetAttribute("TraceSource"), error.GetAttribute("Timestamp"), error.GetAttribute("ProcessID"), error.GetAttribute("ThreadID") });
            Assert.False(enter.HasAttribute("HRESULT"));
            Assert.Equal(Timeout, error.GetAttribute("HRESULT"));
            // The buffer is saved back as BinHex rather than as text.
            Assert.Equal("2B312E32333435363738390A", error.SelectSingleNode("Parameter[@Name='buf']/Element/@BinHexValue").Value);
            Assert.Equal(Timeout, error.SelectSingleNode("Parameter[@Name='return']/Element/@Value").Value);
            Assert.Equal("True", error.SelectSingleNode("Parameter[@Name='return']/@RetVal").Value);
        }
    }
}
