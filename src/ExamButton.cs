/*
 * This shows a row's title and fits it within 740 width units by cutting characters from the end
 * and appending "..." until it fits. Widths come from a TextGenerator using titleText's own
 * generation settings, so the measurement uses the displayed text's font, size and style.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExamButton : MonoBehaviour
{
    [Header("UI 參照")]
    public Text titleText;
    public Text progressText;
    public Button mainButton;
    public Button deleteButton;
    
    [Header("新增：打勾按鈕元件")]
    public Button markButton;   // 拖入那個透明的打勾按鈕
    public Image markImage;     // 拖入那個打勾圖片(最後一個子物件)
    
    [HideInInspector]
    public ExamData myData;
    
    [Header("編輯按鈕 (原匯出按鈕)")]
    public Button exportButton; // 這是給「編輯按鈕」用的
    public GameObject greenBlock; // 原本只有匯出按鈕會動畫
    [Header("長度偵測設定 (新增)")]
    private float maxWidth = 740f;
    /// <summary>
    /// Empty or short text fits at once and is shown whole. If even one character plus "..." is too
    /// wide, the loop ends without assigning, and titleText keeps whatever it showed before.
    /// </summary>
    public void SetTitle(string fullText)
    {
    
        // 1. 如果原本的字就短 (沒超過 740)，直接顯示
        if (GetTextWidth(fullText) <= maxWidth)
        {
            titleText.text = fullText;
            return;
        }

        // 2. 開始一個字一個字往回刪，直到刪完後剛好放得下 740 內
        for (int i = fullText.Length - 1; i > 0; i--)
        {
            // 3. 假裝字被切掉了一部分 + 加上 "..."
            // 例如："教育學系講...(切掉)...力"
            // 在後面加上 "..." 變成 "教育學系講..."
            string tryText = fullText.Substring(0, i) + "...";

            // 4. 問演算法：切掉 + 變成三個點後，寬度是多少？
            if (GetTextWidth(tryText) <= maxWidth)
            {
                // 5. 找到了！這就是剛剛那個剛剛好的結果
                titleText.text = tryText;
                // Because i counts down from Length - 1, the first fit is the longest prefix that
                // fits. For example, a 30-character title tries 29 characters plus "..." first,
                // then 28.
                return; // 結束
            }
        }
    }
    // 這個函式不會改變文字，它只負責「算數」
    float GetTextWidth(string text)
    {
        // 1. 建立一個「測量器」(TextGenerator)
        TextGenerator generator = new TextGenerator();
        
        // 2. 取得你文字元件 (titleText) 的原始設定
        // 這樣它才知道你的文字要用什麼字體(粗體/斜體)、大小是多少、或是要不要自動換行
        // 傳入的 Vector2 是「預設高度限制」，通常給個超大數值即可，讓它單行算到底
        TextGenerationSettings settings = titleText.GetGenerationSettings(new Vector2(9999, 9999));

        // 3. 告訴測量器：請算算看「這段文字」如果套用這些設定，總共需要多長？
        return generator.GetPreferredWidth(text, settings);
    }
}
