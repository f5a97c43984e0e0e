/*
 * Sets the add-in's check-in/check-out and insert-from-library buttons, and derives a numeric
 * document id, from the folder layout of the active Word document's full path. SetButtonState and
 * DocumentId both read FullName and ReadOnly through the Application property, split the path on
 * backslashes and parse trailing segments with Convert.ToInt32. A parse exception serves as the
 * sign that the path does not fit the expected layout. A read-only document is expected one folder
 * deeper than an editable one. The static button fields must be assigned before SetButtonState
 * changes anything.
 */
using System;
using System.Linq;
using Word = Microsoft.Office.Interop.Word;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using AddinExpress.MSO;

namespace ZenraDex
{
    public class WordUtil
    {
        /// <summary>
        /// Resolves the Word application through the add-in module's current instance on every
        /// access, so it depends on that instance existing.
        /// </summary>
        public static Word._Application Application
        {
            get
            {
                return AddinModule.CurrentInstance.WordApp;
            }
        }

        #region Code Smart Buttons

        /// <summary>
        /// The 2003 command-bar buttons and the 2007 ribbon buttons below are always set in pairs,
        /// so both UIs show the same state.
        /// </summary>
        public static ADXCommandBarButton checkinCheckoutButton2003 = null;
        public static ADXCommandBarButton insertFromLibraryButton2003 = null;

        public static ADXRibbonButton checkinCheckoutButton2007 = null;
        public static ADXRibbonButton insertFromLibraryButton2007 = null;

        public static void SetButtonState()
        {
            if ((checkinCheckoutButton2003 == null) || (checkinCheckoutButton2007 == null))
                return;

            // Each call first resets the buttons to disabled with empty captions, so an early
            // return or a swallowed parse failure leaves them in that state; Visible is not reset
            // and keeps its earlier value.
            checkinCheckoutButton2003.Enabled = checkinCheckoutButton2007.Enabled = false;
            checkinCheckoutButton2003.Caption = checkinCheckoutButton2007.Caption = string.Empty;

            insertFromLibraryButton2003.Enabled = insertFromLibraryButton2007.Enabled = false;
            string docFullName = string.Empty;
            bool isReadOnly = false;
            try
            {
                // Any exception while reading the active document ends the method with the buttons
                // still disabled.
                if (Application.ActiveDocument != null)
                {
                    docFullName = Application.ActiveDocument.FullName;
                    isReadOnly = Application.ActiveDocument.ReadOnly;
                }
            }
            catch (Exception)
            {
                return;
            }

            if (string.IsNullOrEmpty(docFullName))
                return;

            // A name with no folder part gets the File caption but stays hidden.
            if (docFullName.IndexOf(@"\") == -1)
            {
                checkinCheckoutButton2003.Enabled = checkinCheckoutButton2007.Enabled = true;
                checkinCheckoutButton2003.Caption = checkinCheckoutButton2007.Caption = WordStates.File.ToString();
                checkinCheckoutButton2003.Visible = checkinCheckoutButton2007.Visible = false;
                return;
            }

            string[] docPath = docFullName.Split('\\');
            try
            {
                if (isReadOnly)
                {
                    // Read-only layout, for example C:\lib\3-7\42\5\doc.docx split into six parts:
                    // "5" and "42" must be integers and "3-7" must be two integers joined by one
                    // hyphen, giving the Checkout caption.
                    if (docPath.Count() < 5)
                    {
                        checkinCheckoutButton2003.Visible = checkinCheckoutButton2007.Visible = true;
                        checkinCheckoutButton2003.Enabled = checkinCheckoutButton2007.Enabled = true;
                        checkinCheckoutButton2003.Caption = checkinCheckoutButton2007.Caption = WordStates.File.ToString();
                        return;
                    }

                    // The parsed values are discarded; the calls only validate, and a
                    // FormatException or OverflowException jumps to the empty catch, leaving the
                    // buttons disabled with an empty caption.
                    Convert.ToInt32(docPath[docPath.Length - 2]);
                    Convert.ToInt32(docPath[docPath.Length - 3]);
                    // A segment with no hyphen or more than one hyphen falls back to the File
                    // caption instead of throwing.
                    string[] versions = docPath[docPath.Length - 4].Split('-');
                    if (versions.Length != 2)
                    {
                        checkinCheckoutButton2003.Visible = checkinCheckoutButton2007.Visible = true;
                        checkinCheckoutButton2003.Enabled = checkinCheckoutButton2007.Enabled = true;
                        checkinCheckoutButton2003.Caption = checkinCheckoutButton2007.Caption = WordStates.File.ToString();
                        return;
                    }
                    Convert.ToInt32(versions[0]);
                    Convert.ToInt32(versions[1]);

                    checkinCheckoutButton2003.Visible = checkinCheckoutButton2007.Visible = true;
                    checkinCheckoutButton2003.Enabled = checkinCheckoutButton2007.Enabled = true;
                    checkinCheckoutButton2003.Caption = checkinCheckoutButton2007.Caption = WordStates.Checkout.ToString();
                }
                else
                {
                    // Editable layout, for example C:\lib\3-7\42\doc.docx split into five parts:
                    // "42" must be an integer and "3-7" a hyphenated pair, giving the Checkin
                    // caption.
                    if (docPath.Count() < 4)
                    {
                        checkinCheckoutButton2003.Visible = checkinCheckoutButton2007.Visible = true;
                        checkinCheckoutButton2003.Enabled = checkinCheckoutButton2007.Enabled = true;
                        checkinCheckoutButton2003.Caption = checkinCheckoutButton2007.Caption = WordStates.File.ToString();
                        return;
                    }

                    Convert.ToInt32(docPath[docPath.Length - 2]);
                    string[] versions = docPath[docPath.Length - 3].Split('-');
                    if (versions.Length != 2)
                    {
                        checkinCheckoutButton2003.Visible = checkinCheckoutButton2007.Visible = true;
                        checkinCheckoutButton2003.Enabled = checkinCheckoutButton2007.Enabled = true;
                        checkinCheckoutButton2003.Caption = checkinCheckoutButton2007.Caption = WordStates.File.ToString();
                        return;
                    }
                    Convert.ToInt32(versions[0]);
                    Convert.ToInt32(versions[1]);

                    checkinCheckoutButton2003.Visible = checkinCheckoutButton2007.Visible = true;
                    checkinCheckoutButton2003.Enabled = checkinCheckoutButton2007.Enabled = true;
                    checkinCheckoutButton2003.Caption = checkinCheckoutButton2007.Caption = WordStates.Checkin.ToString();

                    // Insert-from-library is enabled only on this path, for an editable document
                    // whose path passed every check.
                    insertFromLibraryButton2003.Enabled = insertFromLibraryButton2007.Enabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns -1 for no document, a path without folders, too few segments or a non-integer
        /// segment; otherwise it returns the id segment of the layout SetButtonState checks.
        /// </summary>
        public static int DocumentId
        {
            get
            {
                string docFullName = string.Empty;
                bool isReadOnly = false;
                try
                {
                    if (Application.ActiveDocument == null)
                        return -1;
                    docFullName = Application.ActiveDocument.FullName;
                    isReadOnly = Application.ActiveDocument.ReadOnly;
                }
                catch (Exception)
                {
                    return -1;
                }

                if (string.IsNullOrEmpty(docFullName) || (docFullName.IndexOf(@"\") == -1))
                    return -1;

                string[] docPath = docFullName.Split('\\');
                try
                {
                    // For C:\lib\3-7\42\5\doc.docx the "5" segment is validated and 42 is
                    // returned.
                    if (isReadOnly)
                    {
                        if (docPath.Count() < 5)
                            return -1;

                        Convert.ToInt32(docPath[docPath.Length - 2]);
                        return Convert.ToInt32(docPath[docPath.Length - 3]);
                    }
                     
                    if (docPath.Count() < 4)
                        return -1;

                    // For C:\lib\3-7\42\doc.docx this returns 42; unlike SetButtonState, the
                    // hyphenated segment is not checked here.
                    return Convert.ToInt32(docPath[docPath.Length - 2]);                   
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// SetButtonState uses these names through ToString as button captions, so renaming a member
    /// changes the visible caption.
    /// </summary>
    public enum WordStates
    {
        Checkin = 0,
        Checkout = 1,
        File = 3,
        Unknown = 4
    }
}
