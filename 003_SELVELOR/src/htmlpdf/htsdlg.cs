// The editor's dialogs (CEdit, CMisc) in their plainest working form. Each
// dialog edits the owner's DlgString*/DlgInt*/DlgColor1 fields, which the caller fills before and
// reads after; OK keeps the edits (DialogResult.OK), Cancel drops them. The list dialogs answer in
// DlgResult (-1 when cancelled).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace htmlpdf
{
	/// <summary>A form of labelled fields bound to the owner's dialog fields, with OK and Cancel.</summary>
	internal class htsdlg_base : Form
	{
		/// <summary>
		/// htn is kept so that Pick can write DlgResult on the owner.
		/// </summary>
		protected readonly PDFSubMain htn;
		/// <summary>
		/// y is the top of the next row. Each field moves it down by 28 and a list by 150, and
		/// OnLoad places the buttons and sizes the form from its final value.
		/// </summary>
		private int y = 12;
		/// <summary>
		/// save holds one action per field, run in order only when OK is clicked. Cancel runs none
		/// of them, so the owner's fields keep their earlier values.
		/// </summary>
		private readonly System.Collections.Generic.List<Action> save = new System.Collections.Generic.List<Action>();

		/// <summary>
		/// Subclass constructors add their fields after this base constructor runs. The buttons
		/// wait until OnLoad, so they land below the last field.
		/// </summary>
		internal htsdlg_base(PDFSubMain htn, string title)
		{
			this.htn = htn;
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			// ClientSize is only a starting size; OnLoad resets the height from y.
			ClientSize = new Size(360, 60);
		}

		private TextBox AddField(string label, string value)
		{
			Controls.Add(new Label { Text = label, Location = new Point(12, y + 3), AutoSize = true });
			// A null value is shown as an empty box.
			TextBox box = new TextBox { Text = value ?? "", Location = new Point(150, y), Width = 196 };
			Controls.Add(box);
			y += 28;
			return box;
		}

		protected void Str(string label, Func<string> get, Action<string> set)
		{
			TextBox box = AddField(label, get());
			// The raw text is stored even when it is empty.
			save.Add(delegate { set(box.Text); });
		}

		protected void Int(string label, Func<int> get, Action<int> set)
		{
			TextBox box = AddField(label, get().ToString());
			// Text that does not parse, such as "12a", leaves the owner's field unchanged.
			save.Add(delegate { int v; if (int.TryParse(box.Text, out v)) set(v); });
		}

		protected void Check(string label, Func<int> get, Action<int> set)
		{
			// Any non-zero value shows as checked, and OK writes back only 1 or 0. An input of 5
			// therefore comes back as 1.
			CheckBox box = new CheckBox { Text = label, Checked = get() != 0, Location = new Point(12, y), AutoSize = true };
			Controls.Add(box);
			y += 28;
			save.Add(delegate { set(box.Checked ? 1 : 0); });
		}

		/// <summary>A list to pick from; the index picked goes to DlgResult (-1 on Cancel).</summary>
		protected void Pick(string label, string[] items, int selected)
		{
			Controls.Add(new Label { Text = label, Location = new Point(12, y), AutoSize = true });
			ListBox box = new ListBox { Location = new Point(12, y + 20), Size = new Size(334, 120) };
			box.Items.AddRange(items);
			// An out-of-range index leaves nothing selected.
			if (selected >= 0 && selected < items.Length)
				box.SelectedIndex = selected;
			Controls.Add(box);
			y += 150;
			// DlgResult is set to -1 when the dialog is built, so Cancel leaves -1. OK stores
			// SelectedIndex, which is also -1 when nothing is selected.
			htn.DlgResult = -1;
			save.Add(delegate { htn.DlgResult = box.SelectedIndex; });
		}

		protected override void OnLoad(EventArgs e)
		{
			// The buttons are built here, after the constructors, so y is final. When the form is
			// shown with ShowDialog, their DialogResult closes the form.
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(190, y + 4), Width = 75 };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(271, y + 4), Width = 75 };
			// OK runs every saved write-back before the form closes.
			ok.Click += delegate { foreach (Action a in save) a(); };
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
			// The height leaves 40 pixels below the last field for the buttons.
			ClientSize = new Size(360, y + 40);
			base.OnLoad(e);
		}
	}

	internal class htsdlg_add_sel_item : htsdlg_base
	{
		internal htsdlg_add_sel_item(PDFSubMain h) : base(h, "Add Selection Item")
		{
			Str("Text:", () => h.DlgString1, v => h.DlgString1 = v);
			Str("Value:", () => h.DlgString2, v => h.DlgString2 = v);
			Check("Selected", () => h.DlgInt1, v => h.DlgInt1 = v);
		}
	}

	internal class htsdlg_form_list : htsdlg_base
	{
		internal htsdlg_form_list(PDFSubMain h) : base(h, "Form Table")
		{
			// There is one extra slot for "(new form)". With 2 forms, a DlgResult of 2 means a new
			// form, and 0 or 1 pick an existing one.
			string[] items = new string[h.TotalForms + 1];
			for (int i = 0; i < h.TotalForms; i++)
				items[i] = (h.form[i].name ?? "") + " " + (h.form[i].action ?? "");
			items[h.TotalForms] = "(new form)";
			Pick("Forms:", items, 0);
		}
	}

	internal class htsdlg_form_edit : htsdlg_base
	{
		internal htsdlg_form_edit(PDFSubMain h) : base(h, "Form")
		{
			Str("Action:", () => h.DlgString1, v => h.DlgString1 = v);
			Int("Method (0 get, 1 post):", () => h.DlgInt2, v => h.DlgInt2 = v);
		}
	}

	internal class htsdlg_rule : htsdlg_base
	{
		internal htsdlg_rule(PDFSubMain h) : base(h, "Horizontal Rule")
		{
			Int("Width:", () => h.DlgInt1, v => h.DlgInt1 = v);
			Int("Thickness:", () => h.DlgInt2, v => h.DlgInt2 = v);
			Int("Alignment:", () => h.DlgInt3, v => h.DlgInt3 = v);
		}
	}

	internal class htsdlg_button_field : htsdlg_base
	{
		internal htsdlg_button_field(PDFSubMain h) : base(h, "Button Field")
		{
			Int("Type:", () => h.DlgInt1, v => h.DlgInt1 = v);
			Str("Name:", () => h.DlgString1, v => h.DlgString1 = v);
			Str("Value:", () => h.DlgString2, v => h.DlgString2 = v);
			Check("Checked", () => h.DlgInt2, v => h.DlgInt2 = v);
		}
	}

	internal class htsdlg_link : htsdlg_base
	{
		internal htsdlg_link(PDFSubMain h) : base(h, "Link")
		{
			Str("Text:", () => h.DlgString1, v => h.DlgString1 = v);
			Str("Link (href):", () => h.DlgString2, v => h.DlgString2 = v);
			Str("Name:", () => h.DlgString3, v => h.DlgString3 = v);
			Str("Target:", () => h.DlgString4, v => h.DlgString4 = v);
			Check("Picture link", () => h.DlgInt1, v => h.DlgInt1 = v);
		}
	}

	internal class htsdlg_picture : htsdlg_base
	{
		internal htsdlg_picture(PDFSubMain h) : base(h, "Picture")
		{
			Str("Picture file:", () => h.DlgString1, v => h.DlgString1 = v);
			Check("Image map", () => h.DlgInt1, v => h.DlgInt1 = v);
			Int("Alignment (0-4):", () => h.DlgInt2, v => h.DlgInt2 = v);
		}
	}

	internal class htsdlg_select_field : htsdlg_base
	{
		internal htsdlg_select_field(PDFSubMain h) : base(h, "Selection Field")
		{
			Str("Name:", () => h.DlgString1, v => h.DlgString1 = v);
			Check("Multiple selection", () => h.DlgInt1, v => h.DlgInt1 = v);
			Int("Lines:", () => h.DlgInt2, v => h.DlgInt2 = v);
		}
	}

	internal class htsdlg_text_field : htsdlg_base
	{
		internal htsdlg_text_field(PDFSubMain h) : base(h, "Text Field")
		{
			Int("Type:", () => h.DlgInt1, v => h.DlgInt1 = v);
			Str("Name:", () => h.DlgString1, v => h.DlgString1 = v);
			Int("Size:", () => h.DlgInt2, v => h.DlgInt2 = v);
			Int("Maximum length:", () => h.DlgInt3, v => h.DlgInt3 = v);
			Int("Rows:", () => h.DlgInt4, v => h.DlgInt4 = v);
		}
	}

	internal class htsdlg_font_size : htsdlg_base
	{
		internal htsdlg_font_size(PDFSubMain h) : base(h, "Font Size")
		{
			Int("Size:", () => h.DlgInt1, v => h.DlgInt1 = v);
			Check("Relative", () => h.DlgInt2, v => h.DlgInt2 = v);
		}
	}

	internal class htsdlg_set_form : htsdlg_base
	{
		internal htsdlg_set_form(PDFSubMain h) : base(h, "Set Form Id")
		{
			// This list has no "(new form)" entry. DlgInt1 preselects an item, and it is ignored
			// when out of range.
			string[] items = new string[h.TotalForms];
			for (int i = 0; i < h.TotalForms; i++)
				items[i] = i.ToString() + " " + (h.form[i].name ?? "") + " " + (h.form[i].action ?? "");
			Pick("Forms:", items, h.DlgInt1);
		}
	}

	internal class htsdlg_link_data : htsdlg_base
	{
		internal htsdlg_link_data(PDFSubMain h) : base(h, "Link Data")
		{
			Str("Link (href):", () => h.DlgString3, v => h.DlgString3 = v);
			Str("Name:", () => h.DlgString4, v => h.DlgString4 = v);
			Str("Target:", () => h.DlgString5, v => h.DlgString5 = v);
		}
	}

	internal class htsdlg_select_font_ele : htsdlg_base
	{
		internal htsdlg_select_font_ele(PDFSubMain h) : base(h, "Select Font Element")
		{
			// DlgResult is the position in this list; for example, "Heading 1" gives 1 and
			// "Typewriter" gives 19.
			Pick("Element:", new string[] { "Normal text", "Heading 1", "Heading 2", "Heading 3", "Heading 4", "Heading 5",
				"Heading 6", "Heading 7", "Address", "Blockquote", "Menu list", "Directory list", "Preformatted", "Code",
				"Variable", "Keyboard", "Sample", "Line break", "Example", "Typewriter" }, 0);
		}
	}

	internal class htsdlg_select_link_attrib : htsdlg_base
	{
		internal htsdlg_select_link_attrib(PDFSubMain h) : base(h, "Link Attributes")
		{
			Int("Style:", () => h.DlgInt1, v => h.DlgInt1 = v);
			// The colour is shown as HTML text. Input that ColorTranslator.FromHtml rejects is
			// swallowed, leaving DlgColor1 as it was.
			Str("Colour (#rrggbb):", () => ColorTranslator.ToHtml(h.DlgColor1), v => { try { h.DlgColor1 = ColorTranslator.FromHtml(v); } catch (Exception) { } });
		}
	}
}
