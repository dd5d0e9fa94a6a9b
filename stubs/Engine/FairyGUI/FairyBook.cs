// Stand-in for FairyGUI's TurnPage example (FairyBook) and its typewriter (Typer), as StoryPanel and BookPage use them.
using System;
using System.Collections.Generic;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

// A book of pageCount pages made from the view's item (<component name="Book" item="Page"/>), named "page<i>".
// Closed on its front cover, then spreads: the first shows page 0 on the right, each next one pages 2k-3 (left) and 2k-2
// (right). A page is rendered once, through pageRenderer, when a turn starts towards its spread or the two after it;
// right page before left. Only the open spread's pages are visible.
public class FairyBook : GComponent
{
    public enum CoverType { Front, Back }
    public delegate void PageRenderer(int index, GComponent page);

    public static float EffectDuration = 0.5f;
    public PageRenderer pageRenderer;

    readonly Dictionary<int, GComponent> _pages = new Dictionary<int, GComponent>();
    string _pageUrl, _softShadow;
    int _spread, _pageCount;
    bool _turning;

    public EventListener onTurnComplete { get { return On("onTurnComplete"); } }
    public int pageCount { get { return _pageCount; } set { _pageCount = value; } }

    // The right page of the open spread; setting it opens the spread that holds the page.
    public int currentPage
    {
        get { return Math.Max(0, 2 * _spread - 2); }
        set { _spread = (value + 1) / 2 + 1; ShowSpread(); }
    }

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        string item = xml.GetAttribute("item");
        _pageUrl = item == null || item.StartsWith("ui://") ? item : "ui://" + packageItem.owner.name + "/" + item;
    }

    // The shadow drawn under a turning page; kept, nothing is drawn.
    public void SetSoftShadowResource(string res) { _softShadow = res; }

    public void ShowCover(CoverType cover, bool turnEffect)
    {
        int target = cover == CoverType.Front ? 0 : _pageCount / 2 + 2;
        if (turnEffect) Turn(target);
        else
        {
            _spread = target;
            ShowSpread();
        }
    }

    public void TurnNext()
    {
        if (!isDisposed && !_turning && 2 * (_spread + 1) - 3 < _pageCount) Turn(_spread + 1);
    }

    // Turns over EffectDuration (unscaled time), then shows the target spread and fires onTurnComplete.
    void Turn(int target)
    {
        for (int s = target; s < target + 3; s++)
        {
            Page(2 * s - 2);
            Page(2 * s - 3);
        }
        _turning = true;
        float elapsed = 0, duration = EffectDuration;
        Player.EachFrame(() =>
        {
            if (isDisposed) return false;
            elapsed += Time.unscaledDeltaTime;
            if (elapsed < duration) return true;
            _turning = false;
            _spread = target;
            ShowSpread();
            onTurnComplete.Call();
            return false;
        });
    }

    void Page(int index)
    {
        if (index < 0 || index >= _pageCount || _pages.ContainsKey(index)) return;
        GComponent page = UIPackage.CreateObjectFromURL(_pageUrl).asCom;
        page.name = "page" + index;
        page.visible = false;
        AddChild(page);
        _pages[index] = page;
        pageRenderer?.Invoke(index, page);
    }

    void ShowSpread()
    {
        foreach (KeyValuePair<int, GComponent> p in _pages)
            p.Value.visible = _spread > 0 && (p.Key == 2 * _spread - 2 || p.Key == 2 * _spread - 3);
    }
}

// Types a text into a text field, one character every speedTime seconds (unscaled), then calls back.
// Runs on the player loop, so it goes on while its page is hidden.
public class Typer : MonoBehaviour
{
    public float speedTime = 0.05f;
    GTextField _field;
    AudioClip _typeSound;
    int _run;

    public void SetComponent(GTextField textField, AudioClip typeSound, bool typeNow)
    {
        _field = textField;
        _typeSound = typeSound;
        if (typeNow) StartType(textField.text, null);
    }

    public void StartType(string text, Action onComplete)
    {
        int run = ++_run, shown = 0;
        float timer = 0;
        text = text ?? "";
        _field.text = "";
        Player.EachFrame(() =>
        {
            if (run != _run || this == null || _field.isDisposed) return false;
            timer += Time.unscaledDeltaTime;
            while (timer >= speedTime && shown < text.Length)
            {
                timer -= speedTime;
                shown++;
            }
            _field.text = text.Substring(0, shown);
            if (shown < text.Length) return true;
            onComplete?.Invoke();
            return false;
        });
    }
}
