/*
 * Supplies static lookup loaders for DataProvider, each returning a DataTable or list built from
 * one database query or one service POST through DataRequest. Most methods run a fixed SQL select,
 * filter on a status value and sort names with Oracle NLSSORT using SCHINESE_PINYIN_M, so lists
 * come back in pinyin order. The config-driven loaders find a t_config row whose key is localized
 * text from Language.Get. They then either split its comma-separated VALUE into a single "Name"
 * column or parse it as a JSON array. None of the methods use shared fields, so they can be called
 * in any order.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models;
using Common;
using Common.Models;
using Common.Utils;

namespace TELREBEX.Base
{
    public partial class DataProvider
    {
        #region 基本设置
        #region 根据系统参数取值

        /// <summary>
        /// Reads the t_config row keyed by the localized text for Lang.Config.Key.2 and turns its
        /// comma-separated VALUE into a one-column "Name" table. Single quotes in that text are
        /// doubled so it stays one SQL literal. Example: VALUE "Air, ,Sea " splits into "Air", " "
        /// and "Sea "; the blank entry is skipped and the others are trimmed, giving rows "Air" and
        /// "Sea". A call with no arguments binds to this overload, not to the one taking state.
        /// </summary>
        public static DataTable LoadOrderCostType()
        {
            var sql = $@" SELECT KEY,VALUE FROM t_config where key = '{Language.Get("Lang.Config.Key.2")?.Replace("'", "''")}'";
            Dictionary<string, object> result = DataRequest.QueryDictionary(sql);
            // A null query result is treated as an empty value; otherwise the dictionary's VALUE
            // entry is converted to text.
            var key = Common.Utils.Converter.Convert<string>(result == null ? "" : result["VALUE"]);
            DataTable dt = new DataTable();
            // An empty or whitespace value still returns a table with the Name column but no rows,
            // so callers always get the same schema.
            if (string.IsNullOrWhiteSpace(key))
            {
                dt.Columns.Add("Name", typeof(string));
                return dt;
            }
            var types = key.Split(',');
            dt = new DataTable();
            dt.Columns.Add("Name", typeof(string));
            foreach (var type in types)
            {
                var dr = dt.NewRow();
                var name = Common.Utils.Converter.Convert<string>(type);
                // A row is created for every entry but only added when the entry has
                // non-whitespace text, so ",," or a trailing comma produces no row.
                if (!string.IsNullOrWhiteSpace(name))
                {
                    dr["Name"] = name.Trim();
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }

        /// <summary>
        /// Same split-into-Name-rows logic as LoadOrderCostType, but it reads the config key
        /// localized from Lang.Config.Key.1; the state argument is not used.
        /// </summary>
        public static DataTable LoadOrderFeeType(object state = null)
        {
            DataTable dt = new DataTable();
            var sql = $@" SELECT KEY,VALUE FROM t_config where key = '{Language.Get("Lang.Config.Key.1")?.Replace("'", "''")}'";
            var result = DataRequest.QueryDictionary(sql);
            var key = Common.Utils.Converter.Convert<string>(result == null ? "" : result["VALUE"]);
            if (string.IsNullOrWhiteSpace(key))
            {
                dt.Columns.Add("Name", typeof(string));
                return dt;
            }
            var types = key.Split(',');
            dt.Columns.Add("Name", typeof(string));
            foreach (var type in types)
            {
                var dr = dt.NewRow();
                var name = Common.Utils.Converter.Convert<string>(type);
                if (!string.IsNullOrWhiteSpace(name))
                {
                    dr["Name"] = name.Trim();
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }
        /// <summary>
        /// Overload with an unused state argument that runs the same query and split as the
        /// parameterless LoadOrderCostType; it is chosen only when an argument is passed.
        /// </summary>
        public static DataTable LoadOrderCostType(object state = null)
        {
            var sql = $@" SELECT KEY,VALUE FROM t_config where key = '{Language.Get("Lang.Config.Key.2")?.Replace("'", "''")}'";
            Dictionary<string, object> result = DataRequest.QueryDictionary(sql);
            var key = Common.Utils.Converter.Convert<string>(result == null ? "" : result["VALUE"]);
            DataTable dt = new DataTable();
            if (string.IsNullOrWhiteSpace(key))
            {
                dt.Columns.Add("Name", typeof(string));
                return dt;
            }
            var types = key.Split(',');
            dt = new DataTable();
            dt.Columns.Add("Name", typeof(string));
            foreach (var type in types)
            {
                var dr = dt.NewRow();
                var name = Common.Utils.Converter.Convert<string>(type);
                if (!string.IsNullOrWhiteSpace(name))
                {
                    dr["Name"] = name.Trim();
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }

        /// <summary>
        /// Parses the config value for Lang.Config.Key.4 as a JSON array, producing one
        /// OrderAutoTrack per element from its action, trackingName, status, trackingStatus and
        /// trackingAlias properties. Unlike the split loaders, it queries a DataTable and reads
        /// only the first row's VALUE.
        /// </summary>
        public static List<OrderAutoTrack> LoadOrderAutoTrack(object state = null)
        {
            var sql = $@" SELECT KEY,VALUE FROM t_config where key = '{Language.Get("Lang.Config.Key.4")?.Replace("'", "''")}'";
            var dtl= DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
            var key = "";
            if (dtl != null && dtl.Rows.Count>0)
            {
                key = Common.Utils.Converter.Convert<string>(dtl.Rows[0]["VALUE"]);
            }
            // The explicit cast to JArray throws InvalidCastException if the value parses to a
            // JSON object or scalar instead of an array.
            JArray types = (JArray)JsonConvert.DeserializeObject(key);

            List<OrderAutoTrack> result = new List<OrderAutoTrack>();
            // A null parse result returns null rather than an empty list, so callers must check
            // for null; an empty array [] returns an empty list.
            if (types != null)
            {
                foreach (var item in types)
                {
                    OrderAutoTrack track = new OrderAutoTrack();
                    track.Action= Common.Utils.Converter.Convert<string>(item["action"]);
                    track.TrackingName= Common.Utils.Converter.Convert<string>(item["trackingName"]);
                    track.AutoAdd = Common.Utils.Converter.Convert<bool?>(item["status"]);

                    // A missing or empty trackingStatus is written back into the parsed element as
                    // 0 before conversion, so {"action":"a","trackingStatus":""} gets
                    // TrackingStatus 0. The change only touches the in-memory JArray, not the
                    // stored config row.
                    if (item["trackingStatus"]==null|| item["trackingStatus"].ToString()=="")
                    {
                        item["trackingStatus"] = 0;
                    }

                    track.TrackingStatus = Common.Utils.Converter.Convert<int?>
                      (
                      item["trackingStatus"] == null? 0: item["trackingStatus"]
                      );
                    track.TrackingAlias = Common.Utils.Converter.Convert<string>(item["trackingAlias"]);
                    result.Add(track);
                }
                return result;
            }
            else
            {
                return null;
            }

        }


        #endregion

        #region 定时任务


        /// <summary>
        /// 定时任务
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public static DataTable LoadSchedule(object state = null)
        {
            // LIKE 'JOB.%' matches every t_config key that begins with "JOB." followed by any
            // text, and each match is returned as a key/value row.
            var sql = $"select t.key,t.value from t_config t where t.key like 'JOB.%'";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }
        #endregion
        #endregion
     

        /// <summary>
        /// 角色
        /// </summary>
        /// <returns></returns>
        public static DataTable LoadRole()
        {
            // Only roles with status 1 are returned; NLSSORT with SCHINESE_PINYIN_M orders Chinese
            // names by pinyin rather than by character code.
            var sql = @"
            select t.id,
                    t.name,
                    t.description,
                    t.permission,
                    t.create_user,
                    t.create_date,
                    t.modify_user,
                    t.modify_date,
                    t.status
                from t_role t where status = 1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }
        /// <summary>
        /// 机构
        /// </summary>
        /// <returns></returns>
        public static DataTable LoadOrganization(object state = null)
        {
            // Returns organizations with status 1 in pinyin order. This overload takes an unused
            // state argument and runs the same query as the parameterless LoadOrganization, which
            // is the one a call with no arguments binds to.
            var sql = @"
                select t.id,
                        t.name,
                        t.alias,
                        t.type,
                        t.address,
                        t.contact,
                        t.phone,
                        t.create_user,
                        t.create_date,
                        t.modify_user,
                        t.modify_date,
                        t.status,
                        t.memo
                    from t_organization t
                    where t.status = 1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

        /// <summary>
        /// 获取费用类型
        /// </summary>
        /// <returns></returns>
        public static DataTable LoadReplenishmentType()
        {
            // DISTINCT returns each charge type once, and the alias TYPE names the single result
            // column.
            var sql = "select distinct(type) TYPE FROM t_charge order by nlssort(type,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

        public static DataTable LoadExpressModelGroup()
        {
            // Returns each non-null express_model_group once, in pinyin order, as column "name".
            // It passes true as the second Query argument, where the other loaders pass
            // DataColumnUtils.IsSelectedDefaultFalse.
            var sql = $@" select distinct (t.express_model_group) name
                                         from t_express_model t
                                        where t.express_model_group is not null order by nlssort(t.express_model_group,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, true); ;
        }
        public static DataTable LoadSupplierCost(object state = null)
        {
            // Reads t_price rows with type 2 and status 1. LoadPrice selects the same columns with
            // type 1, so the type value alone separates the two lists.
            var sql = @"
            select t.id,
                    t.name,
                    t.customs_fee,
                    t.fuel_fee,
                    t.discount,
                    t.create_user,
                    t.create_date,
                    t.modify_user,
                    t.modify_date,
                    t.status,
                    t.memo
                from t_price t
                where t.status = 1 and t.type=2 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }
        public static List<ServiceProviderConnectionMessage> LoadConnectedServiceProvider()
        {
            // Posts an empty body to the provider-config endpoint with 300*1000 (300000) as the
            // third argument, the same value LoadConnectedTrackNetwrok uses.
            var res = DataRequest.Post<List<ServiceProviderConnectionMessage>>("/data/config/privder/api", "", 300*1000);
            // Only a Status of exactly "success" (case-sensitive) returns the decoded list; any
            // other status returns null.
            if (res.Status == "success")
            {
                return res.Data;
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// 获取客户报价
        /// </summary>
        /// <returns></returns>
        public static DataTable LoadPrice()
        {
            var sql = @"
            select t.id,
                    t.name,
                    t.customs_fee,
                    t.fuel_fee,
                    t.discount,
                    t.create_user,
                    t.create_date,
                    t.modify_user,
                    t.modify_date,
                    t.status,
                    t.memo
                from t_price t
                where t.status = 1 and t.type=1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

        public static DataTable LoadCurrency()
        {
            // Returns currencies with their exchange rates, sorted by plain name order rather than
            // pinyin, with no status filter.
            var sql = "select t.name, t.exchange_rate from t_currency t order by t.name";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }


        /// <summary>
        /// 获取用户
        /// </summary>
        /// <returns></returns>
        public static DataTable LoadUser()
        {
            // Returns every user regardless of status, in pinyin order of name.
            var sql = @"select
                            u.id,
                            u.account,
                            u.name,
                            u.create_date
                            from t_user u
                            order by nlssort(u.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

        /// <summary>
        /// 获取已连接的跟踪网站
        /// </summary>
        /// <returns></returns>
        public static DataTable LoadOrderTrack()
        {
            // The "where 1 = 1" clause filters nothing, so every tracking configuration is
            // returned.
            var sql = @"select t.id, t.code, t.name, t.alias, t.tracking_status
                                  from t_tracking_config t
                                 where 1 = 1
                                 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }



        /// <summary>
        /// 获取物流分类规则
        /// </summary>
        /// <returns></returns>
        public static DataTable LoadSortingRule()
        {
            // Returns sorting rules with status 1 in pinyin order, including the rule column
            // itself.
            var sql = @"
                select t.id,
                        t.name,
                        t.description,
                        t.rule,
                        t.status,
                        t.create_user,
                        t.create_date,
                        t.modify_user,
                        t.modify_date
                    from t_sorting_rule t
                    where t.status = 1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

        /// <summary>
        /// 获取物流模板
        /// </summary>
        /// <returns></returns>
        public static DataTable LoadExpressModel()
        {
            // Reads status-1 rows from T_PRODUCT_CHANNEL; with no ORDER BY, row order is whatever
            // the database returns.
            var sql = @"
                     SELECT T.ID,
                            T.CODE,
                            T.NAME,
                            T.COUNTRY_ID,
                            T.DESCRIPTION,
                            T.EXTRACTION_TIME,
                            T.IS_CHARGED,
                            T.STATUS,
                            T.MEMO,
                            T.TYPE,
                            T.DELIVERY_TYPE,
                            T.CREATE_USER,
                            T.CREATE_DATE,
                            T.MODIFY_USER,
                            T.MODIFY_DATE
                        FROM T_PRODUCT_CHANNEL T
                        WHERE T.STATUS = 1";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }
        /// <summary>
        /// Builds a Name/Website/IsSelected table from the tracking-network service's key/value
        /// map. On success, the first row is a placeholder with the localized Lang.None text in
        /// both Name and Website, followed by one row per entry; a map {X: Y} yields two rows. A
        /// non-success status, or any exception such as a failed request or a null value, returns
        /// null.
        /// </summary>
        public static DataTable LoadConnectedTrackNetwrok()
        {
            try
            {

                DataTable track = new DataTable();
                track.Columns.Add("Name", typeof(string));
                track.Columns.Add("Website", typeof(string));
                track.Columns.Add("IsSelected", typeof(bool));
                var res = DataRequest.Post<Dictionary<object, object>>("/data/config/tracking/network","", 300 * 1000);
                if (res.Status == "success")
                {

                    DataRow first = track.NewRow();

                    // IsSelected starts false on every row, the placeholder included, so nothing
                    // is preselected.
                    first["IsSelected"] = false;
                    first["Name"] = Language.Get("Lang.None");
                    first["Website"] = Language.Get("Lang.None");

                    track.Rows.Add(first);

                    // Each key and value is turned into text with ToString before conversion; the
                    // dictionary's enumeration order decides the row order after the placeholder.
                    foreach (KeyValuePair<object, object> kv in res.Data)
                    {

                        DataRow dr = track.NewRow();
                        dr["IsSelected"] = false;
                        dr["Name"] = Common.Utils.Converter.Convert<string>(kv.Key.ToString());
                        dr["Website"] = Common.Utils.Converter.Convert<string>(kv.Value.ToString());
                        track.Rows.Add(dr);
                    }
                    return Common.Utils.Converter.Convert<DataTable>(track);
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }

        }
        public static DataTable LoadClient()
        {
            // Returns clients with status 2, unlike the status 1 filter used by the other loaders,
            // and skips any client whose name is null.
            var sql = @"
                    select u.id,
                           u.name,
                           u.create_date,
                           u.manager_name,
                           u.email,
                           u.mobile_phone,
                           u.source,
                           u.type,
                           u.settlement_mode,
                           u.settler_name,
                           u.qq,
                           u.wechat,
                           u.msn,
                           u.skype,
                           u.telephone,
                           u.fax,
                           u.feature,
                           u.credit_status,
                           u.credit_limit,
                           u.paydays,
                           u.create_user,
                           u.modify_user,
                           u.modify_date,
                           u.status,
                           u.memo,
                           u.print_pick,
                           u.auth_id
                      from t_client u
                     where u.status = 2  and u.name is not null
                     order by nlssort(u.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

        public static DataTable LoadServiceProvider(object state = null)
        {
            // Returns all service providers whatever their status, in pinyin order of name.
            var sql = @"
                    select t.id,
                            t.name,
                            t.address,
                            t.contact,
                            t.phone,
                            t.account,
                            t.status,
                            t.memo
                    from t_service_provider t order by nlssort(name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

        /// <summary>
        /// 服务类型
        /// </summary>
        /// <returns></returns>
        public static DataTable LoadServiceType(object state = null)
        {
            // Returns service types with status 1 in pinyin order, along with their api_code and
            // service_provider_id columns.
            var sql = @"
                select t.id,
                        t.name,
                        t.create_user,
                        t.create_date,
                        t.modify_user,
                        t.modify_date,
                        t.status,
                        t.memo,
                        t.api_code,
                        t.service_provider_id
                    from t_service_type t
                    where status = 1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

        /// <summary>
        /// 目的地
        /// </summary>
        /// <returns></returns>
        public static DataTable LoadDestination()
        {
            // Selects every t_country column, so the table's shape follows the table definition;
            // rows are ordered by the pinyin of cname.
            var sql = @"select t.*
                                  from t_country t
                                 order by nlssort(t.cname, 'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }

        /// <summary>
        /// 机构
        /// </summary>
        /// <returns></returns>
        public static DataTable LoadOrganization()
        {
            // Parameterless overload chosen by calls with no arguments; it runs the same query as
            // the state-taking overload above.
            var sql = @"
                select t.id,
                        t.name,
                        t.alias,
                        t.type,
                        t.address,
                        t.contact,
                        t.phone,
                        t.create_user,
                        t.create_date,
                        t.modify_user,
                        t.modify_date,
                        t.status,
                        t.memo
                    from t_organization t
                    where t.status = 1 order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')";
            return DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
        }
    }
}
