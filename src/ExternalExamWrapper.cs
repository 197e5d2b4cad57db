using System.Collections.Generic;

[System.Serializable]
public class SaveWrapper
{
    /// <summary>
    /// JsonUtility cannot serialize a bare list at the top level, so the exam list is wrapped in an
    /// object field.
    /// </summary>
    public List<ExamData> exams;
}

[System.Serializable]
public class ExternalExamFormat {
    public string name;     // 考試名稱
    public string answers;  // 答案文本 (例如 "ABCD...")
    public int lastIndex;   // 上次看到的題目索引 (如果舊檔案沒這欄，會自動補0)
}

[System.Serializable]
public class ExternalExamWrapper {
    public ExternalExamFormat[] Items; // 對應 JSON 陣列
}
