/*
 * Remembers a form's position, size and window state in the current user's registry between runs.
 * Setting Parent hooks the form's Load, FormClosing, Move and Resize events, so RegistryPath must
 * hold a value before the form loads. From then on the handlers track the last normal-state
 * bounds, restore them at load and write them at close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace GALVEVO
{
    /// <summary>
    /// Keeps a form's bounds and state under HKCU\RegistryPath. On Load it restores them, only
    /// when the key exists, and raises LoadStateEvent with the key; on closing it writes them and
    /// raises SaveStateEvent with the writable key, so the form can keep its own values beside.
    /// </summary>
    public class WindowStateSaver
    {
        public delegate void WindowStateDelegate(object sender, RegistryKey key);

        public event WindowStateDelegate LoadStateEvent;
        public event WindowStateDelegate SaveStateEvent;

        private Form parent;
        /// <summary>
        /// Bounds from the last time the form was in normal state. Maximized or minimized bounds
        /// never reach this field, so a maximized window is saved with the size it returns to.
        /// </summary>
        private Rectangle normalBounds;

        public string RegistryPath { get; set; }

        public Form Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                // Seeding from the current bounds means a form that is closed without ever moving
                // still saves a size.
                normalBounds = parent.Bounds;
                parent.Load += new EventHandler(OnLoad);
                parent.FormClosing += new FormClosingEventHandler(OnClosing);
                parent.Move += new EventHandler(OnMoveOrResize);
                parent.Resize += new EventHandler(OnMoveOrResize);
            }
        }

        private void OnMoveOrResize(object sender, EventArgs e)
        {
            if (parent.WindowState == FormWindowState.Normal)
            {
                normalBounds = parent.Bounds;
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath))
            {
                if (key == null)
                {
                    return;
                }

                parent.StartPosition = FormStartPosition.Manual;
                // Each value falls back to the form's current one when it is missing. For example,
                // a key holding only Width keeps the form's own Left, Top and Height. The casts
                // expect DWORD values, so another value kind under one of these names throws.
                parent.Bounds = new Rectangle((int)key.GetValue("Left", parent.Left), (int)key.GetValue("Top", parent.Top),
                                              (int)key.GetValue("Width", parent.Width), (int)key.GetValue("Height", parent.Height));
                parent.WindowState = (FormWindowState)(int)key.GetValue("WindowState", (int)parent.WindowState);

                if (LoadStateEvent != null)
                {
                    LoadStateEvent(this, key);
                }
            }
        }

        private void OnClosing(object sender, FormClosingEventArgs e)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                key.SetValue("Left", normalBounds.Left);
                key.SetValue("Top", normalBounds.Top);
                key.SetValue("Width", normalBounds.Width);
                key.SetValue("Height", normalBounds.Height);
                FormWindowState state = parent.WindowState;
                // A minimized window is saved as normal so the next start does not open minimized;
                // maximized is kept as is.
                key.SetValue("WindowState", (int)(state == FormWindowState.Minimized ? FormWindowState.Normal : state));

                if (SaveStateEvent != null)
                {
                    SaveStateEvent(this, key);
                }
            }
        }
    }
}
