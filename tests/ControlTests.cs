using System;
using System.Collections.Generic;
using System.Linq;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.Util;
using Jalvanor.Thylacine.Commons.View;
using TMPro;
using UnityEngine;
using Xunit;
using static Play.Kit;
using Object = UnityEngine.Object;

/// <summary>The shared UI controls of Jalvanor.Thylacine.Commons.View, set up as a caller would.</summary>
public class ControlTests
{
    /// <summary>A fresh engine with a camera, and the language keys the controls show.</summary>
    static void World()
    {
        TestWorld.Reset();
        ResourceManager.Initialize(1, 1024);
        MainCamera("Main Camera", null);
        LanguageManager lang = LanguageManager.Singleton;
        lang.LoadLocale("{\"locale\":\"en_gb\",\"localisation\":{\"hello\":\"Hello {0}\",\"flag\":\"Avatar_1\",\"a\":\"Apple\",\"b\":\"Banana\",\"c\":\"Cherry\"}}");
        lang.LoadLocale("{\"locale\":\"nl\",\"localisation\":{\"msgYes\":\"Ja\",\"hello\":\"Hallo {0}\",\"flag\":\"Avatar_2\"}}");
    }

    static TextMeshPro Tmp(string name, Transform parent, string key)
    {
        GameObject go = Obj(name, parent);
        TextMeshPro tmp = go.AddComponent<TextMeshPro>();
        tmp.fontSize = 4;
        Set(go.AddComponent<LocalizedTextMeshPro>(), "key", key);
        return tmp;
    }

    /// <summary>A text button as callers make them: sprite, collider, item, and a text child.</summary>
    static LocalizedTextMeshProButton TmpButton(string name, Transform parent, string key, float x = 0, float y = 0)
    {
        return TmpButton<LocalizedTextMeshProButton>(name, parent, key, x, y);
    }

    static T TmpButton<T>(string name, Transform parent, string key, float x = 0, float y = 0) where T : LocalizedTextMeshProButton
    {
        tk2dSlicedSprite sprite = Add<tk2dSlicedSprite>(name, parent, x, y);
        sprite.Collection = Atlas;
        sprite.dimensions = new Vector2(100, 40);
        sprite.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.15f, 0.1f);
        sprite.gameObject.AddComponent<tk2dUIItem>();
        Tmp("Text", sprite.transform, key);
        return Set(sprite.gameObject.AddComponent<T>(), "key", key);
    }

    [Fact]
    public void LocalizedControlsShowTheLanguageAndFollowItsChanges()
    {
        World();
        LocalizedLabel label = null;
        LocalizedLabelFormatted formatted = null;
        LocalizedButton button = null;
        LocalizedButtonFormatted buttonFormatted = null;
        LocalizedImage image = null;
        LocalizedTextMeshPro styled = null;
        LocalizedTextMeshProButton tmpButton = null;
        Engine.Build(() =>
        {
            label = Label("Label", null, "msgYes");
            formatted = Add<tk2dTextMesh>("Formatted", null).gameObject.AddComponent<LocalizedLabelFormatted>();
            Set(formatted, "key", "hello");
            formatted.param = "Ann";
            button = Obj("Button", null).AddComponent<LocalizedButton>();
            button.label = Add<tk2dTextMesh>("label", button.transform);
            button.key = "msgNo";
            buttonFormatted = Obj("ButtonFormatted", null).AddComponent<LocalizedButtonFormatted>();
            buttonFormatted.label = Add<tk2dTextMesh>("label", buttonFormatted.transform);
            buttonFormatted.key = "hello";
            buttonFormatted.param = "Bob";
            image = Sprite("Image", null, "blank").gameObject.AddComponent<LocalizedImage>();
            Set(image, "key", "flag");
            styled = Tmp("Styled", null, "msgYes").GetComponent<LocalizedTextMeshPro>();
            Set(styled, "caps", true);
            Set(styled, "bold", true);
            Set(styled, "underlined", true);
            tmpButton = TmpButton("TmpButton", null, "hello");
            Set(tmpButton, "args", new[] { "Cy" });
        });
        Engine.Step(Engine.FrameTime);

        Assert.Equal("Yes", label.Label.text);
        Assert.Equal("Hello Ann", formatted.Label.text);
        Assert.Equal("No", button.label.text);
        Assert.Equal("Hello Bob", buttonFormatted.label.text);
        Assert.Equal("Avatar_1", image.Sprite.CurrentSprite.name);
        Assert.Equal("<u><b>YES</b></u>", styled.TextMeshObj.text);
        Assert.Equal("Hello Cy", tmpButton.TextMesh.text);

        label.gameObject.SetActive(false);
        LanguageManager.Singleton.DefaultLocale = "nl";
        Assert.Equal("Hallo Ann", formatted.Label.text);
        Assert.Equal("Hallo Bob", buttonFormatted.label.text);
        Assert.Equal("Avatar_2", image.Sprite.CurrentSprite.name);
        Assert.Equal("<u><b>JA</b></u>", styled.TextMeshObj.text);
        Assert.Equal("Hallo Cy", tmpButton.TextMesh.text);
        Assert.Equal("Yes", label.Label.text);

        styled.Italic = true;
        Assert.Equal("<u><i><b>JA</b></i></u>", styled.TextMeshObj.text);
        tmpButton.Enabled = false;
        Assert.Equal(0.5f, tmpButton.TextMesh.color.a);
        Assert.Equal(0.5f, tmpButton.BaseSprite.color.a);
        Assert.False(tmpButton.UIItem.enabled);
        tmpButton.Enabled = true;
        Assert.Equal(1f, tmpButton.TextMesh.color.a);
    }

    static LocalizedTextMeshProDropDownButton DropDown(params string[] keys)
    {
        LocalizedTextMeshProDropDownButton dropDown = null;
        Engine.Build(() =>
        {
            dropDown = TmpButton<LocalizedTextMeshProDropDownButton>("DropDown", null, "", 0, 0.5f);
            foreach (string key in keys)
            {
                LocalizedTextMeshProButton item = TmpButton("Item_" + key, null, key);
                item.gameObject.AddComponent<AnchorControl>();
                dropDown._data.Add(item);
            }
        });
        Engine.Step(Engine.FrameTime);
        return dropDown;
    }

    [Fact]
    public void DropDownOpensStacksItsItemsAndClosesOnATapElsewhere()
    {
        World();
        LocalizedTextMeshProDropDownButton dropDown = DropDown("a", "b", "c");
        GameObject container = dropDown.ButtonsContainer;
        Assert.Equal(0f, container.transform.localScale.y);

        TestWorld.TapAt(dropDown.transform.position);
        Assert.True(dropDown.Open);
        Engine.Run(0.5f);
        Assert.Equal(1f, container.transform.localScale.y);
        Vector4 button = dropDown.gameObject.GetDataRect(false);
        Vector4[] items = dropDown._data.Select(i => i.gameObject.GetDataRect(false)).ToArray();
        Assert.Equal(button.w, items[0].y, 3);
        Assert.Equal(button.x, items[0].x, 3);
        Assert.Equal(items[0].w, items[1].y, 3);
        Assert.Equal(items[1].w, items[2].y, 3);

        TestWorld.TapAt(new Vector3(0.6f, -0.8f, 0));
        Assert.False(dropDown.Open);
        Engine.Run(0.5f);
        Assert.Equal(0f, container.transform.localScale.y);
    }

    [Fact]
    public void DropDownWithOneItemLendsItsKeyAndClicksIt()
    {
        World();
        LocalizedTextMeshProDropDownButton dropDown = DropDown("b");
        Assert.Equal("b", dropDown.Key);
        Assert.Equal("Banana", dropDown.TextMesh.text);
        int clicks = 0;
        dropDown._data[0].UIItem.OnClick += () => clicks++;
        TestWorld.TapAt(dropDown.transform.position);
        Assert.Equal(1, clicks);
        Assert.False(dropDown.Open);
    }

    static PickerView Picker(Transform parent, bool loop, params PickerViewItem[] items)
    {
        tk2dSlicedSprite sprite = Add<tk2dSlicedSprite>("Picker", parent);
        sprite.Collection = Atlas;
        sprite.dimensions = new Vector2(200, 300);
        sprite.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.6f, 0.1f);
        PickerView picker = sprite.gameObject.AddComponent<PickerView>();
        Set(picker, "_ltmpbToSpawn", TmpButton("Row", picker.transform, ""));
        Set(picker, "_items", items.ToList());
        Set(picker, "_loopCollection", loop);
        return picker;
    }

    [Fact]
    public void PickerTurnsWithSwipesAndMomentumThenSnapsToAnItem()
    {
        World();
        PickerView picker = null;
        Engine.Build(() => picker = Picker(null, true, Enumerable.Range(1, 10).Select(i => new PickerViewItem("item" + i, i)).ToArray()));
        List<int> changes = new List<int>();
        picker.OnSelectedItemChange += changes.Add;
        Engine.Step(Engine.FrameTime);

        TestWorld.Drag(new Vector3(0, -0.1f, 0), new Vector3(0, 0.05f, 0), 2);
        int released = picker.SelectedId;
        Assert.True(released >= 2, "dragged to " + released);
        Engine.Run(3f);
        int selected = picker.SelectedId;
        Assert.True(selected > released, "momentum to " + selected);
        Assert.Equal(selected, changes.Last());
        Assert.Equal(picker.activeTextColor, picker.SelectedItem.Item.TextMesh.color);
        Assert.Equal(picker.defaultTextColor, picker.Items[(selected + 1) % 10].Item.TextMesh.color);

        // Backwards past the first item it wraps round to the last ones.
        picker.SetSelectedIdImmediate(0);
        TestWorld.Drag(new Vector3(0, 0.1f, 0), new Vector3(0, 0.05f, 0));
        Engine.Run(3f);
        Assert.True(picker.SelectedId >= 7, "wrapped to " + picker.SelectedId);
    }

    [Fact]
    public void PickerClampsWithoutLoopingSortsAndSelectsByValue()
    {
        World();
        PickerView picker = null;
        Engine.Build(() => picker = Picker(null, false, new PickerViewItem("c", "cherry", 3), new PickerViewItem("a", "apple", 1), new PickerViewItem("b", "banana", 2)));
        Engine.Step(Engine.FrameTime);
        TestWorld.Drag(new Vector3(0, -0.2f, 0), new Vector3(0, 0.2f, 0));
        Engine.Run(3f);
        Assert.Equal(2, picker.SelectedId);

        picker.Sort(PickerView.PICKERVIEW_SORT.ALPHANUMERIC);
        Assert.Equal(new[] { "Apple", "Banana", "Cherry" }, picker.Items.Select(i => LanguageManager.Singleton.GetValue(i.Title)));
        picker.Sort(PickerView.PICKERVIEW_SORT.REVERSE_BY_VALUE);
        Assert.Equal(new[] { 3, 2, 1 }, picker.Items.Select(i => i.IntValue));

        picker.SelectedItemIntValue = 3;
        Engine.Run(3f);
        Assert.Equal(0, picker.SelectedId);
        picker.SelectedItemStringValue = "banana";
        Engine.Run(3f);
        Assert.Equal("banana", picker.SelectedItemStringValue);
        picker.SelectedId = 2;
        Engine.Run(3f);
        Assert.Equal(1, picker.SelectedItemIntValue);
    }

    [Fact]
    public void PickerContainerLoadsItsItemsOpensAndClosesOnATapOutside()
    {
        World();
        PickerViewContainer container = null;
        LocalizedTextMeshProButton open = null;
        Engine.Build(() =>
        {
            open = TmpButton("Open", null, "", 0, 0.8f);
            GameObject go = Obj("Container", null);
            go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.7f, 0.1f);
            PickerView picker = Picker(go.transform, false);
            picker.sort = PickerView.PICKERVIEW_SORT.BY_VALUE;
            container = go.AddComponent<PickerViewContainer>();
            Set(container, "_pickerView", picker);
            Set(container, "_openButton", open);
            Set(container, "_openButtonDefaultText", "msgYes");
            Set(container, "_itemsFromFile", new TextAsset("items", System.Text.Encoding.UTF8.GetBytes(
                "{\"items\":[{\"title\":\"b\",\"stringvalue\":\"banana\",\"intvalue\":2},{\"title\":\"a\",\"intvalue\":1},{\"stringvalue\":\"none\"}]}")));
        });
        Engine.Step(Engine.FrameTime);
        Assert.False(container.IsOpen);
        Assert.Equal(new[] { 0, 1, 2 }, container.PickerView.Items.Select(i => i.IntValue));

        container.Open();
        Engine.Run(0.2f);
        Assert.True(container.IsOpen);
        container.PickerView.SelectedItemIntValue = 2;
        Engine.Run(3f);
        Assert.Equal("Banana", open.TextMesh.text);
        container.PickerView.SetSelectedIdImmediate(0);
        Assert.Equal("Yes", open.TextMesh.text);

        TestWorld.TapAt(new Vector3(0, 0, 0));
        Assert.True(container.IsOpen);
        TestWorld.TapAt(new Vector3(0.6f, -0.8f, 0));
        Assert.False(container.IsOpen);
        container.Toggle();
        Assert.True(container.IsOpen);
    }

    static PickerViewContainerDate DatePicker()
    {
        PickerViewContainerDate date = null;
        Engine.Build(() =>
        {
            GameObject go = Obj("DatePicker", null);
            date = go.AddComponent<PickerViewContainerDate>();
            Set(date, "_pickerViewDay", Picker(go.transform, true));
            Set(date, "_pickerViewMonth", Picker(go.transform, true));
            Set(date, "_pickerViewYear", Picker(go.transform, true));
            Set(date, "_openButton", TmpButton("Open", null, "", 0, 0.8f));
            Set(date, "_openButtonDefaultText", "msgNo");
        });
        Engine.Step(Engine.FrameTime);
        return date;
    }

    [Fact]
    public void DatePickerFollowsTheMonthAndLeapYearAndReadsTheDate()
    {
        World();
        PickerViewContainerDate date = DatePicker();
        Assert.Equal(29, date.PickerViewDay.Items.Count);
        Assert.Equal(string.Empty, date.Date);

        date.SetDate(new DateTime(2015, 3, 5));
        Assert.Equal("5 Mar 2015", date.Date);
        Assert.Equal(Enumerable.Range(0, 32), date.PickerViewDay.Items.Select(i => i.IntValue));
        Assert.Equal("5 Mar 2015", date.OpenButton.Key);

        date.Open();
        Engine.Run(0.2f);
        date.SetDate(new DateTime(2016, 2, 5));
        Assert.Equal(Enumerable.Range(0, 30), date.PickerViewDay.Items.Select(i => i.IntValue));
        Engine.Step(Engine.FrameTime);
        date.PickerViewYear.SetSelectedItemImmediateByIntValue(2015);
        Assert.Equal(Enumerable.Range(0, 29), date.PickerViewDay.Items.Select(i => i.IntValue));
        Assert.Equal("5 Feb 2015", date.Date);

        date.Clear();
        Assert.Equal(string.Empty, date.Date);
        Assert.Equal(0, date.Day + date.Month + date.Year);
    }

    /// <summary>A vertical list 0.6 high showing rows 0.2 high, with a buffer row past each edge.</summary>
    static ScrollViewBase Scroll(int rows, bool disableIfTooFew = true)
    {
        ScrollViewBase view = null;
        Engine.Build(() =>
        {
            GameObject go = Obj("Scroll", null);
            go.AddComponent<BoxCollider>();
            view = go.AddComponent<ScrollViewBase>();
            Set(view, "_scrollView", new CustomRect(Vector2.zero, new Vector2(1f, 0.6f)));
            Set(view, "_maximumSpawn", 0.1f);
            Set(view, "_maximumLimit", 0.35f);
            Set(view, "_minimumSpawn", -0.1f);
            Set(view, "_minimumLimit", -0.35f);
            view._deceleration = 4f;
            view._disableScrollIfTooFewElements = disableIfTooFew;
            tk2dSlicedSprite row = Add<tk2dSlicedSprite>("Row", null);
            row.Collection = Atlas;
            row.dimensions = new Vector2(400, 102.4f);
            ScrollViewItemBase prototype = Engine.MakeAsset(row.gameObject).AddComponent<ScrollViewItemBase>();
            for (int i = 0; i < rows; i++) view.AddItemData(new ScrollViewItemData(prototype));
        });
        Engine.Run(1.2f);
        return view;
    }

    static float[] Rows(ScrollViewBase view)
    {
        return view.GetComponentsInChildren<ScrollViewItemBase>().Select(r => r.transform.position.y).OrderByDescending(y => y).ToArray();
    }

    static ScrollViewItemData DataOf(ScrollViewBase view, float y)
    {
        return view.GetComponentsInChildren<ScrollViewItemBase>().Single(r => Mathf.Abs(r.transform.position.y - y) < 0.05f).Data;
    }

    [Fact]
    public void ScrollViewSpawnsRowsAsTheyScrollInPoolsThemAndSlowsDown()
    {
        World();
        ScrollViewBase view = Scroll(12);
        Assert.Equal(0.2f, Rows(view)[0], 2);
        Assert.Equal(12, view.ItemDataCount);
        ScrollViewItemData first = DataOf(view, 0.2f);

        TestWorld.Drag(new Vector3(0, -0.2f, 0), new Vector3(0, 0.1f, 0), 3);
        float[] released = Rows(view);
        Engine.Run(0.2f);
        float[] coasting = Rows(view);
        Engine.Run(2f);
        float[] stopped = Rows(view);
        Engine.Run(0.5f);
        Assert.NotEqual(released[0], coasting[0], 2);
        Assert.Equal(stopped, Rows(view));
        Assert.DoesNotContain(view.GetComponentsInChildren<ScrollViewItemBase>(), r => r.Data == first);
        Assert.InRange(view.ItemViewCount, 3, 6);
        Assert.InRange(view.GetComponentsInChildren<ScrollViewItemBase>(true).Length, view.ItemViewCount, 8);
    }

    [Fact]
    public void ScrollViewSnapsBackAtItsStart()
    {
        World();
        ScrollViewBase view = Scroll(12);
        ScrollViewItemData first = DataOf(view, 0.2f);
        TestWorld.Drag(new Vector3(0, 0.1f, 0), new Vector3(0, -0.2f, 0), 3);
        Assert.True(Rows(view)[0] < 0.15f, "dragged to " + Rows(view)[0]);
        Engine.Run(1.5f);
        Assert.Same(first, DataOf(view, 0.2f));
    }

    [Fact]
    public void ScrollViewWithTooFewRowsStaysOrSnapsTheFirstIn()
    {
        World();
        ScrollViewBase fixedView = Scroll(2);
        float[] before = Rows(fixedView);
        TestWorld.Drag(new Vector3(0, 0.1f, 0), new Vector3(0, -0.2f, 0), 3);
        Engine.Run(1.5f);
        Assert.Equal(before, Rows(fixedView));

        World();
        ScrollViewBase snapping = Scroll(2, false);
        TestWorld.Drag(new Vector3(0, 0.1f, 0), new Vector3(0, -0.2f, 0), 3);
        Engine.Run(1.5f);
        Assert.Equal(0.2f, Rows(snapping)[0], 2);
    }

    [Fact]
    public void ScrollViewDataCanBeAddedAndRemoved()
    {
        World();
        ScrollViewBase view = Scroll(3);
        ScrollViewItemData added = new ScrollViewItemData(DataOf(view, 0.2f));
        Assert.True(view.AddItemData(added, 0));
        Engine.Step(Engine.FrameTime);
        Assert.Same(added, DataOf(view, 0.2f));
        Assert.Equal(4, view.ItemDataCount);
        Assert.False(view.AddItemData(added, 9));

        Assert.True(view.RemoveItemData(added));
        Engine.Step(Engine.FrameTime);
        Assert.NotSame(added, DataOf(view, 0.2f));
        view.RemoveAllItemData();
        Assert.Equal(0, view.ItemViewCount);
    }
}
