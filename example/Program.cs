// The host's part: opens a drawing in the stand-in host, loads the add-in and runs its commands as
// a user would, printing the drawing's balloons and layers after each one.
// Usage: Example.exe DRAWING.xml COMMAND...
//   add[:inspection,nobasic,noref,reset]   remove   toggle   delete:N
using DimIQ;
using SolidWorks.Interop.sldworks;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: Example.exe DRAWING.xml [add[:inspection,nobasic,noref,reset] | remove | toggle | delete:N]...");
            return 2;
        }

        // The add-in's trial check runs as async void: this context runs its continuations here
        // and lets it finish, so that its dialog and its toast are not lost.
        var context = new CountingContext();
        SynchronizationContext.SetSynchronizationContext(context);

        var swApp = new SldWorks();
        DrawingDoc drawing = swApp.OpenDrawing(args[0]);
        var addin = new SwAddin();
        addin.ConnectToSW(swApp, 0);
        context.RunUntilDone();

        foreach (string command in args.Skip(1))
        {
            Console.WriteLine("> " + command);
            string[] parts = command.Split(new[] { ':' }, 2);
            string[] options = parts.Length > 1 ? parts[1].Split(',') : new string[0];
            switch (parts[0])
            {
                case "add":
                    int added = addin.AddInspectionBalloons(options.Contains("inspection"), options.Contains("nobasic"), options.Contains("noref"), options.Contains("reset"));
                    Console.WriteLine("added " + added);
                    break;
                case "remove" when addin.EnableBalloonCommands() == 1:
                    Console.WriteLine("removed " + addin.RemoveInspectionBalloons());
                    break;
                case "toggle" when addin.EnableBalloonCommands() == 1:
                    addin.ToggleInspectionBalloons();
                    break;
                case "remove":
                case "toggle":
                    Console.WriteLine(command + " is disabled");
                    break;
                case "delete":
                    Note balloon = drawing.Sheets.SelectMany(s => s.Views).SelectMany(v => v.Notes).FirstOrDefault(n => n.BalloonStyle != 0 && n.Text == parts[1]);
                    if (balloon == null)
                    {
                        Console.WriteLine("no balloon " + parts[1]);
                        break;
                    }
                    balloon.Annotation.Select(false);
                    drawing.EditDelete();
                    break;
                default:
                    Console.Error.WriteLine("unknown command " + command);
                    return 2;
            }
            Print(drawing);
        }

        addin.DisconnectFromSW();
        return 0;
    }

    static void Print(DrawingDoc drawing)
    {
        foreach (Sheet sheet in drawing.Sheets)
            foreach (View view in sheet.Views)
            {
                var balloons = view.Notes.Where(n => n.BalloonStyle != 0)
                    .Select(n => string.Format("{0} ({1:0.###}, {2:0.###}) on {3}", n.Text, n.Annotation.Position[0], n.Annotation.Position[1], n.Annotation.Layer));
                Console.WriteLine("  {0} / {1}: {2}", sheet.Name, view.Name, string.Join("; ", balloons));
            }
        foreach (Layer layer in drawing.Layers)
            Console.WriteLine("  layer {0}: {1}", layer.Name, layer.Visible ? "visible" : "hidden");
    }

    /// <summary>
    /// Runs posted continuations on this thread and counts the async operations started on it.
    /// </summary>
    class CountingContext : SynchronizationContext
    {
        private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();
        private int operations;

        public override void Post(SendOrPostCallback d, object state) => posted.Add(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted()
        {
            if (Interlocked.Decrement(ref operations) == 0)
                posted.Add(() => { });
        }

        public void RunUntilDone()
        {
            while (Volatile.Read(ref operations) > 0)
                posted.Take()();
        }
    }
}
