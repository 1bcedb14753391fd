/*
 * Saves and restores a form's check box, radio button, text box and combo box values as one JSON
 * string dictionary under a preferences key. Save and Load walk the same enumeration: form fields
 * from the form's own type up to Form, then named controls found in the control tree, each control
 * once under the first key found.
 */
using System.Reflection;
using ElbeRel.Core;
using Newtonsoft.Json;

namespace ElbeRel.Ui
{
	/// <summary>
	/// Remembers a dialog's choices (check boxes, radio buttons, text boxes, combo text) as one JSON item
	/// of the user preferences. Controls are keyed by their field name in the form, or by Name.
	/// </summary>
	public static class FormOptionsPersistence
	{
		public static void Save(Form form, string key)
		{
			var state = new Dictionary<string, string>();
			foreach (var kv in Controls(form))
			{
				switch (kv.Value)
				{
					case CheckBox cb: state[kv.Key] = cb.Checked.ToString(); break;
					case RadioButton rb: state[kv.Key] = rb.Checked.ToString(); break;
					case TextBox tb: state[kv.Key] = tb.Text; break;
					case ComboBox cmb: state[kv.Key] = cmb.Text; break;
				}
			}
			UserPreferences.Write(key, JsonConvert.SerializeObject(state));
		}

		public static void Load(Form form, string key)
		{
			Dictionary<string, string> state;
			// Malformed JSON leaves the form as it is.
			try { state = JsonConvert.DeserializeObject<Dictionary<string, string>>(UserPreferences.Read(key, "")); }
			catch (JsonException) { return; }
			if (state == null) return;
			foreach (var kv in Controls(form))
			{
				if (!state.TryGetValue(kv.Key, out string v)) continue;
				switch (kv.Value)
				{
					// Anything but "True", the form bool.ToString writes, unchecks the box.
					case CheckBox cb: cb.Checked = v == bool.TrueString; break;
					// A radio button is only ever checked here, never unchecked, so a saved
					// "False" leaves the button as it is.
					case RadioButton rb: if (v == bool.TrueString) rb.Checked = true; break;
					case TextBox tb: tb.Text = v; break;
					case ComboBox cmb: cmb.Text = v; break;
				}
			}
		}

		private static IEnumerable<KeyValuePair<string, Control>> Controls(Form form)
		{
			var seen = new HashSet<Control>();
			// Stops before Form so the framework's own base fields are not picked up, and
			// DeclaredOnly keeps each level's fields from being listed twice.
			for (var t = form.GetType(); t != null && t != typeof(Form); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.GetValue(form) is Control c && seen.Add(c))
						yield return new KeyValuePair<string, Control>(f.Name, c);
			// Controls without a field come second, keyed by Name, and unnamed ones are skipped.
			foreach (Control c in All(form.Controls))
				if (!string.IsNullOrEmpty(c.Name) && seen.Add(c))
					yield return new KeyValuePair<string, Control>(c.Name, c);
		}

		/// <summary>
		/// Depth-first, each parent before its children.
		/// </summary>
		private static IEnumerable<Control> All(Control.ControlCollection controls)
		{
			foreach (Control c in controls)
			{
				yield return c;
				foreach (Control k in All(c.Controls)) yield return k;
			}
		}
	}
}
