/*
 * Keeps a scrolling on-screen game log as one newline-separated string. AddText appends lines,
 * Update trims the oldest line every two seconds, and OnDGUI draws the text during play.
 */
using UnityEngine;

public class GameLogManager : MonoBehaviour, IGUI
{
    public static GameLogManager me;
    public GUISkin skin;
    private string gameLogText = string.Empty;
    private float lastDeleted;
    private void Awake()
    {
        me = this;
        this.lastDeleted = Time.time;
        GUIDrawer.Register(this);
    }

    private void OnDestroy()
    {
        GUIDrawer.Unregister(this);
    }

    private void Update()
    {
        // AddText also resets lastDeleted, so trimming pauses for two seconds after each new line.
        // Example: with three lines and no new ones, the log is empty after about six seconds.
        if (Time.time - this.lastDeleted > 2f) {
            this.lastDeleted = Time.time;
            DeleteLineFromGameLog();
        }
    }
    
    private void DeleteLineFromGameLog()
    {
        // Removes everything up to and including the first newline; with no newline the text is
        // left as it is.
        int index = gameLogText.IndexOf("\n");
        if (index != -1 && gameLogText.Length > index) // has to be after first character, unnecessary to check that anyway in indexof                    
            gameLogText = gameLogText.Substring(index + 1);
    }

    #region GUI Drawing
    public void OnDGUI(bool sizeChanged)
    {
        GUI.skin = skin;
        GUI.skin.label.fontSize = DGUI.FontSizeSmall;
        GUI.color = new Color(1, 1, 1, 0.7f);
        GUI.skin.label.alignment = TextAnchor.UpperRight;

        if (GameManager.me.gameState == GameState.Resuming && GameManager.me.mapState != MapState.End)
        {
            GUI.Label(DGUI.Rect(20f, 3f, 19f, 17f), gameLogText);
        }
        // The alignment is reset because the skin's label style is shared with other drawers.
        GUI.skin.label.alignment = TextAnchor.UpperCenter;
    }
    #endregion

    #region GameLog Methods
    public void AddText(string text)
    {
        this.lastDeleted = Time.time;
        this.gameLogText = this.gameLogText + text + "\n";
    }

    #endregion
}
