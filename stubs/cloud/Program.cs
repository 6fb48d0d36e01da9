// Cloud stand-in: the login, appliance-list and device-list calls of DorsariaRemoteUserInfo and the
// SignalR hub /hubs/sensorhub with the devices behind it, all read from cloud.json. Not the real cloud.
using System.IdentityModel.Tokens.Jwt;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.IdentityModel.Tokens;

Cloud.Server.Build(args).Run();

namespace Cloud
{
    public record Credentials(string Username, string Password);

    public static class Server
    {
        public static readonly JsonNode Data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cloud.json")));

        /// <summary>Listens where ASP.NET Core is told to, by default http://localhost:5000.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddSignalR();
            builder.Services.AddHostedService<Devices>();
            var app = builder.Build();

            app.MapPost("/api/login", (Credentials credentials) =>
                User(credentials) == null ? Results.Unauthorized() : Results.Ok(new { credentials.Username }));
            app.MapPost("/api/appliances", (Credentials credentials) =>
                User(credentials) is JsonNode user
                    ? Results.Ok(user["Appliances"].AsArray().Select(a => new { ApplianceName = (string)a["ApplianceName"], ApplianceID = (string)a["ApplianceID"] }))
                    : Results.Unauthorized());
            app.MapGet("/api/appliances/{applianceID}/devices", (string applianceID, HttpRequest request) =>
                TokenUser(request)?["Appliances"].AsArray().FirstOrDefault(a => (string)a["ApplianceID"] == applianceID) is JsonNode appliance
                    ? Results.Text(appliance["Devices"].ToJsonString(), "application/json")
                    : Results.Unauthorized());
            app.MapHub<SensorHub>("/hubs/sensorhub");
            return app;
        }

        static IEnumerable<JsonNode> Users => Data["Users"].AsArray();

        static JsonNode User(Credentials credentials) =>
            Users.FirstOrDefault(u => (string)u["Username"] == credentials.Username && (string)u["Password"] == credentials.Password);

        /// <summary>The user named by the bearer token, when the token is signed with the app's key.</summary>
        static JsonNode TokenUser(HttpRequest request)
        {
            string header = request.Headers.Authorization;
            if (header == null || !header.StartsWith("Bearer "))
                return null;
            var token = Data["Token"];
            var parameters = new TokenValidationParameters
            {
                ValidIssuer = (string)token["Issuer"],
                ValidAudience = (string)token["Issuer"],
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes((string)token["Key"])),
            };
            try
            {
                new JwtSecurityTokenHandler().ValidateToken(header.Substring("Bearer ".Length), parameters, out SecurityToken validated);
                return Users.FirstOrDefault(u => (string)u["Username"] == ((JwtSecurityToken)validated).Subject);
            }
            catch (Exception e) when (e is SecurityTokenException || e is ArgumentException)
            {
                return null;
            }
        }
    }
}
