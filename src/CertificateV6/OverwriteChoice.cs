/*
 * Four plain answer values; the code shown here does not act on them.
 */
namespace CertificateV6
{
    /// <summary>
    /// JSON取込で所属名正式を上書きするかの選択
    /// </summary>
    public enum OverwriteChoice
    {
        Yes,
        No,
        YesAll,
        Cancel
    }
}
