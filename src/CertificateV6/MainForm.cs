/*
 * Sets up the certificate mail-merge form: when it loads it reads the meet, fills the meet labels,
 * the program and class combos and the keyword grid, then syncs a local SQLite name table that is
 * shown for editing. MainForm_Load must run first, because CheckAndMakeDbFile and LoadClassData
 * both filter by meet.大会番号. A template workbook is chosen through SetHinagata, which stores the
 * path in Lblひな型.Text and calls CheckAndList to show which KeyWords keys each certificate sheet
 * contains. ValidateAndPromptHinagata uses that same label text to decide whether an output step
 * may go ahead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using Microsoft.Data.Sqlite;
using ResultSupport;

namespace CertificateV6
{
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
            // Subscribing here, before Load runs, means both handlers are already attached when
            // CheckAndMakeDbFile binds the name table to DgvNameChange.
            DgvNameChange.DataBindingComplete += DgvNameChange_DataBindingComplete;
            DgvNameChange.CellEndEdit += DgvNameChange_CellEndEdit;
           
            
            if (tabControl1 != null)
            {
                // With OwnerDrawFixed the tab headers are painted only by TabControl1_DrawItem, so
                // that handler must draw every tab.
                tabControl1.DrawMode = TabDrawMode.OwnerDrawFixed;
                tabControl1.DrawItem += TabControl1_DrawItem;
            }

            // Falls back to 0 when there is no tab control, so the field never holds the -1 of an
            // unselected control here.
            lastSelectedIndex = tabControl1?.SelectedIndex ?? 0;
           
        }
        /// <summary>
        /// Replaced in MainForm_Load by the instance that ResultUtilities.SetMeetData returns;
        /// until then it only holds defaults, such as a 大会番号 of 0.
        /// </summary>
        public MeetSettings meet = new MeetSettings();
        /// <summary>
        /// Filled in MainForm_Load by KeyWord.SetConst; its order sets the order in which
        /// CheckAndList lists the keys it finds.
        /// </summary>
        public List<KeyWord> KeyWords = new List<KeyWord>();

        private DataTable? syozokuOriginal;
        private int lastSelectedIndex;
        private bool suppressTabChangeHandling = false;

        private IContainer components;
        private Label 大会名;
        private ComboBox SelectProgram;
        private Label label1;
        private Label Lblkaijou;
        private Label LblKaisaibi;
        private Label label3;
        private Label Lblひな型;
        private Button BtnHinagata;
        private CheckBox CbxFinal;
        private DataGridView DgvResults;
        private Label label2;
        private Label label4;
        private Label label5;
        private NumericUpDown NudNumberOfList;
        private GroupBox GbTarget;
        private GroupBox GbOutput;
        private GroupBox GbSaveTo;
        private GroupBox GbPrize;
        private RadioButton RdRankAll;
        private RadioButton RdClassRank;
        private Label label6;
        private RadioButton RdSelected;
        private RadioButton RdDisplayed;
        private RadioButton RdAllRace;
        private RadioButton RdToExcel;
        private RadioButton RdToPdf;
        private RadioButton RdPrint;
        private RadioButton rdSaveAll;
        private RadioButton rdSaveSyumoku;
        private RadioButton rdSaveDantai;
        private Button BtnSaveTo;
        private Label LblSaveTo;
        private Button BtnExecute;
        private Button BtnPreview;
        private Button BtnClose;
        private RichTextBox RtbxKojin;
        private RichTextBox RtbxRelay;
        private Button BtnNext;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage ExName;
        private DataGridView dgvSougou;
        private GroupBox groupBox1;
        private RadioButton RdExcelSougou;
        private RadioButton rdSougouWomen;
        private RadioButton RdDisplayedTeam;
        private RadioButton RdSelectedTeam;
        private Button BtnCalcPoint;
        private Label label7;
        private Button BtnPreviewSougou;
        private Button BtnExecuteSougou;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private RadioButton RdPdfSougou;
        private RadioButton RdPrintSougou;
        private GroupBox GbSougouSaveTo;
        private RadioButton RdSougouSaveToAll;
        private RadioButton RdSougouSaveToTeam;
        private RadioButton rdSougouAll;
        private RadioButton rdSougouMen;
        private Button BtnSougouSaveTo;
        private Label LblSougouSaveTo;
        private RichTextBox RtbxTeam;
        private Label label8;
        private NumericUpDown NudNumberOfListSougou;
        private Label label9;
        private DateTimePicker dtpPrint;
        private Label label10;
        private ComboBox CbxClass;
        private TabPage tabPage4;
        private TabPage tabPage5;
        private DataGridView DgvKeyWord;
        private DataGridView DgvNameChange;
        private Label label11;
        private Button BtnReGenerate;
        private Button BtnSave;
        private DataGridView dgvSyozoku;
        private Button BtnApplySyozoku;
        private Button GetDataFromJSON;
        private Label label12;
        private Label label13;
        private Label label16;
        private Label label15;
        private NumericUpDown RelayPrint;
        private Label NowPrint;
        private Label label14;

        // メインフォームの Load イベント
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Version can be null; the null-conditional parts then print as empty, giving a title
            // ending in "Ver ..".
            Version? version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            Text = $"競技結果差込印刷 Ver {version?.Major}.{version?.Minor}.{version?.Build}";
            try
            {
                // Any exception here closes the form with no message; the return is needed because
                // Close does not stop the rest of Load from running.
                meet = ResultUtilities.SetMeetData(meet);
            }
            catch
            {
                Close();
                return;
            }
            // A meet number of 0 counts as "no meet loaded", so the form shows an error and closes
            // before touching any table keyed by meet.
            if (meet.大会番号 == 0)
            {
                MessageBox.Show("終了します。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }

            大会名.Text = meet.大会名１;
            Lblkaijou.Text = meet.会場_開催地;
            LblKaisaibi.Text = meet.開催日;
            SetProgram();

            // LoadClassData always adds key 0 for the overall ranking, so a Count of 1 means the
            // meet has no class rows at all.
            var classes = LoadClassData(meet.大会番号);
            if (classes.Count == 1)
            {
                // クラスが「全体」のみの場合にクラス別コンボを無効化する
                RdClassRank.Enabled = false;
                RdRankAll.Checked = true;
                GbPrize.Visible = false;
                CbxClass.Visible = false;
            }
            // The dictionary is wrapped in a BindingSource so the combo can bind its KeyValuePair
            // items, showing Value and returning the class number as Key.
            CbxClass.DataSource = new BindingSource(classes, null);
            CbxClass.DisplayMember = "Value";
            CbxClass.ValueMember = "Key";
            KeyWords = KeyWord.SetConst();

            // Columns are generated from the KeyWord properties; Row and Col are hidden because
            // only the key text, its description and the three usage flags are meant for the user.
            DgvKeyWord.DataSource = KeyWords;
            DgvKeyWord.ReadOnly = true;
            DgvKeyWord.Columns["Row"].Visible = false;
            DgvKeyWord.Columns["Col"].Visible = false;
            DgvKeyWord.Columns["Key"].HeaderText = "置換ワード";
            DgvKeyWord.Columns["Exp"].HeaderText = "説明";
            DgvKeyWord.Columns["Kojin"].HeaderText = "個人";
            DgvKeyWord.Columns["Relay"].HeaderText = "リレー";
            DgvKeyWord.Columns["Team"].HeaderText = "団体";
            DgvKeyWord.Columns["Key"].Width = 180;
            DgvKeyWord.Columns["Exp"].Width = 600;
            DgvKeyWord.Columns["Kojin"].Width = 80;
            DgvKeyWord.Columns["Relay"].Width = 80;
            DgvKeyWord.Columns["Team"].Width = 80;
            DgvKeyWord.RowHeadersVisible = false;
            DgvKeyWord.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);

            // Must run after meet is set, since every NameDB query is filtered by meet.大会番号.
            CheckAndMakeDbFile();
            dtpPrint.Value = DateTime.Now;
        }
        /// <summary>
        /// NameDB.sqlite3 のチェックと追加
        /// </summary>
        private void CheckAndMakeDbFile()
        {
            // The meet number is a short, so interpolating it into the SQL only ever inserts
            // digits.
            DataTable table = ResultUtilities.GetTableFromSQL(
                $"SELECT 大会番号,選手番号,氏名,氏名カナ,所属名称１,性別コード FROM 選手 WHERE 大会番号 = {meet.大会番号}");

            string exeFolder = AppDomain.CurrentDomain.BaseDirectory;
            // The name database lives next to the executable and is shared across meets, with rows
            // told apart by 大会コード.
            string tenkanFilePath = Path.Combine(exeFolder, $"NameDB.sqlite3");
            // The table is created only when the file itself is missing; an existing file is used
            // as it is.
            if (!File.Exists(tenkanFilePath))
            {
                using (var connection = new SqliteConnection($"Data Source={tenkanFilePath}"))
                {
                    connection.Open();
                    using (var command = new SqliteCommand(@"
                                            CREATE TABLE NameDB (
                                                大会コード TEXT,
                                                選手番号 INTEGER,
                                                正式氏名 TEXT,
                                                氏名 TEXT,
                                                氏名カナ TEXT,
                                                性別 TEXT,
                                                所属名称 TEXT
                                            );", connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
            using var conn = new SqliteConnection($"Data Source={tenkanFilePath}");
            conn.Open();

            // 該当大会が存在するか確認
            using var checkCmd = new SqliteCommand("SELECT COUNT(*) FROM NameDB WHERE 大会コード = @code;", conn);
            checkCmd.Parameters.AddWithValue("@code", meet.大会番号);

            // No rows for this meet means a first run, which inserts every competitor; otherwise
            // each competitor is inserted or refreshed one at a time.
            int count = Convert.ToInt32(checkCmd.ExecuteScalar());

            if (count == 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    // Any sex code other than 1 maps to 女子, e.g. 1 → 男子 and 2 → 女子; the cast needs
                    // the column to come back as a short.
                    var sex = (short)row["性別コード"] == 1 ? "男子" : "女子";
                    var name = row["氏名"]?.ToString()?.Trim() ?? string.Empty;
                    // 正式氏名 starts as a copy of 氏名, so a new row shows the same text in both
                    // columns until the user edits the formal name.
                    var formalName = row["氏名"]?.ToString()?.Trim() ?? string.Empty;
                    var kana = row["氏名カナ"]?.ToString()?.Trim() ?? string.Empty;
                    var org = row["所属名称１"]?.ToString()?.Trim() ?? string.Empty;

                    using var insertCmd = new SqliteCommand(
                        "INSERT INTO NameDB (大会コード, 選手番号, 氏名, 正式氏名, 氏名カナ, 性別, 所属名称) VALUES (@code, @num, @name, @formal, @kana, @sex, @org);", conn);

                    insertCmd.Parameters.AddWithValue("@code", meet.大会番号);
                    insertCmd.Parameters.AddWithValue("@num", row["選手番号"]);
                    insertCmd.Parameters.AddWithValue("@name", name);
                    insertCmd.Parameters.AddWithValue("@formal", formalName);
                    insertCmd.Parameters.AddWithValue("@kana", kana);
                    insertCmd.Parameters.AddWithValue("@sex", sex);
                    insertCmd.Parameters.AddWithValue("@org", org);

                    insertCmd.ExecuteNonQuery();
                }
            }
            else
            {
                // 既存データを参照しつつ、不足分を追加 + 最新情報に更新
                foreach (DataRow row in table.Rows)
                {
                    // Converted once so that the lookup and the update below both use the same
                    // integer key.
                    int playerNo = Convert.ToInt32(row["選手番号"]);
                    
                    // 大会＋選手番号で存在確認
                    using var findCmd = new SqliteCommand(
                        "SELECT count(*) FROM NameDB WHERE 選手番号 = @num AND 大会コード = @code;", conn);
                    findCmd.Parameters.AddWithValue("@num", playerNo);
                    findCmd.Parameters.AddWithValue("@code", meet.大会番号);
                    // Reuses count; from here on it holds the match count for this one competitor,
                    // not for the whole meet.
                    count = Convert.ToInt32(findCmd.ExecuteScalar());

                    // 最新データを用意
                    var sex = (short)row["性別コード"] == 1 ? "男子" : "女子";
                    var name = row["氏名"]?.ToString()?.Trim() ?? string.Empty;
                    var formalName = row["氏名"]?.ToString()?.Trim() ?? string.Empty;
                    var kana = row["氏名カナ"]?.ToString()?.Trim() ?? string.Empty;
                    var org = row["所属名称１"]?.ToString()?.Trim() ?? string.Empty;

                    if (count == 0)
                    {
                        using var insertCmd = new SqliteCommand(
                            "INSERT INTO NameDB (大会コード, 選手番号, 氏名, 正式氏名, 氏名カナ, 性別, 所属名称) VALUES (@code, @num, @name, @formal, @kana, @sex, @org);", conn);

                        insertCmd.Parameters.AddWithValue("@code", meet.大会番号);
                        insertCmd.Parameters.AddWithValue("@num", row["選手番号"]);
                        insertCmd.Parameters.AddWithValue("@name", name);
                        insertCmd.Parameters.AddWithValue("@formal", formalName);
                        insertCmd.Parameters.AddWithValue("@kana", kana);
                        insertCmd.Parameters.AddWithValue("@sex", sex);
                        insertCmd.Parameters.AddWithValue("@org", org);

                        insertCmd.ExecuteNonQuery();
                    }
                    else
                    {
                        // 既存データを最新情報に更新（正式氏名は保持）
                        using var updateCmd = new SqliteCommand(
                            "UPDATE NameDB SET 氏名 = @name, 氏名カナ = @kana, 所属名称 = @org, 性別 = @sex WHERE 選手番号 = @num AND 大会コード = @code;", conn);

                        updateCmd.Parameters.AddWithValue("@name", name);
                        updateCmd.Parameters.AddWithValue("@kana", kana);
                        updateCmd.Parameters.AddWithValue("@org", org);
                        updateCmd.Parameters.AddWithValue("@sex", sex);
                        updateCmd.Parameters.AddWithValue("@num", playerNo);
                        updateCmd.Parameters.AddWithValue("@code", meet.大会番号);

                        updateCmd.ExecuteNonQuery();
                    }
                }
            }

            // DataGridView の表示更新
            using var selectCmd = new SqliteCommand(
                "SELECT 選手番号,正式氏名,氏名,氏名カナ,性別,所属名称 FROM NameDB WHERE 大会コード = @code ORDER BY 選手番号;", conn);
            selectCmd.Parameters.AddWithValue("@code", meet.大会番号);
            using var reader = selectCmd.ExecuteReader();

            var dt = new DataTable();
            dt.Load(reader);

            // Binding here raises DataBindingComplete on the handler attached in the constructor.
            DgvNameChange.DataSource = dt;
            DgvNameChange.Columns["選手番号"].HeaderText = "選手番号";
            DgvNameChange.Columns["選手番号"].Width = 80;
            DgvNameChange.Columns["選手番号"].ReadOnly = true;
            DgvNameChange.Columns["選手番号"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
           

            DgvNameChange.Columns["正式氏名"].HeaderText = "正式氏名";
            DgvNameChange.Columns["正式氏名"].Width = 170;
            // 正式氏名 is the only editable column and is tinted so it stands out; every other column
            // only mirrors the source data.
            DgvNameChange.Columns["正式氏名"].ReadOnly = false;
            DgvNameChange.Columns["正式氏名"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            DgvNameChange.Columns["正式氏名"].DefaultCellStyle.BackColor = Color.LightCoral;


            DgvNameChange.Columns["氏名"].HeaderText = "氏名";       
            DgvNameChange.Columns["氏名"].Width = 170;
            DgvNameChange.Columns["氏名"].ReadOnly = true;
            DgvNameChange.Columns["氏名"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            DgvNameChange.Columns["氏名カナ"].HeaderText = "氏名カナ";
            DgvNameChange.Columns["氏名カナ"].Width = 180;
            DgvNameChange.Columns["氏名カナ"].ReadOnly = true;
            DgvNameChange.Columns["氏名カナ"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            DgvNameChange.Columns["性別"].HeaderText = "性別";
            DgvNameChange.Columns["性別"].Width = 75;
            DgvNameChange.Columns["性別"].ReadOnly = true;
            DgvNameChange.Columns["性別"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            DgvNameChange.Columns["所属名称"].HeaderText = "所属名称";
            DgvNameChange.Columns["所属名称"].Width = 300;
            DgvNameChange.Columns["所属名称"].ReadOnly = true;
            DgvNameChange.Columns["所属名称"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            DgvNameChange.RowTemplate.Height = 40;
            DgvNameChange.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        // MainForm の SetProgram メソッド
        private void SetProgram()
        {
            SelectProgram.Items.Clear();
            // A missing meet number closes the form instead of running the program query.
            if (RSS_Settings.MeetNo == null)
            {
                Close();
            }
            // プログラム情報取得SQL
            var table = DbHelper.GetTable("SELECT * FROM プログラム LEFT JOIN クラス ON クラス.クラス番号 = プログラム.クラス番号 AND クラス.大会番号 = プログラム.大会番号 WHERE プログラム.大会番号 = @meetNo ORDER BY 表示用競技番号", new Dictionary<string, object>
                {
                    { "@meetNo", RSS_Settings.MeetNo }
                });

            // Items are Programs objects, so the combo shows their FullNameLong property.
            SelectProgram.ValueMember = "表示用競技番号";
            SelectProgram.DisplayMember = "FullNameLong";
            if (table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    Programs program = new Programs();
                    program.SetData(row);
                    // 組 is reset to 0 on each program put in the list.
                    program.組 = 0;
                    // With CbxFinal unchecked every program is added; with it checked only
                    // programs whose IsFinal is true are added.
                    if(CbxFinal.Checked == false || program.IsFinal == true)

                    {
                        SelectProgram.Items.Add(program);
                    }
                }
                // With CbxFinal checked, a meet with no finals yet leaves the list empty.
                if (SelectProgram.Items.Count > 0) SelectProgram.SelectedIndex = 0;
            }
            else
            {
                // A meet with no programs at all closes the form.
                Close();
            }
        }

        /// <summary>
        /// ひな型ファイルの設定
        /// </summary>
        private void SetHinagata()
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "Excel Files|*.xlsx",
                Title = "ひな型ファイルを選択してください"
            };

            // Cancelling leaves both the stored template path and the keyword lists unchanged.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                Lblひな型.Text = openFileDialog.FileName;
                CheckAndList(openFileDialog.FileName);
            }
        }

        private void CheckAndList(string fileName)
        {
            // Maps each certificate sheet name to the box that lists the keywords found on that
            // sheet.
            var targets = new (string sheetName, RichTextBox target)[]
            {
                ("個人賞状", RtbxKojin),
                ("リレー賞状", RtbxRelay),
                ("団体賞状", RtbxTeam),
            };

            // Clears first, so a bad path, a missing sheet or a read error leaves the affected
            // boxes empty instead of showing an older template's keys.
            foreach (var (_, target) in targets)
            {
                target.Clear();
            }

            if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
            {
                return;
            }

            try
            {
                // FileShare.ReadWrite lets the workbook be read even while another program has it
                // open for editing.
                using var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using var workbook = new XLWorkbook(stream);

                foreach (var (sheetName, target) in targets)
                {
                    if (!workbook.TryGetWorksheet(sheetName, out var worksheet))
                    {
                        continue;
                    }

                    // The set drops repeats, so a key used in many cells is listed once.
                    var foundKeys = new HashSet<string>(StringComparer.Ordinal);

                    foreach (var cell in worksheet.CellsUsed())
                    {
                        var value = cell.GetString();
                        foreach (var keyWord in KeyWords)
                        {
                            // This is an ordinal substring match, so a cell holding a longer key
                            // also counts as a hit for any shorter key contained inside it.
                            if (value.Contains(keyWord.Key, StringComparison.Ordinal))
                            {
                                foundKeys.Add(keyWord.Key);
                            }
                        }
                    }

                    // The output follows KeyWords order, not cell order; e.g. with KeyWords A, B,
                    // C and a sheet using C then A, the box shows "A、C".
                    target.Text = string.Join("、", KeyWords.Where(keyWord => foundKeys.Contains(keyWord.Key)).Select(keyWord => keyWord.Key));
                }
            }
            catch
            {
                // ひな型未選択やレイアウト不一致で落ちないようにし、表示クリア済みの状態を維持する
            }
        }

        /// <summary>
        /// ひな型ファイルの存在確認と、未指定時の確認ダイアログ表示
        /// </summary>
        /// <returns>続行できる場合は true、中止する場合は false</returns>
        private bool ValidateAndPromptHinagata()
        {
            // Any non-empty label text counts as a chosen template.
            if (!string.IsNullOrEmpty(Lblひな型.Text))
            {
                return true;
            }

            var result = MessageBox.Show(
                "ひな型ファイルが指定されていません。\nひな型ファイルを選択しますか？",
                "ひな型ファイル未指定",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                SetHinagata();
                // If the dialog was cancelled the label stays empty, so this returns false and the
                // caller stops.
                return !string.IsNullOrEmpty(Lblひな型.Text);
            }

            return false;
        }

        private static Dictionary<int, string> LoadClassData(short taikaiNo)
        {
            DataTable dt = ResultUtilities.GetTableFromSQL(
                $"SELECT クラス番号, クラス名称 FROM クラス WHERE 大会番号 = {taikaiNo}");

            var classes = new Dictionary<int, string>();
            // Key 0 is reserved for the overall (全体) entry that MainForm_Load checks for.
            classes.Add(0, "全体");

            foreach (DataRow row in dt.Rows)
            {
                int classNo = Convert.ToInt32(row["クラス番号"]);
                string className = row["クラス名称"]?.ToString() ?? string.Empty;
                // The indexer overwrites instead of throwing, so a class numbered 0 would replace
                // 全体 and a repeated number keeps the last name read.
                classes[classNo] = className;
            }

            return classes;
        }

        private void SelectProgram_SelectedIndexChanged(object sender, EventArgs e)

        {
            //プログラム番号が切り替わった時の更新
            RefreshList();
        }
    }
}
