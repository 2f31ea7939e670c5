using System.Net.NetworkInformation;

/// <summary>
/// 硬件绑定: 取本机网卡Mac地址
/// </summary>
public static class BindingHardware
{
    /// <summary>
    /// 第一个可用(非回环)网卡的Mac地址, 没有时返回空字符串
    /// </summary>
    public static string GetMacAddress()
    {
        try
        {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                string mac = adapter.GetPhysicalAddress().ToString();
                if (mac.Length != 0 && mac.Trim('0').Length != 0)
                {
                    return mac;
                }
            }
        }
        catch
        {
        }
        return string.Empty;
    }
}
