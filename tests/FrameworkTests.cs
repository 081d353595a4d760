/*
 * Exercises the shared screen framework through its public calls. A grid view is fed by a small
 * data source and delegate. Language texts are stored per language suffix and resolved by the
 * chosen language. Scenes are registered by name and reopened with their data, and alert HUDs are
 * pushed, queued and dismissed to check which one is on screen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The studio framework the screens stand on: grids, languages, scenes and the HUD queue.
public class FrameworkTests
{
    /// <summary>
    /// Acts as both the data source and the delegate of the grid. It counts how many cells it had
    /// to build and records the index of the last tapped cell.
    /// </summary>
    class Cells : IGridViewDataSourceDelegate, IGridViewDelegate
    {
        /// <summary>
        /// made counts only newly built cells, and clicked stays -1 until a tap arrives.
        /// </summary>
        public int count, made, clicked = -1;
        public int numberOfItems(GridView gridview) { return count; }
        public Vector2 gridViewDidCreateItemSize(GridView gridview) { return new Vector2(100, 50); }
        public GridViewItem gridViewDidCreateItem(GridView gridview, int idx)
        {
            // As the screens do: a hidden cell first, a new one only when none is left.
            var cell = gridview.dequeGridItem();
            // A fresh GameObject is made only when the grid has no hidden cell to hand back, so
            // made measures reuse across reloads.
            if (cell == null) { made++; cell = new GameObject("cell", typeof(RectTransform)).AddComponent<GridViewItem>(); }
            cell.name = "cell" + idx;
            return cell;
        }
        public void gridViewItemDidClick(GridView gridview, GridViewItem cell, int idx, Vector2 offset) { clicked = idx; }
        public void gridViewItemDidLongPress(GridView gridview, GridViewItem cell, int idx) { }
        public void gridViewDidUpdateCell(GridView gridview, GridViewItem cell, int idx, Vector2 offset) { }
    }

    [Fact]
    public void GridReusesCellsLaysThemOutByColumnAndReportsTheTappedOne()
    {
        var grid = new GameObject("grid", typeof(RectTransform)).AddComponent<GridView>();
        var cells = new Cells { count = 3 };
        grid.setDataSourceDelegate(cells);
        grid.setGridViewDelegate(cells);
        grid.paddingSize = new Vector2(10, 5);
        grid.Column = 2;
        grid.reloadData();
        // Cells are 100 by 50 with padding 10 by 5 in 2 columns. Index 2 therefore wraps to the
        // second row at y = -(50 + 5) = -55 and x = 0.
        Assert.Equal(new Vector2(0, -55), ((RectTransform)grid.transform.Find("cell2")).anchoredPosition);
        grid.Direction = GridViewDirection.GridViewDirection_Horizontal;
        grid.reloadData();
        // In the horizontal direction, index 2 moves along x instead: 100 + 10 = 110, with y = 0.
        Assert.Equal(new Vector2(110, 0), ((RectTransform)grid.transform.Find("cell2")).anchoredPosition);
        cells.count = 2;
        grid.reloadData();
        // All three reloads together built only three cells, so later reloads took hidden cells
        // back instead of creating new ones.
        Assert.Equal(3, cells.made);
        // GetComponentsInChildren skips inactive objects by default, so the spare third cell no
        // longer counts once the count drops to 2.
        Assert.Equal(2, grid.GetComponentsInChildren<GridViewItem>().Length);
        Assert.True(Commands.Execute("tap cell1"));
        Assert.Equal(1, cells.clicked);
        Object.DestroyImmediate(grid.gameObject);
    }

    [Fact]
    public void TextsComeInTheChosenLanguageAndAMissingOneIsItsKey()
    {
        var lang = LanguageMgr.Instance;
        // As StaticDataManager.initLanguage stores a row: the key once per language.
        lang.addLanguageText("test/hello" + LanguageMgr.getSuffixByLang(LanguageMgr.LanguageType.LANG_EN), "Hello");
        // Each text is stored under the key plus the suffix of its language, so one key holds a
        // text per language.
        lang.addLanguageText("test/hello" + LanguageMgr.getSuffixByLang(LanguageMgr.LanguageType.LANG_JP), "こんにちは");
        lang.setLanguage(LanguageMgr.LanguageType.LANG_EN);
        Assert.Equal("Hello", LanguageMgr.getText("test/hello"));
        // From the first language, the next in turn is the second one stored here.
        Assert.Equal(LanguageMgr.LanguageType.LANG_JP, lang.GetNextLang());
        lang.setLanguage(lang.GetNextLang());
        Assert.Equal("こんにちは", LanguageMgr.getText("test/hello"));
        Assert.Equal("test/none", LanguageMgr.getText("test/none"));
        lang.setLanguage(lang.GetNextLang());
        // The language after that has no text under this key, so the key itself comes back. The
        // choice is persisted as an int under "language" in PlayerPrefs.
        Assert.Equal("test/hello", LanguageMgr.getText("test/hello"));
        Assert.Equal(LanguageMgr.LanguageType.LANG_SC, (LanguageMgr.LanguageType)PlayerPrefs.GetInt("language"));
    }

    /// <summary>
    /// Records the data dictionary handed to the last scene loaded, so the test can check what a
    /// reopened scene receives.
    /// </summary>
    public class DataScene : FENSALIXScene
    {
        public static Dictionary<string, object> last;
        public override void onSceneLoaded(Dictionary<string, object> data) { last = data; }
    }

    [Fact]
    public void BackSceneReopensThePreviousSceneWithItsData()
    {
        Scenes.Register("SceneA", "A: FrameworkTests+DataScene");
        Scenes.Register("SceneB", "B: FrameworkTests+DataScene");
        var data = new Dictionary<string, object> { { "from", "farm" } };
        SceneManager.Instance.replaceScene("SceneA", data);
        Player.RunFrame();
        SceneManager.Instance.replaceScene("SceneB");
        Player.RunFrame();
        // SceneB was opened without data, so it received null.
        Assert.Null(DataScene.last);
        SceneManager.Instance.backScene();
        Player.RunFrame();
        Assert.Equal("SceneA", SceneManager.Instance.getCurrentScene());
        // Going back reopens SceneA with the very same dictionary instance it was first given.
        Assert.Same(data, DataScene.last);
    }

    [Fact]
    public void AnAlertOpensAndClosesOnATapOfItsButton()
    {
        TestWorld.Boot();
        int pressed = -1;
        // A true/false alert carries two buttons. Tapping BtnYes reports button 1 to the click
        // event and closes the alert.
        var hud = HUDController.createHUD("", "Sure?", HUD.HUDType.kTrueFalse);
        hud.OnAlertButtonDidClickEvent += (h, button) => pressed = button;
        hud.push(true);
        Player.RunSeconds(1f);
        Assert.Same(hud, HUDController.Instance.findHUD<DonkuHUD>());
        Assert.True(Commands.Execute("tap BtnYes"));
        Player.RunSeconds(1f);
        Assert.Equal(1, pressed);
        Assert.Null(HUDController.Instance.findHUD<DonkuHUD>());
    }

    [Fact]
    public void AlertsShowOneAtATimeAndTheNewestQueuedComesNextOrAtOnceWhenNoneIsOnScreen()
    {
        TestWorld.Boot();
        var first = HUDController.createHUD("", "First", HUD.HUDType.kConfirm);
        first.push(true);
        var older = HUDController.createHUD("", "Older", HUD.HUDType.kConfirm);
        // push without true queues the alert behind the one already on screen.
        older.push();
        var newer = HUDController.createHUD("", "Newer", HUD.HUDType.kConfirm);
        newer.push();
        Assert.Same(first, HUDController.Instance.findHUD<DonkuHUD>());
        first.dismiss();
        // Queued alerts come out newest first: Newer shows before Older.
        Assert.Same(newer, HUDController.Instance.findHUD<DonkuHUD>());
        newer.dismiss();
        Assert.Same(older, HUDController.Instance.findHUD<DonkuHUD>());
        older.dismiss();
        var gone = HUDController.createHUD("", "Gone", HUD.HUDType.kConfirm);
        gone.push(true);
        // The alert pushed to the screen is destroyed directly rather than dismissed, so nothing
        // visible remains on screen.
        UnityEngine.Object.DestroyImmediate(gone.gameObject);
        var alone = HUDController.createHUD("", "Alone", HUD.HUDType.kConfirm);
        alone.push();
        // With the screen empty, Alone was shown at once rather than queued, so popHUD does not
        // hand it back.
        Assert.NotSame(alone, HUDController.Instance.popHUD());
        alone.dismiss();
    }
}
