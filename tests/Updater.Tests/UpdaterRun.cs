/*
 * Run points the current directory at the game folder and restores it afterwards, even when a step
 * fails. Two 50 ms timers start once the form is shown: one drives the steps, the other closes
 * message boxes. A run ends when all steps are done, a step throws, or 30 seconds pass. A step's
 * exception is rethrown after the loop ends. The other helpers use reflection to read the form's
 * private fields and raise Click on its controls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

// The form reads the current directory, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UpdaterClient.Tests
{
    // Runs the real Updater form in a game folder on its own message loop. Each step runs on the
    // UI thread, again and again, until it returns true; then the next one. Message boxes that the
    // form opens are closed and their text kept in Messages.
    internal sealed class UpdaterRun
    {
        /// <summary>
        /// Lets the helpers reach private fields and the protected OnClick as well as public
        /// members.
        /// </summary>
        private const BindingFlags AnyInstance = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// True when the form began closing before the run itself asked it to.
        /// </summary>
        public bool ClosedByUpdater { get; private set; }

        public static UpdaterRun Run(string gameFolder, params Func<Updater, bool>[] steps)
        {
            UpdaterRun run = new UpdaterRun();
            string previousDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = gameFolder;
            try
            {
                Updater form = new Updater();
                Stopwatch watch = Stopwatch.StartNew();
                Timer timer = new Timer { Interval = 50 };
                Timer boxes = new Timer { Interval = 50 };
                int step = 0;
                // A step that opens a message box pumps messages, so the timer can tick again
                // inside that step; this flag makes those ticks return at once.
                bool running = false;
                bool closing = false;
                Exception failure = null;
                // A second timer, since a step that opens a message box waits in the box's own loop.
                boxes.Tick += (sender, args) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    if (box != null)
                    {
                        // The box's text is read from its private msgbox_text field.
                        run.Messages.Add((string)box.GetType().GetField("msgbox_text", AnyInstance).GetValue(box));
                        box.Close();
                    }
                };
                timer.Tick += (sender, args) =>
                {
                    if (running || closing)
                        return;
                    running = true;
                    try
                    {
                        // A step that returns false is retried on the next tick; only true moves
                        // on.
                        if (step < steps.Length && steps[step](form))
                            step++;
                    }
                    catch (Exception exception)
                    {
                        failure = exception;
                    }
                    running = false;
                    // A step that never returns true stops the run after about 30 seconds, and the
                    // check after the loop then fails.
                    if (step == steps.Length || failure != null || watch.Elapsed > TimeSpan.FromSeconds(30))
                    {
                        closing = true;
                        // If the updater already closed itself, Close is not called a second time.
                        if (!run.ClosedByUpdater)
                            form.Close();
                    }
                };
                form.Shown += (sender, args) =>
                {
                    timer.Start();
                    boxes.Start();
                };
                // Closing that the run requested sets closing first, so only the form's own
                // closing counts here.
                form.FormClosing += (sender, args) => run.ClosedByUpdater = !closing;
                // Blocks until the form closes; the timers keep the steps running meanwhile.
                Application.Run(form);
                timer.Dispose();
                boxes.Dispose();
                if (failure != null)
                    ExceptionDispatchInfo.Capture(failure).Throw();
                // Passes when all steps finished or the updater closed itself; otherwise it
                // reports the step index, the status text and the collected messages.
                Assert.True(step == steps.Length || run.ClosedByUpdater, "The form did not get past step " + step + ", status: " + Status(form) + " " + string.Join(" ", run.Messages));
            }
            finally
            {
                Environment.CurrentDirectory = previousDirectory;
            }
            return run;
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, AnyInstance).GetValue(target);
        }

        public static string Status(Updater form)
        {
            // The field name is spelled as it stands in the form.
            return Get<Label>(form, "StatusLable").Text;
        }

        public static void Click(Control control)
        {
            // Calls the protected OnClick directly, so Click handlers run without any mouse input.
            typeof(Control).GetMethod("OnClick", AnyInstance).Invoke(control, new object[] { EventArgs.Empty });
        }

        public static void Click(Updater form, string control)
        {
            Click(Get<Control>(form, control));
        }

        public static string NewFolder()
        {
            // The N format gives 32 hex digits without hyphens, so every call gets its own folder.
            string folder = Path.Combine(Path.GetTempPath(), "updater-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Write(string folder, string relativePath, string content)
        {
            string path = Path.Combine(folder, relativePath);
            // Creates any parent folders first, for example system for system/L2.exe.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }
    }
}
