/*
 * Supplies option lists for selection controls. Each class overrides ProvideValue from
 * CollectionMarkupExtension and builds a new list of value and label pairs, with labels looked up
 * through Language.Get when the call runs. Most lists are fixed in code, while Client and
 * OrderAutoTrackData get their rows from DataProvider. When the inherited Optional flag is true, a
 * placeholder labelled with the "none" or "all" text goes in at index 0, which moves every real
 * option down one position. The classes share no state, and each call rebuilds its list, so labels
 * follow whatever Language.Get returns at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELREBEX.Base.Models;
using Common;
using Common.Models;
using System.Data;
using Common.Utils;


namespace TELREBEX.Base.Data
{
    /// <summary>
    /// Label paper formats. Each Value is a fixed code string such as "PDF_3x2", and the label key
    /// suffixes run 1 to 8 in listing order. A code is tied to its label only by the number written
    /// in its key, not by anything in the code string.
    /// </summary>
    public class LabelPaperRatio : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // The array is turned into a List before Insert is used, because an array seen through
            // IList throws NotSupportedException on Insert. The other classes that insert a
            // placeholder rely on the same conversion.
            var result = new StringEntry[]
            {
                new StringEntry()
                {
                    // Example: "PDF_1x1" is shown with the text for "Lang.Enum.LabelPaperRatio.1",
                    // and "PDF_A4" with suffix 8.
                    Value = "PDF_1x1",
                    Name = Language.Get("Lang.Enum.LabelPaperRatio.1")
                },
                new StringEntry()
                {
                    Value = "PDF_2x1",
                    Name = Language.Get("Lang.Enum.LabelPaperRatio.2")
                },
                new StringEntry()
                {
                    Value = "PDF_3x2",
                    Name = Language.Get("Lang.Enum.LabelPaperRatio.3")
                },
                new StringEntry()
                {
                    Value = "PDF_4x3",
                    Name = Language.Get("Lang.Enum.LabelPaperRatio.4")
                },
                new StringEntry()
                {
                    Value = "PDF_5x2",
                    Name = Language.Get("Lang.Enum.LabelPaperRatio.5")
                },
                new StringEntry()
                {
                    Value = "PDF_5x3",
                    Name = Language.Get("Lang.Enum.LabelPaperRatio.6")
                },
                new StringEntry()
                {
                    Value = "PDF_5x4",
                    Name = Language.Get("Lang.Enum.LabelPaperRatio.7")
                },
                new StringEntry()
                {
                    Value = "PDF_A4",
                    Name = Language.Get("Lang.Enum.LabelPaperRatio.8")
                }
            }.ToList();

            // The placeholder sets only Name, so its Value is whatever StringEntry holds by
            // default. That unset value is what separates "no format chosen" from the real codes.
            if (this.Optional)
                result.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });

            return result;
        }

    }

    /// <summary>
    /// Place options that carry a Name and no Value, so a selection can be told apart only by its
    /// label text or its position in the list.
    /// </summary>
    public class LandPlace : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var result = new StringEntry[]
            {
                new StringEntry()
                {
                    // With Optional on, the "all" entry takes index 0 and these three places move
                    // to indexes 1 to 3.
                    Name = Language.Get("Lang.Enum.LandPlace.1")
                },
                new StringEntry()
                {
                    Name = Language.Get("Lang.Enum.LandPlace.2")
                },
                new StringEntry()
                {
                    Name = Language.Get("Lang.Enum.LandPlace.3")
                }
            }.ToList();

            // Here the placeholder uses the "all" text rather than "none", since this list is used
            // as a filter.
            if (this.Optional)
                result.Insert(0, new StringEntry() { Name = Language.Get("Lang.All") });

            return result;
        }

    }

    /// <summary>
    /// Type options whose Values are the strings "1" to "3", the same as the suffixes of their
    /// label keys.
    /// </summary>
    public class DesType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var result = new StringEntry[]
            {
                new StringEntry()
                {
                    // Value is a string, not a number, so consumers compare it as text: "1"
                    // matches and the integer 1 does not.
                    Value = "1",
                    Name = Language.Get("Lang.Enum.DesType.1")
                },
                new StringEntry()
                {
                    Value = "2",
                    Name = Language.Get("Lang.Enum.DesType.2")
                },
                new StringEntry()
                {
                    Value = "3",
                    Name = Language.Get("Lang.Enum.DesType.3")
                }
            }.ToList();

            // Unlike most placeholders in this file, this one sets Value to an empty string
            // explicitly. A consumer that checks for "" therefore reads it as "all types".
            if (this.Optional)
                result.Insert(0, new StringEntry() { Value = "", Name = Language.Get("Lang.All") });

            return result;
        }

    }

    /// <summary>
    /// Fee release states. Each label key is built from the enum's integer value, so a Value and
    /// its key always use the same number even if the enum numbering changes.
    /// </summary>
    public class FeeReleaseStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var result = new IntEntry[]
            { 
                new IntEntry()
                {
                    // Example: if Pending were 3, Value would be 3 and the label key would be
                    // "Lang.Status.OrderFeeStatus.3".
                    Value = (int)Common.OrderFeeStatus.Pending,
                    Name = Language.Get("Lang.Status.OrderFeeStatus." + (int)Common.OrderFeeStatus.Pending)
                },
                new IntEntry()
                {
                    Value = (int)Common.OrderFeeStatus.Sended,
                    Name = Language.Get("Lang.Status.OrderFeeStatus." + (int)Common.OrderFeeStatus.Sended)
                }
            }.ToList();

            // The placeholder is labelled "none" and sets no Value, so it keeps IntEntry's
            // default.
            if (this.Optional)
                result.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });

            return result;
        }
    }

    /// <summary>
    /// Public and private choice. The class shares its name with the Common.PublicEnum enum, so the
    /// enum is always written with its namespace inside this class.
    /// </summary>
    public class PublicEnum : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var result = new IntEntry[]
            { 
                new IntEntry()
                {
                    // The "Common." prefix is required: inside this class the bare name PublicEnum
                    // resolves to the class itself, not to the enum.
                    Value = (int)Common.PublicEnum.Public ,
                    Name = Language.Get("Lang.Enum.Public." + (int)Common.PublicEnum.Public)
                },
                new IntEntry()
                {
                    Value = (int)Common.PublicEnum.Private,
                    Name = Language.Get("Lang.Enum.Public." + (int)Common.PublicEnum.Private)
                }
            }.ToList();

            if (this.Optional)
                result.Insert(0, new IntEntry() { Name = Language.Get("Lang.All") });

            return result;
        }
    }

    /// <summary>
    /// Auto-track records come from DataProvider on each ProvideValue call instead of from a fixed
    /// table. Optional is not checked here, so no placeholder is ever added. The class has no
    /// access modifier, so it is internal to its assembly.
    /// </summary>
    class OrderAutoTrackData : CollectionMarkupExtension<TELREBEX.Base.Models.OrderAutoTrack>
    {

        public override IList<Models.OrderAutoTrack> ProvideValue()
        {
            // The list is a local that starts out null on every call, so the load below runs each
            // time and nothing is cached between calls.
            IList<TELREBEX.Base.Models.OrderAutoTrack> list = null;
            if (list == null)
            {
                // Passes null as the only argument. What that selects, and what comes back when
                // there are no records, is decided inside DataProvider.
                list = DataProvider.LoadOrderAutoTrack(null);
            }
            // The result goes back to the caller as DataProvider returned it, without copying or
            // adding entries.
            return list;

        }
    }


    /// <summary>
    /// Page size choices from 50 to 50000. Each Name is just the number written as text, so
    /// Language.Get is not used. Optional is ignored, so there are always nine entries in ascending
    /// order.
    /// </summary>
    class PageNumber : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            return new IntEntry[]
            { 
               new IntEntry(){ Value=50, Name="50" },
               new IntEntry(){ Value=100, Name="100" },
               new IntEntry(){ Value=500, Name="500" },
               new IntEntry(){ Value=1000, Name="1000" },
               new IntEntry(){ Value=5000, Name="5000" },
               new IntEntry(){ Value=10000, Name="10000" },
               new IntEntry(){ Value=20000, Name="20000" },
               new IntEntry(){ Value=30000, Name="30000" },
               new IntEntry(){ Value=50000, Name="50000" }
            }.ToList();

        }
    }

    /// <summary>
    /// Special product options built through SpecialProduct's constructor, which takes a label and
    /// a value. The values 1, 2, 4, 8 and 16 are each a distinct power of two, and each label key
    /// suffix equals its value.
    /// </summary>
    class SpecialProducts : CollectionMarkupExtension<SpecialProduct>
    {
        public override IList<TELREBEX.Base.Models.SpecialProduct> ProvideValue()
        {
            // Example: the entry with value 8 takes its label from "Lang.Enum.SpecialProducts.8".
            // Because the suffixes follow the values, keys 3, 5 and others in between are never
            // looked up.
            var result = new SpecialProduct[]
            {
                new SpecialProduct(Language.Get("Lang.Enum.SpecialProducts.1"), 1),
                new SpecialProduct(Language.Get("Lang.Enum.SpecialProducts.2"), 2),
                new SpecialProduct(Language.Get("Lang.Enum.SpecialProducts.4"), 4),
                new SpecialProduct(Language.Get("Lang.Enum.SpecialProducts.8"), 8),
                new SpecialProduct(Language.Get("Lang.Enum.SpecialProducts.16"), 16)
            }.ToList();

            // The "all" placeholder passes null as its value, so the constructor's value parameter
            // accepts null, and null is how "no product filter" is represented.
            if (this.Optional)
                result.Insert(0, new SpecialProduct(Language.Get("Lang.All"), null));

            return result;

        }
    }


    /// <summary>
    /// Divisor modes for volumetric weight. As in FeeReleaseStatus, each label key is built from
    /// the enum's integer value, so a key always matches its Value.
    /// </summary>
    public class VolumetricWeightMode : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var result = new IntEntry[]
            { 
                new IntEntry()
                {
                    // Example: if Mode6000 were 1, the key would be
                    // "Lang.Enum.VolumetricWeightMode.1".
                    Value = (int)Common.VolumetricWeightMode.Mode6000,
                    Name = Language.Get("Lang.Enum.VolumetricWeightMode." + (int)Common.VolumetricWeightMode.Mode6000)
                },
                new IntEntry()
                {
                    Value = (int)Common.VolumetricWeightMode.Mode8000,
                    Name = Language.Get("Lang.Enum.VolumetricWeightMode." + (int)Common.VolumetricWeightMode.Mode8000)
                }
            }.ToList();

            if (this.Optional)
                result.Insert(0, new IntEntry() { Name = Language.Get("Lang.All") });

            return result;
        }
    }

    /// <summary>
    /// Only one real option, with Value 1. With Optional on, the list has two entries and "all"
    /// comes first.
    /// </summary>
    public class VolumetricWeightType : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var result = new IntEntry[]
            { 
                   new IntEntry()
                   {
                       Value = 1,
                       Name = Language.Get("Lang.Enum.VolumetricWeightType.1")
                   }
            }.ToList();

            if (this.Optional)
                result.Insert(0, new IntEntry() { Name = Language.Get("Lang.All") });

            return result;
        }
    }

    /// <summary>
    /// Charge flag choices with Values 0 and 1, labelled from keys "Lang.Enum.Charge.0" and
    /// "Lang.Enum.Charge.1".
    /// </summary>
    public class IsCharge : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var result = new IntEntry[]
            { 
                new IntEntry()
                {
                    Value = 0,
                    Name = Language.Get("Lang.Enum.Charge.0")
                },
                new IntEntry()
                {
                    Value = 1,
                    Name = Language.Get("Lang.Enum.Charge.1")
                }
            }.ToList();

            // The "all" placeholder sets only Name. Its Value is IntEntry's default, which may or
            // may not be the same as the 0 option, depending on how IntEntry defines it.
            if (this.Optional)
                result.Insert(0, new IntEntry() { Name = Language.Get("Lang.All") });

            return result;
        }
    }

    /// <summary>
    /// Delivery methods taken from Common.DeliveryType. Unlike FeeReleaseStatus, the label keys are
    /// literal numbers 1 to 5 and are not built from the enum. A label stays with its value only
    /// because each key number is written next to the matching enum member.
    /// </summary>
    public class DeliveryType : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var result = new IntEntry[]
            { 
                new IntEntry()
                {
                    // Example: Pickup_Picking is labelled from "Lang.Enum.DeliveryType.4" whatever
                    // integer the enum gives it.
                    Value = (int)Common.DeliveryType.Delivery,
                    Name = Language.Get("Lang.Enum.DeliveryType.1")
                },
                new IntEntry()
                {
                    Value = (int)Common.DeliveryType.Pickup,
                    Name = Language.Get("Lang.Enum.DeliveryType.2")
                },
                new IntEntry()
                {
                    Value = (int)Common.DeliveryType.Dropoff,
                    Name = Language.Get("Lang.Enum.DeliveryType.3")
                },
                new IntEntry()
                {
                    Value = (int)Common.DeliveryType.Pickup_Picking,
                    Name = Language.Get("Lang.Enum.DeliveryType.4")
                },
                new IntEntry()
                {
                    Value = (int)Common.DeliveryType.Delivery_Sorting,
                    Name = Language.Get("Lang.Enum.DeliveryType.5")
                }
            }.ToList();

            if (this.Optional)
                result.Insert(0, new IntEntry() { Name = Language.Get("Lang.All") });

            return result;
        }
    }


    /// <summary>
    /// Product channel types with two values from Common.ProductChannelType and literal keys
    /// "Type.1" and "Type.2". As with DeliveryType, the key numbers do not come from the enum.
    /// </summary>
    public class ProductChannelType : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var result = new IntEntry[]
            { 
                new IntEntry()
                {
                    Value = (int)Common.ProductChannelType.Delivery,
                    Name = Language.Get("Lang.Enum.ProductChannel.Type.1")
                },
                new IntEntry()
                {
                    Value = (int)Common.ProductChannelType.Pickup,
                    Name = Language.Get("Lang.Enum.ProductChannel.Type.2")
                }
            }.ToList();

            if (this.Optional)
                result.Insert(0, new IntEntry() { Name = Language.Get("Lang.All") });

            return result;
        }
    }

    /// <summary>
    /// Order tracking action codes. The list is built with Add calls on a List, so Insert works
    /// without a ToList conversion. The order of the Add calls is the order in which the actions
    /// appear.
    /// </summary>
    public class Action : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {

            List<StringEntry> result = new List<StringEntry>();
            // Each entry goes through StringEntry's two-argument constructor, with the upper-case
            // action code first and its localized label second.
            result.Add(new StringEntry("NEW_ORDER", Language.Get("Lang.Operate.Track.NewOrder")));
            result.Add(new StringEntry("CONFIRMED", Language.Get("Lang.Operate.Track.Confirmed")));
            result.Add(new StringEntry("INVENTORY", Language.Get("Lang.Operate.Track.Inventory")));
            result.Add(new StringEntry("WEIGHING", Language.Get("Lang.Operate.Track.Weighing")));
            result.Add(new StringEntry("BAGGING", Language.Get("Lang.Operate.Track.Bagging")));
            result.Add(new StringEntry("CHECK_IN", Language.Get("Lang.Operate.Track.CheckIn")));
            result.Add(new StringEntry("SITE_SENDING", Language.Get("Lang.Operate.Track.SiteSending")));
            result.Add(new StringEntry("TRANSSHIPMENT", Language.Get("Lang.Operate.Track.Transshipment")));
            result.Add(new StringEntry("NORMALINSPECTION", Language.Get("Lang.Operate.Track.NormalInspection")));
            result.Add(new StringEntry("BILLED", Language.Get("Lang.Operate.Track.Billed")));
            result.Add(new StringEntry("CUSTOMIZED", Language.Get("Lang.Operate.Track.Customized")));
            result.Add(new StringEntry("CHECK_OUT", Language.Get("Lang.Operate.Track.CheckOut")));
            result.Add(new StringEntry("CUSTOMS_CLEARANCE", Language.Get("Lang.Operate.Track.CustomsClearance")));
            result.Add(new StringEntry("DESTINATION_PORT_CLEARANCE", Language.Get("Lang.Operate.Track.DestinationPortClearance")));
            result.Add(new StringEntry("RECEIVED", Language.Get("Lang.Operate.Track.Received")));
            // "RECEIVE" and "RECEIVED" are separate codes with separate labels: "RECEIVE" uses the
            // SiteReceiving key and "RECEIVED" uses the Received key. Changing either code changes
            // which one a stored value matches.
            result.Add(new StringEntry("RECEIVE", Language.Get("Lang.Operate.Track.SiteReceiving")));
            result.Add(new StringEntry("INTERCEPT", Language.Get("Lang.Operate.Track.OrderIntercept")));
            // The code "UNPAID" is labelled from the Arrears key, and "INTERCEPT" above from
            // OrderIntercept, so here the code text and the key name differ.
            result.Add(new StringEntry("UNPAID", Language.Get("Lang.Operate.Track.Arrears")));

            // With Optional on, "all" is inserted before "NEW_ORDER", so the eighteen actions move
            // to indexes 1 to 18.
            if (this.Optional)
                result.Insert(0, new StringEntry() { Name = Language.Get("Lang.All") });

            return result;
        }
    }

    /// <summary>
    /// Stock activity codes, grouped as return and reorder, inbound variants, send, and outbound
    /// variants. Each Value is also the suffix of its label key.
    /// </summary>
    public class ActivityType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var result = new StringEntry[]
            { 
                new StringEntry()
                {
                    // Example: "OUT_ARREARS" is labelled from
                    // "Lang.Enum.ActivityType.OUT_ARREARS". Adding a code therefore needs a
                    // resource key spelled exactly the same.
                    Value = "BACK",
                    Name = Language.Get("Lang.Enum.ActivityType.BACK")
                },
                new StringEntry()
                {
                    Value = "REORDER",
                    Name = Language.Get("Lang.Enum.ActivityType.REORDER")
                },
                 new StringEntry()
                {
                    Value = "DISTORY",
                    Name = Language.Get("Lang.Enum.ActivityType.DISTORY")
                },
                 new StringEntry()
                {
                    Value = "TEMPORARY",
                    Name = Language.Get("Lang.Enum.ActivityType.TEMPORARY")
                },

                new StringEntry()
                {
                    Value = "IN",
                    Name = Language.Get("Lang.Enum.ActivityType.IN")
                },
                new StringEntry()
                {
                    Value = "IN_NOTEXISTS",
                    Name = Language.Get("Lang.Enum.ActivityType.IN_NOTEXISTS")
                },
                new StringEntry()
                {
                    Value = "IN_OVERSIZED",
                    Name = Language.Get("Lang.Enum.ActivityType.IN_OVERSIZED")
                },
                new StringEntry()
                {
                    Value = "IN_MODEISTOP",
                    Name = Language.Get("Lang.Enum.ActivityType.IN_MODEISTOP")
                },
                new StringEntry()
                {
                    Value = "IN_ABNORMAL",
                    Name = Language.Get("Lang.Enum.ActivityType.IN_ABNORMAL")
                },

                new StringEntry()
                {
                    Value = "SENDOUT",
                    Name = Language.Get("Lang.Enum.ActivityType.SENDOUT")
                },
                new StringEntry()
                {
                    Value = "SENDIN",
                    Name = Language.Get("Lang.Enum.ActivityType.SENDIN")
                },

                new StringEntry()
                {
                    Value = "OUT",
                    Name = Language.Get("Lang.Enum.ActivityType.OUT")
                },
                new StringEntry()
                {
                    Value = "OUT_INTERCEPT",
                    Name = Language.Get("Lang.Enum.ActivityType.OUT_INTERCEPT")
                },
                new StringEntry()
                {
                    Value = "OUT_ARREARS",
                    Name = Language.Get("Lang.Enum.ActivityType.OUT_ARREARS")
                }
            }.ToList();

            // The placeholder is labelled "none" and has no Value, which separates it from every
            // real activity code.
            if (this.Optional)
                result.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });

            return result;
        }
    }

    /// <summary>
    /// Ways to split a cost across orders, as lower-case codes "order", "pieces", "weight" and
    /// "amount". Each code is also the suffix of its label key.
    /// </summary>
    public class ApportionType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var result = new StringEntry[]
            {
                new StringEntry()
                {
                    // Codes are compared as exact strings, so "Order" with a capital letter would
                    // not match this entry.
                    Value = "order",
                    Name = Language.Get("Lang.Enum.ApportionType.order")
                },
                new StringEntry()
                {
                    Value = "pieces",
                    Name = Language.Get("Lang.Enum.ApportionType.pieces")
                },
                new StringEntry()
                {
                    Value = "weight",
                    Name =Language.Get("Lang.Enum.ApportionType.weight")
                },
                new StringEntry()
                {
                    Value = "amount",
                    Name =Language.Get("Lang.Enum.ApportionType.amount")
                }
            }.ToList();

            if (this.Optional)
                result.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });

            return result;
        }
    }

    /// <summary>
    /// Bank account names. Value and Name are both the translated text, so the selected value
    /// depends on the active language. A saved choice matches an entry only when both were produced
    /// with the same language resources.
    /// </summary>
    public class BankAccount : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var result = new StringEntry[]
            {
                new StringEntry()
                {
                    // Language.Get is called twice per entry, once for Value and once for Name, so
                    // each pair is identical as long as the lookup returns the same text both
                    // times.
                    Value = Language.Get("Lang.Enum.BankAccountName.1"),
                    Name =Language.Get("Lang.Enum.BankAccountName.1")
                },
                new StringEntry()
                {
                    Value = Language.Get("Lang.Enum.BankAccountName.2"),
                    Name =Language.Get("Lang.Enum.BankAccountName.2")
                },
                new StringEntry()
                {
                    Value = Language.Get("Lang.Enum.BankAccountName.3"),
                    Name =Language.Get("Lang.Enum.BankAccountName.3")
                },
                new StringEntry()
                {
                    Value = Language.Get("Lang.Enum.BankAccountName.4"),
                    Name =Language.Get("Lang.Enum.BankAccountName.4")
                },
               new StringEntry()
                {
                    Value = Language.Get("Lang.Enum.BankAccountName.5"),
                    Name =Language.Get("Lang.Enum.BankAccountName.5")
                },
                new StringEntry()
                {
                    Value = Language.Get("Lang.Enum.BankAccountName.6"),
                    Name =Language.Get("Lang.Enum.BankAccountName.6")
                },
                new StringEntry()
                {
                    Value = Language.Get("Lang.Enum.BankAccountName.7"),
                    Name =Language.Get("Lang.Enum.BankAccountName.7")
                },
                new StringEntry()
                {
                    Value = Language.Get("Lang.Enum.BankAccountName.8"),
                    Name =Language.Get("Lang.Enum.BankAccountName.8")
                },
                new StringEntry()
                {
                    Value = Language.Get("Lang.Enum.BankAccountName.9"),
                    Name =Language.Get("Lang.Enum.BankAccountName.9")
                },
                 new StringEntry()
                {
                    Value = Language.Get("Lang.Enum.BankAccountName.10"),
                    Name =Language.Get("Lang.Enum.BankAccountName.10")
                },
                new StringEntry()
                {
                    Value = Language.Get("Lang.Enum.BankAccountName.11"),
                    Name =Language.Get("Lang.Enum.BankAccountName.11")
                },
                new StringEntry()
                {
                    Value = Language.Get("Lang.Enum.BankAccountName.12"),
                    Name =Language.Get("Lang.Enum.BankAccountName.12")
                },
               new StringEntry()
                {
                    Value = Language.Get("Lang.Enum.BankAccountName.13"),
                    Name =Language.Get("Lang.Enum.BankAccountName.13")
                }
            }.ToList();

            // The "none" placeholder has no Value, unlike the real entries whose Value equals
            // their label.
            if (this.Optional)
                result.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });

            return result;
        }
    }
    /// <summary>
    /// Billing periods with upper-case codes. Each code is also the label key suffix, hyphen
    /// included, as with "HALF-MONTH" and "Lang.Enum.BillingMode.HALF-MONTH".
    /// </summary>
    public class BillingMode : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var result = new StringEntry[]
            {
                new StringEntry()
                {
                    // "CASH" is listed first, so it is the default option when Optional is off and
                    // a control selects its first item.
                    Value = "CASH",
                    Name =Language.Get("Lang.Enum.BillingMode.CASH")
                },
                new StringEntry()
                {
                    Value = "DAY" ,
                    Name =Language.Get("Lang.Enum.BillingMode.DAY")
                },
                new StringEntry()
                {
                    Value = "WEEKLY" ,
                    Name =Language.Get("Lang.Enum.BillingMode.WEEKLY")
                },
                new StringEntry()
                {
                    Value =  "HALF-MONTH" ,
                    Name =Language.Get("Lang.Enum.BillingMode.HALF-MONTH")
                },
                new StringEntry()
                {
                    Value =  "MONTHLY" ,
                    Name =Language.Get("Lang.Enum.BillingMode.MONTHLY")
                }
            }.ToList();

            if (this.Optional)
                result.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });

            return result;
        }
    }

    /// <summary>
    /// Bill states with string Values "0" to "2", each the same as its label key suffix under
    /// "Lang.Status.BillStatus".
    /// </summary>
    public class BillStatus : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var result = new StringEntry[] 
            {
                 new StringEntry()
                {
                    // Values are strings, not integers, so any comparison with a numeric status
                    // has to convert one side first.
                    Value = "0",
                    Name =Language.Get("Lang.Status.BillStatus.0")
                },
                 new StringEntry()
                {
                    Value = "1",
                    Name = Language.Get("Lang.Status.BillStatus.1")
                },
                 new StringEntry()
                {
                    Value = "2",
                    Name = Language.Get("Lang.Status.BillStatus.2")
                }
            }.ToList();

            if (this.Optional)
                result.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });

            return result;
        }
    }

    /// <summary>
    /// Bill kinds with Values "1" and "2". Their label keys are named ones, not numbered, so
    /// nothing links a key to its Value except the pairing written here.
    /// </summary>
    public class BillType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var result = new StringEntry[]
            {
                new StringEntry()
                {
                    Value = "1",
                    Name =Language.Get("Lang.MonthlyAndWeeklyBill")
                },
                 new StringEntry()
                {
                    Value = "2",
                    Name = Language.Get("Lang.ExCreditsBill")
                }
            }.ToList();
            // Like the other "none" placeholders, this one sets only Name.
            if (this.Optional)
                result.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });

            return result;
        }
    }

    /// <summary>
    /// Filing state choices with the codes "Record" and "NoRecord", each also the suffix of its
    /// label key.
    /// </summary>
    public class BusinessRecord : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var result = new StringEntry[]
            {
                new StringEntry()
                {
                    Value = "Record",
                    Name =Language.Get("Lang.Enum.BusinessRecord.Record")
                },
                new StringEntry()
                {
                    Value = "NoRecord" ,
                    Name =Language.Get("Lang.Enum.BusinessRecord.NoRecord")
                }
            }.ToList();

            if (this.Optional)
                result.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });

            return result;
        }
    }

    /// <summary>
    /// Client records read into ClientModel objects. DataProvider.LoadClient returns a DataTable,
    /// and each row becomes one model by converting named columns through Converter.Convert. Rows
    /// keep the order the table gives them.
    /// </summary>
    public class Client : CollectionMarkupExtension<ClientModel>
    {
        public override IList<ClientModel> ProvideValue()
        {
            DataTable dt = DataProvider.LoadClient(); 
            // The array is sized to the row count. A table with no rows gives an empty list, or a
            // list holding only the placeholder when Optional is on.
            ClientModel[] d = new ClientModel[dt.Rows.Count];
            for (int i = 0; i < dt.Rows.Count;i++ )
            {
                // Columns are looked up by name. If a table lacks a column such as "MANAGER_NAME",
                // the DataRow indexer throws ArgumentException and no list is returned. Id is
                // converted to int? so an empty ID can become null, while CreateDate goes to a
                // non-nullable DateTime and depends on what Converter does with an empty value.
                d[i] = new ClientModel()
                {
                    Id = Converter.Convert<int?>(dt.Rows[i]["ID"]),
                    Name = Converter.Convert<string>(dt.Rows[i]["NAME"]),
                    Email = Converter.Convert<string>(dt.Rows[i]["EMAIL"]),
                    MobilePhone = Converter.Convert<string>(dt.Rows[i]["MOBILE_PHONE"]),
                    ManagerName = Converter.Convert<string>(dt.Rows[i]["MANAGER_NAME"]),
                    CreateDate = Converter.Convert<DateTime>(dt.Rows[i]["CREATE_DATE"])
                };
            }
            // The array becomes a List so that Insert below is supported.
            var result =d.ToList();
            // The placeholder ClientModel sets only Name, so its Id and other fields keep whatever
            // ClientModel starts with.
            if (this.Optional)
                result.Insert(0, new ClientModel() { Name = Language.Get("Lang.None") });

            return result;
        }
    }
    /// <summary>
    /// Client sources taken from Common.ClientSource. Each label key is built from the enum's
    /// integer value, so a Value and its key stay in step.
    /// </summary>
    public class ClientSource : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var result = new IntEntry[]
            { 
                new IntEntry()
                {
                    Value = (int)Common.ClientSource.Web,
                    Name = Language.Get("Lang.Enum.ClientSource." + (int)Common.ClientSource.Web)
                },
                new IntEntry()
                {
                    Value = (int)Common.ClientSource.Visit,
                    Name = Language.Get("Lang.Enum.ClientSource." + (int)Common.ClientSource.Visit)
                },
                new IntEntry()
                {
                    Value = (int)Common.ClientSource.TheLines,
                    Name = Language.Get("Lang.Enum.ClientSource." + (int)Common.ClientSource.TheLines)
                }
            }.ToList();

            if (this.Optional)
                result.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });

            return result;
        }
    }
    /// <summary>
    /// Client states offered for choice: Normal and Closed only. Their label keys end in the
    /// literal numbers 0 and 2 and are not built from ClientStates, so the key
    /// "Lang.Status.Client.1" is never used here.
    /// </summary>
    public class ClientStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var result = new IntEntry[]
            { 
                new IntEntry()
                {
                    // Example: even if ClientStates.Closed had a value other than 2, its label
                    // would still come from "Lang.Status.Client.2".
                    Value = (int)ClientStates.Normal,
                    Name =  Language.Get("Lang.Status.Client.0")
                },
                new IntEntry()
                {
                    Value = (int)ClientStates.Closed,
                    Name =  Language.Get("Lang.Status.Client.2")
                }
            }.ToList();

            if (this.Optional)
                result.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });

            return result;
        }
    }

    /// <summary>
    /// Client kinds with the codes "INDIVIDUAL" and "COMPANY", each also the suffix of its label
    /// key. With Optional on, a "none" entry with no Value comes first.
    /// </summary>
    public class ClientType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var result = new StringEntry[]
            { 
                new StringEntry()
                {
                    Value = "INDIVIDUAL",
                    Name = Language.Get("Lang.Enum.ClientType.INDIVIDUAL")
                },
                new StringEntry()
                {
                    Value = "COMPANY",
                    Name = Language.Get("Lang.Enum.ClientType.COMPANY")
                }
            }.ToList();

            if (this.Optional)
                result.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });

            return result;
        }
    }
}
