// Hub stand-in: the devices of the appliances in cloud.json, their state kept in memory. Each device
// of a subscribed appliance reports to that appliance's group every TelemetryPeriod seconds, and a
// command from the app changes its state and is reported at once.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;

namespace Cloud
{
    public record SendDataObject(string JsonData, string SystemDeviceName, int Type);

    public class SensorHub : Hub
    {
        public Task SubscribeAfterMobileLogin(string applianceID)
        {
            Devices.Subscribed.TryAdd(applianceID, true);
            return Groups.AddToGroupAsync(Context.ConnectionId, applianceID);
        }

        public Task GetDataFromDevice(SendDataObject data) => Devices.Apply(data, Clients);
    }

    public class Devices(IHubContext<SensorHub> hub) : BackgroundService
    {
        record Device(string ApplianceID, int TelemetryPeriod, JsonObject State);

        public static readonly ConcurrentDictionary<string, bool> Subscribed = new();

        /// <summary>For each device type: the report's fields and the command's fields they take.</summary>
        static readonly Dictionary<int, (string Report, string Command)[]> Fields = new()
        {
            [60] = [("power", "Power"), ("mode", "Mode"), ("fan", "Fan"), ("temperature", "Temp"), ("protocol", "Protocol")],
            [71] = [("power1", "power1"), ("power2", "power2")],
            [59] = [("percent", "Percent")],
        };

        /// <summary>Every device that has a state in cloud.json (the phone has none), by SystemDeviceName.</summary>
        static readonly Dictionary<string, Device> All = Server.Data["Users"].AsArray()
            .SelectMany(user => user["Appliances"].AsArray())
            .SelectMany(appliance => appliance["Devices"]["Device_Info"].AsArray()
                .Where(info => appliance["States"][(string)info["SystemDeviceName"]] != null)
                .Select(info => new Device((string)appliance["ApplianceID"], (int)info["TelemetryPeriod"], State(appliance, info))))
            .ToDictionary(device => (string)device.State["name"]);

        static JsonObject State(JsonNode appliance, JsonNode info)
        {
            var state = appliance["States"][(string)info["SystemDeviceName"]].DeepClone().AsObject();
            state["name"] = (string)info["SystemDeviceName"];
            state["deviceTypeID"] = (int)info["Type"];
            return state;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            for (int second = 1; !stoppingToken.IsCancellationRequested; second++)
            {
                await Task.Delay(1000, stoppingToken);
                foreach (var device in All.Values.Where(d => Subscribed.ContainsKey(d.ApplianceID) && second % d.TelemetryPeriod == 0))
                    await Report(hub.Clients, device);
            }
        }

        public static Task Apply(SendDataObject data, IHubClients<IClientProxy> clients)
        {
            if (!All.TryGetValue(data.SystemDeviceName ?? "", out var device) || !Fields.TryGetValue(data.Type, out var fields))
                return Task.CompletedTask;
            var command = JsonNode.Parse(data.JsonData);
            lock (device.State)
                foreach (var (report, commandField) in fields)
                    device.State[report] = command[commandField]?.DeepClone();
            Console.WriteLine($"{data.SystemDeviceName} <- {data.JsonData}");
            return Report(clients, device);
        }

        static Task Report(IHubClients<IClientProxy> clients, Device device)
        {
            JsonNode state;
            lock (device.State)
                state = device.State.DeepClone();
            return clients.Group(device.ApplianceID).SendAsync((string)state["name"], state);
        }
    }
}
