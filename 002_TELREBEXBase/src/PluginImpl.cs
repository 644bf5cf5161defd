/*
 * Registers a plugin that, once started, builds a permission tree for role settings and a menu
 * whose pages depend on the signed-in account's permission codes. Started first calls
 * SetPermissions, which builds a tree of localized Node entries whose leaf Tag1 values are
 * permission codes and appends it to the shared PermissionRoot list in application properties.
 * Started then sets up the shared data request from the Account, Password and server.url values,
 * splits the comma-separated Permission property into codes and, for each code, adds matching
 * pages to six group menus. Each group is passed through DistinctMenu to drop repeated page names,
 * and the groups are nested under one root menu added to the environment's menu list. The Account,
 * Password, Permission and PermissionRoot properties must all be set before Started runs, or it
 * throws partway through.
 */
using Common.Utils;
using TELREBEX;
using TELREBEX.Base.Data;
using PluginAPI;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace TELREBEX.Base
{
    /// <summary>
    /// The MEF export publishes this class under the contract name IPlugin with type IPlugin, so a
    /// composition container that imports that contract can create and collect it without a direct
    /// reference to this assembly.
    /// </summary>
    [Export("IPlugin", typeof(IPlugin))]
    public class PluginImpl : IPlugin
    {
        /// <summary>
        /// Fixed plugin name; the menus built below take their text from Language.Get instead, so
        /// changing this value does not alter any menu text.
        /// </summary>
        public string Name
        {
            get { return "TELREBEX"; }
        }

        /// <summary>
        /// Always 0; nothing in this class reads the value itself.
        /// </summary>
        public int InitIndex
        {
            get { return 0; }
        }

        /// <summary>
        /// Holds the permission tree built by SetPermissions. It stays null until Started has run,
        /// and each call to Started replaces it with a freshly built tree.
        /// </summary>
        public Node PermissionNode { get; set; }

        /// <summary>
        /// Init does no menu or permission work; it only starts the ElectronicBalanceSerialPort
        /// helper, so menus and permission data exist only after Started.
        /// </summary>
        public void Init()
        {
            Utils.ElectronicBalanceSerialPort.Init();
        }
        /// <summary>
        /// 初始化菜单
        /// </summary>
        public void Started()
        {
            // Runs before any application property is read, so the permission tree is already
            // appended to PermissionRoot even if a later line throws, for example on a missing
            // Account entry. Calling Started twice appends a second tree to that list.
            SetPermissions();

            #region 获取配置参数
            // A new request object replaces any earlier one on the shared DataAccess holder, so
            // code that reads Include.DataAccess.DataRequest afterwards sees the key, secret and
            // URL set in the next lines.
            Include.DataAccess.DataRequest = new Common.DataRequest();//获取服务器地址和Token
            // Application.Properties returns null for a key that was never stored, so if Account
            // or Password is absent this ToString call throws NullReferenceException and no menu
            // is built.
            Include.DataAccess.DataRequest.Key = System.Windows.Application.Current.Properties["Account"].ToString();
            Include.DataAccess.DataRequest.Secret = System.Windows.Application.Current.Properties["Password"].ToString();
            // The constructed LocalResource is discarded at once; only its constructor runs before
            // the static FindResource lookup on the next line.
            new LocalResource("");
            // The server address comes from the server.url resource; a null result from
            // FindResource would make the ToString call throw here as well.
            Include.DataAccess.DataRequest.URL = LocalResource.FindResource("server.url").ToString();
            #endregion
            // Receives the six group menus in a fixed order; it is filled only after every
            // permission code has been processed by the loop.
            IList<Menu> menuList = new List<Menu>();

            // The Permission property is one comma-separated string of codes. Split keeps spaces
            // and empty entries, so "CheckBox,AddOrder" yields CheckBox and AddOrder, while
            // "CheckBox, AddOrder" yields " AddOrder", which matches no comparison below. An empty
            // property gives one empty code, and every group stays empty.
            string[] jsonString = System.Windows.Application.Current.Properties["Permission"].ToString().Split(',');
            #region 操作管理

            // Group menus are created before the loop with only a localized name; the loop adds
            // pages to their Items, and nothing checks later whether a group is still empty.
            Menu operatingManagerMenu = new Menu { Name = Language.Get("Lang.MainMenuItem.OperationManagement") };

            #region 订单操作

            // All six groups are created whatever the permissions are, so an account with no
            // matching code still gets six empty groups under the root menu.
            Menu orderManagerMenu = new Menu { Name = Language.Get("Lang.MainMenuItem.OrderManagement") };
            Menu customerManagerMenu = new Menu { Name = Language.Get("Lang.MainMenuItem.CustomerManagement") };
            Menu financialManagerMenu = new Menu { Name = Language.Get("Lang.MainMenuItem.FinancialManagement") };
            Menu BasicManagerMenu = new Menu { Name = Language.Get("Lang.MainMenuItem.BasicData") };
            Menu rootManagerMenu = new Menu { Name = Language.Get("Lang.MainMenuItem.SystemManagement") };
            // Each code is tested against every condition with independent if statements, so one
            // code can add pages to several groups and several codes can add the same page more
            // than once. For example CheckBox and CheckConfirmation both add the Check page,
            // giving two entries until DistinctMenu removes the second. All comparisons are exact
            // and case-sensitive.
            foreach (string item in jsonString)
            {
                {
                    // CheckBox, CheckConfirmation and DownloadPackinglist open the check page;
                    // CheckBatchConfirmation and CheckBoxsQuick, which the permission tree also
                    // places under Check, add nothing here.
                    if (item.ToString() == "CheckBox"
                        || item.ToString() == "CheckConfirmation" || item.ToString() == "DownloadPackinglist")//查验
                    { operatingManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.Check"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Operate/CheckBoxsPage.xaml" } }); }
                    // Either weighing code adds the same weighing page, so an account holding both
                    // gets it twice before DistinctMenu runs.
                    if (item.ToString() == "UpdateBoxWeight" || item.ToString() == "WeightConfirmation")//称重
                    { operatingManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.Weighing"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Operate/OrderWeighedPage.xaml" } }); }
                    // Any of these four bagging action codes adds the bagging page; QueryPackage
                    // and DeletePackage are routed to the bagging query page in the next test
                    // instead.
                    if (item.ToString() == "AddPackage" || item.ToString() == "ImportPackage" || item.ToString() == "PushPackage" || item.ToString() == "PrintPackage")//装袋
                    { operatingManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.Bagging"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Operate/BaggingOffPage.xaml" } }); }
                    // Query and delete rights on bags open the bagging query page rather than the
                    // bagging page itself.
                    if (item.ToString() == "QueryPackage" || item.ToString() == "DeletePackage")//装袋查询
                    { operatingManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.BaggingQuery"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Operate/BaggingQueryPage.xaml" } }); }
                }

                {
                    #region 订单管理
                    // Any order code listed here adds the order pages. Since the code tested
                    // inside is always one of these listed values, the final else branch is the
                    // one taken, and both the overseas warehouse and TELREBEX order pages are added.
                    if (item.ToString() == "AddOrder" || item.ToString() == "UpdateOrder" || item.ToString() == "DeleteOrder" ||
                        item.ToString() == "ExportOrder" || item.ToString() == "ImportOrder" || item.ToString() == "DoloadOrder" ||
                        item.ToString() == "DoloadOrder" || item.ToString() == "DoloadOrder" || item.ToString() == "DoloadOrderBill" ||
                        item.ToString() == "DoloadLabelOrder" || item.ToString() == "QueryOrder")//订单管理
                    {
                        if (item.ToString() == "Q_Overseas_warehouse")
                        {
                            orderManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.OverseasWarehouseOrderReview"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Service/OverseasWarehouseOrderPage.xaml" } });   //订单管理（其他）
                        }
                        else if (item.ToString() == "Q_TELREBEX")
                        {

                            {
                                orderManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.TelrebexOrderReview"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Service/OrderListPage.xaml" } });          //订单管理（亚马逊）
                            }
                        }
                        else
                        {
                            orderManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.OverseasWarehouseOrderReview"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Service/OverseasWarehouseOrderPage.xaml" } });   //订单管理（其他）
                            orderManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.TelrebexOrderReview"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Service/OrderListPage.xaml" } });          //订单管理（亚马逊）
                        }
                    }
                    // Any of the four supplier list codes adds the same supplier list page to the
                    // order group.
                    if (item.ToString() == "AddSupplierList" || item.ToString() == "UpdateSupplierList" || item.ToString() == "DeleteSupplierList" || item.ToString() == "QuerySupplierList")  //下架单管理
                    {
                        {
                            orderManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.SupplierList"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Service/SupplierListPage.xaml" } });
                        }
                    }
                    #endregion 订单管理

                    #region 订单跟踪
                    // As with orders, a tracking code reaches the final else branch, which adds
                    // both the overseas and TELREBEX tracking pages.
                    if (item.ToString() == "AddTracking" || item.ToString() == "UpdateTracking" || item.ToString() == "DeleteTracking"
                        || item.ToString() == "QueryTracking")//物流跟踪
                    {
                        if (item.ToString() == "Q_Overseas_warehouse")
                        {
                            orderManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.OrderTrackManagement"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Service/OrderTrackManagementPage.xaml" } });//订单跟踪管理(其他)
                        }
                        else if (item.ToString() == "Q_TELREBEX")
                        {
                            orderManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.TelrebexOrderTrackManagement"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Service/TelrebexOrderTrackManagementPage.xaml" } });//订单跟踪管理(亚马逊)
                        }
                        else
                        {
                            orderManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.OrderTrackManagement"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Service/OrderTrackManagementPage.xaml" } });//订单跟踪管理(其他)
                            orderManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.TelrebexOrderTrackManagement"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Service/TelrebexOrderTrackManagementPage.xaml" } });//订单跟踪管理(亚马逊)
                        }
                    }
                    #endregion

                    #region 取件
                    // AddPickup, UpdatePickup or FindPickup adds the pickup page; DeletePickup,
                    // which the permission tree also offers, is not among the tested codes.
                    if (item.ToString() == "AddPickup" || item.ToString() == "UpdatePickup" || item.ToString() == "FindPickup")//提货管理
                    {
                        orderManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.DeliveryService"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Service/PickupPage.xaml" } });
                    }
                    #endregion
                    #region 物流配置
                    // Tracking configuration sits in the order group but opens a page from the Sys
                    // folder. W_TrackingConfig is the tag the permission tree gives to all three
                    // of its add, modify and delete entries, so any of them grants this page.
                    if (item.ToString() == "W_TrackingConfig" || item.ToString() == "R_TrackingConfig")//跟踪配置
                    {
                        orderManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.TrackingConfig"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Sys/TrackSettingPage.xaml" } });
                    }
                    #endregion
                }
                #region 客户管理
                    {
                        // Three codes lead to the same balance page: W_ClientBalance from the
                        // permission tree, plus ClientCredit and R_Client.
                        if (item.ToString() == "W_ClientBalance" || item.ToString() == "ClientCredit" || item.ToString() == "R_Client")//客户余额
                        {
                            customerManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.CustomerBalanceEnquiry"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Customer/CustomerBalanceInquiryPage.xaml" } });
                        }
                        // Only the exact CustomerPrice code adds the customer price page.
                        if (item.ToString() == "CustomerPrice")//客户价格
                        {
                            customerManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.CustomerPrice"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Customer/CustomerPricePage.xaml" } });
                        }
                    }
                #endregion
                #region 财务管理
                {
                    // QueryFeePrice, the tag under the QueryPrice node of the permission tree,
                    // opens the price query page; the separate QueryPrice tag near the end of the
                    // finance section is not tested here.
                    if (item.ToString() == "QueryFeePrice")//查询价格
                    {
                        financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.QueryPrice"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/QueryPricePage.xaml" } });
                    }
                    // A fee code reaches the final else branch and adds both the overseas and TELREBEX
                    // order fee pages.
                    if (item.ToString() == "AddFee" || item.ToString() == "UpdateFee" || item.ToString() == "ImportFee" ||
                            item.ToString() == "ResetWeight" || item.ToString() == "GetBalance" || item.ToString() == "AddChargeback")//费用管理
                    {
                        if (item.ToString() == "Q_Overseas_warehouse")
                        {
                            financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.FinancialOrderFee"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/OrderFeePage.xaml" } });//订单费用（其他）
                        }
                        else if (item.ToString() == "Q_TELREBEX")
                        {
                            financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.FinancialTelrebexOrderFee"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/TelrebexOrderFeePage.xaml" } });//订单费用（亚马逊）
                        }
                        else
                        {
                            financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.FinancialOrderFee"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/OrderFeePage.xaml" } });//订单费用（其他）
                            financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.FinancialTelrebexOrderFee"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/TelrebexOrderFeePage.xaml" } });//订单费用（亚马逊）
                        }
                    }

                    // AddChargeback matches both this test and the fee test above, so that single
                    // code adds the chargeback page and both order fee pages.
                    if (item.ToString() == "QueryChargeback" || item.ToString() == "AddChargeback")//预扣款
                    {
                        financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.Chargeback"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/ChargebackPage.xaml" } });
                    }
                    // Compensation codes open the indemnity page; DeleteTrackingConfig is also
                    // listed, so it adds this finance page too.
                    if (item.ToString() == "QueryCompensation" || item.ToString() == "AddCompensation" || item.ToString() == "DeleteTrackingConfig")//赔偿扣款
                    {
                        financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.Indemnity"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/IndemnityPage.xaml" } });
                    }
                    // Cost codes take the same three-way branch as fees. A cost code such as
                    // AddCost is never Q_Overseas_warehouse or Q_TELREBEX, so the final else runs
                    // and both cost management pages are added.
                    if (item.ToString() == "QueryCost" || item.ToString() == "AddCost" || item.ToString() == "UpdateCost")//成本管理
                    {
                        if (item.ToString() == "Q_Overseas_warehouse")
                        {
                            financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.CostManagement"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/CostManagementPage.xaml" } });//成本管理（其他）
                        }
                        else if (item.ToString() == "Q_TELREBEX")
                        {
                            financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.TelrebexCostManagement"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/TelrebexCostManagementPage.xaml" } });//成本管理（亚马逊）
                        }
                        else
                        {
                            financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.CostManagement"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/CostManagementPage.xaml" } });//成本管理（其他）
                            financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.TelrebexCostManagement"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/TelrebexCostManagementPage.xaml" } });//成本管理（亚马逊）
                        }
                    }
                    // The three service provider codes each map to their own finance page,
                    // matching the three tags under the ServiceProviderBill node of the permission
                    // tree.
                    if (item.ToString() == "ServiceProviderBill")//服务商管理
                    {
                        financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.ServiceProviderBill"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/ServiceProviderBillPage.xaml" } });
                    }
                    if (item.ToString() == "ServiceProviderPay")//服务商付款管理
                    {
                        financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.ServiceProviderPayment"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/ServiceProviderPaymentPage.xaml" } });
                    }
                    if (item.ToString() == "ServiceProviderRefund")//服务商退款管理
                    {
                        financialManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.ServiceProviderRefund"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Finance/ServiceProviderRefundPage.xaml" } });
                    }

                }
                #endregion
                    #region 基础资料
                    {
                        // Channel codes grant the channel page only through add, update or delete;
                        // no query code is tested for any basic data page.
                        if (item.ToString() == "AddProductChannel" || item.ToString() == "UpdateProductChannel" || item.ToString() == "DeleteProductChannel")//产品渠道管理
                        {
                            BasicManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.ProductChannel"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Sys/ProductChannelManagementPage.xaml" } });
                        }
                        // Warehouse add, update or delete codes open the warehouse management page
                        // from the Sys folder.
                        if (item.ToString() == "AddWarehouse" || item.ToString() == "UpdateWarehouse" || item.ToString() == "DeleteWarehouse")//亚马逊仓库管理
                        {
                            BasicManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.AmazonWarehouse"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Sys/AmazonWarehouseManagementPage.xaml" } });
                        }
                        // Country codes follow the same add, update and delete pattern and open
                        // the country list page.
                        if (item.ToString() == "AddCountry" || item.ToString() == "UpdateCountry" || item.ToString() == "DeleteCountry")//国家管理
                        {
                            BasicManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.Country"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Sys/CountryManagementListPage.xaml" } });
                        }
                        // Both W_ServiceProvider and R_ServiceProvider open the provider page; the
                        // permission tree tags both of its provider entries with
                        // W_ServiceProvider.
                        if (item.ToString() == "W_ServiceProvider" || item.ToString() == "R_ServiceProvider")//服务商管理
                        {
                            BasicManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.ServiceProvider"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Sys/ServiceProviderManagementPage.xaml" } });
                        }
                    #endregion
                }
                    #region 系统管理
                    {
                        // The role permission page is granted by either the write or the read role
                        // code.
                        if (item.ToString() == "W_Role" || item.ToString() == "R_Role")//权限管理
                        {
                            rootManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.RoleAuthority"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Sys/RolePermissionsListPage.xaml" } });
                        }
                        // Any settings code, write or read, adds the system settings page.
                        if (item.ToString() == "W_AutoTrackingConfig" || item.ToString() == "W_TrackingStatusConfig" || item.ToString() == "W_ExchangeRate" || item.ToString() == "R_AutoTrackingConfig" || item.ToString() == "R_TrackingStatusConfig" || item.ToString() == "R_ExchangeRate")//系统设置
                        {
                            rootManagerMenu.Items.Add(new Menu { Name = Language.Get("Lang.MainMenuItem.SystemSetup"), Runner = new Runner { Link = "pack://application:,,,/TELREBEX.Base;component/Views/Sys/SystemSettingPage.xaml" } });
                        }
                    }
                    #endregion
                }
            #endregion
            #endregion
            #region 开始菜单栏
            // Groups are deduplicated and added in a fixed order: operations, orders, customers,
            // finance, basic data, system. DistinctMenu changes each group in place and returns
            // it, so the list holds the same group objects built above.
            menuList.Add(DistinctMenu(operatingManagerMenu));
            menuList.Add(DistinctMenu(orderManagerMenu));
            menuList.Add(DistinctMenu(customerManagerMenu));
            menuList.Add(DistinctMenu(financialManagerMenu));
            menuList.Add(DistinctMenu(BasicManagerMenu));
            menuList.Add(DistinctMenu(rootManagerMenu));
            // The root menu takes the Lang.TELREBEX text rather than the Name property of this
            // class.
            Menu m_FFA = new Menu { Name = Language.Get("Lang.TELREBEX") };

            // Every group is nested under the root, empty ones included, and the order of menuList
            // becomes the order shown in the menu.
            foreach (Menu item in menuList)
            {
                m_FFA.Items.Add(item);
            }

            // The whole plugin menu appears as one top-level entry under the Lang.TELREBEX name, the
            // same name used for the root of the permission tree.
            PluginAPI.Environment.Menus.Add(m_FFA);
            #endregion
        }
        /// <summary>
        /// Removes pages whose localized Name repeats an earlier one, keeping the first occurrence
        /// and the original order. For names [Check, Weighing, Check] at indices 0, 1, 2, FindIndex
        /// returns 0, 1, 0, so only indices 0 and 1 match their own position and the result is
        /// [Check, Weighing]. Pages are compared by Name only, so two different links with the same
        /// text would also collapse into one. An empty group stays empty.
        /// </summary>
        public Menu DistinctMenu(Menu menu)
        {
            // The Where index i counts positions in one copy of Items and FindIndex searches a
            // fresh copy of the same items, so both refer to identical positions. The filtered
            // result is assigned as a new List, replacing the group's previous Items object.
            menu.Items = menu.Items.ToList().Where((x, i) => menu.Items.ToList().FindIndex(z => z.Name == x.Name) == i).ToList();
            // Returns the same menu it was given, so callers can use either the argument or the
            // return value.
            return menu;
        }
        /// <summary>
        /// Builds the permission tree shown in role settings and publishes it both on
        /// PermissionNode and in the shared PermissionRoot list. Leaf Tag1 values are the same
        /// codes that Started compares against, so a tag here affects the menu only if Started
        /// tests that exact string.
        /// </summary>
        private void SetPermissions()
        {
            // The root is marked unselected; IsSelected is not set on any other node in this tree.
            Node MenuPermission = new Node { Name = Language.Get("Lang.TELREBEX"), IsSelected = false };
            // The root has a single child, the select-all node, and every section hangs beneath
            // it.
            MenuPermission.Children = new System.Collections.ObjectModel.ObservableCollection<Node>
            {
                new Node
                {
                    // The select-all node carries no Tag1, so it contributes no permission code of
                    // its own.
                    Name = Language.Get("Lang.SelectAll"),
                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                    {
                        new Node
                        {
                            // Sections follow the menu groups in the same order, except that the
                            // last one uses the SystemSetup name rather than SystemManagement.
                            Name = Language.Get("Lang.MainMenuItem.OperationManagement"),
                            Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                            {
                                new Node
                                {
                                    // Leaf nodes pair a localized label with a Tag1 code, while
                                    // inner nodes such as this one have a name and children but no
                                    // Tag1.
                                    Name = Language.Get("Lang.MainMenuItem.Check") ,
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.CountTheBoxes"), Tag1 = "CheckBox" },
                                        new Node { Name = Language.Get("Lang.Permission.CheckAndConfirm"), Tag1 = "CheckConfirmation" },
                                        new Node { Name = Language.Get("Lang.Permission.BulkInventory"), Tag1 = "CheckBatchConfirmation" },
                                        new Node { Name = Language.Get("Lang.Permission.DownloadPackingList"), Tag1 = "DownloadPackinglist" },
                                        new Node { Name = Language.Get("Lang.Permission.QuickCount"), Tag1 = "CheckBoxsQuick" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.MainMenuItem.Weighing"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name =Language.Get("Lang.Permission.WeighingConfirmation"), Tag1 = "WeightConfirmation" },
                                        new Node { Name =Language.Get("Lang.Permission.BoxWeighing"), Tag1 = "UpdateBoxWeight" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.MainMenuItem.Bagging"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.AddBagging"), Tag1 = "AddPackage" },
                                        new Node { Name = Language.Get("Lang.Permission.ImportBaggingInformation"), Tag1 = "ImportPackage" },
                                        new Node { Name = Language.Get("Lang.Permission.PrintLabel"), Tag1 = "PrintPackage" },
                                        new Node { Name = Language.Get("Lang.Permission.DeleteBagging"), Tag1 = "DeletePackage" },
                                        new Node { Name = Language.Get("Lang.Permission.PushBaggingInformation"), Tag1 = "PushPackage" },
                                        new Node { Name = Language.Get("Lang.Permission.BaggingQuery"), Tag1 = "QueryPackage" },
                                        new Node { Name = Language.Get("Lang.Permission.AutomaticallyAdded"), Tag1 = "autoAddPackingList" }
                                    }
                                }
                            }
                        },
                        new Node
                        {
                            Name = Language.Get("Lang.MainMenuItem.OrderManagement"),
                            Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                            {
                                new Node
                                {
                                    // This child reuses the OrderManagement name of its parent
                                    // section; its nine leaves are the order codes that Started
                                    // tests for the order pages.
                                    Name = Language.Get("Lang.MainMenuItem.OrderManagement"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.CheckingOrder"), Tag1 = "QueryOrder" },
                                        new Node { Name = Language.Get("Lang.Permission.NewOrder"), Tag1 = "AddOrder" },
                                        new Node { Name = Language.Get("Lang.Permission.ChangeOrder"), Tag1 = "UpdateOrder" },
                                        new Node { Name = Language.Get("Lang.Permission.DeleteOrder"), Tag1 = "DeleteOrder" },
                                        new Node { Name = Language.Get("Lang.Permission.ExportOrder"), Tag1 = "ExportOrder" },
                                        new Node { Name = Language.Get("Lang.Permission.ImportOrder"), Tag1 = "ImportOrder" },
                                        new Node { Name = Language.Get("Lang.Permission.DownloadOrder"), Tag1 = "DoloadOrder" },  
                                        new Node { Name = Language.Get("Lang.Permission.PrintMark"), Tag1 = "DoloadLabelOrder" },
                                        new Node { Name = Language.Get("Lang.Permission.DownloadTheBill"), Tag1 = "DoloadOrderBill" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.MainMenuItem.DeliveryService"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.CheckThePickupList"), Tag1 = "FindPickup" },
                                        new Node { Name = Language.Get("Lang.Permission.AddPickUp"), Tag1 = "AddPickup" },
                                        new Node { Name = Language.Get("Lang.Permission.ModifyDelivery"), Tag1 = "UpdatePickup" },
                                        new Node { Name = Language.Get("Lang.Permission.DeletePickUp"), Tag1 = "DeletePickup" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.SupplierList"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.CheckNextList"), Tag1 = "QuerySupplierList" },
                                        new Node { Name = Language.Get("Lang.Permission.AddNextList"), Tag1 = "AddSupplierList" },
                                        new Node { Name = Language.Get("Lang.Permission.ModifyTheNextList"), Tag1 = "UpdateSupplierList" },
                                        new Node { Name = Language.Get("Lang.Permission.DeleteNextList"), Tag1 = "DeleteSupplierList" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.RolePermissionsSetting.物流跟踪"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.QueryLogisticsInFormation"), Tag1 = "QueryTracking" },
                                        new Node { Name = Language.Get("Lang.Permission.AddLogisticsInformation"), Tag1 = "AddTracking" },
                                        new Node { Name = Language.Get("Lang.Permission.ModifyLogisticsInformation"), Tag1 = "UpdateTracking" },
                                        new Node { Name = Language.Get("Lang.Permission.DeleteLogisticsInformation"), Tag1 = "DeleteTracking" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.TrackSetting"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {

                                        new Node { Name = Language.Get("Lang.Permission.AddTrackingConfiguration"), Tag1 = "W_TrackingConfig" },
                                        new Node { Name = Language.Get("Lang.Permission.ModifyTrackingConfiguration"), Tag1 = "W_TrackingConfig" },
                                        new Node { Name = Language.Get("Lang.Permission.DeleteTrackingConfiguration"), Tag1 = "W_TrackingConfig" },
                                        new Node { Name = Language.Get("Lang.Permission.TrackMap"), Tag1 = "W_TrackingMap" }
                                    }
                                }
                            }
                        },
                        new Node
                        {
                            Name = Language.Get("Lang.MainMenuItem.CustomerManagement"),
                            Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                            {
                                new Node { Name = Language.Get("Lang.Permission.CustomerBalanceInquiry"), Tag1 = "W_ClientBalance" },
                                new Node { Name = Language.Get("Lang.Permission.CustomerDiscountManagement"), Tag1 = "W_ClientDiscount" },
                                new Node { Name = Language.Get("Lang.Permission.CustomerPriceManagement"), Tag1 = "CustomerPrice" },
                                new Node { Name = Language.Get("Lang.Permission.CustomerInformationSubscription"), Tag1 = "CustomerInfoSetting" }
                            }
                        },
                        new Node
                        {
                            Name = Language.Get("Lang.MainMenuItem.FinancialManagement"),
                            Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                            {
                                new Node
                                {
                                    // This node and the others in the finance section group their
                                    // leaves, while the last two finance entries, QueryPrice and
                                    // UpdatePrice, sit directly under the section as leaves.
                                    Name = Language.Get("Lang.MainMenuItem.QueryPrice"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.PriceChecking"), Tag1 = "QueryFeePrice" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.OrderFeeManagement"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.CheckOrderFee"), Tag1= "GetBalance" },
                                        new Node { Name = Language.Get("Lang.Permission.AddOrderFee"), Tag1 = "AddFee" },
                                        new Node { Name = Language.Get("Lang.Permission.ModifyOrderFee"), Tag1 = "UpdateFee" },
                                        new Node { Name = Language.Get("Lang.Permission.ModifyPublishedFees"), Tag1 = "UpdatePublishedFee" },
                                        new Node { Name =Language.Get("Lang.Permission.ExportCost"), Tag1 = "ExportFee" },
                                        new Node { Name = Language.Get("Lang.Permission.FeeImport"), Tag1 = "ImportFee" },
                                        new Node { Name = Language.Get("Lang.Permission.ResetWeight"), Tag1 = "ResetWeight" },
                                        new Node { Name = Language.Get("Lang.Permission.ReplacementCost"), Tag1 = "ResetFee" },
                                        new Node { Name = Language.Get("Lang.Permission.Publish"), Tag1 = "ReleaseFee" },
                                        new Node { Name = Language.Get("Lang.Permission.Collection"), Tag1 = "CollectionFee" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.MainMenuItem.Chargeback"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.CheckWithholding"), Tag1 = "QueryChargeback" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.MainMenuItem.Indemnity"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.CheckCompensation"), Tag1 = "QueryCompensation" },
                                        new Node { Name = Language.Get("Lang.Permission.AddCompensation"), Tag1 = "AddCompensation" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.MainMenuItem.Replenishment"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.AddReplenishment"), Tag1 = "AddReplenishment" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.Permission.CostManagement"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.QueryCost"), Tag1 = "QueryCost" },
                                        new Node { Name =Language.Get("Lang.Permission.AddCost") , Tag1 = "AddCost" },
                                        new Node { Name = Language.Get("Lang.Permission.ModifyCost"), Tag1 = "UpdateCost" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.MainMenuItem.ServiceProviderBill"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.ServiceProviderBillManagement"), Tag1 = "ServiceProviderBill" },
                                        new Node { Name = Language.Get("Lang.Permission.ServiceProviderPayment"), Tag1 = "ServiceProviderPay" },
                                        new Node { Name = Language.Get("Lang.Permission.ServiceProviderRefund"), Tag1 = "ServiceProviderRefund" }
                                    }

                                },
                                new Node { Name = Language.Get("Lang.Permission.CheckPriceList"), Tag1 = "QueryPrice" },
                                new Node { Name = Language.Get("Lang.Permission.ModifyPriceList"), Tag1 = "UpdatePrice" }
                            }
                        },
                        new Node
                        {
                            Name = Language.Get("Lang.MainMenuItem.BasicData"),
                            Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                            {
                                new Node
                                {
                                    // Each basic data node holds add, edit and delete leaves,
                                    // except the service provider node, which has two leaves
                                    // sharing one tag.
                                    Name = Language.Get("Lang.ExpressModel"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.AddChannel"), Tag1 = "AddProductChannel" },
                                        new Node { Name = Language.Get("Lang.Permission.EditChannel"), Tag1 = "UpdateProductChannel" },
                                        new Node { Name = Language.Get("Lang.Permission.DeleteChannel"), Tag1 = "DeleteProductChannel" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.Permission.WarehouseManagement"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.AddWarehouse"), Tag1 = "AddWarehouse" },
                                        new Node { Name = Language.Get("Lang.Permission.ModifyWarehouse"), Tag1 = "UpdateWarehouse" },
                                        new Node { Name = Language.Get("Lang.Permission.DeleteWarehouse"), Tag1 = "DeleteWarehouse" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.MainMenuItem.StateManagement"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.NewCountry"), Tag1 = "AddCountry" },
                                        new Node { Name = Language.Get("Lang.Permission.ModifyCountry"), Tag1 = "UpdateCountry" },
                                        new Node { Name = Language.Get("Lang.Permission.DeleteCountry"), Tag1 = "DeleteCountry" }
                                    }
                                },
                                new Node
                                {
                                    Name = Language.Get("Lang.MainMenuItem.ServiceProvider"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name = Language.Get("Lang.Permission.QueryServiceProvider"), Tag1 = "W_ServiceProvider" },
                                        new Node { Name = Language.Get("Lang.Permission.ModifyServiceProvider"), Tag1 = "W_ServiceProvider" }
                                    }

                                }
                            }
                        },
                        new Node
                        {
                            Name = Language.Get("Lang.MainMenuItem.SystemSetup"),
                            Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                            {
                                new Node
                                {
                                    // The three label entries share the W_LabelConfig tag, so as
                                    // codes they cannot be told apart; among these leaves only
                                    // W_AutoTrackingConfig is tested by Started, where it adds the
                                    // system settings page.
                                    Name = Language.Get("Lang.MainMenuItem.SystemSetup"),
                                    Children = new System.Collections.ObjectModel.ObservableCollection<Node>
                                    {
                                        new Node { Name =Language.Get("Lang.Permission.ModifySystemSettings"), Tag1 = "UpdateSystemSetting" },
                                        new Node { Name = Language.Get("Lang.Permission.AddTag"), Tag1 = "W_LabelConfig" },
                                        new Node { Name = Language.Get("Lang.Permission.EdiTlabel"), Tag1 = "W_LabelConfig" },
                                        new Node { Name = Language.Get("Lang.Permission.RemoveLabel"), Tag1 = "W_LabelConfig" },
                                        new Node { Name = Language.Get("Lang.Permission.SystemSettings"), Tag1 = "W_AutoTrackingConfig" }
                                    }
                                }
                            }
                        }
                    }
                }
            };
            // The property keeps only the latest tree, so a second call to Started replaces it
            // while PermissionRoot keeps both copies.
            PermissionNode = MenuPermission;
            // PermissionRoot must already hold an IList<Node>; if the key is missing or holds
            // another type, the as cast yields null and the Add call below throws
            // NullReferenceException.
            IList<Node> nodeRoot = System.Windows.Application.Current.Properties["PermissionRoot"] as IList<Node>;
            // Appends rather than replaces, so entries already in the list are kept and this tree
            // follows them.
            nodeRoot.Add(PermissionNode);
            // Stores the same list reference back under the PermissionRoot key.
            System.Windows.Application.Current.Properties["PermissionRoot"] = nodeRoot;
        }
    }
}
