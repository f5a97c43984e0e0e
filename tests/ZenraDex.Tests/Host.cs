// Test helper: the Word stand-in with the add-in connected as the host connects it, on a fresh copy of
// the sample store. Every click closes the windows it opens, or hands the check-in dialog to the test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using TALDAREN.Ui.Office.AddIns.Forms;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenraDex.Tests
{
    sealed class Host : IDisposable
    {
        public readonly string Store = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        public readonly Word.Application Word = new Word.Application();
        public readonly AddinModule Module = new AddinModule();
        /// <summary>The windows the clicks opened, in order.</summary>
        public readonly List<Form> Shown = new List<Form>();

        public Host()
        {
            var sample = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/Bridge/store"));
            foreach (var file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Store + file.Substring(sample.Length)));
                File.Copy(file, Store + file.Substring(sample.Length));
            }
            File.SetAttributes(ReadOnlyCopy, FileAttributes.ReadOnly);
            Environment.SetEnvironmentVariable("BRIDGE_STORE", Store);
            Module.OnConnection(Word);
        }

        /// <summary>The sample document's read-only copy of version 1-0.</summary>
        public string ReadOnlyCopy { get { return StorePath("work", "1-0", "1", "1", "Lease.txt"); } }

        public string StorePath(params string[] parts)
        {
            return Path.Combine(new[] { Store }.Concat(parts).ToArray());
        }

        /// <summary>Sets key=value in a store file such as settings.txt or documents/1.txt.</summary>
        public void Set(string file, string key, string value)
        {
            var lines = File.ReadAllLines(StorePath(file)).Where(l => !l.StartsWith(key + "="));
            File.WriteAllLines(StorePath(file), lines.Concat(new[] { key + "=" + value }));
        }

        /// <summary>The sample document checked out to this user; returns its editable copy.</summary>
        public string CheckedOut()
        {
            Set("documents/1.txt", "checkedoutby", Environment.UserName);
            var editable = StorePath("work", "1-0", "1", "Lease.txt");
            File.Copy(StorePath("documents", "1", "1-0"), editable);
            return editable;
        }

        public Word.Document Open(string path)
        {
            object missing = Type.Missing;
            return Word.Documents.Open(path, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
        }

        public List<T> Controls<T>() where T : ADXControl
        {
            return Module.GetContainer().Components.OfType<T>().ToList();
        }

        public ADXRibbonButton CheckinCheckoutButton { get { return Controls<ADXRibbonButton>()[0]; } }
        public ADXRibbonButton FileButton { get { return Controls<ADXRibbonButton>()[1]; } }
        public ADXRibbonButton InsertFromLibraryButton { get { return Controls<ADXRibbonButton>()[2]; } }

        public void SetCost(string text)
        {
            Controls<ADXRibbonComboBox>().Single().Text = text;
        }

        public void Click(ADXControl control, Action<DocumentVersionCheckInDialog> answer = null)
        {
            Answering(control.PerformClick, answer);
        }

        /// <summary>Runs the action; each window it opens is recorded, then answered or closed.</summary>
        public void Answering(Action action, Action<DocumentVersionCheckInDialog> answer = null)
        {
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Except(Shown).ToList())
                    {
                        Shown.Add(form);
                        if (answer != null && form is DocumentVersionCheckInDialog)
                            answer((DocumentVersionCheckInDialog)form);
                        else
                            form.Close();
                    }
                };
                timer.Start();
                action();
            }
        }

        public void Dispose()
        {
            Module.OnDisconnection();
            Module.Dispose();
            Environment.SetEnvironmentVariable("BRIDGE_STORE", null);
            Directory.Delete(Store, true);
        }
    }
}
