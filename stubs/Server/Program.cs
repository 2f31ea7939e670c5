// Part of the server stand-in for the app's backend: the start (dotnet run --project stubs/Server -- --urls URL [--store DIR] [--postkey KEY] [--release APP/BRAND/PLATFORM/VERSION]).
var app = ServerApp.Build(args);
app.Run();
