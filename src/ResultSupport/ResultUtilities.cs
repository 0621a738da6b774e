/*
 * Holds code-to-label tables and reads meet data through DbHelper. GetPointTable does most of the
 * work. It loads the meet's point-scoring programs, point settings, clubs, athletes and relay
 * teams. It then ranks every valid result per race and class in one SQL query and credits each
 * result to a club. Finally it returns the clubs ordered by total. As a side effect it replaces
 * the shared UsagePoints array.
 */
using System.Data;

namespace ResultSupport
{
    /// <summary>
    /// リザルトシステムのコード表と、大会データを取得する共通処理
    /// </summary>
    public static class ResultUtilities
    {
        /// <summary>
        /// コード表。どれもコードを添字にし、0 は空欄
        /// </summary>
        public static readonly string[] Sex = { "", "男子", "女子", "混合" };
        public static readonly string[] Syumoku = { "", "自由形", "背泳ぎ", "平泳ぎ", "バタフライ", "個人メドレー", "リレー", "メドレーリレー" };
        public static readonly string[] Kyori = { "", "25m", "50m", "100m", "200m", "400m", "800m", "1500m" };
        /// <summary>
        /// Relay codes share their numbering with Kyori: code 3 gives "4×25m", whose total matches
        /// Kyori[3], "100m"; codes 1 and 2 have no relay label.
        /// </summary>
        public static readonly string[] KyoriR = { "", "", "", "4×25m", "4×50m", "4×100m", "4×200m" };
        public static readonly string[] Race = { "", "予選", "準決勝", "決勝", "スイムオフ", "タイム決勝", "B決勝" };
        public static readonly string[] Gakusy = { "", "小学", "中学", "高校", "大学", "一般" };

        /// <summary>
        /// リレー1チームの泳者数
        /// </summary>
        public static int RelayCount { get; } = 4;

        /// <summary>
        /// ポイント設定番号を添字にした得点表。表の無い番号は null
        /// </summary>
        public static UsagePoint[] UsagePoints { get; private set; } = new UsagePoint[1];

        /// <summary>
        /// Runs with no parameters, so the SQL must not contain any @ placeholders.
        /// </summary>
        public static DataTable GetTableFromSQL(string sql)
        {
            return DbHelper.GetTable(sql, new Dictionary<string, object>());
        }

        /// <summary>
        /// RSS_Settings.MeetNo の大会設定を読み込む。大会が無ければ meet をそのまま返す
        /// </summary>
        public static MeetSettings SetMeetData(MeetSettings meet)
        {
            // No meet selected means no query runs and meet comes back untouched.
            if (RSS_Settings.MeetNo == null) return meet;
            DataTable table = GetMeetTable("SELECT * FROM 大会設定 WHERE 大会番号 = @meetNo");
            // Only the first matching row is applied; with no row, meet keeps its current values.
            if (table.Rows.Count > 0) meet.SetData(table.Rows[0]);
            return meet;
        }

        /// <summary>
        /// 記録テーブルに泳力級があれば 6.1、無ければ 6.0 を RSS_Settings.Version に設定する
        /// </summary>
        public static void ChechVersion()
        {
            // WHERE 1 = 0 returns no rows but does return the column schema, so this tests only
            // whether the 泳力級 column exists.
            DataTable table = GetTableFromSQL("SELECT * FROM 記録 WHERE 1 = 0");
            RSS_Settings.Version = table.Columns.Contains("泳力級") ? 6.1 : 6.0;
        }

        /// <summary>
        /// ポイント計算する競技の順位から所属ごとの得点を集計する。sexCode と classNo の 0 は絞り込み無し
        /// </summary>
        /// <returns>順位, 所属名称, 所属名正式, 得点 の表（得点の高い順、同点は同順位）</returns>
        public static DataTable GetPointTable(int sexCode, int classNo)
        {
            var programs = new Dictionary<short, Programs>();
            // The LEFT JOIN keeps programs that have no matching class. A repeated 競技番号 replaces
            // the earlier entry.
            foreach (DataRow row in GetMeetTable("SELECT * FROM プログラム LEFT JOIN クラス ON クラス.クラス番号 = プログラム.クラス番号 AND クラス.大会番号 = プログラム.大会番号 WHERE プログラム.大会番号 = @meetNo").Rows)
            {
                var program = new Programs();
                program.SetData(row);
                // The comparison with true treats a null flag as not scoring.
                if (program.ポイント計算 == true) programs[program.競技番号] = program;
            }

            var usagePoints = GetMeetTable("SELECT * FROM ポイント設定 WHERE 大会番号 = @meetNo").Rows.Cast<DataRow>().Select(row => new UsagePoint(row)).ToList();
            // Sizes the array to cover every referenced number. For example, settings 1 and 3 plus
            // a program using 5 give a maximum of 5 and a size of 6; unused slots stay null. With
            // no settings and no programs, the size is 1.
            int size = usagePoints.Select(u => (int)u.ポイント設定番号).Concat(programs.Values.Select(p => (int)(p.ポイント設定番号 ?? 0))).DefaultIfEmpty(0).Max() + 1;
            UsagePoints = new UsagePoint[size];
            foreach (var usagePoint in usagePoints) UsagePoints[usagePoint.ポイント設定番号] = usagePoint;

            // ToDictionary throws if two clubs in the meet share a 所属番号.
            var clubs = GetMeetTable("SELECT * FROM 所属 WHERE 大会番号 = @meetNo").Rows.Cast<DataRow>().ToDictionary(row => Convert.ToInt32(row["所属番号"]));
            var athletes = GetMeetTable("SELECT * FROM 選手 WHERE 大会番号 = @meetNo").Rows.Cast<DataRow>().Select(row => new Athlete(row)).ToDictionary(a => (int)a.選手番号);
            // A team with no club maps to null, so its results are skipped later.
            var teams = GetMeetTable("SELECT チーム番号, 所属番号 FROM リレーチーム WHERE 大会番号 = @meetNo").Rows.Cast<DataRow>()
                .ToDictionary(row => Convert.ToInt32(row["チーム番号"]), row => row["所属番号"] is DBNull ? (int?)null : Convert.ToInt32(row["所属番号"]));

            // Keyed by club number. Because OrderByDescending is a stable sort, clubs with equal
            // points keep ascending club-number order.
            var tally = new SortedDictionary<int, PointData>();
            // Every race of the meet is ranked in one query, within each 新記録判定クラス.
            DataTable results = GetMeetTable("SELECT RANK() OVER(PARTITION BY 競技番号, 新記録判定クラス ORDER BY ゴール) AS Rank, * FROM 記録 WHERE 大会番号 = @meetNo AND 事由入力ステータス = 0 AND オープン = 0 AND ゴール <> ''");
            foreach (DataRow row in results.Rows)
            {
                var race = new RaceData(row);
                // Results of programs that are not scoring are dropped here.
                if (!programs.TryGetValue(race.競技番号, out Programs program)) continue;
                int entryNo = race.選手番号 ?? 0;
                // For relays, 選手番号 holds the team number, looked up in teams; for individuals, the
                // athlete's first club is used. A missing number becomes 0.
                int? clubNo = program.IsRelay
                    ? (teams.TryGetValue(entryNo, out int? teamClub) ? teamClub : null)
                    : (athletes.TryGetValue(entryNo, out Athlete athlete) ? athlete.所属番号１ : null);
                // Results that cannot be tied to a known club score nothing.
                if (clubNo == null || !clubs.TryGetValue(clubNo.Value, out DataRow club)) continue;
                if (!tally.TryGetValue(clubNo.Value, out PointData pointData))
                {
                    pointData = new PointData(club["登録団体"] as string, club["所属名"] as string, club["所属名正式"] as string);
                    tally[clubNo.Value] = pointData;
                }
                pointData.AddRaceDetail(program.性別コード ?? 0, program.種目コード ?? 0, Convert.ToInt16(row["Rank"]), race.新記録判定クラス ?? 0, program.ポイント設定番号 ?? 0);
            }

            var table = new DataTable();
            table.Columns.Add("順位", typeof(int));
            table.Columns.Add("所属名称", typeof(string));
            table.Columns.Add("所属名正式", typeof(string));
            table.Columns.Add("得点", typeof(int));
            // GetPoint applies the sex and class filters to each club's recorded races.
            var scores = tally.Values.Select(pointData => (pointData, point: pointData.GetPoint(sexCode, classNo))).OrderByDescending(s => s.point).ToList();
            for (int i = 0; i < scores.Count; i++)
            {
                // A tie copies the previous row's rank. For example, points 30, 30, 20 give ranks
                // 1, 1, 3.
                int rank = i > 0 && scores[i].point == scores[i - 1].point ? (int)table.Rows[i - 1]["順位"] : i + 1;
                table.Rows.Add(rank, scores[i].pointData.所属名, scores[i].pointData.所属名正式, scores[i].point);
            }
            return table;
        }

        private static DataTable GetMeetTable(string sql)
        {
            // A null MeetNo is sent as DBNull, and 大会番号 = NULL matches no rows.
            return DbHelper.GetTable(sql, new Dictionary<string, object> { { "@meetNo", RSS_Settings.MeetNo } });
        }
    }
}
