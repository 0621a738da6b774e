/*
 * Offers the SQL Server instances found by SqlDataSourceEnumerator in a drop-down and exposes the
 * chosen one through SelectedServer. The list is filled on load with the first entry preselected,
 * and each selection change updates SelectedServer. When exactly one instance is found, the form
 * closes itself during load, so the caller gets that name without any input.
 */
namespace AAA_Result_Base
{
    using Microsoft.Data.Sql;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System;
    using System.Windows.Forms;

    public class ServerSelect : Form
    {
        private IContainer components;
        private Button BackToMeetSelect;
        private ComboBox ServerList;

        /// <summary>
        /// This stays empty when no instance is found, because nothing is ever selected in that
        /// case.
        /// </summary>
        public string SelectedServer { get; private set; } = string.Empty;

        public ServerSelect()
        {
            InitializeComponent();
        }

        private void ServerSelect_Load(object sender, EventArgs e)
        {
            LoadSqlServers();
            if (ServerList.Items.Count == 1)
            {
                // Closing from inside Load ends the form before the user can act; SelectedServer
                // already holds the single entry by this point.
                base.Close();
            }
        }

        private void LoadSqlServers()
        {
            DataTable dataSources = SqlDataSourceEnumerator.Instance.GetDataSources();
            foreach (DataRow row in dataSources.Rows)
            {
                string serverName = row["ServerName"]?.ToString() ?? string.Empty;
                string instanceName = row["InstanceName"]?.ToString() ?? string.Empty;
                // An instance name is appended after a backslash. ServerName PC01 with
                // InstanceName SQLEXPRESS gives PC01\SQLEXPRESS, and an empty instance gives just
                // PC01.
                string item = string.IsNullOrEmpty(instanceName) ? serverName : (serverName + @"\" + instanceName);
                this.ServerList.Items.Add(item);
            }
            if (this.ServerList.Items.Count > 0)
            {
                // Setting SelectedIndex raises SelectedIndexChanged, whose handler already updates
                // SelectedServer; the next line assigns the same value again.
                this.ServerList.SelectedIndex = 0;
                this.SelectedServer = this.ServerList.SelectedItem?.ToString();
            }
        }

        private void ServerList_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SelectedServer = this.ServerList.SelectedItem?.ToString();
        }

        private void BackToMeetSelect_Click(object sender, EventArgs e)
        {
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

        private void InitializeComponent()
        {
            this.BackToMeetSelect = new Button();
            this.ServerList = new ComboBox();
            base.SuspendLayout();
            this.BackToMeetSelect.Location = new Point(430, 108);
            this.BackToMeetSelect.Margin = new Padding(3, 4, 3, 4);
            this.BackToMeetSelect.Name = "BackToMeetSelect";
            this.BackToMeetSelect.Size = new Size(225, 84);
            this.BackToMeetSelect.TabIndex = 3;
            this.BackToMeetSelect.Text = "大会選択に戻る";
            this.BackToMeetSelect.UseVisualStyleBackColor = true;
            this.BackToMeetSelect.Click += new EventHandler(this.BackToMeetSelect_Click);
            this.ServerList.Font = new Font("Yu Gothic UI", 18f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.ServerList.FormattingEnabled = true;
            this.ServerList.Location = new Point(14, 16);
            this.ServerList.Margin = new Padding(3, 4, 3, 4);
            this.ServerList.Name = "ServerList";
            this.ServerList.Size = new Size(641, 49);
            this.ServerList.TabIndex = 2;
            this.ServerList.SelectedIndexChanged += new EventHandler(this.ServerList_SelectedIndexChanged);
            base.AutoScaleDimensions = new SizeF(8f, 20f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(669, 208);
            base.Controls.Add(this.BackToMeetSelect);
            base.Controls.Add(this.ServerList);
            base.FormBorderStyle = FormBorderStyle.Fixed3D;
            base.Margin = new Padding(3, 4, 3, 4);
            base.Name = "ServerSelect";
            this.Text = "ServerSelect";
            base.Load += new EventHandler(this.ServerSelect_Load);
            base.ResumeLayout(false);
        }
    }
}
