using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene afresh for a test, with a save folder of its own, and keeps what the
/// commands print.
/// </summary>
public abstract class Session : IDisposable
{
    protected static readonly string Root = Example.ProjectRoot();
    protected readonly string Folder = Directory.CreateTempSubdirectory().FullName;
    readonly StringWriter output = new StringWriter();

    protected Session()
    {
        Console.SetOut(output);
    }

    protected string Start(bool debug = false, bool demo = false, string dataPath = null)
    {
        Engine.Reset();
        Localization.Language = "en";
        output.GetStringBuilder().Clear();
        Example.Build(debug, demo, dataPath ?? Path.Combine(Root, "src"), Path.Combine(Folder, "Saves"));
        return output.ToString();
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string command in commands) Example.Run(command);
        return output.ToString();
    }

    /// <summary>The board's box lines, joined by "|".</summary>
    protected string Boxes()
    {
        return string.Join("|", Run("board").Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("box ")));
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(Folder, true);
    }
}
