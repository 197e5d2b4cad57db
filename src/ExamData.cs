/// <summary>
/// One exam paper's name, answer string, progress index and two marks; the constructor sets only
/// the name and answers.
/// </summary>
[System.Serializable]
public class ExamData
{
    public string examName;       // 試卷名稱
    public string answerKey;      // 答案文本 (例如 "ABCD...")
    public int lastQuestionIndex; // 上次做到的題目索引
    public bool isFinished;       // 是否標記為已完成
    public bool isCompleted;      // 打勾視窗的標記

    public ExamData(string name, string answers)
    {
        examName = name;
        answerKey = answers;
    }
}
