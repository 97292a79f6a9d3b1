/*
 * Tests ExcelHelper against real .xls files in a temporary directory, judging it only by results.
 * DataTableToExcel returns the sheet's row count including the header. With its last flag true,
 * the ranged overload adds rows below an existing sheet. ExcelToDataTable gives null for a file
 * that is not an .xls workbook. Saving over a longer file gives the same bytes as a fresh save,
 * and successive calls on one helper release the file. A workbook built by hand with NPOI checks a
 * header with gaps.
 */
using System;
using System.Data;
using System.IO;
using IxbeZo;
using Xunit;

namespace IxbeZo.Tests
{
    public class ExcelHelperTests : IDisposable
    {
        /// <summary>
        /// The GUID gives each test instance a directory of its own.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ixbezo-excel-" + Guid.NewGuid().ToString("N"));

        public ExcelHelperTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // One result row as MainWindow.SaveAsExcel builds it.
        private static DataTable OneResult(string date, string time, int failIdx, int realCnt, byte faultCode, string remark)
        {
            DataTable dt = new DataTable();
            // Columns are added without a type, so each one is string and the int and byte values
            // below are stored as their text. That is why the read-back compares strings such as
            // "3" and "120".
            foreach (string col in new[] { "Date", "Time", "Body", "FailIdx", "RealCnt", "FaultCode", "Status", "Remark" })
                dt.Columns.Add(col);
            DataRow dr = dt.NewRow();
            dr["Date"] = date;
            dr["Time"] = time;
            dr["Body"] = "FT8215";
            dr["FailIdx"] = failIdx;
            dr["RealCnt"] = realCnt;
            dr["FaultCode"] = faultCode;
            // Any nonzero fault code gives FAIL. A zero code gives "/".
            dr["Status"] = faultCode != 0 ? "FAIL" : "/";
            dr["Remark"] = remark;
            dt.Rows.Add(dr);
            return dt;
        }

        private static int Save(string file, DataTable dt)
        {
            // With the final argument true, a later call on the same file adds its row below the
            // rows already there, as the next test counts.
            using (ExcelHelper excelHelper = new ExcelHelper(file))
                return excelHelper.DataTableToExcel(dt, 0, 1, "Sheet1", true, true);
        }

        [Fact]
        public void OnOffResultsAppendToOneSheetAndReadBack()
        {
            string file = Path.Combine(dir, "OnOff.xls");

            // The first save writes the header and one row, so it returns 2. The second appends,
            // leaving the header and two rows, so it returns 3.
            Assert.Equal(2, Save(file, OneResult("2026/12/14", "10:00:01", 3, 120, 4, "OverCurrent")));
            Assert.Equal(3, Save(file, OneResult("2026/12/14", "10:05:30", 3, 121, 0, "")));

            DataTable read;
            using (ExcelHelper excelHelper = new ExcelHelper(file))
                read = excelHelper.ExcelToDataTable("Sheet1", true);

            Assert.NotNull(read);
            // The header row becomes the column names, in the order they were written.
            Assert.Equal(new[] { "Date", "Time", "Body", "FailIdx", "RealCnt", "FaultCode", "Status", "Remark" },
                         Array.ConvertAll(ColumnsOf(read), c => c.ColumnName));
            Assert.Equal(2, read.Rows.Count);
            // Numbers come back as text, and the empty remark reads back as an empty string.
            Assert.Equal(new object[] { "2026/12/14", "10:00:01", "FT8215", "3", "120", "4", "FAIL", "OverCurrent" }, read.Rows[0].ItemArray);
            Assert.Equal(new object[] { "2026/12/14", "10:05:30", "FT8215", "3", "121", "0", "/", "" }, read.Rows[1].ItemArray);
        }

        [Fact]
        public void ReadingAFileThatIsNotXlsGivesNull()
        {
            string file = Path.Combine(dir, "plain.xls");
            // Comma-separated text under an .xls name. The reader has to give null for it rather
            // than throw.
            File.WriteAllText(file, "Date,Time\n2026/12/14,10:00:01\n");

            using (ExcelHelper excelHelper = new ExcelHelper(file))
                Assert.Null(excelHelper.ExcelToDataTable("Sheet1", true));
        }

        [Fact]
        public void SavingOverALongerFileLeavesNoOldBytes()
        {
            string longFile = Path.Combine(dir, "long.xls"), fresh = Path.Combine(dir, "fresh.xls");
            DataTable many = OneResult("2026/12/14", "10:00:01", 3, 120, 4, "OverCurrent");
            // Copying the first row 300 times makes a 301-row table, so the file written from it
            // is longer than the one-row file.
            for (int i = 0; i < 300; i++)
                many.ImportRow(many.Rows[0]);
            DataTable one = OneResult("2026/12/14", "10:05:30", 3, 121, 0, "");
            // fresh is the reference: the one-row table written to a file that did not exist
            // before.
            using (ExcelHelper excelHelper = new ExcelHelper(fresh))
                Assert.Equal(2, excelHelper.DataTableToExcel(one, "Sheet1", true));

            // The plain save, then the ranged save without append, each over a longer workbook.
            using (ExcelHelper excelHelper = new ExcelHelper(longFile))
                excelHelper.DataTableToExcel(many, "Sheet1", true);
            using (ExcelHelper excelHelper = new ExcelHelper(longFile))
                Assert.Equal(2, excelHelper.DataTableToExcel(one, "Sheet1", true));
            // Equal bytes show that the save replaced the whole longer file instead of writing
            // over only its start.
            Assert.Equal(File.ReadAllBytes(fresh), File.ReadAllBytes(longFile));

            using (ExcelHelper excelHelper = new ExcelHelper(longFile))
                excelHelper.DataTableToExcel(many, "Sheet1", true);
            using (ExcelHelper excelHelper = new ExcelHelper(longFile))
                Assert.Equal(2, excelHelper.DataTableToExcel(one, 0, 1, "Sheet1", true, false));
            Assert.Equal(File.ReadAllBytes(fresh), File.ReadAllBytes(longFile));
        }

        [Fact]
        public void EachCallReleasesTheFileItOpenedBefore()
        {
            string file = Path.Combine(dir, "OnOff.xls");
            using (ExcelHelper excelHelper = new ExcelHelper(file))
            {
                // The plain overload rewrites the sheet on each call, so the second save returns 2
                // again and its row replaces the first. The reads below then see one row.
                Assert.Equal(2, excelHelper.DataTableToExcel(OneResult("2026/12/14", "10:00:01", 3, 120, 4, "OverCurrent"), "Sheet1", true));
                Assert.Equal(2, excelHelper.DataTableToExcel(OneResult("2026/12/14", "10:05:30", 3, 121, 0, ""), "Sheet1", true));
                // Reading twice after writing, all on one helper, gives the same single row. Each
                // call works even though the previous one opened the same file.
                Assert.Equal(1, excelHelper.ExcelToDataTable("Sheet1", true).Rows.Count);
                Assert.Equal(1, excelHelper.ExcelToDataTable("Sheet1", true).Rows.Count);
            }
            // Nothing of the helper holds the file once it is disposed.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        [Fact]
        public void HeaderWithABlankOrLeadingEmptyCellKeepsEachValueUnderItsName()
        {
            string file = Path.Combine(dir, "gaps.xls");
            // NPOI's HSSF classes write the binary .xls format directly. That allows a header with
            // gaps in it.
            NPOI.HSSF.UserModel.HSSFWorkbook book = new NPOI.HSSF.UserModel.HSSFWorkbook();
            NPOI.SS.UserModel.ISheet sheet = book.CreateSheet("Sheet1");
            // Header in B, C and E: column A and column D have no header cell.
            NPOI.SS.UserModel.IRow header = sheet.CreateRow(0), row = sheet.CreateRow(1);
            header.CreateCell(1).SetCellValue("Date");
            header.CreateCell(2).SetCellValue("Time");
            header.CreateCell(4).SetCellValue("Status");
            row.CreateCell(1).SetCellValue("2026/12/14");
            row.CreateCell(2).SetCellValue("10:00:01");
            row.CreateCell(4).SetCellValue("PASS");
            using (FileStream fs = File.Create(file))
                book.Write(fs);

            DataTable read;
            using (ExcelHelper excelHelper = new ExcelHelper(file))
                read = excelHelper.ExcelToDataTable("Sheet1", true);

            Assert.NotNull(read);
            Assert.Equal(1, read.Rows.Count);
            // Values are looked up by name. With A and D empty in the header, a reader that
            // numbered columns by position would put the values under the wrong names.
            Assert.Equal("2026/12/14", read.Rows[0]["Date"]);
            Assert.Equal("10:00:01", read.Rows[0]["Time"]);
            Assert.Equal("PASS", read.Rows[0]["Status"]);
        }

        private static DataColumn[] ColumnsOf(DataTable table)
        {
            // DataColumnCollection is not generic, so its columns are copied into an array for
            // Array.ConvertAll.
            DataColumn[] cols = new DataColumn[table.Columns.Count];
            table.Columns.CopyTo(cols, 0);
            return cols;
        }
    }
}
