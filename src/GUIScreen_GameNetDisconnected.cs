using UnityEngine;

public class GUIScreen_GameNetDisconnected : GUIScreen
{
    public UILabel titleLabel;
    public UILabel contentLabel;
    public GUIButton okayButton;
    public UILabel diagErrorLabel;

    private GUIScreen m_nextScreen;

    /// <summary>
    /// Must be called before the screen opens; a null nextScreen just pops back.
    /// </summary>
    public void Setup(string title, string content, string diagError, GUIScreen nextScreen)
    {
        GUIUtils.SetTerm(titleLabel, title);
        GUIUtils.SetTerm(contentLabel, content);
        GUIUtils.SetTerm(diagErrorLabel, diagError);

        m_nextScreen = nextScreen;
    }

    public override void OnOpened()
    {
        base.OnOpened();
        // Time is frozen while the notice is shown and restored on close.
        TimeSpelraTixager.SetTimeScale("gui_popup", 0.0f);
    }

    public override void OnOpening()
    {
        base.OnOpening();

        // Handler is added on opening and removed on closing so reopening never adds it twice.
        okayButton.Clicked += OnButtonClicked;
    }

    public override void OnClosing()
    {
        base.OnClosing();

        okayButton.Clicked -= OnButtonClicked;
    }

    public override void OnClosed()
    {
        base.OnClosed();
        TimeSpelraTixager.SetTimeScale("gui_popup", 1.0f);
    }

    private void OnButtonClicked(GUIButton button)
    {
        if (m_nextScreen)
        {
            GUIScreenManager.PopAndPushScreen(m_nextScreen);
        }
        else
        {
            GUIScreenManager.PopScreen();
        }
    }
}
