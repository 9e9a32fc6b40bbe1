using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

// Windows Forms under Mono does not bear forms made on several threads at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
// Each test begins as a new process of the program would.
[assembly: FormDriver.FreshStart]

/// <summary>
/// Drives the program's main form as its user does: starts it like Program does, raises the
/// handlers of its controls and menus, reads its fields, and answers its message boxes.
/// </summary>
internal static class FormDriver
{
	private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// Starts the program anew: ends the forms started before, loads settings, texts and theme
	/// (answering the first start's notices) and shows the form started with these arguments.
	/// </summary>
	public static AlarmSettingsForm Start(params string[] args)
	{
		Restart();
		Answer(DialogResult.OK, () => Assert(AppState.Startup()));
		AlarmSettingsForm form = null;
		Answer(DialogResult.OK, () => { form = Create(args); form.Show(); Settle(form); });
		return form;
	}

	/// <summary>
	/// The forms made since the program last "started", which may still tick.
	/// </summary>
	private static readonly List<AlarmSettingsForm> forms = new List<AlarmSettingsForm>();

	/// <summary>
	/// The environment the test process began with.
	/// </summary>
	private static IDictionary environment;

	/// <summary>
	/// Makes the main form, as Program does after AppState.Startup().
	/// </summary>
	public static AlarmSettingsForm Create(params string[] args)
	{
		AlarmSettingsForm form = new AlarmSettingsForm(args);
		forms.Add(form);
		return form;
	}

	/// <summary>
	/// Ends the earlier forms, as the end of their process would: their timers stop and they are
	/// disposed. AppState then holds what a new process has.
	/// </summary>
	private static void Restart()
	{
		foreach (AlarmSettingsForm form in forms)
		{
			foreach (FieldInfo field in typeof(AlarmSettingsForm).GetFields(Members))
			{
				Timer timer = typeof(Timer).IsAssignableFrom(field.FieldType) ? (Timer)field.GetValue(form) : null;
				if (timer != null)
				{
					timer.Enabled = false;
				}
			}
			form.Dispose();
		}
		forms.Clear();
		foreach (FieldInfo field in typeof(AppState).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (!field.IsLiteral)
			{
				field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			}
		}
		typeof(AppState).TypeInitializer.Invoke(null, null);
	}

	/// <summary>
	/// Before each test: no form of an earlier test, AppState and the environment variables as a
	/// new process has them, and no settings file (the defaults). After it: no form left ringing.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class FreshStartAttribute : Xunit.Sdk.BeforeAfterTestAttribute
	{
		public override void Before(MethodInfo test)
		{
			Restart();
			if (environment == null)
			{
				environment = Environment.GetEnvironmentVariables();
			}
			foreach (DictionaryEntry variable in Environment.GetEnvironmentVariables())
			{
				if (!environment.Contains(variable.Key))
				{
					Environment.SetEnvironmentVariable((string)variable.Key, null);
				}
			}
			foreach (DictionaryEntry variable in environment)
			{
				Environment.SetEnvironmentVariable((string)variable.Key, (string)variable.Value);
			}
			File.Delete(SleepSense.ApplicationSettings.ApplicationDataFile);
		}

		public override void After(MethodInfo test)
		{
			Restart();
		}
	}

	private static void Assert(bool started)
	{
		if (!started)
		{
			throw new InvalidOperationException("AppState.Startup() stopped the start");
		}
	}

	/// <summary>
	/// Runs the action; every message box it shows is answered with the given result. Returns the
	/// texts of the boxes answered.
	/// </summary>
	public static List<string> Answer(DialogResult result, Action action)
	{
		List<string> shown = new List<string>();
		Timer timer = new Timer();
		timer.Interval = 50;
		timer.Tick += delegate
		{
			foreach (Form open in new List<Form>(Application.OpenForms.Cast()))
			{
				if (open.GetType().Name == "MessageBoxForm")
				{
					shown.Add(open.Controls.Count > 0 ? Describe(open) : open.Text);
					open.DialogResult = result;
					open.Close();
				}
			}
		};
		timer.Start();
		try
		{
			action();
		}
		finally
		{
			timer.Stop();
			timer.Dispose();
		}
		return shown;
	}

	private static IEnumerable<Form> Cast(this FormCollection forms)
	{
		foreach (Form form in forms)
		{
			yield return form;
		}
	}

	private static string Describe(Form box)
	{
		FieldInfo text = box.GetType().GetField("msgbox_text", Members);
		return text == null ? box.Text : (string)text.GetValue(box);
	}

	public static object Call(object target, string method, params object[] args)
	{
		foreach (MethodInfo candidate in target.GetType().GetMethods(Members))
		{
			if (candidate.Name == method && candidate.GetParameters().Length == args.Length)
			{
				object result = candidate.Invoke(target, args);
				Settle(target as AlarmSettingsForm);
				return result;
			}
		}
		throw new MissingMethodException(target.GetType().Name, method);
	}

	/// <summary>
	/// Lets the form's action timer open the page a list row or a menu item asked for.
	/// </summary>
	public static void Settle(AlarmSettingsForm form)
	{
		Application.DoEvents();
		for (int wait = 0; form != null && wait < 200 && Get<Timer>(form, "actionTimer").Enabled; wait++)
		{
			System.Threading.Thread.Sleep(10);
			Application.DoEvents();
		}
	}

	public static T Get<T>(object target, string field)
	{
		FieldInfo info = target.GetType().GetField(field, Members);
		return info != null ? (T)info.GetValue(target) : (T)target.GetType().GetProperty(field, Members).GetValue(target);
	}

	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, Members).SetValue(target, value);
	}

	/// <summary>
	/// Chooses a row of one of the form's lists, then lets its action timer open the page.
	/// </summary>
	public static void Choose(AlarmSettingsForm form, string list, int index)
	{
		Call(form, list == "PrimaryList" ? "OnMainListItemSelected" : "OnSubListItemSelected", form, index);
	}

	/// <summary>
	/// Presses a soft key: "LeftButton" or "RightButton".
	/// </summary>
	public static void Press(AlarmSettingsForm form, string button)
	{
		Call(form, "OnSoftKeyClick", Get<Control>(form, button), EventArgs.Empty);
	}
}
