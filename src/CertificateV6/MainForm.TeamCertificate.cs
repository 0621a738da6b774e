/*
 * Builds team certificates from a point ranking and handles some form-wide helpers.
 * BtnCalcPoint_Click loads a point table for men, women or both and the chosen class, filters it,
 * and binds it to dgvSougou. The preview and execute buttons both call SetSougouData, which picks
 * the grid rows to use and passes each DataRow to SetSougouExcel. For each row, SetSougouExcel
 * starts a hidden Excel instance, copies the template sheet into a new workbook, and fills its
 * placeholders from GetReplaceValueSougou. It then prints, previews, or saves to a path from
 * GetSaveNameSougou under the folder that SetSougouSaveFolder sets by default. Other members
 * handle era dates, individual file names, leaving the affiliation tab with unsaved edits, and
 * coloured tab drawing.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace CertificateV6
{
    public partial class MainForm : Form
    {
        // 平成,令和の対応
        private static string ConvertToJapaneseEra(DateTime date)
        {
            // JapaneseCalendar numbers its eras 1 to 5, Meiji to Reiwa, which the switch maps to
            // names. Dates before the calendar's supported range make GetEra throw.
            var japaneseCalendar = new JapaneseCalendar();
            int eraIndex = japaneseCalendar.GetEra(date);
            string eraName = eraIndex switch
            {
                1 => "明治",
                2 => "大正",
                3 => "昭和",
                4 => "平成",
                5 => "令和",
                _ => "不明"
            };

            // The year counts from the start of the era, and no part is zero-padded: 2019-05-01
            // gives 令和1年5月1日, and 2024-04-01 gives 令和6年4月1日.
            int year = japaneseCalendar.GetYear(date);
            int month = japaneseCalendar.GetMonth(date);
            int day = japaneseCalendar.GetDayOfMonth(date);

            return $"{eraName}{year}年{month}月{day}日";
        }

        private string GetSaveName(DataRow dr, ResultSupport.Programs program)
        {
            // Returns a path with no extension, which the caller adds. Spaces in the program name
            // become underscores, so a program "100m Free", rank 3, gives "100m_Free_3_" followed
            // by the team name for relays and the person's name otherwise.
            string strSaveName = $"{program.FullNameLong.Replace(" ", "_")}_{dr["Rank"]}_";
            strSaveName += program.IsRelay ? dr["チーム名"].ToString() : dr["選手名"].ToString();

            // The radio buttons set the folder layout: one subfolder per affiliation, one per
            // program, or everything flat in LblSaveTo. Any subfolder is created the first time it
            // is needed.
            if (rdSaveDantai.Checked)
            {
                // A DataRow returns DBNull rather than null for an empty cell, and that turns into
                // an empty string here. Rows with no affiliation therefore fall through to the
                // root folder.
                string? 所属名称１ = dr["所属名称１"]?.ToString();
                if (!string.IsNullOrEmpty(所属名称１))
                {
                    string saveFolderSubPath = Path.Combine(LblSaveTo.Text, 所属名称１);
                    if (!Directory.Exists(saveFolderSubPath))
                    {
                        Directory.CreateDirectory(saveFolderSubPath);
                    }
                    strSaveName = Path.Combine(saveFolderSubPath, strSaveName);
                }
                else
                {
                    strSaveName = Path.Combine(LblSaveTo.Text, strSaveName);
                }
            }
            else if (rdSaveSyumoku.Checked)
            {
                // This name is empty only when FullNameLong is empty, and then the file goes
                // straight into the root folder.
                string program_name = program.FullNameLong.Replace(" ", "_");
                if (!string.IsNullOrEmpty(program_name))
                {
                    string saveFolderSubPath = Path.Combine(LblSaveTo.Text, program_name);
                    if (!Directory.Exists(saveFolderSubPath))
                    {
                        Directory.CreateDirectory(saveFolderSubPath);
                    }
                    strSaveName = Path.Combine(saveFolderSubPath, strSaveName);
                }
                else
                {
                    strSaveName = Path.Combine(LblSaveTo.Text, strSaveName);
                }
            }
            else
            {
                strSaveName = Path.Combine(LblSaveTo.Text, strSaveName);
            }
            return strSaveName;
        }

        private static string GetPrizeType(DataRow dr)
        {
            // Convert.ToInt32 throws on a DBNull rank. Ranks 1 to 3 get the special titles, and
            // rank 5, for example, gives 第5位.
            int rank = Convert.ToInt32(dr["Rank"]);
            return rank switch
            {
                1 => "優勝",
                2 => "準優勝",
                3 => "第３位",
                _ => $"第{rank}位",
            };
        }

        private void SetSaveFolder()
        {
            // Only fills in a default when no folder is chosen yet. The default is a Desktop
            // subfolder named after the meet with its spaces removed, or the Desktop itself when
            // the meet has no name. It is created at once, so later Path.Combine calls point to a
            // folder that exists.
            if (string.IsNullOrEmpty(LblSaveTo.Text))
            {
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                if (!string.IsNullOrEmpty(meet.大会名１)) folderPath = Path.Combine(folderPath, meet.大会名１.Replace(" ", ""));

                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                LblSaveTo.Text = folderPath;
            }
        }

        private void RdPrintSougou_CheckedChanged(object sender, EventArgs e)
        {
            // The folder controls only matter for PDF or Excel output, so they are hidden while
            // direct printing is selected. Switching away from printing fills in a default folder.
            BtnSougouSaveTo.Visible = !RdPrintSougou.Checked;
            LblSougouSaveTo.Visible = !RdPrintSougou.Checked;
            GbSougouSaveTo.Visible = !RdPrintSougou.Checked;
            if (!RdPrintSougou.Checked)
            {
                SetSougouSaveFolder();
            }
        }

        private void SetSougouSaveFolder()
        {
            if (string.IsNullOrEmpty(LblSougouSaveTo.Text))
            {
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                if (!string.IsNullOrEmpty(meet.大会名１)) folderPath = Path.Combine(folderPath, meet.大会名１.Replace(" ", ""));

                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                LblSougouSaveTo.Text = folderPath;
            }
        }

        private void BtnCalcPoint_Click(object sender, EventArgs e)
        {
            DataTable pointTable;

            try
            {
                // A null SelectedValue means class 0. Any failure here or in GetPointTable returns
                // silently and empties the grid, so no earlier result is printed as this one.
                int intClass = (int)(CbxClass.SelectedValue ?? 0);
                // The first argument follows the radio buttons: 1 for men, 2 for women, 0 for
                // both.
                if (rdSougouMen.Checked)
                {
                    pointTable = ResultSupport.ResultUtilities.GetPointTable(1, intClass);
                }
                else if (rdSougouWomen.Checked)
                {
                    pointTable = ResultSupport.ResultUtilities.GetPointTable(2, intClass);
                }
                else
                {
                    pointTable = ResultSupport.ResultUtilities.GetPointTable(0, intClass);
                }
            }
            catch
            {
                dgvSougou.DataSource = null;
                return;
            }

            // Columns are rebuilt by hand on every click. Clearing them first stops repeated
            // clicks from adding duplicates, and turning off auto-generation keeps any other table
            // columns out of the grid.
            dgvSougou.AutoGenerateColumns = false;
            dgvSougou.Columns.Clear();
            dgvSougou.Columns.Add(new DataGridViewTextBoxColumn
            {
                DataPropertyName = "順位",
                HeaderText = "順位",
                Width = 40,
                DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter },
                SortMode = DataGridViewColumnSortMode.NotSortable
            });
            dgvSougou.Columns.Add(new DataGridViewTextBoxColumn
            {
                DataPropertyName = "所属名称",
                HeaderText = "所属",
                Width = 160,
                DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleLeft },
                SortMode = DataGridViewColumnSortMode.NotSortable
            });
            dgvSougou.Columns.Add(new DataGridViewTextBoxColumn
            {
                DataPropertyName = "所属名正式",
                HeaderText = "正式所属名",
                Width = 360,
                DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleLeft },
                SortMode = DataGridViewColumnSortMode.NotSortable
            });
            dgvSougou.Columns.Add(new DataGridViewTextBoxColumn
            {
                DataPropertyName = "得点",
                HeaderText = "得点",
                Width = 60,
                DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleRight },
                SortMode = DataGridViewColumnSortMode.NotSortable
            });
            var dataView = new DataView(pointTable);
            // With the spin box at 8, the filter is "(順位 <= 8) AND (得点 > 0)". Teams with zero
            // points are hidden even when they fall inside the rank limit.
            dataView.RowFilter = $"(順位 <= {NudNumberOfListSougou.Value}) AND (得点 > 0)";
            dgvSougou.DataSource = dataView;
            // Resizing to all cells replaces the fixed widths given above with widths that fit the
            // content.
            dgvSougou.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        private void CbxClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The guards skip the calls that happen while the combo box is still being bound, when
            // SelectedValue is not usable yet.
            if (CbxClass.DataSource != null && CbxClass.SelectedValue != null) BtnCalcPoint_Click(sender, e);
        }

        private void BtnSougouSaveTo_Click(object sender, EventArgs e)
        {
            LblSougouSaveTo.Text = this.SetSaveTo();
        }

        private void BtnPreviewSougou_Click(object sender, EventArgs e)
        {
            SetSougouData(false);
        }

        private void BtnExecuteSougou_Click(object sender, EventArgs e)
        {
            SetSougouData(true);
        }

        private void SetSougouData(bool blnPrint)
        {
            // Checks run in this order: the template, then a save folder (only needed when not
            // printing directly), then a computed ranking. The first failure stops the method.
            if (!ValidateAndPromptHinagata()) return;
            if (!RdPrintSougou.Checked && string.IsNullOrEmpty(LblSougouSaveTo.Text))
            {
                MessageBox.Show("保存先フォルダを選択してください。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Rows.Count counts the rows left after the RowFilter, so a filter that hides every
            // team also triggers this warning.
            if (dgvSougou.Rows.Count == 0)
            {
                MessageBox.Show("先に得点計算をしましょう。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                BtnCalcPoint.Focus();
                return;
            }

            try
            {
                if (RdDisplayedTeam.Checked)
                {
                    // 画面に表示されているすべてのデータを処理
                    foreach (DataGridViewRow row in dgvSougou.Rows)
                    {
                        // The pattern match skips any grid row that has no bound DataRowView.
                        if (row.DataBoundItem is DataRowView drv)
                        {
                            DataRow dr = drv.Row;
                            SetSougouExcel(dr, blnPrint);
                        }
                    }
                }
                else if (RdSelectedTeam.Checked)
                {
                    // 選択された行のデータを処理
                    if (dgvSougou.SelectedRows.Count > 0)
                    {
                        // Each selected row is processed in the grid's SelectedRows order, and
                        // each one opens its own Excel instance.
                        foreach (DataGridViewRow row in dgvSougou.SelectedRows)
                        {
                            // A direct cast: if a row is bound to some other type, this throws,
                            // and the outer catch stops the whole loop.
                            DataRowView drv = (DataRowView)row.DataBoundItem;
                            if (drv != null)
                            {
                                DataRow dr = drv.Row;
                                SetSougouExcel(dr, blnPrint);
                            }
                        }
                    }
                    else
                    {
                        // 選択されている行が無い場合は、カレント行を使用
                        if (dgvSougou.CurrentRow != null)
                        {
                            DataRowView drv = (DataRowView)dgvSougou.CurrentRow.DataBoundItem;
                            if (drv != null)
                            {
                                DataRow dr = drv.Row;
                                SetSougouExcel(dr, blnPrint);
                            }
                        }
                        else
                        {
                            MessageBox.Show("処理する行が選択されていません。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }
                }

                // No completion message is shown when direct printing is the chosen mode.
                if (!RdPrintSougou.Checked) MessageBox.Show("賞状の作成が完了しました。", "完了", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // SetSougouExcel reports its own Excel errors and returns, so one failed row does
                // not stop the rest. This catch only handles errors raised in the row-selection
                // logic.
                MessageBox.Show("処理中にエラーが発生しました。\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void SetSougouExcel(DataRow dr, bool blnPrint)
        {
            // The template path is read from the label that ValidateAndPromptHinagata has just
            // checked.
            string templatePath = Lblひな型.Text;

            // Excel アプリケーションの初期化
            var excelApp = new Excel.Application
            {
                Visible = false,
                DisplayAlerts = false
            };

            // Any exception below, including a missing template sheet, is shown at the catch and
            // ends work on this row only. The finally block still shuts Excel down.
            try
            {
                // テンプレートファイルを開く
                Excel.Workbook templateWorkbook = excelApp.Workbooks.Open(templatePath);

                // コピー先のワークブックを追加
                string templateSheetName = "団体賞状";
                // Workbooks.Add creates a workbook with its default sheets. The template sheet is
                // copied in front of them and keeps its name, so it can be found again by that
                // name.
                Excel.Workbook newWorkbook = excelApp.Workbooks.Add();
                Excel.Worksheet? templateSheet = templateWorkbook.Sheets[templateSheetName] as Excel.Worksheet;

                if (templateSheet != null)
                {
                    // テンプレートシートを新しいワークブックにコピー
                    templateSheet.Copy(Before: newWorkbook.Sheets[1]);
                }
                else
                {
                    // A template without a sheet named 団体賞状 cannot produce a certificate. The
                    // exception sends control to the message box below.
                    throw new Exception("Template sheet not found.");
                }

                // コピーしたシートを取得
                Excel.Worksheet? workSheet = newWorkbook.Sheets[templateSheetName] as Excel.Worksheet;

                if (workSheet == null)
                {
                    throw new Exception("Failed to copy template sheet.");
                }

                // テンプレートワークブックを閉じる（保存しない）
                templateWorkbook.Close(false);

                // データを差し込み
                foreach (KeyWord keyWord in KeyWords)
                {
                    // Find first checks that the placeholder is present, so GetReplaceValueSougou
                    // is only called for placeholders the sheet actually uses.
                    var excelRange = workSheet.UsedRange;
                    var foundRange = excelRange.Find(
                        keyWord.Key,
                        Type.Missing,
                        Excel.XlFindLookIn.xlValues,
                        Excel.XlLookAt.xlPart,
                        Excel.XlSearchOrder.xlByRows,
                        Excel.XlSearchDirection.xlNext,
                        false,
                        Type.Missing,
                        Type.Missing
                    );

                    // A key the switch does not list returns an empty string, so its placeholder
                    // is erased rather than left in place.
                    if (foundRange != null)
                    {
                        string replaceValue;
                        try
                        {
                            // If building a value throws, for example because a column is missing
                            // from the row, that keyword is skipped and its placeholder stays in
                            // the sheet.
                            replaceValue = GetReplaceValueSougou(keyWord.Key, dr)!;
                        }
                        catch
                        {
                            continue;
                        }

                        // Replace works on the whole used range with partial matching. Every copy
                        // of the placeholder is replaced, including one inside a longer text such
                        // as "第【順位】".
                        excelRange.Replace(
                            keyWord.Key,
                            replaceValue,
                            Excel.XlLookAt.xlPart,
                            Excel.XlSearchOrder.xlByRows,
                            true,
                            Type.Missing,
                            Type.Missing,
                            Type.Missing
                        );
                    }
                }

                // 保存または印刷
                if (blnPrint)
                {
                    // Arguments 1, 1, 1 print only page 1, one copy.
                    if (RdPrintSougou.Checked)
                    {
                        // 印刷
                        workSheet.PrintOut(1, 1, 1);
                    }
                    else if (RdPdfSougou.Checked)
                    {
                        // Only page 1 is exported, matching the single printed page.
                        string pdfPath = $"{GetSaveNameSougou(dr)}.pdf";
                        workSheet.ExportAsFixedFormat(
                            Excel.XlFixedFormatType.xlTypePDF,
                            pdfPath,
                            Type.Missing,
                            Type.Missing,
                            Type.Missing,
                            1, 1,
                            Type.Missing,
                            Type.Missing
                        );
                    }
                    else if (RdExcelSougou.Checked)
                    {
                        // SaveAs writes the whole new workbook, so the default sheets from
                        // Workbooks.Add are saved too. With DisplayAlerts off, an existing file
                        // with the same name is overwritten without asking.
                        string excelPath = $"{GetSaveNameSougou(dr)}.xlsx";
                        newWorkbook.SaveAs(
                            excelPath,
                            Type.Missing,
                            Type.Missing,
                            Type.Missing,
                            Type.Missing,
                            Type.Missing,
                            Excel.XlSaveAsAccessMode.xlNoChange,
                            Type.Missing,
                            Type.Missing,
                            Type.Missing,
                            Type.Missing,
                            Type.Missing
                        );
                    }
                }
                else
                {
                    // 印刷プレビュー
                    excelApp.Visible = true;
                    // 印刷ダイアログ表示でプレビュー
                    workSheet.PrintOut(1, 1, 1, true, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    // Excel is made visible only while its preview is on screen, then hidden again
                    // before the workbook is closed.
                    excelApp.Visible = false;
                }

                // 新しいワークブックを閉じる
                newWorkbook.Close(false);
            }
            catch (Exception ex)
            {
                // The error is reported here and not rethrown, so SetSougouData moves on to the
                // next row.
                MessageBox.Show("Excel操作中にエラーが発生しました: " + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // These steps run even after an error. Quit ends the Excel instance, and the
                // release plus GC.Collect let the COM wrappers for the workbooks, sheets and
                // ranges be cleaned up.
                excelApp.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
                GC.Collect();
            }
        }

        private string GetSaveNameSougou(DataRow dr)
        {
            string strSaveName;
            // The prefix follows the gender radio buttons. For example, women, rank 2, affiliation
            // "ABC" gives "女子2_ABC", with the extension added by the caller.
            if (rdSougouMen.Checked) strSaveName = $"男子{dr["順位"]}_{dr["所属名称"]}";
            else if (rdSougouWomen.Checked) strSaveName = $"女子{dr["順位"]}_{dr["所属名称"]}";
            else strSaveName = $"男女総合{dr["順位"]}_{dr["所属名称"]}";

            // In team-folder mode each affiliation gets its own subfolder, created when first
            // needed. An empty affiliation falls back to the root save folder.
            if (RdSougouSaveToTeam.Checked)
            {
                string? 所属名称 = dr["所属名称"]?.ToString();
                if (!string.IsNullOrEmpty(所属名称))
                {
                    string saveFolderSubPath = Path.Combine(LblSougouSaveTo.Text, 所属名称);
                    if (!Directory.Exists(saveFolderSubPath))
                    {
                        Directory.CreateDirectory(saveFolderSubPath);
                    }
                    strSaveName = Path.Combine(saveFolderSubPath, strSaveName);
                }
                else
                {
                    strSaveName = Path.Combine(LblSougouSaveTo.Text, strSaveName);
                }
            }
            else
            {
                strSaveName = Path.Combine(LblSougouSaveTo.Text, strSaveName);
            }
            return strSaveName;
        }

        private string GetReplaceValueSougou(string keyword, DataRow dr)
        {
            // Keywords not listed below return this empty string. A DBNull cell gives an empty
            // value because DBNull turns into an empty string.
            string strReplace = string.Empty;

            switch (keyword)
            {
                case "【大会名】": strReplace = meet.大会名１ ?? ""; break;
                case "【会場】": strReplace = meet.会場?.Trim() ?? string.Empty; break;
                case "【開催地】": strReplace = meet.開催地?.Trim() ?? string.Empty; break;
                // The Western date is zero-padded, for example 2024年04月01日, while the era date is
                // not, for example 令和6年4月1日.
                case "【日付西暦】": strReplace = dtpPrint.Value.ToString("yyyy年MM月dd日"); break;
                case "【日付和暦】": strReplace = ConvertToJapaneseEra(dtpPrint.Value); break;
                case "【西暦年４桁】": strReplace = dtpPrint.Value.Year.ToString(); break;
                // The two-digit year format gives "24" for 2024.
                case "【西暦年２桁】": strReplace = dtpPrint.Value.ToString("yy"); break;
                case "【和暦年】": strReplace = new JapaneseCalendar().GetYear(dtpPrint.Value).ToString(); break;
                case "【月】": strReplace = dtpPrint.Value.Month.ToString(); break;
                case "【日】": strReplace = dtpPrint.Value.Day.ToString(); break;
                // When neither men nor women is selected, the combined ranking prints as 男子女子.
                case "【性別】": if (rdSougouMen.Checked) strReplace = "男子"; else if (rdSougouWomen.Checked) strReplace = "女子"; else strReplace = "男子女子"; break;
                case "【順位】": strReplace = dr["順位"] is DBNull ? "" : $"第{dr["順位"]}位"; break;
                // Unlike GetPrizeType, only rank 1 gets a title here: rank 2 prints as 第2位, not
                // 準優勝.
                case "【順位優勝】": if (dr["順位"] is DBNull) strReplace = ""; else strReplace = Convert.ToInt32(dr["順位"]) == 1 ? "優勝" : $"第{dr["順位"]}位"; break;
                case "【順位数字】": strReplace = dr["順位"]?.ToString() ?? string.Empty; break;
                case "【所属】": strReplace = dr["所属名称"]?.ToString()?.Trim() ?? String.Empty ; break;
                case "【正式所属名】": strReplace = dr["所属名正式"]?.ToString()?.Trim() ?? string.Empty; break;
                case "【得点】": strReplace = dr["得点"] is DBNull ? "" : $"{dr["得点"]}"; break;
            }
            return strReplace;
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 抑止フラグが立っている場合は、フラグをリセットして処理をスキップする
            if (suppressTabChangeHandling)
            {
                // Restoring the tab on Cancel raises this event again. The flag makes that second
                // call just record the restored tab without prompting.
                suppressTabChangeHandling = false;
                // This second call only records the restored tab and returns without prompting.
                lastSelectedIndex = tabControl1.SelectedIndex;
                return;
            }

            if (tabControl1.TabPages.Count > 0)
            {
                // 前のタブが「所属データ」で、かつ変更があるかチェック
                if (lastSelectedIndex >= 0 && lastSelectedIndex < tabControl1.TabPages.Count &&
                    tabControl1.TabPages[lastSelectedIndex].Name == "tabPage5" && HasSyozokuChanges())
                {
                    DialogResult result = MessageBox.Show(
                        "所属データに変更があります。変更をデータベースに反映しますか？\n[はい]=反映 [いいえ]=反映せず移動 [キャンセル]=移動を取り消す",
                        "確認",
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Question);

                    if (result == DialogResult.Yes)
                    {
                        try
                        {
                            // If applying fails, the error is shown and the tab change still goes
                            // ahead.
                            ApplySyozokuChanges();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("所属データの更新中にエラーが発生しました。" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else if (result == DialogResult.No)
                    {
                        // 「いいえ」が選択された場合は、現在のデータを元データとして保持
                        if (dgvSyozoku.DataSource is DataTable changedSyozokuDataTable)
                        {
                            // The edits stay in the grid without being applied, and the grid's
                            // table is copied into syozokuOriginal.
                            syozokuOriginal = changedSyozokuDataTable.Copy();
                        }
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        // 「キャンセル」が選択された場合は移動せずにキャンセル
                        suppressTabChangeHandling = true;
                        // Setting SelectedIndex raises this event again, which is why the flag is
                        // set first.
                        tabControl1.SelectedIndex = lastSelectedIndex;
                        return;
                    }
                }

                // 新しく選択されたタブが「所属データ」の場合はデータを再読み込み
                if (tabControl1.SelectedTab != null && tabControl1.SelectedTab.Name == "tabPage5")
                {
                    try
                    {
                        // Entering the affiliation tab always reloads its data. This also runs
                        // right after the Yes branch has applied the changes.
                        LoadSyozokuData();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("所属データの読み込み中にエラーが発生しました。" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                // 最後に選択されたタブのインデックスを更新
                lastSelectedIndex = tabControl1.SelectedIndex;
            }
        }

        // TabControlのDrawItemイベントハンドラ
        private void TabControl1_DrawItem(object? sender, DrawItemEventArgs e)
        {
            // Does nothing unless the sender is a TabControl, because GetTabRect and TabPages are
            // needed below.
            TabControl? tc = sender as TabControl;
            if (tc == null) return;

            // 各タブに割り当てる背景色
            Color[] colors = new Color[] {
                Color.FromArgb(255, 243, 224),  // 薄いオレンジ
                Color.FromArgb(232, 245, 233),  // 薄い緑
                Color.FromArgb(227, 242, 253),  // 薄い青
                Color.FromArgb(248, 237, 255),  // 薄い紫
                Color.FromArgb(255, 249, 230)   // 薄い黄色
            };

            // タブの領域を取得
            Rectangle tabRect = tc.GetTabRect(e.Index);
            // Colours cycle through the five entries by tab index. Index 5 gets the first colour
            // (orange) again.
            using (SolidBrush backBrush = new SolidBrush(colors[e.Index % colors.Length]))
            {
                e.Graphics.FillRectangle(backBrush, tabRect);
            }

            // 選択中タブには枠線
            if (e.Index == tc.SelectedIndex)
            {
                using (Pen pen = new Pen(Color.FromArgb(100, 100, 100), 2))
                {
                    // Width and height are reduced by 1 so the 2-pixel border stays inside the
                    // tab's rectangle.
                    e.Graphics.DrawRectangle(pen, tabRect.X, tabRect.Y, tabRect.Width - 1, tabRect.Height - 1);
                }
            }

            // タブの見出しテキストを中央揃えで描画
            string tabText = tc.TabPages[e.Index].Text;
            using (StringFormat sf = new StringFormat()
            {
                Alignment = StringAlignment.Center,   // 横方向中央
                LineAlignment = StringAlignment.Center  // 縦方向中央
            })
            using (Font font = new Font("Yu Gothic UI", 10, FontStyle.Bold))
            using (SolidBrush textBrush = new SolidBrush(Color.FromArgb(33, 33, 33)))
            {
                // The font, brush and format are created on every draw and disposed right after,
                // so nothing is kept between paints.
                e.Graphics.DrawString(tabText, font, textBrush, tabRect, sf);
            }
        }
    }
}
