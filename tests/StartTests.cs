/*
 * Runs Host.Main itself with console input and output swapped for string buffers, checking printed
 * screens and that a saved sheet outlives a restart.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : AppTest
{
    string Main(string input)
    {
        // Start comes first, so each call begins like a new process over the same saved data.
        Start();
        var output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        Host.Main();
        return output.ToString();
    }

    [Fact]
    public void CreatedSheetIsListedAndStillThereAfterANewStart()
    {
        string screen = Main("click AddButton\ntype nameInput Math\ntype answerInput abcdefg\nclick Confirm\n");
        Assert.Contains("answerInput [input \"ABCDE FG\" caret 8]", screen);
        // Only the screen printed after the last echoed command is searched, with the title and
        // progress lines adjacent in the row.
        Assert.Contains("titleText \"Math\"\n            progressText \"(1/7)\"", screen.Substring(screen.LastIndexOf("> click Confirm")));
        Assert.Contains("\"answerKey\":\"ABCDEFG\"", PlayerPrefs.GetString("MyExamData"));

        screen = Main("");
        Assert.Contains("titleText \"Math\"\n            progressText \"(1/7)\"", screen);
    }

    [Fact]
    public void QuitEndsTheRun()
    {
        // No echo of the line after Quit shows Main stopped reading input.
        string screen = Main("click Quit\nclick AddButton\n");
        Assert.DoesNotContain("> click AddButton", screen);
    }
}
