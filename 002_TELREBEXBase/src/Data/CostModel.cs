/*
 * Builds the cost-type choices from the comma-separated value stored under key cost.type in
 * t_config, turning each piece into an ExpressModel with only Name set. The text passes through a
 * one-column DataTable before it becomes the result list, and Optional is not consulted.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common;
using Common.Models;
using Common.Utils;
using TELREBEX.Base.Models;

namespace TELREBEX.Base.Data
{
    public class CostModel : CollectionMarkupExtension<ExpressModel>
    {
        public override IList<ExpressModel> ProvideValue()
        {
            DataTable dt = null;
            //改为配置
            var queryString = string.Format("select t.value from t_config t where t.key='cost.type'");
            var value = DataRequest.QueryOne<string>(queryString, null);
            // Split keeps empty pieces and does not trim, so "A,,B" yields three entries with an
            // empty middle name.
            var arrV = value.Split(',');
            dt = new DataTable();
            dt.Columns.Add("Name", typeof(string));
            foreach (var item in arrV)
            {
                var row = dt.NewRow();
                row["Name"] = Converter.Convert<string>(item);
                dt.Rows.Add(row);
            }          

            var result = new ExpressModel[dt.Rows.Count];
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                result[i] = new ExpressModel()
                {                    
                    Name = Converter.Convert<string>(dt.Rows[i]["NAME"])
                };
            }
            return result.ToList();
        }
    }
}
