// The Unity player's part: builds the scene, runs its frames in real time and turns the commands
// typed on standard input, one a line, into the scene's button clicks.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

string folder = args.Length > 0 ? args [0] : Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "DogDoor");
// Must run before the scene is built: it sets the data folder, loads PlayerPrefs and destroys
// every component registered so far.
EngineHost.StartAfresh (folder);
Scene scene = new Scene ();

BlockingCollection<string> lines = new BlockingCollection<string> ();
// ReadLine blocks, so a background thread queues the lines while frames keep running; end of input
// completes the queue, which ends the main loop once it is drained.
new Thread (() => {
	string line;
	while ((line = Console.ReadLine ()) != null) {
		lines.Add (line);
	}
	lines.CompleteAdding ();
}) { IsBackground = true }.Start ();

Stopwatch clock = Stopwatch.StartNew ();
double last = 0;
void Frame ()
{
	double now = clock.Elapsed.TotalSeconds;
	EngineHost.RunFrame ((float)(now - last));
	last = now;
}

Frame ();
Console.WriteLine (scene.Screen ());
while (!lines.IsCompleted) {
	Frame ();
	// Waits at most 33 ms for a line, so an idle player still runs about 30 frames a second; blank
	// lines do nothing.
	if (!lines.TryTake (out string command, 1000 / 30) || command.Trim ().Length == 0) {
		continue;
	}
	Console.WriteLine ("> " + command);
	if (command == "quit") {
		break;
	}
	try {
		if (command.StartsWith ("wait")) {
			// "wait 2.5" keeps running frames for two and a half seconds; the invariant culture
			// makes the dot the decimal sign on any machine.
			double until = clock.Elapsed.TotalSeconds + double.Parse (command.Substring (4), System.Globalization.CultureInfo.InvariantCulture);
			while (clock.Elapsed.TotalSeconds < until) {
				Thread.Sleep (1000 / 30);
				Frame ();
			}
		} else if (!scene.Command (command)) {
			Console.WriteLine ("(not on screen or not interactable)");
		}
	} catch (Exception e) {
		Console.Error.WriteLine (e);
	}
	Frame ();
	Console.WriteLine (scene.Screen ());
}
