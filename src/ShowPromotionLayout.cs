/*
 * Enlarges a grid layout's cells at start according to how the root canvas scaler matches width or
 * height.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowPromotionLayout : MonoBehaviour {

    private CanvasScaler scaler;

    private void Awake()
    {
        scaler = GameObject.Find("PanelRootCanvas").GetComponent<CanvasScaler>();
    }
    // Use this for initialization
    void Start ()
    {
        AdjustLayoutSize();
    }

    /// <summary>
    /// 调整
    /// </summary>
    private void AdjustLayoutSize()
    {
        GridLayoutGroup gridLayout = transform.GetComponent<GridLayoutGroup>();
        Debug.Log("scaler===" + scaler.transform.name + scaler.matchWidthOrHeight);
        // At match 0 (width) the cells keep their authored size.
        if (scaler.matchWidthOrHeight == 0)
        {
            return;
        }

        // Each side is multiplied by 2 - match: at 1 the size is unchanged, and at 0.5 a 100x80
        // cell becomes 150x120.
        float newCellSizeWidth = gridLayout.cellSize.x +  gridLayout.cellSize.x * (1 - scaler.matchWidthOrHeight);
        float newCellSizeHight = gridLayout.cellSize.y + gridLayout.cellSize.y * (1 - scaler.matchWidthOrHeight);

        gridLayout.cellSize = new Vector2(newCellSizeWidth, newCellSizeHight);

        Debug.Log("调整Layout大小====" + gridLayout.cellSize);
    }
}
