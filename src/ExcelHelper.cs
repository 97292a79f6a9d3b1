using System;
using System.Windows;
using System.Data;
using System.IO;

namespace IxbeZo
{
    /// <summary>
    /// Excel文件全能助手，主要针对CS模式，当然BS模式亦没有问题。
    /// </summary>
    public class ExcelHelper : IDisposable
    {
        #region IDisposable 成员

        private bool disposed;

        #endregion

        /// Excel文件路径
        string fileName = null;
        /// <summary>
        /// Both are replaced on every read or write call; the stream of the previous call is
        /// closed first, and the last one stays open until Dispose.
        /// </summary>
        NPOI.SS.UserModel.IWorkbook workbook = null;
        FileStream fs = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fileName"></param>
        public ExcelHelper(string fileName)
        {
            this.fileName = fileName;
            disposed = false;
        }

        /// <summary>
        /// Excel表转换为数据表
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="isFirstRowColumn"></param>
        /// <returns></returns>
        public DataTable ExcelToDataTable(string sheetName, bool isFirstRowColumn)
        {
            NPOI.SS.UserModel.ISheet sheet = null;
            DataTable data = new DataTable();
            int startRow = 0;

            try
            {
                // FileShare.ReadWrite lets the file be read while another program holds it open
                // for writing.
                if (fs != null) fs.Close();
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // HSSFWorkbook handles the binary .xls format only.
                workbook = new NPOI.HSSF.UserModel.HSSFWorkbook(fs);

                // Get Sheet
                if (sheetName != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null) //如果没有找到制定的sheetName对应的sheet，则尝试获取第一个sheet
                    {
                        sheet = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }

                if (sheet != null)
                {
                    // FirstRow
                    NPOI.SS.UserModel.IRow firstRow = sheet.GetRow(0);
                    // LastColumn
                    int cellCount = firstRow.LastCellNum;

                    // (1)For Firstrowascolumn
                    int j = 0;
                    // A sheet with no row 0 leaves firstRow null; the exception is caught below
                    // and the method returns null.
                    if (isFirstRowColumn)
                    {
                        // LastCellNum is one past the last cell index, hence <. Columns start at
                        // the sheet's first column, and a missing header cell gets an unnamed
                        // column (Column1, ...), so each column keeps its cell index. A duplicate
                        // header name makes Add throw, so the read returns null.
                        for (j = 0; j < cellCount; ++j)
                        {
                            NPOI.SS.UserModel.ICell cell = firstRow.GetCell(j);
                            if (cell == null) { data.Columns.Add(); continue; }

                            string cellValue = cell.ToString();
                            if (cellValue == null) continue;

                            DataColumn column = new DataColumn(cellValue);
                            data.Columns.Add(column);
                        }
                    }
                    else
                    {
                        // Without a header there are ten fixed columns: Number, Time, CH1 to CH8.
                        for (j = 0; j < 10; ++j)
                        {
                            switch (j)
                            {
                                case 0:
                                    data.Columns.Add("Number");
                                    break;
                                case 1:
                                    data.Columns.Add("Time");
                                    break;
                                default:
                                    data.Columns.Add("CH" + (j - 1).ToString());
                                    break;
                            }
                        }
                    }

                    // (2)For All Row
                    startRow = sheet.FirstRowNum + 1;
                    // Data always starts one row after the first row, so that row is dropped even
                    // when it is not used as the header. LastRowNum is inclusive, hence <=.
                    int rowCount = sheet.LastRowNum;

                    // (3)For Data
                    for (int i = startRow; i <= rowCount; ++i)
                    {
                        NPOI.SS.UserModel.IRow row = sheet.GetRow(i);
                        if (row == null) continue; // ignore empty row
                        cellCount = row.LastCellNum;

                        DataRow dataRow = data.NewRow();
                        // Cells go to the column matching their sheet index, so a row wider than
                        // the column count throws and the whole read returns null.
                        for (j = row.FirstCellNum; j < cellCount; ++j)
                            if (row.GetCell(j) != null) dataRow[j] = row.GetCell(j).ToString();
                        data.Rows.Add(dataRow);
                    }
                }

                return data;
            }
            catch (Exception ex)
            {
                // Every failure shows a message box and returns null.
                MessageBox.Show("Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 将数据表输出至Excel表
        /// </summary>
        /// <param name="data">要保存的数据表</param>
        /// <param name="sheetName">在Excel中显示的名称</param>
        /// <param name="isColumnWritten">是否保存列名称</param>
        public int DataTableToExcel(
            DataTable data,
            string sheetName,
            bool isColumnWritten
        )
        {
            int i = 0;
            int j = 0;
            int count = 0;
            NPOI.SS.UserModel.ISheet sheet = null;

            // Opened outside the try, so a failure to open the file throws to the caller instead
            // of returning -1. An existing file is emptied first.
            if (fs != null) fs.Close();
            fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
            // Always a new workbook; any sheets already in the file are not kept.
            workbook = new NPOI.HSSF.UserModel.HSSFWorkbook();
            try
            {
                // There will be a Excel opened
                if (workbook != null)
                {
                    sheet = workbook.CreateSheet(sheetName);
                }
                else
                {
                    return -1;
                }

                if (isColumnWritten == true)	//写入DataTable的列名
                {
                    NPOI.SS.UserModel.IRow row0 = sheet.CreateRow(0);
                    for (j = 0; j < data.Columns.Count; ++j)
                    {
                        row0.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                    }
                    count = 1;
                }
                else
                {
                    count = 0;
                }

                //指定合格的行数
                for (i = 0; i < data.Rows.Count; ++i)
                {
                    NPOI.SS.UserModel.IRow row = sheet.CreateRow(count);

                    //指定符合要求的列数
                    for (j = 0; j < data.Columns.Count; ++j)
                    {
                        // Every value is stored as text via ToString; DBNull becomes an empty
                        // string.
                        row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());
                    }
                    ++count;
                }

                // fs is left open, so buffered bytes are only sure to reach disk once Dispose
                // closes it.
                workbook.Write(fs);

                // Returns rows written including the header: a header plus 5 data rows returns 6.
                return count;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return -1;
            }
        }

        // start : index of row which begin to save with data
        // count : total number of row which will save with data
        public int DataTableToExcel(
            DataTable data,
            int startIndexOfData,
            int rowCount,
            string sheetName,
            bool isColumnWritten,
            bool isAppendToExcel
        )
        {
            int i = 0;
            int j = 0;
            int count = 0;
            NPOI.SS.UserModel.ISheet sheet = null;

            try
            {
                if (fs != null) fs.Close();
                fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                // An existing workbook is read only when appending to a non-empty file; otherwise
                // the file gets a fresh workbook.
                if (fs.Length > 0 && isAppendToExcel)
                    workbook = new NPOI.HSSF.UserModel.HSSFWorkbook(fs);
                else
                    workbook = new NPOI.HSSF.UserModel.HSSFWorkbook();

                // Open Sheet
                if (workbook != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null) sheet = workbook.CreateSheet(sheetName);
                }
                else
                {
                    return -1;
                }

                // A sheet holding any row, even only row 0, is continued after its last row.
                if ( sheet.PhysicalNumberOfRows > 0 ) //sheet is NOT a empty
                    count = sheet.LastRowNum + 1;
                else // sheet is a empty one.
                {
                    if (isColumnWritten == true)	//写入DataTable的列名
                    {
                        NPOI.SS.UserModel.IRow row0 = sheet.CreateRow(0);
                        for (j = 0; j < data.Columns.Count; ++j)
                        {
                            row0.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                        }
                        count = 1;
                        int max = 0;

                        // After the header, the first three data rows are written, but only if the
                        // table has at least three. In a new file count is then 4, so the range
                        // below starts at row 4 and may repeat those rows.
                        if (data.Rows.Count >= 3)
                            max = 3;

                        //指定合格的行数
                        for (i = 0; i < max; ++i)
                        {
                            NPOI.SS.UserModel.IRow row = sheet.CreateRow(i + 1);

                            //指定符合要求的列数
                            for (j = 0; j < data.Columns.Count; ++j)
                            {
                                row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());
                            }
                            ++count;
                        }
                    }
                    else
                    {
                        count = 0;
                    }
                }
                    

                //指定合格的行数
                for (i = startIndexOfData; i < startIndexOfData + rowCount; ++i)
                {
                    // startIndexOfData + rowCount must not exceed data.Rows.Count; otherwise the
                    // exception skips the save and the method returns -1.
                    NPOI.SS.UserModel.IRow row = sheet.CreateRow(count);

                    //指定符合要求的列数
                    for (j = 0; j < data.Columns.Count; ++j)
                    {
                        row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());
                    }
                    ++count;
                }

                // A stream that is no longer writable, for example one closed after reading, is
                // reopened before saving. The file is emptied, so no bytes of a longer old
                // workbook stay behind the new one.
                if ( fs.CanWrite == false )
                {
                    fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                }
                fs.SetLength(0);
                workbook.Write(fs);

                // Returns the index of the next free row: an existing last row 9 plus 5 appended
                // rows returns 15.
                return count;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                return -1;
            }
        }

        #region IDisposable 成员

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        // The bulk of the clean-up code is implemented in Dispose(bool)
        protected virtual void Dispose(bool disposing)
        {
            if (disposed == false)
            {
                if (disposing == true)
                {
                    // dispose managed resources
                    if (fs != null)
                        fs.Close();
                }

                // free native resources
                fs = null;
                // Set even when disposing is false, so a second Dispose does nothing.
                disposed = true;
            }
        }

        #endregion
    }
}
