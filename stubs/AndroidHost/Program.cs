// Android's launcher for the headless app: everything lives in Android.Headless.Host (stubs/Android).
Android.Headless.Host.Run(args);
