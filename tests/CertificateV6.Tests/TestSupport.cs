using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using ResultSupport;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CertificateV6.Tests
{
    /// <summary>
    /// Runs the SQL Server stand-in of stubs/ on a free port with its sample meet in a new file,
    /// and points RSS_Settings at it as MeetSelect does.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly Process process;
        private readonly string databaseFile = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N") + ".db");

        public int Port { get; }
        public string ServerName => "127.0.0.1," + Port;
        public string ConnectionString => "Server=" + ServerName + ";User ID=Sw;Password=;TrustServerCertificate=True;";

        public StandInServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            string server = Directory.GetFiles(Path.Combine(root, "stubs", "SqlServerStandIn", "bin"), "SqlServerStandIn.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" {Port} \"{databaseFile}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            if (line == null) throw new InvalidOperationException("The SQL Server stand-in did not start.");
            new System.Threading.Thread(() => process.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            Use();
        }

        /// <summary>The state MeetSelect leaves after the sample meet is chosen.</summary>
        public void Use()
        {
            RSS_Settings.ConnectionString = ConnectionString;
            RSS_Settings.ServerName = ServerName;
            RSS_Settings.MeetNo = 1;
            ResultUtilities.ChechVersion();
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit(5000);
            File.Delete(databaseFile);
        }
    }

    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<StandInServer> { }

    /// <summary>
    /// Answers the modal dialogs the program opens while a test runs: a message box takes the next
    /// DialogResult (OK by default), a file dialog the next path, any other dialog the next action or a
    /// click on the button with the next caption. Each message box text is kept in Messages.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 50 };
        private readonly Queue<object> answers;
        public List<string> Messages { get; } = new List<string>();

        public Dialogs(params object[] answers)
        {
            this.answers = new Queue<object>(answers);
            timer.Tick += (sender, e) => AnswerOpenDialogs();
            timer.Start();
        }

        private void AnswerOpenDialogs()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
            {
                object answer = answers.Count > 0 ? answers.Dequeue() : null;
                if (form.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add((string)Reflect.Get(form, "msgbox_text"));
                    form.DialogResult = answer is DialogResult result ? result : DialogResult.OK;
                }
                else if (form.GetType().Name == "DialogForm" && Reflect.Get(form, "owner") is FileDialog fileDialog)
                {
                    ((ComboBox)Reflect.Get(fileDialog, "fileNameComboBox")).Text = (string)answer;
                    ((Button)Reflect.Get(fileDialog, "openSaveButton")).PerformClick();
                }
                else if (answer is Action<Form> act)
                {
                    act(form);
                }
                else
                {
                    form.Controls.OfType<Button>().First(button => button.Text == (string)answer).PerformClick();
                }
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    /// <summary>Reaches the forms' private members, as their own event handlers do.</summary>
    internal static class Reflect
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static object Get(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, All);
                if (field != null) return field.GetValue(target);
                var property = type.GetProperty(name, All | BindingFlags.DeclaredOnly);
                if (property != null) return property.GetValue(target);
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        public static T Get<T>(object target, string name) => (T)Get(target, name);

        public static object Call(object target, string name, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(name, All).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static void Click(object form, string button) => Get<Button>(form, button).PerformClick();
    }
}
