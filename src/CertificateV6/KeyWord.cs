/*
 * Builds a fixed catalogue of bracketed placeholder keys, each paired with an Exp text and three
 * boolean flags: Kojin, Relay and Team. SetConst creates a new list on every call and adds 65
 * separate KeyWord objects in a fixed order. It sets no Row or Col, so both stay 0 until a caller
 * fills them.
 */
namespace CertificateV6
{
    using System.Collections.Generic;

    public class KeyWord
    {
        /// <summary>
        /// The three flags are independent, so a key may carry any combination; in SetConst every
        /// entry has at least one of them set.
        /// </summary>
        public bool Kojin { get; set; }
        public bool Relay { get; set; }
        public bool Team { get; set; }
        /// <summary>
        /// Key and Exp default to empty strings rather than null, so a KeyWord created with new and
        /// never filled still has non-null text.
        /// </summary>
        public string Key { get; set; } = "";
        public string Exp { get; set; } = "";

        /// <summary>
        /// Row and Col are never assigned in this class; they keep the int default of 0 until other
        /// code sets them.
        /// </summary>
        public int Row { get; set; }
        public int Col { get; set; }

        public static List<KeyWord> SetConst()
        {
            // Entries are added in a fixed order, so a given index into the returned list always
            // names the same key, and new entries added at the end leave existing indexes
            // unchanged.
            var rtn = new List<KeyWord>();

            // The first entry uses an object initializer while the rest assign properties one by
            // one; both produce the same kind of object.
            var obj = new KeyWord
            {
                Key = "【大会名】",
                Exp = "大会名",
                Kojin = true,
                Relay = true,
                Team = true
            };
            rtn.Add(obj);

            // Each entry starts with a fresh new KeyWord before its properties are set. Reusing
            // obj without it would leave every list slot pointing at one object that shows only
            // the last values.
            obj = new KeyWord();
            obj.Key = "【順位】";
            obj.Exp = "順位(　例　第１位、第２位、・・・)";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);
            // 【順位】, 【順位優勝】 and 【順位数字】 are three separate keys, all with every flag set. Each key
            // in the list ends with its own 】 and contains no inner 【, so no key occurs inside
            // another.
            obj = new KeyWord();
            obj.Key = "【順位優勝】";
            obj.Exp = "順位(　例　優　勝、第２位、・・・)";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);
            // Same flags as the two rank keys above; only the Key and Exp text differ.
            obj = new KeyWord();
            obj.Key = "【順位数字】";
            obj.Exp = "順位(　例　１，２，・・・)";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // 【種目】 is the first key with Kojin and Relay set but Team false.
            obj = new KeyWord();
            obj.Key = "【種目】";
            obj.Exp = "自由形、平泳ぎ、背泳ぎ、・・・";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // 【距離】 has the same flags as 【種目】: Kojin and Relay, not Team.
            obj = new KeyWord();
            obj.Key = "【距離】";
            obj.Exp = "50m，100m，200m、・・・";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // 【予決】 has Kojin and Relay set, not Team.
            obj = new KeyWord();
            obj.Key = "【予決】";
            obj.Exp = "予選、タイム決勝、決勝、・・・";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // 【クラス】 carries all three flags, like the meet name and the rank keys.
            obj = new KeyWord();
            obj.Key = "【クラス】";
            obj.Exp = "クラスの名称";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // 【性別】 also carries all three flags.
            obj = new KeyWord();
            obj.Key = "【性別】";
            obj.Exp = "男子　or　女子";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // The Exp describes a combined value, yet this is a key of its own; SetConst does not
            // derive it from the other entries. Its flags are Kojin and Relay only.
            obj = new KeyWord();
            obj.Key = "【競技タイトル】";
            obj.Exp = "クラス名＋性別＋距離＋種目名";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // From 【氏名】 through 【年齢】 every key has only Kojin set, with Relay and Team false.
            obj = new KeyWord();
            obj.Key = "【氏名】";
            obj.Exp = "競技者の氏名(個人競技のみ)";
            obj.Kojin = true;
            obj.Relay = false;
            obj.Team = false;
            rtn.Add(obj);

            // Kojin only, like the other keys in this run.
            obj = new KeyWord();
            obj.Key = "【新日水連コード】";
            obj.Exp = "新日水連コード(個人競技のみ－所有している場合のみ)";
            obj.Kojin = true;
            obj.Relay = false;
            obj.Team = false;
            rtn.Add(obj);

            // 【学校】 and 【学】 below are distinct keys with identical flags.
            obj = new KeyWord();
            obj.Key = "【学校】";
            obj.Exp = "登録されている学種(個人競技のみ　小学、中学、高校、大学など)";
            obj.Kojin = true;
            obj.Relay = false;
            obj.Team = false;
            rtn.Add(obj);

            // 【学】 cannot match inside 【学校】, because its closing 】 follows 学 directly.
            obj = new KeyWord();
            obj.Key = "【学】";
            obj.Exp = "登録されている学種「１文字」(個人競技のみ　小、中、高、大など)";
            obj.Kojin = true;
            obj.Relay = false;
            obj.Team = false;
            rtn.Add(obj);

            // 【学年】 has Kojin set and the other two flags false.
            obj = new KeyWord();
            obj.Key = "【学年】";
            obj.Exp = "登録されている学年(個人競技のみ　0は空白)";
            obj.Kojin = true;
            obj.Relay = false;
            obj.Team = false;
            rtn.Add(obj);

            // 【年齢】 is the last key in the Kojin-only run.
            obj = new KeyWord();
            obj.Key = "【年齢】";
            obj.Exp = "年齢　大会初日を基準日とする(個人競技のみ)";
            obj.Kojin = true;
            obj.Relay = false;
            obj.Team = false;
            rtn.Add(obj);

            // 【チーム名】 is the first key with only Relay set.
            obj = new KeyWord();
            obj.Key = "【チーム名】";
            obj.Exp = "リレーチームの名称(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // 【所属】 and 【正式所属名】 carry all three flags again.
            obj = new KeyWord();
            obj.Key = "【所属】";
            obj.Exp = "所属名称";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // This is a separate key from 【所属】 with the same flags.
            obj = new KeyWord();
            obj.Key = "【正式所属名】";
            obj.Exp = "正式な所属名";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // The time keys and the intermediate-record keys come in pairs: a plain form and a 分秒
            // form, each pair with the same flags (Kojin and Relay).
            obj = new KeyWord();
            obj.Key = "【タイム】";
            obj.Exp = "ゴールタイム";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // The 分秒 variant of 【タイム】 is a distinct key with the same flags.
            obj = new KeyWord();
            obj.Key = "【タイム分秒】";
            obj.Exp = "ゴールタイム (●分◆秒▲)";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // 【中間記録】 has the same flags as the time keys.
            obj = new KeyWord();
            obj.Key = "【中間記録】";
            obj.Exp = "リレーの第一泳者の記録または1500mにおける800mの記録";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // The 分秒 variant of 【中間記録】 is a distinct key with the same flags.
            obj = new KeyWord();
            obj.Key = "【中間記録分秒】";
            obj.Exp = "リレーの第一泳者の記録または1500mにおける800mの記録 (●分◆秒▲)";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // 【新記録】 and 【（新記録）】 differ only by the full-width parentheses inside the brackets, so
            // they are two distinct keys with the same flags.
            obj = new KeyWord();
            obj.Key = "【新記録】";
            obj.Exp = "新記録　ただし、もっとも上位のもの１つのみ";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // This is the parenthesised form of 【新記録】, with Kojin and Relay set.
            obj = new KeyWord();
            obj.Key = "【（新記録）】";
            obj.Exp = "新記録　ただし、もっとも上位のもの１つのみ（）で囲みます";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // The first-swimmer record keys repeat the plain and parenthesised pattern above, but
            // with only Relay set.
            obj = new KeyWord();
            obj.Key = "【新記録第一泳者】";
            obj.Exp = "第一泳者の新記録　ただし、もっとも上位のもの１つのみ";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // This is the parenthesised form of 【新記録第一泳者】, Relay only.
            obj = new KeyWord();
            obj.Key = "【（新記録第一泳者）】";
            obj.Exp = "第一泳者の新記録　ただし、もっとも上位のもの１つのみ（）で囲みます";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Each of the four swimmer positions is listed three times: with a kanji numeral, an
            // ASCII digit and a full-width digit. All three spellings share one Exp and the
            // Relay-only flags, and they stay in step only if they are edited together.
            obj = new KeyWord();
            obj.Key = "【第一泳者】";
            obj.Exp = "第一泳者の氏名(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // This is the ASCII-digit spelling of the first-swimmer key.
            obj = new KeyWord();
            obj.Key = "【第1泳者】";
            obj.Exp = "第一泳者の氏名(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // The full-width digit looks like the ASCII one above but is a different character, so
            // the two keys are distinct strings.
            obj = new KeyWord();
            obj.Key = "【第１泳者】";
            obj.Exp = "第一泳者の氏名(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // The second position starts with its kanji-numeral spelling, Relay only.
            obj = new KeyWord();
            obj.Key = "【第二泳者】";
            obj.Exp = "第二泳者の氏名(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // ASCII-digit spelling for the second position.
            obj = new KeyWord();
            obj.Key = "【第2泳者】";
            obj.Exp = "第二泳者の氏名(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Full-width-digit spelling for the second position.
            obj = new KeyWord();
            obj.Key = "【第２泳者】";
            obj.Exp = "第二泳者の氏名(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // The third position follows the same three-spelling pattern.
            obj = new KeyWord();
            obj.Key = "【第三泳者】";
            obj.Exp = "第三泳者の氏名(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // ASCII-digit spelling for the third position.
            obj = new KeyWord();
            obj.Key = "【第3泳者】";
            obj.Exp = "第三泳者の氏名(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Full-width-digit spelling for the third position.
            obj = new KeyWord();
            obj.Key = "【第３泳者】";
            obj.Exp = "第三泳者の氏名(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // The fourth position closes the plain swimmer-name keys with the same pattern.
            obj = new KeyWord();
            obj.Key = "【第四泳者】";
            obj.Exp = "第四泳者の氏名(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // ASCII-digit spelling for the fourth position.
            obj = new KeyWord();
            obj.Key = "【第4泳者】";
            obj.Exp = "第四泳者の氏名(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Full-width-digit spelling for the fourth position.
            obj = new KeyWord();
            obj.Key = "【第４泳者】";
            obj.Exp = "第四泳者の氏名(リレー競技のみ)";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // The date keys from 【日付西暦】 through 【日】 all carry all three flags.
            obj = new KeyWord();
            obj.Key = "【日付西暦】";
            obj.Exp = "レースの実施年月日(例　　２０ＸＸ年○○月□□日)";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // 【日付和暦】 has the same flags as 【日付西暦】; only Key and Exp differ.
            obj = new KeyWord();
            obj.Key = "【日付和暦】";
            obj.Exp = "レースの実施年月日(例　　令和△△年○○月□□日)";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // 【西暦年４桁】 and 【西暦年２桁】 are separate keys, and the digit in each key is full-width.
            obj = new KeyWord();
            obj.Key = "【西暦年４桁】";
            obj.Exp = "レースの実施年(例　　２０１１、２０１２・・・)";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // This key differs from the one above only in its full-width digit.
            obj = new KeyWord();
            obj.Key = "【西暦年２桁】";
            obj.Exp = "レースの実施年(例　　１１、１２、１３・・・)";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // 【和暦年】 carries all three flags, like the other date keys.
            obj = new KeyWord();
            obj.Key = "【和暦年】";
            obj.Exp = "レースの実施年(例　　２３、２４、２５・・・)";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // 【月】 is a single-character key; its closing 】 keeps it from matching inside any
            // longer key.
            obj = new KeyWord();
            obj.Key = "【月】";
            obj.Exp = "レースの実施月(例　　１，２，３，４，５，６，７，８，９，１０，１１，１２)";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // 【日】 is also a single-character key with all three flags.
            obj = new KeyWord();
            obj.Key = "【日】";
            obj.Exp = "レースの実施日(例　　１，２，３・・・２９，３０，３１)";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // 【会場】 and 【開催地】 are two keys, both with all flags set.
            obj = new KeyWord();
            obj.Key = "【会場】";
            obj.Exp = "競技が実施された会場の名称";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // 【開催地】 has the same flags as 【会場】.
            obj = new KeyWord();
            obj.Key = "【開催地】";
            obj.Exp = "競技が実施された開催地";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = true;
            rtn.Add(obj);

            // 【リアクション】 has Kojin and Relay set, not Team.
            obj = new KeyWord();
            obj.Key = "【リアクション】";
            obj.Exp = "リアクションタイム";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // 【資格級】 has the same flags as 【リアクション】.
            obj = new KeyWord();
            obj.Key = "【資格級】";
            obj.Exp = "資格級";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // 【得点】 is the only key with Team set and both other flags false.
            obj = new KeyWord();
            obj.Key = "【得点】";
            obj.Exp = "団体賞状のみ使用";
            obj.Kojin = false;
            obj.Relay = false;
            obj.Team = true;
            rtn.Add(obj);

            // 【正式氏名】 has only Kojin set, like 【氏名】, and is a separate key from it.
            obj = new KeyWord();
            obj.Key = "【正式氏名】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = true;
            obj.Relay = false;
            obj.Team = false;
            rtn.Add(obj);

            // 【国体】 has Kojin and Relay set, not Team.
            obj = new KeyWord();
            obj.Key = "【国体】";
            obj.Exp = "少年男子Ａ等国体向け表記";
            obj.Kojin = true;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // The formal swimmer-name keys follow the same three spellings as the plain ones, in
            // groups of four: kanji numerals first, then ASCII digits, then full-width digits. All
            // twelve share one Exp and are Relay only.
            obj = new KeyWord();
            obj.Key = "【第一泳者正式】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Second position, kanji-numeral group.
            obj = new KeyWord();
            obj.Key = "【第二泳者正式】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Third position, kanji-numeral group.
            obj = new KeyWord();
            obj.Key = "【第三泳者正式】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Fourth position, which ends the kanji-numeral group.
            obj = new KeyWord();
            obj.Key = "【第四泳者正式】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // The ASCII-digit group of formal swimmer keys starts here.
            obj = new KeyWord();
            obj.Key = "【第1泳者正式】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Second position, ASCII-digit group.
            obj = new KeyWord();
            obj.Key = "【第2泳者正式】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Third position, ASCII-digit group.
            obj = new KeyWord();
            obj.Key = "【第3泳者正式】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Fourth position, which ends the ASCII-digit group.
            obj = new KeyWord();
            obj.Key = "【第4泳者正式】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // The full-width-digit group starts here and runs to the end of the list.
            obj = new KeyWord();
            obj.Key = "【第１泳者正式】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Second position, full-width-digit group.
            obj = new KeyWord();
            obj.Key = "【第２泳者正式】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Third position, full-width-digit group.
            obj = new KeyWord();
            obj.Key = "【第３泳者正式】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Fourth position, full-width-digit group and the last entry added.
            obj = new KeyWord();
            obj.Key = "【第４泳者正式】";
            obj.Exp = "編集された氏名（異字体、旧字体など、）";
            obj.Kojin = false;
            obj.Relay = true;
            obj.Team = false;
            rtn.Add(obj);

            // Each call returns its own new list and objects, so changing an entry's Row or Col
            // affects no other call's result.
            return rtn;
        }
    }
}
