/*
 * Enums for customer-display light choices and serial-port parity modes: none, odd and even.
 */
using System.IO.Ports;

namespace DALLALIN.RMS.POS.Cores.CustDisplay;

public enum CustDisplayLight
{
    Price = 0,
    Total = 1,
    Summoney = 2,
    Chge = 3,
    None = 4
}

public enum SerialPortCheckType
{
    无校验 = 0,
    奇校验 = 1,
    偶校验 = 2
}
