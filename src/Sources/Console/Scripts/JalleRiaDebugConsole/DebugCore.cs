using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using JalleRia.Console;
using JalleRia.Console.Pages;
using JalleRia.UserSupport;

/// <summary>
/// The debug console's core: its pages, the commands typed on its log page, the watched variables,
/// and the user support modules that fill the bug reports.
/// </summary>
public static class DebugCore
{
    /// <summary>
    /// What a command gave back; true when it ran.
    /// </summary>
    public class Result
    {
        public object Value;
        public string Message;
        public bool Success;

        public static implicit operator bool(Result t_Result)
        {
            return t_Result != null && t_Result.Success;
        }
    }

    /// <summary>
    /// A variable shown on the WatchVar page: its name and its value as it is now.
    /// </summary>
    public class WatchVar
    {
        public string Name;
        public Func<object> Getter;

        public override string ToString()
        {
            return Getter().ToStringSafe();
        }
    }

    // command name -> what it does with the page it was typed on and its arguments
    public static readonly Dictionary<string, Func<object, string[], object>> _cmdTable = new Dictionary<string, Func<object, string[], object>>();
    public static readonly Dictionary<string, WatchVar> _watchVarTable = new Dictionary<string, WatchVar>();

    private static readonly List<DebugConsolePageBase> pages = new List<DebugConsolePageBase>();
    private static readonly List<KeyValuePair<int, UserSupportModule>> userSupportModules = new List<KeyValuePair<int, UserSupportModule>>();

    static DebugCore()
    {
        RegisterPage(new DebugConsolePage_Log());
        RegisterPage(new DebugConsolePage_Profiling());
        RegisterPage(new DebugConsolePage_WatchVar());
    }

    public static IList<DebugConsolePageBase> Pages
    {
        get { return pages; }
    }

    /// <summary>
    /// Adds a page to the console; a page of the same kind registered before (by the previous scene) is replaced.
    /// </summary>
    public static void RegisterPage(DebugConsolePageBase t_Page)
    {
        pages.RemoveAll(p => p.GetType() == t_Page.GetType());
        pages.Add(t_Page);
        t_Page.Init();
    }

    /// <summary>
    /// Adds a module to the bug reports; the modules fill the mail by their priority, lowest first.
    /// </summary>
    public static void AddUserSupportModule(UserSupportModule t_Module, int t_Priority)
    {
        userSupportModules.RemoveAll(m => m.Value.GetType() == t_Module.GetType());
        userSupportModules.Add(new KeyValuePair<int, UserSupportModule>(t_Priority, t_Module));
    }

    public static void FillMail(MailMessage t_Mail)
    {
        foreach (KeyValuePair<int, UserSupportModule> module in userSupportModules.OrderBy(m => m.Key))
        {
            module.Value.FillMail(t_Mail);
        }
    }

    /// <summary>
    /// Runs a command line: its first word names the command, the others are its arguments.
    /// </summary>
    public static Result Execute(string t_lp_Cmd, object t_Sender)
    {
        string[] words = (t_lp_Cmd ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string name = words.Length > 0 ? words[0] : string.Empty;
        string key = _cmdTable.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
        if (key == null)
        {
            return new Result { Message = "unknown command '" + name + "'" };
        }

        try
        {
            return new Result { Success = true, Value = _cmdTable[key](t_Sender, words.Skip(1).ToArray()) };
        }
        catch (Exception e)
        {
            return new Result { Message = e.Message };
        }
    }
}
