// Stand-in for the driver-support service that the core's DSAManager asks through ExternalClient:
// it answers the IExternal operation GetDownloads(language, country) as SOAP 1.1 over HTTP, as
// BasicHttpBinding sends it, on the address in DSA_EXTERNAL_ADDRESS (default
// http://localhost:28380/DSA/External). Its devices come from the file named on its command line,
// read anew for every request: one device a line, "id, name, category, current driver version,
// offered driver version" (the last "none" when it offers none); blank lines and lines starting
// with # are skipped. Every other operation is answered with a SOAP fault.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;

namespace DSA.External
{
    [DataContract(Name = "DetectionResult", Namespace = Program.ContractNamespace)]
    public class DetectionResult
    {
        [DataMember] public ulong SessionId { get; set; }
        [DataMember] public Device[] Devices { get; set; }
    }

    [DataContract(Name = "Device", Namespace = Program.ContractNamespace)]
    public class Device
    {
        [DataMember] public uint Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Category { get; set; }
        [DataMember] public string UnmodifiedCurrentDriverVersion { get; set; }
        [DataMember] public Driver UpdatedDriver { get; set; }
    }

    [DataContract(Name = "Driver", Namespace = Program.ContractNamespace)]
    public class Driver
    {
        [DataMember] public uint Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string ExtendedDescription { get; set; }
        [DataMember] public string ReleaseDate { get; set; }
        [DataMember] public string UnmodifiedVersion { get; set; }
        [DataMember] public bool IsUpdate { get; set; }
        [DataMember] public string DcRecordUrl { get; set; }
    }

    public static class Program
    {
        public const string ContractNamespace = "http://schemas.datacontract.org/2004/07/DSA.External";
        private const string AddressSetting = "DSA_EXTERNAL_ADDRESS";
        private const string DefaultAddress = "http://localhost:28380/DSA/External";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string OperationNamespace = "http://tempuri.org/";
        private const string GetDownloadsAction = OperationNamespace + "IDetection/GetDownloads";

        private static ulong _sessionId;

        public static int Main(string[] args)
        {
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: DSA <device file>");
                return 2;
            }
            string address = Environment.GetEnvironmentVariable(AddressSetting);
            address = (string.IsNullOrEmpty(address) ? DefaultAddress : address).TrimEnd('/');
            using HttpListener listener = new HttpListener();
            listener.Prefixes.Add(address + "/");
            listener.Start();
            Console.WriteLine("Listening on " + address);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, args[0], address);
                }
                catch (Exception e)
                {
                    // A failure in Answer before the reply is written leaves the default status
                    // 200 and an empty body, where a WCF service would answer with a fault. Such
                    // failures include a request body that is not XML and a device line that
                    // cannot be parsed.
                    Console.Error.WriteLine(e.Message);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private static void Answer(HttpListenerContext context, string deviceFile, string address)
        {
            XElement body = XDocument.Load(context.Request.InputStream).Root?.Element(XName.Get("Body", SoapNamespace))?.Elements().FirstOrDefault();
            string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
            context.Response.ContentType = "text/xml; charset=utf-8";
            // An unmatched SOAPAction gets a plain s:Client fault with status 500 here, whereas a
            // WCF service answers an action it does not know with its own ActionNotSupported
            // fault.
            if (action != GetDownloadsAction || body?.Name != XName.Get("GetDownloads", OperationNamespace))
            {
                context.Response.StatusCode = 500;
                WriteEnvelope(context.Response.OutputStream, writer =>
                {
                    writer.WriteStartElement("s", "Fault", SoapNamespace);
                    writer.WriteElementString("faultcode", "s:Client");
                    writer.WriteElementString("faultstring", "The stand-in answers only " + GetDownloadsAction + ", not '" + action + "'.");
                    writer.WriteEndElement();
                });
                return;
            }
            string language = (string)body.Element(XName.Get("language", OperationNamespace));
            string country = (string)body.Element(XName.Get("country", OperationNamespace));
            DetectionResult result = new DetectionResult
            {
                SessionId = ++_sessionId,
                Devices = ReadDevices(deviceFile, address, language, country).ToArray()
            };
            Console.WriteLine($"GetDownloads({language}, {country}): session {result.SessionId}, {result.Devices.Length} devices");
            WriteEnvelope(context.Response.OutputStream, writer =>
            {
                writer.WriteStartElement("GetDownloadsResponse", OperationNamespace);
                new DataContractSerializer(typeof(DetectionResult), "GetDownloadsResult", OperationNamespace).WriteObject(writer, result);
                writer.WriteEndElement();
            });
        }

        private static void WriteEnvelope(Stream output, Action<XmlWriter> writeBody)
        {
            using XmlWriter writer = XmlWriter.Create(output, new XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false) });
            writer.WriteStartElement("s", "Envelope", SoapNamespace);
            writer.WriteStartElement("s", "Body", SoapNamespace);
            writeBody(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// The devices of the file; the driver offered for a device is an update when its version
        /// is higher than the installed one, compared part by part as numbers.
        /// </summary>
        private static IEnumerable<Device> ReadDevices(string deviceFile, string address, string language, string country)
        {
            foreach (string line in File.ReadAllLines(deviceFile))
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                string[] fields = line.Split(',').Select(field => field.Trim()).ToArray();
                if (fields.Length != 5)
                {
                    throw new InvalidDataException("A device line has 5 fields: " + line);
                }
                Device device = new Device
                {
                    Id = uint.Parse(fields[0]),
                    Name = fields[1],
                    Category = fields[2],
                    UnmodifiedCurrentDriverVersion = fields[3]
                };
                string offered = fields[4];
                if (!offered.Equals("none", StringComparison.OrdinalIgnoreCase))
                {
                    device.UpdatedDriver = new Driver
                    {
                        Id = device.Id,
                        Name = $"{device.Category} driver {offered}",
                        Description = $"{device.Category} driver {offered} for {device.Name}",
                        ExtendedDescription = $"{device.Category} driver {offered} for {device.Name}; installed: {device.UnmodifiedCurrentDriverVersion}",
                        UnmodifiedVersion = offered,
                        IsUpdate = CompareVersions(offered, device.UnmodifiedCurrentDriverVersion) > 0,
                        DcRecordUrl = $"{address}/Download/{device.Id}?language={Uri.EscapeDataString(language ?? "")}&country={Uri.EscapeDataString(country ?? "")}"
                    };
                }
                yield return device;
            }
        }

        private static int CompareVersions(string a, string b)
        {
            long[] x = a.Split('.').Select(long.Parse).ToArray();
            long[] y = b.Split('.').Select(long.Parse).ToArray();
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int c = (i < x.Length ? x[i] : 0).CompareTo(i < y.Length ? y[i] : 0);
                if (c != 0)
                {
                    return c;
                }
            }
            return 0;
        }
    }
}
