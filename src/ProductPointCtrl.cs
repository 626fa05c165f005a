/*
 * Screen marker for a product point. OnAwake finds its image, hooks its button to
 * ScreenPointBtnOnClick from ScreenPointBase and starts an endless pulse on the image, which
 * OnDestroy kills. GetPointDirectionInScreen reports which quarter of the screen the marker sits
 * in, so a panel can be placed beside it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ProductPointCtrl : ScreenPointBase
{
    private Transform productPointImage;
    private Button productPointBtn;
    private Tweener pointTweener;

    public override void OnAwake()
    {
        productPointImage = transform.Find("ProductPointImage");
        productPointBtn = GetComponent<Button>();
        RegisterButtonOnClick(productPointBtn, ScreenPointBtnOnClick);
        ProductPointScaleAnime();
    }


    /// <summary>
    /// 获取光标信息面板弹出的位置
    /// </summary>
    public PointDirection GetPointDirectionInScreen()
    {
        PointDirection pointDirection = PointDirection.None;

        // The marker's position is compared with half the screen size in pixels; on a 1080x1920
        // screen the centre is (540, 960), so a marker at (800, 300) is RightDown.
        Vector3 screenCenter = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
        Vector3 worldPos = transform.position;

        // A position exactly on either centre line matches no branch, so the result is None.
        if (worldPos.x > screenCenter.x && worldPos.y > screenCenter.y)
        {
            Debug.Log("在屏幕=右上方==");
            pointDirection = PointDirection.RightUp;
        }

        if (worldPos.x > screenCenter.x && worldPos.y < screenCenter.y)
        {
            Debug.Log("屏幕右下方===");
            pointDirection = PointDirection.RightDown;
        }

        if (worldPos.x < screenCenter.x && worldPos.y > screenCenter.y)
        {
            Debug.Log("屏幕左上方====");
            pointDirection = PointDirection.LeftUp;
        }

        if (worldPos.x < screenCenter.x && worldPos.y < screenCenter.y)
        {
            Debug.Log("屏幕左下方====");
            pointDirection = PointDirection.LeftDown;
        }
        return pointDirection;
    }



    /// <summary>
    /// 光标缩放动画
    /// </summary>
    private void ProductPointScaleAnime()
    {
        // Scales the image to 0.8 over 0.8 seconds and back, forever; SetAutoKill(false) keeps the
        // tween alive between loops so OnDestroy can kill it.
        pointTweener = productPointImage.DOScale(Vector3.one * 0.8f, 0.8f).SetAutoKill(false).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        pointTweener.Play();
    }

    private void OnDestroy()
    {
        pointTweener.Kill();
    }


}
