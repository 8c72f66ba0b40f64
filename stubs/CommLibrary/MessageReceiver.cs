// Stands in for the outside CommLibrary's window-message plumbing (MessageReceiver, MessageEventArgs,
// COPYDATASTRUCT, MessageHelper). The original posts Win32 messages between named hidden windows;
// this one keeps the calls but delivers in-process: a receiver registers under its name (the latest
// registration wins), FindWindow returns its handle and SendMessage runs the receiver's handlers on
// the thread that created it, with lParam pointing at an unmanaged copy of the struct.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;

namespace CommLibrary
{
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public int preWph;
        public int preWpl;
        public IntPtr hData;
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(uint message, IntPtr lParam)
        {
            Message = message;
            this.lParam = lParam;
        }

        public uint Message { get; }
        public IntPtr lParam { get; }
    }

    public class MessageReceiver
    {
        private static readonly Dictionary<string, MessageReceiver> byName = new Dictionary<string, MessageReceiver>();
        private static int lastHandle;

        internal readonly IntPtr handle;
        private readonly Thread owner;

        public event EventHandler<MessageEventArgs> WndProc;

        // The second argument of the original is always passed null by the program.
        public MessageReceiver(string name, object o = null)
        {
            owner = Thread.CurrentThread;
            handle = new IntPtr(Interlocked.Increment(ref lastHandle));
            lock (byName)
                byName[name] = this;
        }

        internal static IntPtr Find(string name)
        {
            lock (byName)
                return name != null && byName.TryGetValue(name, out MessageReceiver r) ? r.handle : IntPtr.Zero;
        }

        internal static MessageReceiver ByHandle(IntPtr h)
        {
            lock (byName)
            {
                foreach (MessageReceiver r in byName.Values)
                    if (r.handle == h)
                        return r;
            }
            return null;
        }

        internal void Deliver(uint msg, IntPtr lParam)
        {
            Dispatcher d = Dispatcher.FromThread(owner);
            MessageEventArgs e = new MessageEventArgs(msg, lParam);
            if (d == null || d.Thread == Thread.CurrentThread)
            {
                WndProc?.Invoke(this, e);
                return;
            }
            // Queued and awaited by hand (like a blocking SendMessage), so it also works where
            // Dispatcher.Invoke does not return (Mono).
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                d.BeginInvoke(DispatcherPriority.Send, new Action(() =>
                {
                    try { WndProc?.Invoke(this, e); }
                    finally { done.Set(); }
                }));
                done.Wait();
            }
        }
    }

    public static class MessageHelper
    {
        // The window class is the receiver's name; the window title is not used for the lookup.
        public static IntPtr FindWindow(string lpClassName, string lpWindowName)
        {
            return MessageReceiver.Find(lpClassName);
        }

        public static int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam)
        {
            MessageReceiver r = MessageReceiver.ByHandle(hWnd);
            if (r == null)
                return 0;
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
            try
            {
                Marshal.StructureToPtr(lParam, p, false);
                r.Deliver((uint)msg, p);
                lParam = (COPYDATASTRUCT)Marshal.PtrToStructure(p, typeof(COPYDATASTRUCT));
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
            return 1;
        }
    }
}
