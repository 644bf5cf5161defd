/*
 * Serializable serial-port settings for a device. A new instance starts with an empty port name,
 * 9600 baud and 8 data bits, and the setters store values without range checks.
 */
using System;

namespace TELREBEX.Base.Models.Settings
{
    [Serializable]
    public  class ElectronicBalanceSetting
    {

        private string _portName="";
        public string PortName
        {
            get { return _portName; }
            set { _portName = value; }
        }

        private int _baudRate = 9600;
        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        private int _dataBits = 8;
        public int DataBits
        {
            get { return _dataBits; }
            set { _dataBits = value; }
        }
    }
}
