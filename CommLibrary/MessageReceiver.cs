using System;
using System.Collections.Generic;
using System.Threading;

namespace CommLibrary
{
    /// <summary>
    /// a receiver found by its class and window name, in the manner of a window's WndProc:
    /// messages are raised on the thread that created it
    /// </summary>
    public class MessageReceiver
    {
        private static Dictionary<string, MessageReceiver> receivers = new Dictionary<string, MessageReceiver>();
        private SynchronizationContext context;

        public event EventHandler<MessageEventArgs> WndProc;

        public MessageReceiver(string className, string windowName)
        {
            context = SynchronizationContext.Current;
            lock (receivers)
            {
                // the newest receiver of these names is the one found
                receivers[className + "\n" + windowName] = this;
            }
        }

        /// <summary>
        /// raises WndProc of the receiver synchronously; false when no such receiver exists
        /// </summary>
        public static bool SendMessage(string className, string windowName, int msg, IntPtr lParam)
        {
            MessageReceiver receiver;
            lock (receivers)
            {
                if (!receivers.TryGetValue(className + "\n" + windowName, out receiver))
                {
                    return false;
                }
            }
            MessageEventArgs e = new MessageEventArgs { Message = msg, lParam = lParam };
            SendOrPostCallback raise = delegate
            {
                EventHandler<MessageEventArgs> handler = receiver.WndProc;
                if (handler != null)
                {
                    handler(receiver, e);
                }
            };
            if (receiver.context == null)
            {
                raise(null);
            }
            else
            {
                receiver.context.Send(raise, null);
            }
            return true;
        }
    }
}
