// Stand-in for the maker's add-in UI library (TALDAREN.Ui.Office.AddIns.Forms): the check-in dialog,
// a plain WinForms form with the version, a comment and the document status.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TALDAREN.Ui.Office.AddIns.Forms
{
    public class DocumentVersionCheckInDialog : Form
    {
        readonly TextBox version = new TextBox { Name = "version", Left = 110, Top = 12, Width = 180 };
        readonly TextBox comment = new TextBox { Name = "comment", Left = 110, Top = 42, Width = 180 };
        readonly ComboBox status = new ComboBox { Name = "status", Left = 110, Top = 72, Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };

        public DocumentVersionCheckInDialog(Dictionary<int, string> statuses, string version, int? status)
        {
            Text = "Check in";
            ClientSize = new System.Drawing.Size(300, 140);
            var ok = new Button { Name = "ok", Text = "OK", Left = 130, Top = 105, DialogResult = DialogResult.OK };
            var cancel = new Button { Name = "cancel", Text = "Cancel", Left = 215, Top = 105, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Version", Left = 10, Top = 15 }, this.version,
                new Label { Text = "Comment", Left = 10, Top = 45 }, comment,
                new Label { Text = "Status", Left = 10, Top = 75 }, this.status, ok, cancel
            });
            AcceptButton = ok;
            CancelButton = cancel;
            this.version.Text = version;
            this.status.DisplayMember = "Value";
            this.status.Items.AddRange(statuses.Cast<object>().ToArray());
            this.status.SelectedItem = statuses.Cast<object>().FirstOrDefault(s => ((KeyValuePair<int, string>)s).Key == status);
        }

        public string Version { get { return version.Text; } }
        public string Comment { get { return comment.Text; } }
        /// <summary>The chosen status's key, or null when none is chosen.</summary>
        public int? Status { get { return status.SelectedItem == null ? (int?)null : ((KeyValuePair<int, string>)status.SelectedItem).Key; } }
    }
}
