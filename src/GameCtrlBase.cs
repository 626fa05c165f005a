/*
 * Turns touch or mouse input into panorama rotation angles and pinch or scroll zoom calls for
 * derived controllers. GetRotateDate scales each drag by screenRate and accumulates it into AngleX
 * and AngleY, clamping the vertical angle when LimitRotate is set; Zoom calls the supplied zoomIn
 * or zoomOut actions and blocks rotation while two fingers are down. CaculateScreenRate must run
 * before dragging, since screenRate otherwise stays 0 and every drag adds nothing.
 */
using LitJson;
using System;
using UnityEngine;

public class GameCtrlBase : Base {
    public float RotateSpeed;           //360全景图缩放速度
    public float Y_MaxLimit;
    public float Y_MinLimit;
    public float Daming;
    public float AutoRotateSpeed;       //360全景图自动旋转速度
    internal float dirX, dirY;
    internal float AngleX;
    internal float AngleY;

    internal float screenRate;

    internal Vector2 oldPosition1, oldPosition2 = new Vector2();
    internal Vector2 tempPosition1, tempPosition2 = new Vector2();

    public float zoomMax;               //拉近限制
    public float zoomMin;               //拉远限制
    public float zoomSpeed;             //缩放速度
    private bool isZooming = false;

    public bool LimitRotate = true;    //限制上下旋转
    private bool canRotate = true;

    internal void CaculateScreenRate()      //计算手机屏幕的缩放率
    {
        // Drags are normalised to a 1080-pixel-wide screen: at 540 wide the rate is 2, so a
        // 10-pixel drag counts as 20.
        float baseScreenX = 1080;
        float currScreenX = Screen.width;
        if (currScreenX != 0)
        {
            screenRate = baseScreenX / currScreenX;
        }
        else
        {
            screenRate = 1;
        }
       }

    //返回转动对应的数据
    public int GetRotateDate()
    {
        // Returns -1 while a pinch is in progress, 1 when mouse or single-touch input was handled,
        // 0 otherwise.
        if (!canRotate)
        {
            return -1;
        }

        // Mouse dragging works only in the Windows editor; devices use the single-touch branch.
        if (Input.GetMouseButton(0) && Application.platform == RuntimePlatform.WindowsEditor)
        {
            dirX = Input.GetAxis("Mouse X");        //移动的距离
            dirY = Input.GetAxis("Mouse Y");
            RefreshRotateAngle();
        }
        else if (Input.touchCount == 1 && (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
        {
            Debug.Log("Input.touches[0].phase==" + Input.touches[0].phase);
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                // A new touch clears the deltas without moving the view, so the first frame of a
                // drag adds no rotation.
                dirX = 0;
                dirY = 0;
            }
            else if (Input.touches[0].phase == TouchPhase.Moved)
            {
                Debug.Log("Touch_Moved");
                dirX = Input.GetTouch(0).deltaPosition.x;
                dirY = Input.GetTouch(0).deltaPosition.y;
                RefreshRotateAngle();
            }
        }
        else
        {
            return 0;
        }
        return 1;
    }

    //计算转动的角度
    void RefreshRotateAngle()
    {
        dirX = CaculateRelateData(dirX);
        dirY = CaculateRelateData(dirY);
        CaculateRotateAngle();          //记录下转动物体角度 
    }

    internal float CaculateRelateData(float originalData)
    {
        return originalData * screenRate;
    }

    void CaculateRotateAngle()
    {
        // Dragging right lowers AngleX and dragging up raises AngleY: dirX 20 at RotateSpeed 0.1
        // lowers AngleX by 2.
        AngleX += -dirX * RotateSpeed;
        AngleY -= -dirY * RotateSpeed;     //记录
        if (LimitRotate)
        {
            AngleY = ClampAngle(AngleY, Y_MinLimit, Y_MaxLimit);
        }
    }

    float ClampAngle(float angle, float min, float max)   //限制角度
    {
        // Wraps at most once each way, then folds angles above 270 to negative: 300 becomes -60
        // and 400 becomes 40 before clamping.
        if (angle < -360)
        {
            angle += 360;
        }
        if (angle > 360)
        {
            angle -= 360;
        }
        if (angle > 270)
        {
            angle -= 360;
        }

        return Mathf.Clamp(angle, min, max);
    }

    internal void Zoom(Action zoomIn, Action zoomOut)
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 1)
            {
                // Event.current is set by Unity only during OnGUI, so this method expects to be
                // called from there.
                Debug.Log("Hospital Zoom : event type is: " + Event.current.type);
                isZooming = true;
                canRotate = false;
                // Start points are recorded only on MouseDown and not refreshed on each move, so
                // every move compares against the gesture's start.
                if (Event.current.type == EventType.MouseDown)
                {
                    Debug.Log("record old pos");
                    oldPosition1 = Input.GetTouch(0).position;
                    oldPosition2 = Input.GetTouch(1).position;
                }

                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    Debug.Log("record new pos");
                    tempPosition1 = Input.GetTouch(0).position;
                    tempPosition2 = Input.GetTouch(1).position;

                    if (isEnlarge(oldPosition1, oldPosition2, tempPosition1, tempPosition2))
                    {
                        zoomIn();
                    }
                    else
                    {
                        zoomOut();
                    }
                }
            }
            // Rotation resumes only after every finger has lifted, not when one of two lifts.
            if (isZooming && Input.touchCount == 0)
            {
                isZooming = false;
                canRotate = true;
            }
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                zoomOut();
            }
            if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                zoomIn();
            }
        }
    }

    private bool isEnlarge(Vector2 op1, Vector2 op2, Vector2 tp1, Vector2 tp2)
    {
        //函数传入上一次触摸两点的位置与本次触摸两点的位置计算出用户的手势
        float leng1 = Mathf.Sqrt((op1.x - op2.x) * (op1.x - op2.x) + (op1.y - op2.y) * (op1.y - op2.y));
        float leng2 = Mathf.Sqrt((tp1.x - tp2.x) * (tp1.x - tp2.x) + (tp1.y - tp2.y) * (tp1.y - tp2.y));
        // Fingers 100 pixels apart at the start and 150 now give true; equal spacing counts as
        // zoom out.
        if (leng1 < leng2)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

}
