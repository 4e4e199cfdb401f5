/*
 * Holds shared test helpers: a wait that pumps the message loop, unique names and clients set up
 * for the local server. The assembly attribute runs the tests one at a time, since they share the
 * server, the settings and the UI thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using jabber.client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestUtil
{
    /// <summary>
    /// Pumps the message loop until cond holds or ms pass.
    /// </summary>
    public static bool WaitFor(Func<bool> cond, int ms = 10000)
    {
        Stopwatch sw = Stopwatch.StartNew();
        // Polls every 20 ms; DoEvents lets timers and marshalled callbacks run in between.
        while (!cond() && sw.ElapsedMilliseconds < ms)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
        // Checked once more, so a condition that turns true at the deadline still counts.
        return cond();
    }

    public static string Unique(string prefix)
    {
        // Appends the first 8 hex digits of a new GUID.
        return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    /// <summary>
    /// A client for the local server, without TLS unless asked.
    /// </summary>
    public static JabberClient Client(string user, string password = "secret", bool tls = false)
    {
        JabberClient jc = new JabberClient(new Container());
        jc.User = user;
        jc.Server = "localhost";
        jc.Password = password;
        jc.Resource = "test";
        jc.AutoStartTLS = tls;
        // Setting XMPPDEBUG to any value prints the raw traffic, tagged with the user.
        if (Environment.GetEnvironmentVariable("XMPPDEBUG") != null) { jc.OnReadText += (s, t) => Console.WriteLine(user + " RECV " + t); jc.OnWriteText += (s, t) => Console.WriteLine(user + " SEND " + t); }
        return jc;
    }
}
