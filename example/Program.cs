/*
 * Reads a file of traced calls named by the first argument, turns each non-blank line into a
 * message, and folds exit messages into entries where the collection accepts them. The rest are
 * kept in order. Displayed messages are written to the console, every kept message is saved as XML
 * to the second argument's path, and the collection is then printed.
 */
namespace IOMonitorExample
{
    using System;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using Agilent.TMFramework.InstrumentIO.Tracing;

    /// <summary>
    /// Does the IO monitor's part: reads traced events, one event's XML a line,
    /// shows each message, saves them all as XML and prints them.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Show pairs label i with sub-item i of a message's row, so this order is the order the
        /// cells are printed in.
        /// </summary>
        private static readonly string[] ColumnNames =
        {
            "Time", "Program", "Address", "Source", "Method", "Buffer", "Return", "Elapsed (ms)", "Timestamp"
        };

        private static int Main(string[] args)
        {
            // Any argument count other than two prints the usage and returns 2; a full run returns
            // 0.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: IOMonitorExample EVENTS.txt SAVED.xml");
                return 2;
            }

            MessageCollection messages = new MessageCollection(new IOMonitorSettings());
            foreach (string line in File.ReadAllLines(args[0]))
            {
                // Whitespace-only lines are dropped before parsing.
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                IMessage message = VisaSiclMessage.Create(line);
                if (message == null)
                {
                    Console.WriteLine("Not a traced call, skipped: " + line);
                    continue;
                }
                // If Merge returns 0 or more, the exit is not stored on its own; if it returns a
                // negative value, the exit is kept as a separate message.
                if (message.IsExit)
                {
                    IMessage enterMessage = null;
                    if (messages.Merge(message, ref enterMessage) >= 0)
                    {
                        continue;
                    }
                }
                // The flag is true for entry messages and false for exits that could not be
                // merged.
                messages.AddInOrder(new CapturedMessage(message, !message.IsExit));
            }

            foreach (CapturedMessage captured in messages)
            {
                if (captured.IsDisplayed)
                {
                    Show(captured.Message);
                }
            }

            // All kept messages go under one IOMonitorMessages root, including those not shown
            // above.
            using (XmlTextWriter writer = new XmlTextWriter(args[1], Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("IOMonitorMessages");
                foreach (CapturedMessage captured in messages)
                {
                    captured.Message.DumpToXml(writer);
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            Console.WriteLine("Saved " + messages.Count + " messages to " + args[1]);

            new MessagePrinter(new PrintDocument(), new int[0], messages).Print();
            // A new PrinterSettings names the default printer.
            Console.WriteLine("Printed on " + new PrinterSettings().PrinterName);
            return 0;
        }

        private static void Show(IMessage message)
        {
            Console.WriteLine();
            Console.WriteLine(message.ApiDetailTitle);

            // The row needs at least nine sub-items, one for each label, or the loop throws.
            ListViewItem row = message.GetListViewItem();
            for (int i = 0; i < ColumnNames.Length; i++)
            {
                Console.WriteLine("  {0,-13} {1}", ColumnNames[i] + ":", row.SubItems[i].Text);
            }
            if (row.ForeColor == Color.Red)
            {
                Console.WriteLine("  (row shown in red: the call failed)");
            }

            foreach (ListViewItem parameter in message.GetParamEntries())
            {
                string name = parameter.SubItems[1].Text;
                // Parameter rows are read by position, and sub-item 1 is the name used by the
                // buffer and array lookups below.
                Console.WriteLine("  {0,-7}{1} ({2}) = {3}", parameter.Text, name, parameter.SubItems[2].Text, parameter.SubItems[3].Text);
                if (message.IsBufferIn(name))
                {
                    // false is passed for an in buffer and true for an out buffer, and a parameter
                    // may print both.
                    ShowBuffer(message.GetParamBufferValueList(name, false));
                }
                if (message.IsBufferOut(name))
                {
                    ShowBuffer(message.GetParamBufferValueList(name, true));
                }
                if (message.HasArrayParameter(name))
                {
                    Console.WriteLine("           values: " + string.Join(", ", message.GetArrayParameterValues(name)));
                }
            }
        }

        private static void ShowBuffer(string[][] rows)
        {
            foreach (string[] row in rows)
            {
                // Each buffer row needs at least three cells, and only those three are printed.
                Console.WriteLine("           {0} {1}  {2}", row[0], row[1], row[2]);
            }
        }
    }
}
