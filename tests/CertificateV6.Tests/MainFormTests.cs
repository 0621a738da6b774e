using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ResultSupport;
using Xunit;

namespace CertificateV6.Tests
{
    /// <summary>
    /// Opens the main window on the stand-in's sample meet, as the program does after MeetSelect.
    /// </summary>
    [Collection("database")]
    public abstract class MainWindowTest : IDisposable
    {
        protected readonly StandInServer server;
        protected readonly MainForm form;
        /// <summary>
        /// A new name for each test instance, so leftover files from one test never count in
        /// another.
        /// </summary>
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "certificates-" + Guid.NewGuid().ToString("N"));

        protected MainWindowTest(StandInServer server)
        {
            this.server = server;
            // Runs before the form is created, because the form loads the meet when it is shown.
            server.Use();
            Directory.CreateDirectory(folder);
            form = new MainForm();
            form.Show();
            // Lets the form's load and first layout run before the test looks at any control.
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
            // Deletes recursively, including the subfolders made by saving per race or per club.
            Directory.Delete(folder, true);
        }

        protected T Control<T>(string name) => Reflect.Get<T>(form, name);

        protected DataTable Results => (DataTable)Control<DataGridView>("DgvResults").DataSource;

        protected void ShowRace(short raceNo)
        {
            var list = Control<ComboBox>("SelectProgram");
            // Single throws when the race is not in the list, for example when only finals are
            // listed.
            list.SelectedItem = list.Items.Cast<Programs>().Single(p => p.競技番号 == raceNo);
        }

        protected void ShowTab(string page)
        {
            Control<TabControl>("tabControl1").SelectedTab = Control<TabPage>(page);
            // Tab-change handlers and grid filling run before the test goes on.
            Application.DoEvents();
        }

        /// <summary>
        /// Convert is used because the rank column need not hold Int64 values.
        /// </summary>
        protected static long[] Ranks(DataTable table) => table.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["Rank"])).ToArray();
    }

    public class MainFormTests : MainWindowTest
    {
        public MainFormTests(StandInServer server) : base(server) { }

        [Fact]
        public void Load_ShowsTheMeetItsRacesClassesAndKeywords()
        {
            Assert.StartsWith("競技結果差込印刷 Ver 6.0.0", form.Text);
            Assert.Equal("第1回 みなと市民水泳競技大会", Control<Label>("大会名").Text);
            Assert.Equal("みなと市総合プール", Control<Label>("Lblkaijou").Text);
            Assert.Equal("2026/07/20 ～ 2026/07/21", Control<Label>("LblKaisaibi").Text);
            Assert.Equal(6, Control<ComboBox>("SelectProgram").Items.Count);
            Assert.Equal(new[] { "全体", "小学生", "一般" }, Control<ComboBox>("CbxClass").Items.Cast<KeyValuePair<int, string>>().Select(c => c.Value));
            // Mono makes the grid's columns anew when the hidden tab is first shown, so its headings are read before that.
            var keywords = Control<DataGridView>("DgvKeyWord");
            Assert.Equal("置換ワード", keywords.Columns["Key"].HeaderText);
            Assert.False(keywords.Columns["Row"].Visible);
            ShowTab("ExName");
            // The keyword grid lists exactly the constant keywords.
            Assert.Equal(KeyWord.SetConst().Count, keywords.Rows.Count);
            ShowTab("tabPage4");
            Assert.Equal(19, Control<DataGridView>("DgvNameChange").Rows.Count);
            Assert.Equal(DateTime.Today, Control<DateTimePicker>("dtpPrint").Value.Date);
        }

        [Fact]
        public void Load_WithoutAMeetReportsAndCloses()
        {
            RSS_Settings.MeetNo = null;
            using (var dialogs = new Dialogs())
            using (var other = new MainForm())
            {
                other.Show();
                Application.DoEvents();
                Assert.Equal(new[] { "終了します。" }, dialogs.Messages);
                // Either a closed or a hidden form passes, since both stop the window from being
                // used.
                Assert.True(other.IsDisposed || !other.Visible);
            }
        }

        [Fact]
        public void RaceList_ListsFinalsOnlyAndSteps()
        {
            var list = Control<ComboBox>("SelectProgram");
            Control<CheckBox>("CbxFinal").Checked = true;
            // Race 3 is not a final, so the list has five races and starts on the first one.
            Assert.Equal(new short[] { 1, 2, 4, 5, 6 }, list.Items.Cast<Programs>().Select(p => p.競技番号));
            Assert.Equal(0, list.SelectedIndex);
            Reflect.Click(form, "BtnNext");
            Assert.Equal(2, ((Programs)list.SelectedItem).競技番号);
            list.SelectedIndex = 4;
            // At the last index, Next stays put instead of wrapping around.
            Reflect.Click(form, "BtnNext");
            Assert.Equal(4, list.SelectedIndex);
            Control<CheckBox>("CbxFinal").Checked = false;
            Assert.Equal(6, list.Items.Count);

            // Before any final: the list is empty.
            var meet = new Dictionary<string, object> { { "@meetNo", RSS_Settings.MeetNo } };
            // Marks every race with code 1, so none counts as a final.
            DbHelper.ExecuteScalar("UPDATE プログラム SET 予決コード = 1 WHERE 大会番号 = @meetNo", meet);
            try
            {
                Control<CheckBox>("CbxFinal").Checked = true;
                Assert.Empty(list.Items);
            }
            finally
            {
                // Puts back the sample codes: race 3 gets 1, race 4 gets 3, and the others get 5;
                // codes 3 and 5 count as finals above.
                DbHelper.ExecuteScalar("UPDATE プログラム SET 予決コード = CASE 競技番号 WHEN 3 THEN 1 WHEN 4 THEN 3 ELSE 5 END WHERE 大会番号 = @meetNo", meet);
            }
        }

        [Fact]
        public void Placings_RankOverallOrByClassUpToTheChosenPlace()
        {
            ShowRace(1);
            // Overall: the class 2 swimmer is 1st, the tie is 6th, and the 9th is cut. Rows keep class order.
            Assert.Equal(new long[] { 2, 3, 4, 5, 6, 6, 8, 1 }, Ranks(Results));
            Assert.Equal("橋本 大和", Results.Rows[7]["選手名"]);
            Control<NumericUpDown>("NudNumberOfList").Value = 6;
            // A limit of 6 drops the 8th place row but keeps both tied 6th places.
            Assert.Equal(new long[] { 2, 3, 4, 5, 6, 6, 1 }, Ranks(Results));
            Control<RadioButton>("RdClassRank").Checked = true;
            // Ranked within classes, the first class runs 1 to 5 with the tie at 5th, and the
            // other class's swimmer is 1st on their own.
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 5, 1 }, Ranks(Results));
            Assert.Equal("一般", Results.Rows[6]["クラス名称"]);
            Assert.Contains(Control<DataGridView>("DgvResults").Columns.Cast<DataGridViewColumn>(), c => c.DataPropertyName == "組");

            ShowRace(2);
            // The disqualified swimmer and the open entry are not placed.
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6 }, Ranks(Results));
            Assert.DoesNotContain(Control<DataGridView>("DgvResults").Columns.Cast<DataGridViewColumn>(), c => c.DataPropertyName == "組");
        }

        [Fact]
        public void Placings_ShowRelayTeamsWithTheirSwimmers()
        {
            ShowRace(6);
            Assert.Equal(new long[] { 1, 2 }, Ranks(Results));
            Assert.Equal("青葉クラブ", Results.Rows[0]["チーム名"]);
            // The four swimmers of the winning relay team come back in leg order.
            Assert.Equal(new object[] { "井上 葵", "木村 陽菜", "林 凛", "清水 芽衣" },
                new[] { "第１泳者名", "第２泳者名", "第３泳者名", "第４泳者名" }.Select(c => Results.Rows[0][c]));
            Assert.Contains(Control<DataGridView>("DgvResults").Columns.Cast<DataGridViewColumn>(), c => c.DataPropertyName == "第４泳者名");
        }
        /// <summary>
        /// Calls the private replacement with the race's selected program and one results row, as
        /// the certificate output does.
        /// </summary>
        private string Value(string key, short raceNo, int row)
        {
            ShowRace(raceNo);
            var program = Control<ComboBox>("SelectProgram").SelectedItem;
            return (string)Reflect.Call(form, "GetReplaceValue", key, Results.Rows[row], program);
        }

        [Fact]
        public void GetReplaceValue_FillsPlaceTimeDateAgeAndNames()
        {
            // Race 1, row 0 is 山田 太郎: 2nd overall, 31.85 with a new record, born 2014/05/10.
            Assert.Equal("第2位", Value("【順位】", 1, 0));
            Assert.Equal("第2位", Value("【順位優勝】", 1, 0));
            Assert.Equal("優勝", Value("【順位優勝】", 1, 7));
            Assert.Equal("2", Value("【順位数字】", 1, 0));
            // The time is padded with a space on each side.
            Assert.Equal(" 31.85 ", Value("【タイム】", 1, 0));
            Assert.Equal(" 1分00秒55 ", Value("【タイム分秒】", 4, 1));
            Assert.Equal("（大会新）", Value("【（新記録）】", 1, 0));
            Assert.Equal("", Value("【（新記録）】", 1, 1));
            Assert.Equal("2026年07月20日", Value("【日付西暦】", 1, 0));
            // Race 4 is held on the meet's second day, so its date is the 21st.
            Assert.Equal("令和8年7月21日", Value("【日付和暦】", 4, 0));
            Assert.Equal("8", Value("【和暦年】", 1, 0));
            Assert.Equal("7", Value("【月】", 1, 0));
            // The base date 2026/04/01 comes before the birthday in 2026.
            Assert.Equal("11", Value("【年齢】", 1, 0));
            Assert.Equal("小学", Value("【学校】", 1, 0));
            Assert.Equal("小", Value("【学】", 1, 0));
            Assert.Equal("みなとSC", Value("【所属】", 1, 0));
            Assert.Equal("みなとスイミングクラブ", Value("【正式所属名】", 1, 0));
            Assert.Equal("小学生", Value("【クラス】", 1, 0));
            Assert.Equal("No.1 男子小学生 50m 自由形 タイム決勝", Value("【競技タイトル】", 1, 0));
            // An unknown keyword becomes empty rather than staying in the text.
            Assert.Equal("", Value("【不明】", 1, 0));

            ShowTab("tabPage4");
            var names = (DataTable)Control<DataGridView>("DgvNameChange").DataSource;
            // Editing the name table in memory changes the formal name at once, both for the
            // swimmer and for the same swimmer as a relay's first leg.
            names.Select("選手番号 = 1")[0]["正式氏名"] = "山田 太郞";
            Assert.Equal("山田 太郞", Value("【正式氏名】", 1, 0));
            Assert.Equal("山田 太郞", Value("【第一泳者正式】", 5, 0));
            Assert.Equal("みなとSC", Value("【チーム名】", 5, 0));
            Assert.Equal("高橋 翔", Value("【第4泳者】", 5, 0));
            Assert.Equal("第1位", Value("【順位】", 5, 0));
        }

        [Fact]
        public void Template_ChoiceListsTheKeywordsOfEachSheet()
        {
            using (var book = new ClosedXML.Excel.XLWorkbook())
            {
                // The relay sheet is left out on purpose, so its list must come out empty.
                book.AddWorksheet("個人賞状").Cell(2, 3).Value = "【氏名】殿 【順位優勝】 【順位】";
                book.AddWorksheet("団体賞状").Cell(1, 1).Value = "【得点】 【正式所属名】";
                book.SaveAs(Path.Combine(folder, "t.xlsx"));
            }
            using (new Dialogs(Path.Combine(folder, "t.xlsx")))
            {
                Reflect.Click(form, "BtnHinagata");
            }
            Assert.Equal(Path.Combine(folder, "t.xlsx"), Control<Label>("Lblひな型").Text);
            // The keywords are listed once each, but not in the order they appear in the cell.
            Assert.Equal("【順位】、【順位優勝】、【氏名】", Control<RichTextBox>("RtbxKojin").Text);
            Assert.Equal("", Control<RichTextBox>("RtbxRelay").Text);
            Assert.Equal("【正式所属名】、【得点】", Control<RichTextBox>("RtbxTeam").Text);

            // A file that does not exist clears the lists instead of failing.
            Reflect.Call(form, "CheckAndList", Path.Combine(folder, "missing.xlsx"));
            Assert.Equal("", Control<RichTextBox>("RtbxKojin").Text);
        }
    }
}
