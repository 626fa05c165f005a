/*
 * Runs once the project is cleared: hides the grey mask, waits 0.05 seconds, then asynchronously
 * loads the scene AppManager stored as TargetSceneName, if one is set.
 */
using System.Collections;
using UnityEngine;

public class EnterSceneGameCtrl : Base
{
    void Awake()
    {
        GameMgr.ClearProject(() =>
        {
            PanelMaskManager.Instance.HideGreyMaskPanel();
            StartCoroutine(EnterSceneFunc());
        });
    }

    IEnumerator EnterSceneFunc()
    {
        Debug.Log("EnterSceneGameCtrl");
        yield return new WaitForSeconds(0.05f);
        if (!string.IsNullOrEmpty(AppManager.Ins.TargetSceneName))
        {
            Debug.Log("======Load Scene: " + AppManager.Ins.TargetSceneName);
            AppManager.Ins.AsynLoadScene(AppManager.Ins.TargetSceneName);

        }
    }
}
