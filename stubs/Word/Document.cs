// Stand-in for Word's documents (Microsoft.Office.Interop.Word, Microsoft.Office.Core): a document is a
// text file read whole at open; Save and SaveAs write it back. FullName has backslashes, as on Windows.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    public class Document
    {
        readonly Application app;
        string path;
        internal string text;

        internal Document(Application app, string fileName)
        {
            this.app = app;
            DocID = ++app.lastDocID;
            ActiveWindow = new Window(this);
            Content = new Range(this);
            BuiltInDocumentProperties.Add("Title", string.Empty);
            if (fileName == null)
            {
                text = string.Empty;
                Name = "Document" + DocID;
            }
            else
            {
                path = System.IO.Path.GetFullPath(fileName);
                text = File.ReadAllText(path);
                ReadOnly = (File.GetAttributes(path) & FileAttributes.ReadOnly) != 0;
                Name = System.IO.Path.GetFileName(path);
            }
            Saved = true;
        }

        public int DocID { get; private set; }
        public string Name { get; private set; }
        public string FullName { get { return path == null ? Name : path.Replace('/', '\\'); } }
        public bool ReadOnly { get; private set; }
        public bool Saved { get; internal set; }
        public Window ActiveWindow { get; private set; }
        public Range Content { get; private set; }
        public IEnumerable<Range> StoryRanges { get { return new[] { Content }; } }
        public DocumentProperties CustomDocumentProperties { get; } = new DocumentProperties();
        public DocumentProperties BuiltInDocumentProperties { get; } = new DocumentProperties();

        /// <summary>
        /// A never-saved document has a null path, so Save throws here, whereas Word would ask for
        /// a file name as Save As does.
        /// </summary>
        public void Save()
        {
            File.WriteAllText(path, text);
            Saved = true;
        }

        public void SaveAs(object FileName)
        {
            path = System.IO.Path.GetFullPath((string)FileName);
            Name = System.IO.Path.GetFileName(path);
            ReadOnly = false;
            Save();
        }

        /// <summary>
        /// Without wdSaveChanges this stub drops unsaved text silently, whereas Word prompts the
        /// user when SaveChanges is omitted and the document has changes.
        /// </summary>
        public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            if (!app.BeforeClose(this))
                return;
            if (SaveChanges is WdSaveOptions && (WdSaveOptions)SaveChanges == WdSaveOptions.wdSaveChanges)
                Save();
            app.Closed(this);
        }

        public void Activate()
        {
            app.Activate(this);
        }
    }

    public class Range
    {
        readonly Document document;

        internal Range(Document document)
        {
            this.document = document;
            Find = new Find(this);
        }

        public string Text
        {
            get { return document.text; }
            set { document.text = value; document.Saved = false; }
        }

        public Find Find { get; private set; }
    }

    public class Find
    {
        readonly Range range;

        internal Find(Range range)
        {
            this.range = range;
        }

        public string Text { get; set; }
        public Replacement Replacement { get; } = new Replacement();
        public WdFindWrap Wrap { get; set; }

        /// <summary>Finds Text in the range; with wdReplaceAll every match becomes Replacement.Text.</summary>
        public bool Execute(object FindText, object MatchCase, object MatchWholeWord, object MatchWildcards,
            object MatchSoundsLike, object MatchAllWordForms, object Forward, object Wrap, object Format,
            object ReplaceWith, object Replace, object MatchKashida)
        {
            // Only FindText, ReplaceWith and Replace are read, unlike Word, which honours case,
            // whole-word, wildcard, direction and wrap options; here the search is always plain,
            // case-sensitive and over the whole text.
            var find = FindText as string ?? Text;
            if (string.IsNullOrEmpty(find) || !range.Text.Contains(find))
                return false;
            if (Replace is WdReplace && (WdReplace)Replace == WdReplace.wdReplaceAll)
                range.Text = range.Text.Replace(find, ReplaceWith as string ?? Replacement.Text ?? string.Empty);
            return true;
        }
    }

    public class Replacement
    {
        public string Text { get; set; }
    }
}

namespace Microsoft.Office.Core
{
    public class DocumentProperty
    {
        public object Value { get; set; }
    }

    public class DocumentProperties
    {
        readonly Dictionary<string, DocumentProperty> items = new Dictionary<string, DocumentProperty>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Throws for a name the document does not hold, as Word does.</summary>
        public DocumentProperty this[object Index]
        {
            get
            {
                DocumentProperty property;
                if (!items.TryGetValue((string)Index, out property))
                    throw new ArgumentException("Invalid procedure call or argument: " + Index);
                return property;
            }
        }

        /// <summary>Adds the property, or sets the value of the one of that name.</summary>
        public DocumentProperty Add(string Name, object Value)
        {
            DocumentProperty property;
            if (!items.TryGetValue(Name, out property))
                items[Name] = property = new DocumentProperty();
            property.Value = Value;
            return property;
        }
    }
}
