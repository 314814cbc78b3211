using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game as the start does, seed 4 (the first look comes 12 s in): commands in, printed lines out.</summary>
public abstract class Play
{
    static readonly StringWriter log = new();

    protected Play()
    {
        Engine.output = log;
        log.GetStringBuilder().Clear();
        Program.Start(4);
        Do("play", "wait 0.02");
    }

    protected static int Mark => log.GetStringBuilder().Length;

    protected static Student[] Students => Object.FindObjectsOfType<Student>();

    protected static string Since(int mark) => log.ToString()[mark..];

    /// <summary>Runs the commands and returns what they printed.</summary>
    protected static string Do(params string[] commands)
    {
        int mark = Mark;
        Array.ForEach(commands, Program.Execute);
        return Since(mark);
    }

    /// <summary>Runs frame by frame until the condition holds, at most 60 s.</summary>
    protected static void Until(Func<bool> done)
    {
        for (int frame = 0; frame < 3000 && !done(); frame++)
        {
            Do("wait 0.02");
        }
    }

    protected static string Until(string text)
    {
        int mark = Mark;
        Until(() => Since(mark).Contains(text));
        return Since(mark);
    }

    /// <summary>Walks the player straight to a point in one second.</summary>
    protected static void Walk(Vector3 to)
    {
        Vector3 from = Object.FindObjectOfType<PlayerController>().transform.position;
        Do($"move {(to.x - from.x) / 4} {(to.y - from.y) / 4}", "wait 1", "move 0 0");
    }

    protected static float Meter(Student student) => student.GetComponentInChildren<Slider>().value;

    /// <summary>The simulated time of the first printed line that holds the text.</summary>
    protected static double At(string text, string what) =>
        double.Parse(text.Split('\n').First(line => line.Contains(what)).Split(' ')[0]);
}
