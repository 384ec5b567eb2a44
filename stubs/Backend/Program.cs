// Stands in for the product's backend (not available): serves every APIConst route on 127.0.0.1 from in-memory state.
// Port: RENBENOR_BACKEND_PORT (default 5080, the client's default APIConst.BaseUrl); seed data: seed.json beside it,
// its {port} the port served here.
var port = int.Parse(Environment.GetEnvironmentVariable("RENBENOR_BACKEND_PORT") ?? "5080");
var server = new Backend.BackendServer(port);
server.Store.Seed(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")).Replace("{port}", port.ToString()));
await server.App.RunAsync();
