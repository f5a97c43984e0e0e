/*
 * Drives the check-in/check-out ribbon button through Host, which gives each test a fresh sample
 * store and records every window a click opens. Each test opens a document copy, adjusts settings
 * or the cost box, clicks, and then checks the store files (history.txt, timeentries.txt,
 * documents/1.txt), the active document and the button caption. Check-in turns the editable copy
 * into a new version and reopens a read-only copy, check-out goes the other way, and refusals
 * leave a single message window.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TALDAREN.Ui.Office.AddIns.Forms;
using Xunit;

namespace ZenraDex.Tests
{
    public class CheckinCheckoutTests
    {
        [Fact]
        public void CheckinStoresTheNextVersionWithATimeEntryAndReopensAReadOnlyCopy()
        {
            using (var host = new Host())
            {
                // CheckedOut marks document 1 as held by the current user and copies version 1-0
                // to the editable path work\1-0\1\Lease.txt, which is what makes the button a
                // check-in.
                host.Open(host.CheckedOut());
                host.Word.Selection.TypeText("Signed.");
                host.SetCost("Yes");
                string offered = null;
                // Host calls this from its timer once the dialog is open; setting DialogResult to
                // OK closes the dialog and lets the check-in go on.
                host.Click(host.CheckinCheckoutButton, dialog =>
                {
                    offered = dialog.Version + "/" + dialog.Status;
                    dialog.Controls["version"].Text = "Signed";
                    dialog.Controls["comment"].Text = "Both parties signed";
                    ((ComboBox)dialog.Controls["status"]).SelectedIndex = 2;
                    dialog.DialogResult = DialogResult.OK;
                });

                Assert.Equal("First draft/1", offered);
                Assert.EndsWith("Signed.", File.ReadAllText(host.StorePath("documents", "1", "1-1")));
                // History lines read version|label|status|comment, and status index 2 in the
                // dialog is stored as 3.
                Assert.Equal("1-1|Signed|3|Both parties signed", File.ReadAllLines(host.StorePath("documents", "1", "history.txt")).Last());
                // Cost Yes adds exactly one time entry; only fields 0 and 3 are checked.
                var entry = File.ReadAllLines(host.StorePath("timeentries.txt")).Single().Split('|');
                Assert.Equal(new[] { "1", "Drafting Lease" }, new[] { entry[0], entry[3] });
                Assert.True(host.Word.ActiveDocument.ReadOnly);
                // The read-only copy of the new version sits under work\1-1\1\1, the same layout
                // as ReadOnlyCopy has for 1-0.
                Assert.Contains(@"\work\1-1\1\1\Lease.txt", host.Word.ActiveDocument.FullName);
                Assert.Equal("Checkout", host.CheckinCheckoutButton.Caption);
            }
        }

        [Fact]
        public void CheckinWithoutDialogOrCostQuitsWordAfterTheLastDocument()
        {
            using (var host = new Host())
            {
                // These three settings skip the dialog and the report, and let Word quit once the
                // last document is checked in.
                host.Set("settings.txt", "taldaren.checkin.dialog", "False");
                host.Set("settings.txt", "taldaren.word.report.after.checkin", "False");
                host.Set("settings.txt", "taldaren.word.close.on.last.checkin", "True");
                host.Open(host.CheckedOut());
                host.SetCost("No");
                host.Click(host.CheckinCheckoutButton);

                Assert.Empty(host.Shown);
                // Without the dialog, the current label and status are kept and the comment is
                // empty.
                Assert.Equal("1-1|First draft|1|", File.ReadAllLines(host.StorePath("documents", "1", "history.txt")).Last());
                Assert.False(File.Exists(host.StorePath("timeentries.txt")));
                Assert.False(host.Word.Running);
            }
        }

        [Fact]
        public void CancelInTheCheckinDialogLeavesTheDocumentOpenAndUnchanged()
        {
            using (var host = new Host())
            {
                var document = host.Open(host.CheckedOut());
                host.Word.Selection.TypeText("Unsaved.");
                // No answer is passed, so Host closes the dialog without OK, and nothing is
                // stored.
                host.Click(host.CheckinCheckoutButton);

                Assert.IsType<DocumentVersionCheckInDialog>(host.Shown.Single());
                Assert.Same(document, host.Word.ActiveDocument);
                Assert.False(document.Saved);
                Assert.False(File.Exists(host.StorePath("documents", "1", "1-1")));
            }
        }

        [Fact]
        public void CheckinStopsWithAMessageWhenTheServerIsDownOrTheDocumentIsNotCheckedOut()
        {
            using (var host = new Host())
            {
                var editable = host.CheckedOut();
                // The editable copy exists, but the store no longer names a holder, so the second
                // click must refuse.
                host.Set("documents/1.txt", "checkedoutby", string.Empty);
                var document = host.Open(editable);
                // An unreachable store folder makes the first click show one message and leave the
                // document active.
                Environment.SetEnvironmentVariable("BRIDGE_STORE", host.StorePath("missing"));
                host.Click(host.CheckinCheckoutButton);
                Assert.Single(host.Shown);
                Assert.Same(document, host.Word.ActiveDocument);

                Environment.SetEnvironmentVariable("BRIDGE_STORE", host.Store);
                host.Set("settings.txt", "taldaren.checkin.dialog", "False");
                // With the dialog off, the second window is the not-checked-out message.
                host.Click(host.CheckinCheckoutButton);
                Assert.Equal(2, host.Shown.Count);
                Assert.Equal(editable.Replace('/', '\\'), host.Word.ActiveDocument.FullName);
                Assert.False(File.Exists(host.StorePath("documents", "1", "1-1")));
            }
        }

        [Fact]
        public void CheckoutOpensTheEditableCopy()
        {
            using (var host = new Host())
            {
                host.Open(host.ReadOnlyCopy);
                // Check-out from the read-only copy records the user in documents/1.txt and opens
                // the editable copy without any window.
                host.Click(host.CheckinCheckoutButton);

                Assert.Empty(host.Shown);
                Assert.False(host.Word.ActiveDocument.ReadOnly);
                Assert.EndsWith(@"\work\1-0\1\Lease.txt", host.Word.ActiveDocument.FullName);
                Assert.Equal("Checkin", host.CheckinCheckoutButton.Caption);
                Assert.Contains("checkedoutby=" + Environment.UserName, File.ReadAllLines(host.StorePath("documents", "1.txt")));
            }
        }

        [Fact]
        public void RefusedCheckoutShowsAMessageAndReopensAReadOnlyTempCopy()
        {
            // Held by another user, then a stale copy: the version folder is no longer the current one.
            foreach (var refuse in new Action<Host>[]
            {
                host => host.Set("documents/1.txt", "checkedoutby", "someone.else"),
                host => host.Set("documents/1.txt", "version", "1-1")
            })
            {
                using (var host = new Host())
                {
                    refuse(host);
                    host.Open(host.ReadOnlyCopy);
                    host.Click(host.CheckinCheckoutButton);

                    Assert.Single(host.Shown);
                    Assert.True(host.Word.ActiveDocument.ReadOnly);
                    // The refused document reopens as a read-only copy under the system temp
                    // folder.
                    Assert.StartsWith(Path.GetTempPath().Replace('/', '\\'), host.Word.ActiveDocument.FullName);
                    Assert.Equal("Checkout", host.CheckinCheckoutButton.Caption);
                    Assert.DoesNotContain("checkedoutby=" + Environment.UserName, File.ReadAllLines(host.StorePath("documents", "1.txt")));
                }
            }
        }
    }
}
