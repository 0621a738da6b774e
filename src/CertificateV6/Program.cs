/*
 * Enables visual styles before any window exists, shows the meet-selection dialog modally, and
 * only after it closes runs the main form's message loop, which ends the program when that form
 * closes.
 */
using System;
using System.Windows.Forms;
using AAA_Result_Base;

namespace CertificateV6
{
    internal static class Program
    {
        /// <summary>
        /// 大会を選択してからメイン画面を開く
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            new MeetSelect().ShowDialog();
            Application.Run(new MainForm());
        }
    }
}
