/*
 * This lets a list row be dragged vertically inside its parent, swaps it with siblings it comes
 * near, and saves the new order on release. OnPointerDown must run first, because it caches the
 * home position, the parent and the child count that OnDrag and OnPointerUp rely on. The static
 * isDragEnabled switch gates all three handlers for every instance at once. The static
 * isDraggingItem flag tells other code that a drag is in progress until shortly after release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragController : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [Header("全域開關")]
    public static bool isDragEnabled = false; // 全場共用同一個開關
    
    // 新增：是否在拖曳的狀態
    public static bool isDraggingItem = false;
    [Header("物件參照")]
    public RectTransform currentTransform;
    GameObject mainContent;
    Vector3 originalPosition;
    int totalChild;
    public static void ToggleGlobalDrag()
    {
        isDragEnabled = !isDragEnabled;
        // A drag cut off by the toggle never reaches the reset in OnPointerUp.
        isDraggingItem = false;
        Debug.Log("拖曳模式狀態: " + isDragEnabled);
    }

    void Update()
    {
    }

    public void OnPointerDown(PointerEventData eventData) 
    { 
        if (!isDragEnabled) return;

        // 記錄原始位置
        originalPosition = currentTransform.position;
        mainContent = currentTransform.parent.gameObject;
        totalChild = mainContent.transform.childCount;
    }



    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragEnabled) return;
        // The flag is set only here and not in OnPointerDown, so a press and release without
        // movement never raises it.
        isDraggingItem = true; 
        // 1. 讓自己跟隨手機/滑鼠
        currentTransform.position = new Vector3(currentTransform.position.x, eventData.position.y, currentTransform.position.z);

        // --- 核心邏輯：尋找鄰居並交換 ---
        for (int i = 0; i < totalChild; i++)
        {
            // 排除自己
            if (i == currentTransform.GetSiblingIndex()) continue;

            // The distance is measured between world positions and truncated to int, so a gap of
            // 40.9 counts as 40 and still triggers a swap.
            Transform target = mainContent.transform.GetChild(i);
            // Children with exactly this name are skipped, so the add button is never swapped with
            // a dragged row.
            if(target.name == "AddButton")
                continue;
            // 計算距離：如果自己拖到某個目標的距離小於 40 (半格高度)
            if ((int)Vector3.Distance(currentTransform.position, target.position) <= 40)
            {
                // 暫存目標原始位置
                Vector3 targetOriginalPos = target.position;

                // 【瞬間交換】
                // 1. 讓目標瞬間移動到"我原本所在的路徑" (原地交換)
                target.position = new Vector3(target.position.x, originalPosition.y, target.position.z);

                // 2. 讓自己瞬間跑到"目標原本所在的路徑"
                currentTransform.position = new Vector3(currentTransform.position.x, targetOriginalPos.y, currentTransform.position.z);

                // 3. 【關鍵】在 Hierarchy 中交換順序
                // 這樣 VerticalLayoutGroup 才會承認這個順序
                currentTransform.SetSiblingIndex(target.GetSiblingIndex());

                // 4. 更新我的「回家座標」為目標的座標 (因為現在我站在那裡了)
                originalPosition = currentTransform.position;
            }
        }
    }

    // 4. 放開時：回復位置 + 存檔
public void OnPointerUp(PointerEventData eventData)
    {
        if (!isDragEnabled) return;

        // 1. 回復位置 (Layout 會自動幫你吸附)
        currentTransform.position = originalPosition;

        // 2. 【關鍵】執行存檔
        // 從場景中找到 AppManager
        AppManager manager = FindObjectOfType<AppManager>();
        if (manager != null)
        {
            manager.SaveData(); // 呼叫存檔函式
            Debug.Log("拖曳結束，已自動儲存新順序！");
        }
        
        // Invoke finds ResetDragFlag by its name string, so renaming that method breaks the reset
        // without a compile error.
        Invoke("ResetDragFlag", 0.1f); // 延遲 0.1 秒讓文字格(ExamButton)讀取
    }
    void ResetDragFlag()
    {
        isDraggingItem = false;
    }
}
