// The start: plays the plug-in's host, one game command a line from standard input (README.md).
using System;

Console.Write(HostSession.LoadPlugin());
var session = new HostSession();

for (string line; (line = Console.ReadLine()) != null;)
{
    Console.WriteLine($"> {line}");
    Console.Write(session.Run(line));
}
