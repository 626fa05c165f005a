/*
 * Sets the CanvasScaler's width/height match at startup from the screen's aspect ratio, measured
 * against a 720x1280 portrait design; landscape screens leave the scaler unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdaptionUI : MonoBehaviour {

    public AdaptionUI()
    {

    }
    private void Awake()
    {
            float DesignWidth = 720;
            float DesignHeight = 1280;
            float Matchpar = 0;//高度按高度匹配
            float scrwidth = Screen.width;
            float scrheigh = Screen.height;

            //如果是竖屏
            if (scrheigh > scrwidth)
            {
                float DesignScaler = DesignWidth / DesignHeight;//设计时屏幕比例
                float scrscaler = scrwidth / scrheigh;//实际的屏幕比
                // Example: a 1080x1920 screen gives 0.5625, equal to the design ratio, so Matchpar
                // stays 0 and width is matched; 1536x2048 gives 0.75, so Matchpar = 0.5625/0.75 =
                // 0.75, above 0.5, and height is matched.
                if (scrscaler > DesignScaler)
                {
                    Matchpar = DesignScaler / scrscaler;
                }
                CanvasScaler cans = GetComponent<CanvasScaler>();
                if (Matchpar == 0)
                {
                    cans.matchWidthOrHeight = 0;
                }
                else if (Matchpar > 0.5f)
                {
                    cans.matchWidthOrHeight = 1;
                }
                else
                {
                    cans.matchWidthOrHeight = 0.5f;
                }
            }
    }
}
