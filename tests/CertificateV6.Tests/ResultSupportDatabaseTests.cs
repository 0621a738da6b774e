using System.Collections.Generic;
using System.Data;
using System.Linq;
using ResultSupport;
using Xunit;

namespace CertificateV6.Tests
{
    [Collection("database")]
    public class ResultSupportDatabaseTests
    {
        private readonly StandInServer server;

        public ResultSupportDatabaseTests(StandInServer server)
        {
            this.server = server;
            server.Use();
        }

        private static string[] Rows(DataTable table) =>
            table.Rows.Cast<DataRow>().Select(r => $"{r["順位"]} {r["所属名称"]} {r["所属名正式"]} {r["得点"]}").ToArray();

        [Fact]
        public void SetMeetData_LoadsTheChosenMeetOrLeavesTheMeetEmpty()
        {
            // Loads the meet named by RSS_Settings.MeetNo.
            var meet = ResultUtilities.SetMeetData(new MeetSettings());
            Assert.Equal(1, meet.大会番号);
            Assert.Equal("第1回 みなと市民水泳競技大会", meet.大会名１);
            Assert.Equal("2026001", meet.大会コード);
            Assert.Equal(2, meet.開催期間);
            Assert.False(meet.泳力検定使用);

            RSS_Settings.MeetNo = 99;
            // An unknown or missing meet number gives an empty meet (大会番号 0) instead of throwing.
            Assert.Equal(0, ResultUtilities.SetMeetData(new MeetSettings()).大会番号);
            RSS_Settings.MeetNo = null;
            Assert.Equal(0, ResultUtilities.SetMeetData(new MeetSettings()).大会番号);
        }

        [Fact]
        public void ChechVersion_Gives61WithSwimLevelsAnd60Without()
        {
            Assert.Equal(6.1, RSS_Settings.Version);
            // A second server gets its own database, so dropping a column does not touch the
            // shared one.
            using (var older = new StandInServer())
            {
                DbHelper.ExecuteScalar("ALTER TABLE 記録 DROP COLUMN 泳力級", new Dictionary<string, object>());
                ResultUtilities.ChechVersion();
                Assert.Equal(6.0, RSS_Settings.Version);
                var row = ResultUtilities.GetTableFromSQL("SELECT * FROM 記録 WHERE 競技番号 = 1").Rows[0];
                // Without the 泳力級 column, RaceData leaves it null.
                Assert.Null(new RaceData(row).泳力級);
            }
            // The shared server is made current again for the tests that follow.
            server.Use();
        }

        [Fact]
        public void DbHelper_PassesParametersToQueriesAndUpdates()
        {
            var parameters = new Dictionary<string, object> { { "@meetNo", 1 }, { "@code", "13002" } };
            const string query = "SELECT 所属名カナ FROM 所属 WHERE 大会番号 = @meetNo AND 登録団体 = @code";
            Assert.Equal("サクラエスエス", DbHelper.GetTable(query, parameters).Rows[0][0]);
            try
            {
                DbHelper.ExecuteScalar("UPDATE 所属 SET 所属名カナ = @kana WHERE 登録団体 = @code AND 大会番号 = @meetNo",
                    new Dictionary<string, object>(parameters) { { "@kana", "サクラ'ス" } });
                Assert.Equal("サクラ'ス", DbHelper.GetTable(query, parameters).Rows[0][0]);
            }
            finally
            {
                DbHelper.ExecuteScalar("UPDATE 所属 SET 所属名カナ = @kana WHERE 登録団体 = @code AND 大会番号 = @meetNo",
                    new Dictionary<string, object>(parameters) { { "@kana", "サクラエスエス" } });
            }
        }

        [Fact]
        public void GetPointTable_SumsIndividualAndRelayPlacesBySexAndClass()
        {
            // Race 1 has a tie for 5th in class 1 (both earn 5th place points) and one class 2 swimmer.
            Assert.Equal(new[] { "1 さくらSS  67", "2 みなとSC みなとスイミングクラブ 37", "3 青葉クラブ  31" }, Rows(ResultUtilities.GetPointTable(0, 0)));
            // Men: みなとSC's 37 includes 9 for winning the relay.
            Assert.Equal(new[] { "1 さくらSS  39", "2 みなとSC みなとスイミングクラブ 37", "3 青葉クラブ  9" }, Rows(ResultUtilities.GetPointTable(1, 0)));
            // A club with no women's points is still listed, with 0, at the bottom.
            Assert.Equal(new[] { "1 さくらSS  28", "2 青葉クラブ  22", "3 みなとSC みなとスイミングクラブ 0" }, Rows(ResultUtilities.GetPointTable(2, 0)));
            Assert.Equal(new[] { "1 さくらSS  16", "2 青葉クラブ  9", "3 みなとSC みなとスイミングクラブ 6" }, Rows(ResultUtilities.GetPointTable(0, 2)));
        }

        [Fact]
        public void GetPointTable_GivesClubsWithEqualPointsTheSameRank()
        {
            var parameters = new Dictionary<string, object> { { "@meetNo", 1 }, { "@points", 0.0 } };
            const string update = "UPDATE ポイント設定 SET ２位ポイント = @points WHERE 大会番号 = @meetNo AND ポイント設定番号 = 1";
            // In class 2, さくらSS loses one 2nd place of 7 points: 16 − 7 = 9, tying 青葉クラブ.
            DbHelper.ExecuteScalar(update, parameters);
            try
            {
                // Tied clubs share rank 1, and the next club is 3rd, not 2nd.
                Assert.Equal(new[] { "1 さくらSS  9", "1 青葉クラブ  9", "3 みなとSC みなとスイミングクラブ 6" }, Rows(ResultUtilities.GetPointTable(0, 2)));
            }
            finally
            {
                // Sets 2nd-place points back to 7 for the tests that follow.
                parameters["@points"] = 7.0;
                DbHelper.ExecuteScalar(update, parameters);
            }
        }
    }
}
