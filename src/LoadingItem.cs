/*
 * Shows and hides a loading overlay by toggling its own GameObject and the img_LoadingBg child
 * found in Awake. That child must exist before ShowLoading or HideLoading runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingItem : MonoBehaviour
{

    GameObject img_LoadingBg;
    private void Awake()
    {
        img_LoadingBg = transform.Find("img_LoadingBg").gameObject;
    }

    Coroutine showLoadingCoroutine;
    public void ShowLoading()
    {
        gameObject.SetActive(true);
        img_LoadingBg.SetActive(true);
    }

    public void HideLoading()
    {
        img_LoadingBg.SetActive(false);
        gameObject.SetActive(false);
    }

    IEnumerator HideLoadingIEnumerator()
    {
        yield return null;
        gameObject.SetActive(false);
    }
}
