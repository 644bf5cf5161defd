/*
 * Loads the scheduled job list once, when the view model is constructed. No command reloads it,
 * and a failed load shows the error and leaves Data null.
 */
using System;
using System.Data;
using System.Windows;
using TELREBEX.Base.Data;
using Microsoft.Practices.Prism.ViewModel;

namespace TELREBEX.Base.ViewModels.Sys.SystemSetting
{
    /// <summary>
    /// The scheduled jobs: the JOB.* entries of t_config.
    /// </summary>
    public class ScheduleManagementViewModel : NotificationObject
    {
        private DataTable _data;
        public DataTable Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        public ScheduleManagementViewModel()
        {
            try
            {
                Data = DataProvider.LoadSchedule();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
