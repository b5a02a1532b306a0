using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;

namespace Ralvenor.UI.Wpf.Preferences
{
    /// <summary>
    /// The last bounds and state of the program's resizable window, kept in an ini file in the
    /// user's settings folder (one key=value a line).
    /// </summary>
    public class UserPreferences
    {
        private static readonly string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            Assembly.GetEntryAssembly()?.GetName().Name ?? "Priledor.UI.Wpf", "UserPreferences.ini");

        /// <summary>
        /// Reads the saved values; IsValid is false when there are none or they do not fit a
        /// window.
        /// </summary>
        public UserPreferences()
        {
            if (!File.Exists(FilePath))
                return;

            var values = new Dictionary<string, double>();
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var parts = line.Split('=', 2);
                if (parts.Length == 2 && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    values[parts[0].Trim()] = value;
            }

            if (values.TryGetValue(nameof(WindowHeight), out var height) && values.TryGetValue(nameof(WindowWidth), out var width)
                && values.TryGetValue(nameof(WindowTop), out var top) && values.TryGetValue(nameof(WindowLeft), out var left)
                && values.TryGetValue(nameof(WindowState), out var state))
            {
                WindowHeight = height;
                WindowWidth = width;
                WindowTop = top;
                WindowLeft = left;
                WindowState = (int)state;
                IsValid = height > 0 && width > 0;
            }
        }

        public bool IsValid { get; }

        public double WindowHeight { get; }

        public double WindowWidth { get; }

        public double WindowTop { get; }

        public double WindowLeft { get; }

        public int WindowState { get; }

        /// <summary>
        /// Keeps the window's restore bounds and its state (a minimized window is kept as normal).
        /// </summary>
        public static void Save(Window window)
        {
            var bounds = window.RestoreBounds;
            var state = window.WindowState == System.Windows.WindowState.Maximized ? System.Windows.WindowState.Maximized : System.Windows.WindowState.Normal;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.WriteAllLines(FilePath, new[]
            {
                FormattableString.Invariant($"{nameof(WindowHeight)}={bounds.Height}"),
                FormattableString.Invariant($"{nameof(WindowWidth)}={bounds.Width}"),
                FormattableString.Invariant($"{nameof(WindowTop)}={bounds.Top}"),
                FormattableString.Invariant($"{nameof(WindowLeft)}={bounds.Left}"),
                FormattableString.Invariant($"{nameof(WindowState)}={(int)state}"),
            });
        }
    }
}
