/*
 * Builds the result list for the selected program and drives certificate output from it.
 * RefreshList runs a ranking query for relay or individual events, rebuilds the grid columns by
 * hand and binds the resulting DataTable to DgvResults. The list controls (final checkbox, row
 * count, class-ranking radio) rerun either SetProgram or RefreshList. The execute and preview
 * buttons call SetData, which checks the template and save folder, then picks rows from the grid
 * by the range radio buttons and passes each one to SetExcel. SetData reads whatever DgvResults is
 * currently bound to, so RefreshList must have run for a program before its rows can be output.
 */
using ResultSupport;
using System;
using System.Data;
using System.Windows.Forms;

namespace CertificateV6
{
    /// <summary>
    /// 賞状印刷フォームクラス
    /// </summary>
    public partial class MainForm : Form
    {
        #region リストの更新
        /// <summary>
        /// リストの更新
        /// </summary>
        private void RefreshList()
        {
            // Both are assigned in each of the four query branches, so they are definitely set
            // before the shared binding at the end.
            DataTable dtbl;
            string strSQL;
            // With no selection, or an item that is not a Programs, the grid keeps its previous
            // columns and data.
            if (!(SelectProgram.SelectedItem is Programs p))
            {
                return;
            }
            // Relay and individual events differ in their joins and in the columns shown, so each
            // branch builds its own SQL and column set.
            if (p.IsRelay)
            {
                //リレーの時
                if (RdClassRank.Checked)
                {
                    // Class ranking restarts RANK() for each 新記録判定クラス, ordered by ゴール. Only rows
                    // with 事由入力ステータス = 0, オープン = 0 and a non-empty ゴール are ranked. RANK gives tied
                    // times the same rank, so the filter RANK <= NudNumberOfList.Value can return
                    // more rows than the set count. For example, with ranks 1, 2, 2, 4 and a count
                    // of 2, three rows are listed.
                    strSQL =
                        "WITH RT AS(SELECT RANK() OVER(PARTITION BY 新記録判定クラス ORDER BY ゴール) AS Rank,* FROM 記録 " +
                        $"WHERE  記録.大会番号 ={meet.大会番号} AND 競技番号 = {p.競技番号} AND 事由入力ステータス=0 AND オープン = 0　AND ゴール <> '') " +
                        "SELECT *,チーム名,RTRIM(S1.氏名) AS 第１泳者名,RTRIM(S2.氏名) AS 第２泳者名,RTRIM(S3.氏名) AS 第３泳者名,RTRIM(S4.氏名) AS 第４泳者名 FROM RT " +
                        "INNER JOIN リレーチーム ON リレーチーム.チーム番号 = RT.選手番号 AND リレーチーム.大会番号 = RT.大会番号 " +
                        "INNER JOIN 選手 AS S1 ON S1.選手番号 = RT.第１泳者 AND S1.大会番号 = RT.大会番号 " +
                        "INNER JOIN 選手 AS S2 ON S2.選手番号 = RT.第２泳者 AND S2.大会番号 = RT.大会番号 " +
                        "INNER JOIN 選手 AS S3 ON S3.選手番号 = RT.第３泳者 AND S3.大会番号 = RT.大会番号 " +
                        "INNER JOIN 選手 AS S4 ON S4.選手番号 = RT.第４泳者 AND S4.大会番号 = RT.大会番号 " +
                        "LEFT JOIN クラス ON クラス.クラス番号 = RT.新記録判定クラス AND クラス.大会番号 = RT.大会番号 " +
                        "LEFT JOIN 所属 ON 所属.所属番号 = リレーチーム.所属番号 AND 所属.大会番号 = リレーチーム.大会番号 " +
                        $"WHERE RANK <={NudNumberOfList.Value} " +
                        "ORDER BY RT.新記録判定クラス,Rank,ゴール ;";
                }
                else
                {
                    // Overall ranking has no PARTITION, so one ranking covers the whole program.
                    // The ORDER BY still sorts by class first, so rows are grouped by class even
                    // though their ranks are overall. Because of the INNER JOINs, a team is left
                    // out unless all four swimmer numbers match 選手 rows in the same meet.
                    strSQL =
                        "WITH RT AS(SELECT RANK() OVER(ORDER BY ゴール) AS Rank,* FROM 記録 " +
                        $"WHERE  記録.大会番号 ={meet.大会番号} AND 競技番号 = {p.競技番号} AND 事由入力ステータス=0 AND オープン = 0　AND ゴール <> '') " +
                        "SELECT *,チーム名,RTRIM(S1.氏名) AS 第１泳者名,RTRIM(S2.氏名) AS 第２泳者名,RTRIM(S3.氏名) AS 第３泳者名,RTRIM(S4.氏名) AS 第４泳者名 FROM RT " +
                        "INNER JOIN リレーチーム ON リレーチーム.チーム番号 = RT.選手番号 AND リレーチーム.大会番号 = RT.大会番号 " +
                        "INNER JOIN 選手 AS S1 ON S1.選手番号 = RT.第１泳者 AND S1.大会番号 = RT.大会番号 " +
                        "INNER JOIN 選手 AS S2 ON S2.選手番号 = RT.第２泳者 AND S2.大会番号 = RT.大会番号 " +
                        "INNER JOIN 選手 AS S3 ON S3.選手番号 = RT.第３泳者 AND S3.大会番号 = RT.大会番号 " +
                        "INNER JOIN 選手 AS S4 ON S4.選手番号 = RT.第４泳者 AND S4.大会番号 = RT.大会番号 " +
                        "LEFT JOIN クラス ON クラス.クラス番号 = RT.新記録判定クラス AND クラス.大会番号 = RT.大会番号 " +
                        "LEFT JOIN 所属 ON 所属.所属番号 = リレーチーム.所属番号 AND 所属.大会番号 = リレーチーム.大会番号 " +
                        $"WHERE RANK <={NudNumberOfList.Value} " +
                        "ORDER BY RT.新記録判定クラス,Rank,ゴール ;";
                }
                // In the relay query, the team is found through RT.選手番号, which holds the team's
                // チーム番号.
                dtbl = ResultUtilities.GetTableFromSQL(strSQL);
                // Without this, the grid would also add a column for every DataTable field
                // returned by SELECT *. Clearing the columns removes the layout left by the
                // previous program or mode.
                DgvResults.AutoGenerateColumns = false;
                DgvResults.Columns.Clear();
                // Each column is tied to a query field through DataPropertyName. NotSortable keeps
                // the order set by the SQL ORDER BY.
                DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "Rank",
                        HeaderText = "順位",
                        Width = 40,
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleCenter },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    }
                );
                // In class ranking, the class name sits next to the rank because the rank is only
                // meaningful within its class.
                if (RdClassRank.Checked)
                {
                    DgvResults.Columns.Add(
                        new DataGridViewTextBoxColumn()
                        {
                            DataPropertyName = "クラス名称",
                            HeaderText = "クラス",
                            Width = 140,
                            DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleCenter },
                            SortMode = DataGridViewColumnSortMode.NotSortable
                        }
                    );
                }
                // The heat column appears only when the program has more than one 組.
                if (p.組数 > 1)
                {
                    DgvResults.Columns.Add(
                        new DataGridViewTextBoxColumn()
                        {
                            DataPropertyName = "組",
                            HeaderText = "組",
                            Width = 40,
                            DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleCenter },
                            SortMode = DataGridViewColumnSortMode.NotSortable
                        }
                    );
                }
                // The ﾚｰﾝ column shows the query's 水路 field.
                DgvResults.Columns.Add(
                        new DataGridViewTextBoxColumn()
                        {
                            DataPropertyName = "水路",
                            HeaderText = "ﾚｰﾝ",
                            Width = 40,
                            DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleCenter },
                            SortMode = DataGridViewColumnSortMode.NotSortable
                        }
                );
                // チーム名 and the four swimmer names come from the relay joins. The names are
                // right-trimmed in SQL.
                DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "チーム名",
                        HeaderText = "チーム名",
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleLeft },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    }
                );
                DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "第１泳者名",
                        HeaderText = "第１泳者",
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleLeft },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    }
                );
                DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "第２泳者名",
                        HeaderText = "第２泳者",
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleLeft },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    }
                );
                DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "第３泳者名",
                        HeaderText = "第３泳者",
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleLeft },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    }
                );
                DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "第４泳者名",
                        HeaderText = "第４泳者",
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleLeft },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    }
                );
                // ゴール is shown as returned by the query and is right-aligned.
                DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "ゴール",
                        HeaderText = "ゴールタイム",
                        Width = 90,
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleRight },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    }
                );
                // Class ranking already shows the class next to the rank.
                if (!RdClassRank.Checked) DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "クラス名称",
                        HeaderText = "クラス",
                        Width = 40,
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleCenter },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    }
                );
                // This is the last relay column, and it is centred. The individual layout makes
                // the same column 90 wide and right-aligned.
                DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "新記録印刷マーク",
                        HeaderText = "新記録",
                        Width = 40,
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleCenter },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    });
            }
            else
            {
                //個人の時
                if (RdClassRank.Checked)
                {
                    // Individual version of the class-ranked query. It has the same filters and
                    // rank cut-off as the relay query. It uses a single INNER JOIN to 選手, so a
                    // record with no matching swimmer is dropped. 所属 is joined through 選手.所属番号１,
                    // and clubs come from a LEFT JOIN, so swimmers with no matching class or club
                    // still appear with empty names.
                    strSQL =
                        "WITH RT AS(SELECT RANK() OVER(PARTITION BY 新記録判定クラス ORDER BY ゴール) AS Rank,* FROM 記録 " +
                        $"WHERE  記録.大会番号 ={meet.大会番号} AND 競技番号 = {p.競技番号} AND 事由入力ステータス=0 AND オープン = 0　AND ゴール <> '') " +
                        "SELECT *,RTRIM(氏名) AS 選手名 FROM RT " +
                        "INNER JOIN 選手 ON 選手.選手番号 = RT.選手番号 AND 選手.大会番号 = RT.大会番号 " +
                        "LEFT JOIN クラス ON クラス.クラス番号 = RT.新記録判定クラス AND クラス.大会番号 = RT.大会番号 " +
                        "LEFT JOIN 所属 ON 所属.所属番号 = 選手.所属番号１ AND 所属.大会番号 = 選手.大会番号 " +
                        $"WHERE RANK <={NudNumberOfList.Value} " +
                        "ORDER BY RT.新記録判定クラス,Rank,ゴール ;";
                }
                else
                {
                    // Individual overall ranking: one RANK() across the whole program, but the
                    // output is still ordered by class, then rank, then time.
                    strSQL =
                        "WITH RT AS(SELECT RANK() OVER(ORDER BY ゴール) AS Rank,* FROM 記録 " +
                        $"WHERE  記録.大会番号 ={meet.大会番号} AND 競技番号 = {p.競技番号} AND 事由入力ステータス=0 AND オープン = 0　AND ゴール <> '') " +
                        "SELECT *,RTRIM(氏名) AS 選手名 FROM RT " +
                        "INNER JOIN 選手 ON 選手.選手番号 = RT.選手番号 AND 選手.大会番号 = RT.大会番号 " +
                        "LEFT JOIN クラス ON クラス.クラス番号 = RT.新記録判定クラス AND クラス.大会番号 = RT.大会番号 " +
                        "LEFT JOIN 所属 ON 所属.所属番号 = 選手.所属番号１ AND 所属.大会番号 = 選手.大会番号 " +
                        $"WHERE RANK <={NudNumberOfList.Value} " +
                        "ORDER BY RT.新記録判定クラス,Rank,ゴール ;";
                }
                // The individual layout is rebuilt from scratch, just as the relay layout is.
                dtbl = ResultUtilities.GetTableFromSQL(strSQL);
                DgvResults.AutoGenerateColumns = false;
                DgvResults.Columns.Clear();
                DgvResults.Columns.Add(
                        new DataGridViewTextBoxColumn()
                        {
                            DataPropertyName = "Rank",
                            HeaderText = "順位",
                            Width = 40,
                            DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleCenter },
                            SortMode = DataGridViewColumnSortMode.NotSortable
                        }
                    );
                // In individual mode the class column appears only in class ranking. Unlike the
                // relay layout, there is no trailing class column for the overall ranking.
                if (RdClassRank.Checked)
                {
                    DgvResults.Columns.Add(
                        new DataGridViewTextBoxColumn()
                        {
                            DataPropertyName = "クラス名称",
                            HeaderText = "クラス",
                            Width = 140,
                            DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleCenter },
                            SortMode = DataGridViewColumnSortMode.NotSortable
                        }
                    );
                }
                // The heat column follows the same rule as in relay mode.
                if (p.組数 > 1)
                {
                    DgvResults.Columns.Add(
                        new DataGridViewTextBoxColumn()
                        {
                            DataPropertyName = "組",
                            HeaderText = "組",
                            Width = 40,
                            DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleCenter },
                            SortMode = DataGridViewColumnSortMode.NotSortable
                        }
                    );
                }
                DgvResults.Columns.Add(
                        new DataGridViewTextBoxColumn()
                        {
                            DataPropertyName = "水路",
                            HeaderText = "ﾚｰﾝ",
                            Width = 40,
                            DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleCenter },
                            SortMode = DataGridViewColumnSortMode.NotSortable
                        }
                );
                // 選手名 is the trimmed name alias made in the query.
                DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "選手名",
                        HeaderText = "選手名",
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleLeft },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    }
                );
                // The club column reads 所属名称１ from the 所属 join. It is empty when the LEFT JOIN
                // finds no club.
                DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "所属名称１",
                        HeaderText = "所属",
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleLeft },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    }
                );
                DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "ゴール",
                        HeaderText = "ゴールタイム",
                        Width = 90,
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleRight },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    }
                );
                // For individuals, the new-record mark is right-aligned.
                DgvResults.Columns.Add(
                    new DataGridViewTextBoxColumn()
                    {
                        DataPropertyName = "新記録印刷マーク",
                        HeaderText = "新記録",
                        Width = 90,
                        DefaultCellStyle = new DataGridViewCellStyle() { Alignment = DataGridViewContentAlignment.MiddleRight },
                        SortMode = DataGridViewColumnSortMode.NotSortable
                    });
            }
            // Binding happens only after all the columns exist, so each DataPropertyName resolves
            // against the new table. SetData later casts this DataSource back to a DataTable.
            DgvResults.DataSource = dtbl;
            // This resizes each column to fit its contents, adjusting the fixed widths given
            // above.
            DgvResults.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }
        #endregion
        #region メニューボタンイベント

        /// <summary>
        /// Delegates to SetHinagata.
        /// </summary>
        private void BtnHinagata_Click(object sender, EventArgs e)
        {
            SetHinagata();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region 保存先ボタンイベント

        /// <summary>
        /// Choosing a folder sets the label. Cancelling the dialog sets it to an empty string, so a
        /// previously chosen folder is cleared.
        /// </summary>
        private void BtnSaveTo_Click(object sender, EventArgs e)
        {
            // LblSaveTo.Text is the folder that SetData checks when not printing.
            LblSaveTo.Text = SetSaveTo();
        }
        /// <summary>
        /// 保存先のフォルダーを指定する
        /// </summary>
        /// <returns></returns>
        private string SetSaveTo()
        {
            // The using block disposes the dialog on both the OK path and the cancel path.
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.Description = "保存先のフォルダーを選択してください";

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return dialog.SelectedPath;
                }
                else
                {
                    // The empty string stands for no folder. SetData rejects it when RdPrint is
                    // not checked.
                    return "";
                }
            }
        }
        #endregion

        #region リスト上部コントロールのイベント
        /// <summary>
        /// Toggling the final checkbox rebuilds the program list through SetProgram instead of
        /// refreshing the grid directly.
        /// </summary>
        private void CbxFinal_CheckedChanged(object sender, EventArgs e)
        {
            SetProgram();
        }
        /// <summary>
        /// Changing the row count reruns the query, because the count is part of the SQL rank
        /// filter.
        /// </summary>
        private void NudNumberOfList_ValueChanged(object sender, EventArgs e)
        {
            RefreshList();
        }
        /// <summary>
        /// Moves to the next program and stops at the last one, so the index never goes past the
        /// end of the list.
        /// </summary>
        private void BtnNext_Click(object sender, EventArgs e)
        {
            if (SelectProgram.SelectedIndex < SelectProgram.Items.Count - 1)
            {
                SelectProgram.SelectedIndex = SelectProgram.SelectedIndex + 1;
            }
        }
        /// <summary>
        /// Switching between class and overall ranking needs a new query and a new column layout.
        /// </summary>
        private void RdClassRank_CheckedChanged(object sender, EventArgs e)
        {
            RefreshList();
        }
        #endregion
        #region プレビュー設定イベント
        /// <summary>
        /// The save-folder controls are shown only when not printing directly.
        /// </summary>
        private void RdPrint_CheckedChanged(object sender, EventArgs e)
        {
            BtnSaveTo.Visible = !RdPrint.Checked;
            LblSaveTo.Visible = !RdPrint.Checked;
            GbSaveTo.Visible = !RdPrint.Checked;
            // When leaving print mode, SetSaveFolder is called so a folder can be set before
            // output.
            if (!RdPrint.Checked)
            {
                SetSaveFolder();
            }
        }
        /// <summary>
        /// true is passed to SetData, and SetData forwards it to SetExcel.
        /// </summary>
        private void BtnExecute_Click(object sender, EventArgs e)
        {
            try
            {
                // NowPrint stays visible for the whole run. Because the loop runs on the UI
                // thread, it is shown until SetData returns.
                NowPrint.Visible = true;
                SetData(true);
            }
            catch
            {
                // SetData catches errors inside its own try. This catch handles what escapes it,
                // such as exceptions from ValidateAndPromptHinagata or from the early checks.
                MessageBox.Show("エラーが発生しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The finally hides the indicator on every path, including SetData's early returns
                // that do not hide it themselves.
                NowPrint.Visible = false;
            }
        }

        /// <summary>
        /// Same flow as BtnExecute_Click, but it passes false, so SetExcel runs in its non-print
        /// mode.
        /// </summary>
        private void BtnPreview_Click(object sender, EventArgs e)
        {
            try
            {
                NowPrint.Visible = true;
                SetData(false);
            }
            catch
            {
                MessageBox.Show("エラーが発生しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                NowPrint.Visible = false;
            }

        }
        #endregion
        /// <summary>
        /// blnPrint is passed to SetExcel unchanged: BtnExecute passes true and BtnPreview false.
        /// RdAllRace, RdDisplayed or RdSelected decides which rows are used, and each row gets one
        /// SetExcel call.
        /// </summary>
        private void SetData(bool blnPrint)
        {
            // 雛形のチェック
            if (!ValidateAndPromptHinagata())
            {
                // The caller's finally also hides NowPrint, so this only hides it a little
                // earlier.
                NowPrint.Visible = false;
                return;
            }

            // プレビューモードで保存先が空の場合は終了
            if (!RdPrint.Checked && string.IsNullOrEmpty(LblSaveTo.Text))
            {
                // When not printing directly, output needs a target folder, so nothing is
                // processed without one.
                MessageBox.Show("保存先フォルダを選択してください。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Exceptions from SetExcel are reported here with their message and do not reach the
            // button handler.
            try
            {
                // The all-programs option steps the program selector through every item and reads
                // the grid after each step. This relies on the selection change rebinding
                // DgvResults to that program's rows.
                if (RdAllRace.Checked)
                {
                    // The current position is saved so the user's program can be reselected
                    // afterwards. If SetExcel throws inside the loop, control jumps to the catch
                    // and the selector stays on the program being processed.
                    int selectedIndex = SelectProgram.SelectedIndex;
                    for (int i = 0; i < SelectProgram.Items.Count; i++)
                    {
                        SelectProgram.SelectedIndex = i;
                        // A program with no qualifying rows, or a grid with no bound table, is
                        // skipped and produces no SetExcel call.
                        DataTable dt = (DataTable)DgvResults.DataSource;
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            foreach (DataRow row in dt.Rows)
                            {
                                SetExcel(row, blnPrint);
                            }
                        }
                    }
                    // Restoring the index reruns the selection-change handling, so the grid shows
                    // the original program again.
                    SelectProgram.SelectedIndex = selectedIndex;
                }
                else if (RdDisplayed.Checked)
                {
                    // 現在選択中のプログラムのみ処理
                    DataTable dt = (DataTable)DgvResults.DataSource;
                    // Only the rows currently bound are used, which means just the top rows up to
                    // NudNumberOfList for the selected program.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            SetExcel(row, blnPrint);
                        }
                    }
                }
                else if (RdSelected.Checked)
                {
                    // SelectedRows holds only fully selected rows. When none are selected, the
                    // current row is used instead of failing.
                    if (DgvResults.SelectedRows.Count > 0)
                    {
                        foreach (DataGridViewRow row in DgvResults.SelectedRows)
                        {
                            // Rows not backed by a DataRowView are skipped without notice.
                            if (row.DataBoundItem is DataRowView drv)
                            {
                                DataRow dataRow = drv.Row;
                                SetExcel(dataRow, blnPrint);
                            }
                        }
                    }
                    else
                    {
                        // 選択行が無い場合は現在の行を処理
                        if (DgvResults.CurrentRow != null)
                        {
                            // The current row is used only when it is bound to a DataRowView;
                            // otherwise nothing is output and no warning is shown.
                            if (DgvResults.CurrentRow.DataBoundItem is DataRowView drv)
                            {
                                DataRow dataRow = drv.Row;
                                SetExcel(dataRow, blnPrint);
                            }
                        }
                        else
                        {
                            // This warning appears only when neither a selected row nor a current
                            // row exists. The completion message below is skipped in that case.
                            MessageBox.Show("処理する行が選択されていません。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }
                }

                // A completion message is shown only when output goes to files. With no grid rows
                // it still appears even though nothing was written.
                if (!RdPrint.Checked)
                {
                    MessageBox.Show("賞状の作成が完了しました。", "完了", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, and rows already passed to SetExcel before
                // the error are not rolled back.
                MessageBox.Show($"処理中にエラーが発生しました。\n{ex.Message}", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
