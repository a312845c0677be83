// Stand-in host (the phone's part) for running the app as text: the console entry point.
//     dotnet run --project stubs/Phone        (type commands; or pipe a script on stdin)
// Settings: API_BASE_URL (use that server; unset starts the server stand-in in-process),
// REALM_PATH (the app's local data file, see stubs/Realm).
using Phone;

using var host = new PhoneHost(Console.In, Console.Out) { EchoInput = Console.IsInputRedirected };
host.Start();
host.Run();
