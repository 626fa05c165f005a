/*
 * Gives panorama camera controllers access to the device camera and gyroscope. Opening the camera
 * awaits WebCam permission, picks back and front device indices, then starts a WebCamTexture and
 * reports success through a callback after a fixed delay; current remembers which texture
 * GetWebCamera and CloseWebCamTexture act on. The gyroscope path needs InitGyro before
 * OpenGyroscope, after which subclasses call GyroVector each frame; a short warm-up, a check for
 * an unreported attitude and a one-time offset keep the view from jumping when the sensor takes
 * over.
 */
using System;
using System.Collections;
using UnityEngine;

public class CameraBase : GameCtrlBase
{
    public static bool IsCanRotateOnUI { get; set; }

    private Gyroscope gyroscope; //陀螺仪控制
    private float delt_y = 0;
    private float delt_x = 0;
    [HideInInspector]
    public bool cacu = false;

    /// <summary>
    /// Scratch transform that turns the raw attitude into Euler angles; InitGyro creates it as a
    /// scene object named CurrGyroAngle.
    /// </summary>
    protected Transform recordGyroAngles;     //物体上记录初始角度

    /// <summary>
    /// Indices into WebCamTexture.devices, -1 while unknown; CheckWebCam fills back and front, and
    /// current marks the texture that is playing.
    /// </summary>
    private int back = -1;
    private int front = -1;
    private int current = -1;

    WebCamTexture _webcamTexFront; //前置摄像头纹理
    WebCamTexture _webcamTexBack;  //后置摄像头纹理
    private bool isCanGyro = false;
    protected bool GyroTouchMove = false; //配合触摸事件是否可以陀螺仪操作
    private bool getGyroWrong = true;

    public void OpenWebCamTexture(Action<bool> callback)
    {
        StartCoroutine(_StartWebCamTex(callback));
    }

    public void OpenWebCamTexture(bool isopengyro, Action<bool> callback)
    {
        if (isopengyro)
        {
            OpenGyroscope();  //同时打开陀螺仪和摄像头
        }

        StartCoroutine(_StartWebCamTex(callback));
    }

    //关闭摄像头
    public void CloseWebCamTexture()
    {
        Debug.Log("关闭摄像头===");
        // Only the texture selected by current is stopped; both references are then dropped, so a
        // later open builds a fresh texture.
        WebCamTexture wbt = GetWebCamera();
        if (wbt != null)
        {
            Debug.Log("停止摄像头===");
            wbt.Stop();
        }
        wbt = null;
        _webcamTexBack = null;
        _webcamTexFront = null;
    }

    //获取当前摄像头
    public WebCamTexture GetWebCamera()
    {
        Debug.Log("当前设备下标====" + current);
        WebCamTexture wb = null;
        if (current == back)
        {
            wb = _webcamTexBack;
        }
        else if (current == front)
        {
            wb = _webcamTexFront;
        }

        return wb;
    }

    IEnumerator _StartWebCamTex(Action<bool> callback)
    {
        // Yields until the permission request resolves; CheckWebCam then fills the device indices,
        // and any failure reports false to the callback.
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (Application.HasUserAuthorization(UserAuthorization.WebCam) && CheckWebCam())
        {
            StartCoroutine(OpenBackCamera(callback));
        }
        else
        {
            Debug.Log("未获取权限==");
            callback(false);
        }
    }

    //检查是否有WebCam
    bool CheckWebCam()
    {
        WebCamDevice[] devices = WebCamTexture.devices;
        if (devices.Length <= 0)
        {
            return false;
        }
        else if (devices.Length == 1)
        {
            // A single camera is always treated as the back one, leaving front as it was.
            back = 0;
        }
        else
        {
            // Front takes the last front-facing index and back the first other one; with a
            // front-facing camera at 0 and a rear one at 1, front is 0 and back is 1.
            for (int i = 0; i < devices.Length; i++)
            {
                if (devices[i].isFrontFacing)
                {
                    front = i;
                }
                else if (back == -1)
                {
                    back = i;
                }
            }
            if (front == -1)
            {
                front = back + 1;
            }
        }
        return true;
    }

    //开启后置摄像头
    IEnumerator OpenBackCamera(Action<bool> callback)
    {
        if (back == -1)
        {
            callback(false);
            Debug.Log("没有相机==");
            yield break;
        }

        // Both textures are stopped before a new one is created, so the new texture is the only
        // one playing.
        current = back;
        if (_webcamTexFront != null && _webcamTexFront.isPlaying)
        {
            _webcamTexFront.Stop();
        }
        if (_webcamTexBack != null && _webcamTexBack.isPlaying)
        {
            _webcamTexBack.Stop();
        }
        int fps = 60;
        int height = 960;
        int width = 720;

        // Requests 960 wide by 720 tall at 60 fps; the device may pick a nearby size.
        _webcamTexBack = new WebCamTexture(WebCamTexture.devices[current].name, height, width, fps);
        Debug.Log(string.Format("========= wct width is: {0}, wct height is: {1}", _webcamTexBack.width, _webcamTexBack.height));
        Debug.Log(string.Format("------screen width is: {0}, screen height is: {1}", Screen.width, Screen.height));
        _webcamTexBack.wrapMode = TextureWrapMode.Repeat;
        _webcamTexBack.Play();
        yield return new WaitForSeconds(0.4f);  //开启摄像头  0.4s时间开启，可能会用时更久
        callback(true);
    }

    //开启前置摄像头
    IEnumerator OpenFrontCamera(Action<bool> callback)
    {
        // With no front camera found, the back camera is opened instead and reports to the same
        // callback.
        if (front == -1)
        {
            StartCoroutine(OpenBackCamera(callback));
            yield break;
        }
        current = front;
        if (_webcamTexBack != null && _webcamTexBack.isPlaying)
        {
            _webcamTexBack.Stop();
        }
        if (_webcamTexFront != null && _webcamTexFront.isPlaying)
        {
            _webcamTexFront.Stop();
        }

        int fps = 60;
        int height = 960;
        int width = 720;
        _webcamTexFront = new WebCamTexture(WebCamTexture.devices[current].name, width, height, fps);
        _webcamTexFront.Play();
        yield return new WaitForSeconds(0.4f);  //开启摄像头  0.4s时间开启，可能会用时更久
        callback(true);
    }


    /**----------------------陀螺仪调用----------------------**/


    /// <summary>
    ///  初始化陀螺仪
    /// </summary>
    public void InitGyro()
    {
        // The sensor starts disabled; OpenGyroscope enables it and relies on this field being set
        // here first.
        if (gyroscope == null)
        {
            gyroscope = Input.gyro;
            isCanGyro = false;
            gyroscope.enabled = false;
        }

        if (recordGyroAngles == null)      //初始化陀螺仪记录变量
        {
            recordGyroAngles = (new GameObject("CurrGyroAngle")).transform;
        }    
    }

    //触发陀螺仪
    protected void GyroVector(Transform target)
    {
        if (gyroscope != null && gyroscope.enabled)
        {
            // Negates the x and y angles and then pitches 90 degrees about the local x axis; an
            // identity attitude ends as (90, 0, 0).
            Vector3 angles = gyroscope.attitude.eulerAngles;
            angles = new Vector3(-angles.x, -angles.y, (angles.z));
            target.eulerAngles = angles;
            target.Rotate((Vector3.right) * 90);
        }
    }

    protected void GyroVector(Transform target, Vector3 currCam)
    {
        if (gyroscope != null && gyroscope.enabled)
        {
            Vector3 angles = gyroscope.attitude.eulerAngles;
            angles = new Vector3(-angles.x, -angles.y, (angles.z));
            recordGyroAngles.eulerAngles = angles;
            recordGyroAngles.Rotate((Vector3.right) * 90);
            // Returns until the 0.15 second warm-up in IGyroCtrl has passed.
            if (!isCanGyro)
            {
                return;
            }

            // An exact (90, 0, 0) is what the identity attitude produces, so such frames are
            // skipped until a real reading arrives; after that this check is never made again.
            if (getGyroWrong)
            {
                if (recordGyroAngles.eulerAngles.Equals(Vector3.right * 90))
                {
                    return;
                }
            }
            this.getGyroWrong = false;
            // Runs once per calibration; setting cacu back to false makes the next frame recompute
            // the offsets.
            if (!cacu)
            {
                cacu = true;
                Clculate_Delt_y(currCam);
            }
            // x and y follow the sensor relative to the calibration moment, while z comes straight
            // from it.
            target.eulerAngles = new Vector3(recordGyroAngles.eulerAngles.x + delt_x, recordGyroAngles.eulerAngles.y + delt_y, recordGyroAngles.eulerAngles.z);
        }
    }

    private void Clculate_Delt_y(Vector3 currCam)
    {
        // Offsets make the target start where the camera already points: camera y 30 and gyro y
        // 100 give delt_y -70, so the first frame sets y to 30.
        delt_x = currCam.x - recordGyroAngles.eulerAngles.x;
        delt_y = currCam.y - recordGyroAngles.eulerAngles.y;
    }

    public bool IsGyroOpen()
    {
        if (gyroscope != null && gyroscope.enabled)
        {
            return true;
        }
        return false;
    }

    public bool OpenGyroscope()
    {
        if (!SystemInfo.supportsGyroscope)
        {
            Debug.Log("没有陀螺仪");
            AppManager.Ins.ShowToast("当前设备没有陀螺仪", 1);
            return false;
        }
        if (!gyroscope.enabled)
        {
            // Restarting the warm-up by name stops any earlier one, so isCanGyro is cleared again
            // for 0.15 seconds.
            StopCoroutine("IGyroCtrl");
            gyroscope.enabled = true;
            StartCoroutine("IGyroCtrl");
            
            Debug.Log("开启陀螺仪====");
        }
        return true;
    }

    IEnumerator IGyroCtrl()
    {
        isCanGyro = false;
        yield return new WaitForSeconds(0.15f);
        isCanGyro = true;
        
    }

    public void CloseGyroscope()
    {
        if (gyroscope != null && gyroscope.enabled)
        {
            gyroscope.enabled = false;
            Debug.Log("记录RecordAngle======="+recordGyroAngles.eulerAngles);
            // Offsets are zeroed but cacu is left as is, so reopening skips recalibration unless a
            // caller clears cacu.
            delt_x = 0;
            delt_y = 0;
            Debug.Log("关闭陀螺仪===");
        }
    }
}
