/*
 * Code-behind for a WPF window that holds selection results as public properties: one client's id,
 * name and manager name, or parallel lists for several clients.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TELREBEX.Base.ViewModels;

namespace TELREBEX.Base.Views.WIN
{
    /// <summary>
    /// ClientSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClientSelectWindow : Window
    {
        /// <summary>
        /// Nullable, so it stays null until something assigns a client id.
        /// </summary>
        public int? ClientId { get; set; }

        public string ClientName { get; set; }

        public string ManagerName { get; set; }

        /// <summary>
        /// Elements are int? as well, matching ClientId.
        /// </summary>
        public List<int?> MultipleClientId { get; set; }

        public List<string> MultipleClientName { get; set; }
        public List<string> MultipleManagerName { get; set; }


        
        public ClientSelectWindow()
        {
            InitializeComponent();
        }
    
    }
}
