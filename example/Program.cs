using System;
using Example;
using UnityEngine;

AppScenes.Register(AppSettings.FromEnvironment());
Host.LoadScene(0);
var screen = new TextScreen();
Console.Write(screen.Run(""));
string line;
while (!screen.Quit && (line = Console.ReadLine()) != null)
{
    Console.Write(screen.Run(line));
}

if (!screen.Quit)
{
    Console.Write(screen.Run("quit"));
}
