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
    static void World(bool restart = false)
    {
        // World(true) is used below to check that values stored under a save key come back, so a
        // restart keeps what the controls saved.
        TestWorld.Reset(restart);
        ResourceManager.Initialize(1, 1024);
        MainCamera("Main Camera", null);
        LanguageManager lang = LanguageManager.Singleton;
        // The flag values name sprites, so switching locale swaps the image as well as the text.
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
        // Set hands back the component, so the button returns with its key already assigned.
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
        // All asserts on text wait for one frame after the build.
        Engine.Step(Engine.FrameTime);

        Assert.Equal("Yes", label.Label.text);
        Assert.Equal("Hello Ann", formatted.Label.text);
        Assert.Equal("No", button.label.text);
        Assert.Equal("Hello Bob", buttonFormatted.label.text);
        Assert.Equal("Avatar_1", image.Sprite.CurrentSprite.name);
        // Caps, bold and underline build up from the inside out: "Yes" becomes "YES", then
        // "<b>YES</b>", then "<u><b>YES</b></u>".
        Assert.Equal("<u><b>YES</b></u>", styled.TextMeshObj.text);
        Assert.Equal("Hello Cy", tmpButton.TextMesh.text);

        // The label is turned off before the locale changes; the last assert checks it kept its
        // English text.
        label.gameObject.SetActive(false);
        // The active controls follow the new locale at once, with no frame step in between.
        LanguageManager.Singleton.DefaultLocale = "nl";
        Assert.Equal("Hallo Ann", formatted.Label.text);
        Assert.Equal("Hallo Bob", buttonFormatted.label.text);
        Assert.Equal("Avatar_2", image.Sprite.CurrentSprite.name);
        Assert.Equal("<u><b>JA</b></u>", styled.TextMeshObj.text);
        Assert.Equal("Hallo Cy", tmpButton.TextMesh.text);
        Assert.Equal("Yes", label.Label.text);

        styled.Italic = true;
        // Italic goes between the underline and bold tags.
        Assert.Equal("<u><i><b>JA</b></i></u>", styled.TextMeshObj.text);
        tmpButton.Enabled = false;
        // A disabled button halves the alpha of its text and its sprite and switches its item off.
        // Enabling it again brings the alpha back to 1.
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
            // The drop down gets an empty key and sits at y 0.5. Its items are made at the root
            // and then handed over through _data.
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
        // The container starts collapsed to zero height. The test expects it to be fully open
        // again within half a second.
        Assert.Equal(0f, container.transform.localScale.y);

        TestWorld.TapAt(dropDown.transform.position);
        Assert.True(dropDown.Open);
        Engine.Run(0.5f);
        Assert.Equal(1f, container.transform.localScale.y);
        Vector4 button = dropDown.gameObject.GetDataRect(false);
        Vector4[] items = dropDown._data.Select(i => i.gameObject.GetDataRect(false)).ToArray();
        // Each rectangle's y edge meets the w edge of the one before, and the first meets the
        // button's w edge. So the items stack with no gaps, left aligned with the button.
        Assert.Equal(button.w, items[0].y, 3);
        Assert.Equal(button.x, items[0].x, 3);
        Assert.Equal(items[0].w, items[1].y, 3);
        Assert.Equal(items[1].w, items[2].y, 3);

        // This point lies outside every control, so any tap elsewhere closes the list.
        TestWorld.TapAt(new Vector3(0.6f, -0.8f, 0));
        Assert.False(dropDown.Open);
        Engine.Run(0.5f);
        Assert.Equal(0f, container.transform.localScale.y);

        dropDown.Enabled = false;
        // A disabled drop down ignores taps.
        TestWorld.TapAt(dropDown.transform.position);
        Assert.False(dropDown.Open);
    }

    [Fact]
    public void DropDownWithOneItemLendsItsKeyAndClicksIt()
    {
        World();
        LocalizedTextMeshProDropDownButton dropDown = DropDown("b");
        // With a single item, the drop down takes that item's key. A tap clicks the item instead
        // of opening the list.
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
        // Ten items with values 1 to 10 in a looping picker.
        Engine.Build(() => picker = Picker(null, true, Enumerable.Range(1, 10).Select(i => new PickerViewItem("item" + i, i)).ToArray()));
        List<int> changes = new List<int>();
        picker.OnSelectedItemChange += changes.Add;
        Engine.Step(Engine.FrameTime);

        TestWorld.Drag(new Vector3(0, -0.1f, 0), new Vector3(0, 0.05f, 0), 2);
        // The selection read at release is compared after three seconds of coasting, to show that
        // momentum carried it further.
        int released = picker.SelectedId;
        Assert.True(released >= 2, "dragged to " + released);
        Engine.Run(3f);
        int selected = picker.SelectedId;
        Assert.True(selected > released, "momentum to " + selected);
        Assert.Equal(selected, changes.Last());
        Assert.Equal(picker.activeTextColor, picker.SelectedItem.Item.TextMesh.color);
        // The neighbour index wraps with % 10, so selecting the last item checks the first. Only
        // the selected row carries the active colour.
        Assert.Equal(picker.defaultTextColor, picker.Items[(selected + 1) % 10].Item.TextMesh.color);

        // Backwards past the first item it wraps round to the last ones.
        picker.SetSelectedIdImmediate(0);
        TestWorld.Drag(new Vector3(0, 0.1f, 0), new Vector3(0, 0.05f, 0));
        Engine.Run(3f);
        // From id 0 a backward drag has to wrap to reach 7 or above.
        Assert.True(picker.SelectedId >= 7, "wrapped to " + picker.SelectedId);
    }

    [Fact]
    public void LoopingPickerSelectedWithAnimationSettlesOnTheValue()
    {
        World();
        PickerView picker = null;
        Engine.Build(() => picker = Picker(null, true, Enumerable.Range(0, 9).Select(i => new PickerViewItem("item" + i, i)).ToArray()));
        Engine.Step(Engine.FrameTime);
        // The pairs cover a long move (8 to 4) and an adjacent one (6 to 5) on a nine-item loop.
        foreach (int[] move in new[] { new[] { 8, 4 }, new[] { 6, 5 } })
        {
            picker.SetSelectedIdImmediate(move[0]);
            picker.SelectedItemIntValue = move[1];
            Engine.Run(3f);
            Assert.Equal(move[1], picker.SelectedItemIntValue);
            // Exactly one row is highlighted, and it holds the target value.
            Assert.Equal(move[1], picker.Items.Single(i => i.Item.TextMesh.color == picker.activeTextColor).IntValue);
        }
    }

    [Fact]
    public void PickerClampsWithoutLoopingSortsAndSelectsByValue()
    {
        World();
        PickerView picker = null;
        // The items are given out of order (values 3, 1, 2). Without looping, a long drag stops at
        // the last id, 2.
        Engine.Build(() => picker = Picker(null, false, new PickerViewItem("c", "cherry", 3), new PickerViewItem("a", "apple", 1), new PickerViewItem("b", "banana", 2)));
        Engine.Step(Engine.FrameTime);
        TestWorld.Drag(new Vector3(0, -0.2f, 0), new Vector3(0, 0.2f, 0));
        Engine.Run(3f);
        Assert.Equal(2, picker.SelectedId);

        picker.Sort(PickerView.PICKERVIEW_SORT.ALPHANUMERIC);
        Assert.Equal(new[] { "Apple", "Banana", "Cherry" }, picker.Items.Select(i => LanguageManager.Singleton.GetValue(i.Title)));
        picker.Sort(PickerView.PICKERVIEW_SORT.REVERSE_BY_VALUE);
        // After the reverse sort, ids 0, 1 and 2 hold values 3, 2 and 1. So value 3 selects id 0,
        // and id 2 reads back value 1.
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
            // The third item has no title or intvalue. The container reads its value as 0, so
            // sorting by value puts it first and gives 0, 1, 2.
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
        // The open button shows the selected title: "b" is shown as "Banana".
        Assert.Equal("Banana", open.TextMesh.text);
        container.PickerView.SetSelectedIdImmediate(0);
        // Id 0 is the untitled item, so the button falls back to _openButtonDefaultText, shown as
        // "Yes".
        Assert.Equal("Yes", open.TextMesh.text);

        // The origin lies inside the container's 0.5 by 0.7 collider, so this tap keeps it open.
        // The next tap, outside it, closes it.
        TestWorld.TapAt(new Vector3(0, 0, 0));
        Assert.True(container.IsOpen);
        TestWorld.TapAt(new Vector3(0.6f, -0.8f, 0));
        Assert.False(container.IsOpen);
        container.Toggle();
        Assert.True(container.IsOpen);

        // Without an open button, a touch on anything else still closes it.
        Set(container, "_openButton", null);
        // This tap lands where the open button was, which no longer counts as the button.
        Assert.DoesNotContain("Exception", TestWorld.Log(() => TestWorld.TapAt(new Vector3(0, 0.8f, 0))));
        Assert.False(container.IsOpen);
    }

    static PickerViewContainerDate DatePicker()
    {
        PickerViewContainerDate date = null;
        Engine.Build(() =>
        {
            GameObject go = Obj("DatePicker", null);
            date = go.AddComponent<PickerViewContainerDate>();
            // All three pickers start empty and are filled by the date container.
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
        // Before any date is set there are 29 day items. That matches a 28-day month plus the
        // value 0 item, as the February 2015 case below shows.
        Assert.Equal(29, date.PickerViewDay.Items.Count);
        Assert.Equal(string.Empty, date.Date);

        date.SetDate(new DateTime(2015, 3, 5));
        Assert.Equal("5 Mar 2015", date.Date);
        // March 2015 gives values 0 to 31, which is 32 items. February 2016 gives 0 to 29, and
        // February 2015 gives 0 to 28.
        Assert.Equal(Enumerable.Range(0, 32), date.PickerViewDay.Items.Select(i => i.IntValue));
        // The open button's key becomes the formatted date itself.
        Assert.Equal("5 Mar 2015", date.OpenButton.Key);

        date.Open();
        Engine.Run(0.2f);
        date.SetDate(new DateTime(2016, 2, 5));
        Assert.Equal(Enumerable.Range(0, 30), date.PickerViewDay.Items.Select(i => i.IntValue));
        Engine.Step(Engine.FrameTime);
        date.PickerViewYear.SetSelectedItemImmediateByIntValue(2015);
        // Changing only the year reshapes the day list and keeps day 5.
        Assert.Equal(Enumerable.Range(0, 29), date.PickerViewDay.Items.Select(i => i.IntValue));
        Assert.Equal("5 Feb 2015", date.Date);

        date.Clear();
        Assert.Equal(string.Empty, date.Date);
        // Clear sets day, month and year all back to 0.
        Assert.Equal(0, date.Day + date.Month + date.Year);
    }

    [Fact]
    public void DatePickerJustBuiltTakesADayAbove28()
    {
        World();
        PickerViewContainerDate date = DatePicker();
        // The day list just built has 29 items, so day 31 can only be set if the days are rebuilt
        // for March first.
        date.SetDate(new DateTime(2015, 3, 31));
        Assert.Equal("31 Mar 2015", date.Date);
    }

    /// <summary>A vertical list 0.6 high showing rows 0.2 high, with a buffer row past each edge.</summary>
    static ScrollViewBase Scroll(int rows, bool disableIfTooFew = true, bool loop = false)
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
            Set(view, "_loopScrollView", loop);
            tk2dSlicedSprite row = Add<tk2dSlicedSprite>("Row", null);
            row.Collection = Atlas;
            // A height of 102.4 gives the 0.2-high rows of the summary.
            row.dimensions = new Vector2(400, 102.4f);
            ScrollViewItemBase prototype = Engine.MakeAsset(row.gameObject).AddComponent<ScrollViewItemBase>();
            for (int i = 0; i < rows; i++) view.AddItemData(new ScrollViewItemData(prototype));
        });
        // One second and more of frames lets the first rows spawn and settle before the test reads
        // them.
        Engine.Run(1.2f);
        return view;
    }

    static float[] Rows(ScrollViewBase view)
    {
        return view.GetComponentsInChildren<ScrollViewItemBase>().Select(r => r.transform.position.y).OrderByDescending(y => y).ToArray();
    }

    static ScrollViewItemData DataOf(ScrollViewBase view, float y)
    {
        // Rows are 0.2 apart, so the 0.05 tolerance matches at most one row.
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
        // Rows still moving 0.2 s after release show the list coasts. Unchanged rows after a
        // further 0.5 s show it has stopped.
        Assert.NotEqual(released[0], coasting[0], 2);
        Assert.Equal(stopped, Rows(view));
        Assert.DoesNotContain(view.GetComponentsInChildren<ScrollViewItemBase>(), r => r.Data == first);
        // Twelve items use at most 6 live views and at most 8 views counting inactive ones, so
        // rows are reused, not made one per item.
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
        // Dragging down at the start pulls the first row below its rest height. It then returns to
        // 0.2 with the same data.
        Assert.True(Rows(view)[0] < 0.15f, "dragged to " + Rows(view)[0]);
        Engine.Run(1.5f);
        Assert.Same(first, DataOf(view, 0.2f));
    }

    [Fact]
    public void ScrollViewWithTooFewRowsStaysOrSnapsTheFirstIn()
    {
        World();
        // Two rows are 0.4 high and fit in the 0.6 view. With the flag on the list ignores drags;
        // with it off it snaps the first row back to 0.2.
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
        // Inserting at 9, past the four items and with data already present, is refused.
        Assert.False(view.AddItemData(added, 9));

        Assert.True(view.RemoveItemData(added));
        Engine.Step(Engine.FrameTime);
        Assert.NotSame(added, DataOf(view, 0.2f));
        view.RemoveAllItemData();
        Assert.Equal(0, view.ItemViewCount);
        // An emptied list has no views, and dragging it still must not throw.
        Assert.DoesNotContain("Exception", TestWorld.Log(() => TestWorld.Drag(new Vector3(0, -0.2f, 0), new Vector3(0, 0.1f, 0), 3)));

        // A looping list that has wrapped past its start shows the last items, then the first.
        World();
        view = Scroll(12, true, true);
        TestWorld.Drag(new Vector3(0, 0.1f, 0), new Vector3(0, -0.3f, 0), 3);
        added = new ScrollViewItemData(DataOf(view, Rows(view)[0]));
        Assert.True(view.AddItemData(added, 1));
        Engine.Step(Engine.FrameTime);
        Assert.Contains(view.GetComponentsInChildren<ScrollViewItemBase>(), r => r.Data == added);
    }

    static SelectionGrid Grid(params string[] names)
    {
        SelectionGrid grid = null;
        Engine.Build(() =>
        {
            tk2dSlicedSprite background = Add<tk2dSlicedSprite>("Grid", null);
            background.Collection = Atlas;
            // The grid is anchored at its upper left with zero height; the grid sets the height to
            // fit its rows.
            background.anchor = tk2dBaseSprite.Anchor.UpperLeft;
            background.dimensions = new Vector2(400, 0);
            LocalizedTextMeshProButton prototype = TmpButton("Choice", background.transform, "");
            prototype.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(100, 60);
            grid = background.gameObject.AddComponent<SelectionGrid>();
            Set(grid, "_defaultSelectionGridItem", prototype.gameObject.AddComponent<SelectionGridItem>());
            Set(grid, "_saveKey", "grid");
            grid._names.AddRange(names);
        });
        Engine.Step(Engine.FrameTime);
        return grid;
    }

    static SelectionGridItem[] Choices(SelectionGrid grid)
    {
        return grid.GetComponentsInChildren<SelectionGridItem>();
    }

    [Fact]
    public void SelectionGridLaysOutItsButtonsAndKeepsTheSelection()
    {
        World();
        SelectionGrid grid = Grid("a", "b", "c");
        SelectionGridItem[] choices = Choices(grid);
        // The asserts give pixel values, with positions scaled by 2 / 1024. In a width of 400, two
        // buttons of 192.5 leave three gaps of 5. So centres lie at x 5 + 96.25 = 101.25 and
        // 298.75, and at y -(5 + 30) = -35 and -(5 + 60 + 5 + 30) = -100. Two rows of 60 plus
        // three gaps give a height of 135.
        Assert.Equal(135f, grid.GetComponent<tk2dSlicedSprite>().dimensions.y);
        Assert.All(choices, c => Assert.Equal(192.5f, c.GetComponent<tk2dSlicedSprite>().dimensions.x));
        Assert.Equal(101.25f * 2 / 1024, choices[0].transform.localPosition.x, 4);
        Assert.Equal(-35f * 2 / 1024, choices[0].transform.localPosition.y, 4);
        Assert.Equal(298.75f * 2 / 1024, choices[1].transform.localPosition.x, 4);
        Assert.Equal(-100f * 2 / 1024, choices[2].transform.localPosition.y, 4);
        Assert.Equal("Cherry", choices[2].GetComponentInChildren<TextMeshPro>().text);

        // -2 is not a valid index, so any call overwrites it.
        int changed = -2;
        grid.OnSelectedItemChange += i => changed = i;
        choices[1].GetComponent<tk2dUIItem>().SimulateClick();
        Assert.Equal(1, grid.SelectedItemId);
        Assert.Equal(1, changed);
        // The selected choice hides its own renderer; the others keep theirs.
        Assert.False(choices[1].renderer.enabled);
        Assert.True(choices[0].renderer.enabled);

        World(true);
        SelectionGrid again = Grid("a", "b", "c");
        // The choice was saved under "grid", so a restart brings back selection 1.
        Assert.Equal(1, again.SelectedItemId);
        Assert.True(Choices(again)[1].Selected);
    }

    [Fact]
    public void SelectionGridItemsCanBeAddedAndRemoved()
    {
        World();
        SelectionGrid grid = Grid("a", "b", "c");
        // A duplicate name is accepted, giving four choices in two rows, so the height stays 135.
        grid.AddItem("a");
        Assert.Equal(4, Choices(grid).Length);
        Assert.Equal(135f, grid.GetComponent<tk2dSlicedSprite>().dimensions.y);
        Assert.True(grid.RemoveItem("b"));
        Assert.True(grid.RemoveItem(0));
        // Index 5 is past the remaining two choices, so this remove fails.
        Assert.False(grid.RemoveItem(5));
        Engine.Step(Engine.FrameTime);
        Assert.Equal(new[] { "c", "a" }, grid._names);
        // One row: 5 + 60 + 5 = 70.
        Assert.Equal(70f, grid.GetComponent<tk2dSlicedSprite>().dimensions.y);
        Assert.Equal(298.75f * 2 / 1024, Choices(grid)[1].transform.localPosition.x, 4);

        grid.RemakeButtonList();
        Engine.Step(Engine.FrameTime);
        Assert.Equal(new[] { "Cherry", "Apple" }, Choices(grid).Select(c => c.GetComponentInChildren<TextMeshPro>().text));
    }

    static SwitchControl Switch()
    {
        SwitchControl control = null;
        Engine.Build(() =>
        {
            GameObject go = Obj("Switch", null);
            go.AddComponent<BoxCollider>();
            go.AddComponent<tk2dUIItem>();
            control = go.AddComponent<SwitchControl>();
            control.Background = Sprite("Background", go.transform, "blank");
            // The knob starts at x -0.1, and switching on moves it to 0.1.
            control.Switch = Sprite("Knob", go.transform, "blank", -0.1f);
            control.TxtOn = Tmp("On", go.transform, "msgYes").GetComponent<LocalizedTextMeshPro>();
            control.TxtOff = Tmp("Off", go.transform, "msgNo").GetComponent<LocalizedTextMeshPro>();
            Set(control, "_saveKey", "switch");
        });
        Engine.Run(0.5f);
        return control;
    }

    [Fact]
    public void SwitchSlidesFadesIgnoresClicksMidFadeAndKeepsItsState()
    {
        World();
        SwitchControl control = Switch();
        Assert.False(control.IsOn);
        Assert.Equal(Color.red, control.Background.color);
        int on = 0;
        control.OnSwitchEnabled += () => on++;

        control.GetComponent<tk2dUIItem>().SimulateClick();
        // The second click and the one 0.1 s later both fall inside the fade and are ignored. So
        // the switch ends on, with one event. The fade is over by 0.4 s.
        control.GetComponent<tk2dUIItem>().SimulateClick();
        Engine.Run(0.1f);
        control.GetComponent<tk2dUIItem>().SimulateClick();
        Assert.True(control.IsOn);
        Assert.Equal(1, on);
        Assert.NotEqual(Color.red, control.Background.color);
        Engine.Run(0.3f);
        Assert.Equal(Color.green, control.Background.color);
        Assert.Equal(0.1f, control.Switch.transform.localPosition.x, 3);
        // The on state is saved under "switch" as 1 and read back after the restart.
        Assert.Equal(1, PlayerPrefs.GetInt("switch"));

        World(true);
        Assert.True(Switch().IsOn);
    }

    [Fact]
    public void SwitchLetsGoOfItsItemWhenDestroyed()
    {
        World();
        SwitchControl control = Switch();
        string log = TestWorld.Log(() =>
        {
            Object.Destroy(control.gameObject);
            Engine.Step(Engine.FrameTime);
        });
        // Unity's overloaded == makes a destroyed component compare equal to null.
        Assert.True(control == null);
        Assert.DoesNotContain("Exception", log);
    }

    static SlicedInputField Field(string saveKey, bool password = false)
    {
        SlicedInputField field = null;
        Engine.Build(() =>
        {
            tk2dSlicedSprite box = Add<tk2dSlicedSprite>("Field", null, 0, -0.7f);
            box.Collection = Atlas;
            box.dimensions = new Vector2(300, 60);
            box.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.12f, 0.1f);
            box.gameObject.AddComponent<tk2dUIItem>();
            field = box.gameObject.AddComponent<SlicedInputField>();
            Set(field, "_textMesh", Tmp("Text", box.transform, "").GetComponent<TextMeshPro>());
            // This leaves the text child as plain TextMeshPro, with no language key driving it.
            Object.DestroyImmediate(field.transform.Find("Text").GetComponent<LocalizedTextMeshPro>());
            field.Placeholder = Tmp("Placeholder", box.transform, "msgYes").GetComponent<LocalizedTextMeshPro>();
            field.DefaultSprite = Sprite("Default", box.transform, "blank");
            field.ActiveSprite = Sprite("Active", box.transform, "blank");
            field.DisabledSprite = Sprite("Disabled", box.transform, "blank");
            Set(field, "_maxChars", 8);
            Set(field, "_maxVisibleChars", 5);
            Set(field, "_saveKey", saveKey);
            field.IsPasswordField = password;
        });
        Engine.Step(Engine.FrameTime);
        return field;
    }

    [Fact]
    public void TextFieldOpensTheKeyboardShowsTheTypedTextAndMovesTheCamera()
    {
        World();
        SlicedInputField field = Field("name");
        TextMeshPro text = field.transform.Find("Text").GetComponent<TextMeshPro>();
        Assert.True(field.Placeholder.gameObject.activeSelf);
        int opened = 0, closed = 0;
        field.OnKeyboardOpened += () => opened++;
        field.OnKeyboardClosed += () => closed++;

        field.GetComponent<tk2dUIItem>().SimulateClick();
        Assert.Equal(1, opened);
        Assert.True(field.ActiveSprite.gameObject.activeSelf);
        TouchScreenKeyboard.Current.text = "abcdefghijk";
        HashSet<string> shown = new HashSet<string>();
        for (int i = 0; i < 40; i++)
        {
            Engine.Step(Engine.FrameTime);
            shown.Add(text.text);
        }
        Assert.Equal("abcdefgh", field.Text);
        // Eleven typed characters are cut to _maxChars (8). The display shows only the last 5
        // (_maxVisibleChars), with and without the "|" caret across frames.
        Assert.Equal(new[] { "defgh", "defgh|" }, shown.OrderBy(t => t));
        Assert.False(field.Placeholder.gameObject.activeSelf);
        Vector4 rect = field.gameObject.GetDataRect(true, false, false);
        // While the keyboard is open, the camera is raised to the field's w edge plus 0.2. When
        // the keyboard closes, it returns to its earlier height.
        Assert.Equal(rect.w + 0.2f, Camera.main.transform.position.y, 3);

        TouchScreenKeyboard.Current.done = true;
        Engine.Run(0.4f);
        Assert.Equal(1, closed);
        Assert.Equal("defgh", text.text);
        Assert.Equal(0f, Camera.main.transform.position.y, 3);
        Assert.Equal("abcdefgh", PlayerPrefs.GetString("name"));

        // A camera at another height is sent back there.
        Camera.main.transform.position = new Vector3(0, 0.5f, Camera.main.transform.position.z);
        field.GetComponent<tk2dUIItem>().SimulateClick();
        Engine.Run(0.4f);
        TouchScreenKeyboard.Current.done = true;
        Engine.Run(0.4f);
        Assert.Equal(0.5f, Camera.main.transform.position.y, 3);

        World(true);
        Assert.Equal("abcdefgh", Field("name").Text);
    }

    [Fact]
    public void PasswordFieldShowsStarsAndADisabledFieldIgnoresTaps()
    {
        World();
        SlicedInputField field = Field("", true);
        field.Text = "secret";
        // "secret" has six characters, but only five stars fit _maxVisibleChars.
        Assert.Equal("*****", field.transform.Find("Text").GetComponent<TextMeshPro>().text);

        field.Enabled = false;
        Assert.True(field.DisabledSprite.gameObject.activeSelf);
        field.GetComponent<tk2dUIItem>().SimulateClick();
        // A disabled field opens no keyboard.
        Assert.Null(TouchScreenKeyboard.Current);

        // A field added at runtime has no sprites yet.
        Assert.DoesNotContain("Exception", TestWorld.Log(() => Obj("Plain", null).AddComponent<SlicedInputField>()));
    }

    [Fact]
    public void PagingIndicatorCentresItsDotsAndTintsTheCurrentPage()
    {
        World();
        PagingIndicator paging = null;
        Engine.Build(() =>
        {
            paging = Add<PagingIndicator>("Paging", null);
            paging._indicatorPrefab = Sprite("Dot", null, "blank");
            paging._indicatorPrefab.gameObject.SetActive(false);
        });
        paging.Spacing = 0.05f;
        paging.NumPages = 3;
        paging.CurrentPage = 2;
        Transform[] dots = Enumerable.Range(0, paging.transform.childCount).Select(paging.transform.GetChild).ToArray();
        // The dots are centred on 0. CurrentPage 2 lights the dot at index 1 in white and leaves
        // the others at half alpha.
        Assert.Equal(new[] { -0.25f, 0f, 0.25f }, dots.Select(d => (float)Math.Round(d.localPosition.x, 3)));
        Assert.Equal(Color.white, dots[1].GetComponent<tk2dSprite>().color);
        Assert.Equal(0.5f, dots[0].GetComponent<tk2dSprite>().color.a);

        paging.NumPages = 2;
        Engine.Step(Engine.FrameTime);
        Assert.Equal(2, paging.transform.childCount);
        // After one frame, two pages leave two dots at ±0.125.
        Assert.Equal(-0.125f, paging.transform.GetChild(0).localPosition.x, 3);
    }

    [Fact]
    public void TextMeshProBoundsFitTheTextAndLinkedLabelsShareTheSmallestSize()
    {
        World();
        TMProBounds alone = null, linked = null;
        TMProBoundsControl control = null;
        Engine.Build(() =>
        {
            alone = Set(Tmp("Alone", null, "c").gameObject.AddComponent<TMProBounds>(), "desiredBounds", new Bounds(Vector3.zero, new Vector3(0.3f, 1f, 0)));
            control = Set(Tmp("Title", null, "a").gameObject.AddComponent<TMProBoundsControl>(), "desiredBounds", new Bounds(Vector3.zero, new Vector3(1f, 0.1f, 0)));
            linked = Set(Tmp("Subtitle", null, "b").gameObject.AddComponent<TMProBounds>(), "desiredBounds", new Bounds(Vector3.zero, new Vector3(0.3f, 1f, 0)));
            control.LinkedTextMeshes.Add(linked);
        });
        Engine.Step(Engine.FrameTime);

        Assert.Equal(0.3f, alone.textMesh.bounds.size.x, 4);
        // The linked label takes the control's font size while still fitting its own 0.3 width.
        Assert.Equal(control.textMesh.fontSize, linked.textMesh.fontSize, 4);
        Assert.Equal(0.3f, linked.textMesh.bounds.size.x, 4);
        Assert.True(control.textMesh.bounds.size.y < 0.1f);
        Assert.True(linked.Controlled);

        control.textMesh.fontSize = 0.05f;
        control.RescaleTextToBounds();
        // Starting from 0.05, the rescale ends at 1 for both the control and its linked label.
        Assert.Equal(1f, control.textMesh.fontSize);
        Assert.Equal(1f, linked.textMesh.fontSize);
        alone.textMesh.text = "";
        alone.textMesh.fontSize = 7f;
        alone.RescaleTextToBounds();
        // Empty text or zero bounds leave the font size as it was.
        Assert.Equal(7f, alone.textMesh.fontSize);
        alone.DesiredBounds = new Bounds();
        Assert.Equal(7f, alone.textMesh.fontSize);
        control.textMesh.text = "";
        control.DesiredBounds = new Bounds();
        Assert.Equal(1f, linked.textMesh.fontSize);
    }

    [Fact]
    public void Tk2dTextBoundsFitTheTextAndLinkedLabelsShareTheSmallestScale()
    {
        World();
        Tk2dTextBounds alone = null, linked = null;
        Tk2dTextBoundsControl control = null;
        Engine.Build(() =>
        {
            alone = Set(Label("Alone", null, "c").gameObject.AddComponent<Tk2dTextBounds>(), "desiredBounds", new Bounds(Vector3.zero, new Vector3(0.1f, 1f, 0)));
            control = Set(Label("Title", null, "a").gameObject.AddComponent<Tk2dTextBoundsControl>(), "desiredBounds", new Bounds(Vector3.zero, new Vector3(2f, 0.5f, 0)));
            linked = Set(Label("Subtitle", null, "b").gameObject.AddComponent<Tk2dTextBounds>(), "desiredBounds", new Bounds(Vector3.zero, new Vector3(0.1f, 1f, 0)));
            control.LinkedTextMeshes.Add(linked);
        });
        Engine.Step(Engine.FrameTime);

        Assert.Equal(0.1f, alone.renderer.bounds.size.x, 4);
        Assert.Equal(linked.textMesh.scale, control.textMesh.scale);
        Assert.Equal(0.1f, linked.renderer.bounds.size.x, 4);

        control.textMesh.scale = Vector3.one * 1000;
        control.RescaleTextToBounds();
        // A huge or zero scale on a control or label is rescaled back to one.
        Assert.Equal(Vector3.one, linked.textMesh.scale);
        alone.textMesh.scale = Vector3.zero;
        alone.RescaleTextToBounds();
        Assert.Equal(Vector3.one, alone.textMesh.scale);
    }

    [Fact]
    public void MarginsSlicedSpriteControlAndFullScreenBorderLayOut()
    {
        World();
        GameObjectMargins margins = null;
        SlicedSpriteControl control = null;
        tk2dSlicedSprite parent = null, target = null;
        FullScreenBorder border = null;
        Engine.Build(() =>
        {
            parent = Add<tk2dSlicedSprite>("Panel", null);
            parent.Collection = Atlas;
            parent.dimensions = new Vector2(200, 100);
            target = Add<tk2dSlicedSprite>("Target", null, 0.5f, 0.5f);
            target.Collection = Atlas;
            target.dimensions = new Vector2(100, 100);
            tk2dSlicedSprite inner = Add<tk2dSlicedSprite>("Inner", parent.transform);
            inner.Collection = Atlas;
            control = inner.gameObject.AddComponent<SlicedSpriteControl>();
            margins = inner.GetComponent<GameObjectMargins>();
            margins.MarginLeft = 10.7f;
            margins.MarginRight = 10;
            margins.MarginTop = 4;
            margins.MarginBottom = 6;
            control._parentSlicedSprite = parent;
            control._autoWidth = control._autoHeight = true;
            control._anchorTo = target.gameObject;
            control._anchorPoint = TextAnchor.UpperLeft;
            control._anchorUseMargins = false;
            Add<tk2dCameraAnchor>("UpperRight", Camera.main.transform).AnchorPoint = tk2dBaseSprite.Anchor.UpperRight;
            border = Add<tk2dSlicedSprite>("Border", null).gameObject.AddComponent<FullScreenBorder>();
        });
        Engine.Step(Engine.FrameTime);

        // A margin of 10.7 is stored as 10, not rounded up to 11. MarginLeft reads it back scaled
        // by 2 / 1024.
        Assert.Equal(10f * 2 / 1024, margins.MarginLeft, 5);
        Assert.Equal(20f, margins.RawMarginWidth);
        Assert.Equal(new Vector4(10, 4, 10, 6), margins.RawMargins);
        // The parent is 200 by 100. Less 10 + 10 across and 4 + 6 down, that leaves 180 by 90.
        Assert.Equal(new Vector2(180, 90), control.GetComponent<tk2dSlicedSprite>().dimensions);
        Vector4 rect = target.gameObject.GetDataRect(true, false, true);
        // With the upper left anchor, the control sits at the target's x and y edges, moved in by
        // the left and top margins. With lower right, it uses z and w with the right and bottom
        // margins.
        Assert.Equal(rect.x + margins.MarginLeft, control.transform.position.x, 4);
        Assert.Equal(rect.y - margins.MarginTop, control.transform.position.y, 4);
        control._anchorPoint = TextAnchor.LowerRight;
        Engine.Step(Engine.FrameTime);
        Assert.Equal(rect.z - margins.MarginRight, control.transform.position.x, 4);
        Assert.Equal(rect.w + margins.MarginBottom, control.transform.position.y, 4);
        Assert.Equal(new Vector2(768, 1024), border.GetComponent<tk2dSlicedSprite>().dimensions);
    }

    [Fact]
    public void AccordionRowShowsItsDataAndIndentsLeaves()
    {
        World();
        LabelAccordionMenuItemRenderer row = Obj("Row", null).AddComponent<LabelAccordionMenuItemRenderer>();
        Engine.Step(Engine.FrameTime);
        tk2dTextMesh label = row.GetComponent<tk2dTextMesh>();
        // A row with no data shows "NULL". A leaf row is indented by five spaces, while a parent
        // row is not.
        Assert.Equal("NULL", label.text);
        row.ItemData = new AccordionMenuItemData("Settings", true);
        Assert.Equal("Settings", label.text);
        row.ItemData = new AccordionMenuItemData("A rather long leaf entry", false);
        Assert.Equal("     A rather long leaf entry", label.text);
        Assert.Equal(label.text, label.ShownText);
    }
}
