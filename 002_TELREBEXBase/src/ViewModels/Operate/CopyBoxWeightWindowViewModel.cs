/*
 * A view model for a window that edits the actual weight and dimensions of packing boxes for one
 * order and saves them as a batch. Query loads a single packing-list row by BoxId into DataTable
 * and proposes the next box number. GeneratePackNoList replaces the table's rows with a numbered
 * series of boxes. AddSKULine and DeleteSKULine add or remove single rows. SaveBoxsWeight checks
 * every row and posts them all to "/order/batchUpdateBox". DataTable and Map must be set before
 * the generate, add and delete commands run, because those commands dereference both without a
 * null check.
 */
using System.Windows;
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Commands;
using System.Data;
using Common;
using Common.UIs.Windows;
using TELREBEX.Base.Data;
using Common.Utils;
using Newtonsoft.Json;
using TELREBEX.Base.Models.Settings;

namespace TELREBEX.Base.ViewModels.Operate
{
    public class CopyBoxWeightWindowViewModel : NotificationObject
    {
        #region 命令

        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand QueryCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 点击生成按钮
        /// </summary>
        public DelegateCommand GeneratePackNoListCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 单条添加命令
        /// </summary>
        public DelegateCommand AddBoxsLineCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 单条删除命令
        /// </summary>
        public DelegateCommand DeleteBoxsLineCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        public DelegateCommand<Window> SaveCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 关闭窗口命令
        /// </summary>
        public DelegateCommand<Window> CloseCommand
        {
            get;
            private set;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 语音设置
        /// </summary>
        private SpeechSettingModel _speechSettingModel;

        /// <summary>
        /// Read by TipAndSpeech for every spoken message, and its CheckWeight section supplies the
        /// save success and failure phrases; the constructor loads it through SerializeUtils.Get.
        /// </summary>
        public SpeechSettingModel SpeechSettingModel
        {
            get { return _speechSettingModel; }
            set
            {
                _speechSettingModel = value;
                RaisePropertyChanged(() => SpeechSettingModel);
            }
        }
        /// <summary>
        /// 订单ID
        /// </summary>
        private long? _orderId;

        public long? OrderId
        {
            get { return _orderId; }
            set
            {
                _orderId = value;
                RaisePropertyChanged(() => OrderId);
            }
        }

        /// <summary>
        /// 箱号ID
        /// </summary>
        private long? _boxId;

        /// <summary>
        /// Only Query reads this; when it is null the SQL filters on id 0.
        /// </summary>
        public long? BoxId
        {
            get { return _boxId; }
            set
            {
                _boxId = value;
                RaisePropertyChanged(() => BoxId);
            }
        }

        /// <summary>
        ///数据源
        /// </summary>
        private DataTable _dataTable;

        /// <summary>
        /// Assigning a new table raises PropertyChanged so the bound grid rebinds; adding, removing
        /// or editing rows inside the existing table does not pass through this setter.
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged(() => DataTable);
            }
        }

        /// <summary>
        /// 当前行
        /// </summary>
        private DataRowView _row;

        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged(() => Row);
            }
        }
        /// <summary>
        /// 箱号开始数量
        /// </summary>
        private int? _beginBoxNum;

        /// <summary>
        /// First number of the generated series; Query sets it to one past the trailing digits of
        /// BoxNum, and GeneratePackNoList rejects null or negative values and any value above
        /// EndBoxNum.
        /// </summary>
        public int? BeginBoxNum
        {
            get { return _beginBoxNum; }
            set
            {
                _beginBoxNum = value;
                RaisePropertyChanged(() => BeginBoxNum);
            }
        }

        /// <summary>
        ///箱号结束数量
        /// </summary>
        private int? _endBoxNum;

        public int? EndBoxNum
        {
            get { return _endBoxNum; }
            set
            {
                _endBoxNum = value;
                RaisePropertyChanged(() => EndBoxNum);
            }
        }

        /// <summary>
        /// 箱号
        /// </summary>
        private string _boxNum;

        /// <summary>
        /// Template for generated box numbers: its trailing digits give the zero-padding width and
        /// the rest gives the prefix.
        /// </summary>
        public string BoxNum
        {
            get { return _boxNum; }
            set
            {
                _boxNum = value;
                RaisePropertyChanged(() => BoxNum);
            }
        }

        /// <summary>
        /// 长
        /// </summary>
        private decimal? _length;

        public decimal? Length
        {
            get { return _length; }
            set
            {
                _length = value;
                RaisePropertyChanged(() => Length);
            }
        }

        /// <summary>
        /// 宽
        /// </summary>
        private decimal? _width;

        public decimal? Width
        {
            get { return _width; }
            set
            {
                _width = value;
                RaisePropertyChanged(() => Width);
            }
        }

        /// <summary>
        /// 高
        /// </summary>
        private decimal? _height;

        public decimal? Height
        {
            get { return _height; }
            set
            {
                _height = value;
                RaisePropertyChanged(() => Height);
            }
        }

        /// <summary>
        /// 重量
        /// </summary>
        private decimal? _weight;

        public decimal? Weight
        {
            get { return _weight; }
            set
            {
                _weight = value;
                RaisePropertyChanged(() => Weight);
            }
        }

        /// <summary>
        /// 窗口传递参数
        /// </summary>
        private Dictionary<string, object> _map;
        /// <summary>
        /// Read with the keys "packingNo", "actualWeight", "actualLength", "actualWidth" and
        /// "actualHeight"; the Dictionary indexer throws KeyNotFoundException if a key is absent,
        /// so all of them must be present before adding or generating rows.
        /// </summary>
        public Dictionary<string, object> Map
        {
            get
            {
                return _map;
            }
            set
            {
                _map = value;
                RaisePropertyChanged(() => Map);
            }
        }
        #endregion
        #region 构造函数

        /// <summary>
        /// The add and delete commands are bound to AddSKULine and DeleteSKULine; the two window
        /// commands take the Window as their command parameter so they can close it.
        /// </summary>
        public CopyBoxWeightWindowViewModel()
        {
            SpeechSettingModel = SerializeUtils.Get<SpeechSettingModel>();

            QueryCommand = new DelegateCommand(Query);
            GeneratePackNoListCommand = new DelegateCommand(GeneratePackNoList);
            AddBoxsLineCommand = new DelegateCommand(AddSKULine);
            DeleteBoxsLineCommand = new DelegateCommand(DeleteSKULine);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            SaveCommand = new DelegateCommand<Window>(SaveBoxsWeight);
        }
        #endregion

        #region 方法

        /// <summary>
        /// 提示并语音
        /// </summary>
        /// <param name="boxNumOrSku"></param>
        /// <param name="speakMessage"></param>
        private void TipAndSpeech(string boxNumOrSku, string speakMessage)
        {
            // Speaks the message asynchronously with the current speech settings; this method
            // shows nothing on screen.
            Utils.Speech.SpeakAsync(SpeechSettingModel, speakMessage);
        }

        /// <summary>
        /// 提取string中数字
        /// </summary>
        /// <param name="str">string</param>
        /// <returns></returns>
        public static string IsNumber(string str)
        {
            // Collects the run of digits at the end of the string by walking backwards until the
            // first non-digit. For example, "BOX007" gives "007", "A1B23" gives "23", and "BOX"
            // gives "".
            int length = str.Length;
            string results = "";
            for (int i = length - 1; i >= 0; i--)
            {
                if (!char.IsNumber(str, i))
                {
                    break;
                }
                results = str[i].ToString() + results;
            }
            return results;
        }

        /// <summary>
        /// 批量箱号生成
        /// </summary>

        public void GeneratePackNoList()
        {
            try
            {
                string boxStr;
                int length = 0;
                // Each invalid input ends the method silently, with no message, and leaves the
                // table untouched.
                if (BeginBoxNum == null || BeginBoxNum < 0)
                {
                    return;
                }
                if (EndBoxNum == null || EndBoxNum < 0)
                {
                    return;
                }
                if (BeginBoxNum > EndBoxNum)
                {
                    return;
                }
                if (BoxNum == null)
                {
                    return;
                }
                // The prefix is BoxNum with its trailing digits removed, or the whole BoxNum when
                // it has no trailing digits. For example, "BOX007" gives "BOX".
                boxStr = IsNumber(BoxNum) == "" ? BoxNum : BoxNum.Replace(IsNumber(BoxNum), "");
                if (!string.IsNullOrWhiteSpace(boxStr))
                {
                    // Width of the digit part, used for zero padding. "BOX007" gives 3. An
                    // all-digit BoxNum such as "123" leaves an empty prefix, so length stays 0 and
                    // no padding is applied.
                    length = BoxNum.Replace(boxStr, "").Length;
                }
                // Every existing row, including the one loaded by Query, is removed before the
                // series is built.
                DataTable.Rows.Clear();

                // Both bounds are inclusive. Begin 8 and End 10 produce three rows.
                for (int i = (int)BeginBoxNum; i <= EndBoxNum; i++)
                {
                    var newRow = DataTable.NewRow();

                    // A null ID marks the row as new in the payload that SaveBoxsWeight later
                    // sends.
                    newRow["ID"] = null;
                    //添加时添加信息
                    newRow["ORDER_ID"] = OrderId;
                    Converter.Convert<string>(Map["packingNo"] == null ? "" : Map["packingNo"]);
                    if (length > 0)
                    {
                        // Pads the number to the width of BoxNum's digits. With prefix "BOX" and
                        // length 3, i = 8 gives "BOX008". PadLeft never truncates, so i = 1000
                        // gives "BOX1000".
                        newRow["PACKING_NO"] = boxStr + i.ToString().PadLeft(length, '0');

                    }
                    else
                    {
                        // With no digit width, the number is appended as is. "BOX" with i = 8
                        // gives "BOX8".
                        newRow["PACKING_NO"] = boxStr + i.ToString();

                    }
                    // Each generated row copies the same weight and dimensions passed in through
                    // Map; a null entry stays null, and saving will then stop on that row.
                    newRow["ACTUAL_WEIGHT"] = Converter.Convert<decimal?>(Map["actualWeight"] == null ? null : Map["actualWeight"]);
                    newRow["ACTUAL_LENGTH"] = Converter.Convert<decimal?>(Map["actualLength"] == null ? null : Map["actualLength"]);
                    newRow["ACTUAL_WIDTH"] = Converter.Convert<decimal?>(Map["actualWidth"] == null ? null : Map["actualWidth"]);
                    newRow["ACTUAL_HEIGHT"] = Converter.Convert<decimal?>(Map["actualHeight"] == null ? null : Map["actualHeight"]);
                    DataTable.Rows.Add(newRow);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="win"></param>
        private void SaveBoxsWeight(Window win)
        {
            try
            {
                // A missing or empty table is reported by voice only, and nothing is posted.
                if (DataTable == null || DataTable.Rows.Count == 0)
                {
                    TipAndSpeech(string.Empty, Language.Get("Lang.Msg.WeightOrderMsg3"));
                    return;
                }

                List<object> list = new List<object>();

                // Validation and payload building share one pass, so the first invalid row stops
                // the save before any request is made.
                foreach (DataRow row in DataTable.Rows)
                {
                    decimal? actualweight = Converter.Convert<decimal?>(row["ACTUAL_WEIGHT"]);
                    decimal? actuallength = Converter.Convert<decimal?>(row["ACTUAL_LENGTH"]);
                    decimal? actualwidth = Converter.Convert<decimal?>(row["ACTUAL_WIDTH"]);
                    decimal? actualheight = Converter.Convert<decimal?>(row["ACTUAL_HEIGHT"]);

                    // Zero is accepted; only null or negative values are rejected. Each of the
                    // four checks has its own message.
                    if (actualweight == null || actualweight < 0M)
                    {
                        TipAndSpeech(string.Empty, Language.Get("Lang.Msg.WeightOrderMsg4"));
                        return;
                    }
                    if (actuallength == null || actuallength < 0M)
                    {
                        TipAndSpeech(string.Empty, Language.Get("Lang.Msg.WeightOrderMsg5"));
                        return;
                    }
                    if (actualwidth == null || actualwidth < 0M)
                    {
                        TipAndSpeech(string.Empty, Language.Get("Lang.Msg.WeightOrderMsg6"));
                        return;
                    }
                    if (actualheight == null || actualheight < 0M)
                    {
                        TipAndSpeech(string.Empty, Language.Get("Lang.Msg.WeightOrderMsg7"));
                        return;
                    }

                    // The property names of the anonymous object become the JSON field names.
                    // orderId comes from the view model, not from the row's ORDER_ID column.
                    var x = new
                    {
                        id = Converter.Convert<long?>(row["ID"]),
                        orderId = Converter.Convert<long?>(OrderId),
                        packingNo = Converter.Convert<string>(row["PACKING_NO"]),
                        actualWeight = actualweight,
                        actualLength = actuallength,
                        actualWidth = actualwidth,
                        actualHeight = actualheight
                    };
                    list.Add(x);
                }
                // All rows go in one JSON array in a single POST; the third argument, 300000, is
                // passed to DataRequest.Post unchanged.
                string data = JsonConvert.SerializeObject(list);
                Result<int?> result = DataRequest.Post<int?>("/order/batchUpdateBox", data, 300000);
                // Only the exact status "success" counts as success; any other status keeps the
                // window open and shows result.Message after the failure text.
                if (result.Status == "success")
                {
                    TipAndSpeech(string.Empty, SpeechSettingModel.CheckWeight.SaveSuccess);
                    win.Close();
                }
                else
                {
                    TipAndSpeech(string.Empty, SpeechSettingModel.CheckWeight.SaveFail);
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            catch (Exception)
            {
                // Any exception during validation, serialization or the request is reported only
                // by speech, and the window stays open.
                TipAndSpeech(string.Empty, Language.Get("Lang.Error"));
            }
        }
        /// <summary>
        /// 添加SKU的新的一行
        /// </summary>
        public void AddSKULine()
        {
            // Adds a blank-numbered row carrying the weight and dimensions from Map; the user
            // fills in PACKING_NO in the grid.
            var newRow = DataTable.NewRow();

            newRow["ID"] = null;
            //添加时添加信息
            newRow["ORDER_ID"] = OrderId;
            Converter.Convert<string>(Map["packingNo"] == null ? "" : Map["packingNo"]);
            newRow["PACKING_NO"] = "";
            newRow["ACTUAL_WEIGHT"] = Converter.Convert<decimal?>(Map["actualWeight"] == null ? null : Map["actualWeight"]);
            newRow["ACTUAL_LENGTH"] = Converter.Convert<decimal?>(Map["actualLength"] == null ? null : Map["actualLength"]);
            newRow["ACTUAL_WIDTH"] = Converter.Convert<decimal?>(Map["actualWidth"] == null ? null : Map["actualWidth"]);
            newRow["ACTUAL_HEIGHT"] = Converter.Convert<decimal?>(Map["actualHeight"] == null ? null : Map["actualHeight"]);
            DataTable.Rows.Add(newRow);
        }

        /// <summary>
        /// 删除SKU行
        /// </summary>
        public void DeleteSKULine()
        {
            // Rows are collected first and removed afterwards, because removing from
            // DataTable.Rows while a foreach is enumerating it throws InvalidOperationException.
            List<DataRow> boxsForDeleting = new List<DataRow>();
            foreach (DataRow row in DataTable.Rows)
            {
                // A row counts as selected only when its IsSelected value equals the string
                // "True".
                if (row["IsSelected"].Equals("True"))//勾选
                {

                    boxsForDeleting.Add(row);
                }
            }
            // Removed rows leave the table entirely, so the next save posts only the rows that
            // remain.
            foreach (var item in boxsForDeleting)
            {
                DataTable.Rows.Remove(item);
            }
        }
        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            // Both an order and a box number must be present before anything is queried, even
            // though the SQL itself filters only on BoxId.
            if (!OrderId.HasValue)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(BoxNum))
            {
                return;
            }

            // Generation starts at the number after the queried box, so "BOX007" proposes 8
            // onward. When BoxNum has no trailing digits ("" is not a number) or the digits
            // exceed int range, BeginBoxNum is left as it is.
            int boxNumber;
            if (int.TryParse(IsNumber(BoxNum), out boxNumber))
            {
                BeginBoxNum = boxNumber + 1;
            }
            try
            {

                // Selects one packing-list row by BoxId. NVL turns a null STATUS into 1 and null
                // flag columns into 0. The ACTUAL_* columns are the ones the grid edits and
                // SaveBoxsWeight reads.
                string sql = $@"
                         SELECT   PL.ID,
                                                       PL.ORDER_ID,
                                                       PL.PACKING_NO,
                                                       PL.WEIGHT,
                                                       PL.LENGTH,
                                                       PL.WIDTH,
                                                       PL.HEIGHT,
                                                       NVL(PL.STATUS, 1) AS STATUS,
                                                       PL.ACTUAL_WEIGHT,
                                                       PL.ACTUAL_LENGTH,
                                                       PL.ACTUAL_WIDTH,
                                                       PL.ACTUAL_HEIGHT,
                                                        PL.RESERVATION_NUM,
                                                        PL.AMAZON_TELREBEX_NUM,
                                                        NVL(PL.IS_CHARGED, 0) AS IS_CHARGED,
                                                        NVL(PL.IS_MAGNETIC, 0) AS IS_MAGNETIC,
                                                        NVL(PL.IS_DANGEROUS, 0) AS IS_DANGEROUS
                                                  FROM T_PACKING_LIST PL
                                                 WHERE 1 = 1  AND  pl.id = '{(BoxId == null ? 0 : BoxId)}'
                        ";
                // Replaces the whole table. DataColumnUtils.IsSelectedDefaultFalse is passed along
                // for the IsSelected column that DeleteSKULine reads.
                DataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);

            }
            catch (Exception ex)
            {
                // On failure, the error text is shown and DataTable keeps its previous value.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="win"></param>
        public void CloseWindown(Window win)
        {
            // Closes without saving; rows generated or edited since the last save are discarded
            // with the view model's table.
            win.Close();
        }
        #endregion
    }
}
