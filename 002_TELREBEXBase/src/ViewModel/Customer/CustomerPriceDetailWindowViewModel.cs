/*
 * Edits a client's prices per express model, along with the weight-based price rule text attached
 * to each. Client picks a client, and Query loads that client's T_CLIENT_PRICE rows into
 * DataTable. LineClick copies the selected Row's UNIT_PRICE_RULE into the WeightPriceRule editor,
 * and ChangeDocument or GenerateWeightRule write the editor text back into that row.
 * GenerateWeightRule turns the weight segment table into an if/else function text,
 * AnalysisPriceRule parses such text back into segments, and TestWeightRule hands the text to a
 * test window. Save validates every price row and posts them as one JSON body, setting
 * DialogResult only when the server reports success.
 */
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using TELREBEX.Base.Views.Customer;
using TELREBEX.Base.Views.WIN;
using ICSharpCode.AvalonEdit.Document;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Common.Utils;

namespace TELREBEX.Base.ViewModel.Customer
{
    public class CustomerPriceDetailWindowViewModel : NotificationObject
    {
        #region 属性


        private DataRowView _row;

        private DataTable _dataTable;

        private DataRowView _weightRow;

        private DataTable _weightDataTable;

        /// <summary>
        /// Editor document for the selected row's rule. It is created once and its Text is changed
        /// in place, so the property setter below does not run on edits.
        /// </summary>
        private TextDocument _weightPriceRule=new TextDocument();

        public string _clientName;

        public int? _clientId;

        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        public DelegateCommand AddLineCommand { get; private set; }

        public DelegateCommand DeleteLineCommand { get; private set; }

        public DelegateCommand AddWeightLineCommand { get; private set; }

        public DelegateCommand DeleteWeightLineCommand { get; private set; }

        public DelegateCommand GenerateWeightRuleCommand { get; private set; }

        public DelegateCommand ClientCommand { get; private set; }

        public DelegateCommand LineClickCommand { get; private set; }

        public DelegateCommand ChangeDocumentCommand { get; private set; }

        public DelegateCommand TestWeightRuleCommand { get; private set; }

        public TextDocument WeightPriceRule
        {
            get
            {
                return _weightPriceRule;
            }
            set
            {

                _weightPriceRule = value;
                // Replacing the whole document copies its text into the selected row, so _row must
                // be set. Changes to Text alone never reach this setter, which is why
                // ChangeDocument and GenerateWeightRule write the column themselves.
                _row["UNIT_PRICE_RULE"] = _weightPriceRule.Text;
                RaisePropertyChanged(nameof(WeightPriceRule));
            }
        }
        /// <summary>
        /// 行数据
        /// </summary>
        public DataRowView Row { get => _row; set { _row = value; RaisePropertyChanged(nameof(Row)); } }

        /// <summary>
        /// 表格数据
        /// </summary>
        public DataTable DataTable { get => _dataTable; set { _dataTable = value; RaisePropertyChanged(nameof(DataTable)); } }


        public DataRowView WeightRow { get => _weightRow; set { _weightRow = value; RaisePropertyChanged(nameof(WeightRow)); } }

        /// <summary>
        /// 表格数据
        /// </summary>
        public DataTable WeightDataTable { get => _weightDataTable; set { _weightDataTable = value; RaisePropertyChanged(nameof(WeightDataTable)); } }

        /// <summary>
        /// 客户
        /// </summary>
        public string ClientName { get => _clientName; set { _clientName = value; RaisePropertyChanged(nameof(ClientName)); } }

        /// <summary>
        /// 客户Id
        /// </summary>
        public int? ClientId { get => _clientId; set { _clientId = value; RaisePropertyChanged(nameof(ClientId)); } }

      

        #endregion

        #region 构造函数
        public CustomerPriceDetailWindowViewModel()
        {

            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(Close);

            AddLineCommand = new DelegateCommand(AddLine);
            DeleteLineCommand = new DelegateCommand(DeleteLine);

            AddWeightLineCommand = new DelegateCommand(AddWeightLine);
            DeleteWeightLineCommand = new DelegateCommand(DeleteWeightLine);

            ClientCommand = new DelegateCommand(Client);
            GenerateWeightRuleCommand = new DelegateCommand(GenerateWeightRule);
            LineClickCommand = new DelegateCommand(LineClick);
            ChangeDocumentCommand = new DelegateCommand(ChangeDocument);

            TestWeightRuleCommand = new DelegateCommand(TestWeightRule);


            // Gives the weight segment grid its columns before any AddWeightLine call.
            InitWeightDataTable();
        }

        #endregion

        #region 方法

        #region 命令
        /// <summary>
        /// Opens the client picker modally. Only when it returns true are ClientId and ClientName
        /// taken from it and the price rows reloaded for that client.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow win = new ClientSelectWindow();
            if (win.ShowDialog() == true)
            {
                this.ClientId = win.ClientId;
                this.ClientName = win.ClientName;

                this.Query();
            }
        }
        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            // The ? placeholder is bound to ClientId from the parameter array passed below.
            string sql = @"
                select  ID, CLIENT_ID, EXPRESS_MODEL_ID, UNIT_PRICE,UNIT_PRICE_RULE,IS_MONTH_TOTAL_WEIGHT,WEIGHT_LIMIT, STATUS, MEMO FROM T_CLIENT_PRICE t  where 1=1  and t.client_id = ? 
                ";

            try
            {
                // The old table is cleared before the query runs; if the query throws, the cleared
                // table stays bound and the exception message is shown.
                DataTable?.Clear();
                DataTable = DataRequest.Query(sql, new object[] { ClientId }, DataColumnUtils.IsSelectedDefaultFalse, false);
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="win"></param>
        public void Close(Window win)
        {
            win.Close();
        }

        /// <summary>
        /// Loads the clicked row's rule into the editor, using an empty string when none is stored.
        /// Setting Text here does not write anything back to the row.
        /// </summary>
        public void LineClick()
        {
            try
            {
                if (Row == null)
                {
                    return;
                }
                var rule = Common.Utils.Converter.Convert<string>(Row["UNIT_PRICE_RULE"] == null ? "" : Row["UNIT_PRICE_RULE"]);
                WeightPriceRule.Text = rule ==null? "" : rule;
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// 添加一行
        /// </summary>
        public void AddLine()
        {
            if (DataTable == null)
            {
                return;
            }
            DataRow row = DataTable.NewRow();
            DataTable.Rows.Add(row);

            // Rebuilds the table from its default view and assigns it through the property,
            // raising the change notification so bound grids refresh. The copy is a new DataTable,
            // so a previously held Row still points into the old one.
            DataTable = DataTable.DefaultView.ToTable();
        }

        /// <summary>
        /// 删除一行
        /// </summary>
        public void DeleteLine()
        {
            // Checked rows, whose IsSelected cell reads True, are gathered first and removed after
            // the loop, so Rows is not modified while it is being enumerated.
            List<DataRow> dataRows = new List<DataRow>();
            foreach (DataRow dr in DataTable.Rows)
            {
                if (dr["IsSelected"].ToString().Equals("True"))
                {
                    dataRows.Add(dr);
                }
            }

            foreach (DataRow dr in dataRows)
            {
                DataTable.Rows.Remove(dr);
            }
        }

        /// <summary>
        /// 初始化重量段DataTable
        /// </summary>
        void InitWeightDataTable()
        {
            // Segment columns are WEIGHT_BEGIN, WEIGHT_END and UNIT_PRICE plus a selection column;
            // GenerateWeightRule and AnalysisPriceRule use these names.
            WeightDataTable = new DataTable();
            WeightDataTable.Columns.AddRange(new DataColumn[] {
                DataColumnUtils.IsSelectedDefaultFalse,
                DataColumnUtils.Create("WEIGHT_BEGIN"),
                DataColumnUtils.Create("WEIGHT_END"),
                DataColumnUtils.Create("UNIT_PRICE"),
            });
        }

        /// <summary>
        /// 添加一行重量段
        /// </summary>
        public void AddWeightLine()
        {
            DataRow row = WeightDataTable.NewRow();

            WeightDataTable.Rows.Add(row);

            // Uses the same copy-and-reassign step as AddLine so the weight grid refreshes.
            WeightDataTable = WeightDataTable.DefaultView.ToTable();
        }

        /// <summary>
        /// 删除一行
        /// </summary>
        public void DeleteWeightLine()
        {
            // Uses the same two-pass removal as DeleteLine, applied to the weight segment table.
            List<DataRow> dataRows = new List<DataRow>();
            foreach (DataRow dr in WeightDataTable.Rows)
            {
                if (dr["IsSelected"].ToString().Equals("True"))
                {
                    dataRows.Add(dr);
                }
            }

            foreach (DataRow dr in dataRows)
            {
                WeightDataTable.Rows.Remove(dr);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="win"></param>
        public void Save(Window win)
        {
            // An empty table and a missing client are checked before any row. Each row is then
            // validated, and the first failure shows a message and returns without posting
            // anything.
            if (DataTable == null || DataTable.Rows.Count.Equals(0))
            {
                MessageBox.Show(Language.Get("Lang.NoData"));
                return;
            }
            List<object> list = new List<object>();
            var dataList = DataTable.Rows;
            if (ClientId == null)
            {               
                MessageBox.Show(Language.Get("Lang.Alert.Required","Lang.Client"));
                return;
            }

            Dictionary<int?, bool> dic = new Dictionary<int?, bool>();

            foreach (DataRow dr in dataList)
            {
                var UnitPriceRule = "";
                // When Row is set and the == test on the two EXPRESS_MODEL_ID objects holds, the
                // editor text is sent as this row's rule; otherwise the row's own UNIT_PRICE_RULE
                // value is sent.
                if (this.Row != null && dr["EXPRESS_MODEL_ID"] == this.Row["EXPRESS_MODEL_ID"])
                {
                    UnitPriceRule = WeightPriceRule.Text;
                }
                else
                {
                    UnitPriceRule = Common.Utils.Converter.Convert<string>(dr["UNIT_PRICE_RULE"]);
                }

                var ExpressModelId = Common.Utils.Converter.Convert<int?>(dr["EXPRESS_MODEL_ID"]);
                var IsMonthTotalWeight = Common.Utils.Converter.Convert<int?>(dr["IS_MONTH_TOTAL_WEIGHT"]);
                var WeightLimit = Common.Utils.Converter.Convert<int?>(dr["WEIGHT_LIMIT"]);
                var UnitPrice = Common.Utils.Converter.Convert<decimal?>(dr["UNIT_PRICE"]);
                var Memo = Common.Utils.Converter.Convert<string>(dr["MEMO"]);

                if (ExpressModelId == null)
                {
                   
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.ExpressModel"));
                    return;
                }
                // A row with the month-total-weight flag set to 1 must carry a WeightLimit of zero
                // or more; other rows may leave it empty.
                if (IsMonthTotalWeight != null && IsMonthTotalWeight == 1)
                {

                    if (WeightLimit == null || WeightLimit < 0)
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.WeightLimit"));
                        return;
                    }
                }

                // A missing flag is sent as 0.
                if (IsMonthTotalWeight == null)
                {
                    IsMonthTotalWeight = 0;
                }



                var item = new { ExpressModelId, UnitPriceRule, UnitPrice, IsMonthTotalWeight, WeightLimit, Memo };
                list.Add(item);
            }
            // The body holds ClientId and Data, a list of objects with ExpressModelId,
            // UnitPriceRule, UnitPrice, IsMonthTotalWeight, WeightLimit and Memo. The variable sql
            // holds this JSON text, not a query.
            var data = new { ClientId, Data = list };

            var sql = JsonConvert.SerializeObject(data);

            // Only a Status of success shows the toast and sets DialogResult to true. Any other
            // status shows the returned Message and keeps the window open.
            var result = DataRequest.Post<int?>("/client/price", sql, 300000);
            if (result.Status == "success")
            {
                Toast.Show(Language.Get("Lang.SaveSuccess"));
                win.DialogResult = true;
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
            }
        }

        /// <summary>
        /// Builds function(param) text with one branch for each segment row that has a begin or end
        /// weight. Segments are validated inside the loop, and the first invalid one stops
        /// generation with a message, leaving the editor and Row unchanged.
        /// </summary>
        private void GenerateWeightRule()
        {
            try
            {
                if (WeightDataTable == null || WeightDataTable.Rows.Count == 0)
                {
                    return;
                }
                StringBuilder weightRule = new StringBuilder();
                weightRule.Append("function(param) { \r\n                            ");
                int num = 0;
                var weightRowsCount = WeightDataTable.Rows.Count;
                for (int i = 0; i < weightRowsCount; i++)
                {
                    var weightRow = WeightDataTable.Rows[i];
                    var weightBegin = Common.Utils.Converter.Convert<decimal?>(weightRow["WEIGHT_BEGIN"]);
                    var weightEnd = Common.Utils.Converter.Convert<decimal?>(weightRow["WEIGHT_END"]);
                    var unitPrice = Common.Utils.Converter.Convert<decimal?>(weightRow["UNIT_PRICE"]);



                    // A row with neither weight is skipped entirely, even if its price is empty or
                    // negative.
                    if (weightBegin != null || weightEnd != null)
                    {
                        if (unitPrice == null || unitPrice < 0)
                        {

                            MessageBox.Show(Language.Get("Lang.Msg.order.6"));
                            return;
                        }

                        // A comparison with a null operand is false, so a one-sided segment such
                        // as begin 5 with no end passes this check.
                        if (weightBegin < 0 || weightEnd < 0 || weightEnd < weightBegin)
                        {

                            MessageBox.Show(Language.Get("Lang.Msg.order.7"));
                            return;
                        }

                        if (weightBegin != null && weightEnd != null)
                        {
                            // num counts the branches written so far; each branch after the first
                            // gets an else prefix, so the branches form one if/else if chain.
                            if (num != 0) weightRule.Append("else ");

                            // With both bounds the range is half-open. Begin 0, end 1 and price 5
                            // produce if (param.weight >=0 && param.weight<1) returning {'result':
                            // 5}.
                            weightRule.Append("if (param.weight >=" + weightBegin.ToString() + " && param.weight<" + weightEnd.ToString() + ")\r\n\t    \t                        {\r\n\t      \t\t                        return {\r\n\t                                           'result': " + unitPrice.ToString() + "\r\n                                           }\r\n                                    }");
                            num++;
                        }
                        else if (weightBegin != null && weightEnd == null)
                        {
                            if (num != 0) weightRule.Append("else ");
                            // With only a begin weight, the segment covers every weight from begin
                            // upward.
                            weightRule.Append("if (param.weight >=" + weightBegin.ToString() + ")\r\n\t    \t                        {\r\n\t      \t\t                        return {\r\n\t                                           'result':  " + unitPrice.ToString() + "\r\n                                           }\r\n                                    }");
                            num++;
                        }
                        else if (weightBegin == null && weightEnd != null)
                        {
                            if (num != 0) weightRule.Append("else ");
                            // With only an end weight, the segment covers every weight below end.
                            weightRule.Append("if (param.weight <" + weightEnd.ToString() + ")\r\n\t    \t                        {\r\n\t      \t\t                        return {\r\n\t                                            'result': " + unitPrice.ToString() + "\r\n                                           }\r\n                                    }");
                            num++;
                        }
                    }

                }
                // Weights that match no branch, or every weight when no branch was written, return
                // a result of 0.
                if (num == 0)
                {
                    weightRule.Append("return {'result': 0 }\r\n                    ");
                }
                else
                {
                    weightRule.Append("else { return {'result': 0 } }\r\n                    ");
                }



                weightRule.Append("}");
                // Text is set in place and then copied into Row by hand, since the WeightPriceRule
                // setter does not run. Row must be selected; otherwise the exception is caught and
                // shown.
                WeightPriceRule.Text = weightRule.ToString();
                Row["UNIT_PRICE_RULE"] = WeightPriceRule.Text;
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }



        /// <summary>
        /// Copies the editor text into the selected row's UNIT_PRICE_RULE and does nothing when no
        /// row is selected.
        /// </summary>
        private void ChangeDocument()
        {
            try
            {
                if (Row == null)
                {
                    return;
                }
                Row["UNIT_PRICE_RULE"] = WeightPriceRule.Text;
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// Passes the current editor text to the test window's view model through its DataContext
        /// and shows the window modally; the dialog result is not used.
        /// </summary>
        private void TestWeightRule()
        {
            try
            {
                TestWeightRuleWindow win = new TestWeightRuleWindow();
                (win.DataContext as TestWeightWindowViewModel).WeightRule = WeightPriceRule.Text;
                if (win.ShowDialog() == true)
                {

                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }



        /// <summary>
        /// Rebuilds WeightDataTable from the selected row's rule text, the reverse of
        /// GenerateWeightRule. All whitespace is stripped first, so else if becomes elseif, which
        /// the second regex alternative spells out.
        /// </summary>
        private void AnalysisPriceRule()
        {
            try
            {
                if (Row == null)
                {
                    return;
                }

                var UnitPriceRule = Common.Utils.Converter.Convert<string>(Row["UNIT_PRICE_RULE"]);
                if (string.IsNullOrWhiteSpace(UnitPriceRule))
                {
                    return;
                }

                UnitPriceRule = Regex.Replace(UnitPriceRule, @"\s", "");

                WeightDataTable.Clear();
                // Each lazy match runs from the previous position through one if(...){ up to the
                // first closing brace after it. For generated segments (0,1,5) and (1,none,8), the
                // matches are
                // function(param){if(param.weight>=0&&param.weight<1){return{'result':5} and
                // }elseif(param.weight>=1){return{'result':8}. The final else contains no if, so
                // it yields no row.
                Regex reg1 = new Regex(@".*?if(.*?){.*?}.*?|.*?elseif(.*?){.*?}.*?");
                MatchCollection mc1 = reg1.Matches(UnitPriceRule);

                for (int i = 0; i < mc1.Count; i++)
                {
                    string itemStr = mc1[i].ToString();

                    DataRow newRow = WeightDataTable.NewRow();
                    var unitPrice = "return{'result':";
                    var unitPriceIndex = itemStr.IndexOf(unitPrice);
                    _ = itemStr.Length;
                    // The price is the text after return{'result': without its trailing brace, so
                    // 5} becomes 5.
                    var result = itemStr.Substring(unitPriceIndex + unitPrice.Length);
                    result = result.Substring(0, result.Length - 1);
                    newRow["UNIT_PRICE"] = Common.Utils.Converter.Convert<decimal?>(result);

                    // Only the condition text before return is kept for the weight parsing below.
                    itemStr = itemStr.Substring(0, unitPriceIndex);
                    // reg2 finds number-like tokens, and the first match in each condition part is
                    // taken as its weight.
                    Regex reg2 = new Regex(@"[0]|(\-?)(([1-9][0-9]*)|(([0]\.\d{1,2}|[1-9][0-9]*\.\d{1,2})))");

                    // A two-sided condition is split at && and each side is read on its own. In
                    // the example, >=0 sets WEIGHT_BEGIN to 0 and <1 sets WEIGHT_END to 1.
                    if (itemStr.Contains("&&"))
                    {
                        var andList = itemStr.Split(new string[] { "&&" }, StringSplitOptions.None);
                        var andItem0 = andList[0];
                        MatchCollection mc2 = reg2.Matches(andItem0);
                        if (mc2.Count > 0)
                        {
                            var w = mc2[0].ToString();
                            w=w==null||w=="" ? "0" :w;
                            addWeight(newRow, andItem0, w);

                        }

                        var andItem1 = andList[1];
                         mc2 = reg2.Matches(andItem1);
                        if (mc2.Count > 0)
                        {
                            var w = mc2[0].ToString();
                            w = w == null || w == "" ? "0" : w;
                            addWeight(newRow, andItem1, w);

                        }


                    }

                    // The first number in the whole condition is applied as well. For a one-sided
                    // condition this is the only weight set: >=1 sets WEIGHT_BEGIN to 1.
                    MatchCollection mc = reg2.Matches(itemStr);

                    if (mc.Count > 0)
                    {
                        var w = mc[0].ToString();
                        w = w == null || w == "" ? "0" : w;
                        addWeight(newRow, itemStr, w);
                    }



                    WeightDataTable.Rows.Add(newRow);

                }



            }
            catch (Exception)
            {

                throw;
            }


        }

        /// <summary>
        /// Decides whether weight is a begin or end bound from where its first occurrence sits
        /// relative to the operator. A number after &gt; or &gt;= is a begin bound and one before
        /// it an end bound; a number after &lt; is an end bound and one before it a begin bound.
        /// The &gt; forms are checked before &lt;.
        /// </summary>
        private void addWeight(DataRow r, string item, string weight)
        {
            var weightIndex = item.IndexOf(weight);
            if (item.Contains(">="))
            {
                var weightIndexBegin = item.IndexOf(">=");
                if (weightIndex > weightIndexBegin)
                {
                    r["WEIGHT_BEGIN"] = Common.Utils.Converter.Convert<decimal?>(weight);
                }
                else
                {
                    r["WEIGHT_END"] = Common.Utils.Converter.Convert<decimal?>(weight);
                }
            }
            else if (item.Contains(">"))
            {
                var weightIndexBegin = item.IndexOf(">");
                if (weightIndex > weightIndexBegin)
                {
                    r["WEIGHT_BEGIN"] = Common.Utils.Converter.Convert<decimal?>(weight);
                }
                else
                {
                    r["WEIGHT_END"] = Common.Utils.Converter.Convert<decimal?>(weight);
                }
            }
            else if (item.Contains("<"))
            {
                var weightIndexBegin = item.IndexOf("<");
                if (weightIndex > weightIndexBegin)
                {
                    r["WEIGHT_END"] = Common.Utils.Converter.Convert<decimal?>(weight);
                }
                else
                {
                    r["WEIGHT_BEGIN"] = Common.Utils.Converter.Convert<decimal?>(weight);
                }
            }
            else if (item.Contains("<"))
            {
                var weightIndexBegin = item.IndexOf("<=");
                if (weightIndex > weightIndexBegin)
                {
                    r["WEIGHT_END"] = Common.Utils.Converter.Convert<decimal?>(weight);
                }
                else
                {
                    r["WEIGHT_BEGIN"] = Common.Utils.Converter.Convert<decimal?>(weight);
                }
            }

        }

    
        #endregion

        #endregion
    }
}
