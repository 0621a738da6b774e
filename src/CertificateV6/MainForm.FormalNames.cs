/*
 * Handles formal club names and formal athlete names for the selected meet. Club rows are loaded
 * from the 所属 table into dgvSyozoku, and a DataTable copy is kept in syozokuOriginal as the
 * baseline. Changes are found by comparing the grid with that baseline by 所属番号; only differing
 * 所属名正式 values are written back, and then the baseline is reset. A JSON import fills 所属名正式 by
 * matching 登録団体, asks the user about each conflict, and saves through the same path. Formal
 * athlete names are kept in a separate SQLite file, NameDB.sqlite3, beside the executable; they
 * are edited in DgvNameChange and highlighted by comparison with 氏名.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using System.Windows.Forms;
using ResultSupport;

namespace CertificateV6
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Loads the 所属 rows for the current meet, stores a baseline copy, and binds the table to
        /// dgvSyozoku with only 所属名正式 editable. The change check, the save and the JSON import all
        /// read syozokuOriginal and dgvSyozoku.DataSource as set here.
        /// </summary>
        private void LoadSyozokuData()
        {
            // A meet number of 0 means no meet is selected. The method then returns without
            // touching the grid or the baseline, so any earlier data stays bound.
            if (meet == null || meet.大会番号 == 0)
            {
                MessageBox.Show("大会が選択されていません。先に大会を選択してください。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // ORDER BY 所属番号 only fixes the display order. Change detection matches rows by number,
            // not by position.
            string sql = "SELECT 所属番号, 所属名, 所属名カナ, 所属名正式, 登録団体 FROM 所属 WHERE 大会番号 = @meetNo ORDER BY 所属番号";
            var paramsDict = new Dictionary<string, object> { { "@meetNo", meet.大会番号 } };
            DataTable dt = DbHelper.GetTable(sql, paramsDict);

            // Keep a clone for change detection
            syozokuOriginal = dt.Copy();

            // Bind to the DataGridView (created in designer)
            if (dgvSyozoku != null)
            {
                // The grid is bound to dt itself, so cell edits change dt in place, while
                // syozokuOriginal, a separate copy, keeps the loaded values.
                dgvSyozoku.DataSource = dt;
                dgvSyozoku.AutoGenerateColumns = true;
                dgvSyozoku.ReadOnly = false;

                // Lock columns except 所属名正式
                if (dgvSyozoku.Columns.Contains("所属番号")) dgvSyozoku.Columns["所属番号"].ReadOnly = true;
                // Each lock is guarded by Contains, so a missing column is skipped instead of
                // throwing.
                if (dgvSyozoku.Columns.Contains("所属名")) dgvSyozoku.Columns["所属名"].ReadOnly = true;
                if (dgvSyozoku.Columns.Contains("所属名カナ")) dgvSyozoku.Columns["所属名カナ"].ReadOnly = true;
                if (dgvSyozoku.Columns.Contains("登録団体")) dgvSyozoku.Columns["登録団体"].ReadOnly = true;
                if (dgvSyozoku.Columns.Contains("所属名正式")) dgvSyozoku.Columns["所属名正式"].ReadOnly = false;

                dgvSyozoku.RowHeadersVisible = false;
                // Rows cannot be added or removed in the grid, so the set of 所属番号 stays as loaded
                // and the change check only needs to compare values.
                dgvSyozoku.AllowUserToAddRows = false;
                dgvSyozoku.AllowUserToDeleteRows = false;
                dgvSyozoku.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                dgvSyozoku.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            }
            else
            {
                // By this point the baseline has already been replaced, so syozokuOriginal holds
                // the new data even though nothing is shown.
                throw new InvalidOperationException("dgvSyozoku コントロールが見つかりません。デザイナーで dgvSyozoku を追加してください。");
            }
        }

        /// <summary>
        /// Returns true when any grid row's 所属名正式 differs from the baseline value for the same
        /// 所属番号. Values are trimmed and null counts as empty, so DBNull against "" or "ABC" against
        /// "ABC " is not a change. "ABC" against "abc" is a change, because the comparison is
        /// ordinal.
        /// </summary>
        private bool HasSyozokuChanges()
        {
            if (syozokuOriginal == null) return false;
            if (dgvSyozoku == null) return false;
            // Returns false without comparing when nothing is loaded or the grid is not bound to a
            // DataTable.
            if (!(dgvSyozoku.DataSource is DataTable modified)) return false;

            // Build dictionary of original 所属名正式
            var originalMap = new Dictionary<long, string?>();
            foreach (DataRow orig in syozokuOriginal.Rows)
            {
                long clubNo = Convert.ToInt64(orig["所属番号"]);
                string? formalOrig = orig["所属名正式"] is DBNull ? null : orig["所属名正式"].ToString()?.Trim();
                // If a 所属番号 repeats in the baseline, the later row's value replaces the earlier
                // one in the map.
                originalMap[clubNo] = formalOrig;
            }

            // Compare with current grid table
            foreach (DataRow mod in modified.Rows)
            {
                long clubNo = Convert.ToInt64(mod["所属番号"]);
                string? formalNew = mod["所属名正式"] is DBNull ? null : mod["所属名正式"].ToString()?.Trim();
                // A grid row whose number is not in the baseline gets a null original, so it
                // counts as changed only when its new value is non-empty.
                originalMap.TryGetValue(clubNo, out var formalOrig);
                if (!string.Equals(formalOrig ?? string.Empty, formalNew ?? string.Empty, StringComparison.Ordinal)) return true;
            }

            return false;
        }

        /// <summary>
        /// Writes each changed 所属名正式 back to 所属 for the current meet, using the same comparison as
        /// HasSyozokuChanges, then makes the current grid table the new baseline. If an update call
        /// throws, the exception reaches the caller; rows updated before it stay updated and the
        /// baseline is not reset.
        /// </summary>
        private void ApplySyozokuChanges()
        {
            if (syozokuOriginal == null) return;
            if (dgvSyozoku == null) return;
            if (!(dgvSyozoku.DataSource is DataTable modified)) return;

            var originalMap = new Dictionary<long, string?>();
            foreach (DataRow orig in syozokuOriginal.Rows)
            {
                long clubNo = Convert.ToInt64(orig["所属番号"]);
                string? formalOrig = orig["所属名正式"] is DBNull ? null : orig["所属名正式"].ToString()?.Trim();
                originalMap[clubNo] = formalOrig;
            }

            foreach (DataRow mod in modified.Rows)
            {
                long clubNo = Convert.ToInt64(mod["所属番号"]);
                string? formalNew = mod["所属名正式"] is DBNull ? null : mod["所属名正式"].ToString()?.Trim();
                originalMap.TryGetValue(clubNo, out var formalOrig);
                if (!string.Equals(formalOrig ?? string.Empty, formalNew ?? string.Empty, StringComparison.Ordinal))
                {
                    // The update is keyed by both 所属番号 and 大会番号, so the same club number in
                    // another meet is untouched.
                    string sqlu = "UPDATE 所属 SET 所属名正式 = @formal WHERE 所属番号 = @no AND 大会番号 = @meetNo";
                    // The trimmed value is written, and a value cleared to null or blank is stored
                    // as an empty string, not as NULL.
                    var p = new Dictionary<string, object> {
                        { "@formal", formalNew ?? string.Empty },
                        { "@no", clubNo },
                        { "@meetNo", meet.大会番号 }
                    };
                    DbHelper.ExecuteScalar(sqlu, p);
                }
            }

            // Update original to current
            syozokuOriginal = modified.Copy();
        }

        /// <summary>
        /// Checks for changes before asking, so the confirmation appears only when there is
        /// something to write. Answering No leaves the grid edits in place and the baseline
        /// unchanged, so a later click asks again.
        /// </summary>
        private void BtnApplySyozoku_Click(object? sender, EventArgs e)
        {
            try
            {
                if (!HasSyozokuChanges())
                {
                    MessageBox.Show("変更はありません。", "情報", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (MessageBox.Show("所属データに変更があります。変更をデータベースに反映しますか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    ApplySyozokuChanges();
                    MessageBox.Show("所属データの更新が完了しました。", "完了", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the check or the database write is shown here instead of
                // leaving the click handler.
                MessageBox.Show("所属データの更新中にエラーが発生しました。" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// On Yes, the handler clears DgvNameChange and deletes every NameDB row whose 大会コード equals
        /// the current meet's 大会番号, then calls CheckAndMakeDbFile. On No, the delete is skipped but
        /// CheckAndMakeDbFile still runs. The prompt tells the user that No keeps edited formal
        /// names and only adds or corrects entries.
        /// </summary>
        private void BtnReGenerate_Click(object? sender, EventArgs? e)
        {
            if (MessageBox.Show("データを一旦全て削除して、再生成します。よろしいですか？\n編集した正式氏名はすべてリセットされます。\nNoを選択すると正式名称をリセットせず追加・訂正のみ行います。", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The grid is unbound before the delete, so it stops showing the rows being
                // removed.
                DgvNameChange.DataSource = null;
                DgvNameChange.Refresh();

                // The database file is resolved beside the executable, the same path BtnSave_Click
                // uses.
                string dbFullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NameDB.sqlite3");
                using (var conn = new SqliteConnection("Data Source=" + dbFullPath))
                {
                    conn.Open();
                    using (var cmd = new SqliteCommand("DELETE FROM NameDB WHERE 大会コード = @code;", conn))
                    {
                        cmd.Parameters.AddWithValue("@code", meet.大会番号);
                        cmd.ExecuteNonQuery();
                    }
                }
            }

            CheckAndMakeDbFile();
            MessageBox.Show("処理が完了しました。", "情報", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// When the selection moves between radios in one group, CheckedChanged fires for the radio
        /// being unchecked and for the one being checked. The grid is cleared in both cases, but
        /// the Checked test lets BtnCalcPoint_Click run only once, for the newly selected option.
        /// </summary>
        private void rdSougouMen_CheckedChanged(object? sender, EventArgs e)
        {
            dgvSougou.DataSource = null;
            if (rdSougouMen.Checked == true) BtnCalcPoint_Click(sender, e);
        }

        /// <summary>
        /// Same pattern as rdSougouMen_CheckedChanged.
        /// </summary>
        private void rdSougouAll_CheckedChanged(object? sender, EventArgs e)
        {
            dgvSougou.DataSource = null;
            if (rdSougouAll.Checked == true) BtnCalcPoint_Click(sender, e);
        }

        /// <summary>
        /// Same pattern as rdSougouMen_CheckedChanged.
        /// </summary>
        private void rdSougouWomen_CheckedChanged(object? sender, EventArgs e)
        {
            dgvSougou.DataSource = null;
            if (rdSougouWomen.Checked == true) BtnCalcPoint_Click(sender, e);
        }

        /// <summary>
        /// Writes each row's 正式氏名 back to NameDB, keyed by 選手番号 and the meet's 大会番号. Rows with a
        /// null formal name or athlete number are skipped. A DBNull value is not null, so it passes
        /// that check, and its ToString gives an empty string. Each row opens and closes its own
        /// connection, so rows written before an exception stay saved.
        /// </summary>
        private void BtnSave_Click(object? sender, EventArgs e)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NameDB.sqlite3");

            foreach (DataGridViewRow row in DgvNameChange.Rows)
            {
                if (row.Cells["正式氏名"]?.Value == null) continue;
                if (row.Cells["選手番号"]?.Value == null) continue;

                using (var conn = new SqliteConnection("Data Source=" + path))
                {
                    conn.Open();
                    using (var cmd = new SqliteCommand(
                        "UPDATE NameDB SET 正式氏名 = @formal WHERE 選手番号 = @num AND 大会コード = @code;", conn))
                    {
                        // The stored name is trimmed, so spaces typed at either end in the grid
                        // are not saved.
                        cmd.Parameters.AddWithValue("@formal", row.Cells["正式氏名"].Value.ToString()?.Trim() ?? string.Empty);
                        cmd.Parameters.AddWithValue("@num", row.Cells["選手番号"].Value);
                        cmd.Parameters.AddWithValue("@code", meet.大会番号);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            // The message appears whenever the loop finishes, even if no row was written or no
            // UPDATE matched.
            MessageBox.Show("正式氏名の保存が完了しました。", "完了", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // Highlight only the 正式氏名 cell.
        // Do not color entire rows.
        private void ApplyNameDiffHighlight()
        {
            // Colors the 正式氏名 cell by comparing it with 氏名 after trimming. If both are empty, the
            // cell keeps the grid default. Any difference, including an empty formal name next to
            // a filled 氏名, gives LightCyan. An exact ordinal match gives LightCoral; for example,
            // "A" and "A " match after trimming.
            if (DgvNameChange.DataSource == null) return;
            // Both columns must exist; before binding, or with other columns, no colors are
            // changed.
            if (!DgvNameChange.Columns.Contains("正式氏名") || !DgvNameChange.Columns.Contains("氏名")) return;

            foreach (DataGridViewRow row in DgvNameChange.Rows)
            {
                // The placeholder row for new entries has no data and is left uncolored.
                if (row.IsNewRow) continue;

                string? formal = row.Cells["正式氏名"].Value?.ToString()?.Trim();
                string? name = row.Cells["氏名"].Value?.ToString()?.Trim();

                var cell = row.Cells["正式氏名"];

                if (string.IsNullOrEmpty(formal) && string.IsNullOrEmpty(name))
                {
                    // Setting the default color explicitly clears any color left from an earlier
                    // pass.
                    cell.Style.BackColor = DgvNameChange.DefaultCellStyle.BackColor;
                }
                else if (!string.Equals(formal, name, StringComparison.Ordinal))
                {
                    cell.Style.BackColor = Color.LightCyan;
                }
                else
                {
                    cell.Style.BackColor = Color.LightCoral;
                }
            }
        }

        /// <summary>
        /// Cell styles are set per row, so the highlight is recomputed after each rebinding brings
        /// in new rows.
        /// </summary>
        private void DgvNameChange_DataBindingComplete(object? sender, DataGridViewBindingCompleteEventArgs e)
        {
            ApplyNameDiffHighlight();
        }

        private void DgvNameChange_CellEndEdit(object? sender, DataGridViewCellEventArgs e)
        {
            // Edits reported with a negative row index are ignored.
            if (e.RowIndex < 0) return;
            // only reapply when the edited cell is in 正式氏名
            if (DgvNameChange.Columns[e.ColumnIndex].Name == "正式氏名")
            {
                // The whole grid is rescanned, not only the edited row.
                ApplyNameDiffHighlight();
            }
        }

        /// <summary>
        /// Looks up a property by name ignoring case. Members are scanned in order, so the first
        /// match wins if a name appears with different casing. The element must be a JSON object,
        /// because EnumerateObject throws InvalidOperationException for any other kind. On a miss,
        /// value is default, whose ValueKind is Undefined.
        /// </summary>
        private static bool TryGetPropertyIgnoreCase(JsonElement element, string name, out JsonElement value)
        {
            foreach (var prop in element.EnumerateObject())
            {
                if (string.Equals(prop.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    value = prop.Value;
                    return true;
                }
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Appends a timestamped line with the context and the exception's full ToString text,
        /// including the stack trace, to error.log in a FormalNameRegister folder under the user's
        /// application data directory. Every failure inside is swallowed, so logging never replaces
        /// the error being reported.
        /// </summary>
        private static void LogError(Exception ex, string? context = null)
        {
            try
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FormalNameRegister");
                // CreateDirectory also creates any missing parent folders.
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                string logPath = Path.Combine(folder, "error.log");
                string entry = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] Context={context ?? "N/A"}\n{ex}\n---\n";
                File.AppendAllText(logPath, entry);
            }
            catch
            {
                // ignore logging errors
            }
        }

        /// <summary>
        /// Shows a modal four-button dialog and maps its result to OverwriteChoice. The Yes-to-all
        /// button uses DialogResult.OK because DialogResult has no value of its own for that
        /// choice. Closing the window from the title bar returns Cancel, which maps to
        /// OverwriteChoice.Cancel.
        /// </summary>
        private static OverwriteChoice ShowOverwriteConfirmation(string clubId, string? existingFormal, string? newFormal)
        {
            // Use a custom dialog with four buttons: Yes, No, Yes to All, Cancel
            using (var dlg = new Form())
            {
                dlg.Text = "上書き確認";
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.MaximizeBox = false;
                dlg.MinimizeBox = false;
                dlg.ClientSize = new Size(540, 220);

                var lbl = new Label { Text = $"登録団体: {clubId}\n\n" +
                                            $"現在の所属名正式: {existingFormal}\n" +
                                            $"新しい所属名正式: {newFormal}\n\n" +
                                            $"上書きしますか？",
                                      Location = new Point(16, 16), Size = new Size(508, 120), AutoSize = false };
                dlg.Controls.Add(lbl);

                // Buttons sit in one row at y 160. With width 115 and gap 10, their left edges are
                // 25, 150, 275 and 400, so the last one ends at 515, inside the 540-wide client
                // area.
                int btnW = 115; int gap = 10; int x = 25;
                var btnYes = new Button { Text = "はい", Size = new Size(btnW, 36), Location = new Point(x, 160), DialogResult = DialogResult.Yes };
                var btnNo = new Button { Text = "いいえ", Size = new Size(btnW, 36), Location = new Point(x + btnW + gap, 160), DialogResult = DialogResult.No };
                var btnYesAll = new Button { Text = "すべてはい", Size = new Size(btnW, 36), Location = new Point(x + (btnW + gap) * 2, 160), DialogResult = DialogResult.OK };
                var btnCancel = new Button { Text = "キャンセル", Size = new Size(btnW, 36), Location = new Point(x + (btnW + gap) * 3, 160), DialogResult = DialogResult.Cancel };
                dlg.Controls.AddRange(new Control[] { btnYes, btnNo, btnYesAll, btnCancel });
                // Enter selects Yes and Escape selects Cancel, and Cancel aborts the whole import
                // in the caller.
                dlg.AcceptButton = btnYes;
                dlg.CancelButton = btnCancel;

                var r = dlg.ShowDialog();
                return r switch
                {
                    DialogResult.Yes => OverwriteChoice.Yes,
                    DialogResult.No => OverwriteChoice.No,
                    DialogResult.OK => OverwriteChoice.YesAll,
                    _ => OverwriteChoice.Cancel
                };
            }
        }

        /// <summary>
        /// Imports formal club names from a JSON file into the bound 所属 table. The file must hold
        /// SWIMMEET with a SwimMeetCode equal to the meet's 大会コード, and each CLUBS.CLUB entry is
        /// matched to grid rows by 登録団体. Rows are changed in memory first. If any row was written,
        /// everything is saved through ApplySyozokuChanges. Choosing Cancel in an overwrite prompt
        /// reloads the table from the database and saves nothing.
        /// </summary>
        private void GetDataFromJSON_Click(object? sender, EventArgs? e)
        {
            // Get syozoku table from the grid
            DataTable? syozoku = dgvSyozoku?.DataSource as DataTable;
            // An empty table is treated like an unloaded one, since no row could match.
            if (syozoku == null || syozoku.Rows.Count == 0)
            {
                MessageBox.Show("所属データが読み込まれていません。\nタブを再選択してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Open file dialog
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = "JSONファイル|*.json|すべてのファイル|*.*";
                dlg.Title = "正式所属名JSONファイルを選択してください";
                // Cancelling the file dialog ends the import without a message.
                if (dlg.ShowDialog() != DialogResult.OK) return;

                string jsonText;
                try
                {
                    jsonText = File.ReadAllText(dlg.FileName);
                }
                catch (Exception ex)
                {
                    LogError(ex, "JSONファイル読み込み");
                    MessageBox.Show("JSONファイルの読み込みに失敗しました。\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Parse JSON
                JsonDocument doc;
                try
                {
                    // Once parsing succeeds, the using block below disposes the document on every
                    // return path.
                    doc = JsonDocument.Parse(jsonText);
                }
                catch (Exception ex)
                {
                    LogError(ex, "JSONパース");
                    MessageBox.Show("JSONの解析に失敗しました。フォーマットを確認してください。\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                using (doc)
                {
                    {
                        // Validate JSON: SWIMMEET > { SwimMeetCode, NAME, ... CLUBS > CLUB[] }
                        if (!TryGetPropertyIgnoreCase(doc.RootElement, "SWIMMEET", out JsonElement swimMeetElem))
                        {
                            MessageBox.Show("JSONに 'SWIMMEET' オブジェクトが見つかりません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        // Extract SwimMeetCode from SWIMMEET
                        if (!TryGetPropertyIgnoreCase(swimMeetElem, "SwimMeetCode", out JsonElement meetCodeElem))
                        {
                            MessageBox.Show("'SwimMeetCode' が見つかりません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        // GetString returns null for a JSON null, which becomes empty here. A number
                        // is read as its text. Other non-string kinds throw InvalidOperationException,
                        // and that is not caught in this method.
                        string jsonMeetCode = (meetCodeElem.ValueKind == JsonValueKind.Number ? meetCodeElem.GetRawText() : meetCodeElem.GetString())?.Trim() ?? string.Empty;

                        // Extract Name from SWIMMEET
                        string jsonMeetName = TryGetPropertyIgnoreCase(swimMeetElem, "Name", out JsonElement nameElem) && nameElem.ValueKind == JsonValueKind.String
                            ? nameElem.GetString() ?? string.Empty
                            : string.Empty;

                        // ---- swim_meet_code validation against server ----
                        string? serverCode = meet.大会コード?.Trim();

                        // The comparison below needs a configured code; without one, no JSON file
                        // could be accepted.
                        if (string.IsNullOrEmpty(serverCode))
                        {
                            MessageBox.Show("大会コードが設定されていません。大会設定を確認してください。",
                                "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        // Codes are compared after trimming and ignoring case. A numeric
                        // SwimMeetCode is compared by its raw JSON text, so 123.0 gives "123.0",
                        // which does not equal "123".
                        if (!string.Equals(serverCode, jsonMeetCode, StringComparison.OrdinalIgnoreCase))
                        {
                            MessageBox.Show(
                                $"大会コードが一致しません。\n\n" +
                                $"サーバー上の大会コード: {serverCode}\n" +
                                $"JSONの SwimMeetCode: {jsonMeetCode}\n\n" +
                                $"正しいJSONファイルを選択してください。",
                                "大会コード不一致", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        // Confirm with user
                        {
                            // The user confirms after the code check but before CLUBS is examined.
                            // A file with a valid code but no clubs fails only after this prompt.
                            var confirmResult = MessageBox.Show(
                                $"以下の大会に対して正式所属名を取り込みます。\n\n" +
                                $"JSON大会名: {jsonMeetName}\n" +
                                $"大会コード: {jsonMeetCode}\n\n" +
                                $"続行しますか？",
                                "取り込み確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (confirmResult != DialogResult.Yes) return;
                        }

                        // Extract CLUBS > CLUB
                        if (!TryGetPropertyIgnoreCase(swimMeetElem, "CLUBS", out JsonElement clubsElem))
                        {
                            MessageBox.Show("JSONに 'CLUBS' オブジェクトが見つかりません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        if (!TryGetPropertyIgnoreCase(clubsElem, "CLUB", out JsonElement clubElem))
                        {
                            MessageBox.Show("JSONに 'CLUB' 配列が見つかりません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        List<JsonElement> clubItems;
                        // CLUB may be an array or a single object. A single object is wrapped in a
                        // one-item list so the loop below handles both shapes.
                        if (clubElem.ValueKind == JsonValueKind.Array)
                        {
                            var list = new List<JsonElement>();
                            foreach (var item in clubElem.EnumerateArray()) list.Add(item);
                            clubItems = list;
                        }
                        else if (clubElem.ValueKind == JsonValueKind.Object)
                        {
                            clubItems = new List<JsonElement> { clubElem };
                        }
                        else
                        {
                            MessageBox.Show("'CLUB' のフォーマットが不正です。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        // Overwrite-all mode state
                        bool overwriteAll = false;
                        // These counters feed the final summary. Applied and skipped are counted
                        // per matched grid row, and unmatched is counted per JSON entry that finds
                        // no row.
                        int appliedCount = 0;
                        int skippedCount = 0;
                        int unmatchedCount = 0;

                        // Process each club entry
                        bool abort = false;
                        // Entries without a ClubID, or with a blank one, are skipped and not
                        // counted in any total.
                        foreach (var clubItem in clubItems)
                        {
                            if (!TryGetPropertyIgnoreCase(clubItem, "ClubID", out JsonElement clubIdElem))
                                continue;

                            // A numeric ClubID is taken as its raw JSON text, so 101 matches 登録団体
                            // "101". A JSON null becomes empty and is skipped.
                            string clubId = (clubIdElem.ValueKind == JsonValueKind.Number ? clubIdElem.GetRawText() : clubIdElem.GetString())?.Trim() ?? string.Empty;
                            if (string.IsNullOrEmpty(clubId)) continue;

                            // A missing FormalName leaves the element as default (Undefined), and
                            // a non-string value also gives an empty string. Such an entry writes
                            // an empty name into rows that are empty and prompts against rows that
                            // already have a name.
                            TryGetPropertyIgnoreCase(clubItem, "FormalName", out JsonElement formalNameElem);
                            string newFormal = formalNameElem.ValueKind == JsonValueKind.String
                                ? formalNameElem.GetString()?.Trim() ?? string.Empty
                                : string.Empty;

                            // Find row(s) in syozoku with matching 登録団体
                            // Escape single quotes for DataTable.Select filter
                            string escapedClubId = clubId.Replace("'", "''");
                            // Doubling the quotes keeps the value a string literal in the filter,
                            // so A'B becomes 登録団体 = 'A''B'. One entry can match several rows, and
                            // each row is handled separately.
                            DataRow[] rows = syozoku.Select($"登録団体 = '{escapedClubId}'");

                            if (rows.Length == 0)
                            {
                                unmatchedCount++;
                                continue;
                            }

                            foreach (DataRow row in rows)
                            {
                                string? existingFormal = row["所属名正式"] is DBNull ? null : row["所属名正式"].ToString()?.Trim();

                                // 所属名正式 is empty - just write
                                if (string.IsNullOrEmpty(existingFormal))
                                {
                                    // Empty or missing values are filled without asking. This
                                    // counts as applied even when the new value is also empty.
                                    row["所属名正式"] = newFormal;
                                    appliedCount++;
                                    continue;
                                }

                                // Same value - no change, silently skip
                                if (string.Equals(existingFormal, newFormal, StringComparison.Ordinal))
                                {
                                    skippedCount++;
                                    continue;
                                }

                                // Different value - show confirmation (unless overwrite-all is on)
                                bool doOverwrite;
                                // Once Yes to all is chosen, later conflicts in this import are
                                // overwritten without a prompt. Choices made before it are not
                                // revisited.
                                if (overwriteAll)
                                {
                                    doOverwrite = true;
                                }
                                else
                                {
                                    var choice = ShowOverwriteConfirmation(clubId, existingFormal, newFormal);
                                    switch (choice)
                                    {
                                        case OverwriteChoice.Yes:
                                            doOverwrite = true;
                                            break;
                                        case OverwriteChoice.No:
                                            doOverwrite = false;
                                            break;
                                        case OverwriteChoice.YesAll:
                                            overwriteAll = true;
                                            doOverwrite = true;
                                            break;
                                        case OverwriteChoice.Cancel:
                                            // Discard all unsaved changes and abort the entire process
                                            abort = true;
                                            doOverwrite = false;
                                            break;
                                        default:
                                            doOverwrite = false;
                                            break;
                                    }
                                }

                                // Cancel stops the row loop here and, through the same flag below,
                                // the entry loop.
                                if (abort) break;

                                if (doOverwrite)
                                {
                                    row["所属名正式"] = newFormal;
                                    appliedCount++;
                                }
                                else
                                {
                                    skippedCount++;
                                }
                            }

                            if (abort) break;
                        }

                        if (abort)
                        {
                            // Reloading from the database discards the rows this import changed in
                            // memory and also resets the baseline. A reload failure is ignored,
                            // and the cancel message is still shown.
                            try
                            {
                                // Reload from database to discard all in-memory changes
                                LoadSyozokuData();
                            }
                            catch { /* ignore reload failures */ }

                            MessageBox.Show("処理がキャンセルされました。\n変更は破棄されました。", "キャンセル", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }

                        // Refresh grid
                        dgvSyozoku!.Refresh();

                        // Auto-save changes to database
                        if (appliedCount > 0)
                        {
                            // ApplySyozokuChanges writes every difference from the baseline, so
                            // manual grid edits made before the import and not yet saved are
                            // written too.
                            try
                            {
                                ApplySyozokuChanges();
                            }
                            catch (Exception ex)
                            {
                                LogError(ex, "JSON取り込みDB反映");
                                // On a save failure, the grid keeps the imported values and the
                                // baseline is not reset, so BtnApplySyozoku_Click can retry the
                                // write.
                                MessageBox.Show("画面上の反映は完了しましたが、データベースへの保存中にエラーが発生しました。\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }

                        // The summary is shown even after a failed save.
                        MessageBox.Show(
                            $"正式所属名の取り込みが完了しました。\n\n" +
                            $"更新: {appliedCount} 件\n" +
                            $"スキップ（変更なし/ユーザー拒否）: {skippedCount} 件\n" +
                            $"該当なし（登録団体不一致）: {unmatchedCount} 件",
                            "完了", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        private void tabPage1_Click(object? sender, EventArgs? e)
        {
        }

        private void NowPrint_Click(object? sender, EventArgs? e)
        {
        }

        private void ExName_Click(object? sender, EventArgs? e)
        {
        }

        /// <summary>
        /// Releases the designer components only when disposing explicitly, then lets the base Form
        /// release the window and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
