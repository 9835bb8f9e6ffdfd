/*
 * Reads one property from WMI objects of a given class, filtered to the device whose PNP device ID
 * carries a given four-character DEV_ code. Both getters run a SELECT * query through
 * QueryManagementObjectCollection, walk the results and take the value from the first object that
 * IsTargetDeviceID accepts. An empty device ID accepts the first object of the class. Errors on a
 * single object are logged and the loop moves on; when nothing matches, the results are an empty
 * string or 0.
 */
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Globalization;
using System.Management;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    public class WindowsManagementObject
    {
        /// <summary>
        /// Compared exactly against the uppercased four characters after DEV_, so it only matches
        /// when given in uppercase; an empty value matches every object.
        /// </summary>
        private string _deviceID = string.Empty;

        public WindowsManagementObject(string deviceID)
        {
            _deviceID = deviceID;
        }

        public ManagementObjectCollection QueryManagementObjectCollection(string objClass)
        {
            ManagementObjectCollection mbmRtn = null;
            // The class name is concatenated into the query text unchanged. The caller owns the
            // returned collection, and both getters below wrap it in using.
            using (var mbs = new ManagementObjectSearcher("SELECT * FROM " + objClass))
            {
                mbmRtn = mbs?.Get();
            }

            return mbmRtn;
        }

        public string GetManagementObjectString(string objClass, string propName)
        {
            string strRtn = string.Empty;
            using (var mbmCollection = QueryManagementObjectCollection(objClass))
            {
                foreach (ManagementObject mbmObj in mbmCollection)
                {
                    try
                    {
                        if (IsTargetDeviceID(mbmObj))
                        {
                            // A missing or null property throws here. The exception is logged and
                            // the loop goes on to the next object instead of returning.
                            strRtn = mbmObj[propName].ToString();
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        LoggingServices.Instance.WriteLine<ManagementObjectInfo>("GetManagementObjectUInt Failed.", LogLevel.Error);
                    }
                }

                mbmCollection?.Dispose();
            }

            return strRtn;
        }

        public uint GetManagementObjectUInt(string objClass, string propName)
        {
            uint uiRtn = 0;
            using (var mbmCollection = QueryManagementObjectCollection(objClass))
            {
                foreach (ManagementObject mbmObj in mbmCollection)
                {
                    try
                    {
                        if (IsTargetDeviceID(mbmObj))
                        {
                            // A null property value converts to 0 and is still taken as the match;
                            // a value that cannot be converted throws, is logged and the next
                            // object is tried.
                            uiRtn = Convert.ToUInt32(mbmObj[propName], CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        LoggingServices.Instance.WriteLine<ManagementObjectInfo>("GetManagementObjectUInt Failed.", LogLevel.Error);
                    }
                }

                mbmCollection?.Dispose();
            }

            return uiRtn;
        }

        /// <summary>
        ///  Checking the specified device id for the specified manObject
        /// </summary>
        private bool IsTargetDeviceID(ManagementObject manObject)
        {
            try
            {
                if (string.IsNullOrEmpty(_deviceID))
                {
                    return true;
                }

                // For example, a PNPDeviceID of PCI\VEN_1234&DEV_1A2B&... yields 1A2B. When DEV_
                // is absent the extracted ID stays empty and cannot match, because an empty target
                // was already accepted above.
                string pnpDeviceID = manObject["PNPDeviceID"].ToString();
                string deviceID = string.Empty;
                //PNPDeviceID="PCI\VEN_xxxx&DEV_xxxx&SUBSYS_xxxxxxxx&……"
                // Find "DEV_"
                if (!string.IsNullOrEmpty(pnpDeviceID))
                {
                    int index = pnpDeviceID.IndexOf("DEV_", StringComparison.Ordinal);
                    if (index != -1)
                    {
                        // Fewer than four characters after DEV_ makes Substring throw; the catch
                        // logs it and the object is rejected.
                        deviceID = pnpDeviceID.Substring(index + 4, 4).ToUpper(CultureInfo.InvariantCulture);
                    }
                }

                if (deviceID == _deviceID)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<ManagementObjectInfo>("IsTargetDeviceID Failed.", LogLevel.Error);
            }

            return false;
        }
    }

    /// <summary>
    /// Empty type, used only as the log category type argument in the WriteLine calls above.
    /// </summary>
    public class ManagementObjectInfo
    {
    }
}
