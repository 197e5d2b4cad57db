/*
 * Runs an answer-key checker in one scene. Each exam is a name plus a string of answer letters,
 * and all exams are saved as JSON in PlayerPrefs under one key. LoadData rebuilds the list of
 * buttons from that save, and SaveData writes the exams back in the order their buttons sit in
 * listContent, so the on-screen order is the saved order. Tapping an exam opens the checking
 * panel, sometimes after a resume prompt, where the user steps through the answers one at a time
 * while a timer runs. The static drag flag on DragController switches the list between normal mode
 * and edit mode, and exams can be copied to or pasted from the clipboard as a bare JSON array.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AppManager : MonoBehaviour
{
    [Header("UI 面板")]
    public GameObject homePanel;      // 首頁
    public GameObject creationPanel;  // 建立卡片介面 (對應 CreatePanel.png)
    public GameObject checkingPanel;  // 核對卡片介面 (對應 CheckingPanel.png)

    [Header("輸入元件 (Creation Panel)")]
    public InputField nameInput;   // 卡片名稱輸入框
    public InputField answerInput; // 答案輸入框

    [Header("核對元件 (Checking Panel)")]
    public Text answerDisplay;      // 顯示 A/B/C/D
    public Text questionIndexText;  // 顯示「1/5」
    public Button nextButton;       // 下一題按鈕
    public Button prevButton;       // 上一題按鈕

    [Header("列表生成設定")]
    public Transform listContent;     // 那個 Scroll View > Viewport > Content
    public GameObject examButtonPrefab; // 剛剛做的粉色按鈕 Prefab

    // 暫存目前的卡片資料
    private ExamData currentExam;      // 目前正在做的考卷
    /// <summary>
    /// Zero-based index into currentExam.answerKey for the question on screen. The navigation and
    /// jump methods keep it between 0 and answerKey.Length - 1, and OnClick_BackFromChecking writes
    /// it back to lastQuestionIndex.
    /// </summary>
    private int currentQuestionIndex;  // 目前做到第幾題

    private ExamData currentEditingData; // 暫存目前編輯的那份資料 (方便我們改完再覆蓋掉)
    private Text currentEditingText;     // 暫存目前要更新的 UI 文字 (這樣才知道要改哪個按鈕上的字)

    [Header("跳轉題目設定")]
    public GameObject jumpPopup;  // 剛剛做的 JumpPanel
    public InputField jumpInput;  // JumpPanel 裡的輸入框
    /// <summary>
    /// Error line inside the jump popup: ConfirmJump writes its range and format messages here, and
    /// CloseJumpWindow clears it.
    /// </summary>
    public Text textoutput;

    [Header("刪除確認視窗")]
    public GameObject deletePopup;    // 把 DeletePopup 拉進來
    public Text deleteMessageText;    // 把 DeleteMessageText 拉進來

    /// <summary>
    /// Set together with pendingButtonObj by AskToDelete and read by ConfirmDelete.
    /// CloseDeletePopup resets both, so a second confirm after closing finds nothing to delete.
    /// </summary>
    private ExamData pendingExamData; // 暫存：準備要刪除哪一份資料?
    private GameObject pendingButtonObj; // 暫存：準備要刪除哪一個按鈕物件?

    [Header("續看功能視窗")]
    public GameObject resumePopup;    // 把剛剛做的 ResumePopup 拉進來
    public Text resumeMessageText;    // 把 ResumeMessageText 拉進來

    /// <summary>
    /// Null means the creation panel is adding a new exam. Non-null means OnClick_ConfirmSave
    /// overwrites this instance in place. OnClick_OpenCreate clears it, and OpenEditExamWindow sets
    /// it.
    /// </summary>
    private ExamData currentEditingExam; // 記住正在編輯哪一份試卷

    [Header("錯誤提示文字")]
    public Text nameHintText;   // 拉 TitleHelperText
    public Text answerHintText; // 拉 AnswerHelperText

    [Header("簡易計時器")]
    public Text simpleTimerText;
    /// <summary>
    /// Seconds counted by the checking timer. Update adds frame time while it runs, and
    /// OnApplicationPause adds the wall-clock time spent in the background.
    /// </summary>
    private float timeElapsed;
    private bool isTimerRunning;
    /// <summary>
    /// Wall-clock moment the app went to the background while the timer was running;
    /// OnApplicationPause subtracts it on return.
    /// </summary>
    private System.DateTime timeAtPause; // 用來記錄切出遊戲前的時間

    public Text textchange;
    public Transform contentPanel; // 放按鈕的地方
    public Text textedit;

    [Header("計時器按鈕")]


    [Header("計時器按鈕 (圖片版)")]
    public Image stopButtonImage; // 拖入剛剛做的 StopButton
    public Sprite iconPlay;       // 拖入綠色箭頭圖
    public Sprite iconPause;      // 拖入暫停圖


    [Header("確認打勾視窗 (Marking Popup)")]
    public GameObject markConfirmPanel;     // 拖入 Panel_MarkConfirm
    public Text markConfirmText;            // 拖入 Text_MarkMessage
    [Header("打勾按鈕圖片")]
    public Sprite iconChecked;    // 綠色勾勾圖
    public Sprite iconUnchecked;  // 灰色圓圈圖

    private ExamData pendingMarkData;       // 暫存：準備標記哪一份資料?

    /// <summary>
    /// Re-entrancy guard for OnAnswerValueChanged. Assigning answerInput.text inside that handler
    /// raises onValueChanged again, and this flag makes the nested call return at once instead of
    /// formatting a second time.
    /// </summary>
    private bool isUpdating = false; // 防止遞迴呼叫（演算法會改動文字）


    /// <summary>
    /// Drag flag value that Update last acted on. Comparing against it restyles the list buttons
    /// only on the frame the flag changes, not on every frame.
    /// </summary>
    private bool lastEditModeState = false; // 記錄上一幀的狀態

    [Header("匯入功能")]
    public InputField importInputField; // 👈 把你輸入 JSON 的那個框框拉這裡

    [Header("Finish Button UI")]
    public Image finishButtonImage; // 用來改背景色
    public Text finishButtonText;   // 用來改文字顏色

    /// <summary>
    /// CreateButtonForExam moves this object to the end of its parent after each new exam button,
    /// so it stays below them.
    /// </summary>
    public GameObject bottomButton; // 永遠排在列表最後的按鈕

    /// <summary>
    /// Chooses what OnClick_FinalImport checks and saves: true uses importInputField as JSON, false
    /// uses the name and answer fields. jsontrue and jsonfalse set it, and OnClick_Cancel resets it
    /// to false.
    /// </summary>
    private bool json; // 目前是否為 JSON 匯入模式

    [Header("輸入模式切換按鈕")]
    public GameObject keyboardModeButton;
    public GameObject jsonModeButton;

    public GameObject panel1; // 首頁/主要面板
    public GameObject panel2; // 操作面板

    /// <summary>
    /// Start runs in this order. The export selection is emptied before UpdateActionButtons, so the
    /// add and export controls match the current drag flag. ShowHome then hides the other panels,
    /// and LoadData builds the list from PlayerPrefs. The answer listener is attached last, after
    /// listeners added from code are removed, so OnAnswerValueChanged is not registered twice.
    /// </summary>
    void Start()
    {
        // 1. 設定比例 (臨時開啟)
        Screen.SetResolution(1080, 1920, false);
        Debug.Log("電腦版模式：已設定視窗大小");


        // 1. 程式剛啟動時，先把「待匯出清單」清空
        // 2. 讀取資料並生成按鈕
        selectedExamsForExport.Clear(); // 安全起見，先把存取清掉
        UpdateActionButtons();          // 更新按鈕狀態
        ShowHome();
        LoadData();

        // --- 🔥🔥🔥 重新綁定答案輸入框的監聽器 ---
        // 先取消舊的（避免重複偵聽）
        answerInput.onValueChanged.RemoveAllListeners();
        // 再加入新的
        answerInput.onValueChanged.AddListener(OnAnswerValueChanged);
        Debug.Log("監聽器已啟動！");
        // ---------------------------------------
    }

    /// <summary>
    /// Polled every frame because the drag flag is a static field on DragController and can change
    /// without telling this class. Each frame does these steps in order: the header text, a
    /// one-time restyle of the list buttons when the flag flips, the timer text, and then the
    /// Enter-key shortcuts.
    /// </summary>
    void Update()
    {
        if(DragController.isDragEnabled)
        {
            textedit.text = "管理"; 
        }else
        {
            textedit.text = "MCcheck卷王"; 
        }
        

        // 🔥🔥🔥 核心魔法：如果狀態有變 (按了編輯鈕)，就刷新畫面
        if (DragController.isDragEnabled != lastEditModeState)
        {
            // The new value is stored before the loop, so the restyle below runs once per flip.
            lastEditModeState = DragController.isDragEnabled; // 更新狀態

            // 邏輯反轉：當「允許拖曳 (true)」時，刪除與編輯按鈕要隱藏，所以要用 ! 反轉
            bool isDrag = DragController.isDragEnabled;
            // Normal mode shows the trash and edit buttons, and drag mode shows the selection
            // checkmark instead. For example, when the flag turns true, isDeleteMode becomes
            // false: trash and edit are hidden and the mark button is shown. The add/export swap
            // is handled separately, by UpdateActionButtons.
            bool isDeleteMode = !isDrag;

            // 遍歷所有按鈕 (這次我們只是改顯示/隱藏，不用清空重建，效能更好)
            foreach (Transform child in listContent)
            {
                // Children with no ExamButton, such as the add button or the export group, are
                // skipped.
                ExamButton script = child.GetComponent<ExamButton>();
                if (script != null)
                {
                    // 1. 控制垃圾桶
                    if (script.deleteButton != null)
                        script.deleteButton.gameObject.SetActive(isDeleteMode);

                    // 2. 控制編輯按鈕
                    if (script.exportButton != null)
                    {
                        // 移動模式(isDrag=true) -> 隱藏(false)
                        // 一般模式(isDrag=false) -> 顯示(true)
                        script.exportButton.gameObject.SetActive(isDeleteMode);
                    }

                    // 3. 控制打勾按鈕 (只在移動模式顯示)
                    if (script.markButton != null)
                        script.markButton.gameObject.SetActive(isDrag);
                }
            }
        }

        // --- 💡 簡易計時器更新邏輯 ---
        if (isTimerRunning && simpleTimerText != null)
        {
            timeElapsed += Time.deltaTime; // 累加時間

            // Example: timeElapsed 3725.4 gives hours 1, minutes floor(125.4 / 60) = 2 and seconds
            // floor(5.4) = 5, shown as 01:02:05. Hours are not capped, so 100 hours or more print
            // with three digits.
            int hours = Mathf.FloorToInt(timeElapsed / 3600);
            int minutes = Mathf.FloorToInt((timeElapsed % 3600) / 60);
            int seconds = Mathf.FloorToInt(timeElapsed % 60);

            simpleTimerText.text = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }

        // --- 🔥 鍵盤快捷鍵控制 ---
        // 只要按下 Enter 或 小鍵盤 Enter
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            // 1. 如果目前開著【刪除視窗】，就執行刪除
            if (deletePopup.activeSelf)
            {
                // Enter is handled by the first open window in a fixed order: delete popup, then
                // resume popup, then jump popup, then the creation panel. An open popup therefore
                // takes Enter before the creation panel behind it.
                ConfirmDelete();
                Debug.Log("ConfirmDelete");
            }
            // 2. 如果目前開著【續看視窗】，就執行跳轉
            else if (resumePopup.activeSelf)
            {
                ConfirmResume();
                Debug.Log("ConfirmResume");
            }// 3. 如果開著【跳轉視窗】，按 Enter 就執行跳轉
            else if (jumpPopup.activeSelf)
            {
                ConfirmJump();
                Debug.Log("ConfirmJump");
            }
            // 4. 如果都沒開 (在創建畫面)，就執行【存檔/確認】
            else if (creationPanel.activeSelf) // 確保只有在創建畫面才觸發
            {
                // Enter goes straight to OnClick_ConfirmSave, which reads only the name and answer
                // fields and never importInputField.
                OnClick_ConfirmSave();
                Debug.Log("OnClick_ConfirmSave");
            }
        }
    }

    /// <summary>
    /// Uppercases the answer field in place. The write happens only when ToUpper changes the text,
    /// so the onValueChanged call caused by the write finds the text already uppercase and writes
    /// nothing.
    /// </summary>
    private void OnAnswerInputChanged(string text)
    {
        // 強制轉大寫，顯示出來的才會是大的
        string upperText = text.ToUpper();

        // 如果轉換後跟原文不一樣，就強制更新輸入框
        if (answerInput.text != upperText)
        {
            answerInput.text = upperText;
        }
    }

    // ==========================================
    // 1. 首頁功能
    // ==========================================

    public void OnClick_OpenCreate()
    {
        // 1. 清空錯誤提示
        if (nameHintText != null) nameHintText.text = "";
        if (answerHintText != null) answerHintText.text = "";

        // 2. 清空編輯狀態 (代表這是「新增」)
        currentEditingExam = null;

        // 3. 清空輸入框
        nameInput.text = "";
        // Because currentEditingExam was cleared above, the next save adds a new exam. Clearing
        // answerInput also runs OnAnswerValueChanged on an empty string, which formats to empty
        // and changes nothing.
        answerInput.text = "";


        // --- 🔥 解除鎖定 --- 
        // 這樣下次你打開「新增視窗」時，切換按鈕才會是亮的
        if (keyboardModeButton != null)
        {
            // Turns back on the mode buttons that OpenEditExamWindow disables.
            keyboardModeButton.GetComponent<Button>().interactable = true;
        }

        if (jsonModeButton != null)
        {
            jsonModeButton.GetComponent<Button>().interactable = true;
        }

        // 4. 切換介面
        homePanel.SetActive(false);
        creationPanel.SetActive(true);
    }

    // 這個函數要在 Prefab 按鈕被按下時呼叫
    public void OpenEditExamWindow(ExamData data)
    {
        // Wired to each exam's edit button in CreateButtonForExam. The data passed here is the
        // same object held by that button and by allExams, so OnClick_ConfirmSave can edit it in
        // place.
        Debug.Log("進入編輯模式：" + data.examName);

        // 1. 清空錯誤提示
        if (nameHintText != null) nameHintText.text = "";
        if (answerHintText != null) answerHintText.text = "";

        // 2. 【關鍵】記住現在是誰被編輯
        currentEditingExam = data;

        // 3. 把舊資料填入輸入框
        nameInput.text = data.examName;
        // Assigning the saved answerKey runs OnAnswerValueChanged, so the field shows it in groups
        // of five, for example ABCDEFG as ABCDE FG. OnClick_ConfirmSave removes those spaces
        // again.
        answerInput.text = data.answerKey;

        // --- 🔥 鎖定 --- // 不管是 JSON 還是 鍵盤，編輯時都不能切，以免混亂 
        if (keyboardModeButton != null)
        {
            // Both mode buttons stay disabled until OnClick_OpenCreate enables them again.
            keyboardModeButton.GetComponent<Button>().interactable = false;
        }

        if (jsonModeButton != null)
        {
            jsonModeButton.GetComponent<Button>().interactable = false;
        }

        // 4. 切換介面
        homePanel.SetActive(false);
        creationPanel.SetActive(true);

        // OnClick_ConfirmSave and OnClick_Cancel set this title back to the add wording.
        textchange.text = "編輯試卷";
    }

    public void OnClick_ConfirmSave()
    {
        // The title is reset before validation, so it changes back even when the save is refused
        // below.
        textchange.text = "新增試卷";

        if (nameHintText != null) nameHintText.text = "";
        if (answerHintText != null) answerHintText.text = "";

        // The name is used exactly as typed, spaces included. The answer is cleaned, so the field
        // text ABCDE FG is checked and stored as ABCDEFG.
        string inputName = nameInput.text;
        // 清理答案：轉大寫 + 去空白 + 去換行
        string inputAnswer = answerInput.text
                                .ToUpper()
                                .Replace(" ", "")
                                .Replace("\n", "");

        // Both checks run first, so both hints can show at once.
        bool hasError = false; // 是否發現錯誤

        // 1. 檢查名稱是否為空
        if (string.IsNullOrEmpty(inputName))
        {
            nameHintText.text = "請輸入試卷名稱";
            hasError = true;
        }

        // 2. 檢查答案是否為空
        if (string.IsNullOrEmpty(inputAnswer))
        {
            answerHintText.text = "請輸入答案內容";
            hasError = true;
        }

        // 3. 如果有錯誤，就不存檔
        if (hasError)
        {
            return; // 👈 這行就是煞車，沒過關就不准往下走
        }

        // --- 只有這行以下的程式碼，才會在格式正確時執行 ---
        if (currentEditingExam == null)
        {
            // A new exam is added to allExams and gets a button appended to listContent. SaveData
            // then rebuilds allExams from the button order, so the new button must exist before
            // that call.
            ExamData newExam = new ExamData(inputName, inputAnswer);
            allExams.Add(newExam);
            CreateButtonForExam(newExam);
        }
        else
        {
            // Editing changes the shared instance, so its button and allExams see the new values
            // without adding anything again.
            currentEditingExam.examName = inputName;
            currentEditingExam.answerKey = inputAnswer;
            // 答案變短時，上次做到的題號不能超過最後一題
            if (currentEditingExam.lastQuestionIndex >= inputAnswer.Length)
                currentEditingExam.lastQuestionIndex = inputAnswer.Length - 1;
            // Example of the clamp above: saved index 9 with a new 6-letter key becomes 5, the
            // last question. The edit reference is then dropped, so the next save acts as an add
            // unless edit is chosen again.
            currentEditingExam = null;
        }

        // The order matters. SaveData writes the exams in button order first, then LoadData
        // destroys and rebuilds every exam button from that save, so progress text and styling
        // show the new values. ShowHome then returns to the list.
        SaveData();
        LoadData();
        ShowHome();
    }

    public void OnClick_Cancel()
    {
        // Puts the creation flow back to its defaults: the add title, an empty JSON field, and
        // keyboard mode with panel1 shown. currentEditingExam is not touched here.
        textchange.text = "新增試卷";
        importInputField.text = "";
        json = false; // 回到鍵盤模式 (panel1)
        ShowHome(); // 回首頁
        panel1.SetActive(true);
        panel2.SetActive(false);
    }

    // ==========================================
    // 2. 核對互動功能 (CheckingCardView)
    // ==========================================

    // 下一題

    public void OnClick_NextQuestion()
    {
        // 確保不會點超過最後一題
        if (currentQuestionIndex < currentExam.answerKey.Length - 1)
        {
            // Stops at the last index. For example, a 20-letter key stops at index 19, which is
            // question 20. currentExam must be set, which happens when checking starts.
            currentQuestionIndex++;
            UpdateCheckingUI();
        }
    }

    public void OnClick_PrevQuestion()
    {
        // 確保不會點到負數的題號
        if (currentQuestionIndex > 0)
        {
            // Stops at index 0, so the question number never drops below 1.
            currentQuestionIndex--;
            UpdateCheckingUI();
        }
    }

    [Header("提示視窗設定")]
    public GameObject tipPanel; // 掛載你剛拖進來的 Panel
    public Text tipText;        // 掛載你剛拖進來的 Text

    public void ShowTip(string message)
    {
        // If either tip reference is not assigned, nothing is shown and no error is raised.
        if (tipPanel != null && tipText != null)
        {
            tipText.text = message; // 設定文字
            tipPanel.SetActive(true); // 打開視窗
        }
    }

    public void OnClick_CloseTip()
    {
        tipPanel.SetActive(false); // 關閉視窗
    }

    public void ToggleFinishedStatus()
    {
        // Flips isFinished on the exam being checked and saves at once. The list styling, the
        // green block and faded button, only changes at the next LoadData, such as when leaving
        // the checking panel.
        if (currentExam == null) return; // 安全檢查

        // 1. 切換狀態 (真變假，假變真)
        currentExam.isFinished = !currentExam.isFinished;

        // 2. 存檔
        SaveData();

        // 3. 更新按鈕長相
        UpdateFinishButtonUI();
    }

    // 定義兩個動態按鈕的物件
    [Header("動態按鈕切換")]
    public GameObject addButton;
    public GameObject exportButtonGroup;

    private void UpdateActionButtons()
    {
        // In edit mode the export group replaces the add button. Whichever one is visible is moved
        // to the end of listContent so it sits below the exam buttons. The immediate rebuild
        // applies the new order in this frame instead of at the next layout pass.
        bool isEditMode = DragController.isDragEnabled;
        if (addButton != null)
        addButton.SetActive(!isEditMode);
        if (exportButtonGroup != null)
        exportButtonGroup.SetActive(isEditMode);
        if (isEditMode && exportButtonGroup != null)
            exportButtonGroup.transform.SetAsLastSibling(); 
            // SetAsLastSibling 代表 "放在列表最後面"
        else if (!isEditMode && addButton != null)
            addButton.transform.SetAsLastSibling();

        // 3. 強制刷新佈局
        if (listContent != null)
        LayoutRebuilder.ForceRebuildLayoutImmediate(listContent.GetComponent<RectTransform>());
    }

    // 此函數僅負責「同步畫面」:根據 currentExam.isFinished 改顏色
    public void UpdateFinishButtonUI()
    {
        // 1. 安全檢查：如果沒有資料或沒拖曳，直接回傳，不然會報錯
        if (currentExam == null)
        {
            Debug.LogWarning("UpdateFinishButtonUI: currentExam 為空，無法更新狀態");
            return;
        }
        if (finishButtonImage == null || finishButtonText == null)
        {
            Debug.LogError("UpdateFinishButtonUI: 尚未拖入 UI 組件 (Image 或 Text)");
            return;
        }

        // 2. 定義顏色
        Color colorFinished; // 已完成：實心綠
        // The fallback to Color.green is used only if the hex string fails to parse.
        if (!ColorUtility.TryParseHtmlString("#34C759", out colorFinished))
        {
            colorFinished = Color.green; // 如果解析失敗，用預設綠色
        }

        // 3. 判斷狀態並著色
        if (currentExam.isFinished == true)
        {
            // 已完成 -> 實心綠
            finishButtonImage.color = colorFinished;
            // Finished shows a filled green button with white text. Unfinished swaps this to a
            // white button with green text.
            finishButtonText.color = Color.white; // 白字
            finishButtonText.text = "✓ 已完成 (點擊取消)";
        }
        else
        {
            // 未完成 -> 亮色
            finishButtonImage.color = Color.white;
            finishButtonText.color = colorFinished; // 字變線框色
            finishButtonText.text = "標記為已完成";
        }
    }

    // 檢查頁面的「回到主頁」按鈕
    public void OnClick_BackFromChecking()
    {
        isTimerRunning = false; // 強制停止計時，防止在主頁背景偷跑

        if (currentExam != null)
        {
            // 不論完成與否，都要記錄 (這樣沒做完的也能下次續看)
            currentExam.lastQuestionIndex = currentQuestionIndex;

            // Progress is saved whether or not the exam is finished, so the next start can offer
            // to resume at this question.
            SaveData(); // 呼叫存檔
        }
        // Runs after the save because LoadData reads PlayerPrefs. Rebuilding the list updates the
        // progress text, such as (7/20), and the finished styling.
        LoadData();
        checkingPanel.SetActive(false);
        homePanel.SetActive(true);
    }



    // 輔助：切換畫面
    private void ShowHome()
    {
        homePanel.SetActive(true);
        creationPanel.SetActive(false);
        checkingPanel.SetActive(false);
    }

    // --- 設定按鈕與視窗連線的func ---
    private void CreateButtonForExam(ExamData data)
    {
        //實例化
        GameObject newBtn = Instantiate(examButtonPrefab, listContent);

        //抓腳本
        ExamButton script = newBtn.GetComponent<ExamButton>();
        // The button keeps a reference to this same ExamData, so SaveData can read the exams back
        // from listContent in screen order.
        script.SetTitle(data.examName);
        script.myData = data;

        // ----顯示進度邏輯

        // 如果按鈕上有「進度文字框」
        if (script.progressText != null)
        {
            // 抓這試卷做到第幾題
            int nowQuestion = data.lastQuestionIndex + 1; //陣列index+1
            // Example: lastQuestionIndex 9 with a 20-letter key shows (10/20), and a fresh exam at
            // index 0 shows (1/20).
            int totalQuestion = data.answerKey.Length;

            // 顯示「10/20」這種格式 //標示目前狀態
            script.progressText.text = string.Format("({0}/{1})", nowQuestion, totalQuestion);
        }

        // Finished exams show the green block and fade the main button and title to 60% alpha.
        // Unfinished exams set alpha back to 1 explicitly and hide the block.
        if (data.isFinished)
        {
            // --- 這是已完成考卷 ---

            // 1. 顯示綠色塊
            if (script.greenBlock != null) script.greenBlock.SetActive(true);

            // 2. 讓主按鈕半透明
            Image btnImg;
            if (script.mainButton.TryGetComponent<Image>(out btnImg))
            {
                Color c = btnImg.color;
                c.a = 0.6f; // 0~1之間 0.6 代表 60% 不透明
                btnImg.color = c;
            }

            
            if (script.titleText != null)
            {
                Color c = script.titleText.color;
                c.a = 0.6f;
                script.titleText.color = c;
            }
        }
        else
        {
            // --- 這是未完成考卷 (重置狀態) ---

            // 1. 隱藏綠色塊
            if (script.greenBlock != null) script.greenBlock.SetActive(false);

            // 2. 恢復主按鈕完全不透明 (255)
            Image btnImg;
            if (script.mainButton.TryGetComponent<Image>(out btnImg))
            {
                Color c = btnImg.color;
                c.a = 1f;
                btnImg.color = c;
            }

            if (script.titleText != null)
            {
                Color c = script.titleText.color;
                c.a = 1f;
                script.titleText.color = c;
            }
        }


        // 1. 最大的按鈕
        script.mainButton.onClick.AddListener(() => {
            // Each lambda captures this exam's data and button, so the handlers need no lookup.
            // Every LoadData makes new button objects, and each one gets these listeners once.
            StartChecking(data);
        });

        // 2. 那個刪除按鈕
        script.deleteButton.onClick.AddListener(() => {
            AskToDelete(data, newBtn); // 改呼叫詢問函數
        });
        // --- 先依編輯模式狀態設定垃圾桶 (下方會再依模式重新設定) ---
        script.deleteButton.gameObject.SetActive(DragController.isDragEnabled);

        // --- 標記勾勾按鈕 ---
        if (script.markButton != null)
        {
            // 1. 只在編輯模式顯示
            script.markButton.gameObject.SetActive(DragController.isDragEnabled);

            // 2. 同步圖片狀態
            if (selectedExamsForExport.Contains(data))
            {
                // The checkmark sprite is taken from selectedExamsForExport, so a button rebuilt
                // during edit mode shows whether its exam is selected.
                script.markImage.sprite = iconChecked; // 如果已經選過，顯示綠勾勾
            }
            else
            {
                script.markImage.sprite = iconUnchecked; // 沒選過，顯示灰圓圈
            }

            // 3. 綁定功能 (點擊時切換選取狀態)
            script.markButton.onClick.RemoveAllListeners();
            // Passes this button's ExamButton, so ToggleExamSelection can swap the sprite without
            // a list rebuild.
            script.markButton.onClick.AddListener(() => {
                ToggleExamSelection(data, script); // 改呼叫勾選函數
            });
        }

        // --- 根據目前模式來開關按鈕 ---

        // 反轉狀態：非拖曳模式時才顯示刪除與編輯
        bool isDeleteMode = !DragController.isDragEnabled;

        // 控制刪除
        if (script.deleteButton != null) script.deleteButton.gameObject.SetActive(isDeleteMode);

        // 控制編輯
        if (script.exportButton != null)
        {
            // The edit button has the same visibility as the trash button: shown in normal mode,
            // hidden in drag mode.
            script.exportButton.gameObject.SetActive(isDeleteMode);

            // 綁定事件
            // 👇 這裡改用 OpenEditExamWindow，因為這是編輯現有試卷的功能
            script.exportButton.onClick.AddListener(() => {
                OpenEditExamWindow(data);
            });
        }
        // Runs after each new button is appended, so bottomButton is moved below it again.
        if (bottomButton != null)
            bottomButton.transform.SetAsLastSibling(); // 🔥 確保是最後一個
    }

//開始核對的動作
private void StartChecking(ExamData data)
{
    // A click that arrives while DragController reports an item being dragged is taken as the end
    // of a drag and ignored, so reordering does not open an exam.
    if (DragController.isDraggingItem)
    {
        Debug.Log("這是拖曳結束，忽略點擊！");
        return; // 這裡直接結束，不會執行跳轉頁面
    }

    // 2. 檢查模式 (如果在編輯模式，禁止進入)
    if (DragController.isDragEnabled)
    {
        ShowTip("目前處於編輯模式，無法查看試卷");
        return;
    }
        // Set before the resume decision, because AskToResume, ConfirmResume and CancelResume all
        // read currentExam.
        currentExam = data;

    // 3. 判斷是否需要跳出詢問視窗
    // 邏輯：如果「上次做到第 1 題以後」(代表有進度)，就問你要不要續看
    if (data.lastQuestionIndex > 0)
    {
        // Only progress past the first question triggers the prompt. For example, index 4 asks
        // about question 5, while index 0 starts straight away without asking.
        AskToResume();
    }
    else
    {
        // 如果是第 0 題，直接開始
        StartActualChecking(0);
    }
}

    // 更新核對畫面：顯示目前題目的答案、題號與上下題按鈕狀態
    private void UpdateCheckingUI()
    {
        // Shows the answer letter at currentQuestionIndex. An empty key returns before indexing,
        // so answers[0] is never read on an empty string.
        string answers = currentExam.answerKey;
        if (answers.Length == 0) return;

        // 顯示目前這題的答案
        char currentAnswer = answers[currentQuestionIndex];
        answerDisplay.text = currentAnswer.ToString();

        // 顯示「第 x / y 題」
        if (questionIndexText != null)
        {
            // Example: index 4 of a 20-letter key shows question 5 of 20.
            questionIndexText.text = "第 " + (currentQuestionIndex + 1) + " / " + answers.Length + " 題";
        }

        // 第一題不能按上一題，最後一題不能按下一題
        if (prevButton != null) prevButton.interactable = currentQuestionIndex > 0;
        // At index 0 the previous button is disabled; at index 19 of 20 the next button is
        // disabled.
        if (nextButton != null) nextButton.interactable = currentQuestionIndex < answers.Length - 1;
    }

    // 存檔：依照列表上按鈕的順序 (拖曳排序後) 存進 PlayerPrefs
    public void SaveData()
    {
        // allExams is replaced by a list built from listContent children in sibling order, so drag
        // reordering becomes the saved order. Children with no ExamButton are skipped. A button
        // still parented here is saved even if it was destroyed this frame, because Destroy takes
        // effect at frame end.
        List<ExamData> orderedExams = new List<ExamData>();

        foreach (Transform child in listContent)
        {
            ExamButton script = child.GetComponent<ExamButton>();
            if (script != null)
            {
                orderedExams.Add(script.myData);
            }
        }

        allExams = orderedExams;

        // JsonUtility cannot serialize a bare list, so the list goes inside a wrapper object.
        // Everything lives under the single key MyExamData, which LoadData reads back.
        string saveJson = JsonUtility.ToJson(new SaveWrapper { exams = allExams });
        PlayerPrefs.SetString("MyExamData", saveJson);
        PlayerPrefs.Save();
        Debug.Log("存檔成功！順序已更新。");
    }

    // 切換編輯 (拖曳) 模式
    public void OnClick_ToggleEditMode()
    {
        // After the flag flips, leaving edit mode drops the export selection. LoadData then
        // rebuilds the buttons so the trash, edit and mark visibility and the add/export swap all
        // follow the new mode.
        DragController.ToggleGlobalDrag();

        // 離開編輯模式時，清掉已選取的試卷
        if (!DragController.isDragEnabled)
        {
            selectedExamsForExport.Clear();
        }

        LoadData();
        Debug.Log("目前編輯模式狀態：" + DragController.isDragEnabled);
    }

    // 讀檔：清掉舊按鈕，再依存檔重新生成
    private void LoadData()
    {
        // 1. 刪掉舊的試卷按鈕 (新增按鈕與匯出按鈕群組要留著)
        for (int i = listContent.childCount - 1; i >= 0; i--)
        {
            // Keeps the add button and export group, matched by reference or by name, and destroys
            // every other child. Destroy is deferred to frame end, so the old buttons stay
            // children for the rest of this frame.
            GameObject child = listContent.GetChild(i).gameObject;
            if (child != addButton && child != exportButtonGroup
                && !child.name.Contains("AddButton") && !child.name.Contains("ExportGroup"))
            {
                Destroy(child);
            }
        }

        // 2. 讀取存檔並生成按鈕
        if (PlayerPrefs.HasKey("MyExamData"))
        {
            // The parsed exams replace allExams and get one button each, in saved order. If the
            // key is missing, no exam buttons are created and allExams keeps its current contents.
            SaveWrapper wrapper = JsonUtility.FromJson<SaveWrapper>(PlayerPrefs.GetString("MyExamData"));
            if (wrapper != null && wrapper.exams != null)
            {
                allExams = wrapper.exams;
                foreach (ExamData exam in allExams)
                {
                    CreateButtonForExam(exam);
                }
            }
        }

        // 3. 更新動態按鈕，並確保它們排在最後面
        UpdateActionButtons();

        // New exam buttons are appended after the action buttons, so the visible action button is
        // moved to the end again after they are created.
        if (addButton != null && addButton.activeSelf)
            addButton.transform.SetAsLastSibling();

        if (exportButtonGroup != null && exportButtonGroup.activeSelf)
            exportButtonGroup.transform.SetAsLastSibling();

        // 4. 強制刷新佈局
        Canvas.ForceUpdateCanvases();
        VerticalLayoutGroup layout;
        if (listContent.TryGetComponent<VerticalLayoutGroup>(out layout))
        {
            // Turning the VerticalLayoutGroup off and on makes it place the new children again.
            layout.enabled = false;
            layout.enabled = true;
        }
    }

    // 直接刪除試卷 (不詢問)
    private void DeleteExam(ExamData examToDelete, GameObject buttonObj)
    {
        allExams.Remove(examToDelete);
        Destroy(buttonObj);
        SaveData();
    }

    public void QuitApp()
    {
        Application.Quit();
    }

// 這是「真正」的開始核對動作 (切換畫面、計時)
// 把重複的邏輯拆出來，讓「續看」和「重置」都可以呼叫它
private void StartActualChecking(int targetIndex)
{
    // 再次安全檢查
    if (DragController.isDragEnabled) return;

    // Shared by the direct start, ConfirmResume and CancelResume. The timer always restarts from
    // zero, so only the question index carries over from an earlier session.
    homePanel.SetActive(false);
    checkingPanel.SetActive(true);

    // 設定要從哪一題開始
    currentQuestionIndex = targetIndex;

    // 開始計時
    timeElapsed = 0f;
    isTimerRunning = true;

    if (simpleTimerText != null)
    {
        simpleTimerText.gameObject.SetActive(true);
        simpleTimerText.text = "00:00:00";
    }

    if (stopButtonImage != null)
    {
        // The timer starts running, so the button shows the pause icon, matching
        // OnClick_ToggleTimer.
        stopButtonImage.sprite = iconPause;
    }

    // 更新題目畫面
    UpdateCheckingUI();

    // ---------------------------------------------------
    // 每次開始核對時，都同步一次完成按鈕的顏色
    UpdateFinishButtonUI();
    // ---------------------------------------------------
}

// 詢問視窗
private void AskToResume()
{
    if (DragController.isDragEnabled) return;
    // 開啟續看視窗
    resumePopup.SetActive(true);

    // 設定顯示文字
    if (resumeMessageText != null)
    {
        // Example: a saved lastQuestionIndex of 6 asks about question 7.
        int resumeNum = currentExam.lastQuestionIndex + 1;
        resumeMessageText.text = "偵測到上次做到第 " + resumeNum + " 題，\n是否跳轉？";
    }
}

public void ConfirmResume()
{
    resumePopup.SetActive(false);
    // The popup is closed first, so Update's Enter handling goes to the next open window instead
    // of confirming again.
    StartActualChecking(currentExam.lastQuestionIndex);
}

public void CancelResume()
{
    resumePopup.SetActive(false); // 關閉視窗
    // Saved progress is reset to 0 here, and leaving the checking panel later writes the current
    // index over it.
    currentExam.lastQuestionIndex = 0;

    // 使用者選「從頭開始」，就呼叫 targetIndex = 0
    StartActualChecking(0);
}

void OnApplicationPause(bool pauseStatus)
{
    // 💤 睡眠流程
    if (isTimerRunning)
    {
        // Background time is counted only while the timer runs: going to the background records
        // the time, and returning adds the gap. For example, 90 seconds away adds 90 seconds, so
        // the timer measures wall-clock time.
        if (pauseStatus)
        {
            // 離開 App (睡覺)，把當下時間記下來
            timeAtPause = System.DateTime.Now;
        }
        else
        {
            // 回來 App (起床)
            // 計算睡了多久，並把這段時間「補」回計時器
            double sleepDurationSeconds = (System.DateTime.Now - timeAtPause).TotalSeconds;

            // timeElapsed 是 float，需轉型
            timeElapsed += (float)sleepDurationSeconds;

            // ▶️ 繼續讓計時器跑剩下的時間
        }
    }
}

public void OnClick_ToggleTimer()
{
    // 1. 切換狀態
    isTimerRunning = !isTimerRunning;

    // 2. 更新圖片
    if (stopButtonImage != null)
    {
        // The icon shows the action the next tap will take: pause while running, play while
        // stopped.
        if (isTimerRunning)
        {
            // 正在跑 -> 顯示「暫停」圖示 (因為按了會暫停)
            stopButtonImage.sprite = iconPause;
        }
        else
        {
            // 已停止 -> 顯示「播放」圖示 (因為按了會繼續)
            stopButtonImage.sprite = iconPlay;
        }
    }
}

public void OnClick_ResetTimer()
{
    // Stops and zeroes the timer; it starts again only when OnClick_ToggleTimer is pressed.
    timeElapsed = 0f;
    isTimerRunning = false; // 先停下來

    if (simpleTimerText != null)
    {
        simpleTimerText.text = "00:00:00"; // 【關鍵】強制顯示歸零
    }

    // 重置時，按鈕也要恢復成「播放」圖示，準備開始下一輪
    if (stopButtonImage != null)
    {
        stopButtonImage.sprite = iconPlay;
    }
}

    // 計算演算法：自動幫使用者插入空格
    public void OnAnswerValueChanged(string currentText)
    {
        // 防止遞迴：如果正在更新中，就直接結束這個函數
        if (isUpdating) return;

        // 1. 先把所有雜訊洗掉，只留下純粹的「英文字母」
        //    (把舊的空格、換行全部拔掉)
        string pureText = currentText.ToUpper().Replace(" ", "").Replace("\n", "");

        // 2. 重新組合字串
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        // Example: ABCDEFGHIJK becomes ABCDE FGHIJ K. A space goes before indices 5 and 10 of the
        // cleaned string, and none is added at the end.
        for (int i = 0; i < pureText.Length; i++)
        {
            // 【插空格邏輯】
            // 只有在「不是第 0 個字」而且「能被 5 整除」時，才補空格
            // 這會保證變成 "ABCDE FGHIJ KLMN..."
            if (i > 0 && i % 5 == 0)
            {
                sb.Append(" ");
            }

            sb.Append(pureText[i]);
        }

        // Lowercase input that is already grouped only changes case, so the length and caret stay
        // the same.
        string formattedString = sb.ToString();

        // 3. 更新輸入框 (最危險的地方，千萬小心不要暴力重設光標)
        if (answerInput.text != formattedString)
        {
            // 上鎖：告訴系統「現在是我在改，不要觸發事件」
            isUpdating = true;

            // --- 光標救援開始 ---
            // A. 記住現在光標在哪裡 (例如在第 3 個字)
            int oldCaretPos = answerInput.caretPosition;

            // B. 記住原本多長
            int oldLength = answerInput.text.Length;

            // C. 寫入新文字
            answerInput.text = formattedString;

            // D. 計算新舊長度的差距
            //    如果你輸入了 E，長度會變多 1，差距就是 +1
            //    (這樣光標才能跟著文字往後移)
            int newLength = formattedString.Length;
            // Example: the field held ABCDE, and typing F leaves ABCDEF with the caret at 6. The
            // new text ABCDE F has length 7, so the caret moves to 6 + (7 - 6) = 7, just after the
            // F.
            answerInput.caretPosition = oldCaretPos + (newLength - oldLength);
            // --- 光標救援結束 ---

            // 解鎖：做完了，現在開放給事件系統使用
            isUpdating = false;
        }
    }

    /// <summary>
    /// Inserts at the caret. Assigning text runs OnAnswerValueChanged at once, so the field is
    /// regrouped and its caret set before the += below runs.
    /// </summary>
    public void OnClick_KeyboardInput(string charToAdd)
    {
        // 取得目前的光標位置
        int pos = answerInput.caretPosition;
        // 將字母插入光標位置
        answerInput.text = answerInput.text.Insert(pos, charToAdd);
        // 光標移到新字母後面 (自動補的空格已由 OnAnswerValueChanged 算進去)
        answerInput.caretPosition += charToAdd.Length;
    }

    /// <summary>
    /// Removes the last character no matter where the caret is. For example, ABCDE F becomes ABCDE
    /// with a trailing space, which OnAnswerValueChanged regroups to ABCDE; the caret then moves to
    /// the end.
    /// </summary>
    public void OnClick_KeyboardBackspace()
    {
        if (answerInput.text.Length > 0)
        {
            // 刪除最後一個字元 (簡單版 Backspace)
            answerInput.text = answerInput.text.Substring(0, answerInput.text.Length - 1);
            answerInput.caretPosition = answerInput.text.Length;
        }
    }

    public void OnClick_KeyboardClear()
    {
        answerInput.text = "";
    }

    // 演算法：自動幫文字排版 (每 5 字加空格)
    private string FormatAnswerString(string rawText)
    {
        // 1. 先全部轉大寫，移除原本可能的空格或換行
        string clean = rawText.Replace(" ", "").Replace("\n", "").ToUpper();
        // Same grouping as OnAnswerValueChanged, but here a space is appended after every fifth
        // character except the last. For example, abcdefghij becomes ABCDE FGHIJ.
        string result = "";

        // 2. 逐字加入，滿 5 個就加一個空格
        for (int i = 0; i < clean.Length; i++)
        {
            result += clean[i];
            // 如果是第5的倍數(5, 10, 15)，且不是最後一個字
            if ((i + 1) % 5 == 0 && i != clean.Length - 1)
            {
                result += " ";
            }
        }
        return result;
    }

    // 確認按鈕的真正功能
    public void ConfirmMarkToggle()
    {
        // Flips isCompleted on the pending exam, saves, and rebuilds the list. The popup then
        // closes and the pending reference is cleared whether or not an exam was pending.
        if (pendingMarkData != null)
        {
            // 執行切換
            pendingMarkData.isCompleted = !pendingMarkData.isCompleted;

            SaveData(); // 存檔
            LoadData(); // 刷新 UI
        }
        CloseMarkPopup(); // 關閉視窗
    }

    public void CloseMarkPopup()
    {
        if (markConfirmPanel != null) markConfirmPanel.SetActive(false);
        pendingMarkData = null;
    }

    // 🔥 這是匯出全部試卷的功能
    public void ExportDataToClipboard()
    {
        // 1. 把你的 ExamData 轉換成 ExternalExamFormat (避免欄位名稱衝突導致無法讀取)
        List<ExternalExamFormat> exportList = new List<ExternalExamFormat>();

        // Exports every exam in allExams with its saved question index; the single and batch
        // exports write 0 instead.
        foreach (var exam in allExams)
        {
            ExternalExamFormat item = new ExternalExamFormat();
            item.name = exam.examName;
            item.answers = exam.answerKey;

            // 把我們新加的欄位存進去
            item.lastIndex = exam.lastQuestionIndex;

            exportList.Add(item);
        }

        // 2. 轉成 JSON
        ExternalExamWrapper wrapper = new ExternalExamWrapper();
        wrapper.Items = exportList.ToArray();

        // The pretty-printed wrapper looks like { "Items": [ ... ] }. Cutting from the first [ to
        // the last ] leaves only the array, which ImportDataFromJson wraps back. An empty list
        // gives [].
        string rawJson = JsonUtility.ToJson(wrapper, true);

        // 3. 修剪 JSON
        // Unity 會把匿名陣列包在物件內： { "Items": [ ... ] }
        // 我們使用字串剪輯，把它修剪成純陣列： [ ... ]
        int startIndex = rawJson.IndexOf("[");
        int endIndex = rawJson.LastIndexOf("]");
        string trimmedJson = rawJson.Substring(startIndex, endIndex - startIndex + 1);

        // 4. 複製到剪貼簿
        GUIUtility.systemCopyBuffer = trimmedJson;

        Debug.Log("🎉 成功複製 JSON 到剪貼簿！\n" + trimmedJson);
    }

    // 🔥 這是匯入功能
    public void ImportDataFromJson(string jsonString)
    {
        if (string.IsNullOrEmpty(jsonString)) return;

        try
        {
            // 1. 解析 JSON
            // 因為我們匯出的是 "Raw Array" (純陣列)，Unity 的 JsonUtility 無法直接解析陣列
            // 所以我們要先把它「包裝」回 Wrapper 格式才能讀取
            string jsonToParse = "{\"Items\":" + jsonString + "}";
            ExternalExamWrapper wrapper = JsonUtility.FromJson<ExternalExamWrapper>(jsonToParse);

            if (wrapper != null && wrapper.Items != null)
            {
                // 2. 遍歷匯入的資料
                foreach (var item in wrapper.Items)
                {
                    //  修正重點：直接把「外來格式」轉為「你的 App 格式」
                    ExamData newExam = new ExamData(item.name, item.answers);

                    // 重置題號：讓它從第 0 題開始
                    newExam.lastQuestionIndex = 0;

                    // 3. 加入現有的資料庫清單
                    allExams.Add(newExam);

                    // 4. 產生按鈕
                    CreateButtonForExam(newExam);
                }

                // Runs once after all items are added. The new buttons were appended to
                // listContent, so they are saved after the existing exams.
                SaveData();
                ShowTip("匯入成功！");
            }
        }
        catch (System.Exception e)
        {
            ShowTip("匯入失敗，請檢查 JSON 格式：" + e.Message);
        }
    }

    // 這是針對單一試卷匯出的方法
    public void ExportSingleDataToClipboard(ExamData specificExam)
    {
        // 1. 建立只有一份資料的清單
        List<ExternalExamFormat> exportList = new List<ExternalExamFormat>();

        // Same output shape as the full export, but with one element and progress set to 0.
        ExternalExamFormat item = new ExternalExamFormat();
        item.name = specificExam.examName;
        item.answers = specificExam.answerKey;
        item.lastIndex = 0; // 匯出時重置為 0 

        exportList.Add(item);

        // 2. 轉成 JSON
        ExternalExamWrapper wrapper = new ExternalExamWrapper();
        wrapper.Items = exportList.ToArray();

        string rawJson = JsonUtility.ToJson(wrapper, true);

        // 3. 修剪 JSON (讓格式變成乾淨的陣列)
        int startIndex = rawJson.IndexOf("[");
        int endIndex = rawJson.LastIndexOf("]");
        string trimmedJson = rawJson.Substring(startIndex, endIndex - startIndex + 1);

        // 4. 複製到剪貼簿
        GUIUtility.systemCopyBuffer = trimmedJson;
        Debug.Log("🎉 已成功複製最簡潔版 JSON！");
    }

    public void OnClick_FinalImport()
    {
        // 1. 先判斷看看現在有沒有填寫內容
        bool hasInput = false;

        // json, set by jsontrue and jsonfalse, picks which fields count as input and which save
        // path runs.
        if (json)
        {
            // JSON 模式：檢查匯入框有沒有字
            hasInput = !string.IsNullOrEmpty(importInputField.text);
        }
        else
        {
            // 手動模式：檢查標題和答案都有字
            hasInput = !string.IsNullOrEmpty(nameInput.text) && !string.IsNullOrEmpty(answerInput.text);
        }

        // 2. 根據模式執行對應的儲存功能
        if (json)
        {
            // 🅰️ JSON 模式
            if (hasInput)
            {
                // The import saves by itself. The field is then cleared, and
                // FinishActionAndSwitchPanel resets the creation screen and rebuilds the list from
                // PlayerPrefs.
                ImportDataFromJson(importInputField.text);
                importInputField.text = ""; // 清空框框
                FinishActionAndSwitchPanel();
            }
            else
            {
                // 如果有按 JSON 按鈕，但是沒填 JSON，就提示他
                ShowTip("請輸入 JSON 內容");
            }
        }
        else
        {
            // 🅱️ 手動模式
            if (hasInput)
            {
                // 檢查齊全，執行手動存檔 (舊有的功能)
                OnClick_ConfirmSave();

                // OnClick_ConfirmSave has already saved and rebuilt the list; the call below
                // resets the creation screen and rebuilds the list again.
                FinishActionAndSwitchPanel();
            }
            else
            {
                // 沒按 JSON 按鈕，也沒填名字/答案，就提示他
                ShowTip("請輸入考卷名稱與答案");
            }
        }
    }

    /// <summary>
    /// OnClick_Cancel already shows panel1, hides panel2 and returns home. The repeats below only
    /// add null checks, and LoadData then rebuilds the list so the new exams appear.
    /// </summary>
    private void FinishActionAndSwitchPanel()
    {
        // 1. 關閉當前操作面板 (關閉 內容為 新增試卷 &json..等 之類的)
        OnClick_Cancel();
        // 2. 確保主介面 (panel1) 是開啟的 (這樣資料才會顯示在前面)
        if (panel1 != null) panel1.SetActive(true);
        // 3. 確保次級面板 (panel2) 是關閉的
        if (panel2 != null) panel2.SetActive(false);

        // 4. 重新讀取資料 (刷新畫面，讓剛匯入或新增的試卷出現在首頁)
        LoadData();
    }

    /// <summary>
    /// The same panel reset as FinishActionAndSwitchPanel, without the LoadData rebuild.
    /// </summary>
    private void FinalizeUISelection()
    {
        // 5. 關閉 UI 操作面板 (關閉 內容為 新增試卷 &json 之類的)

        OnClick_Cancel();

        // 6. 切換面板，顯示首頁 (確保使用者看得到剛剛匯入的東西)
        // 假設 panel1 是你的首頁/主要面板，panel2 是你的操作面板
        panel1.SetActive(true);
        panel2.SetActive(false);
    }

    public void jsontrue()
    {
        // Entering JSON mode hides any name or answer hints left over from keyboard mode.
        json = true;
        // 點擊時清空錯誤提示
        nameHintText.text = "";
        answerHintText.text = "";
    }

    public void jsonfalse()
    {
        json = false;
    }

    //開啟跳轉視窗
    public void OpenJumpWindow()
    {
        jumpPopup.SetActive(true); // 打開視窗
        // Cleared on every open, so an earlier number is not submitted again.
        jumpInput.text = "";       // 清空輸入框，避免殘留舊數字
    }

    //真正執行跳轉
    public void ConfirmJump()
    {
        // Empty input returns without a message and leaves the popup open.
        if (string.IsNullOrEmpty(jumpInput.text)) return;

        // Example with a 20-letter key: 20 jumps to index 19, 0 or 21 show the range error, and
        // abc fails TryParse and shows the format error. The popup stays open on either error.
        if (int.TryParse(jumpInput.text, out int userInput))
        {
            // 把「題號」轉換成「陣列Index」 (User輸入 1 -> Index 0)
            int targetIndex = userInput - 1;

            // 檢查範圍是否合法 (不能小於0 也不能大於總題數)
            if (targetIndex >= 0 && targetIndex < currentExam.answerKey.Length)
            {
                currentQuestionIndex = targetIndex; // 更新題號
                UpdateCheckingUI();                 // 重畫畫面 (讓 A/B/C/D 換題)
                CloseJumpWindow();                  // 關閉視窗
                Debug.Log("跳轉成功！");
            }
            else
            {
                textoutput.text = "題號超出範圍，請重新輸入";
            }
        }
        else
        {
            textoutput.text = "格式錯誤！請輸入數字";
        }
    }

    //關閉視窗
    public void CloseJumpWindow()
    {
        jumpPopup.SetActive(false);
        // The error line is cleared here so an old message does not show the next time the popup
        // opens.
        textoutput.text = "";
    }

    // --- 選取或取消選取試卷 ---
    public void ToggleExamSelection(ExamData data, ExamButton script)
    {
        // Toggles selection and swaps only this button's sprite, without rebuilding the list.
        // UpdateActionButtons then moves the add or export control back to the end.
        if (selectedExamsForExport.Contains(data))
        {
            // 1. 如果已經選過，就移除
            selectedExamsForExport.Remove(data);
            script.markImage.sprite = iconUnchecked;
        }
        else
        {
            // 2. 如果還沒選，就加入
            selectedExamsForExport.Add(data);
            script.markImage.sprite = iconChecked;
        }

        // 3. 重新檢查按鈕位置 (馬上刷新出現的按鈕，或消失的按鈕)
        UpdateActionButtons();
    }

    /// <summary>
    /// Clears the selection and rebuilds the list so every checkmark shows unchecked again.
    /// </summary>
    public void OnClick_CancelSelection()
    {
        selectedExamsForExport.Clear();

        // 刷新按鈕
        UpdateActionButtons();

        // 重新整理頁面，讓卡片上的勾勾也同步消失
        LoadData();
    }

    public void OnClick_BatchExport()
    {
        // An empty selection shows a tip instead of copying an empty array.
        if (selectedExamsForExport.Count == 0)
        {
            ShowTip("尚未選取任何試卷");
            return;
        }

        // 準備格式化資料
        List<ExternalExamFormat> exportList = new List<ExternalExamFormat>();

        foreach (var exam in selectedExamsForExport)
        {
            ExternalExamFormat item = new ExternalExamFormat
            {
                name = exam.examName,
                answers = exam.answerKey,
                lastIndex = 0 // 匯出時重置進度
            };
            exportList.Add(item);
        }

        // 轉成 JSON
        ExternalExamWrapper wrapper = new ExternalExamWrapper { Items = exportList.ToArray() };
        string rawJson = JsonUtility.ToJson(wrapper, true);

        // 修剪 JSON 格式 (只保留陣列 [...])
        int start = rawJson.IndexOf("[");
        int end = rawJson.LastIndexOf("]");
        string finalJson = rawJson.Substring(start, end - start + 1);

        // 複製到剪貼簿
        GUIUtility.systemCopyBuffer = finalJson;
        // The count is read before the Clear below, so the tip reports how many exams were copied.
        ShowTip($"匯出成功！\n已複製 {selectedExamsForExport.Count} 份試卷到剪貼簿。");

        // 匯出完畢，自動結束選擇模式
        selectedExamsForExport.Clear();
        // Clears the selection again and rebuilds the list, so the checkmarks reset after the
        // export.
        OnClick_CancelSelection();
    }

    public void ClearSelectionsAndRefresh()
    {
        // 1. 清除內容，確保按鈕位置會恢復
        selectedExamsForExport.Clear();

        // 2. 重新讀取 PlayerPrefs
        // (這會把 Transform 亂掉的按鈕刪掉，並重新生成原本正確順序的按鈕)
        LoadData();
    }

    // 第一步：詢問 (由真正的刪除按鈕呼叫這個)
    public void AskToDelete(ExamData data, GameObject btnObj)
    {
        // Holds both the data and its button until confirm or cancel. Pressing Enter while the
        // popup is open reaches ConfirmDelete through Update.
        pendingExamData = data;      // 存住要刪除的資料
        pendingButtonObj = btnObj;   // 存住要刪除的按鈕! 
        deletePopup.SetActive(true);
        if (deleteMessageText != null)
            deleteMessageText.text = "確定要刪除「" + data.examName + "」這份試卷嗎？";
    }

    // 第二步：確認 (按了「確認刪除」按鈕後呼叫)
    public void ConfirmDelete()
    {
        // 沒東西可刪就直接關閉視窗
        if (pendingExamData != null && pendingButtonObj != null)
        {
            //刪除資料
            allExams.Remove(pendingExamData);

            // 刪按鈕 (先移出列表，存檔時才不會被算進去)
            pendingButtonObj.transform.SetParent(null);
            Destroy(pendingButtonObj);

            // 存檔
            SaveData();
            Debug.Log("已確認刪除 (且已從存檔中移除)");
        }
        // Closing clears both pending references, so confirming again does nothing.
        CloseDeletePopup();
    }

    //關掉刪除視窗&清空
    public void CloseDeletePopup()
    {
        deletePopup.SetActive(false);
        pendingExamData = null;
        pendingButtonObj = null; // 清空按鈕參考
    }

    public void editchange()
    {
        if (isedit == true)
        {
            isedit = false;
            return;
        }
        isedit = true ;

    }

    bool isedit = false; 

    /// <summary>
    /// In-memory list of exams. SaveData replaces it with the exams in list-button order, and
    /// LoadData with the parsed save, so after either call it matches what is stored.
    /// </summary>
    private List<ExamData> allExams = new List<ExamData>();

    // 批次匯出的試卷清單
    [Header("批次匯出設定")]
    public List<ExamData> selectedExamsForExport = new List<ExamData>();
}
