/*
 * Gives a borderless WPF window its own move, resize, minimize and maximize behaviour through
 * native window messages, and restores a saved size, position and state. Window_SourceInitialized
 * installs a message hook and applies saved preferences. From then until the first content render,
 * IsPrefsProcessing is true, and the hook sizes a maximized window for the monitor holding the
 * saved top-left corner instead of the one under the cursor. Enter keys go through the view
 * model's RequestClose, and the window is handed to UserPreferences.Save whenever it closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Threading.Tasks;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.WinApi;
using Ralvenor.UI.Common.ViewModels;
using Ralvenor.UI.Wpf.Preferences;


namespace Ralvenor.UI.Wpf
{
    public class ResizableWindow : Window
    {
        /// <summary>
        /// Set in Window_ApplyPrefs and cleared in OnContentRendered; it decides which point
        /// WmGetMinMaxInfo uses to pick a monitor.
        /// </summary>
        private bool IsPrefsProcessing = false;
        /// <summary>
        /// Stays null until Window_ApplyPrefs runs; WmGetMinMaxInfo reads it only while
        /// IsPrefsProcessing is true, so the short-circuit in that test guards the access.
        /// </summary>
        private UserPreferences _userPrefs;

        public ResizableWindow()
        {
            // This bloc handle the difference of behavior of the window borderless between
            // linux wine and windows wpf
            if (PlatformsHelper.IsRunningUnderWine())
            {
                Loaded += (_, _) =>
                {
                    var width = Width;
                    Width += 1;   // Patch: it's resize the border and snap the window to the left (reduce the
                    Width = width;   // mix space dead between windows bouder and window content)
                };
            }

            PreviewKeyDown += ResizableWindow_OnPreviewKeyDown;
            Loaded += ResizableWindow_Loaded;
            // Runs on every close, including closes started by the Enter handlers below.
            Closing += (_, _) => UserPreferences.Save(this);
        }

        private void ResizableWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LoadCompanyResources(); 
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // The first render ends preference restoration, so later maximizes follow the monitor
            // under the cursor.
            IsPrefsProcessing = false;
        }

        private void ResizableWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so
            // Alt+Enter is treated as Enter too.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.Enter && DataContext is ViewModelExt vm)
            {
                // RequestClose is awaited on a pool thread, and Close goes back through the
                // Dispatcher because the window belongs to the UI thread. Nothing happens without
                // a ViewModelExt data context or when RequestClose returns false.
                Task.Run(async () =>
                {
                    if (await vm.RequestClose())
                    {
                        Dispatcher.Invoke(Close);
                    }
                });
            }
        }

        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click toggles between normal and maximized; a single press releases mouse
            // capture and hands the press to the native window as a message on its handle.
            if(e.ClickCount == 2)
            {
                SwitchWindowState();
            }
            else
            {
                User32.ReleaseCapture();
                User32.SendMessage(new WindowInteropHelper(this).Handle,
                    0xA1, (IntPtr)0x2, (IntPtr)0);
            }
        }
        public void OnSizeNorthWest(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.NorthWest);
        }

        public void OnSizeSouthEast(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.SouthEast);
        }

        public void OnSizeNorthEast(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.NorthEast);
        }

        public void OnSizeSouthWest(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.SouthWest);
        }

        public void OnSizeSouth(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.South);
        }

        public void OnSizeNorth(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.North);
        }

        public void OnSizeEast(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.East);
        }

        public void OnSizeWest(object sender, MouseButtonEventArgs e)
        {
            OnSize(sender, SizingAction.West);
        }

        private void OnSize(object sender, SizingAction action)
        {
            // Resizing is skipped when the window is maximized or minimized, and when the button
            // was already released.
            if (Mouse.LeftButton == MouseButtonState.Pressed && WindowState == WindowState.Normal)
            {
                IntPtr windowHandle = GetWindowHandle();
                DragSize(windowHandle, action);
            }
        }
        public void MinButtonClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        public void MaxButtonClick(object sender, RoutedEventArgs e)
        {
            SwitchWindowState();
        }

        private void SwitchWindowState()
        {
            // A minimized window matches no case and is left unchanged.
            switch (this.WindowState)
            {
                case WindowState.Normal:
                    this.WindowState = WindowState.Maximized;
                    break;
                case WindowState.Maximized:
                    this.WindowState = WindowState.Normal;
                    break;
            }
        }

        private void DragSize(IntPtr handle, SizingAction sizingAction)
        {
            // The sizing action is added to 61440 to build the system command, e.g. SouthEast (8)
            // gives 61448; a button-up message is then sent to the same handle.
            User32.SendMessage(handle, User32.WM_SYSCOMMAND, (IntPtr)(61440 + (int)sizingAction), IntPtr.Zero);
            User32.SendMessage(handle, User32.WM_LBUTTONUP, IntPtr.Zero, IntPtr.Zero);
        }

        public IntPtr GetWindowHandle()
        {
            var helper = new WindowInteropHelper(this);
            return helper.Handle;
        }
        public void Window_SourceInitialized(object sender, EventArgs e)
        {
            // The hook has to be in place before the messages it handles arrive, and preferences
            // are applied here, before the window is shown.
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle)!.AddHook(new HwndSourceHook(WindowProc));
            Window_ApplyPrefs();
        }

        private void Window_ApplyPrefs()
        {
            IsPrefsProcessing = true;
            _userPrefs = new UserPreferences();
            // With invalid preferences only the startup location is set; size and state stay as
            // declared.
            if (_userPrefs.IsValid)
            {
                Height = _userPrefs.WindowHeight;
                Width = _userPrefs.WindowWidth;
                Top = _userPrefs.WindowTop;
                Left = _userPrefs.WindowLeft;

                // The stored number is cast straight to WindowState, so it must match that enum.
                WindowState = (WindowState)_userPrefs.WindowState;
                // Switching Topmost on and then off raises the window above others without leaving
                // it pinned there.
                Topmost = true;
                Topmost = false;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only the message routed to WmGetMinMaxInfo is touched; handled stays false and zero
            // is returned, so every message still reaches default processing.
            switch (msg)
            {
                case 0x0024:
                {
                    WmGetMinMaxInfo(hwnd, lParam);
                    break;
                }
            }
            return IntPtr.Zero;
        }

        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // The cursor is read every time but is used only when no saved position applies.
            User32.GetCursorPos(out var cursor);
            // currentScreen is always the primary monitor, because the point (0,0) is paired with
            // the default-to-primary option; if its info can't be read, the structure is left
            // untouched.
            var currentScreen = User32.MonitorFromPoint(new User32.POINT(0, 0), User32.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);
            var monitorInfoT = new User32.MONITORINFO();

            if (!User32.GetMonitorInfo(currentScreen, monitorInfoT))
                return;

            var isPosInPreference = false;
            IntPtr monitorWithTopLeft = 0;

            if(IsPrefsProcessing && _userPrefs.IsValid)
            {
                var topLeft = new System.Drawing.Point
                {
                    X = (int)_userPrefs.WindowLeft,
                    Y = (int)_userPrefs.WindowTop
                };

                // The saved bounds are already screen coordinates.
                isPosInPreference = true;
                monitorWithTopLeft = User32.MonitorFromPoint(new User32.POINT(topLeft.X, topLeft.Y), User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);
            }

            // Outside preference restoration, or with invalid preferences, the monitor nearest the
            // cursor is used.
            if(!isPosInPreference)
               monitorWithTopLeft = User32.MonitorFromPoint(cursor, User32.MonitorOptions.MONITOR_DEFAULTTONEAREST);

            User32.MINMAXINFO mmi = (User32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(User32.MINMAXINFO));

            // On the primary monitor the maximize rectangle is its work area in screen
            // coordinates, e.g. a 1920x1080 screen with a 40-pixel bottom taskbar gives position
            // (0,0) and size 1920x1040.
            if (currentScreen.Equals(monitorWithTopLeft))
            {
                mmi.ptMaxPosition.X = monitorInfoT.rcWork.Left;
                mmi.ptMaxPosition.Y = monitorInfoT.rcWork.Top;
                mmi.ptMaxSize.X = monitorInfoT.rcWork.Right - monitorInfoT.rcWork.Left;
                mmi.ptMaxSize.Y = monitorInfoT.rcWork.Bottom - monitorInfoT.rcWork.Top;
            }
            else
            {
                var monitorInfo = new User32.MONITORINFO();
                if (!User32.GetMonitorInfo(monitorWithTopLeft, monitorInfo))
                    return;

                // The maximize position is relative to the window's monitor: both offsets are taken
                // from that monitor's left and top edges.
                mmi.ptMaxPosition.X = monitorInfo.rcWork.Left - monitorInfo.rcMonitor.Left;
                mmi.ptMaxPosition.Y = monitorInfo.rcWork.Top - monitorInfo.rcMonitor.Top;
                // For a 1920x1080 monitor starting at x=1920 with a 40-pixel taskbar on top, the
                // position becomes (0,40) and the size 1920x1040.
                mmi.ptMaxSize.X = monitorInfo.rcWork.Right - monitorInfo.rcWork.Left;
                mmi.ptMaxSize.Y = monitorInfo.rcWork.Bottom - monitorInfo.rcWork.Top;
            }

            // The edited copy is written back into the caller's buffer; without this the changes
            // would be lost.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        public void SetFocus(IInputElement inputElement)
        {
            Keyboard.Focus(inputElement);
        }
        /// <summary>
        /// Unlike the preview handler, this closes on Enter directly with no RequestClose check; it
        /// is virtual so subclasses can change that.
        /// </summary>
        public virtual void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Close();
            }
        }

        /// <summary>
        /// The values are offsets added to 61440 in DragSize, so renumbering them changes which
        /// edge or corner gets dragged.
        /// </summary>
        public enum SizingAction
        {
            North = 3,
            South = 6,
            East = 2,
            West = 1,
            NorthEast = 5,
            NorthWest = 4,
            SouthEast = 8,
            SouthWest = 7
        }
    }
}
