// A plain stand-in for Outlook (not the real thing): starts the store, the add-in and the window.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Extensibility;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHost;

internal static class Program
{
    private const string ProgId = "garleNix.Connect";

    [STAThread]
    private static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: OutlookHost.exe <store.xml> <path/to/addin.dll>");
            return 2;
        }
        string addinPath = Path.GetFullPath(args[1]);
        string addinDir = Path.GetDirectoryName(addinPath);
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
        {
            string file = Path.Combine(addinDir, new AssemblyName(e.Name).Name + ".dll");
            return File.Exists(file) ? Assembly.LoadFrom(file) : null;
        };

        System.Windows.Forms.Application.EnableVisualStyles();
        Outlook.Application app = new Outlook.Application(Path.GetFullPath(args[0]));
        IDTExtensibility2 addin = CreateAddin(addinPath);
        Array custom = new object[0];
        ExplorerForm form = new ExplorerForm(app);
        form.Shown += (sender, e) =>
        {
            // This stub passes the add-in object itself as AddInInst, where Office passes the
            // COMAddIn object that stands for the add-in.
            Guard("OnConnection", () => addin.OnConnection(app, ext_ConnectMode.ext_cm_Startup, addin, ref custom));
            Guard("OnStartupComplete", () => addin.OnStartupComplete(ref custom));
            form.RebuildMenu();
        };
        System.Windows.Forms.Application.Run(form);
        app.RaiseQuit();
        Guard("OnBeginShutdown", () => addin.OnBeginShutdown(ref custom));
        Guard("OnDisconnection", () => addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom));
        return 0;
    }

    private static IDTExtensibility2 CreateAddin(string path)
    {
        Assembly assembly = Assembly.LoadFrom(path);
        Type[] types;
        try
        {
            types = assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException ex)
        {
            types = ex.Types.Where(t => t != null).ToArray();
        }
        // This stub finds the add-in class by ProgIdAttribute in one given assembly, where Outlook
        // finds it through the add-in's COM registration.
        Type type = types.FirstOrDefault(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false)
            .Cast<ProgIdAttribute>().Any(p => p.Value == ProgId));
        if (type == null)
        {
            throw new InvalidOperationException("No class with ProgId " + ProgId + " in " + path);
        }
        return (IDTExtensibility2)Activator.CreateInstance(type);
    }

    private delegate void Call();

    private static void Guard(string what, Call call)
    {
        try
        {
            call();
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("[outlook stand-in] " + what + " failed: " + ex);
        }
    }
}
