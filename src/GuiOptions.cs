/*
 * Runs the options menu: volume, dialog display mode, window mode, language, save-and-quit and
 * close. Each click handler changes Settings or the staged window mode, then calls UpdateText so
 * the button labels match the new state. Window mode changes are only staged in m_fullScreenMode
 * and m_resDirty. The Apply button, clickable only while dirty, pushes them to
 * Screen.SetResolution.
 */
using PowerTools;
using PowerTools.Quest;
using System.Collections;
using UnityEngine;

public class GuiOptions : GuiScript<GuiOptions>
{
	/// <summary>
	/// Starts as Windowed and is never read back from Screen here, so the labels follow this field
	/// rather than the real window.
	/// </summary>
	private FullScreenMode m_fullScreenMode = FullScreenMode.Windowed;
	/// <summary>
	/// Set when the staged screen mode changes and cleared by Apply. It enables the Apply button.
	/// </summary>
	private bool m_resDirty = false;

	// Called from script()
	private IEnumerator OnDragVolume(IGuiControl control)
	{
		Settings.Volume = Slider("Volume").Ratio;
		yield return E.Break;
	}

	private void OnShow()
	{
		Slider("Volume").Ratio = Settings.Volume;

		// Save & quit is hidden on the title screen.
		Button("BtnSave").Visible = (R.Current != R.Title);
		UpdateText();
	}
	
	// Called from script
	private IEnumerator OnClickSub(IGuiControl control)
	{
		// Cycles voice and text, then text with auto advance, then text waiting for a click, then
		// voice only, and back again. For example, from text with auto advance, one click only
		// turns auto advance off.
		switch (Settings.DialogDisplay)
		{
			case QuestSettings.eDialogDisplay.TextAndSpeech: Settings.DialogDisplay = QuestSettings.eDialogDisplay.TextOnly; Settings.AutoAdvance = true; break;
			case QuestSettings.eDialogDisplay.TextOnly: 
				if (Settings.AutoAdvance) Settings.AutoAdvance = false; 
				else { Settings.DialogDisplay = QuestSettings.eDialogDisplay.SpeechOnly; Settings.AutoAdvance = true; }
				break;
			case QuestSettings.eDialogDisplay.SpeechOnly: Settings.DialogDisplay = QuestSettings.eDialogDisplay.TextAndSpeech; Settings.AutoAdvance = true; break;
		}
		UpdateText();
		yield return E.Break;
	}

	public void UpdateText()
	{
		Button("Lang").Text = Settings.LanguageData.m_description;

		switch (Settings.DialogDisplay)
		{
			case QuestSettings.eDialogDisplay.TextAndSpeech: Button("Sub").Text = Loc("Voice & Text"); break;
			case QuestSettings.eDialogDisplay.TextOnly: Button("Sub").Text = Settings.AutoAdvance ? Loc("Text, auto advance") : Loc("Text, wait for click"); break;
			case QuestSettings.eDialogDisplay.SpeechOnly: Button("Sub").Text = Loc("Voice only"); break;
		}

		switch (m_fullScreenMode)
		{
			// See OnClickWindow for confusing combinations of lock and fullscreen values
			case FullScreenMode.FullScreenWindow: Button("Window").Text = Loc("Fullscreen"); break;
			// Windowed mode has two labels, depending on whether the cursor is confined.
			case FullScreenMode.Windowed: Button("Window").Text = (Settings.LockCursor == CursorLockMode.Confined) ? Loc("Windowed, locked cursor") : Loc("Windowed, free cursor"); break;
		}

		Button("Apply").Text = Loc("Apply video changes");
		Button("Apply").Clickable = m_resDirty;

		Button("BtnSave").Text = Loc("Save & quit");
		Button("BtnExit").Text = Loc("Close");
	}

	// Called from script
	private IEnumerator OnClickWindow(IGuiControl control)
	{
		// Steps through fullscreen, windowed with confined cursor, windowed with free cursor, and
		// back to fullscreen. Only the steps that change the screen mode mark it dirty. Freeing
		// the cursor goes straight to Settings without needing Apply.
		switch (m_fullScreenMode)
		{
			case FullScreenMode.FullScreenWindow: m_fullScreenMode = FullScreenMode.Windowed; Settings.LockCursor = CursorLockMode.Confined; m_resDirty = true; break;
			case FullScreenMode.Windowed: if (Settings.LockCursor == CursorLockMode.Confined) Settings.LockCursor = CursorLockMode.None; else { m_fullScreenMode = FullScreenMode.FullScreenWindow; m_resDirty = true; } break;
		}
		UpdateText();
		yield return E.Break;
	}

	// Called from script
	private IEnumerator OnClickApply(IGuiControl control)
	{
		// Fixed size for "windowed" mode, can't set screen resolution up to 4k when in a window, only in fullscreen (OS scales the window)
		if (m_fullScreenMode == FullScreenMode.Windowed)
		{
			Screen.SetResolution(960, 540, m_fullScreenMode);
		}
		// Fullscreen uses the last listed (highest) available resolution
		else
		{
			Resolution r = Screen.resolutions[Screen.resolutions.Length - 1];
			Screen.SetResolution(r.width, r.height, m_fullScreenMode);
		}

		m_resDirty = false;
		UpdateText();
		yield return E.Break;
	}

	private void Update()
	{
		// Escape closes the menu only while it has focus.
		if (G.Options.HasFocus && Input.GetKeyUp(KeyCode.Escape))
			G.Options.Hide();
	}

	private IEnumerator OnClickLang(IGuiControl control)
	{
		// Mathf.Repeat wraps the id; for example, with 2 languages id 1 becomes 0. The labels and
		// title images are then refreshed in the new language.
		Settings.LanguageId = (int)Mathf.Repeat(Settings.LanguageId + 1, Settings.GetLanguages().Length);
		UpdateText();
		Globals.TranslateImages();
		yield return E.Break;
	}

	// Called from script
	IEnumerator OnClickBtnSave(IGuiControl control)
	{
		// Saving and quitting run only if Yes is chosen. Slot 1 is the same slot the F5 quicksave
		// and F7 restore use.
		GuiPrompt.Script.Show(Loc("Do you want to save and quit the game?"), Loc("Yes"), Loc("Cancel"), () =>
		{
			E.Save(1, "Autosave");
            Application.Quit();
        });

        yield return E.Break;
	}

	// Called from script
	IEnumerator OnClickBtnExit(IGuiControl control)
	{
		// Settings changed in the menu are written out when it closes.
		G.Options.Hide();
		E.SaveSettings();
		yield return E.Break;
	}

}
