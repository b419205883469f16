/*
 * Prints captured messages through a PrintDocument supplied by the caller. It prints either every
 * message in collection order or only the selected indices, in the order given. The constructor
 * hooks the page handler and fixes the item count from the printer's print range. Print resets the
 * page and item counters and then starts the job. Each PrintPage call draws a header, then lays
 * out messages from the list-view columns and parameter entries each message supplies.
 * m_currentPrintItem carries across calls, so the next page resumes where this one stopped.
 */
namespace Agilent.TMFramework.InstrumentIO.Tracing
{
    using System;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows.Forms;

    /// <summary>
    /// Handles printing commands.  Results are printed to default
    /// printer.
    /// </summary>
    internal class MessagePrinter
    {
        /// <summary>
        /// stores max characters per line when printing IO monitor messages
        /// </summary>
        private const int lineMax = 105;


        /// <summary>
        /// Print Settings
        /// </summary>
        private PrintDocument printDoc;
        /// <summary>
        /// Replaced with Courier New at the start of each page. A fixed-width font makes the
        /// PadRight column alignment line up on paper.
        /// </summary>
        private Font m_printFont = new Font("Arial", 8);
        private bool m_printSelection;
        /// <summary>
        /// This is a position in the item sequence: an index into m_selectedIndices when printing a
        /// selection, otherwise into m_messages. It persists between pages.
        /// </summary>
        private int m_currentPrintItem;
        private int[] m_selectedIndices;
        private MessageCollection m_messages;
        private int m_printItemCount;
        private int m_page;

        /// <summary>
        /// Initialize a MessagePrinter object with PrintDocument object.
        /// </summary>
        /// <param name="pd"></param>
        internal MessagePrinter(PrintDocument pd, int[] selectedIndices, MessageCollection messages)
        {
            printDoc = pd;
            m_messages = messages;
            m_selectedIndices = selectedIndices;
            printDoc.PrintPage += new PrintPageEventHandler(this.printDoc_PrintPage);
            // For a Selection range, the count comes from the selected array, which must then be
            // non-null. For any other range, every message is printed and the selected indices are
            // not read.
            if (printDoc.PrinterSettings.PrintRange == PrintRange.Selection)
            {
                m_printSelection = true;
                m_printItemCount = m_selectedIndices.GetLength(0);
            }
            else
            {
                m_printItemCount = m_messages.Count;
            }
        }

        /// <summary>
        /// Print selected log file.
        /// </summary>
        internal void Print()
        {
            try
            {
                // Resetting here makes a second Print on the same object start again at page 1
                // with the first item.
                m_page = 0;
                m_currentPrintItem = 0;
                // PrintDocument.Print raises PrintPage once per page. Any exception from the job
                // is caught and shown as a warning box, for example when no printer is available.
                printDoc.Print();
            }
            catch
            {
                MessageBox.Show(IOMonitorStrings.PrintFailedMessage, IOMonitorStrings.IOMonitorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Callback handler for printing a page of captured messages.
        /// </summary>
        /// <param name="sender">Not used</param>
        /// <param name="ev">Page print arguments.</param>
        private void printDoc_PrintPage(object sender, PrintPageEventArgs ev)
        {
            float linesPerPage = 0;
            float x,y;
            float lineHeight = 0;
            int count = 0;
            x = ev.MarginBounds.Left;
            y = ev.MarginBounds.Top;
            string tempStr = string.Empty;

            // Page capacity in lines is the margin height divided by the font's line height. The
            // result can be fractional.
            linesPerPage = ev.MarginBounds.Height / m_printFont.GetHeight(ev.Graphics);
            try
            {
                m_printFont = new Font("Courier New", 8);
                tempStr = "IO Monitor Messages";
                // The title is padded to 95 characters, so "Page N" starts at column 96 of the
                // 105-character line.
                tempStr = tempStr.PadRight(lineMax - 10);
                m_page++;
                tempStr += "Page " + m_page.ToString();
                // Every line is placed at the top margin plus count times the line height. count
                // is the number of lines used so far on this page.
                lineHeight = y + count * m_printFont.GetHeight(ev.Graphics);
                ev.Graphics.DrawString(tempStr, m_printFont,
                    Brushes.Black, x, lineHeight,
                    new StringFormat());
                count++;

                tempStr = "_";
                tempStr = tempStr.PadRight(lineMax, '_');
                lineHeight = y + count * m_printFont.GetHeight(ev.Graphics);
                ev.Graphics.DrawString(tempStr, m_printFont,
                    Brushes.Black, x, lineHeight,
                    new StringFormat());
                count++;
                
                // skip a line
                count++;
                // Cleared so that it stays empty unless at least one item is drawn on this page.
                tempStr = string.Empty;
                // A new item starts only while more than 12 lines remain. Once started, an item is
                // drawn in full on this page, even if many parameter lines carry it past the
                // 12-line margin.
                while (count + 12 < linesPerPage && m_currentPrintItem < m_printItemCount)
                {
                    int currentItem = m_printSelection ? m_selectedIndices[m_currentPrintItem] : m_currentPrintItem;

                    // The counter advances before drawing. If drawing throws, the catch ends the
                    // page and the next page moves on to the following item instead of retrying
                    // this one.
                    ++m_currentPrintItem;
                    ListViewItem messageToPrint = m_messages[currentItem].Message.GetListViewItem();
                    ListViewItem[] messageParams = m_messages[currentItem].Message.GetParamEntries();

                    // At least three header lines are already counted here, so every item is
                    // preceded by a blank line.
                    if (count > 0)
                    {
                        count++;
                    }
                    // Sub-items are read by position: 0 is the timestamp, 3 the source and 7 the
                    // elapsed time. The first part is padded to 70 columns.
                    tempStr = "Time Stamp: " + messageToPrint.SubItems[0].Text.PadRight(20);
                    tempStr += "   Source: " + messageToPrint.SubItems[3].Text;
                    tempStr = tempStr.PadRight(70);
                    tempStr += "   Elapsed Time: " + messageToPrint.SubItems[7].Text;
                    lineHeight = y + count * m_printFont.GetHeight(ev.Graphics);
                    ev.Graphics.DrawString(tempStr, m_printFont,
                        Brushes.Black, x, lineHeight,
                        new StringFormat());
                    count++;

                    string programText = "    Program: " + messageToPrint.SubItems[1].Text;
                    string methodText = "   Method: " + messageToPrint.SubItems[4].Text;
                    // 70 plus 35 equals the 105-character line. Program and method share one line
                    // only when each fits its part; otherwise each gets its own line.
                    if (programText.Length <= 70 && methodText.Length <= 35)
                    {
                        tempStr = programText;
                        tempStr = tempStr.PadRight(70);
                        tempStr += methodText;
                        lineHeight = y + count * m_printFont.GetHeight(ev.Graphics);
                        ev.Graphics.DrawString(tempStr, m_printFont,
                            Brushes.Black, x, lineHeight,
                            new StringFormat());
                        count++;
                    }
                    else
                    {
                        tempStr = programText;
                        lineHeight = y + count * m_printFont.GetHeight(ev.Graphics);
                        ev.Graphics.DrawString(tempStr, m_printFont,
                            Brushes.Black, x, lineHeight,
                            new StringFormat());
                        count++;
                        tempStr = methodText;
                        lineHeight = y + count * m_printFont.GetHeight(ev.Graphics);
                        ev.Graphics.DrawString(tempStr, m_printFont,
                            Brushes.Black, x, lineHeight,
                            new StringFormat());
                        count++;
                    }

                    // The IO address line appears only when sub-item 2 is non-empty.
                    if (messageToPrint.SubItems[2].Text.Length > 0)
                    {
                        tempStr = "    IO Address: " + messageToPrint.SubItems[2].Text;
                        lineHeight = y + count * m_printFont.GetHeight(ev.Graphics);
                        ev.Graphics.DrawString(tempStr, m_printFont,
                            Brushes.Black, x, lineHeight,
                            new StringFormat());
                        count++;
                    }

                    if (messageParams.GetLength(0) > 0)
                    {
                        bool isFirstParameter = true;
                        foreach (ListViewItem parm in messageParams)
                        {
                            if (isFirstParameter)
                            {
                                tempStr = "    Parameters: ";
                                isFirstParameter = false;
                            }
                            else
                            {
                                tempStr = "                ";
                            }
                            // Each parameter prints as sub-item 1, then sub-item 2 in parentheses,
                            // then "=" and sub-item 3.
                            tempStr += parm.SubItems[1].Text + " (";
                            tempStr += parm.SubItems[2].Text + ") = ";
                            tempStr += parm.SubItems[3].Text;
                            // Long lines are cut at 105 characters, and the rest continues
                            // indented 26 spaces. A 130-character entry prints 105 characters,
                            // then a 51-character line made of 26 spaces plus the remaining 25.
                            while (tempStr.Length > lineMax)
                            {
                                string lineText = tempStr.Substring(0, lineMax);
                                lineHeight = y + count * m_printFont.GetHeight(ev.Graphics);
                                ev.Graphics.DrawString(lineText, m_printFont,
                                    Brushes.Black, x, lineHeight,
                                    new StringFormat());
                                count++;
                                tempStr = "                          " + tempStr.Substring(lineMax);
                            }
                            lineHeight = y + count * m_printFont.GetHeight(ev.Graphics);
                            ev.Graphics.DrawString(tempStr, m_printFont,
                                Brushes.Black, x, lineHeight,
                                new StringFormat());
                            count++;
                        }
                    }

                }
            }
            catch (Exception)
            { }
            // More pages are requested only if an item was drawn on this page and items remain. A
            // page with no room for any item ends the job instead of asking for empty pages
            // forever.
            if (tempStr != string.Empty && m_currentPrintItem < m_printItemCount)
            {
                ev.HasMorePages = true;
            }
            else
            {
                ev.HasMorePages = false;
            }
        }
    }
}
