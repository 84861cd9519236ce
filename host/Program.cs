/*
 * The start: boots the game on the engine stand-in, shows the splash, the logo and the menu, then
 * carries out one command a line from standard input, printing the screen after each.
 * Usage: dotnet run --project host [-- --seed N]
 */
using System;

int? seed = null;
if (args.Length == 2 && args[0] == "--seed" && int.TryParse(args[1], out var value))
    seed = value;

var host = new GameHost(seed);
host.RunStartup(Console.Write);
string line;
while (!host.Ended && (line = Console.ReadLine()) != null)
{
    var output = host.Execute(line);
    if (output == null)
        break;
    Console.WriteLine("> " + line.Trim());
    Console.Write(output);
}
