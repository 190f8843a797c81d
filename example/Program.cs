using System;
using UnityEngine;

/// <summary>
/// Starts the game: dotnet run --project example -- [--lang LANGUAGE] [--data DIR]
/// [--screen WIDTHxHEIGHT], then reads commands from standard input until quit, the end of input
/// or Application.Quit.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--lang") Engine.Language = Enum.Parse<SystemLanguage>(args[i + 1], true);
			else if (args[i] == "--data") Engine.DataPath = args[i + 1];
			else if (args[i] == "--screen")
			{
				string[] size = args[i + 1].Split('x');
				Engine.SetScreen(int.Parse(size[0]), int.Parse(size[1]));
			}
		}
		var host = new Host();
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try
			{
				Console.Write(host.Run(line));
			}
			catch (Exception e)
			{
				Console.WriteLine("Error: " + e);
			}
		}
	}
}
