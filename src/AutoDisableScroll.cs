/*
 * Each frame, this turns off vertical scrolling and pins the content back to y zero when the
 * content is shorter than the viewport, and turns scrolling back on otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoDisableScroll : MonoBehaviour
{
    public ScrollRect scrollRect;
    public RectTransform content;
    public RectTransform viewport;

    void Update()
    {
        // 比較內容高度與可視區域高度
        if (content.rect.height < viewport.rect.height)
        {
            scrollRect.vertical = false;
            
            // 強制歸零位置 (保险起见)，防止殘留的位移
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0);
        }
        else
        {
            scrollRect.vertical = true;
        }
    }
}
