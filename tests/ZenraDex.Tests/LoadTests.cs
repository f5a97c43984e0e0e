/*
 * Checks what the add-in builds when Host connects it: ribbon and command bar captions, tabs, the
 * cost box and icon lists, and how the check-in/check-out button and the insert button follow the
 * active document.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using AddinExpress.MSO;
using Xunit;

namespace ZenraDex.Tests
{
    public class LoadTests
    {
        [Fact]
        public void LoadsInWordWithCaptionsAndIcons()
        {
            using (var host = new Host())
            {
                Assert.Same(host.Word, AddinModule.CurrentInstance.WordApp);
                var ribbon = host.Controls<ADXRibbonButton>();
                // The first button has no caption and is disabled until a document is active.
                Assert.Equal(new[] { "", "File", "Insert from library" }, ribbon.Select(b => b.Caption));
                Assert.False(ribbon[0].Enabled);
                Assert.Equal(new[] { "", "File", "Insert from library" }, host.Controls<ADXCommandBarButton>().Select(b => b.Caption));
                Assert.Equal(new[] { "ZenraDex", "Documents" }, host.Controls<ADXRibbonTab>().Select(t => t.Caption));
                var cost = host.Controls<ADXRibbonComboBox>().Single();
                Assert.Equal("Cost on check-in", cost.Caption);
                Assert.Equal(new[] { "Yes", "No" }, cost.Items.Select(i => i.Caption));
                // The button has one list of three images, 32 by 32 on the ribbon and 16 by 16 on
                // the command bar.
                Assert.Equal(3, ribbon[0].ImageList.Images.Count);
                Assert.Equal(new Size(32, 32), ribbon[0].ImageList.ImageSize);
                Assert.Equal(new Size(16, 16), host.Controls<ADXCommandBarButton>()[0].ImageList.ImageSize);
            }
        }

        [Fact]
        public void ButtonStateFollowsTheActiveDocument()
        {
            using (var host = new Host())
            {
                // A file at the editable-copy layout work\version\id\name gives Checkin.
                var editable = host.StorePath("work", "1-0", "42", "Lease.txt");
                Directory.CreateDirectory(Path.GetDirectoryName(editable));
                File.WriteAllText(editable, "text");
                var loose = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
                File.WriteAllText(loose, "text");
                var button = host.CheckinCheckoutButton;
                var insert = host.InsertFromLibraryButton;

                host.Open(editable);
                Assert.Equal("Checkin", button.Caption);
                Assert.True(button.Enabled && insert.Enabled);

                host.Open(host.ReadOnlyCopy);
                Assert.Equal("Checkout", button.Caption);
                Assert.True(button.Enabled && !insert.Enabled);

                // A file outside the store turns the button into File, on the command bar as well.
                host.Open(loose);
                Assert.Equal("File", button.Caption);
                Assert.Equal(new[] { "File", "File" }, host.Controls<ADXCommandBarButton>().Take(2).Select(b => b.Caption));

                // Activating the first open document brings back Checkin.
                host.Word.Documents.First().Activate();
                Assert.Equal("Checkin", host.Controls<ADXCommandBarButton>()[0].Caption);
                // Host.Dispose deletes only the store folder, so this temp file is removed here.
                File.Delete(loose);
            }
        }
    }
}
