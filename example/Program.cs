// Starts the game on the engine's stand-in and answers typed commands, one a line, with a status line each.
using System;

ExampleScene.Start();
ExampleScene.Wait(1f / 60f); // Unity shows a frame before any touch
Console.WriteLine(ExampleScene.Status());
for (string line; (line = Console.ReadLine()) != null;)
    Console.WriteLine(ExampleScene.Command(line.Trim()));
