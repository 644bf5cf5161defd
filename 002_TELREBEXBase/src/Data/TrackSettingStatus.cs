/*
 * Supplies a fixed set of tracking-status choices, each an integer code paired with a label looked
 * up through Language.Get. The labels are read on every ProvideValue call, so they follow whatever
 * language is active at that moment. When Optional is set, a "none" entry goes in front of the
 * codes.
 */
namespace TELREBEX.Base.Data
{
    using System.Collections.Generic;
    using System.Linq;
    using Common.Extensions;
    using Common.Utils.Helpers;
    using Common.Utils.OtherHelpers;
    using Common.Models;
    using Common.Utils.SimpleHelper;
    using TELREBEX.Base.Models;

    /// <summary>
    ///  下拉框：追踪设置 状态
    /// </summary>
    public class TrackSettingStatus : Common.CollectionMarkupExtension<Common.Models.IntEntry>
    {
        /// <inheritdoc />
        public override IList<IntEntry> ProvideValue()
        {
            // Fifteen codes in ascending order; each label key ends with its own code, so entry 33
            // reads "Lang.Status.Track.33". Adding a code here needs a matching language key.
            var list = new[]
            {
                new IntEntry(){ Value = 10,Name=$"{Language.Get("Lang.Status.Track.10")}" },
                new IntEntry(){ Value = 11,Name=$"{Language.Get("Lang.Status.Track.11")}" },
                new IntEntry(){ Value = 20,Name=$"{Language.Get("Lang.Status.Track.20")}" },
                new IntEntry(){ Value = 21,Name=$"{Language.Get("Lang.Status.Track.21")}" },
                new IntEntry(){ Value = 22,Name=$"{Language.Get("Lang.Status.Track.22")}" },
                new IntEntry(){ Value = 33,Name=$"{Language.Get("Lang.Status.Track.33")}" },
                new IntEntry(){ Value = 44,Name=$"{Language.Get("Lang.Status.Track.44")}" },
                new IntEntry(){ Value = 45,Name=$"{Language.Get("Lang.Status.Track.45")}" },
                new IntEntry(){ Value = 50,Name=$"{Language.Get("Lang.Status.Track.50")}" },
                new IntEntry(){ Value = 60,Name=$"{Language.Get("Lang.Status.Track.60")}" },
                new IntEntry(){ Value = 70,Name=$"{Language.Get("Lang.Status.Track.70")}" },
                new IntEntry(){ Value = 73,Name=$"{Language.Get("Lang.Status.Track.73")}" },
                new IntEntry(){ Value = 74,Name=$"{Language.Get("Lang.Status.Track.74")}" },
                new IntEntry(){ Value = 79,Name=$"{Language.Get("Lang.Status.Track.79")}" },
                new IntEntry(){ Value = 80,Name=$"{Language.Get("Lang.Status.Track.80")}" }
            }.ToList();

            // Without Optional the caller gets only the fifteen real codes.
            if (Optional)
            {
                // The placeholder sets no Value, so it keeps the default value of its type.
                list.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            // Index 0 is the placeholder when Optional is set, otherwise code 10.
            return list;
        }
    }
}
