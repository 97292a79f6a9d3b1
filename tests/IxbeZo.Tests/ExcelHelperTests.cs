using System;
using System.Data;
using System.IO;
using IxbeZo;
using Xunit;

namespace IxbeZo.Tests
{
    public class ExcelHelperTests : IDisposable
    {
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
            foreach (string col in new[] { "Date", "Time", "Body", "FailIdx", "RealCnt", "FaultCode", "Status", "Remark" })
                dt.Columns.Add(col);
            DataRow dr = dt.NewRow();
            dr["Date"] = date;
            dr["Time"] = time;
            dr["Body"] = "FT8215";
            dr["FailIdx"] = failIdx;
            dr["RealCnt"] = realCnt;
            dr["FaultCode"] = faultCode;
            dr["Status"] = faultCode != 0 ? "FAIL" : "/";
            dr["Remark"] = remark;
            dt.Rows.Add(dr);
            return dt;
        }

        private static int Save(string file, DataTable dt)
        {
            using (ExcelHelper excelHelper = new ExcelHelper(file))
                return excelHelper.DataTableToExcel(dt, 0, 1, "Sheet1", true, true);
        }

        [Fact]
        public void OnOffResultsAppendToOneSheetAndReadBack()
        {
            string file = Path.Combine(dir, "OnOff.xls");

            Assert.Equal(2, Save(file, OneResult("2026/12/14", "10:00:01", 3, 120, 4, "OverCurrent")));
            Assert.Equal(3, Save(file, OneResult("2026/12/14", "10:05:30", 3, 121, 0, "")));

            DataTable read;
            using (ExcelHelper excelHelper = new ExcelHelper(file))
                read = excelHelper.ExcelToDataTable("Sheet1", true);

            Assert.NotNull(read);
            Assert.Equal(new[] { "Date", "Time", "Body", "FailIdx", "RealCnt", "FaultCode", "Status", "Remark" },
                         Array.ConvertAll(ColumnsOf(read), c => c.ColumnName));
            Assert.Equal(2, read.Rows.Count);
            Assert.Equal(new object[] { "2026/12/14", "10:00:01", "FT8215", "3", "120", "4", "FAIL", "OverCurrent" }, read.Rows[0].ItemArray);
            Assert.Equal(new object[] { "2026/12/14", "10:05:30", "FT8215", "3", "121", "0", "/", "" }, read.Rows[1].ItemArray);
        }

        [Fact]
        public void ReadingAFileThatIsNotXlsGivesNull()
        {
            string file = Path.Combine(dir, "plain.xls");
            File.WriteAllText(file, "Date,Time\n2026/12/14,10:00:01\n");

            using (ExcelHelper excelHelper = new ExcelHelper(file))
                Assert.Null(excelHelper.ExcelToDataTable("Sheet1", true));
        }

        private static DataColumn[] ColumnsOf(DataTable table)
        {
            DataColumn[] cols = new DataColumn[table.Columns.Count];
            table.Columns.CopyTo(cols, 0);
            return cols;
        }
    }
}
