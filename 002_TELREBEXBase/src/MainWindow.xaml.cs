using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using PluginAPI;

namespace TELREBEX.Base
{
    /// <summary>
    /// The start: does the host program's part. It puts the login and permission settings of
    /// App.config into the application properties, finds the plug-in through MEF by its export
    /// "IPlugin", starts it, shows its menus and opens a clicked menu item's page in the frame; it
    /// hands the role editor the permission groups of the plug-ins' permission trees.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            foreach (string key in new[] { "Account", "Password", "Name", "OrganizationName", "Permission" })
            {
                Application.Current.Properties[key] = ConfigurationManager.AppSettings[key];
            }
            Application.Current.Properties["PermissionRoot"] = new List<Node>();
            var container = new CompositionContainer(new AssemblyCatalog(typeof(MainWindow).Assembly));
            foreach (IPlugin plugin in container.GetExportedValues<IPlugin>("IPlugin").OrderBy(p => p.InitIndex))
            {
                plugin.Init();
                plugin.Started();
            }
            MainMenu.ItemsSource = PluginAPI.Environment.Menus;
            // The role editor's permission groups: each node of the plug-ins' trees whose children
            // carry permission codes, with those codes.
            var groups = new Dictionary<string, object>();
            AddPermissionGroups((IList<Node>)Application.Current.Properties["PermissionRoot"], groups);
            Application.Current.Properties["moduleListMap"] = JsonConvert.SerializeObject(groups);
        }

        private static void AddPermissionGroups(IEnumerable<Node> nodes, Dictionary<string, object> groups)
        {
            foreach (Node node in nodes ?? Enumerable.Empty<Node>())
            {
                var codes = node.Children?.Where(c => c.Tag1 != null).Select(c => new { c.Name, Code = c.Tag1 }).ToList();
                if (codes?.Count > 0)
                {
                    groups[node.Name] = codes;
                }
                AddPermissionGroups(node.Children, groups);
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menu = ((FrameworkElement)e.OriginalSource).DataContext as PluginAPI.Menu;
            if (menu?.Runner != null)
            {
                MainFrame.Navigate(new Uri(menu.Runner.Link));
            }
        }
    }
}
