/*
 * Holds one row of the program table as read-only properties filled by SetData, plus a writable 組
 * that the caller sets separately. Code columns are turned into display text by indexing lookup
 * tables in ResultUtilities (Syumoku, Kyori or KyoriR, Sex, Race), and each lookup returns an
 * empty string when its code is null. FullNameLong joins those texts into one title, and IsFinal
 * and IsRelay classify the row straight from the raw codes.
 */
using System;
using System.Data;

namespace ResultSupport
{
    /// <summary>
    /// プログラムを格納するクラス
    /// </summary>
    public class Programs
    {
        /// <summary>
        /// 大会番号を取得する
        /// </summary>
        public short 大会番号 { get; private set; }

        /// <summary>
        /// 競技番号を取得する
        /// </summary>
        public short 競技番号 { get; private set; }

        /// <summary>
        /// 表示用競技番号を取得する
        /// </summary>
        public short? 表示用競技番号 { get; private set; }

        /// <summary>
        /// 組数を取得する
        /// </summary>
        public short? 組数 { get; private set; }

        /// <summary>
        /// 種目コードを取得する
        /// </summary>
        public short? 種目コード { get; private set; }

        /// <summary>
        /// 距離コードを取得する
        /// </summary>
        public short? 距離コード { get; private set; }

        /// <summary>
        /// クラス番号を取得する
        /// </summary>
        public short? クラス番号 { get; private set; }

        /// <summary>
        /// 性別コードを取得する
        /// </summary>
        public short? 性別コード { get; private set; }

        /// <summary>
        /// 予決コードを取得する
        /// </summary>
        public short? 予決コード { get; private set; }

        /// <summary>
        /// 日付を取得する
        /// </summary>
        public string 日付 { get; private set; }

        /// <summary>
        /// 時間を取得する
        /// </summary>
        public string 時間 { get; private set; }

        /// <summary>
        /// ポイント設定番号を取得する
        /// </summary>
        public short? ポイント設定番号 { get; private set; }

        /// <summary>
        /// 予選競技番号を取得する
        /// </summary>
        public short? 予選競技番号 { get; private set; }

        /// <summary>
        /// ポイント計算を取得する
        /// </summary>
        public bool? ポイント計算 { get; private set; }

        /// <summary>
        /// 競技面を取得する
        /// </summary>
        public short? 競技面 { get; private set; }

        /// <summary>
        /// 午前午後を取得する
        /// </summary>
        public short? 午前午後 { get; private set; }

        /// <summary>
        /// 進行フラグを取得する
        /// </summary>
        public short? 進行フラグ { get; private set; }

        /// <summary>
        /// 備考を取得する
        /// </summary>
        public string 備考 { get; private set; }

        /// <summary>
        /// クラス名称を取得する
        /// </summary>
        public string クラス名称 { get; private set; }

        /// <summary>
        /// 組を取得する
        /// </summary>
        public short 組 { get; set; }

        /// <summary>
        /// フルネーム（長）を返す
        /// </summary>
        public string FullNameLong
        {
            get
            {
                // 組 comes from the public setter, not from SetData, so it stays 0 unless the
                // caller assigns it. The heat suffix is added only when there is more than one
                // heat and a heat is set: with 組数 3 and 組 2 the title ends in " 2組". A null 組数
                // makes the lifted comparison false.
                if (組数 > 1 && 組 != 0)
                {
                    // Null codes become empty strings through the lookup properties, and a null
                    // 表示用競技番号 concatenates as nothing, so the title shrinks to "No. " followed by
                    // whatever parts exist. The distance text is trimmed of surrounding whitespace
                    // before it is used.
                    return "No." + 表示用競技番号 + " " + 性別 + クラス名称 + " " + 距離.ToString().Trim() + " " + 種目 + " " + 予決 + " " + 組 + "組";
                }
                else
                {
                    return "No." + 表示用競技番号 + " " + 性別 + クラス名称 + " " + 距離.ToString().Trim() + " " + 種目 + " " + 予決;
                }
            }
        }

        /// <summary>
        /// 種目を取得する
        /// </summary>
        public string 種目
        { get => 種目コード != null ? ResultUtilities.Syumoku[Convert.ToInt16(種目コード)] : string.Empty; }

        /// <summary>
        /// 距離を取得する。ただしリレーはダブラーの場合100で返す
        /// </summary>
        public string 距離
        {
            get
            {
                if (距離コード != null)
                {
                    // Codes 6 and 7 are the same pair that IsRelay tests, so relay rows take their
                    // distance text from KyoriR and all others from Kyori, both indexed by the
                    // same 距離コード.
                    if (種目コード == 6 || 種目コード == 7)
                    {
                        return ResultUtilities.KyoriR[Convert.ToInt32(距離コード)];
                    }
                    else
                    {
                        return ResultUtilities.Kyori[Convert.ToInt32(距離コード)];
                    }
                }
                else
                {
                    // A null 距離コード returns an empty string without reading either table.
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 性別を取得する
        /// </summary>
        public string 性別
        { get => 性別コード != null ? ResultUtilities.Sex[Convert.ToInt32(性別コード)] : string.Empty; }

        /// <summary>
        /// 予決を取得する
        /// </summary>
        public string 予決
        { get => 予決コード != null ? ResultUtilities.Race[Convert.ToInt32(予決コード)] : string.Empty; }

        /// <summary>
        /// 決勝レースであるかどうか判定する
        /// </summary>
        public bool IsFinal
        {
            get
            {
                // Only 予決コード 3, 5 and 6 count as finals; null and every other code give false.
                return (予決コード == 6 || 予決コード == 3 || 予決コード == 5)
                    ? true
                    : false;
            }
        }

        /// <summary>
        /// リレー競技であるかどうか判定する
        /// </summary>
        public bool IsRelay
        {
            get
            {
                return (種目コード == 6 || 種目コード == 7)
                    ? true
                    : false;
            }
        }

        /// <summary>
        /// テーブルの値をクラスに格納する
        /// </summary>
        /// <param name="row">プログラムテーブルのDataRow</param>
        public void SetData(DataRow row)
        {
            // 大会番号 and 競技番号 are read as non-nullable short, so a DBNull in either throws
            // InvalidCastException; the remaining columns become null when empty.
            大会番号 = row.Field<short>("大会番号");
            競技番号 = row.Field<short>("競技番号");
            表示用競技番号 = row.Field<short?>("表示用競技番号");
            組数 = row.Field<short?>("組数");
            種目コード = row.Field<short?>("種目コード");
            距離コード = row.Field<short?>("距離コード");
            クラス番号 = row.Field<short?>("クラス番号");
            性別コード = row.Field<short?>("性別コード");
            予決コード = row.Field<short?>("予決コード");
            日付 = row.Field<string>("日付");
            時間 = row.Field<string>("時間");
            ポイント設定番号 = row.Field<short?>("ポイント設定番号");
            予選競技番号 = row.Field<short?>("予選競技番号");
            ポイント計算 = row.Field<bool?>("ポイント計算");
            競技面 = row.Field<short?>("競技面");
            午前午後 = row.Field<short?>("午前午後");
            進行フラグ = row.Field<short?>("進行フラグ");
            備考 = row.Field<string>("備考");
            // 組 is not assigned here, so an instance reused for another row keeps its previous 組
            // until the caller resets it.
            クラス名称 = row.Field<string>("クラス名称");
        }
    }

}
