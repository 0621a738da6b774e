/*
 * Fills a certificate Excel template with one record's data and then prints it, exports it or
 * previews it. SetExcel opens the template path shown in the form's label and picks the relay or
 * individual sheet from the selected program. It copies that sheet into a new workbook and, for
 * each KeyWord that appears in the sheet, replaces it with text from GetReplaceValue.
 * GetReplaceValue matches on the keyword's length first and then on its exact text. It draws
 * values from the record row, the selected program, the meet object or the table behind
 * DgvNameChange, and returns an empty string for anything it does not recognise.
 */
using Microsoft.Office.Interop.Excel;
using ResultSupport; // ResultSupportライブラリを使用
using System;
using System.Data;
using System.Globalization; // 日本の年号計算のために使用
using System.Runtime.InteropServices;
using Application = Microsoft.Office.Interop.Excel.Application;
using DataTable = System.Data.DataTable;
using MessageBox = System.Windows.Forms.MessageBox;

namespace CertificateV6
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Excel出力の設定を行い、Excelファイルに記録を挿入する
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="blnPrint"></param>
        private void SetExcel(System.Data.DataRow dr, bool blnPrint)
        {
            // The template path is read from the label on each call. An invalid path makes
            // Workbooks.Open throw, and that lands in the catch below as an error message box.
            string strTemplate = this.Lblひな型.Text;  // 雛形ファイルのパス
            // A separate Excel instance is started for every call. It stays hidden, and
            // DisplayAlerts is off so Excel prompts such as overwrite confirmations do not block
            // SaveAs or Close.
            Application excelApp = new Application();
            excelApp.Visible = false;
            excelApp.DisplayAlerts = false;
            // Every exception in this block, including the two thrown explicitly, ends in a
            // message box instead of reaching the caller. The finally block quits Excel on both
            // paths.
            try
            {
                // テンプレートファイルを開く
                Microsoft.Office.Interop.Excel.Workbook templateBook = excelApp.Workbooks.Open(strTemplate);

                // 必要なシート名（"個人賞状" または "リレー賞状"）
                Programs program = this.SelectProgram.SelectedItem as Programs;
                // With no Programs item selected the method returns at once. The finally block
                // still quits and releases Excel.
                if (program == null) return;
                // The program's IsRelay flag picks the sheet: a relay program uses "リレー賞状" and
                // every other program uses "個人賞状".
                string strSheetName = program.IsRelay ? "リレー賞状" : "個人賞状";

                // 新しいワークブックを作成（テンプレートのコピー用）
                Microsoft.Office.Interop.Excel.Workbook newBook = excelApp.Workbooks.Add();

                // テンプレートから1枚目のシートを新しいワークブックにコピー
                Microsoft.Office.Interop.Excel.Worksheet templateSheet = templateBook.Sheets[strSheetName] as Microsoft.Office.Interop.Excel.Worksheet;
                // A null result here is turned into an explicit exception, so the catch below
                // reports the missing sheet.
                if (templateSheet != null)
                {
                    // コピー先を明示的に指定
                    templateSheet.Copy(Before: newBook.Sheets[1]);
                }
                else
                {
                    throw new Exception("Template sheet not found.");  // シートが見つからない場合のエラー
                }

                // コピーしたシートを取得（元の名前を保持したままコピーされたシート）
                Microsoft.Office.Interop.Excel.Worksheet newSheet = newBook.Sheets[strSheetName] as Microsoft.Office.Interop.Excel.Worksheet;
                // Copy keeps the sheet's name in the new book, so the copy can be fetched by the
                // same name. The default sheet(s) created by Workbooks.Add stay behind the copied
                // sheet.
                if (newSheet == null)
                {
                    throw new Exception("Failed to copy template sheet.");  // コピー失敗のエラー
                }

                // テンプレートを閉じる（保存はしない）
                templateBook.Close(false);

                // キーワード置換処理
                foreach (KeyWord key in KeyWords)
                {
                    // UsedRange is re-read on every pass, so each search sees the text left by
                    // earlier replacements.
                    Microsoft.Office.Interop.Excel.Range rng = newSheet.UsedRange;

                    // 使用範囲の中でキーワードを検索
                    if (rng.Find(key.Key, Type.Missing, XlFindLookIn.xlValues, XlLookAt.xlPart, XlSearchOrder.xlByRows, XlSearchDirection.xlNext, false, Type.Missing, Type.Missing) != null)
                    {
                        string replaceValue;
                        // Any exception from GetReplaceValue skips just this keyword and leaves
                        // its placeholder text in the sheet. Such exceptions include a missing
                        // column, a DBNull passed to Convert or a null program field.
                        try
                        {
                            // The same row and program are passed for every keyword, so all
                            // placeholders on the sheet describe one record.
                            replaceValue = this.GetReplaceValue(key.Key, dr, program);
                        }
                        catch
                        {
                            continue;
                        }

                        // キーワードを指定の値に置き換え
                        rng.Replace(key.Key, replaceValue, XlLookAt.xlPart, XlSearchOrder.xlByRows, true, Type.Missing, Type.Missing, Type.Missing);
                    }
                }

                // 印刷またはファイル保存の処理
                if (blnPrint)
                {
                    // The radio buttons are checked in this order: print, PDF, then Excel. If none
                    // is checked, nothing is produced and the workbook is just closed.
                    if (RdPrint.Checked)
                    {
                        // When 種目コード is above 5, the sheet is printed RelayPrint.Value times. For
                        // example, 3 gives three separate one-copy print jobs, and 0 prints
                        // nothing.
                        if (program.種目コード > 5)
                        {
                            // リレーの場合は指定回数分印刷
                            for (int i = 1; i <= RelayPrint.Value; i++)
                            {
                                // The arguments From 1, To 1, Copies 1 mean only the first page is
                                // printed, once per call.
                                newSheet.PrintOut(1, 1, 1, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                            }
                        }
                        else
                        {
                            // 通常の印刷
                            newSheet.PrintOut(1, 1, 1, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                        }
                    }
                    else if (RdToPdf.Checked)
                    {
                        // GetSaveName builds the base name from the row and the program, and the
                        // extension is added here. Because alerts are off, an existing file of
                        // that name is not confirmed by a prompt.
                        string fileName = GetSaveName(dr, program) + ".pdf";  // 保存ファイル名の生成
                        // The From and To arguments of 1 and 1 limit the PDF to the first page of
                        // the sheet.
                        newSheet.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, fileName, Type.Missing, Type.Missing, Type.Missing, 1, 1, Type.Missing, Type.Missing);  // PDFとして保存
                    }
                    else if (RdToExcel.Checked)
                    {
                        string fileName = GetSaveName(dr, program) + ".xlsx";  //  保存ファイル名の生成
                        // SaveAs writes the whole new workbook, so the default sheet(s) from
                        // Workbooks.Add are saved next to the certificate.
                        newBook.SaveAs(fileName);  // Excelファイルとして保存
                    }
                }
                else
                {
                    // プレビュー表示の場合は印刷ダイアログを表示
                    excelApp.Visible = true;
                    // The fourth argument is Preview set to true, so Excel shows its print
                    // preview. The application is made visible only around this call so the
                    // preview window can be seen.
                    newSheet.PrintOut(1, 1, 1, true, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    excelApp.Visible = false;
                }

                // Excelファイルを閉じる（保存はしない）
                newBook.Close(false);
            }
            catch (Exception ex)
            {
                // エラーハンドリング
                MessageBox.Show("Excel操作中にエラーが発生しました: " + ex.Message, "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                // Excelアプリケーションを終了し、リソースを解放
                excelApp.Quit();
                // ReleaseComObject drops this method's reference to the Application object. The
                // forced collection then lets the wrappers for the workbooks, sheets and ranges
                // used above be cleaned up.
                Marshal.ReleaseComObject(excelApp);
                GC.Collect();
            }
        }

        /// <summary>
        /// 印刷や保存に使うキーワードから、実際に使う値を出力する。且つ、ひな型の表記などの整合性と修正を行う
        /// </summary>
        /// <param name="keyword">キーワード</param>
        /// <param name="dr">どの記録行を対象にするか</param>
        /// <param name="program">きまっていればそれを使う。</param>
        /// <returns></returns>
        private string GetReplaceValue(string keyword, DataRow dr, Programs program)
        {
            // This stays empty for a null keyword, for a length with no case, and for a keyword of
            // a known length that matches no listed text.
            string rtnValue = string.Empty;
            if (keyword == null)
            {
                return rtnValue;
            }
            // Length counts both 【 and 】. For example, "【氏名】" has length 4 and "【競技タイトル】" has
            // length 8, so a keyword is found only inside the switch for its length.
            switch (keyword.Length)
            {
                case 5: // 括弧と漢字3文字
                    switch (keyword)
                    {
                        #region 大　漢字3文字
                        case "【大会名】":
                            // A null 大会名１ on the meet becomes an empty string.
                            rtnValue = this.meet.大会名１ ?? string.Empty;
                            break;
                        #endregion
                        #region ク　漢字3文字 クラス
                        case "【クラス】":
                            // When RdClassRank is checked, the class comes from the record's own
                            // クラス名称 column. Otherwise it comes from the selected program.
                            if (this.RdClassRank.Checked)
                            {
                                rtnValue = dr["クラス名称"]?.ToString()?.Trim() ?? string.Empty;
                            }
                            else
                            {
                                rtnValue = program.クラス名称?.Trim() ?? string.Empty;
                            }
                            break;
                        #endregion
                        #region タ　漢字3文字 タイム
                        case "【タイム】":
                            rtnValue = dr["ゴール"]?.ToString()?.Trim() ?? string.Empty;
                            // The time is padded on both sides. For example, "1:02.34" becomes "
                            // 1:02.34 ".
                            rtnValue = " " + rtnValue + " "; // タイムの前後にスペースを入れて、縦の長い宛名に正しく入るようにする
                            break;
                        #endregion
                        #region 新　漢字3文字 新記録
                        case "【新記録】":
                            rtnValue = dr["新記録印刷マーク"]?.ToString()?.Trim() ?? string.Empty;
                            break;
                        #endregion
                        #region 和　漢字3文字　和暦年
                        case "【和暦年】":
                            // TryParse uses the current culture. JapaneseCalendar.GetYear returns
                            // the year within the era, so a date of 2024-07-01 gives "6". An
                            // unparseable 日付 gives an empty string.
                            if (DateTime.TryParse(program.日付, out DateTime date))
                            {
                                int year = new JapaneseCalendar().GetYear(date);
                                rtnValue = year.ToString();
                            }
                            else
                            {
                                rtnValue = "";
                            }
                            break;
                        #endregion
                        #region 開　漢字3文字　開催地
                        case "【開催地】":
                            rtnValue = meet.開催地?.Trim() ?? string.Empty;
                            break;
                        #endregion
                        #region 資　漢字3文字　資格級
                        case "【資格級】":
                            rtnValue = dr["資格級"]?.ToString()?.Trim() ?? string.Empty;
                            break;
                        #endregion
                    }
                    break;
                case 4: // 括弧と漢字2文字
                    switch (keyword)
                    {
                        #region 位　漢字2文字　順位
                        case "【順位】":
                            // A DBNull rank gives an empty string. Otherwise the value is wrapped,
                            // so a rank of 3 becomes "第3位".
                            if (dr["Rank"] is DBNull)
                                rtnValue = "";
                            else
                                rtnValue = $"第{dr["Rank"]}位";
                            break;
                        #endregion
                        #region 目　漢字2文字 種目
                        case "【種目】":
                            // 種目, 距離, 予決 and 性別 are trimmed without a null guard. A null value
                            // throws, and SetExcel then skips the keyword.
                            rtnValue = program.種目.Trim();
                            break;
                        #endregion
                        #region 離　漢字2文字 距離
                        case "【距離】":
                            rtnValue = program.距離.Trim();
                            break;
                        #endregion
                        #region 決　漢字2文字 予決
                        case "【予決】":
                            rtnValue = program.予決.Trim();
                            break;
                        #endregion
                        #region 別　漢字2文字 性別
                        case "【性別】":
                            rtnValue = program.性別.Trim();
                            break;
                        #endregion
                        #region 体　漢字2文字 国体
                        case "【国体】":
                            // The four checks run in order and each match overwrites the last, so
                            // the final matching check wins. For example, a class containing "少年Ａ"
                            // with 性別 "男子" gives "少年男子Ａ". A class containing none of the four
                            // texts gives an empty string. Ａ and Ｂ are full-width letters.
                            string strClass = program.クラス名称?.Trim() ?? string.Empty;
                            string strSex = program.性別.Trim(); // 性別を取得

                            // クラス名称に基づいて処理を分岐
                            if (strClass.Contains("少年Ａ"))
                            {
                                rtnValue = "少年" + strSex + "Ａ"; // 性別付きのクラス名称を設定
                            }
                            if (strClass.Contains("少年Ｂ"))
                            {
                                rtnValue = "少年" + strSex + "Ｂ"; // 性別付きのクラス名称を設定
                            }
                            if (strClass.Contains("少年共通"))
                            {
                                rtnValue = "少年" + strSex + "共通"; // 性別付きのクラス名称を設定
                            }
                            if (strClass.Contains("成年"))
                            {
                                rtnValue = "成年" + strSex; // 成年の場合は性別付きのみ
                            }
                            break;
                        #endregion
                        #region 名　漢字2文字　氏名
                        case "【氏名】":
                            rtnValue = dr["選手名"]?.ToString()?.Trim() ?? string.Empty;
                            break;
                        #endregion
                        #region 校　漢字2文字 学校
                        case "【学校】":
                            // The row's 学校コード is converted to an int and used as an index into
                            // ResultUtilities.Gakusy. A DBNull code or an index out of range
                            // throws, and the keyword is skipped.
                            rtnValue = ResultUtilities.Gakusy[Convert.ToInt32(dr["学校コード"])];
                            break;
                        #endregion
                        #region 年　漢字2文字 学年
                        case "【学年】":
                            rtnValue = dr["学年"]?.ToString()?.Trim() ?? string.Empty;
                            break;
                        #endregion
                        #region 齢　漢字2文字 年齢
                        case "【年齢】":
                            string strSeinengappi = dr["生年月日"]?.ToString();
                            // Both the birth date and meet.基準日 must parse; if either fails, the
                            // result is empty. The age is the difference in years, minus one if
                            // the birthday has not come by 基準日. For example, born 2010-08-15 with
                            // 基準日 2024-04-01 gives 14, then 13.
                            if (DateTime.TryParse(strSeinengappi, out DateTime 生年月日) &&
                                DateTime.TryParse(meet.基準日, out DateTime 基準日))
                            {
                                int age = 基準日.Year - 生年月日.Year;
                                // AddYears maps a 29 February birthday to 28 February in non-leap
                                // years. So someone born 2008-02-29 counts as 15 on 2023-02-28.
                                if (基準日 < 生年月日.AddYears(age))
                                {
                                    age--; // 基準日前にまだ誕生日が来ていない場合は、年齢を1減らす
                                }
                                rtnValue = age.ToString();
                            }
                            else
                            {
                                rtnValue = "";
                            }

                            break;
                        #endregion
                        #region 属　漢字2文字 所属
                        case "【所属】":
                            rtnValue = dr["所属名称１"]?.ToString()?.Trim() ?? string.Empty;
                            break;
                        #endregion
                        #region 場　漢字2文字 会場
                        case "【会場】":
                            rtnValue = meet.会場?.Trim() ?? string.Empty;
                            break;
                            #endregion
                    }
                    break;
                case 6: // 括弧と漢字4文字
                    switch (keyword)
                    {
                        #region 位　漢字4文字　順位優勝
                        case "【順位優勝】":
                            // A rank of 1 becomes "優勝", any other rank such as 2 becomes "第2位",
                            // and DBNull gives an empty string. A rank that is not numeric makes
                            // Convert.ToInt32 throw, and the keyword is skipped.
                            if (dr["Rank"] is DBNull)
                            {
                                rtnValue = "";
                            }
                            else if (Convert.ToInt32(dr["Rank"]) == 1) // 1位を優勝に変換する部分
                            {
                                rtnValue = "優勝";
                            }
                            else
                            {
                                rtnValue = $"第{dr["Rank"]}位";
                            }
                            break;
                        #endregion
                        #region 位　漢字4文字　順位数
                        case "【順位数字】":
                            // The raw rank text is used. A DBNull rank turns into an empty string
                            // through ToString.
                            rtnValue = dr["Rank"]?.ToString() ?? string.Empty;
                            break;
                        #endregion
                        #region 式　漢字4文字　正式氏名
                        case "【正式氏名】":
                            // 選手番号を使用して、FormalNameテーブルから検索を行う
                            string playerCode = dr["選手番号"]?.ToString();
                            // The parse result is ignored. When 選手番号 does not parse as a short,
                            // sPlayerCode stays 0 and the filter looks for 選手番号 0.
                            short.TryParse(playerCode, out short sPlayerCode);
                            // The grid's DataSource is cast to DataTable and filtered by number.
                            // Only the first matching row's 正式氏名 is used, and no match gives an
                            // empty string.
                            var rows = ((DataTable)this.DgvNameChange.DataSource).Select($"選手番号 = {sPlayerCode}"); // 該当する行を検索
                            if (rows.Length > 0)
                            {
                                rtnValue = rows[0]["正式氏名"]?.ToString()?.Trim() ?? string.Empty;
                            }
                            else
                            {
                                rtnValue = string.Empty;
                            }
                            break;
                        #endregion
                        #region 'ー'、'一'、'2'、'二'、'3'、'三'、'4'、'四'、'１'、'２'、'３'、'４'、'間'、'付'——漢字4文字
                        case "【チーム名】":
                            rtnValue = dr["チーム名"]?.ToString()?.Trim() ?? string.Empty;
                            break;

                        case "【中間記録】":
                            rtnValue = dr["中間記録"]?.ToString()?.Trim() ?? string.Empty;
                            break;
                        // The kanji, full-width and half-width spellings of each swimmer number
                        // all read the same 泳者名 column.
                        case "【第一泳者】":
                        case "【第１泳者】":
                        case "【第1泳者】":
                            rtnValue = dr["第1泳者名"]?.ToString()?.Trim() ?? string.Empty;
                            break;

                        case "【第二泳者】":
                        case "【第２泳者】":
                        case "【第2泳者】":
                            rtnValue = dr["第2泳者名"]?.ToString()?.Trim() ?? string.Empty;
                            break;

                        case "【第三泳者】":
                        case "【第３泳者】":
                        case "【第3泳者】":
                            rtnValue = dr["第3泳者名"]?.ToString()?.Trim() ?? string.Empty;
                            break;

                        case "【第四泳者】":
                        case "【第４泳者】":
                        case "【第4泳者】":
                            rtnValue = dr["第4泳者名"]?.ToString()?.Trim() ?? string.Empty;
                            break;

                        case "【日付西暦】":
                            if (DateTime.TryParse(program.日付, out DateTime 西暦年))
                            {
                                // The format pads month and day to two digits, so 2024-07-01
                                // becomes "2024年07月01日".
                                rtnValue = 西暦年.ToString("yyyy年MM月dd日");
                            }
                            else
                            {
                                rtnValue = "";
                            }
                            break;

                        case "【日付和暦】":
                            if (DateTime.TryParse(program.日付, out DateTime 和暦年))
                            {
                                // The parsed date goes to ConvertToJapaneseEra, whose result is
                                // used as is. An unparseable 日付 gives an empty string.
                                string strEra = ConvertToJapaneseEra(和暦年); // 和暦に変換

                                rtnValue = strEra;
                            }
                            else
                            {
                                rtnValue = "";
                            }
                            break;
                            #endregion
                    }
                    break;
                case 7: // 括弧と漢字5文字
                    switch (keyword)
                    {
                        #region 所　漢字5文字　正式所属名
                        case "【正式所属名】":
                            rtnValue = dr["所属名正式"]?.ToString()?.Trim() ?? string.Empty;
                            break;
                        #endregion
                        #region タ　漢字5文字　タイム分秒
                        case "【タイム分秒】":
                            // Every ':' becomes 分 and every '.' becomes 秒, and the result is
                            // padded with spaces. For example, "1:02.34" becomes " 1分02秒34 ".
                            rtnValue = dr["ゴール"]?.ToString()?.Trim().Replace(":", "分").Replace(".", "秒") ?? string.Empty;
                            rtnValue = " " + rtnValue + " "; // タイムの前後にスペースを入れて、縦の長い宛名に正しく入るようにする
                            break;
                        #endregion
                        #region （　漢字5文字　（新記録）
                        case "【（新記録）】":
                            rtnValue = dr["新記録印刷マーク"]?.ToString()?.Trim() ?? string.Empty;
                            // Brackets are added only when a mark exists. For example, "マーク"
                            // becomes "（マーク）", and an empty mark stays empty.
                            if (string.IsNullOrEmpty(rtnValue) == false)
                            {
                                rtnValue = "（" + rtnValue + "）";
                            }
                            break;
                        #endregion
                        #region ４　漢字5文字　西暦4桁
                        case "【西暦年４桁】":
                            if (DateTime.TryParse(program.日付, out DateTime 西暦年4桁))
                            {
                                int year4 = 西暦年4桁.Year;
                                rtnValue = year4.ToString();
                            }
                            else
                            {
                                rtnValue = "";
                            }
                            break;
                        #endregion
                        #region ２　漢字5文字　西暦2桁
                        case "【西暦年２桁】":
                            if (DateTime.TryParse(program.日付, out DateTime 西暦年2桁))
                            {
                                // The "yy" format keeps the last two digits of the year, so 2024
                                // gives "24".
                                rtnValue = 西暦年2桁.ToString("yy"); // 下2桁の抽出
                            }
                            else
                            {
                                rtnValue = "";
                            }
                            break;

                            #endregion
                    }
                    break;
                case 8: // 括弧と6文字
                    switch (keyword)
                    {
                        #region 技　6文字　競技タイトル
                        case "【競技タイトル】":
                            // FullNameLong is trimmed without a null guard. A null value throws,
                            // and SetExcel then skips the keyword.
                            rtnValue = program.FullNameLong.Trim();
                            break;
                        #endregion
                        #region 間　6文字　中間記録分秒
                        case "【中間記録分秒】":
                            // This uses the same 分/秒 conversion as 【タイム分秒】 but adds no padding
                            // spaces.
                            rtnValue = dr["中間記録"]?.ToString()?.Trim().Replace(":", "分").Replace(".", "秒") ?? string.Empty;
                            break;
                        #endregion
                        #region ア　6文字　リアクション
                        case "【リアクション】":
                            rtnValue = dr["リアクション"]?.ToString()?.Trim() ?? string.Empty;
                            break;
                        #endregion
                        #region 正　6文字　正式第1
                        // The lookup uses the number column 第1泳者, not the name column 第1泳者名.
                        // playerCode and rows are declared here, and the later sections assign to
                        // them again because all sections of one switch share a single scope.
                        case "【第一泳者正式】":
                        case "【第1泳者正式】":
                        case "【第１泳者正式】":
                            // 選手番号を使用して、FormalNameテーブルから検索を行う
                            string playerCode = dr["第1泳者"]?.ToString(); // 第1泳者の選手番号を取得
                            // As with 【正式氏名】, a number that fails to parse leaves 0, so a row with
                            // 選手番号 0 would be matched.
                            short.TryParse(playerCode, out short sPlayerCode1);
                            var rows = ((DataTable)DgvNameChange.DataSource).Select($"選手番号 = {sPlayerCode1}"); // 該当する行を検索
                            if (rows.Length > 0)
                            {
                                rtnValue = rows[0]["正式氏名"]?.ToString()?.Trim() ?? string.Empty;
                            }
                            else
                            {
                                rtnValue = string.Empty;
                            }

                            break;
                            #endregion

                            #region 正 6文字 正式第2
                        case "【第二泳者正式】":
                        case "【第2泳者正式】":
                        case "【第２泳者正式】":
                            // 選手番号を使用して、FormalNameテーブルから検索を行う
                            playerCode = dr["第2泳者"]?.ToString(); // 第2泳者の選手番号を取得
                            short.TryParse(playerCode, out short sPlayerCode2);
                            rows = ((DataTable)DgvNameChange.DataSource).Select($"選手番号 = {sPlayerCode2}"); // 該当する行を検索
                            if (rows.Length > 0)
                            {
                                rtnValue = rows[0]["正式氏名"]?.ToString()?.Trim() ?? string.Empty;
                            }
                            else
                            {
                                rtnValue = string.Empty;
                            }
                            break;
                            #endregion

                            #region 正 6文字 正式第3
                        case "【第三泳者正式】":
                        case "【第3泳者正式】":
                        case "【第３泳者正式】":
                            // 選手番号を使用して、FormalNameテーブルから検索を行う
                            playerCode = dr["第3泳者"]?.ToString(); // 第3泳者の選手番号を取得
                            short.TryParse(playerCode, out short sPlayerCode3);
                            rows = ((DataTable)DgvNameChange.DataSource).Select($"選手番号 = {sPlayerCode3}"); // 該当する行を検索
                            if (rows.Length > 0)
                            {
                                rtnValue = rows[0]["正式氏名"]?.ToString()?.Trim() ?? string.Empty;
                            }
                            else
                            {
                                rtnValue = string.Empty;
                            }
                            break;
                            #endregion

                            #region 正 6文字 正式第4
                        case "【第四泳者正式】":
                        case "【第4泳者正式】":
                        case "【第４泳者正式】":
                            // 選手番号を使用して、FormalNameテーブルから検索を行う
                            playerCode = dr["第4泳者"]?.ToString(); // 第4泳者の選手番号を取得
                            short.TryParse(playerCode, out short sPlayerCode4);
                            rows = ((DataTable)DgvNameChange.DataSource).Select($"選手番号 = {sPlayerCode4}"); // 該当する行を検索
                            if (rows.Length > 0)
                            {
                                rtnValue = rows[0]["正式氏名"]?.ToString()?.Trim() ?? string.Empty;
                            }
                            else
                            {
                                rtnValue = string.Empty;
                            }

                            break;
                            #endregion
                    }
                    break;
                case 3: // 括弧と漢字1文字
                    switch (keyword)
                    {
                        #region 学　漢字1文字　学
                        case "【学】":
                            // Only the first character of the school name is kept. An empty name
                            // makes Substring throw, and the keyword is skipped.
                            rtnValue = ResultUtilities.Gakusy[Convert.ToInt32(dr["学校コード"])].Substring(0, 1);
                            break;
                        #endregion
                        #region 月　漢字1文字　月
                        case "【月】":
                            // The month and day are not zero-padded. For example, July gives "7".
                            if (DateTime.TryParse(program.日付, out DateTime dtMonth))
                            {
                                int month = dtMonth.Month;
                                rtnValue = month.ToString();
                            }
                            else
                            {
                                rtnValue = "";
                            }
                            break;
                        #endregion
                        #region 日　漢字1文字　日
                        case "【日】":
                            if (DateTime.TryParse(program.日付, out DateTime dtDay))
                            {
                                int day = dtDay.Day;
                                rtnValue = day.ToString();
                            }
                            else
                            {
                                rtnValue = "";
                            }
                            break;
                            #endregion
                    }
                    break;
                case 9: // 括弧と7文字
                    switch (keyword)
                    {
                        #region 日　7文字　新日水連コード
                        case "【新日水連コード】":
                            // Unlike most other fields, this code is not trimmed, so any
                            // surrounding spaces in the column reach the sheet.
                            rtnValue = dr["新日水連コード"]?.ToString() ?? string.Empty;
                            break;
                        #endregion
                        #region 記　7文字　新記録第一泳者
                        case "【新記録第一泳者】":
                            // Both this keyword and the bracketed one below read the same 中間新記録マーク
                            // column. The bracketed form only adds "（" and "）" when the mark is
                            // not empty.
                            rtnValue = dr["中間新記録マーク"]?.ToString()?.Trim() ?? string.Empty;
                            break;
                            #endregion
                    }
                    break;
                case 11: // 括弧と7文字+括弧
                    switch (keyword)
                    {
                        #region 記　7文字+括弧　（新記録第一泳者）
                        case "【（新記録第一泳者）】":
                            rtnValue = dr["中間新記録マーク"]?.ToString()?.Trim() ?? string.Empty;
                            if (string.IsNullOrEmpty(rtnValue) == false)
                            {
                                rtnValue = "（" + rtnValue + "）";
                            }
                            break;
                            #endregion
                    }
                    break;
            }

            // Every path ends here with either the computed text or an empty string. Exceptions
            // from row or program access are left for SetExcel to catch.
            return rtnValue;
        }
    }
}
