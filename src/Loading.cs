/*
 * Loads the game scene in the background but holds it back until the cockpit reports it is
 * initialized, and draws the reported progress as a bar and a percentage label meanwhile. Awake
 * attaches both cockpit handlers before reading Cockpit.Instance, Start builds the object pools
 * and begins the load, and the initialized handler shows an interstitial and then lets the scene
 * switch in.
 */
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAObjectPooling;
using QUADETRA.QUADETRAObjectPooling.C_Sharp.mod001;
using QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRAUtils.C_Sharp.mod001;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    private AsyncOperation async;
    public RawImage loadingBar;
    private RectTransform loadingRect;
    public Text loadingText;
    private Vector2 startPos;
    private Vector2 endPos;

    private void Awake()
    {
        Application.targetFrameRate = 60;
        loadingRect = loadingBar.GetComponent<RectTransform>();
        Cockpit.OnInitialized += this.Cockpit_OnInitialized;
        Cockpit.OnProgress += this.OnProgress;
        // The value is unused; only the access matters, and it comes after both handlers are
        // attached.
        Cockpit cockpit = Cockpit.Instance;
    }

    private void OnDestroy()
    {
        Cockpit.OnInitialized -= this.Cockpit_OnInitialized;
        Cockpit.OnProgress -= this.OnProgress;
    }

    private void Start()
    {
        ObjectPoolingManager.CreatePools(false);
        ObjectPoolingManager.AddPoolsWithTag(ObjectPoolingTag.Default, null);
        base.StartCoroutine(this.LoadScene());
    }

    private IEnumerator LoadScene()
    {
        this.async = SceneManager.LoadSceneAsync("gameScene");
        // With activation off, the load stops short of switching scenes until
        // Cockpit_OnInitialized sets it back to true.
        this.async.allowSceneActivation = false;
        yield return this.async;

    }

    private void Cockpit_OnInitialized()
    {

        SyncObject<AdsManager>.Instance.ShowInterstitial(POPs.L);
        this.async.allowSceneActivation = true;
    }

    private void OnProgress(int percentage, string text)
    {
        // Maps 0 to 100 percent onto a 0 to 1000 width, e.g. 45 gives 450; dividing by 100f keeps
        // the fraction from integer truncation.
        float barWidth = Mathf.Lerp(0f, 1000f, percentage / 100f);

        loadingRect.sizeDelta = new Vector2(barWidth, 100f);
        loadingText.text = percentage.ToString()+"%";
    }
}
