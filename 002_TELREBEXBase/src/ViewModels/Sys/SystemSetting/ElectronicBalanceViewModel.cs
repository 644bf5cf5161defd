using System;
using System.Configuration;
using System.IO.Ports;
using System.Windows;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models.Settings;
using TELREBEX.Base.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace TELREBEX.Base.ViewModels.Sys.SystemSetting
{
    /// <summary>
    /// Electronic balance settings: the serial port the scale is read from, kept in the EB.* keys
    /// of the program's configuration that ElectronicBalanceSerialPort reads.
    /// </summary>
    public class ElectronicBalanceViewModel : NotificationObject
    {
        public DelegateCommand SaveCommand { get; private set; }

        /// <summary>
        /// The serial ports of this machine.
        /// </summary>
        public string[] PortNames { get; private set; }

        public ElectronicBalanceSetting Setting { get; private set; }

        public ElectronicBalanceViewModel()
        {
            SaveCommand = new DelegateCommand(Save);
            PortNames = SerialPort.GetPortNames();
            // The model's defaults stand where the configuration holds no value.
            Setting = new ElectronicBalanceSetting();
            var portName = ConfigurationManager.AppSettings["EB.PortName"];
            var baudRate = ConfigurationManager.AppSettings["EB.BaudRate"];
            var dataBits = ConfigurationManager.AppSettings["EB.DataBits"];
            if (!string.IsNullOrEmpty(portName))
                Setting.PortName = portName;
            if (!string.IsNullOrEmpty(baudRate))
                Setting.BaudRate = int.Parse(baudRate);
            if (!string.IsNullOrEmpty(dataBits))
                Setting.DataBits = int.Parse(dataBits);
        }

        /// <summary>
        /// Writes the settings to the configuration and reopens the port with them.
        /// </summary>
        private void Save()
        {
            try
            {
                ElectronicBalanceSerialPort.SaveAndInit(Setting.PortName, Setting.BaudRate, Setting.DataBits);
                MessageBox.Show(Language.Get("Lang.SaveSuccess"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
