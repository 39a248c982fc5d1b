/*
 * Drives the game from standard input until input ends or Application.quitting fires, starting at
 * build index 0. A line that names a method declared on GameManager calls it on the last live
 * GameManager; any other line is key names plus a frame count. Each line that played prints one
 * status line with the scene, clock, player, floors, speeds, time scale and live texts.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Does the engine player's part: loads the first scene, then plays typed lines.
bool quit = false;
Application.quitting += () => quit = true;
Scenes.Register();
SceneManager.LoadScene(0);
string line;
while (!quit && (line = Console.ReadLine()) != null)
{
    // The appended empty word makes words[1] exist for one-word lines, so "Space" gives [Space,
    // ""].
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").ToArray();
    var clicks = typeof(GameManager).GetMethods().Where(m => m.Name == words[0] && m.DeclaringType == typeof(GameManager));
    try
    {
        if (clicks.Any())
        {
            // A button, slider or dropdown on the live GameManager: the overload that takes the argument.
            var click = clicks.First(m => m.GetParameters().All(p => p.ParameterType != typeof(int) || int.TryParse(words[1], out _)));
            var values = click.GetParameters().Select(p => Convert.ChangeType(words[1], p.ParameterType, CultureInfo.InvariantCulture));
            click.Invoke(UnityEngine.Object.FindObjectsOfType<GameManager>().Last(), values.ToArray());
        }
        else
        {
            Input.SetKeys(words.Where(w => w != "" && !int.TryParse(w, out _)).Select(Enum.Parse<KeyCode>).ToArray());
            // Runs as many frames as the largest number given, and at least one, so "Space 20"
            // holds Space for 20 frames.
            for (int i = Math.Max(1, words.Select(w => int.TryParse(w, out int n) ? n : 0).Max()); i > 0; i--)
            {
                Time.Frame();
            }
            Input.SetKeys();
        }
    }
    catch (Exception e)
    {
        // Reflection wraps an error thrown inside the called method, so the inner message is
        // shown, and continue skips the status line.
        Console.WriteLine("Not played: " + (e.InnerException ?? e).Message);
        continue;
    }
    var player = GameObject.FindGameObjectWithTag("Player");
    var pieces = UnityEngine.Object.FindObjectsOfType<ObjectScript>().Where(o => o.OT == ObjectScript.ObjType.Floor).ToList();
    var texts = UnityEngine.Object.FindObjectsOfType<Text>().Select(t => '"' + t.text + '"');
    Console.WriteLine(FormattableString.Invariant($"{SceneManager.GetActiveScene().name} time={Time.time:F2} player={player?.transform.position} floors={pieces.Count}")
        + $" speed={string.Join("/", pieces.Select(p => p.speed).Distinct())} timeScale={Time.timeScale} texts: {string.Join(" ", texts)}");
}
