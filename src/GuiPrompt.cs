using System;
using System.Collections;
using PowerTools;
using PowerTools.Quest;

/// <summary>
/// The Prompt GUI: shows a question with one or two buttons, hides itself when one is clicked and
/// then runs that button's callback.
/// </summary>
public class GuiPrompt : GuiScript<GuiPrompt>
{
	Action m_onOk;
	Action m_onCancel;

	public void Show(string text, string buttonOk, Action onOk = null)
	{
		Show(text, buttonOk, null, onOk);
	}

	/// <summary>
	/// Without a cancel text, the cancel button is hidden.
	/// </summary>
	public void Show(string text, string buttonOk, string buttonCancel, Action onOk = null, Action onCancel = null)
	{
		m_onOk = onOk;
		m_onCancel = onCancel;
		Label("Text").Text = text;
		Button("Ok").Text = buttonOk;
		Button("Cancel").Text = buttonCancel;
		Button("Cancel").Visible = buttonCancel != null;
		G.Prompt.Show();
	}

	IEnumerator OnClickOk(IGuiControl control)
	{
		G.Prompt.Hide();
		m_onOk?.Invoke();
		yield return E.Break;
	}

	IEnumerator OnClickCancel(IGuiControl control)
	{
		G.Prompt.Hide();
		m_onCancel?.Invoke();
		yield return E.Break;
	}
}
