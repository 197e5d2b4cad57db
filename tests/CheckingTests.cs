/*
 * Drives the answer-checking screen and the home list's manage mode through the host's text
 * commands, then asserts on the rendered screen lines, the saved MyExamData string and the
 * clipboard. Each test builds sheets with Create, opens one by clicking mainButton and reads
 * results through Shown, which matches a trimmed screen line by object name. A call to Start in
 * mid-test rebuilds the host over the same saved data, so the checks after it test what was
 * persisted, not what was only held in memory.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class CheckingTests : AppTest
{
    [Fact]
    public void NextAndPrevStepThroughTheKey()
    {
        Create("A", "abc");
        Run("click mainButton");
        Assert.Null(Shown("resumePopup"));
        // With the three-letter key typed as "abc", the counter starts at question 1 of 3 and
        // shows the first answer uppercased.
        Assert.Equal("questionIndexText \"第 1 / 3 題\"", Shown("questionIndexText"));
        Assert.Equal("answerDisplay \"A\"", Shown("answerDisplay"));
        Assert.Equal("Prev [button greyed]", Shown("Prev"));
        // Two Next clicks from question 1 reach the last question, where Next is expected greyed
        // just as Prev is on the first.
        Run("click Next", "click Next");
        Assert.Equal("answerDisplay \"C\"", Shown("answerDisplay"));
        Assert.Equal("Next [button greyed]", Shown("Next"));
        Run("click Prev");
        Assert.Equal("questionIndexText \"第 2 / 3 題\"", Shown("questionIndexText"));
    }

    [Fact]
    public void JumpGoesInRangeAndSaysWhatIsWrongOtherwise()
    {
        Create("A", "abc");
        // A non-numeric entry gives the format message, and closing the window must empty
        // textoutput so the next attempt starts without a stale message.
        Run("click mainButton", "click Jump", "type jumpInput abc", "click ConfirmJump");
        Assert.Equal("textoutput \"格式錯誤！請輸入數字\"", Shown("textoutput"));
        Run("click CloseJumpWindow");
        Assert.Equal("", host.app.textoutput.text);
        // For a three-question key, 0 is below the first question and 4 is past the last, so both
        // must give the range message.
        foreach (string number in new[] { "0", "4" })
        {
            Run("click Jump", "type jumpInput " + number, "click ConfirmJump");
            Assert.Equal("textoutput \"題號超出範圍，請重新輸入\"", Shown("textoutput"));
            Run("click CloseJumpWindow");
        }
        // Confirming with nothing typed is expected to leave the popup open; Return then acts as
        // confirm and jumps to question 3, answer C.
        Run("click Jump", "click ConfirmJump");
        Assert.NotNull(Shown("jumpPopup"));
        Run("type jumpInput 3", "key Return");
        Assert.Null(Shown("jumpPopup"));
        Assert.Equal("answerDisplay \"C\"", Shown("answerDisplay"));
    }

    [Fact]
    public void TimerCountsStopsResetsAndAddsTimeInTheBackground()
    {
        Create("A", "abc");
        Run("click mainButton");
        Assert.Equal("simpleTimerText \"00:00:00\"", Shown("simpleTimerText"));
        Assert.Equal("stopButton [button] [image iconPause #FFFFFFFF]", Shown("stopButton"));
        // 65 seconds shows as 00:01:05, that is one minute and five seconds in
        // hours:minutes:seconds.
        Run("wait 65");
        Assert.Equal("simpleTimerText \"00:01:05\"", Shown("simpleTimerText"));
        // Stopping freezes the display and swaps the pause icon for the play icon.
        Run("click stopButton", "wait 5");
        Assert.Equal("simpleTimerText \"00:01:05\"", Shown("simpleTimerText"));
        Assert.Equal("stopButton [button] [image iconPlay #FFFFFFFF]", Shown("stopButton"));
        // Reset while stopped, then starting, counts from zero; Reset while running is expected to
        // stop the timer too, since the display stays at zero two seconds later.
        Run("click Reset", "click stopButton", "wait 2");
        Assert.Equal("simpleTimerText \"00:00:02\"", Shown("simpleTimerText"));
        Run("click Reset", "wait 2");
        Assert.Equal("simpleTimerText \"00:00:00\"", Shown("simpleTimerText"));

        // Time between pause and resume is still counted: 1.1 seconds away reads as 00:00:01.
        Run("click stopButton", "pause", "wait 1.1", "resume");
        Assert.Equal("simpleTimerText \"00:00:01\"", Shown("simpleTimerText"));
    }

    [Fact]
    public void FinishedMarkIsSavedAndDimsTheRow()
    {
        Create("A", "abc");
        Run("click mainButton");
        Assert.Equal("finishButtonText \"標記為已完成\" #34C759FF", Shown("finishButtonText"));
        Assert.Equal("finishButton [button]", Shown("finishButton"));
        // Marking finished turns the button green with white text; after Start the row's title and
        // button come back at alpha 99 with greenBlock shown, which proves the mark was saved.
        Run("click finishButton");
        Assert.Equal("finishButtonText \"✓ 已完成 (點擊取消)\" #FFFFFFFF", Shown("finishButtonText"));
        Assert.Equal("finishButton [button] [image none #34C759FF]", Shown("finishButton"));
        Start();
        Assert.Equal("titleText \"A\" #33333399", Shown("titleText"));
        Assert.Equal("mainButton [button] [image none #FFFFFF99]", Shown("mainButton"));
        Assert.NotNull(Shown("greenBlock"));

        // Un-marking and going back restores the plain row button and hides greenBlock.
        Run("click mainButton", "click finishButton", "click Back");
        Assert.Equal("mainButton [button]", Shown("mainButton"));
        Assert.Null(Shown("greenBlock"));
    }

    [Fact]
    public void BackSavesProgressAndReopeningAsksToResume()
    {
        Create("A", "abcdefg");
        // Two Next clicks from question 1 reach question 3 of 7, which Back saves and the row
        // shows as (3/7); after Start the resume popup offers that question and Return accepts it.
        Run("click mainButton", "click Next", "click Next", "click Back");
        Assert.Equal("progressText \"(3/7)\"", Shown("progressText"));
        Start();
        Run("click mainButton");
        Assert.Equal("resumeMessageText \"偵測到上次做到第 3 題，\\n是否跳轉？\"", Shown("resumeMessageText"));
        Run("key Return");
        Assert.Equal("questionIndexText \"第 3 / 7 題\"", Shown("questionIndexText"));
        // CancelResume opens at question 1 instead of the saved one.
        Run("click Back", "click mainButton", "click CancelResume");
        Assert.Equal("questionIndexText \"第 1 / 7 題\"", Shown("questionIndexText"));

        // Two Next clicks save question 3 again; exportButton then opens the row for editing, and
        // the new two-answer key leaves that position past the end, so the test expects (2/2) and
        // a resume onto the last answer, B.
        Run("click Next", "click Next", "click Back", "click exportButton", "click Clear", "click A", "click B", "click Confirm");
        Assert.Equal("progressText \"(2/2)\"", Shown("progressText"));
        Run("click mainButton", "key Return");
        Assert.Equal("answerDisplay \"B\"", Shown("answerDisplay"));
    }

    [Fact]
    public void ManageModeSwapsRowButtonsAndBlocksOpening()
    {
        Create("A", "abc");
        // Manage mode renames the header, hides deleteButton, exportButton and AddButton, shows an
        // unchecked markImage per row and ends the list with Cancel.
        Run("click Manage");
        Assert.Equal("textedit \"管理\"", Shown("textedit"));
        Assert.Null(Shown("deleteButton"));
        Assert.Null(Shown("exportButton"));
        Assert.Null(Shown("AddButton"));
        Assert.Equal("markImage [image iconUnchecked #FFFFFFFF]", Shown("markImage"));
        Assert.EndsWith("Cancel [button]", host.Screen().TrimEnd());
        // Opening a sheet is refused in manage mode with a tip.
        Run("click mainButton");
        Assert.Equal("tipText \"目前處於編輯模式，無法查看試卷\"", Shown("tipText"));
        // Clicking Manage again leaves the mode, restoring header and row buttons and hiding
        // markButton; the later Export finding nothing selected shows the mark made before leaving
        // was dropped.
        Run("click CloseTip", "click markButton", "click Manage");
        Assert.Null(Shown("tipPanel"));
        Assert.Equal("textedit \"MCcheck卷王\"", Shown("textedit"));
        Assert.NotNull(Shown("deleteButton"));
        Assert.Null(Shown("markButton"));
        Assert.EndsWith("AddButton [button]", host.Screen().TrimEnd());
        Run("click Manage", "click Export");
        Assert.Equal("tipText \"尚未選取任何試卷\"", Shown("tipText"));
    }

    [Fact]
    public void DragReordersInManageModeOnlyAndIsNotATap()
    {
        Create("A", "abc");
        Create("B", "abc");
        Create("C", "abc");
        // Outside manage mode, dragging row 1 to row 3 must leave the order unchanged.
        Run("drag 1 3");
        Assert.Equal(new[] { "titleText \"A\"", "titleText \"B\"", "titleText \"C\"" }, Titles());
        // In manage mode the same drag moves A to the end, and a click straight after the drag
        // must not count as a tap, so no tip opens.
        Run("click Manage", "drag 1 3", "click mainButton 3");
        Assert.Equal(new[] { "titleText \"B\"", "titleText \"C\"", "titleText \"A\"" }, Titles());
        Assert.Null(Shown("tipPanel"));
        // After 0.1 seconds a click is a tap again and gets the edit-mode tip; the new order also
        // survives Start.
        Run("wait 0.1", "click mainButton 3");
        Assert.Equal("tipText \"目前處於編輯模式，無法查看試卷\"", Shown("tipText"));
        Start();
        Assert.Equal(new[] { "titleText \"B\"", "titleText \"C\"", "titleText \"A\"" }, Titles());
    }

    [Fact]
    public void SelectedSheetsExportAsAnArrayThenTheSelectionClears()
    {
        Create("A", "abc");
        Create("B", "ab");
        Create("C", "a");
        Run("click Manage", "click Export");
        Assert.Equal("tipText \"尚未選取任何試卷\"", Shown("tipText"));
        // Row 2 is marked and then unmarked, so only rows 1 and 3, A and C, are exported, in list
        // order and with lastIndex 0 for sheets never opened.
        Run("click CloseTip", "click markButton 1", "click markButton 2", "click markButton 2", "click markButton 3");
        Assert.Equal("markImage [image iconChecked #FFFFFFFF]", Shown("markImage"));
        Assert.Equal("markImage [image iconUnchecked #FFFFFFFF]", Shown("markImage", 2));
        Run("click Export");
        Assert.Equal("[{\"name\":\"A\",\"answers\":\"ABC\",\"lastIndex\":0},{\"name\":\"C\",\"answers\":\"A\",\"lastIndex\":0}]",
            JArray.Parse(GUIUtility.systemCopyBuffer).ToString(Newtonsoft.Json.Formatting.None));
        Assert.Equal("tipText \"匯出成功！\\n已複製 2 份試卷到剪貼簿。\"", Shown("tipText"));
        // After a successful export the selection set is empty and the row marks show unchecked
        // again.
        Assert.Empty(host.app.selectedExamsForExport);
        Assert.Equal("markImage [image iconUnchecked #FFFFFFFF]", Shown("markImage"));

        // Cancel leaves manage mode and discards a pending mark the same way.
        Run("click CloseTip", "click markButton 2", "click Cancel");
        Assert.Equal("markImage [image iconUnchecked #FFFFFFFF]", Shown("markImage", 2));
        Assert.Empty(host.app.selectedExamsForExport);
    }

    [Fact]
    public void ScrollingIsOnOnlyWhenTheRowsOverflow()
    {
        // With only one row, an offset of 300 is forced onto listContent; after waiting 0.1
        // seconds scrolling is expected off and the content pulled back to y 0.
        Create("A", "abc");
        ((RectTransform)host.app.listContent).anchoredPosition = new Vector2(0, 300);
        Run("wait 0.1");
        Assert.Equal("ScrollView [scroll off]", Shown("ScrollView"));
        Assert.StartsWith("listContent [content y 0 ", Shown("listContent"));
        // Six imported sheets plus the first make seven rows, enough to overflow and turn
        // scrolling on.
        string items = string.Join(",", Enumerable.Repeat("{\"name\":\"S\",\"answers\":\"A\"}", 6));
        Run("click AddButton", "click jsonModeButton", $"type importInputField [{items}]", "click Confirm");
        Assert.Equal("ScrollView [scroll on]", Shown("ScrollView"));
    }

    [Fact]
    public void MarkPopupButtonsCloseItAndChangeNothing()
    {
        Create("A", "abc");
        // The popup is activated directly on its object; each of its two buttons must close it,
        // and neither may save a completed mark into MyExamData.
        host.app.markConfirmPanel.SetActive(true);
        Run("click ConfirmMarkToggle");
        Assert.Null(Shown("markConfirmPanel"));
        host.app.markConfirmPanel.SetActive(true);
        Run("click CloseMarkPopup");
        Assert.Null(Shown("markConfirmPanel"));
        Assert.DoesNotContain("\"isCompleted\":true", PlayerPrefs.GetString("MyExamData"));
    }
}
