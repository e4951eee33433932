// Stand-in for the company's web services: one small ASP.NET Core host serving every call of both apps on 127.0.0.1.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;

namespace Renvedor.Server
{
    public class Program
    {
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var data = new ServerData(Path.Combine(AppContext.BaseDirectory, "data"));
            var app = builder.Build();
            ContentService.Map(app, data);
            NotificationService.Map(app, data);
            GeofenceService.Map(app, data);
            ReviewService.Map(app, data);
            SearchService.Map(app, data);
            RewardService.Map(app, data);
            ObveTiaService.Map(app, data);
            IdentityService.Map(app, data);
            AccountService.Map(app, data);
            FeedbackService.Map(app, data);
            RemoteConfigService.Map(app, data);
            WeatherService.Map(app, data);
            ImageService.Map(app);
            return app;
        }

        public static void Main(string[] args) => Create(args).Run();
    }
}
