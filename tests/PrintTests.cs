/*
 * Prints a collection of forty merged viRead calls through MessagePrinter into a
 * PreviewPrintController, which keeps the pages in memory instead of sending them to a printer.
 * PrintedPages counts the pages, prints again with the same printer to check that the count
 * repeats, and returns it.
 */
namespace Agilent.TMFramework.InstrumentIO.Tracing.Tests
{
    using System.Drawing.Printing;
    using System.Linq;
    using Xunit;
    using static Events;

    public class PrintTests
    {
        private static int PrintedPages(MessageCollection messages, PrintRange range, int[] selectedIndices)
        {
            PreviewPrintController preview = new PreviewPrintController();
            PrintDocument document = new PrintDocument { PrintController = preview };
            document.PrinterSettings.PrintRange = range;

            MessagePrinter printer = new MessagePrinter(document, selectedIndices, messages);
            printer.Print();
            int pages = preview.GetPreviewPageInfo().Length;

            // printing again with the same printer prints the same pages
            printer.Print();
            Assert.Equal(pages, preview.GetPreviewPageInfo().Length);
            return pages;
        }

        [Fact]
        public void PrintsAllMessagesPageAfterPageOrOnlyTheSelection()
        {
            MessageCollection messages = new MessageCollection(new IOMonitorSettings());
            foreach (int second in Enumerable.Range(1, 40))
            {
                messages.AddRange(Read(second * 1000000000L, "Method_Exit", 0, "0"));
            }

            // Forty calls must take more than two pages when printing all pages.
            int allPages = PrintedPages(messages, PrintRange.AllPages, new int[0]);
            Assert.True(allPages > 2, allPages + " pages");
            // Only the two selected rows are printed, which fits on one page.
            Assert.Equal(1, PrintedPages(messages, PrintRange.Selection, new[] { 3, 17 }));
        }
    }
}
