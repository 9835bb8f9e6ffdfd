/*
 * Builds and runs the Windows service host, then blocks until the service stops. It registers
 * Worker as the hosted service that drives sensor and session activity, and registers the
 * background helpers as singletons that Worker receives through its constructor. It sets up NLog
 * file logging with daily archives. It also starts a web host whose startup class exposes the
 * CoreWCF service over a local named pipe.
 */
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using NLog.Targets;
using NLog.Config;
using NLog;
using PellaRel.ZALSAREL.WinService.BackgroundActivity.SysmanEnvironment;
using PellaRel.ZALSAREL.WinService.BackgroundActivity.System;
using PellaRel.ZALSAREL.WinService.BackgroundActivity.Video;
using PellaRel.ZALSAREL.WinService.BackgroundActivity;
using PellaRel.ZALSAREL.CommunicationService;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using CoreWCF.Configuration;
using CoreWCF.NetNamedPipe;
using CoreWCF;
using LogLevel = NLog.LogLevel;
using CoreWCF.Channels;

namespace PellaRel.ZALSAREL.WinService
{
    internal class Program
    {
        static void Main(string[] args)
        {
            IHost host = Host.CreateDefaultBuilder(args)
                .UseWindowsService(config =>
                {
                    // This name is used when the process runs under the Windows service control
                    // manager.
                    config.ServiceName = "PellaRel_IGCC_WinService";
                })
                .ConfigureServices(services =>
                {
                    services.AddHostedService<Worker>();
                    // Registering these as singletons means Worker and any other consumer share
                    // one instance of each for the life of the host.
                    services.AddSingleton<ALSSensor>();
                    services.AddSingleton<ALSSensorUpdate>();
                    services.AddSingleton<Sysman>();
                    services.AddSingleton<MediaKeysInitializer>();
                    services.AddSingleton<ServiceUserBackgroundManager>();
                    services.AddSingleton<EventLogHandler>();
                    services.AddServiceModelServices();
                    services.AddLogging(loggingBuilder =>
                    {
                        // configure Logging with NLog
                        loggingBuilder.ClearProviders();
                        var target = new FileTarget("File")
                        {
                            FileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/Intel/GCC/gcc_svc_log_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt",
                            Layout = "${longdate} ${uppercase:${level}} ${message} ${exception:format=ToString}",
                            ArchiveFileName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/Intel/GCC/gcc_svc_log_{#}.txt",
                            ArchiveEvery = FileArchivePeriod.Day,
                            ArchiveNumbering = ArchiveNumberingMode.Date,
                            MaxArchiveFiles = 7,
                            ConcurrentWrites = false,
                            KeepFileOpen = true,
                            OpenFileCacheTimeout = 30
                        };
                        // The "*" pattern matches every logger name, and Debug is the lowest level
                        // written.
                        var rule = new LoggingRule("*", LogLevel.Debug, target);
                        var config = new LoggingConfiguration();
                        config.AddTarget(target);
                        config.AddRule(rule);
                        loggingBuilder.AddNLog(config);
                    });
                })
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    // Port 0 on the loopback address lets the operating system choose a free port,
                    // so HTTP is reachable only from this machine.
                    webBuilder.UseUrls("http://127.0.0.1:0");
                    webBuilder.UseNetNamedPipe(options =>
                    {
                        // This pipe address must match the endpoint address that WCFStartup
                        // registers for the service.
                        options.Listen(new Uri("net.pipe://localhost/igcc/netservice"));
                    });
                    webBuilder.UseStartup<WCFStartup>();
                }).Build();
            host.Run();
        }
    }
}
