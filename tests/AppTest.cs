using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the app in the example's scene, in a fresh working folder, one input line at a time.
public abstract class AppTest
{
    protected Host host;

    protected AppTest()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        Start();
    }

    // A new start, as a new process would make it.
    protected void Start()
    {
        EngineLoop.Reset();
        DragController.isDragEnabled = false;
        DragController.isDraggingItem = false;
        host = new Host();
    }

    protected string Run(params string[] lines)
    {
        foreach (string line in lines) host.Run(line);
        return host.Screen();
    }

    protected void Create(string name, string answers) =>
        Run("click AddButton", "type nameInput " + name, "type answerInput " + answers, "click Confirm");

    // The screen line of the N-th active object of that name, without its indent; null if none shows.
    protected string Shown(string name, int nth = 1) =>
        host.Screen().Split('\n').Select(l => l.Trim()).Where(l => l == name || l.StartsWith(name + " ")).ElementAtOrDefault(nth - 1);

    protected string[] Titles() =>
        host.Screen().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("titleText ")).ToArray();
}
