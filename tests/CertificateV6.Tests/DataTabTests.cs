/*
 * Tests the data tabs of the main window: club points, the table of swimmers' formal names, and
 * clubs' formal names, including their import from a JSON file. Each test changes the view through
 * controls or the grid's DataTable, runs the form's private handlers through Reflect, and checks
 * both the grid and what reached the database through DbHelper. Dialogs supplies the answers to
 * the form's questions and records its messages. Every test that writes to the shared sample meet
 * puts the old values back in a finally block, so later tests still see the original names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ResultSupport;
using Xunit;

namespace CertificateV6.Tests
{
    public class DataTabTests : MainWindowTest
    {
        public DataTabTests(StandInServer server) : base(server) { }

        /// <summary>
        /// Writes straight to the meet 1 row of the club table, skipping the form. The finally
        /// blocks use it to undo what a test stored; null clears the formal name.
        /// </summary>
        private static void SetFormalClubName(int clubNo, string name) =>
            DbHelper.ExecuteScalar("UPDATE 所属 SET 所属名正式 = @formal WHERE 所属番号 = @no AND 大会番号 = @meetNo",
                new Dictionary<string, object> { { "@formal", name }, { "@no", clubNo }, { "@meetNo", 1 } });

        /// <summary>
        /// Reads back what the form stored; a club without a formal name gives DBNull.
        /// </summary>
        private static object FormalClubName(int clubNo) =>
            DbHelper.GetTable("SELECT 所属名正式 FROM 所属 WHERE 所属番号 = @no AND 大会番号 = @meetNo",
                new Dictionary<string, object> { { "@no", clubNo }, { "@meetNo", 1 } }).Rows[0][0];

        /// <summary>
        /// The table behind the club grid. Changing its rows is what the apply button and the
        /// prompt on leaving the tab react to.
        /// </summary>
        private DataTable Clubs => (DataTable)Control<DataGridView>("dgvSyozoku").DataSource;

        /// <summary>
        /// Reads through the DataView, so its current filter and sort are what the assertions see,
        /// as "rank club points".
        /// </summary>
        private string[] Points() =>
            ((DataView)Control<DataGridView>("dgvSougou").DataSource).Cast<DataRowView>().Select(r => $"{r["順位"]} {r["所属名称"]} {r["得点"]}").ToArray();

        [Fact]
        public void ClubPoints_ForMenWomenAClassAndTheShownPlaces()
        {
            ShowTab("tabPage2");
            Reflect.Click(form, "BtnCalcPoint");
            Assert.Equal(new[] { "1 さくらSS 67", "2 みなとSC 37", "3 青葉クラブ 31" }, Points());
            // Changing the sex or the class refilters at once, without another calculation.
            Control<RadioButton>("rdSougouWomen").Checked = true;
            Assert.Equal(new[] { "1 さくらSS 28", "2 青葉クラブ 22" }, Points());
            Control<RadioButton>("rdSougouMen").Checked = true;
            Control<ComboBox>("CbxClass").SelectedValue = 2;
            Assert.Equal(new[] { "1 さくらSS 16", "2 青葉クラブ 9", "3 みなとSC 6" }, Points());
            // The number of places only takes effect on the next calculation, which here cuts the
            // third club.
            Control<NumericUpDown>("NudNumberOfListSougou").Value = 2;
            Reflect.Click(form, "BtnCalcPoint");
            Assert.Equal(new[] { "1 さくらSS 16", "2 青葉クラブ 9" }, Points());
        }

        /// <summary>
        /// Looks the row up by swimmer number rather than by position, because regenerating can
        /// reorder the grid.
        /// </summary>
        private DataGridViewCell FormalNameCell(int swimmerNo) =>
            Control<DataGridView>("DgvNameChange").Rows.Cast<DataGridViewRow>().Single(r => Convert.ToInt32(r.Cells["選手番号"].Value) == swimmerNo).Cells["正式氏名"];

        [Fact]
        public void NameDb_SavesFormalNamesAndRegeneratesByResetOrUpdate()
        {
            ShowTab("tabPage4");
            var grid = Control<DataGridView>("DgvNameChange");
            Assert.Equal(Color.LightCoral, FormalNameCell(1).Style.BackColor);
            FormalNameCell(1).Value = "山田 太郞";
            // Setting Value in code does not end an edit, so the end-edit handler is called
            // directly; it recolours the edited cell.
            Reflect.Call(form, "DgvNameChange_CellEndEdit", grid, new DataGridViewCellEventArgs(FormalNameCell(1).ColumnIndex, FormalNameCell(1).RowIndex));
            Assert.Equal(Color.LightCyan, FormalNameCell(1).Style.BackColor);
            using (var dialogs = new Dialogs())
            {
                Reflect.Click(form, "BtnSave");
                Assert.Equal(new[] { "正式氏名の保存が完了しました。" }, dialogs.Messages);
            }

            var rename = new Dictionary<string, object> { { "@name", "佐藤 健太郎" }, { "@no", 2 }, { "@meetNo", 1 } };
            const string update = "UPDATE 選手 SET 氏名 = @name WHERE 選手番号 = @no AND 大会番号 = @meetNo";
            // Changes swimmer 2's registered name in the database, so regenerating has something
            // new to pick up.
            DbHelper.ExecuteScalar(update, rename);
            try
            {
                // Answering No keeps the formal names already there: the edited one stays, and
                // swimmer 2 keeps the old name even though the registered name changed.
                using (new Dialogs(DialogResult.No)) Reflect.Click(form, "BtnReGenerate");
                ShowTab("tabPage4");
                Assert.Equal("山田 太郞", FormalNameCell(1).Value);
                Assert.Equal("佐藤 健太", FormalNameCell(2).Value);
                Assert.Equal(Color.LightCyan, FormalNameCell(2).Style.BackColor);

                // Answering Yes rebuilds every formal name from the registered names, discarding
                // the edit; the list still has 19 swimmers.
                using (new Dialogs(DialogResult.Yes)) Reflect.Click(form, "BtnReGenerate");
                ShowTab("tabPage4");
                Assert.Equal("山田 太郎", FormalNameCell(1).Value);
                Assert.Equal("佐藤 健太郎", FormalNameCell(2).Value);
                Assert.Equal(19, grid.Rows.Count);
            }
            finally
            {
                // Restores the registered name and regenerates, so later tests see the original
                // formal names.
                rename["@name"] = "佐藤 健太";
                DbHelper.ExecuteScalar(update, rename);
                using (new Dialogs(DialogResult.Yes)) Reflect.Click(form, "BtnReGenerate");
            }
        }

        [Fact]
        public void ClubData_AppliesChangedFormalNamesByButton()
        {
            ShowTab("tabPage5");
            // Only club 1 has a formal name in the sample meet.
            Assert.Equal(new object[] { "みなとスイミングクラブ", DBNull.Value, DBNull.Value }, Clubs.Rows.Cast<DataRow>().Select(r => r["所属名正式"]));
            using (var dialogs = new Dialogs())
            {
                Reflect.Click(form, "BtnApplySyozoku");
                Assert.Equal(new[] { "変更はありません。" }, dialogs.Messages);
            }
            Clubs.Rows[1]["所属名正式"] = "さくらスイミングスクール";
            try
            {
                using (var dialogs = new Dialogs(DialogResult.Yes))
                {
                    Reflect.Click(form, "BtnApplySyozoku");
                    // The completion message comes after the confirmation question, hence Last.
                    Assert.Equal("所属データの更新が完了しました。", dialogs.Messages.Last());
                }
                Assert.Equal("さくらスイミングスクール", FormalClubName(2));
            }
            finally
            {
                SetFormalClubName(2, null);
            }
        }

        [Fact]
        public void ClubData_AsksWhenLeavingTheTabWithChanges()
        {
            ShowTab("tabPage5");
            Clubs.Rows[2]["所属名正式"] = "青葉スイミングクラブ";
            try
            {
                // Cancel keeps the tab open; No leaves it and throws the edit away, so the
                // database is unchanged.
                using (new Dialogs(DialogResult.Cancel)) ShowTab("tabPage1");
                Assert.Equal("tabPage5", Control<TabControl>("tabControl1").SelectedTab.Name);
                using (new Dialogs(DialogResult.No)) ShowTab("tabPage1");
                Assert.Equal("tabPage1", Control<TabControl>("tabControl1").SelectedTab.Name);
                Assert.Equal(DBNull.Value, FormalClubName(3));

                ShowTab("tabPage5");
                // Coming back reloads the table, so the discarded edit is gone and must be made
                // again before Yes saves it.
                Assert.Equal(DBNull.Value, Clubs.Rows[2]["所属名正式"]);
                Clubs.Rows[2]["所属名正式"] = "青葉スイミングクラブ";
                using (new Dialogs(DialogResult.Yes)) ShowTab("tabPage1");
                Assert.Equal("青葉スイミングクラブ", FormalClubName(3));
            }
            finally
            {
                SetFormalClubName(3, null);
            }
        }

        /// <summary>
        /// The file's path is the first dialog answer, so it is put ahead of the other answers. The
        /// clubs text is inserted unchanged, so it can be a single CLUB object or an array of them.
        /// The doubled braces produce single braces in the file.
        /// </summary>
        private Dialogs Import(string code, string clubs, params object[] answers)
        {
            string file = Path.Combine(folder, "clubs.json");
            File.WriteAllText(file, $"{{\"SWIMMEET\":{{\"SwimMeetCode\":\"{code}\",\"Name\":\"みなと大会\",\"CLUBS\":{{\"CLUB\":{clubs}}}}}}}");
            var dialogs = new Dialogs(new object[] { file }.Concat(answers).ToArray());
            Reflect.Click(form, "GetDataFromJSON");
            dialogs.Dispose();
            return dialogs;
        }

        [Fact]
        public void JsonImport_RefusesAnotherMeetsFile()
        {
            ShowTab("tabPage5");
            // A meet code different from the open meet stops the import before any club is
            // changed.
            var dialogs = Import("2026999", "{\"ClubID\":\"13002\",\"FormalName\":\"さくら\"}");
            Assert.StartsWith("大会コードが一致しません。", dialogs.Messages.Single());
            Assert.Equal(DBNull.Value, FormalClubName(2));
        }

        [Fact]
        public void JsonImport_FillsEmptyNamesSkipsEqualOnesAndAsksBeforeOverwriting()
        {
            ShowTab("tabPage5");
            try
            {
                // Three clubs: the first matches the stored name and is skipped, the second is
                // written into an empty name even though its key is spelt clubid, and the third
                // matches no registered club. That gives the counts 1, 1 and 1.
                var dialogs = Import("2026001", "[{\"ClubID\":\"13001\",\"FormalName\":\"みなとスイミングクラブ\"},{\"clubid\":\"13002\",\"FormalName\":\"さくらスイミングスクール\"},{\"ClubID\":\"99999\",\"FormalName\":\"某クラブ\"}]",
                    DialogResult.Yes);
                Assert.Contains("更新: 1 件\nスキップ（変更なし/ユーザー拒否）: 1 件\n該当なし（登録団体不一致）: 1 件", dialogs.Messages.Last());
                Assert.Equal("さくらスイミングスクール", FormalClubName(2));

                // A single CLUB object that differs is offered for overwriting.
                const string changed = "{\"ClubID\":\"13001\",\"FormalName\":\"みなと水泳クラブ\"}";
                // The second answer, いいえ, declines overwriting the differing name; はい accepts it.
                dialogs = Import("2026001", changed, DialogResult.Yes, "いいえ");
                Assert.Contains("更新: 0 件\nスキップ（変更なし/ユーザー拒否）: 1 件", dialogs.Messages.Last());
                Assert.Equal("みなとスイミングクラブ", FormalClubName(1));
                dialogs = Import("2026001", changed, DialogResult.Yes, "はい");
                Assert.Contains("更新: 1 件", dialogs.Messages.Last());
                Assert.Equal("みなと水泳クラブ", FormalClubName(1));
            }
            finally
            {
                // Puts back club 1's original formal name and clears club 2's again.
                SetFormalClubName(1, "みなとスイミングクラブ");
                SetFormalClubName(2, null);
            }
        }
    }
}
