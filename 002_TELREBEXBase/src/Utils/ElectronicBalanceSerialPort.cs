/*
 * Holds one process-wide serial connection to an electronic balance and turns each line the
 * balance sends into a weight in kilograms for the DataReceived callback. Settings come from the
 * EB.* appSettings keys through Init(), or are passed directly to Init(port, baud, bits).
 * SaveAndInit writes new values to the config file and then reopens the port through Init().
 * Incoming lines are parsed in port_DataReceived, and lines that cannot be parsed are dropped
 * without notice.
 */
using System;
using System.Configuration;
using System.IO.Ports;
using System.Windows;

namespace TELREBEX.Base.Utils
{
    public class ElectronicBalanceSerialPort
    {
        /// <summary>
        /// The single shared port, replaced each time Init(port, baud, bits) runs.
        /// </summary>
        private static SerialPort _port;

        /// <summary>
        /// Called from the SerialPort DataReceived event, which runs on a secondary thread, so a
        /// subscriber that touches the UI must marshal to the dispatcher.
        /// </summary>
        public static Action<decimal> DataReceived { get; set; }

        public static string PortName { get; private set; }

        public static int BaudRate { get; private set; }

        public static int DataBits { get; private set; }

        public static void Init()
        {
            try
            {
                var portName = ConfigurationManager.AppSettings["EB.PortName"];
                String baudRate = ConfigurationManager.AppSettings["EB.BaudRate"];
                String dataBits = ConfigurationManager.AppSettings["EB.DataBits"];
                // If any of the three keys is missing or empty, no port is opened and no message
                // is shown. A non-numeric baud rate or data-bit value throws from int.Parse and
                // ends in the message box.
                if (string.IsNullOrEmpty(portName) || string.IsNullOrEmpty(baudRate) ||
                    string.IsNullOrEmpty(dataBits))
                {
                    return;
                }

                Init(portName, int.Parse(baudRate), int.Parse(dataBits));
            }
            catch
            {
                MessageBox.Show("Load electronic balance serial port configuration failed");
            }
        }

        public static void Init(string portName, int baudRate, int dataBits)
        {
            // The previous port is closed and disposed only if it is still open. Errors from that
            // step are ignored so the new port can still be opened.
            if (_port != null && _port.IsOpen)
            {
                try
                {
                    _port.Close();
                    _port.Dispose();
                }
                catch { }
            }
            ElectronicBalanceSerialPort.PortName = portName;
            ElectronicBalanceSerialPort.BaudRate = baudRate;
            ElectronicBalanceSerialPort.DataBits = dataBits;
            try
            {
                // Parity is fixed at None; stop bits and handshake keep the SerialPort defaults.
                _port = new SerialPort(ElectronicBalanceSerialPort.PortName, baudRate, Parity.None, dataBits);
                _port.DataReceived += port_DataReceived;
                _port.Open();
            }
            catch
            {
                MessageBox.Show("Open serial port " + ElectronicBalanceSerialPort.PortName + " failed");
            }
        }

        public static void SaveAndInit(string portName, int? baudRate, int? dataBits)
        {
            // The three EB.* keys must already exist in the exe's appSettings, because their
            // entries are read before being set. A null baud rate or data-bit value is stored as
            // an empty string, so Init() returns without reopening and leaves any current port as
            // it is.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings["EB.PortName"].Value = portName;
            config.AppSettings.Settings["EB.BaudRate"].Value = baudRate.ToString() ?? "";
            config.AppSettings.Settings["EB.DataBits"].Value = dataBits.ToString() ?? "";
            config.Save();
            // Without the refresh, ConfigurationManager.AppSettings would still give Init() the
            // cached old values.
            ConfigurationManager.RefreshSection("appSettings");

            Init();
        }

        private static void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // The expected line layout is one sign character, a seven-character number, then
                // the unit. For example, "-  12.50 lb" gives sign "-", value "  12.50" and unit
                // "lb", so -12.50 lb becomes -5.670 kg after rounding to three places. A line
                // shorter than eight characters throws, and the exception is swallowed below.
                var data = ((SerialPort)sender).ReadLine();
                var flag = data.Substring(0, 1);
                var val = data.Substring(1, 7);
                var unit = data.Substring(8).Trim();
                decimal number;
                // A value that does not parse is dropped, and units other than lb pass through
                // unchanged.
                if (decimal.TryParse(val, out number))
                {
                    if (flag.Equals("-"))
                    {
                        number = 0 - number;
                    }
                    //lb轉換kg
                    if (unit.Equals("lb"))
                    {
                        number = Decimal.Round(number * (decimal)0.4535924,3);
                    }
                    if (DataReceived != null)
                    {
                        DataReceived.Invoke(number);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

    }
}
