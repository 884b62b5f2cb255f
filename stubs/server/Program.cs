// Starts the backend replacement: dotnet run --project stubs/server -- --urls http://127.0.0.1:5080
Dallato.Server.Backend.Create(args).Run();
