/*
 * The Lean Touch example: one finger command a line from standard input, the scene's state after each.
 * Usage: dotnet run --project examples/lean
 */
using System;

var scene = new LeanScene();
Console.Write(scene.State());
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line.Trim());
    Console.Write(scene.Execute(line));
}
