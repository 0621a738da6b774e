/*
 * Holds one meet's settings row as read-only typed properties, filled by SetData from a DataRow of
 * the meet table. Every column except 大会番号 maps to a string, short? or bool?, so a DBNull cell
 * becomes null rather than an error. The setters are private, so SetData is the only way to
 * populate an instance. The computed properties at the bottom derive text from whatever SetData
 * last stored: the date range, the day count, the venue fallback, and the pool and touch-pad
 * wording. Before SetData runs, those properties fall to their default branches, such as 0 days,
 * 短水路, 屋外 and 片側.
 */
using System;
using System.Data;

namespace ResultSupport
{
    /// <summary>
    /// 大会設定を格納するクラス
    /// </summary>
    public class MeetSettings
    {
        /// <summary>
        /// 大会番号を取得する
        /// </summary>
        public short 大会番号 { get; private set; }

        /// <summary>
        /// 大会名１を取得する
        /// </summary>
        public string 大会名１ { get; private set; }

        /// <summary>
        /// 大会名２を取得する
        /// </summary>
        public string 大会名２ { get; private set; }

        /// <summary>
        /// 大会名１英字を取得する
        /// </summary>
        public string 大会名１英字 { get; private set; }

        /// <summary>
        /// 大会名２英字を取得する
        /// </summary>
        public string 大会名２英字 { get; private set; }

        /// <summary>
        /// 開催地を取得する
        /// </summary>
        public string 開催地 { get; private set; }

        /// <summary>
        /// 開催地英字を取得する
        /// </summary>
        public string 開催地英字 { get; private set; }

        /// <summary>
        /// 会場を取得する
        /// </summary>
        public string 会場 { get; private set; }

        /// <summary>
        /// 会場英字を取得する
        /// </summary>
        public string 会場英字 { get; private set; }

        /// <summary>
        /// 始期間を取得する
        /// </summary>
        public string 始期間 { get; private set; }

        /// <summary>
        /// 終期間を取得する
        /// </summary>
        public string 終期間 { get; private set; }

        /// <summary>
        /// 備考を取得する
        /// </summary>
        public string 備考 { get; private set; }

        /// <summary>
        /// プールを取得する
        /// </summary>
        public short? プール { get; private set; }

        /// <summary>
        /// タッチ板を取得する
        /// </summary>
        public short? タッチ板 { get; private set; }

        /// <summary>
        /// 使用水路予選を取得する
        /// </summary>
        public short? 使用水路予選 { get; private set; }

        /// <summary>
        /// 使用水路準決勝を取得する
        /// </summary>
        public short? 使用水路準決勝 { get; private set; }
    
        /// <summary>
        /// 使用水路タイム決勝を取得する
        /// </summary>
        public short? 使用水路タイム決勝 { get; private set; }
        
        /// <summary>
        /// 使用水路決勝を取得する
        /// </summary>
        public short? 使用水路決勝 { get; private set; }

        /// <summary>
        /// 組内最少人数を取得する
        /// </summary>
        public short? 組内最少人数 { get; private set; }

        /// <summary>
        /// 選手使用所属を取得
        /// </summary>
        public short? 選手使用所属 { get; private set; }

        /// <summary>
        /// 選手エントリーチェックを取得する
        /// </summary>
        public short? 選手エントリーチェック { get; private set; }

        /// <summary>
        /// 大会名印刷を取得する
        /// </summary>
        public bool? 大会名印刷 { get; private set; }

        /// <summary>
        /// 備考欄を取得する
        /// </summary>
        public bool? 備考欄 { get; private set; }

        /// <summary>
        /// プールコンディションを取得する
        /// </summary>
        public bool? プールコンディション { get; private set; }

        /// <summary>
        /// 新記録上段を取得する
        /// </summary>
        public short? 新記録上段 { get; private set; }

        /// <summary>
        /// 新記録中段を取得する
        /// </summary>
        public short? 新記録中段 { get; private set; }

        /// <summary>
        /// 新記録下段を取得する
        /// </summary>
        public short? 新記録下段 { get; private set; }

        /// <summary>
        /// 団体名を取得する
        /// </summary>
        public short? 団体名 { get; private set; }

        /// <summary>
        /// 学校を取得する
        /// </summary>
        public short? 学校 { get; private set; }

        /// <summary>
        /// ラップを取得する
        /// </summary>
        public short? ラップ { get; private set; }

        /// <summary>
        /// 印刷用競技番号を取得する
        /// </summary>
        public bool? 印刷用競技番号 { get; private set; }

        /// <summary>
        /// 新記録上段カナを取得する
        /// </summary>
        public string 新記録上段カナ { get; private set; }

        /// <summary>
        /// 新記録中段カナを取得する
        /// </summary>
        public string 新記録中段カナ { get; private set; }

        /// <summary>
        /// 新記録下段カナを取得する
        /// </summary>
        public string 新記録下段カナ { get; private set; }

        /// <summary>
        /// 即時公認を取得する
        /// </summary>
        public bool? 即時公認 { get; private set; }

        /// <summary>
        /// 班組方法を取得する
        /// </summary>
        public short? 班組方法 { get; private set; }

        /// <summary>
        /// 班組優先順を取得する
        /// </summary>
        public short? 班組優先順 { get; private set; }

        /// <summary>
        /// 班組組内優先を取得する
        /// </summary>
        public short? 班組組内優先 { get; private set; }

        /// <summary>
        /// 班組開始組を取得する
        /// </summary>
        public short? 班組開始組 { get; private set; }

        /// <summary>
        /// 班組平均化を取得する
        /// </summary>
        public bool? 班組平均化 { get; private set; }

        /// <summary>
        /// 班組複数クラスを取得する
        /// </summary>
        public bool? 班組複数クラス { get; private set; }

        /// <summary>
        /// 班組複数クラス優先順を取得する
        /// </summary>
        public short? 班組複数クラス優先順 { get; private set; }

        /// <summary>
        /// スタートリスト印刷を取得する
        /// </summary>
        public bool? スタートリスト印刷 { get; private set; }

        /// <summary>
        /// 使用番号を取得する
        /// </summary>
        public short? 使用番号 { get; private set; }

        /// <summary>
        /// ポイント対象を取得する
        /// </summary>
        public short? ポイント対象 { get; private set; }

        /// <summary>
        /// ポイント性別を取得する
        /// </summary>
        public short? ポイント性別 { get; private set; }

        /// <summary>
        /// ポイント競技を取得する
        /// </summary>
        public short? ポイント競技 { get; private set; }

        /// <summary>
        /// ポイント同順位を取得する
        /// </summary>
        public short? ポイント同順位 { get; private set; }

        /// <summary>
        /// ポイント有効桁数を取得する
        /// </summary>
        public short? ポイント有効桁数 { get; private set; }

        /// <summary>
        /// ポイントクラス混在を取得する
        /// </summary>
        public short? ポイントクラス混在 { get; private set; }

        /// <summary>
        /// ポイントリレーを取得する
        /// </summary>
        public bool? ポイントリレー { get; private set; }

        /// <summary>
        /// 資格級基準を取得する
        /// </summary>
        public short? 資格級基準 { get; private set; }

        /// <summary>
        /// 大会コードを取得する
        /// </summary>
        public string 大会コード { get; private set; }

        /// <summary>
        /// 年齢別標準記録判定を取得する
        /// </summary>
        public bool? 年齢別標準記録判定 { get; private set; }

        /// <summary>
        /// 標準記録判定単位を取得する
        /// </summary>
        public short? 標準記録判定単位 { get; private set; }

        /// <summary>
        /// ゼロコース使用を取得する
        /// </summary>
        public bool? ゼロコース使用 { get; private set; }

        /// <summary>
        /// FINAポイント使用を取得する
        /// </summary>
        public bool? FINAポイント使用 { get; private set; }

        /// <summary>
        /// 基準日を取得する
        /// </summary>
        public string 基準日 { get; private set; }

        /// <summary>
        /// 身障者モードを取得する
        /// </summary>
        public bool? 身障者モード { get; private set; }

        /// <summary>
        /// WJ対象新記録番号を取得する
        /// </summary>
        public short? WJ対象新記録番号 { get; private set; }

        /// <summary>
        /// WJ年齢基準日を取得する
        /// </summary>
        public string WJ年齢基準日 { get; private set; }

        /// <summary>
        /// WJ男子開始年齢を取得する
        /// </summary>
        public short? WJ男子開始年齢 { get; private set; }

        /// <summary>
        /// WJ男子終了年齢を取得する
        /// </summary>
        public short? WJ男子終了年齢 { get; private set; }

        /// <summary>
        /// WJ女子開始年齢を取得する
        /// </summary>
        public short? WJ女子開始年齢 { get; private set; }

        /// <summary>
        /// WJ女子終了年齢を取得する
        /// </summary>
        public short? WJ女子終了年齢 { get; private set; }

        /// <summary>
        /// 所属結合表示を取得する
        /// </summary>
        public bool? 所属結合表示 { get; private set; }

        /// <summary>
        /// 決勝補欠1を取得する
        /// </summary>
        public short? 決勝補欠1 { get; private set; }

        /// <summary>
        /// 決勝補欠2を取得する
        /// </summary>
        public short? 決勝補欠2 { get; private set; }

        /// <summary>
        /// ポイント優先順１を取得する
        /// </summary>
        public short? ポイント優先順１ { get; private set; }

        /// <summary>
        /// ポイント優先順２を取得する
        /// </summary>
        public short? ポイント優先順２ { get; private set; }
        
        /// <summary>
        /// ポイント優先順３を取得する
        /// </summary>
        public short? ポイント優先順３ { get; private set; }
        
        /// <summary>
        /// ポイント優先順４を取得する
        /// </summary>
        public short? ポイント優先順４ { get; private set; }
        
        /// <summary>
        /// ポイント優先順５を取得する
        /// </summary>
        public short? ポイント優先順５ { get; private set; }
        
        /// <summary>
        /// ポイント優先順６を取得する
        /// </summary>
        public short? ポイント優先順６ { get; private set; }

        /// <summary>
        /// ポイント優先順７を取得する
        /// </summary>
        public short? ポイント優先順７ { get; private set; }
        
        /// <summary>
        /// ポイント優先順８を取得する
        /// </summary>
        public short? ポイント優先順８ { get; private set; }

        /// <summary>
        /// ポイント優先順９を取得する
        /// </summary>
        public short? ポイント優先順９ { get; private set; }

        /// <summary>
        /// ポイント優先順１０を取得する
        /// </summary>
        public short? ポイント優先順１０ { get; private set; }
        
        /// <summary>
        /// ラップ差対象新記録を取得する
        /// </summary>
        public short? ラップ差対象新記録 { get; private set; }

        /// <summary>
        /// 泳力検定使用を取得する
        /// </summary>
        public bool? 泳力検定使用 { get; private set; }

        /// <summary>
        /// 特殊泳力級１を取得する
        /// </summary>
        public string 特殊泳力級１ { get; private set; }

        /// <summary>
        /// 特殊泳力級２を取得する
        /// </summary>
        public string 特殊泳力級２ { get; private set; }

        /// <summary>
        /// 特殊泳力級３を取得する
        /// </summary>
        public string 特殊泳力級３ { get; private set; }

        /// <summary>
        /// 大会の開催日を「始期間 ～ 終期間」の形式で返す
        /// </summary>
        public string 開催日 { get => 始期間 + " ～ " + 終期間; }

        /// <summary>
        /// 大会の開催期間（日数）を始期間と終期間から計算して返す
        /// </summary>
        public int 開催期間
        {
            // Both dates are stored as raw strings, so they are parsed on every read with
            // DateTime.TryParse under the current culture, and nothing is cached.
            get
            {
                // start and end are meaningful only when the matching TryParse returns true.
                // Because of the && short-circuit, 終期間 is never parsed when 始期間 fails.
                DateTime start;
                DateTime end;
                // Both parses must succeed; a null, empty or unparsable value in either field goes
                // to the zero branch. The count is inclusive: an end date two days after the start
                // gives 2 + 1 = 3, and the same date in both gives 0 + 1 = 1. TimeSpan.Days
                // truncates, so if the strings carry times, a 36-hour gap counts as 1 day and
                // yields 2. An end before the start gives zero or a negative count.
                if (DateTime.TryParse(始期間, out start) && DateTime.TryParse(終期間, out end))
                {
                    // startとendの差を計算したDaysに1を足す
                    return (end - start).Days + 1;
                }
                else
                {
                    // Zero is returned whenever either string fails to parse, and the same value
                    // also arises from an end date exactly one day before the start.
                    return 0;
                }
            }
        }
        /// <summary>
        /// 会場欄があれば会場を返し、無ければ開催地を返す
        /// </summary>
        public string 会場_開催地 
        { get => string.IsNullOrEmpty(会場) ? (開催地 ?? string.Empty) : 会場; }

        /// <summary>
        /// プールの値から水路長短を判定して返す
        /// </summary>
        public string 水路長短
        {
            // プール is a raw code that this property and 水路内外 split along two axes, so together they
            // read it as: 1 = 長水路 and 屋内, 2 = 長水路 and 屋外, 3 = 短水路 and 屋内, any other value = 短水路
            // and 屋外.
            get
            {
                // A null プール makes both lifted comparisons false, so a missing value reports 短水路
                // instead of throwing.
                if (プール == 1 || プール == 2) return "長水路";
                else return "短水路";
            }
        }
        /// <summary>
        /// プールの値から水路内外を判定して返す
        /// </summary>
        public string 水路内外
        {
            get
            {
                // Null handling is the same as in 水路長短: null, 2 and every value other than 1 or 3
                // report 屋外.
                if (プール == 1 || プール == 3) return "屋内";
                else return "屋外";
            }
        }

        /// <summary>
        /// タッチ板の値から片側か両方か判定して返す
        /// </summary>
        public string タッチ板両方
        {
            get
            {
                // Only the exact value 1 counts as 両方; null, 0 or any other code reports 片側.
                if (タッチ板 == 1) return "両方"; else return "片側";
            }
        }

        /// <summary>
        /// テーブルの値をクラスに格納する
        /// </summary>
        /// <param name="row">大会テーブルのDataRow</param>
        public void SetData(DataRow row)
        {
            // Field<short> throws InvalidCastException when 大会番号 is DBNull, because a non-nullable
            // short cannot hold null; for the string, short? and bool? columns below, DBNull
            // becomes null. Field<T> unboxes directly, so each column's stored type must match T
            // exactly (Int16 for short?), and a column name absent from the row's table throws
            // ArgumentException.
            大会番号 = row.Field<short>("大会番号");
            // The assignments run in column order with no try/catch, so a failure partway leaves
            // the earlier properties holding the new row's values and the later ones holding their
            // previous values.
            大会名１ = row.Field<string>("大会名１");
            大会名２ = row.Field<string>("大会名２");
            大会名１英字 = row.Field<string>("大会名１英字");
            大会名２英字 = row.Field<string>("大会名２英字");
            // 開催地 and 会場 may each be null. 会場_開催地 prefers 会場 when it is non-empty, otherwise falls
            // back to 開催地, and returns an empty string rather than null when both are missing.
            開催地 = row.Field<string>("開催地");
            開催地英字 = row.Field<string>("開催地英字");
            会場 = row.Field<string>("会場");
            会場英字 = row.Field<string>("会場英字");
            // Dates are kept as the table's strings rather than DateTime; 開催日 shows them verbatim,
            // and 開催期間 parses them on each read.
            始期間 = row.Field<string>("始期間");
            終期間 = row.Field<string>("終期間");
            備考 = row.Field<string>("備考");
            // This raw code is decoded by 水路長短 and 水路内外.
            プール = row.Field<short?>("プール");
            // This raw code is read by タッチ板両方, where only 1 means 両方.
            タッチ板 = row.Field<short?>("タッチ板");
            使用水路予選 = row.Field<short?>("使用水路予選");
            使用水路準決勝 = row.Field<short?>("使用水路準決勝");
            使用水路タイム決勝 = row.Field<short?>("使用水路タイム決勝");
            使用水路決勝 = row.Field<short?>("使用水路決勝");
            組内最少人数 = row.Field<short?>("組内最少人数");
            選手使用所属 = row.Field<short?>("選手使用所属");
            選手エントリーチェック = row.Field<short?>("選手エントリーチェック");
            // Flag columns are read as bool?, so DBNull stays distinct from false, and code
            // reading these flags has to decide how to treat null.
            大会名印刷 = row.Field<bool?>("大会名印刷");
            備考欄 = row.Field<bool?>("備考欄");
            プールコンディション = row.Field<bool?>("プールコンディション");
            新記録上段 = row.Field<short?>("新記録上段");
            新記録中段 = row.Field<short?>("新記録中段");
            新記録下段 = row.Field<short?>("新記録下段");
            団体名 = row.Field<short?>("団体名");
            学校 = row.Field<short?>("学校");
            ラップ = row.Field<short?>("ラップ");
            印刷用競技番号 = row.Field<bool?>("印刷用競技番号");
            // The three カナ columns are stored as plain strings next to the numeric 新記録 codes read
            // above; nothing here links a code to its text.
            新記録上段カナ = row.Field<string>("新記録上段カナ");
            新記録中段カナ = row.Field<string>("新記録中段カナ");
            新記録下段カナ = row.Field<string>("新記録下段カナ");
            即時公認 = row.Field<bool?>("即時公認");
            班組方法 = row.Field<short?>("班組方法");
            班組優先順 = row.Field<short?>("班組優先順");
            班組組内優先 = row.Field<short?>("班組組内優先");
            班組開始組 = row.Field<short?>("班組開始組");
            班組平均化 = row.Field<bool?>("班組平均化");
            班組複数クラス = row.Field<bool?>("班組複数クラス");
            班組複数クラス優先順 = row.Field<short?>("班組複数クラス優先順");
            スタートリスト印刷 = row.Field<bool?>("スタートリスト印刷");
            使用番号 = row.Field<short?>("使用番号");
            ポイント対象 = row.Field<short?>("ポイント対象");
            ポイント性別 = row.Field<short?>("ポイント性別");
            ポイント競技 = row.Field<short?>("ポイント競技");
            ポイント同順位 = row.Field<short?>("ポイント同順位");
            ポイント有効桁数 = row.Field<short?>("ポイント有効桁数");
            ポイントクラス混在 = row.Field<short?>("ポイントクラス混在");
            ポイントリレー = row.Field<bool?>("ポイントリレー");
            資格級基準 = row.Field<short?>("資格級基準");
            // 大会コード is a string column, separate from the numeric 大会番号 read first.
            大会コード = row.Field<string>("大会コード");
            年齢別標準記録判定 = row.Field<bool?>("年齢別標準記録判定");
            標準記録判定単位 = row.Field<short?>("標準記録判定単位");
            ゼロコース使用 = row.Field<bool?>("ゼロコース使用");
            FINAポイント使用 = row.Field<bool?>("FINAポイント使用");
            // 基準日 and WJ年齢基準日 are stored as unparsed strings, and nothing in this class converts
            // them.
            基準日 = row.Field<string>("基準日");
            身障者モード = row.Field<bool?>("身障者モード");
            WJ対象新記録番号 = row.Field<short?>("WJ対象新記録番号");
            WJ年齢基準日 = row.Field<string>("WJ年齢基準日");
            WJ男子開始年齢 = row.Field<short?>("WJ男子開始年齢");
            WJ男子終了年齢 = row.Field<short?>("WJ男子終了年齢");
            WJ女子開始年齢 = row.Field<short?>("WJ女子開始年齢");
            WJ女子終了年齢 = row.Field<short?>("WJ女子終了年齢");
            所属結合表示 = row.Field<bool?>("所属結合表示");
            決勝補欠1 = row.Field<short?>("決勝補欠1");
            決勝補欠2 = row.Field<short?>("決勝補欠2");
            ポイント優先順１ = row.Field<short?>("ポイント優先順１");
            ポイント優先順２ = row.Field<short?>("ポイント優先順２");
            ポイント優先順３ = row.Field<short?>("ポイント優先順３");
            ポイント優先順４ = row.Field<short?>("ポイント優先順４");
            ポイント優先順５ = row.Field<short?>("ポイント優先順５");
            ポイント優先順６ = row.Field<short?>("ポイント優先順６");
            ポイント優先順７ = row.Field<short?>("ポイント優先順７");
            ポイント優先順８ = row.Field<short?>("ポイント優先順８");
            ポイント優先順９ = row.Field<short?>("ポイント優先順９");
            ポイント優先順１０ = row.Field<short?>("ポイント優先順１０");
            // This is the last column read unconditionally, so every column up to here must exist
            // in any table passed in.
            ラップ差対象新記録 = row.Field<short?>("ラップ差対象新記録");
            // The four columns below are read only when RSS_Settings.Version is at least 6.1, so
            // with a lower version the row's table need not contain them. These properties are not
            // reset when the check fails: a fresh instance keeps null, while an instance reused
            // for another row keeps whatever the previous SetData stored.
            if (RSS_Settings.Version >= 6.1)
            {
                泳力検定使用 = row.Field<bool?>("泳力検定使用");
                特殊泳力級１ = row.Field<string>("特殊泳力級１");
                特殊泳力級２ = row.Field<string>("特殊泳力級２");
                特殊泳力級３ = row.Field<string>("特殊泳力級３");
            }
        }
    }

}
