/*
 * Covers creating, editing, deleting, importing and exporting answer sheets on the home list
 * through the host's commands and the saved MyExamData prefs. Sheets are entered through the
 * keyboard form or by pasting a JSON array into the import box, then checked on screen, in the
 * clipboard and again after Start rebuilds the host from saved data. One test round-trips an
 * export by pasting the clipboard text back into the import box.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class SheetTests : AppTest
{
    [Fact]
    public void StartListsSavedSheetsInOrderWithAddRowLastAndHeader()
    {
        Create("A", "abc");
        Create("B", "abcd");
        // After Start, rows return in creation order; the second row, B with four answers, shows
        // (1/4), and the add row is the last line.
        Start();
        Assert.Equal(new[] { "titleText \"A\"", "titleText \"B\"" }, Titles());
        Assert.Equal("progressText \"(1/4)\"", Shown("progressText", 2));
        Assert.EndsWith("AddButton [button]", host.Screen().TrimEnd());
        Assert.Equal("textedit \"MCcheck卷王\"", Shown("textedit"));
    }

    [Fact]
    public void EnterChecksBothFieldsThenSaves()
    {
        // Return on an empty form puts a hint under each empty field instead of a tip.
        Run("click AddButton", "key Return");
        Assert.Equal("nameHintText \"請輸入試卷名稱\"", Shown("nameHintText"));
        Assert.Equal("answerHintText \"請輸入答案內容\"", Shown("answerHintText"));
        // Filling only the name clears its hint while the answer hint stays, and nothing is saved
        // yet.
        Run("type nameInput Math", "key Return");
        Assert.Equal("nameHintText \"\"", Shown("nameHintText"));
        Assert.Equal("answerHintText \"請輸入答案內容\"", Shown("answerHintText"));
        Assert.False(PlayerPrefs.HasKey("MyExamData"));

        // With both fields filled Return saves, and the form title is reset to its create wording
        // for the next use.
        Run("type answerInput ab", "key Return");
        Assert.Equal("titleText \"Math\"", Shown("titleText"));
        Assert.Equal("新增試卷", host.app.textchange.text);
    }

    [Fact]
    public void ConfirmWithAnEmptyFieldShowsTipAndSavesNothing()
    {
        // Confirm, unlike Return, reports a missing field with a tip, and it also saves nothing.
        Run("click AddButton", "type nameInput Math", "click Confirm");
        Assert.Equal("tipText \"請輸入考卷名稱與答案\"", Shown("tipText"));
        Assert.False(PlayerPrefs.HasKey("MyExamData"));
    }

    [Fact]
    public void KeyboardKeysGoInAtTheCaretAcrossTheSpace()
    {
        // On-screen keys insert uppercase letters at the caret, and a space follows the fifth
        // answer, so the next A lands as "ABCDE A" with caret 7; Backspace from "ABCDE AB" at
        // caret 8 goes back to caret 7, and Clear empties the field to caret 0.
        Run("click AddButton", "click A", "click B", "click C");
        Assert.Equal("answerInput [input \"ABC\" caret 3]", Shown("answerInput"));
        Run("click D", "click E", "click A");
        Assert.Equal("answerInput [input \"ABCDE A\" caret 7]", Shown("answerInput"));
        Run("click B");
        Assert.Equal("answerInput [input \"ABCDE AB\" caret 8]", Shown("answerInput"));
        Run("click Backspace");
        Assert.Equal("answerInput [input \"ABCDE A\" caret 7]", Shown("answerInput"));
        Run("click Clear");
        Assert.Equal("answerInput [input \"\" caret 0]", Shown("answerInput"));
    }

    [Fact]
    public void LongTitlesAreCutToTheLongestPrefixThatFits()
    {
        // 37 narrow characters fit whole; 38 are cut to 34 plus "...", again 37 characters, and 19
        // wide ones to 17 plus "...". Substring works here because every character repeats, so the
        // tail equals the prefix.
        string fits = new string('a', 37), tooLong = new string('b', 38), wide = new string('試', 19);
        Run("click AddButton", "click jsonModeButton",
            $"type importInputField [{{\"name\":\"{fits}\",\"answers\":\"A\"}},{{\"name\":\"{tooLong}\",\"answers\":\"A\"}},{{\"name\":\"{wide}\",\"answers\":\"A\"}}]",
            "click Confirm");
        Assert.Equal(new[] { $"titleText \"{fits}\"", $"titleText \"{tooLong.Substring(4)}...\"", $"titleText \"{wide.Substring(2)}...\"" }, Titles());
    }

    [Fact]
    public void EditChangesTheSameRowAndOpenCreateStartsEmpty()
    {
        Create("Math", "abcdefg");
        // exportButton opens the row in edit mode with both fields filled, the key spaced as
        // "ABCDE FG", and both mode buttons greyed so an edit cannot switch to JSON import.
        Run("click exportButton");
        Assert.Equal("nameInput [input \"Math\" caret 4]", Shown("nameInput"));
        Assert.Equal("ABCDE FG", host.app.answerInput.text);
        Assert.Equal("textchange \"編輯試卷\"", Shown("textchange"));
        Assert.Equal("keyboardModeButton [button greyed]", Shown("keyboardModeButton"));
        Assert.Equal("jsonModeButton [button greyed]", Shown("jsonModeButton"));

        // Typing adds to the name after "Math"; the edit replaces the row in place instead of
        // adding one, and the two-answer key shows (1/2), also after Start.
        Run("type nameInput 2", "click Clear", "click A", "click B", "click Confirm");
        Assert.Equal(new[] { "titleText \"Math2\"" }, Titles());
        Assert.Equal("progressText \"(1/2)\"", Shown("progressText"));
        Start();
        Assert.Equal(new[] { "titleText \"Math2\"" }, Titles());

        // A cancelled edit must not carry into the next create: AddButton opens with empty fields
        // and JSON mode available again.
        Run("click exportButton", "click Cancel", "click AddButton");
        Assert.Equal("jsonModeButton [button]", Shown("jsonModeButton"));
        Assert.Equal("nameInput [input \"\" caret 0]", Shown("nameInput"));
    }

    [Fact]
    public void DeleteAsksThenRemovesTheRowAndTheSavedSheet()
    {
        Create("A", "abc");
        Create("B", "abc");
        // The first row's deleteButton names sheet A in the prompt, and closing the popup deletes
        // nothing.
        Run("click deleteButton");
        Assert.Equal("deleteMessageText \"確定要刪除「A」這份試卷嗎？\"", Shown("deleteMessageText"));
        Run("click CloseDeletePopup");
        Assert.Equal(2, Titles().Length);

        // Return confirms, removing A from the list and, as the check after Start shows, from
        // saved data.
        Run("click deleteButton", "key Return");
        Assert.Null(Shown("deletePopup"));
        Assert.Equal(new[] { "titleText \"B\"" }, Titles());
        Start();
        Assert.Equal(new[] { "titleText \"B\"" }, Titles());
    }

    [Fact]
    public void ExportCopiesAJsonArrayOfSheets()
    {
        Create("A", "abc");
        Create("B", "ab");
        // One Next and Back saves lastIndex 1 for A; ExportAll copies every sheet with its key
        // under answers, while saved data stores it as answerKey.
        Run("click mainButton", "click Next", "click Back", "click ExportAll");
        var all = JArray.Parse(GUIUtility.systemCopyBuffer);
        Assert.Equal("[{\"name\":\"A\",\"answers\":\"ABC\",\"lastIndex\":1},{\"name\":\"B\",\"answers\":\"AB\",\"lastIndex\":0}]",
            all.ToString(Newtonsoft.Json.Formatting.None));

        // The single export is called directly with the first ExamRow's data and still wraps that
        // sheet in a one-item array.
        host.app.ExportSingleDataToClipboard(host.app.listContent.Cast<Transform>().First(t => t.name == "ExamRow(Clone)").GetComponent<ExamButton>().myData);
        Assert.Equal("[{\"name\":\"A\",\"answers\":\"ABC\",\"lastIndex\":0}]",
            JArray.Parse(GUIUtility.systemCopyBuffer).ToString(Newtonsoft.Json.Formatting.None));
    }

    [Fact]
    public void ImportAddsEachItemAndAnExportRoundTrips()
    {
        // Items with no lastIndex are accepted, and a success tip follows the import.
        Run("click AddButton", "click jsonModeButton",
            "type importInputField [{\"name\":\"A\",\"answers\":\"ABC\",\"lastIndex\":2},{\"name\":\"B\",\"answers\":\"AB\"}]", "click Confirm");
        Assert.Equal(new[] { "titleText \"A\"", "titleText \"B\"" }, Titles());
        Assert.Equal("progressText \"(1/3)\"", Shown("progressText"));
        Assert.Equal("tipText \"匯入成功！\"", Shown("tipText"));

        // Pasting the ExportAll clipboard into the import box appends copies of both sheets,
        // giving four rows after Start.
        Run("click CloseTip", "click ExportAll", "click AddButton", "click jsonModeButton", "paste importInputField", "click Confirm");
        Start();
        Assert.Equal(new[] { "titleText \"A\"", "titleText \"B\"", "titleText \"A\"", "titleText \"B\"" }, Titles());
    }

    [Fact]
    public void ImportOfMalformedOrEmptyJsonAddsNothing()
    {
        // A cut-off array gives the failure tip with the parser's message appended and adds no
        // row.
        Run("click AddButton", "click jsonModeButton", "type importInputField [{\"name\":", "click Confirm");
        Assert.StartsWith("tipText \"匯入失敗，請檢查 JSON 格式：", Shown("tipText"));
        Assert.Empty(Titles());

        // An empty box gets its own prompt instead of a parse error.
        Run("click CloseTip", "click AddButton", "click jsonModeButton", "click Confirm");
        Assert.Equal("tipText \"請輸入 JSON 內容\"", Shown("tipText"));

        // Switching back to keyboard mode after failed imports still creates sheets normally.
        Run("click CloseTip", "click keyboardModeButton", "type nameInput K", "type answerInput ab", "click Confirm");
        Assert.Equal(new[] { "titleText \"K\"" }, Titles());
    }

    [Fact]
    public void CancelGoesHomeEmptiesTheJsonBoxAndLeavesJsonMode()
    {
        // Cancel must leave JSON mode: the import box is emptied and panel1, not panel2, is active
        // again, so the next Create uses the keyboard form.
        Run("click AddButton", "click jsonModeButton", "type importInputField [", "click Cancel");
        Assert.NotNull(Shown("homePanel"));
        Assert.Equal("", host.app.importInputField.text);
        Assert.True(host.app.panel1.activeSelf);
        Assert.False(host.app.panel2.activeSelf);

        Create("K", "ab");
        Assert.Equal(new[] { "titleText \"K\"" }, Titles());
    }
}
