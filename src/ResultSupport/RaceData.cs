/*
 * Copies one race result row, keyed by 大会番号, 競技番号, 組 and 水路, into a RaceData whose properties only
 * its constructor sets. Each column is read by name through DataRowExtensions.Field, so the
 * property type decides DBNull handling. The four key shorts need a value, while nullable shorts
 * and strings take null. 泳力級 is read only when RSS_Settings.Version is at least 6.1, so rows from
 * tables without that column can still be loaded.
 */
using System.Data;

namespace ResultSupport {
    public class RaceData {
        /// <summary>
        /// Every column named here, apart from 泳力級, must exist in the row's table, or Field throws
        /// ArgumentException. A short column holding a different integer type throws
        /// InvalidCastException, because Field unboxes directly.
        /// </summary>
        public RaceData(DataRow row) {
            // The four key columns are non-nullable shorts, so DBNull in any of them makes
            // construction throw.
            大会番号 = row.Field<short>("大会番号");
            競技番号 = row.Field<short>("競技番号");
            組 = row.Field<short>("組");
            水路 = row.Field<short>("水路");
            事由入力ステータス = row.Field<short?>("事由入力ステータス");
            // Times and marks are kept as the strings stored in the table, with no parsing or
            // format checks, and DBNull becomes null.
            ゴール = row.Field<string>("ゴール");
            中間記録 = row.Field<string>("中間記録");
            // 選手番号 and the four 泳者 columns are nullable and read independently, so a row can hold
            // any mix of null and set values.
            選手番号 = row.Field<short?>("選手番号");
            第１泳者 = row.Field<short?>("第１泳者");
            第２泳者 = row.Field<short?>("第２泳者");
            第３泳者 = row.Field<short?>("第３泳者");
            第４泳者 = row.Field<short?>("第４泳者");
            新記録印刷マーク = row.Field<string>("新記録印刷マーク");
            新記録電光マーク = row.Field<string>("新記録電光マーク");
            棄権印刷マーク = row.Field<string>("棄権印刷マーク");
            棄権電光マーク = row.Field<string>("棄権電光マーク");
            中間新記録マーク = row.Field<string>("中間新記録マーク");
            エントリータイム = row.Field<string>("エントリータイム");
            予選タイム = row.Field<string>("予選タイム");
            失格泳者 = row.Field<short?>("失格泳者");
            引継タイム１ = row.Field<string>("引継タイム１");
            引継タイム２ = row.Field<string>("引継タイム２");
            引継タイム３ = row.Field<string>("引継タイム３");
            新記録判定クラス = row.Field<short?>("新記録判定クラス");
            標準記録判定クラス = row.Field<short?>("標準記録判定クラス");
            予備 = row.Field<string>("予備");
            リアクション = row.Field<string>("リアクション");
            引継ぎ１ = row.Field<string>("引継ぎ１");
            引継ぎ２ = row.Field<string>("引継ぎ２");
            引継ぎ３ = row.Field<string>("引継ぎ３");
            ラップカウント = row.Field<short?>("ラップカウント");
            資格級 = row.Field<string>("資格級");
            事由表示 = row.Field<short?>("事由表示");
            事由予備 = row.Field<string>("事由予備");
            // The five 標準 and five 中間標準 columns are copied as separate strings, and nothing here
            // relates them to each other.
            標準１ = row.Field<string>("標準１");
            標準２ = row.Field<string>("標準２");
            標準３ = row.Field<string>("標準３");
            標準４ = row.Field<string>("標準４");
            標準５ = row.Field<string>("標準５");
            中間標準１ = row.Field<string>("中間標準１");
            中間標準２ = row.Field<string>("中間標準２");
            中間標準３ = row.Field<string>("中間標準３");
            中間標準４ = row.Field<string>("中間標準４");
            中間標準５ = row.Field<string>("中間標準５");
            オープン = row.Field<short?>("オープン");
            FINAポイント = row.Field<string>("FINAポイント");
            中間新記録電光マーク = row.Field<string>("中間新記録電光マーク");
            第一泳者新記録判定クラス = row.Field<short?>("第一泳者新記録判定クラス");
            第一泳者標準記録判定クラス = row.Field<short?>("第一泳者標準記録判定クラス");
            // When Version is below 6.1, for example 6.0, the column is not read and 泳力級 stays
            // null. At 6.1 or above, a table lacking the column makes Field throw.
            if (RSS_Settings.Version >= 6.1) {
                泳力級 = row.Field<string>("泳力級");
            }
        }

        /// <summary>
        /// Because the setters are private, values change only inside this class, and the
        /// constructor is the only place in it that assigns them.
        /// </summary>
        public short 大会番号 { get; private set; }
        public short 競技番号 { get; private set; }
        public short 組 { get; private set; }
        public short 水路 { get; private set; }
        public short? 事由入力ステータス { get; private set; }
        public string ゴール { get; private set; }
        public string 中間記録 { get; private set; }
        public short? 選手番号 { get; private set; }
        public short? 第１泳者 { get; private set; }
        public short? 第２泳者 { get; private set; }
        public short? 第３泳者 { get; private set; }
        public short? 第４泳者 { get; private set; }
        public string 新記録印刷マーク { get; private set; }
        public string 新記録電光マーク { get; private set; }
        public string 棄権印刷マーク { get; private set; }
        public string 棄権電光マーク { get; private set; }
        public string 中間新記録マーク { get; private set; }
        public string エントリータイム { get; private set; }
        public string 予選タイム { get; private set; }
        public short? 失格泳者 { get; private set; }
        public string 引継タイム１ { get; private set; }
        public string 引継タイム２ { get; private set; }
        public string 引継タイム３ { get; private set; }
        public short? 新記録判定クラス { get; private set; }
        public short? 標準記録判定クラス { get; private set; }
        public string 予備 { get; private set; }
        public string リアクション { get; private set; }
        public string 引継ぎ１ { get; private set; }
        public string 引継ぎ２ { get; private set; }
        public string 引継ぎ３ { get; private set; }
        public short? ラップカウント { get; private set; }
        public string 資格級 { get; private set; }
        public short? 事由表示 { get; private set; }
        public string 事由予備 { get; private set; }
        public string 標準１ { get; private set; }
        public string 標準２ { get; private set; }
        public string 標準３ { get; private set; }
        public string 標準４ { get; private set; }
        public string 標準５ { get; private set; }
        public string 中間標準１ { get; private set; }
        public string 中間標準２ { get; private set; }
        public string 中間標準３ { get; private set; }
        public string 中間標準４ { get; private set; }
        public string 中間標準５ { get; private set; }
        public short? オープン { get; private set; }
        public string FINAポイント { get; private set; }
        public string 中間新記録電光マーク { get; private set; }
        public short? 第一泳者新記録判定クラス { get; private set; }
        public short? 第一泳者標準記録判定クラス { get; private set; }
        // v6.1.0
        public string 泳力級 { get; private set;}
    }
}
