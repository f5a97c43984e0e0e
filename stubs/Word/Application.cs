// Stand-in for Microsoft Word (Microsoft.Office.Interop.Word): a plain host in which a document is a
// text file read whole. It holds the members ZenraDex calls and what a host needs to drive them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public delegate void ApplicationEvents4_DocumentChangeEventHandler();
    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);
    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);
    public delegate void ApplicationEvents4_WindowActivateEventHandler(Document Doc, Window Wn);
    public delegate void ApplicationEvents4_WindowDeactivateEventHandler(Document Doc, Window Wn);

    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1 }
    public enum WdFindWrap { wdFindContinue = 1 }
    public enum WdReplace { wdReplaceAll = 2 }

    public interface _Application
    {
        Document ActiveDocument { get; }
        Documents Documents { get; }
        Selection Selection { get; }
        void Quit(object SaveChanges, object OriginalFormat, object RouteDocument);
    }

    public class Application : _Application
    {
        public Application()
        {
            Documents = new Documents(this);
            Selection = new Selection(this);
        }

        public event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;
        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
        public event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
        public event ApplicationEvents4_WindowDeactivateEventHandler WindowDeactivate;

        /// <summary>Null when no document is open.</summary>
        public Document ActiveDocument { get; private set; }
        public Documents Documents { get; private set; }
        public Selection Selection { get; private set; }
        /// <summary>False once Word has quit; the host ends then.</summary>
        public bool Running { get; private set; } = true;

        internal int lastDocID;

        public void Quit(object SaveChanges, object OriginalFormat, object RouteDocument)
        {
            foreach (var doc in Documents.ToList())
                doc.Close(SaveChanges);
            Running = false;
        }

        internal void Opened(Document doc, bool fromFile)
        {
            Documents.list.Add(doc);
            if (fromFile)
                DocumentOpen?.Invoke(doc);
            Activate(doc);
        }

        internal bool BeforeClose(Document doc)
        {
            bool cancel = false;
            DocumentBeforeClose?.Invoke(doc, ref cancel);
            return !cancel;
        }

        /// <summary>
        /// Closing the active document activates the last one left, or leaves ActiveDocument null
        /// when none remain; real Word throws when ActiveDocument is read with no document open.
        /// </summary>
        internal void Closed(Document doc)
        {
            Documents.list.Remove(doc);
            if (ActiveDocument == doc)
                Activate(Documents.list.LastOrDefault());
        }

        internal void Activate(Document doc)
        {
            var old = ActiveDocument;
            if (old == doc)
                return;
            if (old != null)
                WindowDeactivate?.Invoke(old, old.ActiveWindow);
            ActiveDocument = doc;
            if (doc != null)
                WindowActivate?.Invoke(doc, doc.ActiveWindow);
            DocumentChange?.Invoke();
        }
    }

    /// <summary>
    /// Word's Documents has an Item indexer; this one has none, so callers pick a document by
    /// enumerating.
    /// </summary>
    public class Documents : IEnumerable<Document>
    {
        readonly Application app;
        internal readonly List<Document> list = new List<Document>();

        internal Documents(Application app)
        {
            this.app = app;
        }

        public int Count { get { return list.Count; } }

        /// <summary>
        /// Only FileName is used; ReadOnly and every other argument are ignored, whereas Word
        /// honours them.
        /// </summary>
        public Document Open(object FileName, object ConfirmConversions, object ReadOnly, object AddToRecentFiles,
            object PasswordDocument, object PasswordTemplate, object Revert, object WritePasswordDocument,
            object WritePasswordTemplate, object Format, object Encoding, object Visible, object OpenAndRepair,
            object DocumentDirection, object NoEncodingDialog, object XMLTransform)
        {
            var doc = new Document(app, (string)FileName);
            app.Opened(doc, true);
            return doc;
        }

        /// <summary>A new, never saved document.</summary>
        public Document Add()
        {
            var doc = new Document(app, null);
            app.Opened(doc, false);
            return doc;
        }

        public IEnumerator<Document> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Selection
    {
        readonly Application app;

        internal Selection(Application app)
        {
            this.app = app;
        }

        /// <summary>The cursor stands at the end of the active document.</summary>
        public void TypeText(string Text)
        {
            // Word types at the selection, replacing any selected text; this stub always appends
            // to the active document's end.
            app.ActiveDocument.Content.Text += Text;
        }
    }

    public class Window
    {
        internal Window(Document document)
        {
            Document = document;
        }

        public Document Document { get; private set; }
    }
}
