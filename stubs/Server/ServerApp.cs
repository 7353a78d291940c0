using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Chronos.Stubs
{
    /// <summary>
    /// Stand-in for the company's time-tracking server (not the real one): an ASP.NET Core app that
    /// routes every POST on its path alone, so the app reaches it through http_proxy.
    /// </summary>
    public static class ServerApp
    {
        public static WebApplication Build(string[] args, ServerState state)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            app.MapPost("/tau/{call}", async (string call, HttpContext context) =>
            {
                var form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
                return state.Handle(call, context, form);
            });
            app.MapGet("/tau/media/{id:int}.jpeg", (int id) => state.GetPhoto(id));
            return app;
        }
    }
}
