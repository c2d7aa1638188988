using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace RedDrive
{
    /// <summary>
    /// Edits a connection and, on OK, saves it as "&lt;name&gt;.xml" in the sites data folder.
    /// </summary>
    public class EditConnection : Form
    {
        private readonly string sitesDataDir;
        private readonly Site site;
        /// <summary>
        /// The boxes follow the labels order (Name, Host, Port, User name, Password), and OnOk
        /// reads them by these indices.
        /// </summary>
        private readonly TextBox[] boxes = new TextBox[5];

        public EditConnection(string sitesDataDir, Site site)
        {
            this.sitesDataDir = sitesDataDir;
            this.site = site;
            Text = "Connection";
            ClientSize = new System.Drawing.Size(290, 180);
            string[] labels = { "Name", "Host", "Port", "User name", "Password" };
            string[] values = { site.Name, site.Host, site.Port.ToString(), site.UserName, site.Password };
            for (int i = 0; i < boxes.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], Left = 10, Top = 13 + i * 28, Width = 80 });
                // Rows are 28 pixels apart; each label sits 3 pixels lower than its box so the
                // texts line up. The fifth row is at 122, above the buttons at 148.
                boxes[i] = new TextBox { Text = values[i], Left = 95, Top = 10 + i * 28, Width = 185 };
                Controls.Add(boxes[i]);
            }
            boxes[4].UseSystemPasswordChar = true;
            // The OK button's DialogResult closes the dialog even when OnOk fails, so callers
            // check Error.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 120, Top = 148 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 205, Top = 148 };
            ok.Click += OnOk;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// True when the connection could not be saved.
        /// </summary>
        public bool Error { get; private set; }

        private void OnOk(object sender, EventArgs e)
        {
            try
            {
                // Name and port are checked before the site changes. An empty name, or a port that
                // is not a number or exceeds int, leaves the site as it was.
                if (boxes[0].Text.Trim().Length == 0)
                    throw new ArgumentException("The connection needs a name.");
                int port = int.Parse(boxes[2].Text);
                site.Name = boxes[0].Text.Trim();
                site.Host = boxes[1].Text;
                site.Port = port;
                site.UserName = boxes[3].Text;
                site.Password = boxes[4].Text;
                // File.Create overwrites a file with the same name. A name holding path-invalid
                // characters throws here, after the site was already updated.
                using (Stream stream = File.Create(Path.Combine(sitesDataDir, site.Name + ".xml")))
                {
                    new XmlSerializer(typeof(Site)).Serialize(stream, site);
                }
            }
            catch (Exception ex)
            {
                // Error is never reset once set.
                Error = true;
                Util.ShowErrorDialog(ex);
            }
        }
    }
}
