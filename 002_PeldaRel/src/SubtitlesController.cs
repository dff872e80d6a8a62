/*
 * Switches the subtitle window between its content list and its appearance panel by tab name; any
 * other name leaves both panels as they are. OnClose passes closing to the global canvas.
 */
using PeldaRel.UI;

public class SubtitlesController
{
    private SubtitlesPage page;
    public SubtitlesController(SubtitlesPage page)
    {
        this.page = page;
    }
    public void OnSelectToggle(string type)
    {
        switch (type)
        {
            case "字幕内容":
                page.subtitleExterior.SetVisible(false);
                page.subtitlelist.SetVisible(true);
                break;
            case "字幕外观":
                page.subtitleExterior.SetVisible(true);
                page.subtitlelist.SetVisible(false);
                break;
        }
    }

    public void OnClose()
    {
        GlobalCanvas.Singleton.CloseSubtitlesWindow();
    }
}
