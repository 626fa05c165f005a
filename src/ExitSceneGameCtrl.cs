/*
 * On start, clears the project and only after that returns control to the native app.
 */
using System;
using UnityEngine;

public class ExitSceneGameCtrl : Base {
    void Start()
    {
        ExitSceneFunc();
    }

    void ExitSceneFunc()
    {
        Debug.Log("ExitSceneFunc");
        GameMgr.ClearProject(() =>
        {
            AppManager.Ins.BackToNative();  //必须保证资源完全清空
        });
    }

}
