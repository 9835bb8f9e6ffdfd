/*
 * Startup class for the web host built in Program. It registers the CoreWCF services and exposes
 * IGCCService under the IIGCC contract on a net.pipe endpoint, using the same pipe address that
 * Program listens on.
 */
using CoreWCF;
using CoreWCF.NetNamedPipe;
using CoreWCF.Configuration;
using PellaRel.ZALSAREL.CommunicationService;
namespace PellaRel.ZALSAREL.WinService
{
    public class WCFStartup
    {
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddServiceModelServices();
        }

        public void Configure(IApplicationBuilder app)
        {
            app.UseServiceModel(builder =>
            {
                builder.AddService<IGCCService>();
                builder.AddServiceEndpoint<IGCCService, IIGCC>(new NetNamedPipeBinding(), "net.pipe://localhost/igcc/netservice");
            });
        }
    }
}
