/*
 * Lists the meets stored on a SQL Server and records the one the user picks. On load it takes the
 * server name from the saved settings and tests the connection. If the name is blank or the test
 * fails, it shows the ServerNameInput dialog, and it then fills the grid through SetMeetList. The
 * load test and SetMeetList both write the connection string, server name and provider into the
 * shared RSS_Settings. A double-click or the select button stores the chosen meet number in
 * RSS_Settings.MeetNo and closes the form, and whatever is in the server box at closing is saved
 * back to the settings.
 */
namespace AAA_Result_Base
{
    using CertificateV6.Properties;
    using ClosedXML.Excel;
    using Microsoft.Data.Sql;
    using Microsoft.Data.SqlClient;
    using ResultSupport;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    public class MeetSelect : Form
    {
        private IContainer components;
        private Button ReselectServer;
        private TextBox ServerNameText;
        private Label label1;
        private DataGridView MeetList;
        private Button CloseForm;
        private Button SelectMeet;

        public MeetSelect()
        {
            this.InitializeComponent();
            // CellDoubleClick and FormClosing are wired here rather than in InitializeComponent;
            // double-click selection and saving the server name both depend on these two handlers
            // staying attached.
            this.MeetList.CellDoubleClick += new DataGridViewCellEventHandler(this.MeetList_CellDoubleClick);
            base.FormClosing += new FormClosingEventHandler(this.MeetSelect_FormClosing);
        }

        private void MeetSelect_Load(object sender, EventArgs e)
        {
            this.ServerNameText.Text = CertificateV6.Properties.Settings.Default.ServerName;
            // A blank saved name skips the connection test: the dialog is shown first, and the
            // setting is read again after it closes, so the grid is loaded from whatever name the
            // setting then holds.
            if (this.ServerNameText.Text == string.Empty)
            {
                new CertificateV6.ServerNameInput().ShowDialog();
                this.ServerNameText.Text = CertificateV6.Properties.Settings.Default.ServerName;
                this.SetMeetList();
            }
            else
            {
                // RSS_Settings is filled before the test, and SetMeetList fills it again from the
                // text box, so after a fallback dialog the shared values follow the new name
                // rather than the one that failed.
                string connectionString = "Server=" + this.ServerNameText.Text + ";User ID=Sw;Password=;TrustServerCertificate=True;";
                RSS_Settings.ConnectionString = connectionString;
                RSS_Settings.ServerName = this.ServerNameText.Text;
                RSS_Settings.DbProvider = DbProviderType.SqlServer;
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    try
                    {
                        // Opening and closing at once only tests whether the server can be
                        // reached. Any exception sends the user to the dialog, and SetMeetList
                        // still runs afterwards; if the new name also fails, SetMeetList shows its
                        // own error message.
                        connection.Open();
                        connection.Close();
                    }
                    catch (Exception)
                    {
                        connection.Close();
                        new CertificateV6.ServerNameInput().ShowDialog();
                        this.ServerNameText.Text = CertificateV6.Properties.Settings.Default.ServerName;
                    }
                    this.SetMeetList();
                }
            }
        }

        private void MeetSelect_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This runs on every close path, including the close after a meet is picked, so a name
            // typed by hand into the box is kept even if SetMeetList never ran with it.
            CertificateV6.Properties.Settings.Default.ServerName = this.ServerNameText.Text;
            CertificateV6.Properties.Settings.Default.Save();
        }

        private void ReselectServer_Click(object sender, EventArgs e)
        {
            new CertificateV6.ServerNameInput().ShowDialog();
            this.ServerNameText.Text = CertificateV6.Properties.Settings.Default.ServerName;
            this.SetMeetList();
        }

        private void SetMeetList()
        {
            string connectionString = "Server=" + this.ServerNameText.Text + ";User ID=Sw;Password=;TrustServerCertificate=True;";
            RSS_Settings.ConnectionString = connectionString;
            RSS_Settings.ServerName = this.ServerNameText.Text;
            RSS_Settings.DbProvider = DbProviderType.SqlServer;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                try
                {
                    connection.Open();
                    // Only rows with a meet number above zero are listed. The four selected
                    // columns are addressed by index below, so the select list must keep this
                    // order; SelectMeetAtRow reads the meet number from column 0.
                    SqlDataAdapter adapter = new SqlDataAdapter("SELECT 大会番号, 大会名１, 始期間, 終期間 FROM 大会設定 WHERE 大会番号 > 0", connection);
                    DataTable dataTable = new DataTable();
                    adapter.Fill(dataTable);
                    this.MeetList.DataSource = dataTable;
                    this.MeetList.AllowUserToAddRows = false;
                    this.MeetList.RowHeadersVisible = false;
                    this.MeetList.AllowUserToResizeRows = false;
                    // Header text and widths can only be set after DataSource is assigned, because
                    // the grid builds its columns from the bound table.
                    this.MeetList.Columns[0].HeaderText = "番号";
                    this.MeetList.Columns[1].HeaderText = "大会名";
                    this.MeetList.Columns[2].HeaderText = "開始日";
                    this.MeetList.Columns[3].HeaderText = "終了日";
                    this.MeetList.Columns[0].Width = 50;
                    this.MeetList.Columns[1].Width = 420;
                    this.MeetList.Columns[2].Width = 120;
                    this.MeetList.Columns[3].Width = 120;
                }
                catch (Exception exception)
                {
                    // On failure the grid keeps its previous contents, while RSS_Settings already
                    // holds the values set at the top of this method.
                    MessageBox.Show("データの取得中にエラーが発生しました: " + exception.Message);
                }
            }
        }

        private void MeetList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 when the column header is double-clicked, and a header click must not
            // select a meet.
            if (e.RowIndex >= 0)
            {
                SelectMeetAtRow(e.RowIndex);
            }
        }

        private void SelectMeetAtRow(int rowIndex)
        {
            // A DBNull cell is not null here: its ToString gives an empty string, which fails
            // TryParse and shows the second message instead. A cell holding 12 becomes "12" and
            // then 12.
            object cellValue = this.MeetList.Rows[rowIndex].Cells[0].Value;
            if (cellValue == null)
            {
                MessageBox.Show("選択されたセルの値が null です。");
                return;
            }
            if (!int.TryParse(cellValue.ToString() ?? string.Empty, out int result))
            {
                MessageBox.Show("選択されたセルの値を整数に変換できません。");
            }
            else
            {
                // The meet number is stored before ResultUtilities.ChechVersion is called and the
                // form closes, so code that reads RSS_Settings afterwards sees the pick.
                RSS_Settings.MeetNo = result;
                ResultUtilities.ChechVersion();
                base.Close();
            }
        }

        private void CloseForm_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void MeetList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void SelectMeet_Click(object sender, EventArgs e)
        {
            // With no current cell the index falls back to -1, and the user is told that no row is
            // selected.
            int rowIndex = this.MeetList.CurrentCell?.RowIndex ?? -1;
            if (rowIndex >= 0)
            {
                SelectMeetAtRow(rowIndex);
            }
            else
            {
                MessageBox.Show("行が選択されていません。");
            }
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
        /// The grid is anchored on all four sides so it grows with the form, it is read-only with
        /// whole-row selection, and the three buttons sit in a column to its right.
        /// </summary>
        private void InitializeComponent()
        {
            this.ReselectServer = new Button();
            this.ServerNameText = new TextBox();
            this.label1 = new Label();
            this.MeetList = new DataGridView();
            this.CloseForm = new Button();
            this.SelectMeet = new Button();
            ((ISupportInitialize)this.MeetList).BeginInit();
            base.SuspendLayout();
            this.ReselectServer.Location = new Point(788, 47);
            this.ReselectServer.Margin = new Padding(3, 4, 3, 4);
            this.ReselectServer.Name = "ReselectServer";
            this.ReselectServer.Size = new Size(139, 75);
            this.ReselectServer.TabIndex = 0;
            this.ReselectServer.Text = "サーバー再選択";
            this.ReselectServer.UseVisualStyleBackColor = true;
            this.ReselectServer.Click += new EventHandler(this.ReselectServer_Click);
            this.ServerNameText.Location = new Point(167, 8);
            this.ServerNameText.Margin = new Padding(3, 4, 3, 4);
            this.ServerNameText.Name = "ServerNameText";
            this.ServerNameText.Size = new Size(371, 27);
            this.ServerNameText.TabIndex = 1;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(14, 12);
            this.label1.Name = "label1";
            this.label1.Size = new Size(158, 20);
            this.label1.TabIndex = 2;
            this.label1.Text = "リザルトシステム　サーバー";
            this.MeetList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.MeetList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.MeetList.Location = new Point(14, 47);
            this.MeetList.Margin = new Padding(3, 4, 3, 4);
            this.MeetList.Name = "MeetList";
            this.MeetList.ReadOnly = true;
            this.MeetList.RowHeadersWidth = 62;
            this.MeetList.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.MeetList.Size = new Size(768, 537);
            this.MeetList.TabIndex = 3;
            this.MeetList.CellContentClick += new DataGridViewCellEventHandler(this.MeetList_CellContentClick);
            this.CloseForm.Location = new Point(788, 509);
            this.CloseForm.Margin = new Padding(3, 4, 3, 4);
            this.CloseForm.Name = "CloseForm";
            this.CloseForm.Size = new Size(139, 75);
            this.CloseForm.TabIndex = 4;
            this.CloseForm.Text = "選択せず終了";
            this.CloseForm.UseVisualStyleBackColor = true;
            this.CloseForm.Click += new EventHandler(this.CloseForm_Click);
            this.SelectMeet.Location = new Point(788, 193);
            this.SelectMeet.Margin = new Padding(3, 4, 3, 4);
            this.SelectMeet.Name = "SelectMeet";
            this.SelectMeet.Size = new Size(139, 75);
            this.SelectMeet.TabIndex = 5;
            this.SelectMeet.Text = "大会選択";
            this.SelectMeet.UseVisualStyleBackColor = true;
            this.SelectMeet.Click += new EventHandler(this.SelectMeet_Click);
            base.AutoScaleDimensions = new SizeF(8f, 20f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(939, 600);
            base.Controls.Add(this.SelectMeet);
            base.Controls.Add(this.CloseForm);
            base.Controls.Add(this.MeetList);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.ServerNameText);
            base.Controls.Add(this.ReselectServer);
            base.Margin = new Padding(3, 4, 3, 4);
            base.Name = "MeetSelect";
            this.Text = "大会選択";
            base.Load += new EventHandler(this.MeetSelect_Load);
            ((ISupportInitialize)this.MeetList).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
