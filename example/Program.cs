/*
 * Builds the scenes from environment settings, loads the loader, then runs console lines as
 * commands until quit or end of input.
 */
using System;
using Example;
using UnityEngine;

AppScenes.Register(AppSettings.FromEnvironment());
Host.LoadScene(0);
var screen = new TextScreen();
Console.Write(screen.Snapshot());
var line = "";
while (!screen.Quit && line != null)
{
    Console.WriteLine("---");
    Console.Write(screen.Run(line));
    line = Console.ReadLine();
}

if (!screen.Quit)
{
    Console.Write(screen.Run("quit"));
}
