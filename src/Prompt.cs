/*
 * Static shortcuts that pass a one- or two-button prompt to GuiPrompt's script, with optional
 * callbacks for OK and Cancel.
 */
using System;
using PowerTools;
using PowerTools.Quest;

[QuestAutoCompletable]
public class Prompt 
{
	public static void Show(string text, string buttonOk, Action onOk = null)
	{
		GuiScript<GuiPrompt>.Script.Show(text, buttonOk, onOk);
	}

	public static void Show(string text, string buttonOk, string buttonCancel, Action onOk = null, Action onCancel = null)
	{
		GuiScript<GuiPrompt>.Script.Show(text, buttonOk, buttonCancel, onOk, onCancel);
	}
}
