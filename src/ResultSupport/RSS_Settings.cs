/*
 * Static state shared by the whole process. DbHelper reads ConnectionString on every call, and
 * each meet query binds MeetNo as @meetNo.
 */
namespace ResultSupport
{
    /// <summary>
    /// 接続先の設定を保持するクラス（MeetSelect が設定する）
    /// </summary>
    public static class RSS_Settings
    {
        public static string ConnectionString { get; set; } = string.Empty;
        public static string ServerName { get; set; } = string.Empty;
        public static DbProviderType DbProvider { get; set; }
        /// <summary>
        /// Null means no meet is chosen. SetMeetData then skips loading, and meet queries match no
        /// rows.
        /// </summary>
        public static int? MeetNo { get; set; }

        /// <summary>
        /// データベースのバージョン（ResultUtilities.ChechVersion が設定する）
        /// </summary>
        public static double Version { get; set; }
    }

    public enum DbProviderType
    {
        SqlServer
    }
}
