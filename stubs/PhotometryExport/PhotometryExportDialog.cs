// Stand-in for the maker's photometry export dialog (Dial.PhotometryExport.Gui): a WinForms
// dialog for the file type, the target folder and the rotation of the C-planes.
using System.Windows.Forms;
using Dial.PhotometryExport.Model.Enumerations;

namespace Dial.PhotometryExport.Gui
{
    public class PhotometryExportDialog : Form
    {
        private readonly ComboBox _fileType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly TextBox _path = new TextBox { Dock = DockStyle.Top };
        private readonly ComboBox _rotation = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };

        public FileType GetExportFileTypes => (FileType)_fileType.SelectedItem;
        public string GetExportPath => _path.Text;
        public int GetRotationAngle => (int)_rotation.SelectedItem;

        /// <param name="ldtOnly">Offers LDT alone instead of LDT, IES or both.</param>
        public PhotometryExportDialog(bool ldtOnly)
        {
            Text = "Export photometry";
            Width = 400;
            Height = 260;
            FormBorderStyle = FormBorderStyle.FixedDialog;

            _fileType.Items.Add(FileType.Ldt);
            if (!ldtOnly)
            {
                _fileType.Items.Add(FileType.Ies);
                _fileType.Items.Add(FileType.LdtAndIes);
            }
            _fileType.SelectedIndex = 0;
            foreach (var angle in new[] { 0, 90, 180, 270 })
                _rotation.Items.Add(angle);
            _rotation.SelectedIndex = 0;

            var browse = new Button { Text = "...", Dock = DockStyle.Top };
            browse.Click += (s, e) =>
            {
                using (var folderDialog = new FolderBrowserDialog { SelectedPath = _path.Text })
                {
                    if (folderDialog.ShowDialog(this) == DialogResult.OK)
                        _path.Text = folderDialog.SelectedPath;
                }
            };
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            AcceptButton = ok;

            // Dock Top stacks the last added control on top.
            Controls.Add(_rotation);
            Controls.Add(new Label { Text = "Rotation (°)", Dock = DockStyle.Top });
            Controls.Add(browse);
            Controls.Add(_path);
            Controls.Add(new Label { Text = "Folder", Dock = DockStyle.Top });
            Controls.Add(_fileType);
            Controls.Add(new Label { Text = "File type", Dock = DockStyle.Top });
            Controls.Add(ok);
        }

        /// <summary>True when OK was chosen.</summary>
        public new bool? ShowDialog()
        {
            return base.ShowDialog() == DialogResult.OK;
        }
    }
}
