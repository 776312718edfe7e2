// Stand-in for XNA 4.0's GamerServices Guide (sign-in, billing, keyboard and message dialogs), which MonoGame lacks.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The console's system dialogs. Keyboard input reads a line from standard input and message boxes write
    /// to standard output. Billing answers unpaid: IsTrialMode stays true unless a test sets SimulateTrialMode.
    /// </summary>
    public static class Guide
    {
        private static int _openDialogs;
        private static bool _simulateTrialMode = true;

        /// <summary>
        /// The trial state IsTrialMode reports. Starts true (unpaid); only tests set it false.
        /// </summary>
        public static bool SimulateTrialMode
        {
            get { return _simulateTrialMode; }
            set { _simulateTrialMode = value; }
        }

        /// <summary>
        /// True while the game is unpaid: the value of SimulateTrialMode.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return _simulateTrialMode; }
        }

        /// <summary>
        /// True while a keyboard or message dialog is open.
        /// </summary>
        public static bool IsVisible
        {
            get { return Volatile.Read(ref _openDialogs) > 0; }
        }

        /// <summary>
        /// Signs the local profile in for PlayerIndex.One and raises SignedInGamer.SignedIn.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            SignedInGamer.SignInLocalProfile();
        }

        /// <summary>
        /// Opens the marketplace, where no purchase can be completed: the game stays in trial mode.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: purchases are not available here; the game stays in trial mode.");
        }

        /// <summary>
        /// Shows the game invite dialog: there is nobody to invite, so nothing is sent.
        /// </summary>
        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
            Console.WriteLine("Game invite: there is nobody to invite.");
        }

        /// <summary>
        /// Opens the keyboard: writes the title and description to standard output and reads one line from
        /// standard input on a background thread. The result is null if input has ended (cancelled).
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            Interlocked.Increment(ref _openDialogs);
            return StandInAsyncResult.Start(() =>
            {
                try
                {
                    Console.WriteLine(title + ": " + description);
                    return Console.In.ReadLine();
                }
                finally
                {
                    Interlocked.Decrement(ref _openDialogs);
                }
            }, callback, state);
        }

        /// <summary>
        /// Waits for the keyboard and returns the text typed, or null if it was cancelled.
        /// </summary>
        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return StandInAsyncResult.End<string>(result);
        }

        /// <summary>
        /// Shows a message box: writes the title and text to standard output and completes with the
        /// default (focused) button.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Interlocked.Increment(ref _openDialogs);
            return StandInAsyncResult.Start(() =>
            {
                try
                {
                    Console.WriteLine(title);
                    Console.WriteLine(text);
                    return (int?)focusButton;
                }
                finally
                {
                    Interlocked.Decrement(ref _openDialogs);
                }
            }, callback, state);
        }
    }

    /// <summary>
    /// The icon of a message box.
    /// </summary>
    public enum MessageBoxIcon
    {
        None = 0,
    }
}
