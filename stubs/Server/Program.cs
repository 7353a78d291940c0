// Stand-in for the company's time-tracking server; start it with
// dotnet run --project stubs/Server -- --urls http://127.0.0.1:PORT
using System;
using System.IO;
using Chronos.Stubs;

ServerApp.Build(args, ServerState.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"))).Run();
