using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using NPOI.SS.UserModel;

namespace Common.Utils
{
    public static class ExcelHelper
    {
        /// <summary>
        /// Reads a sheet (the first one when sheet is empty) of an .xls or .xlsx file. The first
        /// row holds the headers; headerToColumn maps a header text to the name of a text column
        /// of the result. Every mapped column is in the result even when the sheet lacks its
        /// header. Empty cells are DBNull; rows with no mapped value are skipped.
        /// </summary>
        public static DataTable ExcelToTable(string filePath, Dictionary<string, string> headerToColumn, string sheet = "")
        {
            IWorkbook workbook;
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                workbook = WorkbookFactory.Create(stream);
            }
            ISheet source = string.IsNullOrEmpty(sheet) ? workbook.GetSheetAt(0) : workbook.GetSheet(sheet);

            DataTable table = EmptyTable(headerToColumn);

            IRow header = source.GetRow(source.FirstRowNum);
            if (header == null)
            {
                return table;
            }
            Dictionary<int, string> columnOfCell = new Dictionary<int, string>();
            foreach (ICell cell in header.Cells)
            {
                string text = (CellValue(cell) ?? "").Trim();
                string column;
                if (text.Length > 0 && headerToColumn.TryGetValue(text, out column))
                {
                    columnOfCell[cell.ColumnIndex] = column;
                }
            }

            for (int r = source.FirstRowNum + 1; r <= source.LastRowNum; r++)
            {
                IRow row = source.GetRow(r);
                if (row == null)
                {
                    continue;
                }
                DataRow dataRow = table.NewRow();
                bool hasValue = false;
                foreach (KeyValuePair<int, string> pair in columnOfCell)
                {
                    string value = CellValue(row.GetCell(pair.Key));
                    if (!string.IsNullOrEmpty(value))
                    {
                        dataRow[pair.Value] = value;
                        hasValue = true;
                    }
                }
                if (hasValue)
                {
                    table.Rows.Add(dataRow);
                }
            }
            return table;
        }

        /// <summary>
        /// A table with a text column for each column name of headerToColumn, and no rows.
        /// </summary>
        internal static DataTable EmptyTable(Dictionary<string, string> headerToColumn)
        {
            DataTable table = new DataTable();
            foreach (string column in headerToColumn.Values)
            {
                if (!table.Columns.Contains(column))
                {
                    table.Columns.Add(column, typeof(string));
                }
            }
            return table;
        }

        /// <summary>
        /// The cell's value as text: numbers in the current culture, dates as
        /// "yyyy-MM-dd HH:mm:ss", formulas by their last result; null for a missing cell.
        /// </summary>
        private static string CellValue(ICell cell)
        {
            if (cell == null)
            {
                return null;
            }
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                    {
                        return cell.DateCellValue.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                    return ((decimal)cell.NumericCellValue).ToString(CultureInfo.CurrentCulture);
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue.ToString();
                default:
                    return null;
            }
        }
    }
}
