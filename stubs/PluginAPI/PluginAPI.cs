// Stand-in for the plug-in host's API (PluginAPI): the contract a plug-in exports, its menus and its permission tree.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PluginAPI
{
    public interface IPlugin
    {
        string Name { get; }
        int InitIndex { get; }
        Node PermissionNode { get; set; }
        void Init();
        void Started();
    }

    public class Menu
    {
        public string Name { get; set; }
        public Runner Runner { get; set; }
        public IList<Menu> Items { get; set; } = new List<Menu>();
    }

    public class Runner
    {
        public string Link { get; set; }
    }

    public class Node
    {
        public string Name { get; set; }
        public string Tag1 { get; set; }
        public bool IsSelected { get; set; }
        public ObservableCollection<Node> Children { get; set; }
    }

    public static class Environment
    {
        public static IList<Menu> Menus { get; } = new List<Menu>();
    }
}
