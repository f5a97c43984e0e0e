/*
 * Tests the filing commands that add a letter to the store as new document 2: the File button,
 * FileUsingDocProperty and ThirdPartyFile. Each test writes a letter with custom properties naming
 * a matter, or an info and folder id, files it, and checks the new record in documents/2.txt, the
 * stored version 1-0 and the filed copy Word then shows.
 */
using System.IO;
using System.Linq;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace ZenraDex.Tests
{
    public class FilingTests
    {
        /// <summary>
        /// Writes and opens Letter.txt at the store root, then sets one custom property on it
        /// before any click.
        /// </summary>
        static Word.Document OpenLetter(Host host, string property, string value)
        {
            var letter = host.StorePath("Letter.txt");
            File.WriteAllText(letter, "Dear client,");
            var document = host.Open(letter);
            document.CustomDocumentProperties.Add(property, value);
            return document;
        }

        /// <summary>
        /// Every filing here creates document 2, so its version 1-0 must hold the letter text;
        /// returns the record's key=value lines.
        /// </summary>
        static string[] NewRecord(Host host)
        {
            Assert.Equal("Dear client,", File.ReadAllText(host.StorePath("documents", "2", "1-0")));
            return File.ReadAllLines(host.StorePath("documents", "2.txt"));
        }

        [Fact]
        public void FileAsFilesByMatterNumberUnderTheTitleOrByInfoAndFolderId()
        {
            using (var host = new Host())
            {
                // Title Advice names the filed file Advice.txt, keeping the letter's extension;
                // matter M0002 gives info 2 and folder 0.
                OpenLetter(host, "matternumber", "M0002").BuiltInDocumentProperties["Title"].Value = "Advice";
                host.SetCost("yes");
                host.Click(host.FileButton);

                Assert.Empty(host.Shown);
                // Assert.Subset passes when the second set is contained in the first, so every
                // listed line must be in the record.
                Assert.Subset(NewRecord(host).ToHashSet(), new[] { "name=Advice.txt", "infoid=2", "folderid=0", "version=1-0" }.ToHashSet());
                Assert.EndsWith(@"\work\1-0\2\Advice.txt", host.Word.ActiveDocument.FullName);
                var entry = File.ReadAllLines(host.StorePath("timeentries.txt")).Single().Split('|');
                Assert.Equal(new[] { "2", "Drafting Advice" }, new[] { entry[1], entry[3] });
            }
            using (var host = new Host())
            {
                var document = OpenLetter(host, "matternumber", "M0002");
                // pe_infoid and pe_folderid win over the matter number, and with an empty Title
                // the name stays Letter.txt.
                document.CustomDocumentProperties.Add("pe_infoid", "1");
                document.CustomDocumentProperties.Add("pe_folderid", "5");
                host.Click(host.FileButton);

                Assert.Subset(NewRecord(host).ToHashSet(), new[] { "name=Letter.txt", "infoid=1", "folderid=5" }.ToHashSet());
            }
        }

        [Fact]
        public void FileAsFilesANeverSavedDocumentAndOpensTheFiledCopy()
        {
            using (var host = new Host())
            {
                // A new document has no path, so it is filed under its name Document1, with no
                // extension.
                host.Word.Documents.Add().CustomDocumentProperties.Add("matternumber", "M0001");
                host.Word.Selection.TypeText("Dear client,");
                host.Click(host.FileButton);

                Assert.Contains("name=Document1", NewRecord(host));
                Assert.EndsWith(@"\work\1-0\2\Document1", host.Word.ActiveDocument.FullName);
                Assert.Equal("Dear client,", host.Word.ActiveDocument.Content.Text);
            }
        }

        [Fact]
        public void FileAsWithAnUnknownMatterReopensTheOriginalWithAMessage()
        {
            using (var host = new Host())
            {
                // An unknown matter files nothing and reopens the letter after one message.
                OpenLetter(host, "matternumber", "M9999");
                host.Click(host.FileButton);

                Assert.Single(host.Shown);
                Assert.False(File.Exists(host.StorePath("documents", "2.txt")));
                Assert.EndsWith(@"\Letter.txt", host.Word.ActiveDocument.FullName);
            }
        }

        [Fact]
        public void FileUsingDocPropertyFilesIntoTheDocumentsFolderAndOpensTheFiledCopy()
        {
            using (var host = new Host())
            {
                OpenLetter(host, "pe_infoid", "1").CustomDocumentProperties.Add("pe_folderid", "5");
                host.Module.FileUsingDocProperty();

                Assert.Subset(NewRecord(host).ToHashSet(), new[] { "infoid=1", "folderid=5" }.ToHashSet());
                Assert.EndsWith(@"\work\1-0\2\Letter.txt", host.Word.ActiveDocument.FullName);
                Assert.Equal("Checkin", host.CheckinCheckoutButton.Caption);
            }
        }

        [Fact]
        public void ThirdPartyFileFilesIntoTheGivenFolderAndOpensTheFiledCopy()
        {
            using (var host = new Host())
            {
                OpenLetter(host, "matternumber", "M0001");
                // The info and folder ids are passed in directly, and the new record is also
                // checked out to the current user.
                host.Module.ThirdPartyFile(2, 7);

                Assert.Subset(NewRecord(host).ToHashSet(), new[] { "infoid=2", "folderid=7", "checkedoutby=" + System.Environment.UserName }.ToHashSet());
                Assert.EndsWith(@"\work\1-0\2\Letter.txt", host.Word.ActiveDocument.FullName);
                Assert.Equal("Checkin", host.CheckinCheckoutButton.Caption);
            }
        }
    }
}
