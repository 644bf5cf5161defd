/*
 * Maps every row of the organization table from DataProvider.LoadOrganization onto an
 * OrganizationModel, keeping table order. The models are returned as a list, with an optional
 * empty item first. The array size comes from the row count, so an empty table yields an empty
 * list, or only the placeholder.
 */
using Common;
using Common.Utils;
using TELREBEX.Base.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELREBEX.Base.Data
{
    public class Organization : CollectionMarkupExtension<OrganizationModel>
    {
        public override IList<OrganizationModel> ProvideValue()
        {
            var dt = DataProvider.LoadOrganization();
            var models = new OrganizationModel[dt.Rows.Count];
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                // Every named column must exist in the row, or the indexer throws. ID is read as a
                // nullable int, TYPE and STATUS as short, and both dates as non-nullable DateTime,
                // so changing a column's type means changing its matching Convert call.
                models[i] = new OrganizationModel
                {
                    Id = dt.Rows[i]["ID"].Convert<int?>(),
                    Name = dt.Rows[i]["NAME"].Convert<string>(),
                    Alias = dt.Rows[i]["ALIAS"].Convert<string>(),
                    Type = dt.Rows[i]["TYPE"].Convert<short>(),
                    Address = dt.Rows[i]["ADDRESS"].Convert<string>(),
                    Contact = dt.Rows[i]["CONTACT"].Convert<string>(),
                    Phone = dt.Rows[i]["PHONE"].Convert<string>(),
                    CreateUser = dt.Rows[i]["CREATE_USER"].Convert<string>(),
                    CreateDate = dt.Rows[i]["CREATE_DATE"].Convert<DateTime>(),
                    ModifyUser = dt.Rows[i]["MODIFY_USER"].Convert<string>(),
                    ModifyDate = dt.Rows[i]["MODIFY_DATE"].Convert<DateTime>(),
                    Status =dt.Rows[i]["STATUS"].Convert<short>(),
                    Memo =dt.Rows[i]["MEMO"].Convert<string>()
                };
            }
            var list = models.ToList();
            if (Optional)
            {
                // The placeholder sets only Name, so Id and every other property keep their
                // defaults. Code that reads the selected model must expect an item that came from
                // no table row.
                list.Insert(0, new OrganizationModel{ Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
