// Stands in for the phone: starts the server replacement (unless ZALTEDOR_ENDPOINT is set) and the app as Android does,
// prints the screen, then carries out one command a line from standard input, printing the screen after each.
using AndroidHost;
using TextPhone;
using ZalteDor.Server;

Microsoft.AspNetCore.Builder.WebApplication server = null;
if (Environment.GetEnvironmentVariable("ZALTEDOR_ENDPOINT") == null)
{
    server = await ServerHost.StartAsync();
    Environment.SetEnvironmentVariable("ZALTEDOR_ENDPOINT", server.Url());
}
await Phone.Start<ZalteDor.MainApplication, ZalteDor.MainActivity>();
using var screen = new Screen();
screen.Settle();
Console.WriteLine(screen.Render());
while (Phone.Running && Console.ReadLine() is { } line)
{
    if (line.Trim() is "" || line.StartsWith('#')) continue;
    Console.WriteLine("> " + line);
    try { await screen.Do(line); }
    catch (ArgumentException e) { Console.WriteLine("? " + e.Message); }
    Console.WriteLine(screen.Render());
}
await Phone.Quit();
if (server != null) await server.StopAsync();
