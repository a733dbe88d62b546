// Stand-in for Android's launcher (the home screen): makes the data folder, creates the app's [Application] and starts its
// [Activity(MainLauncher = true)] with the optional URL as intent data, then prints the screen and runs commands from stdin.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Android.Headless
{
    public static class Host
    {
        static string _dataFolder;

        // The app's data folder (its sandbox): ALTETIA_DATA, else <temp>/altetia-app. HOME points to it.
        internal static string DataFolder => _dataFolder ?? (_dataFolder = Environment.GetEnvironmentVariable("ALTETIA_DATA") ?? Path.Combine(Path.GetTempPath(), "altetia-app"));

        internal static Assembly AppAssembly { get; private set; }

        public static void Run(string[] args)
        {
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));
            Directory.CreateDirectory(Path.Combine(DataFolder, ".local", "share"));
            AppAssembly = Assembly.Load("AlteTia.Droid");
            var types = AppAssembly.GetTypes();
            var launcher = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            MainLoop.Attach();
            var appType = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null) ?? typeof(Application);
            var application = (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            MainLoop.Run(application.OnCreate);
            MainLoop.Post(() => Activity.Launch(new Intent(Intent.ActionView, args.Length > 0 ? Android.Net.Uri.Parse(args[0]) : null, application, launcher)));
            for (var command = "show"; command != null && command.Trim() != "quit"; command = Console.ReadLine())
            {
                try
                {
                    Screen.Execute(command);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Overlay.Note("error: " + ((e as TargetInvocationException)?.InnerException ?? e).Message);
                }
                MainLoop.RunUntilIdle();
                Console.Write(Activity.Stack.Count > 0 ? Screen.Print() : string.Concat(Overlay.TakeNotes().Select(n => n + "\n")) + "app closed\n---\n");
                Console.Out.Flush();
                if (Activity.Stack.Count == 0)
                    break;
            }
        }
    }
}
