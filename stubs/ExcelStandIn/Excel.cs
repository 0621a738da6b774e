// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel) with only the members the
// certificate program calls. The workbook work is done with ClosedXML. Excel's printer and PDF
// renderer are not rebuilt: PrintOut saves the printed sheet as .xlsx into the folder named by
// EXCEL_STANDIN_PRINT_DIR (the temp folder by default), and ExportAsFixedFormat has LibreOffice
// (soffice) turn the sheet into a PDF.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFindLookIn { xlValues = -4163 }
    public enum XlLookAt { xlPart = 2 }
    public enum XlSearchOrder { xlByRows = 1 }
    public enum XlSearchDirection { xlNext = 1 }
    public enum XlFixedFormatType { xlTypePDF = 0 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    // Laid out like the real assembly so that `new Application()` is a COM object to the runtime
    // (Marshal.ReleaseComObject accepts it) while every call reaches ApplicationImpl.
    [ComImport, Guid("000208D5-0000-0000-C000-000000000046")]
    public interface _Application
    {
        Workbooks Workbooks { get; }
        bool Visible { get; set; }
        bool DisplayAlerts { get; set; }
        void Quit();
    }

    [ComImport, Guid("000208D5-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application { }

    [ComImport, Guid("00024500-0000-0000-C000-000000000046"), ClassInterface(ClassInterfaceType.None)]
    public class ApplicationComBase { }

    public class ApplicationClass : ApplicationComBase
    {
        static ApplicationClass() =>
            ExtensibleClassFactory.RegisterObjectCreationCallback(_ => Marshal.GetIUnknownForObject(new ApplicationImpl()));
    }

    internal sealed class ApplicationImpl : Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; } = true;
        public void Quit() { foreach (var b in Workbooks.Books.ToList()) b.Close(false); }
    }

    public sealed class Workbooks
    {
        internal readonly List<Workbook> Books = new();
        internal Workbooks() { }

        Workbook Track(XLWorkbook book) { var b = new Workbook(this, book); Books.Add(b); return b; }

        // Read through a shared stream so a file another program holds open can still be loaded.
        public Workbook Open(string Filename)
        {
            using var f = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            var m = new MemoryStream();
            f.CopyTo(m);
            m.Position = 0;
            return Track(new XLWorkbook(m));
        }

        // A new book holds one blank sheet, as Excel's does.
        public Workbook Add([Optional] object Template)
        {
            var book = new XLWorkbook();
            book.AddWorksheet("Sheet1");
            return Track(book);
        }
    }

    public sealed class Workbook
    {
        readonly Workbooks owner;
        internal readonly XLWorkbook Book;
        internal Workbook(Workbooks owner, XLWorkbook book) { this.owner = owner; Book = book; }

        public Sheets Sheets => new(this);

        // The program closes without saving only; SaveChanges is not acted on.
        public void Close([Optional] object SaveChanges)
        {
            if (owner.Books.Remove(this)) Book.Dispose();
        }

        public void SaveAs([Optional] object Filename, [Optional] object FileFormat, [Optional] object Password,
            [Optional] object WriteResPassword, [Optional] object ReadOnlyRecommended, [Optional] object CreateBackup,
            [Optional, DefaultParameterValue(XlSaveAsAccessMode.xlNoChange)] XlSaveAsAccessMode AccessMode, [Optional] object ConflictResolution,
            [Optional] object AddToMru, [Optional] object TextCodepage, [Optional] object TextVisualLayout, [Optional] object Local)
            => Book.SaveAs(Path.GetFullPath(Filename as string ?? throw new ArgumentException("SaveAs needs a file name.")));
    }

    public sealed class Sheets
    {
        readonly Workbook book;
        internal Sheets(Workbook book) => this.book = book;

        // By name (case-insensitive) or by 1-based position; anything else fails as in Excel.
        public object this[object Index]
        {
            get
            {
                IXLWorksheet ws = null;
                if (Index is string name) book.Book.TryGetWorksheet(name, out ws);
                else if (Index is int i && i >= 1 && i <= book.Book.Worksheets.Count) ws = book.Book.Worksheet(i);
                return ws != null ? new Worksheet(book, ws)
                    : throw new COMException("Invalid index. (Exception from HRESULT: 0x8002000B (DISP_E_BADINDEX))", unchecked((int)0x8002000B));
            }
        }
    }

    public sealed class Worksheet
    {
        static int printed;
        readonly Workbook book;
        readonly IXLWorksheet sheet;
        internal Worksheet(Workbook book, IXLWorksheet sheet) { this.book = book; this.sheet = sheet; }

        public Range UsedRange => new(sheet.RangeUsed() ?? sheet.Range(1, 1, 1, 1));

        // Copies the sheet before (or after) a sheet of any open book, keeping its name; where that
        // book already has the name, the copy is named "Name (2)", "Name (3)" … as Excel does.
        public void Copy([Optional] object Before, [Optional] object After)
        {
            var at = Before as Worksheet ?? After as Worksheet ?? throw new ArgumentException("Copy needs Before or After.");
            var name = sheet.Name;
            for (int n = 2; at.book.Book.Worksheets.Contains(name); n++) name = $"{sheet.Name} ({n})";
            sheet.CopyTo(at.book.Book, name, at.sheet.Position + (Before is Worksheet ? 0 : 1));
        }

        // Printing and preview save the sheet under a new name in the print-out folder.
        public void PrintOut([Optional] object From, [Optional] object To, [Optional] object Copies, [Optional] object Preview,
            [Optional] object ActivePrinter, [Optional] object PrintToFile, [Optional] object Collate, [Optional] object PrToFileName)
        {
            var dir = Environment.GetEnvironmentVariable("EXCEL_STANDIN_PRINT_DIR");
            if (string.IsNullOrEmpty(dir)) dir = Path.GetTempPath();
            Directory.CreateDirectory(dir);
            string path;
            do path = Path.Combine(dir, $"{(Preview is true ? "preview" : "printout")}-{DateTime.Now:yyyyMMdd-HHmmss-fff}-{++printed}.xlsx");
            while (File.Exists(path));
            SaveAlone(path);
        }

        // PDF through LibreOffice; From and To become its page range.
        public void ExportAsFixedFormat(XlFixedFormatType Type, [Optional] object Filename, [Optional] object Quality,
            [Optional] object IncludeDocProperties, [Optional] object IgnorePrintAreas, [Optional] object From, [Optional] object To,
            [Optional] object OpenAfterPublish, [Optional] object FixedFormatExtClassPtr)
        {
            var pdf = Path.GetFullPath(Filename as string ?? throw new ArgumentException("ExportAsFixedFormat needs a file name."));
            var work = Path.Combine(Path.GetTempPath(), "excel-standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            try
            {
                var xlsx = Path.Combine(work, "sheet.xlsx");
                SaveAlone(xlsx);
                var filter = From is int f ? $"pdf:calc_pdf_Export:{{\\\"PageRange\\\":{{\\\"type\\\":\\\"string\\\",\\\"value\\\":\\\"{f}-{(To is int t ? t : f)}\\\"}}}}" : "pdf";
                var profile = new Uri(Path.Combine(Path.GetTempPath(), "excel-standin-libreoffice")).AbsoluteUri;
                var psi = new ProcessStartInfo("soffice", $"\"-env:UserInstallation={profile}\" --headless --convert-to \"{filter}\" --outdir \"{work}\" \"{xlsx}\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true };
                Process p;
                try { p = Process.Start(psi); }
                catch (System.ComponentModel.Win32Exception e)
                { throw new InvalidOperationException("PDF output needs LibreOffice (soffice); install libreoffice-calc-nogui.", e); }
                string err;
                using (p)
                {
                    var errTask = p.StandardError.ReadToEndAsync();
                    p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    err = errTask.Result;
                }
                var made = Path.Combine(work, "sheet.pdf");
                if (!File.Exists(made)) throw new InvalidOperationException("LibreOffice made no PDF. " + err.Trim());
                File.Delete(pdf);
                File.Move(made, pdf);
            }
            finally { Directory.Delete(work, true); }
        }

        void SaveAlone(string path)
        {
            using var one = new XLWorkbook();
            sheet.CopyTo(one, sheet.Name);
            one.SaveAs(path);
        }
    }

    public sealed class Range
    {
        readonly IXLRange range;
        internal Range(IXLRange range) => this.range = range;

        // Looks in shown values; a match anywhere in the cell unless LookAt is xlWhole (1).
        // Returns the first matching cell by rows, or null.
        public Range Find(object What, [Optional] object After, [Optional] object LookIn, [Optional] object LookAt,
            [Optional] object SearchOrder, [Optional, DefaultParameterValue(XlSearchDirection.xlNext)] XlSearchDirection SearchDirection,
            [Optional] object MatchCase, [Optional] object MatchByte, [Optional] object SearchFormat)
        {
            var cell = range.CellsUsed().FirstOrDefault(c => Swap(Shown(c), What, null, LookAt, MatchCase) != null);
            return cell == null ? null : new Range(cell.AsRange());
        }

        // Replaces every occurrence in formulas and text cells; returns true as Excel does.
        public bool Replace(object What, object Replacement, [Optional] object LookAt, [Optional] object SearchOrder,
            [Optional] object MatchCase, [Optional] object MatchByte, [Optional] object SearchFormat, [Optional] object ReplaceFormat)
        {
            foreach (var c in range.CellsUsed().ToList())
            {
                if (c.HasFormula)
                {
                    if (Swap(c.FormulaA1, What, Replacement, LookAt, MatchCase) is string f) c.FormulaA1 = f;
                }
                else if (c.DataType == XLDataType.Text && Swap(c.GetString(), What, Replacement, LookAt, MatchCase) is string s) c.Value = s;
            }
            return true;
        }

        // A formula ClosedXML cannot evaluate counts as no text.
        static string Shown(IXLCell c) { try { return c.GetFormattedString(); } catch { return ""; } }

        // The text with every match of What swapped for Replacement, or null when nothing matches.
        static string Swap(string text, object What, object Replacement, object LookAt, object MatchCase)
        {
            var what = What?.ToString() ?? "";
            var with = Replacement?.ToString() ?? "";
            var cmp = MatchCase is true ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            if (what.Length == 0 || text.IndexOf(what, cmp) < 0) return null;
            if (LookAt is XlLookAt or int && Convert.ToInt32(LookAt) == 1) return string.Equals(text, what, cmp) ? with : null;
            var sb = new StringBuilder();
            int i = 0;
            for (int j; (j = text.IndexOf(what, i, cmp)) >= 0; i = j + what.Length) sb.Append(text, i, j - i).Append(with);
            return sb.Append(text, i, text.Length - i).ToString();
        }
    }
}
