/*
 * Reads the raw SMBIOS table blob from WMI, walks its structures one after another, and turns each
 * type 17 (memory device) structure into a payload record that is serialized to JSON. Invoke
 * creates the container and list, GetMemoryInformation fetches the blob and walks it, and
 * ParseTables decodes one structure with the three lookup helpers. GetMemoryInformation logs and
 * swallows its own exceptions, so Invoke still serializes whatever records were added before a
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    public static class MemoryCapability
    {
        #region MemoryDetails        

        /// <summary>
        /// Returns the JSON of a PlatformMemoryPayloads whose list holds one entry per memory
        /// device found; the list is empty if the WMI query returns nothing. The empty string comes
        /// back only if serialization itself throws.
        /// </summary>
        public static string Invoke()
        {
            SystemInfoData.PlatformMemoryPayloads data = new SystemInfoData.PlatformMemoryPayloads();
            // The list must exist before the walk, because GetMemoryInformation returns silently
            // without adding anything when handed null.
            data.MemoryPayloads = new List<SystemInfoData.PlatformMemoryPayloadData>();
            string memoryCapabilityInformation = string.Empty;

            try
            {
                GetMemoryInformation(data.MemoryPayloads);
                memoryCapabilityInformation = JsonConvert.SerializeObject(data);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>
                    ("Invoke Memory Capability. " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return memoryCapabilityInformation;
        }

        /// <summary>
        /// Gets the SMBios raw table and populates the payload data with memory specific table data
        /// </summary>
        /// <param name="payloadData">List of PlatformMemoryPayloadData</param>        
        public static void GetMemoryInformation(List<SystemInfoData.PlatformMemoryPayloadData> payloadData)
        {
            try
            {
                if (payloadData == null)
                {
                    return;
                }

                int readPointer = 0;                
                byte[] smBiosData = Array.Empty<byte>();
                // If the query yields several objects, the loop keeps only the last blob; if it
                // yields none, smBiosData stays empty and the check below skips the walk.
                using (ManagementObjectSearcher managementObjSearcher = new ManagementObjectSearcher("root\\WMI", "SELECT SMBiosData FROM MSSmBios_RawSMBiosTables"))
                using (ManagementObjectCollection managementObjectCollection = managementObjSearcher.Get())
                {
                    foreach (ManagementBaseObject managementBaseObject in managementObjectCollection)
                    {
                        smBiosData = (byte[])managementBaseObject["SMBiosData"];
                    }
                }

                if ((smBiosData != null) && (smBiosData.Length != 0))
                {
                    byte tableType;
                    do
                    {
                        // The structure start is kept before readPointer moves on, because
                        // ParseTables reads its fields as offsets from this position.
                        int begin = readPointer;
                        // Each structure starts with a type byte followed by a length byte giving
                        // the size of its formatted area, after which its string set follows.
                        tableType = smBiosData[readPointer];
                        //The SMBIOS spec defines 127 table types. The rest up to 256 are
                        //either terminator type that indicates end of table, or is tool specific.
                        //If the tableType is 127, it indicates any payload could follow the header(32bit address, 64-bit address etc)
                        if (tableType == 127)
                        {
                            break;
                        }

                        // Because the length is a single byte, the formatted area skipped here is
                        // at most 255 bytes.
                        byte length = smBiosData[readPointer + 1]; //table length
                        readPointer += length; //set to offset

                        //Table always ends with 2 NULL chars. 
                        //Not interested in string sets, as we only need type 17 memory type table data
                        while (BitConverter.ToUInt16(smBiosData, readPointer) != 0) 
                        { 
                            readPointer++; 
                        }
                        readPointer += 2; // Reach the "End of table" marker
                                            
                        // If the end of the strings are reached without finding a second NULL, an additional NULL
                        // immediately follows the regular NULL terminating the last string. This is a fairly common situation
                        // because many tables contain 1 or 2 strings
                        if (smBiosData[readPointer] == 0)
                        {
                            readPointer++;
                        }

                        // Only memory device structures are decoded; every other type is skipped
                        // over after its strings.
                        if (tableType == 17)
                        {
                            payloadData.Add(ParseTables(smBiosData, begin, readPointer));
                        }                        

                    } while (readPointer <= smBiosData.Length);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>
                    ("GetMemoryInformation. " + ex.Message + ex.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// Takes a single-bit mask value, not a bit number; zero gives "Reserved", bit 0 (value 1)
        /// and any value with more than one bit set fall to "Unknown".
        /// </summary>
        private static string GetTypeDetails(int index)
        {
            switch (index)
            {
                case 0x0000: //Reserved all bits are 0s
                    return "Reserved";
                case 0x0002: //bit1
                    return "Other";
                case 0x0004: //bit2
                    return "Unknown";
                case 0x0008: //bit3
                    return "Fast-Paged";
                case 0x0010: //bit4
                    return "Static Column";
                case 0x0020: //bit5
                    return "Pseudo-Static";
                case 0x0040: //bit6
                    return "RAMBUS";
                case 0x0080: //bit7
                    return "Synchronous";
                case 0x0100: //bit8
                    return "CMOS";
                case 0x0200: //bit9
                    return "EDO";
                case 0x0400: //bit10
                    return "Window DRAM";
                case 0x0800: //bit11
                    return "Cache DRAM";
                case 0x1000: //bit12
                    return "Non-volatile";
                case 0x2000: //bit13
                    return "Registered (Buffered)";
                case 0x4000: //bit14
                    return "Unbuffered (Unregistered)";
                case 0x8000: //bit15
                    return "LRDIMM";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Maps the one-byte form factor code; codes above 0x10 give "Unknown".
        /// </summary>
        private static string GetFormFactors(int index)
        {
            switch (index)
            {
                case 0x00: //invalid
                    return "Invalid";
                case 0x01: //other
                    return "Other";
                case 0x02: //unknown
                    return "Unknown";
                case 0x03:
                    return "SIMM";
                case 0x04:
                    return "SIP";
                case 0x05:
                    return "CHIP";
                case 0x06:
                    return "DIP";
                case 0x07:
                    return "ZIP";
                case 0x08:
                    return "Proprietary Card";
                case 0x09:
                    return "DIMM";
                case 0x0A:
                    return "TSOP";
                case 0x0B:
                    return "Row of Chips";
                case 0x0C:
                    return "RIMM";
                case 0x0D:
                    return "SODIMM";
                case 0x0E:
                    return "SRIMM";
                case 0x0F:
                    return "FB-DIMM";
                case 0x10:
                    return "Die";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Maps the one-byte memory type code; 0x15 through 0x17 give "Reserved" and codes above
        /// 0x23 give "Unknown".
        /// </summary>
        private static string GetRamType(int index)
        {
            switch (index)
            {
                case 0x00: //invalid
                    return "Invalid";
                case 0x01: //other
                    return "Other";
                case 0x02: //unknown
                    return "Unknown";
                case 0x03: //DRAM
                    return "DRAM";
                case 0x04: //EDRAM
                    return "EDRAM";
                case 0x05: //VRAM
                    return "VRAM";
                case 0x06: //SRAM
                    return "SRAM";
                case 0x07: //RAM
                    return "RAM";
                case 0x08:
                    return "ROM";
                case 0x09:
                    return "FLASH";
                case 0x0A:
                    return "EEPROM";
                case 0x0B:
                    return "FEPROM";
                case 0x0C:
                    return "EPROM";
                case 0x0D:
                    return "CDRAM";
                case 0x0E:
                    return "3DRAM";
                case 0x0F:
                    return "SDRAM";
                case 0x10:
                    return "SGRAM";
                case 0x11:
                    return "RDRAM";
                case 0x12:
                    return "DDR";
                case 0x13:
                    return "DDR2";
                case 0x14:
                    return "DDR2 FB-DIMM";
                case 0x15:
                    return "Reserved";
                case 0x16:
                    return "Reserved";
                case 0x17:
                    return "Reserved";
                case 0x18:
                    return "DDR3";
                case 0x19:
                    return "FBD2";
                case 0x1A:
                    return "DDR4";
                case 0x1B:
                    return "LPDDR";
                case 0x1C:
                    return "LPDDR2";
                case 0x1D:
                    return "LPDDR3";
                case 0x1E:
                    return "LPDDR4";
                case 0x1F:
                    return "Logical non-volatile device";
                case 0x20:
                    return "HBM (High Bandwidth Memory)";
                case 0x21:
                    return "HBM2 (High Bandwidth Memory Generation 2)";
                case 0x22:
                    return "DDR5";
                case 0x23:
                    return "LPDDR5";
                default:
                    return "Unknown";
            }
        }
        /// <summary>
        /// Parses the particular table and maps the data to respective data members of payloaddata model
        /// </summary>
        /// <param name="table">SMBios raw table</param>
        /// <param name="begin">Offset counter where particular table type begins</param>
        /// <param name="end">Offset counter where particular table type ends</param>
        /// <returns>PlatformMemoryPayloadData</returns>
        private static SystemInfoData.PlatformMemoryPayloadData ParseTables(byte[] table, int begin, int end)
        {
            SystemInfoData.PlatformMemoryPayloadData data = new SystemInfoData.PlatformMemoryPayloadData();
            int memoryReadPointer = begin;            
            
            data.MemoryType = GetRamType(table[memoryReadPointer + 0x12]); //RAM Type Details
            data.FormFactor = GetFormFactors(table[memoryReadPointer + 0x0E]);
            // BitConverter reads the word in the machine's byte order, which on little-endian
            // hosts matches SMBIOS field order.
            int typeDetail = BitConverter.ToUInt16(table, memoryReadPointer + 0x13);
            // Each set bit of the 16-bit word is turned back into its mask value and named, and
            // the names are joined in bit order. For example, 0x2080 has bits 7 and 13 set and
            // yields "Synchronous, Registered (Buffered)"; a zero word yields "Reserved".
            data.TypeDetail = typeDetail == 0 ? GetTypeDetails(0) : string.Join(", ", Enumerable.Range(0, 16).Where(bit => (typeDetail & (1 << bit)) != 0).Select(bit => GetTypeDetails(1 << bit)));
            // The raw value is shown with a fixed unit suffix, so 3200 becomes "3200 MT/s" and a
            // zero field becomes "0 MT/s".
            data.Speed = BitConverter.ToUInt16(table, memoryReadPointer + 0x15).ToString(System.Globalization.CultureInfo.InvariantCulture) + " MT/s";
            // The whole byte is written as a decimal number with invariant culture, so a value of
            // 2 gives "2".
            data.Rank = (table[memoryReadPointer + 0x1B]).ToString(System.Globalization.CultureInfo.InvariantCulture);
            return data;
        }
        #endregion
    }
}
