using System.Windows;
using Common.Utils;
using TELREBEX.Base.Models;

namespace TELREBEX.Base.Views.Finance
{
    /// <summary>
    /// The weight and cost tolerances (local settings) that the bill's cost trial compares with.
    /// </summary>
    public partial class ServiceProviderBillSettingWindow : Window
    {
        public ServiceProviderBillSettingWindow()
        {
            InitializeComponent();
            DataContext = SerializeUtils.Get<OrderInputPreSettingModel>();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            SerializeUtils.Save<OrderInputPreSettingModel>();
            Close();
        }
    }
}
