/*
 * Tests the Insert from library button on a checked-out document, using the precedent file named
 * by the library.precedent setting.
 */
using System.IO;
using Xunit;

namespace ZenraDex.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void InsertFromLibraryPutsThePrecedentAtTheCursor()
        {
            using (var host = new Host())
            {
                var editable = host.CheckedOut();
                host.Open(editable);
                host.Word.Selection.TypeText(" Clause 9: ");
                host.Click(host.InsertFromLibraryButton);

                Assert.Empty(host.Shown);
                // The precedent lands after the typed text, and the document is saved, since the
                // file on disk equals the content.
                Assert.EndsWith(" Clause 9: " + File.ReadAllText(host.StorePath("library", "confidentiality.txt")), host.Word.ActiveDocument.Content.Text);
                Assert.Equal(File.ReadAllText(editable), host.Word.ActiveDocument.Content.Text);
            }
        }

        [Fact]
        public void FailedInsertRemovesTheMarkerAgain()
        {
            using (var host = new Host())
            {
                // A precedent file that does not exist makes the insert fail without a window and
                // without any change to the text.
                host.Set("settings.txt", "library.precedent", "missing.txt");
                var editable = host.CheckedOut();
                var before = File.ReadAllText(editable);
                host.Open(editable);
                host.Click(host.InsertFromLibraryButton);

                Assert.Empty(host.Shown);
                Assert.Equal(before, host.Word.ActiveDocument.Content.Text);
            }
        }
    }
}
