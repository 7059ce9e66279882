// The host: builds the scene, runs its frames and reads the player's commands, one a line.
using System;
using System.Globalization;
using UnityEngine;

// Builds the scene, runs two seconds of frames and prints the first screen, then handles one
// command a line until the input ends or the game calls Application.Quit. A tap that hits
// something is followed by one frame (0.02 s, one deltaTime), so the next show includes its
// effects.
var scene = new Scene();
scene.Wait(2);
Console.WriteLine("Commands: show | tap X (a number from show, or a name) | wait S (seconds). The end of the input quits.");
Console.Write(scene.Show());
string line;
while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 2 && words[0] == "tap")
    {
        if (scene.Tap(words[1])) scene.Wait(Time.deltaTime);
        else Console.WriteLine("nothing to tap there");
    }
    else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        scene.Wait(seconds);
    else if (words.Length == 1 && words[0] == "show")
        Console.Write(scene.Show());
    else if (words.Length > 0)
        Console.WriteLine("show | tap X | wait S");
}
