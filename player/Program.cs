using System;
using Player;

// The host of the game: builds a scene as Unity would load it, then reads one command a line.
// Usage: dotnet run --project player -- [--scene Main|Editor] [--platform other|android|webgl|iphone|webplayer|editor]
//        [--data DIR] [--assets DIR] [--lang English|Russian|...] [--player-id ID] [--pack N]
using (var session = new Session(Options.Parse(args)))
{
    string line;
    while ((line = Console.ReadLine()) != null && session.Run(line))
    {
    }
}
