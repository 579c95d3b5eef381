using Pritebex.DCWlan;

namespace Pritebex.P2PUIMain.Utils
{
    public static class DeviceTypes
    {
        /// <summary>Display text of a device type: its name without the "DC_" prefix.</summary>
        public static string GetDeviceTypeToString(DCDeviceType type)
        {
            string name = type.ToString();
            return name.StartsWith("DC_") ? name.Substring(3) : name;
        }
    }
}
