/*
 * Shows a finished coloring picture and lets the player save it, share it or move on to the next
 * unfinished picture in the same album. On entry, DisplayProcess reads the selected texture info
 * and history from globalControl, prepares either RGBA textures (raster pictures) or tessellated
 * meshes (pure vector pictures), then starts a coroutine that replays each recorded part one frame
 * at a time. The coroutine sets isDisplayed when it finishes, and the save and share coroutines
 * wait for that flag before they capture the screen. NextPicture loads the album's histories,
 * picks the least colored unfinished picture, downloads its assets and pushes the game panel.
 * RecyclingResources releases the textures, buffers and cloned mesh objects that a display
 * created.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Unity.VectorGraphics;

namespace DigitalColoring
{
    /// <summary>
    /// 完成界面
    /// </summary>
    public class CompletedPanel : BasePanel
    {
        /// <summary>
        /// 线稿
        /// </summary>
        RawImage rawImg_LineDraft;

        /// <summary>
        /// 蒙版
        /// </summary>
        RawImage rawImg_Coloring;

        /// <summary>
        /// 彩色蒙版
        /// </summary>
        RawImage rawImg_ColorfulColoring;

        /// <summary>
        /// 显示飘字消息
        /// </summary>
        Text text_Message;

        /// <summary>
        /// 选中的图片信息
        /// </summary>
        TextureInfo selected_TextureInfo;

        /// <summary>
        /// 选中的历史对象
        /// </summary>
        HistoricalObject selected_HistoricalObject;

        /// <summary>
        /// 着色区域的像素数据
        /// </summary>
        byte[] pixels_coloring;

        /// <summary>
        /// linedraft meshfilter
        /// </summary>
        MeshFilter meshFilter_LineDraft;

        /// <summary>
        /// meshfilter list
        /// </summary>
        List<MeshFilter> list_meshFilter;

        /// <summary>
        /// False while the history replay runs and true once it has finished;
        /// SaveAsPictureIEnumerator and ShareIEnumerator poll it so they never capture a half-drawn
        /// picture.
        /// </summary>
        bool isDisplayed;

        /// <summary>
        /// Handle to the running replay coroutine, kept so GoBack can stop it; it is cleared when
        /// the replay ends or is stopped.
        /// </summary>
        Coroutine DisplayProcessCoroutine;

        /// <summary>
        /// Looks up child UI elements by fixed hierarchy paths, so renaming or moving any of them
        /// breaks this lookup with a null reference.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            rawImg_LineDraft = transform.Find("Picture/rawImg_LineDraft").GetComponent<RawImage>();
            rawImg_Coloring = transform.Find("Picture/rawImg_Coloring").GetComponent<RawImage>();
            rawImg_ColorfulColoring = transform.Find("Picture/rawImg_ColorfulColoring").GetComponent<RawImage>();
            text_Message = transform.Find("text_Message").GetComponent<Text>();
            transform.Find("btn_SaveAsPicture").GetComponent<Button>().onClick.AddListener(SaveAsPicture);
            transform.Find("btn_Share").GetComponent<Button>().onClick.AddListener(Share);
            transform.Find("btn_NextPicture").GetComponent<Button>().onClick.AddListener(NextPicture);
            transform.Find("btn_GoBack").GetComponent<Button>().onClick.AddListener(GoBack);

            meshFilter_LineDraft = transform.Find("Picture/container_MeshFilter_LineDraft/meshFilter_LineDraft").GetComponent<MeshFilter>();
            // The list starts with only the template line-draft filter; DisplayProcess clones it
            // for pure vector pictures that need more than one mesh.
            list_meshFilter = new List<MeshFilter>(){ meshFilter_LineDraft};
        }

        /// <summary>
        /// DisplayProcess runs before the message text is hidden and the banner is added, and it
        /// starts the replay coroutine, so the replay begins on entry.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            DisplayProcess();
            text_Message.gameObject.SetActive(false);
            // Banner ads are added on enter and resume and removed on pause and exit, so the
            // banner shows only while this panel is on top.
            globalControl.AddBannerAds();
        }

        public override void OnPause()
        {
            base.OnPause();
            globalControl.RemoveBannerAds();
        }

        public override void OnResume()
        {
            base.OnResume();
            globalControl.AddBannerAds();
        }

        public override void OnExit()
        {
            base.OnExit();
            globalControl.RemoveBannerAds();
        }

        /// <summary>
        /// Undoes what DisplayProcess built: drops texture and buffer references, clears the
        /// template mesh and destroys every cloned mesh object.
        /// </summary>
        public override void RecyclingResources()
        {
            base.RecyclingResources();
            rawImg_LineDraft.texture = null;
            rawImg_Coloring.texture = null;
            rawImg_ColorfulColoring.texture = null;
            rawImg_ColorfulColoring.transform.GetChild(0).GetComponent<RawImage>().texture = null;
            selected_TextureInfo = null;
            selected_HistoricalObject = null;
            pixels_coloring = null;
            // Clones occupy indices 1 and up, so the array has Count - 1 slots; with only the
            // template it is empty and nothing is destroyed.
            GameObject[] gameObjects = new GameObject[list_meshFilter.Count - 1];
            for (int i = 1; i < list_meshFilter.Count; i++)
            {
                gameObjects[i - 1] = list_meshFilter[i].gameObject;
            }
            // The template filter is kept and only its mesh is cleared, leaving one filter for
            // DisplayProcess to clone from on the next display.
            meshFilter_LineDraft.mesh.Clear();
            list_meshFilter = new List<MeshFilter>() { meshFilter_LineDraft };
            foreach (GameObject _gameObject in gameObjects)
            {
                GameObject.Destroy(_gameObject);
            }
            gameObjects = null;
            globalControl.GameFieldManagerClear();
            Resources.UnloadUnusedAssets();
        }

        //返回主界面
        public override void GoBack()
        {
            base.GoBack();
            if(canvasGroup.alpha == 0 || canvasGroup.blocksRaycasts == false)
            {
                return;
            }
            // Stopping the replay prevents it from writing textures or saving history after the
            // panel has been popped.
            if (DisplayProcessCoroutine != null)
            {
                StopCoroutine(DisplayProcessCoroutine);
                DisplayProcessCoroutine = null;
            }
            uIManager.PopPanel();
        }

        //显示历史记录
        void DisplayProcess()
        {
            isDisplayed = false;
            selected_TextureInfo = globalControl.GetSelectedTextureInfo();
            selected_HistoricalObject = globalControl.GetSelectedHistoricalObject();

            if (!selected_TextureInfo.IsPureVector)
            {
                // An RGBA32 buffer uses 4 bytes per pixel, so a 1024 by 1024 picture needs
                // 4,194,304 bytes; it is filled by the replay and uploaded to the coloring
                // texture.
                pixels_coloring = new byte[selected_TextureInfo.TexWidth * selected_TextureInfo.TexHeight * 4];
                rawImg_LineDraft.gameObject.SetActive(true);
                rawImg_LineDraft.texture = globalControl.GetSelectedLineDraft();

                //非分色图
                if (!selected_TextureInfo.IsColorful)
                {
                    rawImg_Coloring.gameObject.SetActive(true);
                    rawImg_ColorfulColoring.gameObject.SetActive(false);
                    // Plain pictures draw colored pixels on rawImg_Coloring, laid over the line
                    // draft.
                    rawImg_Coloring.texture = new Texture2D(selected_TextureInfo.TexWidth, selected_TextureInfo.TexHeight, TextureFormat.RGBA32, false);
                }
                else//分色图
                {
                    rawImg_Coloring.gameObject.SetActive(false);
                    rawImg_ColorfulColoring.gameObject.SetActive(true);
                    // Split-color pictures draw into a masked texture; the child image holds the
                    // full colored artwork decoded from ColorfulPng, and LoadImage resizes the
                    // 1024 by 1024 texture to the PNG's real size.
                    rawImg_ColorfulColoring.GetComponent<Mask>().enabled = true;
                    rawImg_ColorfulColoring.texture = new Texture2D(selected_TextureInfo.TexWidth, selected_TextureInfo.TexHeight, TextureFormat.RGBA32, false);
                    Texture2D tex2d_cp = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
                    tex2d_cp.LoadImage(selected_TextureInfo.ColorfulPng);
                    rawImg_ColorfulColoring.transform.GetChild(0).GetComponent<RawImage>().texture = tex2d_cp;
                }
                // ParseParts runs before the replay coroutine starts, because the replay reads
                // each part's pixel list.
                selected_TextureInfo.ParseParts();
            }
            else
            {
                // Parsing and tessellating the SVG happens only when the texture info has no
                // geometry yet; the result is stored on the TextureInfo through SetSVGGeometry and
                // reused on later displays.
                if (selected_TextureInfo.List_PureVectorGeometrys == null)
                {
                    StringReader stringReader = new StringReader(selected_TextureInfo.SVGStr);
                    SVGParser.SceneInfo sceneInfo = SVGParser.ImportSVG(stringReader);
                    VectorUtils.TessellationOptions tessellationOptions = new VectorUtils.TessellationOptions()
                    {
                        StepDistance = 1f,
                        SamplingStepSize = selected_TextureInfo.IsPureVector ? 0.1f : 1f
                    };
                    selected_TextureInfo.SetSVGGeometry(VectorUtils.TessellateScene(sceneInfo.Scene, tessellationOptions));
                }
                // Every part starts white, so the replay shows each recorded part gaining its
                // color.
                foreach (Part part in selected_TextureInfo.PartsList)
                {
                    part.Geom.Color = UnityEngine.Color.white;
                }
                // Starting from the single template filter, adding Count - 1 clones gives one
                // filter per geometry list; for 3 lists, clones at depth -1 and -2 join the
                // template for 3 filters in all.
                if(list_meshFilter.Count != selected_TextureInfo.List_PureVectorGeometrys.Count)
                {
                    for (int i = 0; i < selected_TextureInfo.List_PureVectorGeometrys.Count - 1; i++)
                    {
                        GameObject gameObject = GameObject.Instantiate(list_meshFilter[0].gameObject, list_meshFilter[0].transform.parent, false);
                        (gameObject.transform as RectTransform).anchoredPosition3D = new Vector3(0, 0, -(i + 1));
                        list_meshFilter.Add(gameObject.GetComponent<MeshFilter>());
                    }
                }

                // Fills each mesh with its geometry list while every part is still white, so the
                // uncolored picture is visible before the replay starts.
                for (int i = 0; i < selected_TextureInfo.List_PureVectorGeometrys.Count; i++)
                {
                    VectorUtils.FillMesh(list_meshFilter[i].mesh, selected_TextureInfo.List_PureVectorGeometrys[i]);
                }
            }
            DisplayProcessCoroutine = StartCoroutine(DisplayProcessIEnumerator());
        }

        /// <summary>
        /// Makes the history match the picture's parts, then colors each recorded part with a frame
        /// wait around it, then saves the history if it was changed.
        /// </summary>
        IEnumerator DisplayProcessIEnumerator()
        {
            // A count mismatch marks the history for saving; when counts are equal the list is
            // kept as is, and unknown ids are skipped in the loop below.
            bool isResave = selected_HistoricalObject.List_HistoricalColoring.Count != selected_TextureInfo.PartsList.Count;
            if (isResave)
            {
                // A shorter history is filled with the id of every part it lacks, so the finished
                // picture is shown with all parts colored.
                if (selected_HistoricalObject.List_HistoricalColoring.Count < selected_TextureInfo.PartsList.Count)
                {
                    foreach (Part part in selected_TextureInfo.PartsList)
                    {
                        if (selected_HistoricalObject.List_HistoricalColoring.Contains(part.PartId))
                        {
                            continue;
                        }
                        selected_HistoricalObject.List_HistoricalColoring.Add(part.PartId);
                    }
                }
                else if (selected_HistoricalObject.List_HistoricalColoring.Count > selected_TextureInfo.PartsList.Count)
                {
                    // A longer history keeps only ids that the texture info still has; ids are
                    // collected first because removing while iterating the same list would throw.
                    List<int> overflow_part_Ids = new List<int>();
                    foreach (int historicalColoring in selected_HistoricalObject.List_HistoricalColoring)
                    {
                        if (selected_TextureInfo.ContainsPartId(historicalColoring))
                        {
                            continue;
                        }
                        overflow_part_Ids.Add(historicalColoring);
                    }
                    if (overflow_part_Ids.Count > 0)
                    {
                        Debug.Log("历史记录与当前textureinfo存在不匹配");
                        //只能筛选大于count的然后删除
                        foreach (int val in overflow_part_Ids)
                        {
                            selected_HistoricalObject.List_HistoricalColoring.Remove(val);
                        }
                        overflow_part_Ids.Clear();
                        overflow_part_Ids = null;
                    }
                }
            }

            yield return new WaitForEndOfFrame();
            // Finds the part by id with a linear search, so the replay costs parts times history
            // length.
            foreach (int id in selected_HistoricalObject.List_HistoricalColoring)
            {
                Part part = null;
                foreach (Part _part in selected_TextureInfo.PartsList)
                {
                    if (_part.PartId.Equals(id))
                    {
                        part = _part;
                        break;
                    }
                }

                //历史记录存在找不到的part比如layout存在修改情况
                if (part == null)
                {
                    continue;
                }

                yield return new WaitForEndOfFrame();
                if (!selected_TextureInfo.IsPureVector)
                {
                    foreach (Vec2 vector in part.PixelsVectors)
                    {
                        // Pixel (x, y) starts at byte (y * width + x) * 4; in a 1024 wide picture,
                        // pixel (10, 2) starts at byte (2 * 1024 + 10) * 4 = 8232, and the next
                        // three bytes hold g, b and a.
                        int idx = (vector.y * selected_TextureInfo.TexWidth + vector.x) * 4;
                        pixels_coloring[idx] = part.PartColor.r;
                        pixels_coloring[idx + 1] = part.PartColor.g;
                        pixels_coloring[idx + 2] = part.PartColor.b;
                        pixels_coloring[idx + 3] = part.PartColor.a;
                    }
                    // The whole buffer is uploaded once per part, so each frame shows one more
                    // colored part.
                    if (!selected_TextureInfo.IsColorful)
                    {
                        (rawImg_Coloring.texture as Texture2D).LoadRawTextureData(pixels_coloring);
                        (rawImg_Coloring.texture as Texture2D).Apply();
                    }
                    else
                    {
                        (rawImg_ColorfulColoring.texture as Texture2D).LoadRawTextureData(pixels_coloring);
                        (rawImg_ColorfulColoring.texture as Texture2D).Apply();
                    }
                }
                else
                {
                    // The part's geometry gets its saved color, then only the mesh that holds it
                    // is rebuilt; GeomIndex 23 maps to mesh filter 2, since 23 / 10 rounds down to
                    // 2.
                    part.Geom.Color = part.PartColor;
                    int meshFilterIndex = Mathf.FloorToInt(part.GeomIndex / 10f);
                    VectorUtils.FillMesh(list_meshFilter[meshFilterIndex].mesh, selected_TextureInfo.List_PureVectorGeometrys[meshFilterIndex]);
                }
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();

            //如果是分色图显示全图
            if (selected_TextureInfo.IsColorful)
            {
                rawImg_LineDraft.gameObject.SetActive(false);
                rawImg_ColorfulColoring.GetComponent<Mask>().enabled = false;
            }

            //调整需要重新保存
            if (isResave)
            {
                Debug.Log("重新保存历史记录");
                selected_HistoricalObject.UpdateStorageTime();
                string finalHistoricalJson = JsonMapper.ToJson(selected_HistoricalObject);
                globalControl.SaveHistoricalObject(selected_HistoricalObject.TextureInfoName, finalHistoricalJson);
                globalControl.SaveHistoricalColoring(selected_HistoricalObject.TextureInfoName, rawImg_Coloring.texture as Texture2D);
            }
            // Setting the flag releases any save or share coroutine waiting in its polling loop.
            isDisplayed = true;
            DisplayProcessCoroutine = null;
        }

        //保存图片
        void SaveAsPicture() {
            StartCoroutine(SaveAsPictureIEnumerator());
        }

        //保存图片协程
        IEnumerator SaveAsPictureIEnumerator()
        {
            // ReadPixels reads the current frame, so the capture runs after rendering at the end
            // of a frame.
            yield return new WaitForEndOfFrame();
            text_Message.gameObject.SetActive(true);
            text_Message.text = "completedpanel_text_message_saving";
            text_Message.GetComponent<TranslatableText>().Translate();
            while (!isDisplayed)
            {
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();

            // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so corner 0
            // is the origin and corners 2 and 1 give width and height; screen corners (40, 300)
            // and (1040, 1300) give a 1000 by 1000 rect.
            Rect rect = new Rect();
            Vector3[] corners = new Vector3[4];
            (rawImg_LineDraft.transform as RectTransform).GetWorldCorners(corners);
            Vector2 rectPos = new Vector2(Camera.main.WorldToScreenPoint(corners[0]).x, Camera.main.WorldToScreenPoint(corners[0]).y);
            Vector2 rectSize = new Vector2(Camera.main.WorldToScreenPoint(corners[2]).x - Camera.main.WorldToScreenPoint(corners[0]).x, Camera.main.WorldToScreenPoint(corners[1]).y - Camera.main.WorldToScreenPoint(corners[0]).y);
            rect.position = rectPos;
            rect.size = rectSize;

            // The size is truncated to whole pixels, and the texture is created with mipmaps and
            // no alpha channel.
            Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, true);
            tex.ReadPixels(rect, 0, 0, false);
            tex.Apply();

            // Files go to persistent data on other platforms; on Android the path is switched
            // below to a named subfolder of the gallery folder, which is created if missing.
            string folder = Application.persistentDataPath;
            DateTime currentDateTime = DateTime.Now;
            // The parts are zero padded, so saves in different seconds get different names.
            string filename = currentDateTime.ToString("yyyyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture);
            string fullName = Path.Combine(Application.persistentDataPath, filename + ".png");
            // Any exception from the Android calls, directory creation or file write is caught and
            // turned into the failure message instead of ending the coroutine.
            bool isError;
            try
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    folder = Path.Combine(ReturnGalleryFolder(), "填色画册");
                    fullName = Path.Combine(folder, filename + ".png");
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                }
                File.WriteAllBytes(fullName, tex.EncodeToPNG());
                RefreshGalleryFolder(fullName);
                isError = false;
            }
            catch (Exception)
            {
                isError = true;
            }
            // The message holds a translation key, and Translate swaps it for the localized text;
            // it stays on screen for one second.
            text_Message.text = isError ? "completedpanel_text_message_savefailed" : "completedpanel_text_message_successfullysaved";
            text_Message.GetComponent<TranslatableText>().Translate();
            yield return new WaitForSeconds(1.0f);
            text_Message.gameObject.SetActive(false);
        }

        void Screenshot()
        {
        }

        void Share() {
            StartCoroutine(ShareIEnumerator());
        }

        /// <summary>
        /// Follows the same wait and capture steps as saving, but writes to a fixed file name that
        /// each share overwrites, then hands it to the share sheet.
        /// </summary>
        IEnumerator ShareIEnumerator()
        {
            yield return new WaitForEndOfFrame();
            text_Message.gameObject.SetActive(true);
            text_Message.text = "completedpanel_text_message_waitingtoshare";
            text_Message.GetComponent<TranslatableText>().Translate();
            while (!isDisplayed)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();
            Rect rect = new Rect();
            Vector3[] corners = new Vector3[4];
            (rawImg_LineDraft.transform as RectTransform).GetWorldCorners(corners);
            Vector2 rectPos = new Vector2(Camera.main.WorldToScreenPoint(corners[0]).x, Camera.main.WorldToScreenPoint(corners[0]).y);
            Vector2 rectSize = new Vector2(Camera.main.WorldToScreenPoint(corners[2]).x - Camera.main.WorldToScreenPoint(corners[0]).x, Camera.main.WorldToScreenPoint(corners[1]).y - Camera.main.WorldToScreenPoint(corners[0]).y);
            rect.position = rectPos;
            rect.size = rectSize;

            Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, true);
            tex.ReadPixels(rect, 0, 0, false);

            tex.Apply();
            string fullName = Path.Combine(Application.persistentDataPath, "shareImage.png");
            File.WriteAllBytes(fullName, tex.EncodeToPNG());
            // ShareScreenshot acts only on Android, so on other platforms this just writes the
            // file and hides the message.
            ShareScreenshot(fullName);
            text_Message.gameObject.SetActive(false);
        }

        /// <summary>
        /// Input is blocked while histories load; every way out of this method either restores it
        /// before GoBack or leaves it to PlayGame.
        /// </summary>
        void NextPicture() {
            canvasGroup.blocksRaycasts = false;
            Dictionary<string, Album> dict_Album = globalControl.GetAlbumDict();
            //获取选择的album中的所有图片
            bool isSelectedAlbumExists = dict_Album.TryGetValue(selected_HistoricalObject.AlbumName, out Album selectedAlbum);
            // If the album is gone there is nothing to pick from, so the panel just returns.
            if (isSelectedAlbumExists == false) {
                canvasGroup.blocksRaycasts = true;
                GoBack();
                return;
            }

            // Candidates are every picture in the album except locked ones the player has not
            // unlocked and the picture just finished.
            List<string> list_albumTextureInfoName = selectedAlbum.Dict_TextureItem.Keys.ToList();

            //排除所有未解锁的texinfo
            foreach (var pair in selectedAlbum.Dict_TextureItem) {
                if (pair.Value.isLock && !AppData.UnlockedImages.Contains(pair.Value.textureInfoName)) {
                    list_albumTextureInfoName.Remove(pair.Value.textureInfoName);
                }
            }
            list_albumTextureInfoName.Remove(selected_HistoricalObject.TextureInfoName);

            //加载当前所有的textureiteminfo中的历史记录对象
            globalControl.LoadAlbumAllTextureItemHistoricalObject(list_albumTextureInfoName.ToArray(), dict_texHistorical => {
                List<HistoricalObject> list_HistoricalObject = new List<HistoricalObject>();
                foreach (var pair in dict_texHistorical) {
                    if (string.IsNullOrEmpty(pair.Value)) {
                        list_HistoricalObject.Add(new HistoricalObject(selected_HistoricalObject.AlbumName, pair.Key, selected_HistoricalObject.TextureInfoFolderName, dict_Album[selected_HistoricalObject.AlbumName].Dict_TextureItem[pair.Key].isPureVector, dict_Album[selected_HistoricalObject.AlbumName].Dict_TextureItem[pair.Key].isColorful));
                    }
                    else {
                        list_HistoricalObject.Add(GlobalControl.Instance.ParseHistoricalObject(pair.Value));
                    }
                }

                //找到当前相册中还未完成的第一张图片
                HistoricalObject historicalObject_SelectedAlbum = null;
                // Sorts by the number of colored parts, fewest first, so the first unfinished
                // picture found is the least colored one; ties can end up in any order.
                list_HistoricalObject.Sort((left, right) => {
                    if (left.List_HistoricalColoring.Count < right.List_HistoricalColoring.Count) {
                        return -1;
                    }
                    else if (left.List_HistoricalColoring.Count == right.List_HistoricalColoring.Count) {
                        return 0;
                    }
                    else {
                        return 1;
                    }
                });

                // A picture counts as finished only when its progress is exactly "100%"; a null
                // progress counts as unfinished.
                foreach (HistoricalObject temp in list_HistoricalObject) {
                    if (temp.ColoringProgress != null && temp.ColoringProgress.Equals("100%")) {
                        continue;
                    }
                    historicalObject_SelectedAlbum = temp;
                    break;
                }

                //已涂色完成
                if (historicalObject_SelectedAlbum == null) {
                    canvasGroup.blocksRaycasts = true;
                    GoBack();
                    return;
                }
                else {
                    //在这里清空加速的key，因为重新下载历史记录了
                    globalControl.GetAlbumDict()[historicalObject_SelectedAlbum.AlbumName].Dict_TextureItem[historicalObject_SelectedAlbum.TextureInfoName].ClearHistoricalObject();
                    StartCoroutine(PlayGameIEnumerator(historicalObject_SelectedAlbum));
                }
            });
        }

        /// <summary>
        /// Loads the line draft, then the texture info, polling every frame until each arrives; an
        /// error at either stage restores input and returns to the previous panel.
        /// </summary>
        IEnumerator PlayGameIEnumerator(HistoricalObject historicalObject)
        {
            yield return new WaitForEndOfFrame();
            string path_localTexture2d = string.Format("Album/{0}/LineDraft/{1}", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
            string path_serverTexture2d = string.Format("https://coloring-assets.example/TextureInfoFolder_v4/{0}/LineDraft/{1}.png", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
            //从服务器下载texture
            Texture2D linedraft = null;
            bool isError = false;
            // The callback sets linedraft or isError, and the loop below waits for whichever comes
            // first.
            globalControl.LoadLineDraft(path_localTexture2d, path_serverTexture2d, (error, texture2d) => {
                if (!string.IsNullOrEmpty(error))
                {
                    isError = true;
                    Debug.LogError(error);
                    return;
                }
                linedraft = texture2d;
            });
            while (linedraft == null)
            {
                if (isError)
                {
                    canvasGroup.blocksRaycasts = true;
                    GoBack();
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }
            TextureInfo textureInfo = null;
            // Raster pictures need only the texture info JSON; pure vector pictures also need the
            // SVG and recolor image, all three passed to the TextureInfo constructor.
            if (!historicalObject.IsPureVector)
            {
                string path = string.Format("Album/{0}/Json/{1}", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
                string url = string.Format("https://coloring-assets.example/TextureInfoFolder_v4/{0}/Json/{1}.zip", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
                //从服务器下载textureinfo
                globalControl.LoadTextureInfo(path, url, (error, textureinfoJson) => {
                    if (!string.IsNullOrEmpty(error))
                    {
                        isError = true;
                        Debug.LogError(error);
                        return;
                    }
                    textureInfo = globalControl.ParseTextureInfo(textureinfoJson);
                });
            }
            else
            {
                //由于历史记录里面不保存有关chipProps的信息，所有需要向recoloring中读取
                string path_json = string.Format("https://coloring-assets.example/TextureInfoFolder_v4/{0}/Json/{1}.zip", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
                string path_svg = string.Format("https://coloring-assets.example/TextureInfoFolder_v4/{0}/SVG/{1}.zip", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
                string path_recolor = string.Format("https://coloring-assets.example/TextureInfoFolder_v4/{0}/Recolor/{1}.png", historicalObject.TextureInfoFolderName, historicalObject.TextureInfoName);
                GlobalControl.Instance.LoadPureVectorTextureInfo(path_json, path_svg, path_recolor, (error, json, svgtext, recolorPng) => {
                    if (!string.IsNullOrEmpty(error))
                    {
                        isError = true;
                        Debug.LogError(error);
                        return;
                    }
                    textureInfo = new TextureInfo(historicalObject.TextureInfoName, json, svgtext, recolorPng, true);
                });
            }
            // isError can only be set here by the second load, since the first stage exits on
            // error.
            while (textureInfo == null)
            {
                if (isError)
                {
                    canvasGroup.blocksRaycasts = true;
                    GoBack();
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();
            PlayGame(textureInfo, historicalObject, linedraft);
        }

        /// <summary>
        /// Input is restored before GoBack because GoBack does nothing while raycasts are blocked;
        /// the selections are stored before PushPanel so the game panel can read them when it
        /// opens.
        /// </summary>
        void PlayGame(TextureInfo textureInfo, HistoricalObject historicalObject, Texture2D lineDraft) {
            canvasGroup.blocksRaycasts = true;
            GoBack();
            globalControl.GetLoadingItem().ShowLoading();
            globalControl.SetSelectedTextureInfo(textureInfo);
            globalControl.SetSelectedHistoricalObject(historicalObject);
            globalControl.SetSelectedLineDraft(lineDraft);
            uIManager.PushPanel(PanelType.GamePanel);
        }

        /// <summary>
        /// 获取相册路径
        /// </summary>
        string ReturnGalleryFolder()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject currentActivity;
                using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    currentActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
                }

                using (AndroidJavaClass jc = new AndroidJavaClass("com.webelinx.androidutils.Utils"))
                {
                    AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("CreateInstance");
                    jo.Call("setContext", currentActivity);
                    return jo.Call<string>("returnGalleryFolder");
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 保存图片后刷新相册显示保存的图片
        /// </summary>
        void RefreshGalleryFolder(string path)
        {
            if(Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject activity;
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                }
                using (AndroidJavaClass jc = new AndroidJavaClass("com.webelinx.androidutils.Utils"))
                {
                    AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("CreateInstance");
                    jo.Call("setContext", activity);
                    activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                    {
                        jo.Call("RefreshGallery", path);
                    }));
                }
            }
        }

        /// <summary>
        /// android 调用第三方工具分享当前截图
        /// </summary>
        void ShareScreenshot(string destination)
        {
            if(Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
                AndroidJavaObject intentObj = new AndroidJavaObject("android.content.Intent");
                intentObj.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
                AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
                AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
                intentObj.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
                intentObj.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Check out my new design!");
                intentObj.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "DOLL HOUSE");
                intentObj.Call<AndroidJavaObject>("setType", "image/png");
                AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObj, "SHARE IMAGE USING:");
                currentActivity.Call("startActivity", jChooser);
            }
        }
    }
}
