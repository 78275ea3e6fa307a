// Stand-in for the Unity player: starts the game (launch + first scene) and reads commands from stdin or a script.
using UnityEngine;

string server = null, data = "PlayerData", scene = "Title", script = null, link = null;
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--server": server = args[i + 1]; break;
        case "--data": data = args[i + 1]; break;
        case "--scene": scene = args[i + 1]; break;
        case "--script": script = args[i + 1]; break;
        case "--link": link = args[i + 1]; break;
        default: System.Console.Error.WriteLine("unknown option " + args[i]); return 2;
    }
}
if (server != null) System.Environment.SetEnvironmentVariable("GAME_SERVER", server);
// Unlike Unity, where persistentDataPath is read-only and chosen by the platform, this player sets
// it from --data, default PlayerData.
Application.persistentDataPath = data;
AndroidJavaObject.Link = link;

var player = new PlayerCommands();
PlayerCommands.Boot(scene);
System.Console.WriteLine("booted scene " + EngineHost.ActiveScene);
System.IO.TextReader input = script != null ? new System.IO.StreamReader(script) : System.Console.In;
string line;
while (!player.Quit && (line = input.ReadLine()) != null)
{
    string output = player.Execute(line);
    if (output.Length == 0) continue;
    if (script != null) System.Console.WriteLine("> " + line.Trim());
    System.Console.WriteLine(output);
}
return 0;
