/*
 * Dialog that is prefilled from Settings.Default.ServerName on construction. The search button
 * runs ServerSelect modally and can only change the text box. Only OK copies the box back into the
 * setting, so closing the window any other way leaves the stored name as it was.
 */
namespace CertificateV6
{
    using AAA_Result_Base;
    using CertificateV6.Properties;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for the result server's name and stores it in Settings.ServerName when OK is pressed.
    /// サーバー検索 fills the box from the servers ServerSelect finds.
    /// </summary>
    public class ServerNameInput : Form
    {
        private IContainer components;
        private Label label1;
        private TextBox ServerNameText;
        private Button SearchServer;
        private Button OkButton;

        public ServerNameInput()
        {
            InitializeComponent();
            this.ServerNameText.Text = Settings.Default.ServerName;
        }

        private void SearchServer_Click(object sender, EventArgs e)
        {
            // A form shown with ShowDialog is not disposed on close, so the using block releases
            // it.
            using (var serverSelect = new ServerSelect())
            {
                serverSelect.ShowDialog();
                // A null or empty selection keeps whatever is already typed in the box.
                if (!string.IsNullOrEmpty(serverSelect.SelectedServer))
                {
                    this.ServerNameText.Text = serverSelect.SelectedServer;
                }
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // The text is stored exactly as entered, including an empty string.
            Settings.Default.ServerName = this.ServerNameText.Text;
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the label, text box and two buttons, and wires both Click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.ServerNameText = new TextBox();
            this.SearchServer = new Button();
            this.OkButton = new Button();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(14, 20);
            this.label1.Name = "label1";
            this.label1.Size = new Size(158, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "リザルトシステム　サーバー名";
            this.ServerNameText.Location = new Point(14, 48);
            this.ServerNameText.Margin = new Padding(3, 4, 3, 4);
            this.ServerNameText.Name = "ServerNameText";
            this.ServerNameText.Size = new Size(416, 27);
            this.ServerNameText.TabIndex = 1;
            this.SearchServer.Location = new Point(14, 92);
            this.SearchServer.Margin = new Padding(3, 4, 3, 4);
            this.SearchServer.Name = "SearchServer";
            this.SearchServer.Size = new Size(139, 60);
            this.SearchServer.TabIndex = 2;
            this.SearchServer.Text = "サーバー検索";
            this.SearchServer.UseVisualStyleBackColor = true;
            this.SearchServer.Click += new EventHandler(this.SearchServer_Click);
            this.OkButton.Location = new Point(291, 92);
            this.OkButton.Margin = new Padding(3, 4, 3, 4);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new Size(139, 60);
            this.OkButton.TabIndex = 3;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            base.AutoScaleDimensions = new SizeF(8f, 20f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(444, 168);
            base.Controls.Add(this.OkButton);
            base.Controls.Add(this.SearchServer);
            base.Controls.Add(this.ServerNameText);
            base.Controls.Add(this.label1);
            base.FormBorderStyle = FormBorderStyle.Fixed3D;
            base.Margin = new Padding(3, 4, 3, 4);
            base.Name = "ServerNameInput";
            this.Text = "サーバー名入力";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
