// Stand-in of the phone's own state, which the outside packages below report: network, display,
// rotation, orientation lock, the storage permission and the user's answer to its request, and what
// was handed to other apps. One place holds it; the device program and tests change it.
using System;
using System.Collections.Generic;
using System.IO;

namespace Stubs
{
    public static class Phone
    {
        public static bool Online = true;
        public static int WidthPixels = 1080;
        public static int HeightPixels = 2340;
        public static double Density = 2.75;

        /// <summary>Rotation of the screen in degrees: 0 or 180 is portrait, 90 or 270 landscape.</summary>
        public static int Rotation;

        /// <summary>Set while an app holds the screen in portrait.</summary>
        public static bool PortraitLocked;

        public static string StoragePermission = "Denied";
        public static string AnswerToPermissionRequest = "Granted";
        public static bool PermissionRequestRefusedBefore;

        /// <summary>
        /// The phone's storage folder (the app's files, its external files and its saved properties).
        /// </summary>
        public static string Storage = Environment.GetEnvironmentVariable("ANDROID_DEVICE_STORAGE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".research-mobile-device");

        /// <summary>What the phone showed outside the app's pages, in order: links and intents handed to other apps, toasts, permission requests, alerts.</summary>
        public static readonly List<string> Shown = new List<string>();
        public static event Action<string> Showing;

        public static bool Landscape => Rotation % 180 != 0;
        public static int ScreenWidthPixels => Landscape ? HeightPixels : WidthPixels;
        public static int ScreenHeightPixels => Landscape ? WidthPixels : HeightPixels;

        /// <summary>Turns the phone between portrait and landscape; a portrait lock keeps the screen as it is.</summary>
        public static void Rotate()
        {
            if (!PortraitLocked)
                Rotation = (Rotation + 90) % 180;
        }

        public static void Show(string what)
        {
            Shown.Add(what);
            Showing?.Invoke(what);
        }

        public static void Reset()
        {
            Online = true;
            Rotation = 0;
            PortraitLocked = false;
            StoragePermission = "Denied";
            AnswerToPermissionRequest = "Granted";
            PermissionRequestRefusedBefore = false;
            Shown.Clear();
        }
    }
}
