// Stand-in for CoreWCF's service-model configuration: the calls the service makes to register its
// service class and endpoint (AddServiceModelServices, UseServiceModel, AddService,
// AddServiceEndpoint) and to listen on a named pipe (UseNetNamedPipe with Listen). Each endpoint
// whose address was passed to Listen is served by a NamedPipeListener while the host runs.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreWCF.Channels;
using CoreWCF.NetNamedPipe;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace CoreWCF
{
    /// <summary>
    /// The binding of a named-pipe endpoint.
    /// </summary>
    public class NetNamedPipeBinding
    {
    }
}

namespace CoreWCF.NetNamedPipe
{
    /// <summary>
    /// The named-pipe addresses the host listens on.
    /// </summary>
    public class NetNamedPipeOptions
    {
        internal List<Uri> Addresses { get; } = new List<Uri>();

        public void Listen(Uri address)
        {
            Addresses.Add(address);
        }
    }
}

namespace CoreWCF.Configuration
{
    /// <summary>
    /// Collects the services and endpoints that UseServiceModel serves.
    /// </summary>
    public interface IServiceBuilder
    {
        IServiceBuilder AddService<TService>() where TService : class;

        IServiceBuilder AddServiceEndpoint<TService, TContract>(NetNamedPipeBinding binding, string address) where TService : class;
    }

    internal class ServiceBuilder : IServiceBuilder
    {
        internal HashSet<Type> Services { get; } = new HashSet<Type>();

        internal List<(Type Service, Type Contract, Uri Address)> Endpoints { get; } = new List<(Type, Type, Uri)>();

        public IServiceBuilder AddService<TService>() where TService : class
        {
            Services.Add(typeof(TService));
            return this;
        }

        public IServiceBuilder AddServiceEndpoint<TService, TContract>(NetNamedPipeBinding binding, string address) where TService : class
        {
            Endpoints.Add((typeof(TService), typeof(TContract), new Uri(address)));
            return this;
        }
    }

    public static class ServiceModelExtensions
    {
        /// <summary>
        /// Registers the service builder; calling it again changes nothing.
        /// </summary>
        public static IServiceCollection AddServiceModelServices(this IServiceCollection services)
        {
            services.TryAddSingleton<ServiceBuilder>();
            return services;
        }

        /// <summary>
        /// Names the named-pipe addresses that endpoints may be served on.
        /// </summary>
        public static IWebHostBuilder UseNetNamedPipe(this IWebHostBuilder webHostBuilder, Action<NetNamedPipeOptions> configure)
        {
            var options = new NetNamedPipeOptions();
            configure(options);
            return webHostBuilder.ConfigureServices(services => services.AddSingleton(options));
        }

        /// <summary>
        /// Builds the services and endpoints, and serves each endpoint on a listened address from now
        /// until the host stops. A service class gets a new instance for each client connection.
        /// </summary>
        public static IApplicationBuilder UseServiceModel(this IApplicationBuilder app, Action<IServiceBuilder> configure)
        {
            IServiceProvider provider = app.ApplicationServices;
            var builder = provider.GetService<ServiceBuilder>()
                ?? throw new InvalidOperationException("AddServiceModelServices was not called.");
            configure(builder);

            var addresses = provider.GetService<NetNamedPipeOptions>()?.Addresses ?? new List<Uri>();
            var lifetime = provider.GetRequiredService<IHostApplicationLifetime>();
            var logger = provider.GetRequiredService<ILogger<NamedPipeListener>>();
            foreach (var (service, contract, address) in builder.Endpoints.Where(e => addresses.Contains(e.Address)))
            {
                if (!builder.Services.Contains(service))
                {
                    throw new InvalidOperationException($"Service {service.Name} was not added with AddService.");
                }

                var listener = new NamedPipeListener(address, contract, () => ActivatorUtilities.CreateInstance(provider, service), logger);
                listener.Start();
                lifetime.ApplicationStopping.Register(listener.Dispose);
            }

            return app;
        }
    }
}
