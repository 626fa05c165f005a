/*
 * Lets the user turn and scale a loaded product model. Awake sets the rotation limits and the
 * per-platform speeds, then records the starting angles. Update turns the model each frame from
 * the rotation data read by GameCtrlBase, and OnGUI passes the zoom steps to Zoom. Yaw goes on the
 * model itself and pitch goes on its parent transform.
 */
using UnityEngine;

public class ProductObjectCtrl : GameCtrlBase
{

    private void Awake()
    {
        InitProductView();
    }


    private void InitProductView()
    {
        // Pitch is limited to ±89 degrees, and zoomMax and zoomMin bound the x scale that ZoomIn
        // and ZoomOut check.
        LimitRotate = true;
        Y_MaxLimit = 89;
        Y_MinLimit = -89;
        Daming = 10;
        zoomMax = 1.45f;
        zoomMin = 0.85f;
        // Android and iOS get a much smaller rotate speed than other platforms (0.28 against 4).
        if (Application.platform == RuntimePlatform.Android)
        {
            RotateSpeed = 0.28f;
            zoomSpeed = 0.04f;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
             
            RotateSpeed = 0.28f;
            zoomSpeed = 0.04f;
            
        }
        else
        {
            RotateSpeed = 4f;
            zoomSpeed = 0.05f;
        }
        // SetCameraAngle runs last, so AngleX and AngleY start from the model's current pose.
        CaculateScreenRate();
        SetCameraAngle();
    }

    // Update is called once per frame
    void Update ()
    {
        Rotate();
    }

    private void OnGUI()
    {
        Zoom(ZoomIn, ZoomOut);
    }


    private void Rotate()
    {
        // -1 means there is nothing to do, and only 1 applies a rotation; any other value is
        // ignored.
        int type = GetRotateDate();
        if (type == -1)
        {
            return;
        }
        else if (type == 1)
        {
            transform.localRotation = Quaternion.AngleAxis(AngleX, Vector3.up);//y轴物体旋转 
            Quaternion yRotation = Quaternion.Euler(AngleY, transform.parent.eulerAngles.y, transform.parent.eulerAngles.z);//Y轴相机旋转
            transform.parent.rotation = yRotation;

        }
    }

    private void ZoomIn()
    {
        
        if (transform.localScale.x < zoomMax)
        {
            // Scale is multiplied, so on mobile each step grows it by 4%: 1.0 becomes 1.04, then
            // 1.0816. The check runs before the step, so the scale can pass zoomMax by one step.
            transform.localScale *= 1 + zoomSpeed;
            
        }
    }

    private void ZoomOut()
    {
        if (transform.localScale.x > zoomMin)
        {
            transform.localScale *= 1 - zoomSpeed;
        }
    }


    public void SetCameraAngle()
    {
        AngleX = transform.localEulerAngles.y;
        // Rotate writes the pitch to the parent.
        AngleY = transform.parent != null ? transform.parent.eulerAngles.x : transform.localEulerAngles.x;
    }
}
