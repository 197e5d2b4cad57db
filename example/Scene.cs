// The host's part: builds in code the plainest scene the scripts need, in place of Unity's scene
// and prefab files. Each button calls what the scene's persistent listeners would.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the whole scene in code under one Canvas, hands every part the scripts use to
/// AppManager's fields, and wires each button straight to an app method.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Heights in sizeDelta units: each list row, including the add button and export group, is
    /// RowHeight tall, and the viewport is ViewportHeight.
    /// </summary>
    public const float RowHeight = 200, ViewportHeight = 1500;

    public static AppManager Build()
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        // AppManager sits on the canvas itself, so app.transform is the root the host walks for
        // Find and Screen.
        AppManager app = canvas.AddComponent<AppManager>();
        Transform root = canvas.transform;
        // Plain named sprites: the screen prints their names, so an icon swap shows up in the
        // output.
        app.iconPlay = new Sprite { name = "iconPlay" };
        app.iconPause = new Sprite { name = "iconPause" };
        app.iconChecked = new Sprite { name = "iconChecked" };
        app.iconUnchecked = new Sprite { name = "iconUnchecked" };

        // 首頁
        app.homePanel = Make("homePanel", root);
        Transform home = app.homePanel.transform;
        app.textedit = Label("textedit", home);
        Click("Manage", home, app.OnClick_ToggleEditMode);
        Click("ExportAll", home, app.ExportDataToClipboard);
        Click("Quit", home, app.QuitApp);
        // ScrollView holds Viewport, which holds listContent; the content starts with height 0.
        GameObject scroll = Make("ScrollView", home);
        GameObject viewport = Make("Viewport", scroll.transform, ViewportHeight);
        GameObject content = Make("listContent", viewport.transform, 0);
        content.AddComponent<VerticalLayoutGroup>().spacing = 20;
        // The scroll rect lives on the same object as AutoDisableScroll, and both point at this
        // list's content and viewport.
        AutoDisableScroll auto = scroll.AddComponent<AutoDisableScroll>();
        auto.scrollRect = scroll.AddComponent<ScrollRect>();
        auto.content = (RectTransform)content.transform;
        auto.viewport = (RectTransform)viewport.transform;
        app.listContent = content.transform;
        // AddButton serves as both addButton and bottomButton; it and ExportGroup are the list's
        // first children.
        app.addButton = app.bottomButton = Click("AddButton", content.transform, app.OnClick_OpenCreate, RowHeight).gameObject;
        app.exportButtonGroup = Make("ExportGroup", content.transform, RowHeight);
        // Both group buttons are children of the group, so hiding the group hides them from Find
        // and the screen.
        Click("Export", app.exportButtonGroup.transform, app.OnClick_BatchExport);
        Click("Cancel", app.exportButtonGroup.transform, app.OnClick_CancelSelection);

        // 建立/編輯試卷: panel1 鍵盤輸入, panel2 JSON 匯入
        app.creationPanel = Make("creationPanel", root);
        Transform create = app.creationPanel.transform;
        app.textchange = Label("textchange", create, "新增試卷");
        app.panel1 = Make("panel1", create);
        app.panel2 = Make("panel2", create);
        // Only the keyboard panel shows at first.
        app.panel2.SetActive(false);
        // The app's handler runs first and ShowPanel after it, so the scene decides which panel
        // ends up visible.
        app.keyboardModeButton = Click("keyboardModeButton", create, () => { app.jsonfalse(); ShowPanel(app, true); }).gameObject;
        app.jsonModeButton = Click("jsonModeButton", create, () => { app.jsontrue(); ShowPanel(app, false); }).gameObject;
        Transform keyboard = app.panel1.transform;
        app.nameInput = Make("nameInput", keyboard).AddComponent<InputField>();
        app.nameHintText = Label("nameHintText", keyboard);
        app.answerInput = Make("answerInput", keyboard).AddComponent<InputField>();
        app.answerHintText = Label("answerHintText", keyboard);
        // Each pass of foreach has its own key variable, so each letter button sends its own
        // letter, A to E.
        foreach (string key in new[] { "A", "B", "C", "D", "E" })
            Click(key, keyboard, () => app.OnClick_KeyboardInput(key));
        Click("Backspace", keyboard, app.OnClick_KeyboardBackspace);
        Click("Clear", keyboard, app.OnClick_KeyboardClear);
        app.importInputField = Make("importInputField", app.panel2.transform).AddComponent<InputField>();
        // Confirm and Cancel sit on the panel itself, outside panel1 and panel2, so both modes
        // share them.
        Click("Confirm", create, app.OnClick_FinalImport);
        Click("Cancel", create, app.OnClick_Cancel);

        // 核對
        app.checkingPanel = Make("checkingPanel", root);
        Transform check = app.checkingPanel.transform;
        app.questionIndexText = Label("questionIndexText", check);
        app.answerDisplay = Label("answerDisplay", check);
        app.prevButton = Click("Prev", check, app.OnClick_PrevQuestion);
        app.nextButton = Click("Next", check, app.OnClick_NextQuestion);
        app.simpleTimerText = Label("simpleTimerText", check);
        // The app keeps only the Image of stopButton; the click still goes to OnClick_ToggleTimer.
        app.stopButtonImage = Click("stopButton", check, app.OnClick_ToggleTimer).GetComponent<Image>();
        Click("Reset", check, app.OnClick_ResetTimer);
        Button finish = Click("finishButton", check, app.ToggleFinishedStatus);
        app.finishButtonImage = finish.GetComponent<Image>();
        // The label is a child of the finish button, so the screen prints it one level under it.
        app.finishButtonText = Label("finishButtonText", finish.transform);
        Click("Jump", check, app.OpenJumpWindow);
        Click("Back", check, app.OnClick_BackFromChecking);

        // 彈出視窗
        app.jumpPopup = Popup("jumpPopup", root, "textoutput", out app.textoutput,
            ("ConfirmJump", app.ConfirmJump), ("CloseJumpWindow", app.CloseJumpWindow));
        // Added after the popup's buttons, so jumpInput is its last child.
        app.jumpInput = Make("jumpInput", app.jumpPopup.transform).AddComponent<InputField>();
        app.deletePopup = Popup("deletePopup", root, "deleteMessageText", out app.deleteMessageText,
            ("ConfirmDelete", app.ConfirmDelete), ("CloseDeletePopup", app.CloseDeletePopup));
        app.resumePopup = Popup("resumePopup", root, "resumeMessageText", out app.resumeMessageText,
            ("ConfirmResume", app.ConfirmResume), ("CancelResume", app.CancelResume));
        app.markConfirmPanel = Popup("markConfirmPanel", root, "markConfirmText", out app.markConfirmText,
            ("ConfirmMarkToggle", app.ConfirmMarkToggle), ("CloseMarkPopup", app.CloseMarkPopup));
        // The tip popup has a single button.
        app.tipPanel = Popup("tipPanel", root, "tipText", out app.tipText, ("CloseTip", app.OnClick_CloseTip));

        // 試卷列 Prefab: 放在未啟用的物件下，不在場景裡跑
        var prefabs = new GameObject("Prefabs");
        // Prefabs is an inactive root outside the canvas, so the row's behaviours are never live
        // here and the screen never lists them; the row's own active flag is true, and Instantiate
        // copies that flag to each clone.
        prefabs.SetActive(false);
        GameObject row = Make("ExamRow", prefabs.transform, RowHeight);
        ExamButton exam = row.AddComponent<ExamButton>();
        // The drag controller points at the row's own RectTransform; Instantiate repoints such
        // inner references at the clone's.
        row.AddComponent<DragController>().currentTransform = (RectTransform)row.transform;
        exam.titleText = Label("titleText", row.transform);
        exam.progressText = Label("progressText", row.transform);
        // Built with no listener, since Click skips AddListener for null.
        exam.mainButton = Click("mainButton", row.transform, null);
        exam.deleteButton = Click("deleteButton", row.transform, null);
        exam.exportButton = Click("exportButton", row.transform, null);
        exam.markButton = Click("markButton", row.transform, null);
        exam.markImage = Make("markImage", exam.markButton.transform).AddComponent<Image>();
        Image greenBlock = Make("greenBlock", row.transform).AddComponent<Image>();
        // The green colour makes the screen show it as [image none #00FF00FF].
        greenBlock.color = Color.green;
        exam.greenBlock = greenBlock.gameObject;
        app.examButtonPrefab = row;
        return app;
    }

    static void ShowPanel(AppManager app, bool keyboard)
    {
        app.panel1.SetActive(keyboard);
        app.panel2.SetActive(!keyboard);
    }

    /// <summary>
    /// Every object is 1080 wide and, by default, 100 high; the cast holds because each GameObject
    /// is made with a RectTransform.
    /// </summary>
    static GameObject Make(string name, Transform parent, float height = 100)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        ((RectTransform)go.transform).sizeDelta = new Vector2(1080, height);
        return go;
    }

    // A popup starts closed: its message, then its buttons.
    static GameObject Popup(string name, Transform parent, string messageName, out Text message, params (string name, UnityAction onClick)[] buttons)
    {
        GameObject popup = Make(name, parent);
        popup.SetActive(false);
        message = Label(messageName, popup.transform);
        foreach (var button in buttons) Click(button.name, popup.transform, button.onClick);
        return popup;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        label.fontSize = 40;
        return label;
    }

    static Button Click(string name, Transform parent, UnityAction onClick, float height = 100)
    {
        GameObject go = Make(name, parent, height);
        // The Image goes on before the Button, so a button's object always has one for the app to
        // read, as with stopButton and finishButton.
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }
}
