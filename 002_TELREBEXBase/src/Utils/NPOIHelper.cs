/*
 * Moves tabular data between Excel workbooks and DataTables, and between DataTables and lists of
 * objects by reflection; .xls files go through HSSF and .xlsx files through XSSF, chosen by file
 * extension. ExcelToTable reads the first sheet into string columns, using GetValueType for each
 * cell value. TableToExcel writes a table to a new workbook, sizes its columns, saves it and opens
 * the file. ToDataTableTow and DataTableToList map public properties to columns by name, so they
 * can be chained with the Excel methods to import or export entities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using TELREBEX.Base.Data;

namespace TELREBEX.Base.Utils
{
    static class NPOIHelper
    {
        /// <summary>
        /// excel导入导表格
        /// </summary>
        /// <param name="file">Excel文件物理路径</param>
        /// <returns></returns>
        public static DataTable ExcelToTable(string file)
        {
            DataTable dt = new DataTable();

            IWorkbook workbook;
            // The extension check ignores case; any extension other than .xls or .xlsx makes the
            // method return null without building a workbook.
            string fileExt = Path.GetExtension(file).ToLower();
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                //XSSFWorkbook 适用XLSX格式，HSSFWorkbook 适用XLS格式
                if (fileExt == ".xlsx") { workbook = new XSSFWorkbook(fs); }
                else if (fileExt == ".xls") { workbook = new HSSFWorkbook(fs); }
                else { workbook = null; }
                if (workbook == null) { return null; }

                ISheet sheet = workbook.GetSheetAt(0);
                //表头  
                IRow header = sheet.GetRow(sheet.FirstRowNum);
                List<int> columns = new List<int>();
                for (int i = 0; i < header.LastCellNum; i++)
                {
                    object obj = GetValueType(header.GetCell(i));
                    // A blank header cell gets the name Columns plus its index, for example
                    // Columns3. Two header cells with the same text make Columns.Add throw a
                    // DuplicateNameException.
                    if (obj == null || obj.ToString() == string.Empty)
                    {
                        dt.Columns.Add(new DataColumn("Columns" + i.ToString()));
                    }
                    else
                        dt.Columns.Add(new DataColumn(obj.ToString()));
                    columns.Add(i);
                }
                //数据  
                for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                {
                    if (sheet.GetRow(i) == null) continue;
                    DataRow dr = dt.NewRow();
                    bool hasValue = false;
                    foreach (int j in columns)
                    {
                        // Empty sheet rows are skipped above; a cell read that fails throws to the caller.
                        dr[j] = GetValueType(sheet.GetRow(i).GetCell(j));
                        dr[j].ToString();
                        if (dr[j] != null && dr[j].ToString() != string.Empty)
                        {
                            hasValue = true;
                        }
                    }
                    // A row is added only if at least one of its header-column cells has a
                    // non-empty value.
                    if (hasValue)
                    {
                        dt.Rows.Add(dr);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// 导数据导出excel
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="file">导出路径(包括文件名与扩展名)</param>
        public static void TableToExcel(DataTable dt, string file)
        {
            IWorkbook workbook;
            string fileExt = Path.GetExtension(file).ToLower();
            if (fileExt == ".xlsx") { workbook = new XSSFWorkbook(); }
            else if (fileExt == ".xls") { workbook = new HSSFWorkbook(); }
            else { workbook = null; }
            if (workbook == null) { return; }
            // The sheet takes the table's name, or Sheet1 when the table has none.
            ISheet sheet = string.IsNullOrEmpty(dt.TableName) ? workbook.CreateSheet("Sheet1") : workbook.CreateSheet(dt.TableName);

            //表头  
            IRow row = sheet.CreateRow(0);
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                row.CreateCell(i).SetCellValue(dt.Columns[i].ColumnName);

                //设置字体
                ICellStyle styleFont = workbook.CreateCellStyle();
                IFont cellFont = workbook.CreateFont();
                cellFont.FontHeightInPoints = 12;//字体大小
                cellFont.Boldweight = 700;//字体加粗
                styleFont.SetFont(cellFont);
                row.Cells[i].CellStyle = styleFont;
            }

            //数据  
            ICellStyle dataStyle = workbook.CreateCellStyle();
            IFont dataFont = workbook.CreateFont();
            dataFont.FontHeightInPoints = 12;//字体大小
            dataStyle.SetFont(dataFont);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                row = sheet.CreateRow(i + 1);
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Every value is written as its ToString text, so numbers and dates end up as
                    // text cells.
                    row.CreateCell(j).SetCellValue(dt.Rows[i][j].ToString());

                    //设置字体
                    row.Cells[j].CellStyle = dataStyle;


                    //自适应列宽
                    sheet.AutoSizeColumn(j);
                    //设置自适应主要为解决中文不能自适应问题，但是设置了又会将之前的设置覆盖。
                    int width = sheet.GetColumnWidth(j) / 256;
                    // Width is counted in characters: the autosized width divided by 256, raised
                    // to the longest byte count of any cell text in this column under
                    // Encoding.Default, then multiplied by 270. For example, an autosized width of
                    // 1024 gives 4; a cell "ABC123" of 6 bytes raises that to 6, so the column is
                    // set to 1620. This runs after every cell, re-measuring the column over all
                    // rows written so far.
                    for (int rowNumber = 1; rowNumber <= sheet.LastRowNum; rowNumber++)
                    {
                        IRow currentRow;
                        if (sheet.GetRow(rowNumber) == null)
                        {
                            currentRow = sheet.CreateRow(rowNumber);
                        }
                        else
                        {
                            currentRow = sheet.GetRow(rowNumber);
                        }
                        if (currentRow.GetCell(j) != null)
                        {
                            ICell currentCell = currentRow.GetCell(j);
                            int length = Encoding.Default.GetBytes(currentCell.ToString()).Length;
                            if (width < length)
                            {
                                width = length;
                            }
                        }
                    }
                    sheet.SetColumnWidth(j, width * 270);
                }
            }

            MemoryStream ms = new System.IO.MemoryStream();
            workbook.Write(ms);

            byte[] arrayOfBytes = ms.ToArray();
            // A rooted path is written where it points, because Path.Combine returns a rooted
            // second argument unchanged. Otherwise the file goes into a TMS文件 folder under the
            // desktop, which is created if missing.
            string dirPath = Path.IsPathRooted(file) ? Path.GetDirectoryName(file) : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "TMS文件");

            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            using (FileStream fs = new FileStream(Path.Combine(dirPath, file), FileMode.Create, FileAccess.Write))
            {
                fs.Write(arrayOfBytes, 0, arrayOfBytes.Length);
                fs.Flush();
                // After the flush, the saved file is opened with its associated program while the
                // write stream is still open.
                Process.Start(fs.Name);
            }
        }

        /// <summary>
        /// 将单元格内容转换为字符格式
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        private static object GetValueType(ICell cell)
        {
            // Returns the cell content as a typed object: null for a missing or blank cell,
            // otherwise a bool, double, string or error code. A formula cell, and any other type,
            // gives its formula text with a leading = instead of its calculated result.
            if (cell == null)
                return null;
            switch (cell.CellType)
            {
                case CellType.Blank: //空数据类型  
                    return null;
                case CellType.Boolean: //bool类型  
                    return cell.BooleanCellValue;
                case CellType.Numeric: //数字类型  
                    return cell.NumericCellValue;
                case CellType.String: //字符串类型  
                    return cell.StringCellValue;
                case CellType.Error:
                    return cell.ErrorCellValue;
                case CellType.Formula: //公式类型  
                default:
                    return "=" + cell.CellFormula;
            }
        }

        #region  实体类导出
        /// <summary>
        /// 实体类转DataTable
        /// List<T>集合类型可以通过ado.net DataTable.LoadDataRow方法加载
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static DataTable ToDataTableTow<T>(this List<T> list)
        {
            DataTable dt = new DataTable();
            // An empty list gives a table with no columns and no rows.
            if (list.Count > 0)
            {
                // Columns come from the public properties of the first item's runtime type, and
                // the same PropertyInfo array reads every later item, so all items must share that
                // type.
                PropertyInfo[] propertyInfoArray = list[0].GetType().GetProperties();
                try
                {
                    foreach (PropertyInfo item in propertyInfoArray)
                    {
                        Type columnType = item.PropertyType;

                        // DataTable columns cannot be typed Nullable<T>, so an int? property
                        // becomes an int column.
                        if (columnType.IsGenericType && columnType.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            columnType = columnType.GetGenericArguments()[0];

                        }

                        dt.Columns.Add(item.Name, columnType);

                    }
                    for (int i = 0; i < list.Count; i++)
                    {
                        ArrayList tempList = new ArrayList();
                        foreach (PropertyInfo item in propertyInfoArray)
                        {
                            object obj = item.GetValue(list[i], null);
                            tempList.Add(obj);
                        }
                        object[] array = tempList.ToArray();
                        //将集合类型的元素加载到一行并将该行添加到表中
                        dt.LoadDataRow(array, true);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, such as a value that cannot be stored in its column, makes the
                    // whole method return null.
                    string s = ex.Message;
                    return null;
                }
            }
            return dt;
        }
        /// <summary>
        /// 判断类型是否可为null
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Boolean IsNullable(Type t)
        {
            // True for reference types and Nullable<T>; false for other value types such as int.
            return !t.IsValueType ||
                (t.IsGenericType &&
                    t.GetGenericTypeDefinition() == typeof(Nullable<>));
        }
        /// <summary>
        /// 泛型
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Type GetCoreType(Type t)
        {
            // Unwraps Nullable<T>, so int? gives int; reference types, plain value types and null
            // come back unchanged.
            if (t != null && IsNullable(t))
            {
                if (!t.IsValueType)
                {
                    return t;
                }
                else
                {
                    return Nullable.GetUnderlyingType(t);
                }
            }
            else
            {
                return t;
            }
        }
        /// <summary>
        /// 实体类导入
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static List<T> DataTableToList<T>(this DataTable dt, int rowStart = 0) where T : new()
        {
            List<T> list = null;
            try
            {
                // An empty table returns null, not an empty list. rowStart skips that many leading
                // rows; for example, 1 skips a row of header text.
                if (dt.Rows.Count > 0)
                {
                    list = new List<T>();
                    string tempName = string.Empty;
                    for (int i = rowStart; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        T t = new T();
                        PropertyInfo[] propertys = t.GetType().GetProperties();
                        foreach (PropertyInfo pi in propertys)
                        {
                            tempName = pi.Name;
                            // Properties are matched to columns by exact name; unmatched and
                            // read-only properties keep the values the constructor gave them.
                            if (dt.Columns.Contains(tempName) && pi.CanWrite)
                            {
                                // Non-generic property types go through Convert.ChangeType, so a
                                // DBNull cell mapped to such a property throws and ends the import
                                // in the catch below.
                                if (!pi.PropertyType.IsGenericType)
                                {
                                    // A property named Guid gets a new random Guid when its cell
                                    // text does not parse, so each imported row still has an
                                    // identifier.
                                    if (pi.Name == "Guid")
                                    {
                                        Guid pGuid = Guid.Empty;
                                        if (!Guid.TryParse(dr[tempName].ToString(), out pGuid))
                                        {
                                            pGuid = Guid.NewGuid();
                                        }
                                        pi.SetValue(t, Convert.ChangeType(pGuid, pi.PropertyType), null);
                                    }
                                    else
                                        pi.SetValue(t, Convert.ChangeType(dr[tempName], pi.PropertyType), null);
                                }
                                else
                                {
                                    // Any generic property type is handled as Nullable<T>: DBNull
                                    // becomes null, and other values are converted to the
                                    // underlying type.
                                    pi.SetValue(t, dr[tempName] == DBNull.Value ? null : Convert.ChangeType(dr[tempName], Nullable.GetUnderlyingType(pi.PropertyType)), null);
                                }

                            }
                        }
                        list.Add(t);
                    }
                }
                return list;
            }
            catch (Exception e)
            {
                // On any failure a format message is shown and the rows built before the failing
                // one are returned; the caller gets no exception.
                MessageBox.Show(Language.Get("Lang.IncorrectFormat"));
                return list;
            }

        }
        #endregion
    }
}
