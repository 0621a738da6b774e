/*
 * Turns one point-setting row into a lookup of points for finishing ranks 1 to 20. The constructor
 * parses each rank column into an int, and getPointOfRank returns the value for a given rank.
 * PointData sums these values for its details by fetching a UsagePoint from
 * ResultUtilities.UsagePoints with each detail's point number.
 */
using System.Data;

namespace ResultSupport {
    public class UsagePoint {
        /// <summary>
        /// 大会番号 and ポイント設定番号 are non-nullable shorts, so DBNull in either throws. The rank columns
        /// are read as object, so numbers of any stored type, or text, all go through the same
        /// string parse.
        /// </summary>
        public UsagePoint(DataRow row) {
            大会番号 = row.Field<short>("大会番号");
            ポイント設定番号 = row.Field<short>("ポイント設定番号");
            ポイント設定名称 = row.Field<string>("ポイント設定名称");
            // ".0" is removed before Int32.Parse, so a value stored as a floating number, such as
            // "10.0", parses as 10. An empty (DBNull) column counts as 0. Any other non-integer
            // text throws FormatException, and construction fails. The same rule applies to all
            // twenty columns.
            _1位ポイント = Int32.Parse(row.Field<object>("１位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _2位ポイント = Int32.Parse(row.Field<object>("２位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _3位ポイント = Int32.Parse(row.Field<object>("３位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _4位ポイント = Int32.Parse(row.Field<object>("４位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _5位ポイント = Int32.Parse(row.Field<object>("５位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _6位ポイント = Int32.Parse(row.Field<object>("６位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _7位ポイント = Int32.Parse(row.Field<object>("７位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _8位ポイント = Int32.Parse(row.Field<object>("８位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _9位ポイント = Int32.Parse(row.Field<object>("９位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            // Column names use full-width digits, such as １０位ポイント, while property names use ASCII
            // digits. A lookup written with ASCII digits would not match these columns, and Field
            // would throw ArgumentException.
            _10位ポイント = Int32.Parse(row.Field<object>("１０位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _11位ポイント = Int32.Parse(row.Field<object>("１１位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _12位ポイント = Int32.Parse(row.Field<object>("１２位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _13位ポイント = Int32.Parse(row.Field<object>("１３位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _14位ポイント = Int32.Parse(row.Field<object>("１４位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _15位ポイント = Int32.Parse(row.Field<object>("１５位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _16位ポイント = Int32.Parse(row.Field<object>("１６位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _17位ポイント = Int32.Parse(row.Field<object>("１７位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _18位ポイント = Int32.Parse(row.Field<object>("１８位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            _19位ポイント = Int32.Parse(row.Field<object>("１９位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
            // A value beyond the Int32 range makes Int32.Parse throw OverflowException, so
            // construction fails just as it does for bad text.
            _20位ポイント = Int32.Parse(row.Field<object>("２０位ポイント")?.ToString()?.Replace(".0", "") ?? "0");
        }

        public short 大会番号 { get; private set; }
        public short ポイント設定番号 { get; private set; }
        public string ポイント設定名称 { get; private set; }
        /// <summary>
        /// The leading underscore is needed because a C# identifier cannot start with a digit.
        /// </summary>
        public int _1位ポイント { get; private set; }
        public int _2位ポイント { get; private set; }
        public int _3位ポイント { get; private set; }
        public int _4位ポイント { get; private set; }
        public int _5位ポイント { get; private set; }
        public int _6位ポイント { get; private set; }
        public int _7位ポイント { get; private set; }
        public int _8位ポイント { get; private set; }
        public int _9位ポイント { get; private set; }
        public int _10位ポイント { get; private set; }
        public int _11位ポイント { get; private set; }
        public int _12位ポイント { get; private set; }
        public int _13位ポイント { get; private set; }
        public int _14位ポイント { get; private set; }
        public int _15位ポイント { get; private set; }
        public int _16位ポイント { get; private set; }
        public int _17位ポイント { get; private set; }
        public int _18位ポイント { get; private set; }
        public int _19位ポイント { get; private set; }
        public int _20位ポイント { get; private set; }

        /// <summary>
        /// Ranks outside 1 to 20 fall to the discard arm and score 0, so rank 21, rank 0 or a
        /// negative rank adds nothing to PointData totals. A rank column left empty also scores 0.
        /// </summary>
        public int getPointOfRank(int rank) => rank switch {
            1 => _1位ポイント,
            2 => _2位ポイント,
            3 => _3位ポイント,
            4 => _4位ポイント,
            5 => _5位ポイント,
            6 => _6位ポイント,
            7 => _7位ポイント,
            8 => _8位ポイント,
            9 => _9位ポイント,
            10 => _10位ポイント,
            11 => _11位ポイント,
            12 => _12位ポイント,
            13 => _13位ポイント,
            14 => _14位ポイント,
            15 => _15位ポイント,
            16 => _16位ポイント,
            17 => _17位ポイント,
            18 => _18位ポイント,
            19 => _19位ポイント,
            20 => _20位ポイント,
            _ => 0,
        };
    }
}
