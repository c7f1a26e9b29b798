using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Extensibility;
using GarleNix.Models;
using Microsoft.Office.Core;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace GarleNix.Tests
{
    /// <summary>
    /// The CRM stand-in as a child process on a free loopback port, with its starting data.
    /// </summary>
    class CrmStandIn : IDisposable
    {
        public const string UserName = "admin";
        public const string AccessKey = "Kx7qPz3mW9aBc2Df";
        private Process process;

        public CrmStandIn()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(TestSupport.TestDirectory, "CrmServer.exe") + " " + port);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            process = Process.Start(start);
            string line = process.StandardOutput.ReadLine();
            Assert.True(line != null && line.Contains("listening"), "the CRM stand-in did not start: " + line);
            Url = "http://127.0.0.1:" + port + "/";
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.Dispose();
        }
    }

    /// <summary>
    /// The add-in started by the Outlook stand-in's object model as Outlook starts it, on a copy
    /// of the sample mailbox, in a fresh ApplicationData, with a fresh CRM stand-in. Modal forms
    /// are answered by handlers the test queues (see Answer/OnForm); every message box text is
    /// kept in Messages.
    /// </summary>
    class AddinSession : IDisposable
    {
        public readonly List<string> Messages = new List<string>();
        private readonly Dictionary<string, Action<Form>> formHandlers = new Dictionary<string, Action<Form>>();
        private readonly Queue<DialogResult> messageAnswers = new Queue<DialogResult>();
        private readonly Timer dialogTimer = new Timer();

        public AddinSession(CrmStandIn crm = null, string appData = null, string storePath = null)
        {
            Crm = crm ?? new CrmStandIn();
            ownsCrm = crm == null;
            AppData = appData ?? TestSupport.NewAppData();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
            StorePath = storePath ?? Path.Combine(AppData, "mailbox.xml");
            if (!File.Exists(StorePath))
                File.Copy(Path.Combine(TestSupport.TestDirectory, "sample-store.xml"), StorePath);
            resetAddinState();
            dialogTimer.Interval = 50;
            dialogTimer.Tick += answerOpenForms;
            dialogTimer.Start();
            Outlook = new Outlook.Application(StorePath);
            Addin = new Connect();
            Array custom = new object[0];
            Addin.OnConnection(Outlook, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            Addin.OnStartupComplete(ref custom);
        }

        private readonly bool ownsCrm;
        public CrmStandIn Crm { get; private set; }
        public string AppData { get; private set; }
        public string StorePath { get; private set; }
        public Outlook.Application Outlook { get; private set; }
        public Connect Addin { get; private set; }

        public UserModel User { get { return UserModel.getcurrentUserInfo(); } }

        /// <summary>
        /// The answer to the next message box; without one, message boxes are answered OK/Yes.
        /// </summary>
        public void Answer(DialogResult result)
        {
            messageAnswers.Enqueue(result);
        }

        /// <summary>
        /// Runs the handler once on the next open form of that type (LoginForm, AttachEmailForm…).
        /// </summary>
        public void OnForm(string formTypeName, Action<Form> handler)
        {
            formHandlers[formTypeName] = handler;
        }

        public CommandBarControl MenuButton(string tag)
        {
            return Outlook.ActiveExplorer().CommandBars.FindControl(Type.Missing, Type.Missing, tag, Type.Missing);
        }

        public void Click(string tag)
        {
            ((CommandBarButton)MenuButton(tag)).Execute();
        }

        /// <summary>
        /// Logs in through the menu and LoginForm, as a user does.
        /// </summary>
        public void Login(string accessKey = CrmStandIn.AccessKey, bool autoLogin = false)
        {
            OnForm("LoginForm", form =>
            {
                setText(form, "Url", Crm.Url);
                setText(form, "UserName", CrmStandIn.UserName);
                setText(form, "AccessKey", accessKey);
                ((CheckBox)form.Controls.Find("autoLogin", true)[0]).Checked = autoLogin;
                ((Button)form.Controls.Find("loginButton", true)[0]).PerformClick();
                if (form.Visible)
                    form.Close();
            });
            Click(Config.loginMenuButtonName);
        }

        public static void setText(Form form, string controlName, string text)
        {
            form.Controls.Find(controlName, true)[0].Text = text;
        }

        /// <summary>
        /// Closes the window as Outlook does: Quit, then the add-in's shutdown calls.
        /// </summary>
        public void Dispose()
        {
            Outlook.RaiseQuit();
            Array custom = new object[0];
            Addin.OnBeginShutdown(ref custom);
            Addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            dialogTimer.Dispose();
            if (ownsCrm)
                Crm.Dispose();
        }

        private void answerOpenForms(object sender, EventArgs e)
        {
            foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
            {
                string typeName = form.GetType().Name;
                if (typeName == "MessageBoxForm")
                {
                    Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                    form.DialogResult = messageAnswers.Count > 0 ? messageAnswers.Dequeue() : defaultAnswer(form);
                }
                else if (formHandlers.ContainsKey(typeName) && form.Visible)
                {
                    Action<Form> handler = formHandlers[typeName];
                    formHandlers.Remove(typeName);
                    // Posted, so the timer goes on ticking for the dialogs the handler opens.
                    form.BeginInvoke(handler, form);
                }
            }
        }

        private static DialogResult defaultAnswer(Form messageBox)
        {
            object buttons = messageBox.GetType().GetField("msgbox_buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(messageBox);
            return (MessageBoxButtons)buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
        }

        /// <summary>
        /// The add-in keeps its user and CRM metadata in statics for the life of Outlook; a new
        /// session starts them afresh as a new Outlook process would.
        /// </summary>
        private static void resetAddinState()
        {
            typeof(UserModel).GetField("currentUserInfo", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Cache.clearCache();
        }
    }

    static class FormCollectionExtensions
    {
        public static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form form in forms)
                yield return form;
        }
    }
}
