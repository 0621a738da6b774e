/*
 * Tests the certificate buttons of the main window from start to finish. Each test sets controls
 * by name, clicks a button through Reflect with the dialog answers given up front, then checks the
 * messages shown and the files left behind. Saved workbooks and PDFs go to the test's temporary
 * folder, which also holds the template built by MakeTemplate, so counts of saved files subtract
 * that one workbook. Printouts and previews are counted in a printed subfolder, whose path the
 * constructor stores in EXCEL_STANDIN_PRINT_DIR. Preview files there start with preview- and team
 * printouts with printout-.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using Xunit;

namespace CertificateV6.Tests
{
    /// <summary>
    /// The constructor runs before every test, so each test starts with a new template, an empty
    /// printed folder and labels that already hold these paths, so no folder or file dialog is
    /// needed.
    /// </summary>
    public class CertificateTests : MainWindowTest
    {
        private const string Race1 = "No.1_男子小学生_50m_自由形_タイム決勝";
        /// <summary>
        /// Full path of the template workbook that the labels point to; one test puts it back
        /// through a dialog answer.
        /// </summary>
        private readonly string template;
        /// <summary>
        /// Folder whose files are counted as printouts and previews; it starts empty in every test.
        /// </summary>
        private readonly string printed;

        public CertificateTests(StandInServer server) : base(server)
        {
            template = MakeTemplate(folder);
            printed = Directory.CreateDirectory(Path.Combine(folder, "printed")).FullName;
            // Set before any button is clicked, so every print or preview made during the test is
            // written into this test's own folder.
            Environment.SetEnvironmentVariable("EXCEL_STANDIN_PRINT_DIR", printed);
            Control<Label>("Lblひな型").Text = template;
            Control<Label>("LblSaveTo").Text = folder;
            Control<Label>("LblSougouSaveTo").Text = folder;
        }

        /// <summary>A template of the three certificate sheets, as a user makes it in Excel.</summary>
        internal static string MakeTemplate(string folder)
        {
            string path = Path.Combine(folder, "ひな型.xlsx");
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet("個人賞状");
                sheet.Cell(1, 1).Value = "【大会名】";
                sheet.Cell(2, 1).Value = "【競技タイトル】";
                sheet.Cell(3, 1).Value = "【順位優勝】　【氏名】 様";
                sheet.Cell(4, 2).Value = "【正式氏名】（【所属】）";
                sheet.Cell(5, 2).Value = "記録【タイム】【（新記録）】";
                sheet.Cell(6, 3).Value = "【日付和暦】";
                sheet = book.AddWorksheet("リレー賞状");
                sheet.Cell(1, 1).Value = "【順位】 【チーム名】";
                sheet.Cell(2, 1).Value = "【第１泳者】・【第２泳者】・【第３泳者】・【第４泳者】";
                sheet.Cell(3, 1).Value = "【第1泳者正式】";
                sheet = book.AddWorksheet("団体賞状");
                sheet.Cell(1, 1).Value = "【性別】 【順位優勝】";
                sheet.Cell(2, 1).Value = "【正式所属名】 【所属】";
                sheet.Cell(3, 1).Value = "【得点】点 【日付西暦】";
                book.SaveAs(path);
            }
            return path;
        }

        /// <summary>
        /// Returns the text of every used cell on the first sheet of a made certificate, in the
        /// order ClosedXML lists them. The arrays in the assertions list the filled-in lines of the
        /// template in that order.
        /// </summary>
        private static string[] Texts(string file)
        {
            using (var book = new XLWorkbook(file))
            {
                return book.Worksheet(1).CellsUsed().Select(c => c.GetString()).ToArray();
            }
        }

        /// <summary>
        /// Lists only file names, sorted, so whole arrays can be compared. The root folder always
        /// contains the template as well.
        /// </summary>
        private string[] Made(string subfolder = "", string pattern = "*.xlsx") =>
            Directory.GetFiles(Path.Combine(folder, subfolder), pattern).Select(Path.GetFileName).OrderBy(n => n).ToArray();

        /// <summary>
        /// The answers are handed over before the click so that the form's questions are answered
        /// during it. The Dialogs object is returned after Dispose so the tests can still read the
        /// messages it collected.
        /// </summary>
        private Dialogs Execute(string button, params object[] answers)
        {
            var dialogs = new Dialogs(answers);
            Reflect.Click(form, button);
            dialogs.Dispose();
            return dialogs;
        }

        [Fact]
        public void IndividualExcel_OneFilePerPlacingWithEveryKeywordFilled()
        {
            ShowTab("tabPage4");
            var names = (DataTable)Control<DataGridView>("DgvNameChange").DataSource;
            names.Select("選手番号 = 1")[0]["正式氏名"] = "山田 太郞";
            ShowTab("tabPage1");
            ShowRace(1);
            Control<RadioButton>("RdToExcel").Checked = true;

            // No answers are queued, so the run must finish without asking anything and only show
            // its completion message.
            var dialogs = Execute("BtnExecute");

            Assert.Equal(new[] { "賞状の作成が完了しました。" }, dialogs.Messages);
            // Race 1 has eight placed swimmers, so there are eight certificates besides the
            // template.
            Assert.Equal(8, Made().Length - 1);
            Assert.Contains(Race1 + "_1_橋本 大和.xlsx", Made());
            Assert.Contains(Race1 + "_6_伊藤 悠真.xlsx", Made());
            // The registered name in the file name and the edited formal name in row four differ
            // by one character. This shows that 【氏名】 and 【正式氏名】 come from different sources. The
            // spaces in the record line come from 【タイム】, which pads the time on both sides.
            Assert.Equal(new[] { "第1回 みなと市民水泳競技大会", "No.1 男子小学生 50m 自由形 タイム決勝", "第2位　山田 太郎 様",
                "山田 太郞（みなとSC）", "記録 31.85 （大会新）", "令和8年7月20日" }, Texts(Path.Combine(folder, Race1 + "_2_山田 太郎.xlsx")));
        }

        [Fact]
        public void IndividualExcel_SavesSelectedRowsByEventOrByClub()
        {
            ShowRace(1);
            Control<RadioButton>("RdToExcel").Checked = true;
            Control<RadioButton>("RdSelected").Checked = true;
            var grid = Control<DataGridView>("DgvResults");
            grid.ClearSelection();
            // Rows 0 and 7 hold the 2nd and the 1st place, so only those two files are written.
            // First they go to a folder named after the race, then to one folder per club.
            grid.Rows[0].Selected = true;
            grid.Rows[7].Selected = true;

            Control<RadioButton>("rdSaveSyumoku").Checked = true;
            Execute("BtnExecute");
            Assert.Equal(new[] { Race1 + "_1_橋本 大和.xlsx", Race1 + "_2_山田 太郎.xlsx" }, Made(Race1));

            Control<RadioButton>("rdSaveDantai").Checked = true;
            Execute("BtnExecute");
            Assert.Equal(new[] { Race1 + "_2_山田 太郎.xlsx" }, Made("みなとSC"));
            Assert.Equal(new[] { Race1 + "_1_橋本 大和.xlsx" }, Made("さくらSS"));
        }

        [Fact]
        public void RelayExcel_NamesTheTeamAndItsSwimmersForAllRaces()
        {
            Control<RadioButton>("RdToExcel").Checked = true;
            Control<RadioButton>("RdAllRace").Checked = true;
            ShowRace(5);

            Execute("BtnExecute");

            // Every race's placings are saved: 24 certificates across the six races. The assertion
            // after it checks that this run leaves race 5 selected.
            Assert.Equal(8 + 6 + 3 + 3 + 2 + 2, Made().Length - 1);
            Assert.Equal(5, ((ResultSupport.Programs)Control<ComboBox>("SelectProgram").SelectedItem).競技番号);
            Assert.Equal(new[] { "第1位 みなとSC", "山田 太郎・佐藤 健太・鈴木 大輝・高橋 翔", "山田 太郎" },
                Texts(Path.Combine(folder, "No.5_男子小学生_4×50m_リレー_タイム決勝_1_みなとSC.xlsx")));
        }

        [Fact]
        public void Print_PrintsEachRelayCertificateTheChosenNumberOfTimes()
        {
            // No output radio is set, so this prints. Race 6 has two relay teams, printed 3 times
            // each, giving 6 files.
            ShowRace(6);
            Control<NumericUpDown>("RelayPrint").Value = 3;
            Execute("BtnExecute");
            Assert.Equal(2 * 3, Directory.GetFiles(printed).Length);

            ShowRace(4);
            // Race 4 is not a relay, so its 3 placings are printed once each; printing shows no
            // message.
            var dialogs = Execute("BtnExecute");
            Assert.Empty(dialogs.Messages);
            Assert.Equal(6 + 3, Directory.GetFiles(printed).Length);
        }

        [Fact]
        public void Preview_ShowsEachCertificateWithoutSaving()
        {
            ShowRace(4);
            Control<RadioButton>("RdToExcel").Checked = true;
            Execute("BtnPreview");
            // Each of race 4's three certificates gives one preview file, and nothing is saved
            // next to the template.
            Assert.Equal(3, Directory.GetFiles(printed, "preview-*").Length);
            Assert.Equal(new[] { "ひな型.xlsx" }, Made());
        }

        [Fact]
        public void Pdf_WritesOneDocumentPerCertificate()
        {
            ShowRace(6);
            Control<RadioButton>("RdToPdf").Checked = true;
            Control<RadioButton>("RdSelected").Checked = true;
            Control<DataGridView>("DgvResults").ClearSelection();
            Control<DataGridView>("DgvResults").Rows[1].Selected = true;

            var dialogs = Execute("BtnExecute");

            Assert.Equal(new[] { "賞状の作成が完了しました。" }, dialogs.Messages);
            string pdf = Path.Combine(folder, "No.6_女子小学生_4×50m_メドレーリレー_タイム決勝_2_さくらSS.pdf");
            // Only the file's %PDF header is checked, not its content.
            Assert.Equal("%PDF", new string(File.ReadAllText(pdf).Take(4).ToArray()));
        }

        [Fact]
        public void Execute_AsksForTheTemplateAndTheFolderFirst()
        {
            Control<Label>("Lblひな型").Text = "";
            // Without a template the form asks first; answering No stops before anything is
            // printed.
            var dialogs = Execute("BtnExecute", DialogResult.No);
            Assert.StartsWith("ひな型ファイルが指定されていません。", dialogs.Messages.Single());
            Assert.Empty(Directory.GetFiles(printed));

            // Yes, followed by the path, chooses the template again and prints the eight
            // certificates of the first race.
            dialogs = Execute("BtnExecute", DialogResult.Yes, template);
            Assert.Equal(template, Control<Label>("Lblひな型").Text);
            Assert.Equal(8, Directory.GetFiles(printed).Length);

            Control<RadioButton>("RdToExcel").Checked = true;
            Control<Label>("LblSaveTo").Text = "";
            // Saving to Excel without a folder shows one message and writes nothing.
            dialogs = Execute("BtnExecute");
            Assert.Equal(new[] { "保存先フォルダを選択してください。" }, dialogs.Messages);
            Assert.Equal(new[] { "ひな型.xlsx" }, Made());
        }

        [Fact]
        public void TeamExcel_OneFilePerClubWithItsPoints()
        {
            ShowTab("tabPage2");
            // Points must be calculated before team certificates can be made.
            Reflect.Click(form, "BtnCalcPoint");
            Control<RadioButton>("RdExcelSougou").Checked = true;

            var dialogs = Execute("BtnExecuteSougou");

            Assert.Equal(new[] { "賞状の作成が完了しました。" }, dialogs.Messages);
            Assert.Equal(new[] { "ひな型.xlsx", "男女総合1_さくらSS.xlsx", "男女総合2_みなとSC.xlsx", "男女総合3_青葉クラブ.xlsx" }, Made());
            // On the team sheet, 【日付西暦】 is filled with today's date.
            string date = DateTime.Today.ToString("yyyy年MM月dd日");
            Assert.Equal(new[] { "男子女子 第2位", "みなとスイミングクラブ みなとSC", "37点 " + date }, Texts(Path.Combine(folder, "男女総合2_みなとSC.xlsx")));

            Control<RadioButton>("rdSougouMen").Checked = true;
            Control<RadioButton>("RdSougouSaveToTeam").Checked = true;
            Control<RadioButton>("RdSelectedTeam").Checked = true;
            Control<DataGridView>("dgvSougou").ClearSelection();
            // With men, save-per-team and only the third row selected, a single file lands in that
            // club's folder.
            Control<DataGridView>("dgvSougou").Rows[2].Selected = true;
            Execute("BtnExecuteSougou");
            Assert.Equal(new[] { "男子3_青葉クラブ.xlsx" }, Made("青葉クラブ"));
        }

        [Fact]
        public void TeamPrintAndPdf_NeedPointsFirst()
        {
            ShowTab("tabPage2");
            // Clearing the grid stands for points that were never calculated.
            Control<DataGridView>("dgvSougou").DataSource = null;
            var dialogs = Execute("BtnExecuteSougou");
            Assert.Equal(new[] { "先に得点計算をしましょう。" }, dialogs.Messages);

            Control<RadioButton>("rdSougouWomen").Checked = true;
            Execute("BtnExecuteSougou");
            // Women have two placed clubs, so printing, previewing and PDF output each give two
            // files.
            Assert.Equal(2, Directory.GetFiles(printed, "printout-*").Length);
            Execute("BtnPreviewSougou");
            Assert.Equal(2, Directory.GetFiles(printed, "preview-*").Length);

            Control<RadioButton>("RdPdfSougou").Checked = true;
            Execute("BtnExecuteSougou");
            Assert.Equal(new[] { "女子1_さくらSS.pdf", "女子2_青葉クラブ.pdf" }, Made("", "*.pdf"));
        }
    }
}
