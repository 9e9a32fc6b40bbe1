using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// The programs running beside this one, for the sleep timer that closes the chosen ones.
/// </summary>
internal sealed class AppManager
{
    private static AppManager instance;
    private AppManager()
    {
    }
    public static AppManager GetInstance()
    {
        if (instance == null)
        {
            instance = new AppManager();
        }
        return instance;
    }
    /// <summary>
    /// One entry per running program other than this one: its name, window title as description,
    /// and its process id as Id and Handle.
    /// </summary>
    public List<NativeEntry> GetRunningApplications()
    {
        List<NativeEntry> entries = new List<NativeEntry>();
        int self = Process.GetCurrentProcess().Id;
        foreach (Process process in Process.GetProcesses())
        {
            if (process.Id == self || process.Id == 0)
            {
                continue;
            }
            NativeEntry entry = new NativeEntry();
            entry.Name = process.ProcessName;
            entry.Description = process.MainWindowTitle;
            entry.Id = (uint)process.Id;
            entry.Handle = (IntPtr)process.Id;
            entries.Add(entry);
        }
        return entries;
    }
    /// <summary>
    /// Closes the program with this handle: its main window is asked to close, and a program
    /// without one is ended.
    /// </summary>
    public void CloseApplication(IntPtr handle)
    {
        using (Process process = Process.GetProcessById((int)handle))
        {
            if (!process.CloseMainWindow())
            {
                process.Kill();
            }
        }
    }
}
