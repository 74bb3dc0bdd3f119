/*
 * Test doubles for the platform services, plus a base class that gives each test a fresh server.
 * TestUI runs queued actions in order on one background thread. Tests call Run to do work there
 * and block for the result, and WaitFor to poll a condition. TestStorage keeps settings in an
 * in-memory dictionary and answers its callbacks synchronously. ServerTest picks a free loopback
 * port, starts a Server on it and points API.BaseAddress at that server. It also hands the TestUI,
 * TestHttpUtility and TestStorage instances to Factory.Initialize. API.BaseAddress is set through
 * the type name, so tests run one at a time through the assembly attribute.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using EvlaBex.ApiServer;
using EvlaBex.Base;
using EvlaBex.Base.Platform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvlaBex.Tests
{
    /// <summary>
    /// The test's own UI thread: one thread that runs queued work in order, and records messages.
    /// </summary>
    public class TestUI : IUIThread
    {
        /// <summary>
        /// Work for the UI thread. GetConsumingEnumerable blocks while the queue is empty and hands
        /// out actions in the order they were added.
        /// </summary>
        private readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private readonly Thread Thread;
        public readonly List<string> Messages = new List<string>();

        public TestUI()
        {
            // It is a background thread, so a test run can exit while the loop is still waiting
            // for work.
            Thread = new Thread(() => { foreach (var a in Queue.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            Thread.Start();
        }

        public void Invoke(Action a)
        {
            // When the caller is already on the UI thread, the action runs at once. It is done
            // before Invoke returns instead of waiting behind the rest of the queue.
            if (Thread.CurrentThread == Thread)
                a();
            else
                Queue.Add(a);
        }

        public Action Wrap(Action a)
        {
            return () => Invoke(a);
        }

        public void ShowMessage(string message)
        {
            // Messages are added on the UI thread, in order with the other queued work.
            Invoke(() => Messages.Add(message));
        }

        /// <summary>
        /// Runs the function on the UI thread and waits for its answer.
        /// </summary>
        public T Run<T>(Func<T> f)
        {
            var done = new TaskCompletionSource<T>();
            // An exception from f is stored in the task. Reading Result then rethrows it to the
            // waiting test, wrapped in an AggregateException.
            Queue.Add(() => { try { done.SetResult(f()); } catch (Exception ex) { done.SetException(ex); } });
            // After 10 s the test fails instead of hanging.
            Assert.True(done.Task.Wait(10000), "UI thread busy");
            return done.Task.Result;
        }

        public void Run(Action a)
        {
            Run(() => { a(); return 0; });
        }

        /// <summary>
        /// Waits, 10 s at most, until the condition holds on the UI thread.
        /// </summary>
        public void WaitFor(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(10);
            // Each check is its own queued Run. The condition therefore sees UI state between
            // actions, never in the middle of one.
            while (!Run(condition))
            {
                Assert.True(DateTime.Now < until, "timed out waiting");
                // Pause 20 ms between checks.
                Thread.Sleep(20);
            }
        }
    }

    public class TestStorage : ILocalStorage
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void LoadSetting(string key, Action<object> onLoaded, Action<Exception> onError)
        {
            object value;
            // A missing key is reported as null. onLoaded runs before LoadSetting returns.
            onLoaded(Values.TryGetValue(key, out value) ? value : null);
        }

        public void StoreSetting(string key, object value, Action onFinished, Action<Exception> onError)
        {
            // Storing under an existing key replaces the old value.
            Values[key] = value;
            onFinished();
        }
    }

    public class TestHttpUtility : IHttpUtility
    {
        public string HtmlDecode(string value) { return WebUtility.HtmlDecode(value); }
        public string UrlDecode(string value) { return WebUtility.UrlDecode(value); }
        public string UrlEncode(string value) { return WebUtility.UrlEncode(value); }
    }

    /// <summary>
    /// A fresh API server on a free port with the API pointed at it, and fresh platform services.
    /// </summary>
    public abstract class ServerTest : IDisposable
    {
        protected readonly Server Server;
        protected readonly TestUI UI = new TestUI();
        protected readonly TestStorage Storage = new TestStorage();

        protected ServerTest()
        {
            // Port 0 lets the system choose a free port. The probe is stopped so that Server can
            // bind that port next.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new Server(port);
            // The API is pointed at this test's server, replacing any address set by an earlier
            // test.
            API.BaseAddress = new Uri(Server.BaseAddress);
            Factory.Initialize(UI, new TestHttpUtility(), Storage);
        }

        public virtual void Dispose()
        {
            // Only the server is disposed. The TestUI thread is a background thread.
            Server.Dispose();
        }
    }
}
