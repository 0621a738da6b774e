/*
 * Copies one athlete row from a DataTable into an Athlete whose properties only its constructor
 * can set, so each instance is a fixed snapshot of that row. The constructor reads every column by
 * name through DataRowExtensions.Field, and the property type decides how a missing value is
 * handled. Nullable shorts and strings take null for DBNull, while the non-nullable short and bool
 * properties need a value.
 */
using System.Data;

namespace ResultSupport {
    public class Athlete {
        /// <summary>
        /// Every column listed here must exist in the row's table, or Field throws
        /// ArgumentException. Field also unboxes directly, so a short column stored as another
        /// integer type throws InvalidCastException.
        /// </summary>
        public Athlete(DataRow row) {
            // 大会番号 and 選手番号 are non-nullable, so a DBNull in either column makes construction
            // throw.
            大会番号 = row.Field<short>("大会番号");
            選手番号 = row.Field<short>("選手番号");
            性別コード = row.Field<short?>("性別コード");
            氏名 = row.Field<string>("氏名");
            氏名カナ = row.Field<string>("氏名カナ");
            氏名英字 = row.Field<string>("氏名英字");
            国籍 = row.Field<string>("国籍");
            // Each 所属番号 column is read on its own, so a DBNull in any one of them leaves only that
            // property null.
            所属番号１ = row.Field<short?>("所属番号１");
            所属番号２ = row.Field<short?>("所属番号２");
            所属番号３ = row.Field<short?>("所属番号３");
            所属名称１ = row.Field<string>("所属名称１");
            所属名称２ = row.Field<string>("所属名称２");
            所属名称３ = row.Field<string>("所属名称３");
            所属名称１カナ = row.Field<string>("所属名称１カナ");
            所属名称２カナ = row.Field<string>("所属名称２カナ");
            所属名称３カナ = row.Field<string>("所属名称３カナ");
            所属名称１英字 = row.Field<string>("所属名称１英字");
            所属名称２英字 = row.Field<string>("所属名称２英字");
            所属名称３英字 = row.Field<string>("所属名称３英字");
            所属名称１正式 = row.Field<string>("所属名称１正式");
            所属名称２正式 = row.Field<string>("所属名称２正式");
            所属名称３正式 = row.Field<string>("所属名称３正式");
            主所属 = row.Field<short?>("主所属");
            学校コード = row.Field<short?>("学校コード");
            学年 = row.Field<short?>("学年");
            生年月日 = row.Field<string>("生年月日");
            団体番号 = row.Field<short?>("団体番号");
            日水連コード = row.Field<string>("日水連コード");
            加盟団体番号 = row.Field<short?>("加盟団体番号");
            新日水連コード = row.Field<string>("新日水連コード");
            登録団体 = row.Field<string>("登録団体");
            // WJ対象 is a non-nullable bool, so the column needs true or false in every row.
            WJ対象 = row.Field<bool>("WJ対象");
        }

        public short 大会番号 { get; private set; }
        public short 選手番号 { get; private set; }
        public short? 性別コード { get; private set; }
        public string 氏名 { get; private set; }
        public string 氏名カナ { get; private set; }
        public string 氏名英字 { get; private set; }
        public string 国籍 { get; private set; }
        public short? 所属番号１ { get; private set; }
        public short? 所属番号２ { get; private set; }
        public short? 所属番号３ { get; private set; }
        public string 所属名称１ { get; private set; }
        public string 所属名称２ { get; private set; }
        public string 所属名称３ { get; private set; }
        public string 所属名称１カナ { get; private set; }
        public string 所属名称２カナ { get; private set; }
        public string 所属名称３カナ { get; private set; }
        public string 所属名称１英字 { get; private set; }
        public string 所属名称２英字 { get; private set; }
        public string 所属名称３英字 { get; private set; }
        public string 所属名称１正式 { get; private set; }
        public string 所属名称２正式 { get; private set; }
        public string 所属名称３正式 { get; private set; }
        public short? 主所属 { get; private set; }
        public short? 学校コード { get; private set; }
        public short? 学年 { get; private set; }
        public string 生年月日 { get; private set; }
        public short? 団体番号 { get; private set; }
        public string 日水連コード { get; private set; }
        public short? 加盟団体番号 { get; private set; }
        public string 新日水連コード { get; private set; }
        public string 登録団体 { get; private set; }
        public bool WJ対象 { get; private set; }
    }
}
