/*
 * Runs the paint-by-number play screen. Awake wires the UI and gives the board a quad mesh
 * collider for hit tests. OnEnter starts InitGame, which loads the selected picture either as
 * pixel buffers uploaded to textures (raster parts) or as tessellated vector meshes (pure vector
 * parts). InitGame then replays the saved coloring history and spawns one number label per
 * uncolored part and one button per color id. A tap reaches DoColor through OnPointerUp; DoColor
 * raycasts to a texture coordinate, GetTouchPart picks an uncolored part of the selected color,
 * and that part is filled, counted and appended to the history. Drag and pinch move coloringBoard,
 * which Update mirrors onto a second board, and progress is saved by one of three routines chosen
 * by IsPureVector and IsColorful.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TheNextFlow.UnityPlugins;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DigitalColoring
{
    // 游戏主界面控制
    public class GamePanel : BasePanel, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        /// <summary>
        /// Board that receives drag, pinch and hit tests; its localScale.x is used as the zoom
        /// factor and is kept between 1 and scaleMax.
        /// </summary>
        private Transform coloringBoard;//涂色画板
        private RawImage rawImg_Coloring;//涂色图片
        private RawImage rawImg_ColorfulColoring;//彩色涂色图片
        private RawImage rawImg_Prompt;//提示图片
        private RawImage rawImg_LineDraft;//线稿图片
        private RawImage rawImg_LineDraft1;//线稿图片
        /// <summary>
        /// Template mesh; in SVG line-draft mode it holds the whole line geometry, in pure vector
        /// mode it is element 0 of list_meshFilter.
        /// </summary>
        private MeshFilter meshFilter_LineDraft;
        /// <summary>
        /// Element i renders List_PureVectorGeometrys[i]; element 0 is the template and the rest
        /// are clones made in InitGame and destroyed in RecyclingResources.
        /// </summary>
        private List<MeshFilter> list_meshFilter;
        private GameObject gamePanelCanvas_GamePanel;
        /// <summary>
        /// Mirror of coloringBoard in the other canvas; it holds the number-label container, and
        /// Update copies scale and position onto it every time they differ.
        /// </summary>
        private Transform gamePanelCanvas_GamePanel_ColoringBoard;//迷你图画板
        private Text text_ColoringProgress;//涂色进度
        private Image img_ColoringProgress;//涂色进度条
        private Transform container_btn_Color;//颜色按钮父物体
        private Text text_NumberOfPrompts;//提示道具数量文本
        private Text text_RemaingPart;//区域剩余涂色数量
        /// <summary>
        /// RGBA32 bytes, four per pixel, indexed (y * TexWidth + x) * 4 and uploaded whole into the
        /// 1024 by 1024 coloring texture; allocated only for raster pictures.
        /// </summary>
        private byte[] pixels_Coloring;//涂色图片颜色
        /// <summary>
        /// Same layout as pixels_Coloring; gray opaque where uncolored parts of the selected color
        /// lie, zero (transparent) elsewhere.
        /// </summary>
        private byte[] pixels_Prompt;//线稿提示图片颜色
        /// <summary>
        /// Pure vector lookup image, one Color32 per pixel indexed y * 1024 + x; a pixel equal to a
        /// part's ColorIndex belongs to that part.
        /// </summary>
        private Color32[] pixels_RecolorPng;//recolor图片
        private TextureInfo currentTextureInfo;//当前textureInfo
        private HistoricalObject currentHistoricalObject;//当前历史记录
        /// <summary>
        /// Built from the parts that were uncolored when InitGame ran; colored parts stay in their
        /// lists and are skipped through isColored.
        /// </summary>
        private Dictionary<int, List<Part>> dict_DigitalPart;//色号对应Part
        /// <summary>
        /// Entries are removed when a part is colored, so DoColor's lookup relies on every part in
        /// dict_DigitalPart having received a label in InitGame.
        /// </summary>
        private Dictionary<Part, GameObject> dict_NumberText;//Part对应索引数字物体
        /// <summary>
        /// Kept sorted by descending color id, so the last element is the smallest id still to
        /// paint; AutoColorBtn depends on that order.
        /// </summary>
        private List<GameObject> colorBtnList;//缓存所有颜色按钮
        /// <summary>
        /// Zero means nothing is selected; DoColor and FindPart return early in that state.
        /// </summary>
        private int selectedColorId;//被接触选择的颜色ID
        private Color32 selectedColor;//被接触选择的颜色
        /// <summary>
        /// Counts colored parts over the whole picture and drives the progress text and bar.
        /// </summary>
        private int coloredPartCount;//上色区域数量
        private GameObject selectedColorBtnGameObject;//被选择的按钮
        /// <summary>
        /// Uncolored parts of the selected color only; recomputed in SelectColor and decremented
        /// per fill in DoColor.
        /// </summary>
        private int remainPartCount;//剩余区域数量

        /// <summary>
        /// Set on a press over the board, cleared on release or when a pinch starts; OnDrag moves
        /// the board only while it is set.
        /// </summary>
        private bool oneFingerDrag;//是否拖拽
        private Vector2 pointerDownPos;//按下时坐标
        /// <summary>
        /// Board position minus pointer position in Canvas space at press time, so dragging keeps
        /// the grabbed point under the finger.
        /// </summary>
        private Vector2 oneFingerDragOffset;//单指拖拽偏移量
        private bool twoFingerDrag;//是否双指拖拽
        /// <summary>
        /// Offset from the two-finger midpoint to the board, divided by the scale at press time so
        /// Update can rescale it as the zoom changes.
        /// </summary>
        private Vector2 twoFingerDragOffset;//双指拖拽偏移量
        private const float zoomSpeed = 0.01f;//缩放速度
        private const float scaleMax = 15;//最大缩放倍数
        /// <summary>
        /// Used twice: as a radius in 1024-pixel texture space for the fallback search in
        /// GetTouchPart, and as a screen-pixel distance separating a tap from a drag in
        /// OnPointerUp.
        /// </summary>
        private readonly int touchCircleRadius = 20;//触摸范围圆 半径
        /// <summary>
        /// Row-major (2r+1) by (2r+1) mask; with radius 20 it has 41 * 41 = 1681 cells, true where
        /// the cell lies inside the disk.
        /// </summary>
        private bool[] touchCircle;

        public GamePanel() { }

        public override void Awake()
        {
            // Finds the widgets, hooks the buttons, creates the working textures, fills
            // touchCircle and builds the hit-test quad, so this runs once per panel instance.
            base.Awake();

            //初始化
            gamePanelCanvas_GamePanel = GameObject.Find("GamePanelCanvas").transform.Find("GamePanel").gameObject;
            gamePanelCanvas_GamePanel_ColoringBoard = gamePanelCanvas_GamePanel.transform.Find("mask_ColoringBoard/ColoringBoard");
            coloringBoard = transform.Find("mask_ColoringBoard/ColoringBoard");
            rawImg_Coloring = coloringBoard.Find("rawImg_Coloring").GetComponent<RawImage>();
            rawImg_ColorfulColoring = coloringBoard.Find("rawImg_ColorfulColoring").GetComponent<RawImage>();
            rawImg_Prompt = coloringBoard.Find("rawImg_Prompt").GetComponent<RawImage>();
            rawImg_LineDraft = coloringBoard.Find("rawImg_LineDraft").GetComponent<RawImage>();
            rawImg_LineDraft1 = coloringBoard.Find("rawImg_LineDraft1").GetComponent<RawImage>();
            meshFilter_LineDraft = coloringBoard.Find("container_MeshFilter_LineDraft/meshFilter_LineDraft").GetComponent<MeshFilter>();
            // The template filter is element 0 so pure vector geometry list 0 renders into it.
            list_meshFilter = new List<MeshFilter>()
            {
                meshFilter_LineDraft
            };
            text_ColoringProgress = gamePanelCanvas_GamePanel.transform.Find("img_ColoringProgressBg/text_ColoringProgress").GetComponent<Text>();
            img_ColoringProgress = gamePanelCanvas_GamePanel.transform.Find("img_ColoringProgressBg/img_ColoringProgress").GetComponent<Image>();
            gamePanelCanvas_GamePanel.transform.Find("btn_GoBack").GetComponent<Button>().onClick.AddListener(GoBack);
            // Each click starts a fresh FindPart coroutine; the blocked raycasts during its
            // animation stop further clicks on this canvas.
            gamePanelCanvas_GamePanel.transform.Find("btn_FindPart").GetComponent<Button>().onClick.AddListener(() => StartCoroutine(FindPart()));
            container_btn_Color = gamePanelCanvas_GamePanel.transform.Find("scroll_ColorBtn").GetComponent<ScrollRect>().content;
            text_NumberOfPrompts = gamePanelCanvas_GamePanel.transform.Find("btn_FindPart/img_NumberOfPromptsBg/text_NumberOfPrompts").GetComponent<Text>();
            text_RemaingPart = gamePanelCanvas_GamePanel.transform.Find("img_RemainingPartBg/text_RemaingPart").GetComponent<Text>();
            // The tip dialog's video button closes the dialog and registers this panel with
            // globalControl, as FindPart's video prompt also does.
            gamePanelCanvas_GamePanel.transform.Find("panel_Tip/bg/btn_ShowVideo").GetComponent<Button>().onClick.AddListener(() =>
            {
                gamePanelCanvas_GamePanel.transform.Find("panel_Tip").gameObject.SetActive(false);
                globalControl.SetGamePanel(this);

            });
            // Created once and reused for every picture; pixel buffers are uploaded into them with
            // LoadRawTextureData, so their 1024 by 1024 RGBA32 layout is the layout the buffers
            // follow.
            rawImg_Coloring.texture = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
            rawImg_ColorfulColoring.texture = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
            rawImg_Prompt.texture = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);

            //记录触摸范围
            touchCircle = new bool[(int)Mathf.Pow((touchCircleRadius * 2 + 1), 2)];
            // Example with radius 20: row 0, column 20 gives offset (0, -20) and distance 20, so
            // it is inside; row 0, column 0 gives distance about 28.3, so it is outside.
            for (int r = 0; r <= touchCircleRadius * 2; r++)
            {
                for (int c = 0; c <= touchCircleRadius * 2; c++)
                {
                    // Row-major index; GetTouchPart reads the mask with the same formula.
                    var index = r * (touchCircleRadius * 2 + 1) + c;
                    var x = c - touchCircleRadius;
                    var y = r - touchCircleRadius;
                    var calc = Mathf.Sqrt(Mathf.Pow(x, 2) + Mathf.Pow(y, 2));
                    touchCircle[index] = calc <= touchCircleRadius;
                }
            }

            // Adds MeshFilter and MeshCollider components, so it belongs in Awake and must not run
            // again for the same object.
            InitColoringBoard();
        }

        public override void Start()
        {
            base.Start();
            // The help panel appears only until the key is stored in PlayerPrefs, so only on the
            // first game ever entered.
            if (!PlayerPrefs.HasKey("HelpShow"))
            {
                gamePanelCanvas_GamePanel.transform.Find("panel_Help").gameObject.SetActive(true);
                PlayerPrefs.SetInt("HelpShow", 1);
            }
        }

        public override void Update()
        {
            base.Update();
            // Pinch zoom needs exactly two touches and twoFingerDrag, which OnPointerDown sets
            // when the second pointer lands on the board.
            if (Input.touchCount == 2 && twoFingerDrag)
            {
                // Stops OnDrag from moving the board with one finger while the pinch controls it.
                oneFingerDrag = false;
                Touch firstTouch = Input.GetTouch(0);
                Touch secondTouch = Input.GetTouch(1);
                var currentMagnitude = (firstTouch.position - secondTouch.position).magnitude;
                // Rebuilds last frame's finger distance by subtracting each touch's deltaPosition.
                // Example: fingers now 300 px apart, 280 px before, difference 20, times zoomSpeed
                // gives a 0.2 scale increase.
                var lastMagnitude = (firstTouch.position - firstTouch.deltaPosition - (secondTouch.position - secondTouch.deltaPosition)).magnitude;
                var difference = currentMagnitude - lastMagnitude;
                var calc = difference * zoomSpeed;
                // Only x and y change; z stays whatever it was until a clamp below resets it to 1.
                coloringBoard.localScale += new Vector3(calc, calc, 0);
                // Clamps the zoom to 1 through scaleMax, checking x alone because x and y always
                // change together here.
                if (coloringBoard.localScale.x < 1)
                {
                    coloringBoard.localScale = Vector3.one;
                }
                if (coloringBoard.localScale.x > scaleMax)
                {
                    coloringBoard.localScale = new Vector3(scaleMax, scaleMax, 1);
                }

                //设置拖拽后会超出Mask裁剪范围
                var clamper = (coloringBoard as RectTransform).sizeDelta.x * (coloringBoard.localScale.x - 1) / 2;
                Vector2 pos;
                // Places the board at the current finger midpoint plus the stored offset scaled by
                // the new zoom, so the content under the fingers stays under them while zooming.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("Canvas").transform as RectTransform, new Vector2((Input.GetTouch(0).position.x + Input.GetTouch(1).position.x) / 2, (Input.GetTouch(0).position.y + Input.GetTouch(1).position.y) / 2), Camera.main, out pos);
                (coloringBoard as RectTransform).anchoredPosition = new Vector2(Mathf.Clamp((pos + twoFingerDragOffset * coloringBoard.localScale.x).x, -clamper, clamper), Mathf.Clamp((pos + twoFingerDragOffset * coloringBoard.localScale.x).y, -clamper, clamper));
            }
            // Keeps the mirror board, which carries the number labels, aligned with the
            // interactive board after drags, pinches and animations.
            if (gamePanelCanvas_GamePanel_ColoringBoard.localScale != coloringBoard.localScale || (gamePanelCanvas_GamePanel_ColoringBoard as RectTransform).anchoredPosition != (coloringBoard as RectTransform).anchoredPosition)
            {
                gamePanelCanvas_GamePanel_ColoringBoard.localScale = coloringBoard.localScale;
                (gamePanelCanvas_GamePanel_ColoringBoard as RectTransform).anchoredPosition = (coloringBoard as RectTransform).anchoredPosition;
            }
        }

        //页面进入
        public override void OnEnter()
        {
            // InitGame is a coroutine, so the board content appears a frame or more after the
            // panel opens; the loading item is hidden at its end.
            base.OnEnter();
            gamePanelCanvas_GamePanel.SetActive(true);
            StartCoroutine(InitGame());
            //横幅广告
            globalControl.AddBannerAds();
            //插屏广告
            globalControl.InitIntAds();

            globalControl.PlayBackgroundSound("AudioClip/bgingame3");
        }

        //页面暂停
        public override void OnPause()
        {
            base.OnPause();
            // Hides the game canvas while another panel sits on top; OnResume shows it again.
            gamePanelCanvas_GamePanel.SetActive(false);
            //横幅广告
            globalControl.RemoveBannerAds();
        }

        //页面继续
        public override void OnResume()
        {
            base.OnResume();
            gamePanelCanvas_GamePanel.SetActive(true);
            //横幅广告
            globalControl.AddBannerAds();

            globalControl.PlayBackgroundSound("AudioClip/bgingame3");
        }

        //页面退出
        public override void OnExit()
        {
            base.OnExit();
            gamePanelCanvas_GamePanel.SetActive(false);
            // Leaving the screen removes the banner and shows an interstitial ad.
            globalControl.RemoveBannerAds();
            //播放插屏广告
            globalControl.ShowInt();
        }

        //重置页面
        public override void RecyclingResources()
        {
            // Undoes what InitGame built: clone meshes, textures, pooled labels and buttons,
            // parsed parts and the references to the current picture.
            base.RecyclingResources();

            //回收资源
            rawImg_LineDraft.texture = null;
            rawImg_LineDraft1.texture = null;
            //处理SVG Mesh
            var temp = new GameObject[list_meshFilter.Count - 1];
            for (int i = 1; i < list_meshFilter.Count; i++)
            {
                temp[i - 1] = list_meshFilter[i].gameObject;
            }
            meshFilter_LineDraft.mesh.Clear();
            list_meshFilter = new List<MeshFilter>()
            {
                meshFilter_LineDraft
            };
            foreach (var item in temp)
            {
                // Destroy takes effect at the end of the frame; the list no longer refers to these
                // objects by then.
                Destroy(item);
            }
            temp = null;
            //绘制图片
            if (!currentTextureInfo.IsPureVector)
            {
                Array.Clear(pixels_Coloring, 0, pixels_Coloring.Length);
                (rawImg_Coloring.texture as Texture2D).LoadRawTextureData(pixels_Coloring);
                (rawImg_Coloring.texture as Texture2D).Apply();
                (rawImg_ColorfulColoring.texture as Texture2D).LoadRawTextureData(pixels_Coloring);
                (rawImg_ColorfulColoring.texture as Texture2D).Apply();
                // Restores the Mask that ColoringCompleted turns off for colorful pictures and
                // drops the decoded colorful image.
                rawImg_ColorfulColoring.GetComponent<Mask>().enabled = true;
                rawImg_ColorfulColoring.transform.GetChild(0).GetComponent<RawImage>().texture = null;
                Array.Clear(pixels_Prompt, 0, pixels_Prompt.Length);
                (rawImg_Prompt.texture as Texture2D).LoadRawTextureData(pixels_Prompt);
                (rawImg_Prompt.texture as Texture2D).Apply();
            }
            //恢复选中item
            if (selectedColorBtnGameObject != null)
            {
                // Returns the enlarged selected button to normal size before it goes back to the
                // pool.
                selectedColorBtnGameObject.transform.localScale = Vector3.one;
            }
            //回收对象池
            globalControl.UnSpawnAll("GamePrefabs/text_Digital");
            globalControl.UnSpawnAll("GamePrefabs/btn_Color");
            //清空part物体
            if (!currentTextureInfo.IsPureVector)
            {
                // Paired with ParseParts in InitGame, which also runs only for non pure vector
                // pictures.
                currentTextureInfo.ClearParts();
            }
            //回收资源
            currentTextureInfo = null;
            currentHistoricalObject = null;
            dict_DigitalPart = null;
            // Clears the per-picture references; Resources.UnloadUnusedAssets then frees the
            // assets no longer referenced, such as the line-draft textures set to null above.
            globalControl.GameFieldManagerClear();
            Resources.UnloadUnusedAssets();
        }

        //返回
        public override void GoBack()
        {
            base.GoBack();

            // Ignored while the panel is hidden, while input is blocked by the FindPart or
            // completion animation, or while loading is shown.
            if (canvasGroup.alpha == 0 || !canvasGroup.blocksRaycasts || globalControl.GetLoadingItem().gameObject.activeSelf) return;

            // Plain raster pictures save at once from the coloring texture and pop immediately;
            // colorful and pure vector pictures need a rendered frame for a screenshot, so they
            // pop in the save callback.
            if (!currentTextureInfo.IsPureVector)
            {
                if (!currentTextureInfo.IsColorful)
                {
                    Save();
                    uIManager.PopPanel();
                }
                else
                {
                    StartCoroutine(SaveAsync_Colorful(uIManager.PopPanel));
                }
            }
            else
            {
                StartCoroutine(SaveAsync(uIManager.PopPanel));
            }
        }

        //初始化涂色板
        private void InitColoringBoard()
        {
            //添加Mesh组件检测鼠标是否射线检测到
            var _mesh = coloringBoard.gameObject.AddComponent<MeshFilter>().mesh;
            // A quad covering the board's rect is built and given a MeshCollider so DoColor's
            // Physics.Raycast can report hitInfo.textureCoord, which Unity provides only for mesh
            // colliders.
            _mesh.Clear();
            //按照原始坐标创建vertices
            Vector3[] vertices = new Vector3[4];

            //把位置设置为(0,0,0)位置，否则Mesh顶点数据就错了
            Vector3 backupPos = coloringBoard.position;
            coloringBoard.position = Vector3.zero;

            // GetLocalCorners returns bottom-left, top-left, top-right, bottom-right, matching the
            // uv order below.
            coloringBoard.GetComponent<RectTransform>()
                .GetLocalCorners(vertices);

            //把位置设置回原来的
            coloringBoard.position = backupPos;

            _mesh.vertices = vertices;
            // UV (0,0) sits at the bottom-left corner, so textureCoord times 1024 gives pixel
            // coordinates with the origin at the bottom-left.
            _mesh.uv = new Vector2[] {
                            new Vector2(0,0),
                            new Vector2(0,1),
                            new Vector2(1,1),
                            new Vector2(1,0),
                        };
            // Two triangles, 0-1-2 and 0-2-3, cover the whole quad.
            _mesh.triangles = new int[] {
                            0,1,2,
                            0,2,3,
                        };
            // Added after the mesh is filled; Unity assigns the object's MeshFilter mesh to a
            // newly added MeshCollider, so the collider gets this quad.
            coloringBoard.gameObject.AddComponent<MeshCollider>();
        }

        //初始化游戏
        private IEnumerator InitGame()
        {
            // Waits until the end of the frame before resetting the board and reading the selected
            // picture and history from globalControl.
            yield return new WaitForEndOfFrame();
            //初始化变量
            //初始化画板位置及大小
            coloringBoard.localScale = Vector3.one;
            (coloringBoard as RectTransform).anchoredPosition = Vector2.zero;
            // Clears the selection; AutoColorBtn at the end sets a new one.
            selectedColorId = 0;
            selectedColor = new Color32();
            text_RemaingPart.text = 0.ToString();
            currentTextureInfo = globalControl.GetSelectedTextureInfo();
            // Parts are parsed here for raster pictures and cleared in RecyclingResources.
            if (!currentTextureInfo.IsPureVector)
            {
                currentTextureInfo.ParseParts();
            }
            currentHistoricalObject = globalControl.GetSelectedHistoricalObject();
            text_NumberOfPrompts.text = currentHistoricalObject.NumberOfPrompts.ToString();
            // A "+" replaces the count when no prompts remain; pressing the button then offers a
            // video in FindPart.
            if (currentHistoricalObject.NumberOfPrompts <= 0)
            {
                text_NumberOfPrompts.text = "+";
            }

            yield return new WaitForEndOfFrame();//等待一帧画板放缩正确
            // Three display modes: no SVG string shows the line-draft textures; an SVG in raster
            // mode draws lines as one mesh over the pixel textures; pure vector hides all
            // RawImages and colors geometry directly.
            if (string.IsNullOrEmpty(currentTextureInfo.SVGStr))
            {
                //没有SVGStr仅加载lineDraft
                rawImg_LineDraft.gameObject.SetActive(true);
                rawImg_LineDraft1.gameObject.SetActive(true);
                // Plain pictures paint into rawImg_Coloring, colorful pictures into
                // rawImg_ColorfulColoring, and only the one in use is shown.
                rawImg_Coloring.gameObject.SetActive(!currentTextureInfo.IsColorful);
                rawImg_Prompt.gameObject.SetActive(true);
                rawImg_ColorfulColoring.gameObject.SetActive(currentTextureInfo.IsColorful);
                foreach (var item in list_meshFilter)
                {
                    item.gameObject.SetActive(false);
                }
                rawImg_LineDraft.texture = globalControl.GetSelectedLineDraft();
                rawImg_LineDraft1.texture = globalControl.GetSelectedLineDraft();
            }
            else
            {
                //SVG模式与写实模式
                if (!currentTextureInfo.IsPureVector)
                {
                    rawImg_LineDraft.gameObject.SetActive(false);
                    rawImg_LineDraft1.gameObject.SetActive(false);
                    rawImg_Coloring.gameObject.SetActive(!currentTextureInfo.IsColorful);
                    rawImg_Prompt.gameObject.SetActive(true);
                    rawImg_ColorfulColoring.gameObject.SetActive(currentTextureInfo.IsColorful);
                    rawImg_ColorfulColoring.GetComponent<Mask>().enabled = true;
                }
                else
                {
                    rawImg_LineDraft.gameObject.SetActive(false);
                    rawImg_LineDraft1.gameObject.SetActive(false);
                    rawImg_Coloring.gameObject.SetActive(false);
                    rawImg_ColorfulColoring.gameObject.SetActive(false);
                    rawImg_Prompt.gameObject.SetActive(false);
                }
                foreach (var item in list_meshFilter)
                {
                    item.gameObject.SetActive(true);
                }
                // Tessellation runs only when the cached result for this mode is missing, so
                // reopening the same picture reuses it; the result is stored through
                // SetSVGGeometry.
                if (currentTextureInfo.IsPureVector ? (currentTextureInfo.List_PureVectorGeometrys == null) : (currentTextureInfo.SVGGeometry == null))
                {
                    TextReader reader = new StringReader(currentTextureInfo.SVGStr);
                    var sceneInfo = SVGParser.ImportSVG(reader);
                    // Pure vector uses a finer sampling step of 0.1 against 1 for line drafts,
                    // giving smoother curves at the cost of more vertices.
                    VectorUtils.TessellationOptions options = new VectorUtils.TessellationOptions() { StepDistance = 1.0f, SamplingStepSize = currentTextureInfo.IsPureVector ? 0.1f : 1f };
                    currentTextureInfo.SetSVGGeometry(VectorUtils.TessellateScene(sceneInfo.Scene, options));
                }
                if (!currentTextureInfo.IsPureVector)
                {
                    // The third FillMesh argument is SVG pixels per unit, so an SVG 2048 wide
                    // gives 2 and is halved to fit the 1024 board; a width of 0 falls back to 1.
                    float scale = currentTextureInfo.SVGWidth == 0 ? 1f : (currentTextureInfo.SVGWidth / 1024f);
                    VectorUtils.FillMesh(meshFilter_LineDraft.mesh, currentTextureInfo.SVGGeometry, scale);
                }
                else
                {
                    // Uncolored parts start white, which also clears any prompt gray left on the
                    // cached geometry from an earlier session.
                    foreach (var item in currentTextureInfo.PartsList)
                    {
                        if (item.isColored) continue;
                        item.Geom.Color = Color.white;
                    }
                    // One filter per geometry list: after RecyclingResources the list holds only
                    // the template, so count minus one clones are added, each with its own z
                    // offset of -1, -2 and so on.
                    if (list_meshFilter.Count != currentTextureInfo.List_PureVectorGeometrys.Count)
                    {
                        for (int i = 0; i < currentTextureInfo.List_PureVectorGeometrys.Count - 1; i++)
                        {
                            var gameObject = Instantiate(list_meshFilter[0].gameObject, list_meshFilter[0].transform.parent, false);
                            (gameObject.transform as RectTransform).anchoredPosition3D = new Vector3(0, 0, -(i + 1));
                            list_meshFilter.Add(gameObject.GetComponent<MeshFilter>());
                        }

                    }
                    // Waits a frame after instantiating the clones before filling their meshes.
                    yield return null;
                    for (int i = 0; i < currentTextureInfo.List_PureVectorGeometrys.Count; i++)
                    {
                        VectorUtils.FillMesh(list_meshFilter[i].mesh, currentTextureInfo.List_PureVectorGeometrys[i], 1f);
                    }
                }
            }

            //记录已涂色Part
            if (!currentTextureInfo.IsPureVector)
            {
                // Fresh arrays are all zeros, meaning every pixel is transparent until the history
                // replay below fills colored parts.
                pixels_Coloring = new byte[currentTextureInfo.TexWidth * currentTextureInfo.TexHeight * 4];
                pixels_Prompt = new byte[currentTextureInfo.TexWidth * currentTextureInfo.TexHeight * 4];
                // The colorful image is decoded into the child of rawImg_ColorfulColoring and
                // shown through its Mask, whose own texture receives pixels_Coloring;
                // ColoringCompleted turns the Mask off to reveal the whole image.
                Texture2D tex = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
                tex.LoadImage(currentTextureInfo.ColorfulPng);
                rawImg_ColorfulColoring.transform.GetChild(0).GetComponent<RawImage>().texture = tex;
            }
            else
            {
                Texture2D tex = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
                tex.LoadImage(currentTextureInfo.RecolorPng);
                // GetPixels32 is row-major from the bottom row, which matches the y * 1024 + x
                // lookups in GetTouchPart.
                pixels_RecolorPng = tex.GetPixels32();
            }
            coloredPartCount = 0;
            if (currentHistoricalObject.List_HistoricalColoring.Count > 0)
            {
                //检测一次对应textureinfo的一致性
                List<int> deleteTemp = new List<int>();
                // Stale ids are gathered first and removed afterwards, because removing from the
                // list inside its own foreach would throw.
                foreach (var item in currentHistoricalObject.List_HistoricalColoring)
                {
                    if (currentTextureInfo.ContainsPartId(item)) continue;
                    deleteTemp.Add(item);
                }
                if (deleteTemp.Count > 0)
                {
                    Debug.Log("历史记录与当前textureinfo存在不匹配");
                    foreach (var item in deleteTemp)
                    {
                        currentHistoricalObject.List_HistoricalColoring.Remove(item);
                    }
                    deleteTemp.Clear();
                    deleteTemp = null;
                }
                //匹配剩余
                foreach (var item in currentHistoricalObject.List_HistoricalColoring)
                {
                    // Linear search of all parts for each history id; the break stops at the first
                    // part with that id.
                    foreach (var item_PartInfo in currentTextureInfo.PartsList)
                    {
                        var temp = item_PartInfo.PartId;
                        if (temp.Equals(item))
                        {
                            if (!currentTextureInfo.IsPureVector)
                            {
                                foreach (var pixel in item_PartInfo.PixelsVectors)
                                {
                                    // Example: pixel (10, 3) with TexWidth 1024 gives (3 * 1024 +
                                    // 10) * 4 = 12328, so bytes 12328 to 12331 hold R, G, B and A.
                                    var index = (pixel.y * currentTextureInfo.TexWidth + pixel.x) * 4;
                                    pixels_Coloring[index] = item_PartInfo.PartColor.r;
                                    pixels_Coloring[index + 1] = item_PartInfo.PartColor.g;
                                    pixels_Coloring[index + 2] = item_PartInfo.PartColor.b;
                                    pixels_Coloring[index + 3] = item_PartInfo.PartColor.a;
                                }
                            }
                            else
                            {
                                // Pure vector parts are colored on their geometry; the meshes are
                                // refilled once after the replay.
                                item_PartInfo.Geom.Color = item_PartInfo.PartColor;
                            }

                            item_PartInfo.isColored = true;
                            coloredPartCount++;
                            break;
                        }
                    }
                }
            }
            //加载颜色纹理
            if (!currentTextureInfo.IsPureVector)
            {
                // Only the texture shown for this picture type gets the replayed colors; the
                // prompt texture starts empty until SelectColor fills it.
                if (!currentTextureInfo.IsColorful)
                {
                    (rawImg_Coloring.texture as Texture2D).LoadRawTextureData(pixels_Coloring);
                    (rawImg_Coloring.texture as Texture2D).Apply();
                }
                else
                {
                    (rawImg_ColorfulColoring.texture as Texture2D).LoadRawTextureData(pixels_Coloring);
                    (rawImg_ColorfulColoring.texture as Texture2D).Apply();
                }
                //加载提示纹理
                (rawImg_Prompt.texture as Texture2D).LoadRawTextureData(pixels_Prompt);
                (rawImg_Prompt.texture as Texture2D).Apply();
            }
            else
            {
                for (int i = 0; i < currentTextureInfo.List_PureVectorGeometrys.Count; i++)
                {
                    VectorUtils.FillMesh(list_meshFilter[i].mesh, currentTextureInfo.List_PureVectorGeometrys[i], 1f);
                }
            }
            // Percentage is floored: 7 of 30 parts is 23.3, shown as 23%; the bar gets the
            // unrounded fraction.
            text_ColoringProgress.text = string.Format("{0}%", Mathf.FloorToInt(((coloredPartCount / (float)currentTextureInfo.PartsList.Count)) * 100));
            img_ColoringProgress.fillAmount = ((coloredPartCount / (float)currentTextureInfo.PartsList.Count));

            // Built only from uncolored parts, so a color already finished in the history gets no
            // button and no labels.
            dict_DigitalPart = new Dictionary<int, List<Part>>();
            colorBtnList = new List<GameObject>();
            dict_NumberText = new Dictionary<Part, GameObject>();
            foreach (var item in currentTextureInfo.PartsList)
            {
                if (item.isColored) continue;
                //生成对应编号文本
                var text = globalControl.Spawn("GamePrefabs/text_Digital", gamePanelCanvas_GamePanel_ColoringBoard.Find("container_text_Digital"));
                dict_NumberText.Add(item, text);
                var text_Digital = text.GetComponent<Text>();
                text_Digital.text = item.ColorId.ToString();
                RectTransform textRect = text.transform as RectTransform;
                // Label box is 200 for parts with MaxR at most 3, else 100, then scaled by MaxR /
                // 100: MaxR 3 gives 200 * 0.03 = 6 units, MaxR 20 gives 100 * 0.2 = 20.
                float textSize = item.MaxR <= 3f ? 200 : 100f;
                textRect.sizeDelta = new Vector2(textSize, textSize);
                float scale = item.MaxR / 100f;
                textRect.localScale = new Vector2(scale, scale);
                // Pure vector center y is flipped against 1024, while raster center points are
                // used as stored.
                textRect.anchoredPosition = new Vector2(item.CenterPoint.x, currentTextureInfo.IsPureVector ? 1024 - item.CenterPoint.y : item.CenterPoint.y);

                // One button per distinct color id; the first uncolored part seen for that id
                // supplies the button color.
                if (!dict_DigitalPart.ContainsKey(item.ColorId))
                {
                    //生成对应颜色按钮
                    var colorbtn = globalControl.Spawn("GamePrefabs/btn_Color", container_btn_Color);
                    // Pooled buttons may still carry a listener from an earlier picture, so
                    // listeners are cleared first; the lambda captures this iteration's item.
                    colorbtn.GetComponent<Button>().onClick.RemoveAllListeners();
                    colorbtn.GetComponent<Button>().onClick.AddListener(() => SelectColor(item.ColorId, item.PartColor, colorbtn));
                    colorbtn.GetComponent<Image>().color = item.PartColor;
                    colorbtn.transform.Find("text_ColorId").GetComponent<Text>().text = item.ColorId.ToString();
                    // Label color comes from lightness (max + min) / 2 in integer math: color
                    // (200, 50, 50) gives 125, at most 128, so white text; (240, 240, 200) gives
                    // 220, so black.
                    int max = Mathf.Max(new int[] { item.PartColor.r, item.PartColor.g, item.PartColor.b });
                    int min = Mathf.Min(new int[] { item.PartColor.r, item.PartColor.g, item.PartColor.b });
                    colorbtn.transform.Find("text_ColorId").GetComponent<Text>().color = (max + min) / 2 <= 128 ? Color.white : Color.black;
                    dict_DigitalPart.Add(item.ColorId, new List<Part>());
                    colorBtnList.Add(colorbtn);
                }
                dict_DigitalPart[item.ColorId].Add(item);
            }
            // Sorts by the parsed label number in descending order; setting each as first sibling
            // in that order leaves the container ascending: ids 5, 2, 9 sort to 9, 5, 2 and end up
            // shown as 2, 5, 9.
            colorBtnList.Sort((left, right) =>
            {
                var a = int.Parse(left.transform.Find("text_ColorId").GetComponent<Text>().text);
                var b = int.Parse(right.transform.Find("text_ColorId").GetComponent<Text>().text);
                if (a < b) return 1;
                else if (a == b) return 0;
                else return -1;
            });
            foreach (var item in colorBtnList)
            {
                item.transform.SetAsFirstSibling();
            }
            // Selects the smallest remaining id before the loading screen is hidden.
            AutoColorBtn();
            globalControl.GetLoadingItem().HideLoading();
        }

        //自动选中编号最小的颜色按钮
        private void AutoColorBtn()
        {
            // With every color already finished the list is empty and no color is selected, so
            // taps do nothing.
            if (colorBtnList.Count <= 0) return;
            // Invoking onClick runs the SelectColor listener added in InitGame for the smallest
            // id.
            colorBtnList[colorBtnList.Count - 1].GetComponent<Button>().onClick.Invoke();
        }

        //选择颜色
        private void SelectColor(int colorId, Color32 color, GameObject btnColorGameObject)
        {
            // Stores the selection, redraws the prompt highlight for the new color and recounts
            // its remaining parts.
            selectedColorId = colorId;
            selectedColor = color;
            // The previously selected button returns to scale 1 and the new one grows to 1.3.
            if (selectedColorBtnGameObject != null)
            {
                selectedColorBtnGameObject.transform.localScale = Vector3.one;
            }
            selectedColorBtnGameObject = btnColorGameObject;
            btnColorGameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

            // Mesh indices to refill; a part maps to list index floor(GeomIndex / 10), so
            // GeomIndex 27 refills mesh 2, and each mesh is refilled once however many of its
            // parts change.
            List<int> temp = new List<int>();
            //还原上一次提示绘制
            if (!currentTextureInfo.IsPureVector)
            {
                // Raster prompts are cleared wholesale and rebuilt below for the new color.
                Array.Clear(pixels_Prompt, 0, pixels_Prompt.Length);
            }
            else
            {
                // Pure vector prompts are cleared by turning every uncolored part of the other
                // colors back to white and noting which meshes changed.
                foreach (var id in dict_DigitalPart.Keys)//上一次涂色的颜色
                {
                    if (id.Equals(colorId)) continue;
                    foreach (var partInfo in dict_DigitalPart[id])
                    {
                        if (partInfo.isColored) continue;
                        partInfo.Geom.Color = Color.white;
                        var index = Mathf.FloorToInt(partInfo.GeomIndex / 10f);
                        if (!temp.Contains(index)) temp.Add(index);
                    }
                }
            }
            // In raster mode temp is still empty here, so nothing is refilled.
            foreach (var index in temp)
            {
                VectorUtils.FillMesh(list_meshFilter[index].mesh, currentTextureInfo.List_PureVectorGeometrys[index], 1);
            }
            temp?.Clear();

            // Counts every uncolored part of the new color in both modes; the label shows this
            // number.
            remainPartCount = 0;
            foreach (var item in dict_DigitalPart[colorId])
            {
                if (item.isColored) continue;
                if (!currentTextureInfo.IsPureVector)
                {
                    foreach (var pixel in item.PixelsVectors)
                    {
                        var index = (pixel.y * currentTextureInfo.TexWidth + pixel.x) * 4;
                        // Opaque gray, 100 per channel, marks where the selected color still has
                        // to go.
                        pixels_Prompt[index] = 100;
                        pixels_Prompt[index + 1] = 100;
                        pixels_Prompt[index + 2] = 100;
                        pixels_Prompt[index + 3] = 255;
                    }
                }
                else
                {
                    // Only parts whose color equals the button's color turn gray; selectedColor
                    // came from the first part listed under this id.
                    if (item.PartColor.Equals(selectedColor))
                    {
                        item.Geom.Color = new Color32(100, 100, 100, 255);
                        var index = Mathf.FloorToInt(item.GeomIndex / 10f);
                        if (!temp.Contains(index)) temp.Add(index);
                    }
                }
                remainPartCount++;
            }
            // Raster uploads the rebuilt prompt buffer; pure vector refills only the meshes whose
            // parts turned gray.
            if (!currentTextureInfo.IsPureVector)
            {
                (rawImg_Prompt.texture as Texture2D).LoadRawTextureData(pixels_Prompt);
                (rawImg_Prompt.texture as Texture2D).Apply();
            }
            else
            {
                foreach (var index in temp)
                {
                    VectorUtils.FillMesh(list_meshFilter[index].mesh, currentTextureInfo.List_PureVectorGeometrys[index], 1);
                }
            }
            temp = null;
            text_RemaingPart.text = remainPartCount.ToString();
        }

        //涂色
        private void DoColor()
        {
            // No selection means nothing to paint; default(Color) is transparent black, so a fully
            // transparent selection also counts as none.
            if (selectedColorId == 0 || (Color)selectedColor == default(Color)) return;
            // Input.mousePosition is used for the tap position, and only a hit on the board's own
            // collider counts.
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            bool isHit = Physics.Raycast(ray, out var hitInfo, float.PositiveInfinity);
            if (!isHit)
            {
                return;
            }
            if (!(hitInfo.collider.gameObject == coloringBoard.gameObject))
            {
                return;
            }
            // textureCoord runs 0 to 1 from the bottom-left, so a hit at (0.5, 0.25) becomes pixel
            // (512, 256).
            var pixelsPos = new Vec2((int)(hitInfo.textureCoord.x * 1024), (int)(hitInfo.textureCoord.y * 1024));
            var partInfo = GetTouchPart(pixelsPos);
            if (partInfo != null)
            {
                // Both modes do the same bookkeeping: drop the label, paint the part, mark it
                // colored, update the counts, the progress and the history.
                if (!currentTextureInfo.IsPureVector)
                {
                    // Every part reachable here was uncolored at InitGame, so it received a label
                    // entry.
                    var text = dict_NumberText[partInfo];
                    dict_NumberText.Remove(partInfo);
                    globalControl.UnSpawn(text);

                    foreach (var pixel in partInfo.PixelsVectors)
                    {
                        var index = (pixel.y * currentTextureInfo.TexWidth + pixel.x) * 4;
                        pixels_Coloring[index] = selectedColor.r;
                        pixels_Coloring[index + 1] = selectedColor.g;
                        pixels_Coloring[index + 2] = selectedColor.b;
                        pixels_Coloring[index + 3] = selectedColor.a;
                    }
                    // Only the texture visible for this picture type is re-uploaded.
                    if (!currentTextureInfo.IsColorful)
                    {
                        (rawImg_Coloring.texture as Texture2D).LoadRawTextureData(pixels_Coloring);
                        (rawImg_Coloring.texture as Texture2D).Apply();
                    }
                    else
                    {
                        (rawImg_ColorfulColoring.texture as Texture2D).LoadRawTextureData(pixels_Coloring);
                        (rawImg_ColorfulColoring.texture as Texture2D).Apply();
                    }
                    partInfo.isColored = true;
                    coloredPartCount++;
                    remainPartCount--;
                    // The last part of this color: the selection is cleared, its button shrinks
                    // and returns to the pool, and the next smallest id is selected.
                    if (remainPartCount <= 0)
                    {
                        selectedColorId = 0;
                        selectedColor = new Color32();
                        selectedColorBtnGameObject.transform.localScale = Vector3.one;
                        //销毁颜色按钮
                        colorBtnList.Remove(selectedColorBtnGameObject);
                        globalControl.UnSpawn(selectedColorBtnGameObject);
                        //自动选中
                        AutoColorBtn();
                    }
                    text_RemaingPart.text = remainPartCount.ToString();

                    // Progress is recomputed from the counters and its text is stored in the
                    // history with the new part id.
                    text_ColoringProgress.text = string.Format("{0}%", Mathf.FloorToInt((float)coloredPartCount / currentTextureInfo.PartsList.Count * 100));
                    img_ColoringProgress.fillAmount = (float)coloredPartCount / currentTextureInfo.PartsList.Count;
                    currentHistoricalObject.SetColoringProgress(text_ColoringProgress.text);
                    // The part id goes into the history that InitGame replays next time.
                    currentHistoricalObject.List_HistoricalColoring.Add(partInfo.PartId);
                }
                else
                {
                    var text = dict_NumberText[partInfo];
                    dict_NumberText.Remove(partInfo);
                    globalControl.UnSpawn(text);

                    // Pure vector fills the geometry with the part's own color and refills only
                    // the mesh that contains it.
                    partInfo.Geom.Color = partInfo.PartColor;
                    int index = Mathf.FloorToInt(partInfo.GeomIndex / 10f);
                    VectorUtils.FillMesh(list_meshFilter[index].mesh, currentTextureInfo.List_PureVectorGeometrys[index], 1);

                    partInfo.isColored = true;
                    coloredPartCount++;
                    remainPartCount--;
                    if (remainPartCount <= 0)
                    {
                        selectedColorId = 0;
                        selectedColor = new Color32();
                        selectedColorBtnGameObject.transform.localScale = Vector3.one;
                        //销毁颜色按钮
                        colorBtnList.Remove(selectedColorBtnGameObject);
                        globalControl.UnSpawn(selectedColorBtnGameObject);
                        //自动选中
                        AutoColorBtn();
                    }
                    text_RemaingPart.text = remainPartCount.ToString();

                    text_ColoringProgress.text = string.Format("{0}%", Mathf.FloorToInt((float)coloredPartCount / currentTextureInfo.PartsList.Count * 100));
                    img_ColoringProgress.fillAmount = (float)coloredPartCount / currentTextureInfo.PartsList.Count;
                    currentHistoricalObject.SetColoringProgress(text_ColoringProgress.text);
                    currentHistoricalObject.List_HistoricalColoring.Add(partInfo.PartId);
                }
            }

            // Completion is reached when every part is colored, which makes the fraction exactly
            // 1.
            if (img_ColoringProgress.fillAmount != 1) return;
            StartCoroutine(ColoringCompleted());
        }

        //获取擦除对应的Part，Ignore已涂色
        private Part GetTouchPart(Vec2 pixelsPos)
        {
            // Two passes: the exact pixel first, then points within the touch circle, so a tap
            // slightly outside a small part still colors it.
            Part part = null;
            // Only uncolored parts of the selected color are candidates, so taps on other colors
            // never match.
            foreach (var item in dict_DigitalPart[selectedColorId])
            {
                if (item.isColored) continue;
                if (!currentTextureInfo.IsPureVector)
                {
                    // The cheap bounding-box test runs before the search of the part's pixel list.
                    if (pixelsPos.x >= item.PosXMin && pixelsPos.x <= item.PosXMax && pixelsPos.y >= item.PosYMin && pixelsPos.y <= item.PosYMax)//先检测是颜色区域的包围框是否在范围内(0.0002s)
                    {
                        if (item.PixelsVectors.Contains(pixelsPos))
                        {
                            part = item;
                            break;
                        }
                    }
                }
                else
                {
                    // Pure vector reads the recolor image at y * 1024 + x, so pixel (512, 256) is
                    // entry 262656, and matches that color against the part's ColorIndex.
                    var temp = pixels_RecolorPng[(pixelsPos.y * 1024 + pixelsPos.x)];
                    var key = item.ColorIndex;
                    if (key.Equals(temp))
                    {
                        part = item;
                        break;
                    }
                }
            }
            if (part != null)
            {
                return part;
            }
            else
            {
                //如果点击位置没有找到可涂色Part，用点击位置圆形范围内寻找
                List<Vec2> temp = new List<Vec2>();
                for (int r = 0; r <= touchCircleRadius * 2; r++)
                {
                    for (int c = 0; c <= touchCircleRadius * 2; c++)
                    {
                        var calcBool = touchCircle[r * (touchCircleRadius * 2 + 1) + c];
                        if (!calcBool) continue;
                        var calcX = pixelsPos.x + (c - touchCircleRadius);
                        var calcY = pixelsPos.y + (r - touchCircleRadius);
                        var calcVec2 = new Vec2(calcX, calcY);
                        if (pixelsPos.Equals(calcVec2) || calcX < 0 || calcX > 1023 || calcY < 0 || calcY > 1023)
                            continue;
                        temp.Add(calcVec2);
                    }
                }
                // Each point is tested against every candidate part, so the cost grows with the
                // number of disk points times the number of parts.
                foreach (var item in temp)
                {
                    foreach (var part_Info in dict_DigitalPart[selectedColorId])
                    {
                        if (part_Info.isColored) continue;
                        if (!currentTextureInfo.IsPureVector)
                        {
                            if (item.x >= part_Info.PosXMin && item.x <= part_Info.PosXMax && item.y >= part_Info.PosYMin && item.y <= part_Info.PosYMax)//先检测是颜色区域的包围框是否在范围内(0.0002s)
                            {
                                if (part_Info.PixelsVectors.Contains(item))
                                {
                                    part = part_Info;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            var t = pixels_RecolorPng[(item.y * 1024 + item.x)];
                            if (part_Info.ColorIndex.Equals(t))
                            {
                                part = part_Info;
                                break;
                            }
                        }
                    }
                    if (part != null)
                    {
                        temp = null;
                        return part;
                    }
                }
                temp = null;
                return null;
            }
        }

        //上色完成
        private IEnumerator ColoringCompleted()
        {
            // Shows an interstitial and blocks input while the board glides back to full view.
            globalControl.ShowInt();
            canvasGroup.blocksRaycasts = false;
            yield return new WaitForEndOfFrame();
            Vector2 lastPos = (coloringBoard as RectTransform).anchoredPosition;
            // Speeds are chosen so the glide takes about 30 frames at the current frame time: an
            // offset of 300 at deltaTime 0.02 gives 300 / 0.6 = 500 per second, 10 per frame, 30
            // frames.
            float posSpeed = (lastPos - Vector2.zero).magnitude / (30 * Time.deltaTime);//30帧
            Vector3 lastScale = coloringBoard.localScale;
            float scaleSpeed = ((lastScale - Vector3.one).magnitude) / (30 * Time.deltaTime);//30帧
            // The loop ends only on exact equality; each axis snaps to its target once the
            // remaining distance is within one step.
            while ((coloringBoard as RectTransform).anchoredPosition != Vector2.zero || coloringBoard.localScale != Vector3.one)
            {
                //平移
                if (((coloringBoard as RectTransform).anchoredPosition - Vector2.zero).magnitude <= posSpeed * Time.deltaTime)
                {
                    (coloringBoard as RectTransform).anchoredPosition = Vector2.zero;
                }
                else
                {
                    (coloringBoard as RectTransform).anchoredPosition += (Vector2.zero - lastPos).normalized * posSpeed * Time.deltaTime;
                }
                //缩放
                if ((coloringBoard.localScale - Vector3.one).magnitude <= scaleSpeed * Time.deltaTime)
                {
                    // Snapping removes the float error the stepping would leave.
                    coloringBoard.localScale = Vector3.one;
                }
                else
                {
                    // Direction stays fixed from the starting scale, so the zoom moves in a
                    // straight line back to 1.
                    coloringBoard.localScale += (Vector3.one - lastScale).normalized * scaleSpeed * Time.deltaTime;
                }
                yield return new WaitForEndOfFrame();
            }
            // Colorful pictures turn the Mask off to reveal the full colored image and clear the
            // line-draft mesh over it.
            if (currentTextureInfo.IsColorful)
            {
                rawImg_ColorfulColoring.GetComponent<Mask>().enabled = false;
                meshFilter_LineDraft.mesh.Clear();
            }
            yield return new WaitForSeconds(0.15f);
            // The completion particles play for 3 seconds before saving.
            gamePanelCanvas_GamePanel.transform.Find("effects_Completed").gameObject.SetActive(true);
            gamePanelCanvas_GamePanel.transform.Find("effects_Completed/ effects").GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(3);
            gamePanelCanvas_GamePanel.transform.Find("effects_Completed/ effects").GetComponent<ParticleSystem>().Stop();
            gamePanelCanvas_GamePanel.transform.Find("effects_Completed").gameObject.SetActive(false);

            // Each path saves, pops this panel and opens CompletedPanel. The picture, history and
            // line draft are read before PopPanel and written back to globalControl before
            // PushPanel, so CompletedPanel is handed this picture's data.
            if (!currentTextureInfo.IsPureVector)
            {
                if (!currentTextureInfo.IsColorful)
                {
                    // The plain raster save is synchronous, so the panel can be popped right after
                    // it.
                    Save();
                    var tempTextureInfo = currentTextureInfo;
                    var tempHistoricalObject = currentHistoricalObject;
                    var tempLineDraft = globalControl.GetSelectedLineDraft();
                    uIManager.PopPanel();
                    globalControl.SetSelectedTextureInfo(tempTextureInfo);
                    globalControl.SetSelectedHistoricalObject(tempHistoricalObject);
                    globalControl.SetSelectedLineDraft(tempLineDraft);
                    uIManager.PushPanel(PanelType.CompletedPanel);
                }
                else
                {
                    // The colorful save needs a rendered frame for its screenshot, so the switch
                    // to CompletedPanel happens in the callback.
                    StartCoroutine(SaveAsync_Colorful(() =>
                    {
                        var tempTextureInfo = currentTextureInfo;
                        var tempHistoricalObject = currentHistoricalObject;
                        var tempLineDraft = globalControl.GetSelectedLineDraft();
                        uIManager.PopPanel();
                        globalControl.SetSelectedTextureInfo(tempTextureInfo);
                        globalControl.SetSelectedHistoricalObject(tempHistoricalObject);
                        globalControl.SetSelectedLineDraft(tempLineDraft);
                        uIManager.PushPanel(PanelType.CompletedPanel);
                    }));
                }
            }
            else
            {
                // Pure vector also captures a screenshot, so the panel switch happens in the
                // callback.
                StartCoroutine(SaveAsync(() =>
                {
                    var tempTextureInfo = currentTextureInfo;
                    var tempHistoricalObject = currentHistoricalObject;
                    var tempLineDraft = globalControl.GetSelectedLineDraft();
                    uIManager.PopPanel();
                    globalControl.SetSelectedTextureInfo(tempTextureInfo);
                    globalControl.SetSelectedHistoricalObject(tempHistoricalObject);
                    globalControl.SetSelectedLineDraft(tempLineDraft);
                    uIManager.PushPanel(PanelType.CompletedPanel);
                }));
            }
        }

        //保存
        private void Save()
        {
            // Nothing is written when there is no history object or no colored part yet.
            if (currentHistoricalObject == null) return;
            if (currentHistoricalObject.List_HistoricalColoring.Count <= 0) return;
            currentHistoricalObject.UpdateStorageTime();
            // The history goes to JSON through JsonMapper under the picture's name, and the
            // thumbnail is the coloring texture itself rather than a screenshot.
            var json = JsonMapper.ToJson(currentHistoricalObject);
            globalControl.SaveHistoricalObject(currentHistoricalObject.TextureInfoName, json);
            globalControl.SaveHistoricalColoring(currentHistoricalObject.TextureInfoName, rawImg_Coloring.texture as Texture2D);
        }

        //异步保存(返回和完成)
        private IEnumerator SaveAsync(Action callBack)
        {
            // With no history object the coroutine ends without calling callBack; with an empty
            // history it calls callBack without saving.
            if (currentHistoricalObject == null) yield break;
            if (currentHistoricalObject.List_HistoricalColoring.Count <= 0)
            {
                callBack();
                yield break;
            }
            currentHistoricalObject.UpdateStorageTime();
            var json = JsonMapper.ToJson(currentHistoricalObject);
            globalControl.SaveHistoricalObject(currentHistoricalObject.TextureInfoName, json);

            // Zoom, position and labels are stored and reset so the capture shows the whole board
            // at scale 1 without numbers.
            Vector3 tempScale = coloringBoard.localScale;
            Vector2 tempVector = (coloringBoard as RectTransform).anchoredPosition;
            coloringBoard.localScale = Vector3.one;
            (coloringBoard as RectTransform).anchoredPosition = Vector2.zero;
            gamePanelCanvas_GamePanel_ColoringBoard.Find("container_text_Digital").gameObject.SetActive(false);

            // Uncolored parts keep their current color, possibly the prompt gray, in tempDict
            // while they turn white for the capture; the colors are restored afterwards.
            Dictionary<Part, Color32> tempDict = new Dictionary<Part, Color32>();
            foreach (var part in currentTextureInfo.PartsList)
            {
                if (part.isColored) continue;
                tempDict.Add(part, part.Geom.Color);
                part.Geom.Color = Color.white;
            }
            for (int i = 0; i < currentTextureInfo.List_PureVectorGeometrys.Count; i++)
            {
                VectorUtils.FillMesh(list_meshFilter[i].mesh, currentTextureInfo.List_PureVectorGeometrys[i], 1);
            }

            // Waits for the end of the frame so ReadPixels reads a frame rendered with the reset
            // board and the white parts.
            yield return new WaitForEndOfFrame();
            var rect = new Rect();
            Vector3[] corners = new Vector3[4];
            (coloringBoard as RectTransform).GetWorldCorners(corners);//世界坐标 左下 左上 右上 右下 顺时针
            // World corners 0, 1 and 2 are bottom-left, top-left and top-right; on screen,
            // bottom-left (100, 300) and top-right (980, 1180) give an 880 by 880 rect at (100,
            // 300).
            Vector2 rectPos = new Vector2(Camera.main.WorldToScreenPoint(corners[0]).x, Camera.main.WorldToScreenPoint(corners[0]).y);//面板左下角在屏幕坐标点
            Vector2 rectSize = new Vector2(Camera.main.WorldToScreenPoint(corners[2]).x - Camera.main.WorldToScreenPoint(corners[0]).x, Camera.main.WorldToScreenPoint(corners[1]).y - Camera.main.WorldToScreenPoint(corners[0]).y);
            rect.position = rectPos;
            rect.size = rectSize;
            // ReadPixels copies that screen rect into a new RGB24 texture.
            Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, true);
            tex.ReadPixels(rect, 0, 0, false);
            tex.Apply();

            // Restores the zoom, position, labels and part colors in the same frame, then saves
            // the capture and runs callBack.
            coloringBoard.localScale = tempScale;
            (coloringBoard as RectTransform).anchoredPosition = tempVector;
            gamePanelCanvas_GamePanel_ColoringBoard.Find("container_text_Digital").gameObject.SetActive(true);
            foreach (var pair in tempDict)
            {
                pair.Key.Geom.Color = pair.Value;
            }
            for (int i = 0; i < currentTextureInfo.List_PureVectorGeometrys.Count; i++)
            {
                VectorUtils.FillMesh(list_meshFilter[i].mesh, currentTextureInfo.List_PureVectorGeometrys[i], 1);
            }
            tempDict = null;
            
            globalControl.SaveHistoricalColoring(currentHistoricalObject.TextureInfoName, tex);

            callBack();
        }

        //异步保存(返回和完成) 智能线条模式
        private IEnumerator SaveAsync_Colorful(Action callBack)
        {
            // Same flow as SaveAsync, except that the prompt image is hidden for the capture and
            // no geometry is recolored.
            if (currentHistoricalObject == null) yield break;
            if (currentHistoricalObject.List_HistoricalColoring.Count <= 0)
            {
                callBack();
                yield break;
            }
            currentHistoricalObject.UpdateStorageTime();
            var json = JsonMapper.ToJson(currentHistoricalObject);
            globalControl.SaveHistoricalObject(currentHistoricalObject.TextureInfoName, json);

            Vector3 tempScale = coloringBoard.localScale;
            Vector2 tempVector = (coloringBoard as RectTransform).anchoredPosition;
            coloringBoard.localScale = Vector3.one;
            (coloringBoard as RectTransform).anchoredPosition = Vector2.zero;
            gamePanelCanvas_GamePanel_ColoringBoard.Find("container_text_Digital").gameObject.SetActive(false);
            // Hiding the prompt image keeps the gray highlight out of the capture; it is shown
            // again right after the capture.
            rawImg_Prompt.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
            var rect = new Rect();
            Vector3[] corners = new Vector3[4];
            (coloringBoard as RectTransform).GetWorldCorners(corners);//世界坐标 左下 左上 右上 右下 顺时针
            Vector2 rectPos = new Vector2(Camera.main.WorldToScreenPoint(corners[0]).x, Camera.main.WorldToScreenPoint(corners[0]).y);//面板左下角在屏幕坐标点
            Vector2 rectSize = new Vector2(Camera.main.WorldToScreenPoint(corners[2]).x - Camera.main.WorldToScreenPoint(corners[0]).x, Camera.main.WorldToScreenPoint(corners[1]).y - Camera.main.WorldToScreenPoint(corners[0]).y);
            rect.position = rectPos;
            rect.size = rectSize;
            Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, true);
            tex.ReadPixels(rect, 0, 0, false);
            tex.Apply();

            coloringBoard.localScale = tempScale;
            (coloringBoard as RectTransform).anchoredPosition = tempVector;
            gamePanelCanvas_GamePanel_ColoringBoard.Find("container_text_Digital").gameObject.SetActive(true);
            rawImg_Prompt.gameObject.SetActive(true);
            globalControl.SaveHistoricalColoring(currentHistoricalObject.TextureInfoName, tex);

            callBack();
        }

        //道具-找一个未涂颜色
        private IEnumerator FindPart()
        {
            //检测数量
            if (currentHistoricalObject.NumberOfPrompts <= 0)
            {
                // Out of prompts: unless AppData.NoAds is set, a dialog offers a video, and
                // accepting it registers this panel with globalControl before
                // AdsManager.WatchVideo is called.
                if (!AppData.NoAds)
                {
                    Debug.Log("看视频");
                    MobileNativePopups.OpenAlertDialog(LocalizationManager.Instance.GetString("tips"), LocalizationManager.Instance.GetString("tips_description"), LocalizationManager.Instance.GetString("tips_watch"), LocalizationManager.Instance.GetString("cancel"),
                    () =>
                    {
                        globalControl.SetGamePanel(this);
                        AdsManager.WatchVideo(4);
                    },
                    () =>
                    {

                    });
                }

                // No prompt is used up on this path.
                yield break;
            }
            //是否有可选颜色
            if (selectedColorId == 0 || (Color)selectedColor == default(Color)) yield break;
            //自减并更新
            if (currentHistoricalObject.NumberOfPrompts <= 0) yield break;
            // Spends one prompt and shows "+" once the count reaches zero.
            currentHistoricalObject.SetNumberOfPrompts(currentHistoricalObject.NumberOfPrompts - 1);
            text_NumberOfPrompts.text = currentHistoricalObject.NumberOfPrompts.ToString();
            if (currentHistoricalObject.NumberOfPrompts == 0) text_NumberOfPrompts.text = "+";

            //寻找最新一个未上色的Part
            Part partTemp = null;
            // The loop keeps overwriting partTemp, so the last uncolored part in the color's list
            // is chosen.
            foreach (var item in dict_DigitalPart[selectedColorId])
            {
                if (item.isColored) continue;
                partTemp = item;
            }
            if (partTemp == null) yield break;
            //计算缩放位移
            canvasGroup.blocksRaycasts = false;
            // Zoom that makes the part's longer side fill 80% of the screen, clamped to 1 through
            // 15: a 50 by 100 part on a 2000-high screen gives 1600 / 100 = 16, clamped to 15; a
            // 200 by 100 part on a 1080-wide screen gives 4.32.
            float scaleFactor = Mathf.Clamp(partTemp.PartWidth <= partTemp.PartHeight ? Screen.height * 0.8f / partTemp.PartHeight : Screen.width * 0.8f / partTemp.PartWidth, 1, scaleMax);
            Vector2 lastPos = (coloringBoard as RectTransform).anchoredPosition;
            float clamper = (coloringBoard as RectTransform).sizeDelta.x * (scaleFactor - 1) / 2;
            // Negated offset of the part's center from the board center, times the zoom. Board
            // 1024, part at (600, 700) sized 100 by 100: center (650, 750), offset (138, 238),
            // target (-552, -952) at zoom 4, inside the clamp of 1024 * 3 / 2 = 1536.
            Vector2 tempPos = (Vector2.zero - new Vector2(partTemp.PartStartPoint.x + partTemp.PartWidth / 2 - (coloringBoard as RectTransform).sizeDelta.x / 2, partTemp.PartStartPoint.y + partTemp.PartHeight / 2 - (coloringBoard as RectTransform).sizeDelta.y / 2)) * scaleFactor;
            Vector2 targetPos = new Vector2(Mathf.Clamp(tempPos.x, -clamper, clamper), Mathf.Clamp(tempPos.y, -clamper, clamper));
            // The same 30-frame pacing as ColoringCompleted, now toward the part rather than the
            // center.
            float posSpeed = (lastPos - targetPos).magnitude / (30 * Time.deltaTime);//30帧
            Vector3 lastScale = coloringBoard.localScale;
            Vector3 targetScale = new Vector3(scaleFactor, scaleFactor, 1);
            float scaleSpeed = ((lastScale - targetScale).magnitude) / (30 * Time.deltaTime);//30帧

            // Runs until both position and scale reach their targets exactly, snapping each once
            // it is within one step.
            while ((coloringBoard as RectTransform).anchoredPosition != targetPos || coloringBoard.localScale != targetScale)
            {
                //平移
                if (((coloringBoard as RectTransform).anchoredPosition - targetPos).magnitude <= posSpeed * Time.deltaTime)
                {
                    (coloringBoard as RectTransform).anchoredPosition = targetPos;
                }
                else
                {
                    (coloringBoard as RectTransform).anchoredPosition += (targetPos - lastPos).normalized * posSpeed * Time.deltaTime;
                }
                //缩放
                if ((coloringBoard.localScale - targetScale).magnitude <= scaleSpeed * Time.deltaTime)
                {
                    coloringBoard.localScale = targetScale;
                }
                else
                {
                    coloringBoard.localScale += (targetScale - lastScale).normalized * scaleSpeed * Time.deltaTime;
                }
                yield return new WaitForEndOfFrame();
            }
            // Input returns only after the board reaches the target.
            canvasGroup.blocksRaycasts = true;
        }

        //外部接口 提示道具增加
        public void AddPromptProps()
        {
            // Adds one prompt and saves right away so the new count persists, using the same three
            // save paths with empty callbacks.
            currentHistoricalObject.SetNumberOfPrompts(currentHistoricalObject.NumberOfPrompts + 1);
            text_NumberOfPrompts.text = currentHistoricalObject.NumberOfPrompts.ToString();
            //更新ColoringTexture.png图片
            if (!currentTextureInfo.IsPureVector)
            {
                if (!currentTextureInfo.IsColorful)
                {
                    Save();
                }
                else
                {
                    StartCoroutine(SaveAsync_Colorful(() => { }));
                }
            }
            else
            {
                StartCoroutine(SaveAsync(() => { }));
            }
        }

        //拖拽与缩放
        //场景中的单指拖拽和双指按住缩放
        public void OnPointerDown(PointerEventData eventData)
        {
            // Presses off the board are ignored; a press on it starts a one-finger drag from the
            // current offset.
            var raycastResult = eventData.pointerCurrentRaycast;
            if (raycastResult.gameObject != coloringBoard.gameObject) return;
            oneFingerDrag = true;
            pointerDownPos = eventData.position;
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("Canvas").transform as RectTransform, eventData.position, Camera.main, out pos);
            // Both positions are in Canvas local space, the same space OnDrag converts into.
            oneFingerDragOffset = (coloringBoard as RectTransform).anchoredPosition - pos;
            // A second touch reports pointerId 1, which starts a pinch using both current touches.
            if (eventData.pointerId == 1)//两个手指按下的时候
            {
                twoFingerDrag = true;//开始双指操作,记录双指点下后的中心点到图片中心点的偏移量
                Vector2 twoFingerCenter = new Vector2((Input.GetTouch(0).position.x + Input.GetTouch(1).position.x) / 2, (Input.GetTouch(0).position.y + Input.GetTouch(1).position.y) / 2);
                Vector2 centerPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("Canvas").transform as RectTransform, twoFingerCenter, Camera.main, out centerPos);
                // Divided by the current zoom so Update can multiply it by the new zoom as the
                // pinch proceeds.
                twoFingerDragOffset = ((coloringBoard as RectTransform).anchoredPosition - centerPos) / coloringBoard.localScale.x;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Releasing ends both drag modes; a release within touchCircleRadius screen pixels of
            // the press counts as a tap and paints.
            if (eventData.pointerCurrentRaycast.gameObject != coloringBoard.gameObject) return;
            oneFingerDrag = false;
            twoFingerDrag = false;
            // Example: press (100, 100) and release (112, 116) are exactly 20 apart, so the
            // release still paints.
            if (Vector2.Distance(pointerDownPos, eventData.position) > touchCircleRadius) return;//移动大于半径不触发Tap
            DoColor();
        }

        /// <summary>
        /// Moves the board only during a one-finger drag that is still over the board.
        /// </summary>
        public void OnDrag(PointerEventData eventData)//先于Update执行
        {
            var raycastResult = eventData.pointerCurrentRaycast;
            if (raycastResult.gameObject != coloringBoard.gameObject) return;
            // Cleared while a pinch is active, so Update alone controls the board then.
            if (!oneFingerDrag) return;

            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("Canvas").transform as RectTransform, eventData.position, Camera.main, out pos);

            //设置拖拽后会超出Mask裁剪范围
            var clamper = (coloringBoard as RectTransform).sizeDelta.x * (coloringBoard.localScale.x - 1) / 2;
            (coloringBoard as RectTransform).anchoredPosition = new Vector2(Mathf.Clamp((oneFingerDragOffset + pos).x, -clamper, clamper), Mathf.Clamp((oneFingerDragOffset + pos).y, -clamper, clamper));
        }

        //手动触发App退出保存
        private void OnApplicationQuit()
        {
            // On application quit the current progress is saved through the same three paths as
            // GoBack, without leaving the screen.
            if (currentHistoricalObject == null) return;
            if (!currentTextureInfo.IsPureVector)
            {
                if (!currentTextureInfo.IsColorful)
                {
                    Save();
                }
                else
                {
                    StartCoroutine(SaveAsync_Colorful(() => { }));
                }
            }
            else
            {
                StartCoroutine(SaveAsync(() => { }));
            }
        }
    }
}
