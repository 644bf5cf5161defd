using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Common.Export;
using Microsoft.Win32;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Common.Utils
{
    /// <summary>
    /// Excel import and export through the file dialogs.
    /// </summary>
    public static class ExportUtils
    {
        /// <summary>
        /// Lets the user save a copy of the template file at sourcePath, named fileName.
        /// </summary>
        public static void DownloadTemplate(string fileName, string sourcePath)
        {
            string extension = Path.GetExtension(sourcePath);
            SaveFileDialog dialog = new SaveFileDialog
            {
                FileName = Path.HasExtension(fileName) ? fileName : fileName + extension,
                Filter = "*" + extension + "|*" + extension
            };
            if (dialog.ShowDialog() == true)
            {
                File.Copy(sourcePath, dialog.FileName, true);
            }
        }

        /// <summary>
        /// Lets the user save an .xlsx file holding only the column captions.
        /// </summary>
        public static void DownloadTemplate(List<ExcelGridTextColumn> columns, string fileName)
        {
            SaveExcel(new DataTable(), columns, fileName);
        }

        /// <summary>
        /// Lets the user pick an Excel file and reads its first sheet (see ExcelHelper.ExcelToTable);
        /// an empty table when the dialog is cancelled.
        /// </summary>
        public static DataTable ImportExcel(Dictionary<string, string> headerToColumn)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "Excel|*.xls;*.xlsx" };
            if (dialog.ShowDialog() == true)
            {
                return ExcelHelper.ExcelToTable(dialog.FileName, headerToColumn);
            }
            return ExcelHelper.EmptyTable(headerToColumn);
        }

        /// <summary>
        /// Lets the user save the rows as an .xlsx file, one sheet with the given columns.
        /// </summary>
        public static void ToExcel(DataTable data, List<ExcelGridTextColumn> columns, string name)
        {
            SaveExcel(data, columns, name);
        }

        /// <summary>
        /// Asks for the file (default name: name.xlsx) and writes a caption row and a row per
        /// data row; false when the dialog is cancelled.
        /// </summary>
        internal static bool SaveExcel(DataTable data, List<ExcelGridTextColumn> columns, string name)
        {
            SaveFileDialog dialog = new SaveFileDialog { FileName = name + ".xlsx", Filter = "Excel|*.xlsx" };
            if (dialog.ShowDialog() != true)
            {
                return false;
            }
            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(WorkbookUtil.CreateSafeSheetName(string.IsNullOrEmpty(name) ? "Sheet1" : name));
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < columns.Count; c++)
            {
                header.CreateCell(c).SetCellValue(columns[c].Caption);
            }
            for (int r = 0; r < data.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < columns.Count; c++)
                {
                    SetValue(row.CreateCell(c), columns[c].ValueOf(data.Rows[r]));
                }
            }
            using (FileStream stream = File.Create(dialog.FileName))
            {
                workbook.Write(stream);
            }
            return true;
        }

        /// <summary>
        /// Numbers as numbers, dates as "yyyy-MM-dd HH:mm:ss", null/DBNull as an empty cell, the
        /// rest as text.
        /// </summary>
        private static void SetValue(ICell cell, object value)
        {
            if (value == null || value is DBNull)
            {
                return;
            }
            if (value is decimal || value is double || value is float || value is int || value is long || value is short)
            {
                cell.SetCellValue(Convert.ToDouble(value));
            }
            else if (value is DateTime)
            {
                cell.SetCellValue(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else
            {
                cell.SetCellValue(value.ToString());
            }
        }
    }
}
