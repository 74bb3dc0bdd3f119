/*
 * Marshals work onto the UI dispatcher. Invoke runs the action inline when already on the UI
 * thread, and otherwise queues it without waiting for it. Wrap defers that same choice until the
 * returned action is called, and ShowMessage relies on it so message boxes can be opened from any
 * thread.
 */
using System;
using EvlaBex.Base.Platform;
using System.Windows;

namespace EvlaBex.Phone.Imp
{
    public class PhoneUIThread : IUIThread
    {
        public void Invoke(Action a)
        {
            if (System.Windows.Deployment.Current.Dispatcher.CheckAccess())
                a();
            else
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(a);
        }

        public Action Wrap(Action a)
        {
            return () => { Invoke(a); };
        }

        public void ShowMessage(string message)
        {
            Invoke(() =>
            {
                MessageBox.Show(message);
            });
        }

    }
}
