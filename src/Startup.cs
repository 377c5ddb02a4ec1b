using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using FenroDor.Model;
using FenroDor.Services;

namespace FenroDor
{
    public class Startup
    {
        /// <summary>
        /// The same name must be used in AddPolicy and in UseCors.
        /// </summary>
        private readonly string MyAllowSpecificOrigins = "_myAllowSpecificOrigins";
        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddCors(options =>
            {
                options.AddPolicy(MyAllowSpecificOrigins, builder =>
                {
                    // Browsers may call the API only from this single origin, with any header and
                    // any method.
                    builder.WithOrigins("http://localhost:3000")
                    .AllowAnyHeader()
                    .AllowAnyMethod();
                });
            });
            // UseMvc requires endpoint routing to be turned off.
            services.AddMvc(options => options.EnableEndpointRouting = false);
            // Scoped services get a new instance per request, so EnsureCreated runs on every
            // request.
            services.AddScoped<IUserSettingsRepository, UserSettingsRepository>();
            services.AddScoped<ILicenseRepository, LicenseRepository>();
            services.AddScoped<IAdminRepository, AdminRepository>();
            services.AddScoped<IMailRepository, MailRepository>();
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IHostingEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            // CORS is registered before MVC so its headers are applied to controller responses.
            app.UseCors(MyAllowSpecificOrigins);
            app.UseMvc();
        }
    }
}
