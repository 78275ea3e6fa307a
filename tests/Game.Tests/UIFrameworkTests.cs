/*
 * Creates view controllers directly on new GameObjects and calls their push, pop, paging and alert
 * code to check which objects become active or inactive. Each test calls ResetWorld first. The
 * paging test advances its time-based slide with EngineHost.Step, and EngineHost.Errors collects
 * the errors logged along the way.
 */
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The UI view framework through the game's own subclasses, built as the engine stand-in builds
/// scene objects (serialized fields get blank placeholders, named after the field).
/// </summary>
public class UIFrameworkTests
{
    static T NewObject<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    [Fact]
    public void PushShowsTheNewViewAndPopReturnsWithTheMainBackButtonHiddenAtTheRoot()
    {
        GameSession.ResetWorld();
        MainNavigationViewController nav = NewObject<MainNavigationViewController>("Navigation");
        RankingListController root = NewObject<RankingListController>("Root");   // Title "Ranking"
        ViewController garage = NewObject<ViewController>("Garage");
        ViewController third = NewObject<ViewController>("Third");
        // The back button is hidden before the first push, since the root view never shows it.
        nav.BackButton.gameObject.SetActive(false);

        nav.Push(root);
        Assert.True(root.gameObject.activeSelf);
        Assert.False(nav.BackButton.gameObject.activeSelf);

        nav.Push(garage);
        Assert.False(root.gameObject.activeSelf);
        Assert.True(garage.gameObject.activeSelf);
        Assert.True(nav.BackButton.gameObject.activeSelf);
        // After a second push the back label is the title of the view below, here the ranking
        // list's.
        Assert.Equal("Ranking", nav.BackButtonLabel.text);

        nav.Push(third);
        // Third's back label takes Garage's title, which is empty for a plain ViewController.
        Assert.Equal("", nav.BackButtonLabel.text);
        nav.Pop();
        Assert.False(third.gameObject.activeSelf);
        Assert.True(garage.gameObject.activeSelf);
        // Pop restores the label from the view that is now below the top one.
        Assert.Equal("Ranking", nav.BackButtonLabel.text);
        Assert.True(nav.BackButton.gameObject.activeSelf);

        nav.Pop();
        Assert.True(root.gameObject.activeSelf);
        Assert.False(garage.gameObject.activeSelf);
        Assert.False(nav.BackButton.gameObject.activeSelf);

        // Popping with only the root left changes nothing.
        nav.Pop();   // nothing below the root
        Assert.True(root.gameObject.activeSelf);
    }

    [Fact]
    public void TheBackButtonPopsThroughTheShopControllerAndKeepsAFixedLabel()
    {
        GameSession.ResetWorld();
        ShopNavigationViewController nav = NewObject<ShopNavigationViewController>("Navigation");
        ViewController items = NewObject<ViewController>("Items");
        ViewController detail = NewObject<ViewController>("Detail");
        nav.Push(items);
        // With label updates turned off after the first push, the custom text stays through later
        // pushes and pops.
        nav.IsUpdateBackButtonLabel = false;
        nav.SetBackButtonLabel("Shop", 18, Color.black);

        nav.Push(detail);
        Assert.Equal("Shop", nav.BackButtonLabel.text);

        // Invoking the button's click pops like Pop does and leaves the button enabled.
        nav.BackButton.onClick.Invoke();
        Assert.False(detail.gameObject.activeSelf);
        Assert.True(items.gameObject.activeSelf);
        Assert.True(nav.BackButton.interactable);
        Assert.Equal("Shop", nav.BackButtonLabel.text);
    }

    [Fact]
    public void MovePageAndADragEndSlideToThePageAndRunTheEndActionOnce()
    {
        GameSession.ResetWorld();
        GameLvPagingScrollViewController pager = NewObject<GameLvPagingScrollViewController>("Pager");
        UnityEngine.Object.FindObjectOfType<MainManage>().enabled = false;   // the scene's manager (its loading and requests) is not under test
        ScrollRect scroll = pager.gameObject.AddComponent<ScrollRect>();
        ((RectTransform)pager.transform).sizeDelta = new Vector2(450f, 800f);
        scroll.content = NewObject<RectTransform>("Content");
        int begins = 0, ends = 0;
        pager.SetAnimationBeginAction(() => begins++);
        pager.SetAnimationEndAction(() => ends++);

        pager.PageNum = 3;
        pager.StartPageIndex = 2;
        // StartPageIndex jumps to the page with no animation, so neither action fires.
        Assert.Equal(2, pager.PageControl.CurrentPageIndex);
        Assert.Equal(-900f, scroll.content.localPosition.x, 3);
        Assert.Equal(0, begins + ends);

        // MovePage(0, 0.3) fires the begin action and sets the page index at once, before any
        // frame runs.
        pager.MovePage(0, 0.3f);
        Assert.Equal(0, pager.PageControl.CurrentPageIndex);
        Assert.Equal(1, begins);
        // Three steps leave the slide unfinished, so the content is between pages; after thirteen
        // steps in all it has arrived and the end action has fired once.
        EngineHost.Step(3);
        Assert.Equal(0, ends);
        Assert.InRange(scroll.content.localPosition.x, -899f, -1f);
        EngineHost.Step(10);
        Assert.Equal(1, ends);
        Assert.Equal(0f, scroll.content.localPosition.x, 3);

        // -500 is closest to page 1 at -450, so ending the drag snaps to that page.
        scroll.content.localPosition = new Vector3(-500f, 0f, 0f);   // dragged near page 1
        pager.OnEndDrag(new PointerEventData());
        Assert.Equal(1, pager.PageControl.CurrentPageIndex);
        EngineHost.Step(13);
        Assert.Equal(2, ends);
        Assert.Equal(-450f, scroll.content.localPosition.x, 3);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AnAlertButtonCallsItsDelegateOnceAndDismissesTheAlert()
    {
        GameSession.ResetWorld();
        int ok = 0, cancel = 0;
        AlertViewOptions options = new AlertViewOptions
        {
            _cancelButtonTitle = "No", _cancelButtonDelegate = () => cancel++,
            _okButtonTitle = "Yes", _okButtonDelegate = () => ok++
        };
        SceneAlertViewController alert = SceneAlertViewController.showAlert("Title", "Message", null, options, true, null, "UI", 0);
        Assert.Equal("Message", alert.transform.Find("_messageLabel").GetComponent<Text>().text);
        Assert.Equal("Yes", alert.transform.Find("_okButtonLabel").GetComponent<Text>().text);
        Button okButton = alert.transform.Find("_okButton").GetComponent<Button>();
        okButton.onClick.Invoke();
        // A second click after the alert is dismissed does not call the delegate again.
        okButton.onClick.Invoke();
        Assert.Equal(1, ok);
        Assert.Equal(0, cancel);
        Assert.False(SceneAlertViewController.isShow);
        // The alert object is destroyed one frame after the click, which Unity's null comparison
        // detects.
        EngineHost.Step();
        Assert.True(alert == null);

        // Only a cancel button: OK is hidden, cancel runs its own delegate.
        options._okButtonTitle = null;
        alert = SceneAlertViewController.showAlert("Title", "Message", null, options, true, null, "UI", 0);
        Assert.False(alert.transform.Find("_okButton").gameObject.activeSelf);
        alert.transform.Find("_cancelButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, ok);
        Assert.Equal(1, cancel);
    }
}
