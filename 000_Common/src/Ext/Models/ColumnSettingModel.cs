using System;
using System.Collections.Generic;

namespace Common.Ext.Models
{
    /// <summary>
    /// The saved column layouts, by grid id (ColumnManager.Id).
    /// </summary>
    [Serializable]
    public class ColumnSettingModel
    {
        public ColumnSettingModel()
        {
            Setting = new Dictionary<string, List<Column>>();
        }

        public Dictionary<string, List<Column>> Setting { get; set; }
    }
}
