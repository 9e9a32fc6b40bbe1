using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

// Windows Forms under Mono does not bear forms made on several threads at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the program's main form as its user does: starts it like Program does, raises the
/// handlers of its controls and menus, reads its fields, and answers its message boxes.
/// </summary>
internal static class FormDriver
{
	private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// Loads settings, texts and theme (answering the first start's notices) and shows the form
	/// started with these arguments.
	/// </summary>
	public static AlarmSettingsForm Start(params string[] args)
	{
		Answer(DialogResult.OK, () => Assert(AppState.ri()));
		AlarmSettingsForm form = null;
		Answer(DialogResult.OK, () => { form = new AlarmSettingsForm(args); form.Show(); Settle(form); });
		return form;
	}

	private static void Assert(bool started)
	{
		if (!started)
		{
			throw new InvalidOperationException("AppState.ri() stopped the start");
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
