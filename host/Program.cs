// Starts BelbeVo in a text console: the screen after every change, one command a line on
// standard input (type N TEXT, tap N, pick N ITEM, back, scan TEXT, quit).
using System;
using BelbeVo.Host;
using BelbeVo.Models;

var url = Environment.GetEnvironmentVariable("SOLSATEC_API_URL");
if (!string.IsNullOrEmpty(url))
{
    Base.SolsatecMobileApiUrl = url.EndsWith("/") ? url : url + "/";
}
var phone = new Phone();
phone.Start();
var shown = string.Empty;
while (!phone.Closed)
{
    var screen = phone.Screen();
    if (screen != shown)
    {
        Console.Write(screen);
        shown = screen;
    }
    var line = Console.ReadLine();
    if (line == null || line.Trim() == "quit")
    {
        break;
    }
    if (line.Trim().Length == 0)
    {
        continue;
    }
    Console.WriteLine($"> {line.Trim()}");
    var error = phone.Run(line);
    if (error != null)
    {
        Console.WriteLine(error);
    }
}
return 0;
