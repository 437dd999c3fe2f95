/*
 * Sets up services and the request pipeline for the host built in Program. ConfigureServices adds
 * the application services and MediatR. It also adds a transient IConfiguration, rebuilt on each
 * resolution from the Serilog settings file for the current environment, plus SignalR and CORS.
 * Configure adds routing, then CORS limited to the localhost origin on the application port, then
 * HTTPS redirection, and maps ServerHub at /network.
 */
using MediatR;
using Microsoft.AspNetCore.Builder;
using Ixvalia.Core.DynamicLoader;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.RequestProcessor;
using System;
using System.Collections.Generic;

namespace Ixvalia.Pni.WebServer
{
    public class Startup
    {
        #region Private-Data
        private bool _IsDevEnvironment;
        #endregion

        #region Constructors
        public Startup(IConfiguration configuration, IWebHostEnvironment env)
        {
            Configuration = configuration;
            // The environment flag is captured here because ConfigureServices receives no
            // environment, and its factory lambda reads the flag later.
            _IsDevEnvironment = env.IsDevelopment();
        }
        #endregion

        #region Public-Properties
        public IConfiguration Configuration { get; }

        #endregion

        #region Public-Functions

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddServerServices();

            services.AddMediatRToServiceCollection();

            services.AddTransient<IConfiguration>((sp) =>
            {
                var configurationBuilder = new ConfigurationBuilder();
                // The development environment reads serilogSettingsDev.json and any other
                // environment reads serilogSettingsProd.json. A missing file throws when
                // IConfiguration is resolved.
                if (_IsDevEnvironment)
                    configurationBuilder.AddJsonFile("serilogSettingsDev.json");
                else
                    configurationBuilder.AddJsonFile("serilogSettingsProd.json");

                return configurationBuilder.Build();
            });

            services.AddHttpContextAccessor();
            services.AddSignalR(options => {
                options.EnableDetailedErrors = true;
                // 3 * 1024 * 1024 is 3,145,728 bytes, which caps a single incoming hub message and
                // the stream buffer.
                options.MaximumReceiveMessageSize = 3 * 1024 * 1024;
                options.StreamBufferCapacity = 3 * 1024 * 1024;
                options.ClientTimeoutInterval = TimeSpan.MaxValue;
            });
            services.AddCors();
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IHostApplicationLifetime appLife)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            
            if (appLife != null)
            {
                appLife.ApplicationStopping.Register(() => { });
            }

            app.UseRouting();

            var validDomains = new List<string>() { $"http://localhost:{Program.ApplicationPort}" };

            // Credentials are allowed, so an explicit origin list is needed here, since CORS
            // forbids a wildcard origin together with credentials.
            app.UseCors(builder =>
            builder.AllowAnyHeader()
             .AllowAnyMethod()
             .WithOrigins(validDomains.ToArray())
             .AllowCredentials());
            app.UseHttpsRedirection();
            // Clients connect at /network to call ServerHub.ExecuteRequest.
            app.UseEndpoints(options => options.MapHub<ServerHub>("/network"));
        }
        #endregion
    }
}
