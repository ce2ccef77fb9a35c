/*
 * Turns JSON text into the app's data with LitJson: album lists become Album entries, an album's
 * image list becomes TextureItem objects, and texture-info or history text becomes typed objects
 * through JsonMapper. Image parsing also lays out each item. It computes positions for a
 * horizontal main strip and a two-column grid of all items, converts them through a pooled item
 * GameObject, and sizes both scroll contents to fit. Parsing merges into existing collections and
 * skips names that are already present.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalColoring
{
    public class JsonParserManager : BaseManager
    {
        public JsonParserManager(GlobalControl globalControl) : base(globalControl)
        {
        }

        public override void Awake()
        {
            base.Awake();
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Update()
        {
            base.Update();
        }

        public void ParseAlbumData(string json, Dictionary<string, Album> dict_Album)
        {
            JsonData rootJsonData = JsonMapper.ToObject(json);

            JsonData albumCategoryJsonData;
            // Reads entries from the root key AlbumCategory, each with a name and a folder. Names
            // already in the dictionary are skipped, so parsing the same list twice adds nothing.
            foreach (var item in rootJsonData["AlbumCategory"])
            {
                albumCategoryJsonData = (JsonData)item;
                if (dict_Album.ContainsKey(albumCategoryJsonData["name"].ToString()))
                {
                    continue;
                }
                // Every album built from this list gets the Normal category.
                Album curAlbum = new Album(AlbumCategory.Normal, albumCategoryJsonData["name"].ToString(), albumCategoryJsonData["folder"].ToString());
                dict_Album.Add(curAlbum.albumName, curAlbum);
            }
        }

        public void ParseImagesData(string json, Album album)
        {
            JsonData rootJsonData = JsonMapper.ToObject(json);
            JsonData imageJsonData;
            foreach (var item in rootJsonData["TextureItems"])
            {
                imageJsonData = (JsonData)item;
                if (album.Dict_TextureItem.ContainsKey(imageJsonData["name"].ToString()))
                {
                    continue;
                }

                // isLock and isNew are cast directly and must be JSON booleans; isPureVector and
                // isColorful are optional and count as false when absent.
                TextureItem textureItem = new TextureItem(
                    album.albumName, album.albumFolderName, imageJsonData["name"].ToString(),
                    (bool)imageJsonData["isLock"], (bool)imageJsonData["isNew"],
                    imageJsonData.Keys.Contains("isPureVector") && (bool)imageJsonData["isPureVector"],
                    imageJsonData.Keys.Contains("isColorful") && (bool)imageJsonData["isColorful"],
                    album.Main_Scroll_AlbumChildren.content,
                    album.All_Scroll_AlbumChildren.content);

                album.Dict_TextureItem.Add(textureItem.textureInfoName, textureItem);

                // New items go to the front of the order list and all others to the back. Because
                // each new item is inserted at index 0, several new items end up in the reverse of
                // their JSON order.
                if (textureItem.isNew)
                {
                    album.List_TextureInfoName.Insert(0, textureItem.textureInfoName);
                }
                else
                {
                    album.List_TextureInfoName.Add(textureItem.textureInfoName);
                }
            }
            // Lays out every name in the order list, including items from earlier calls, using its
            // index as the slot number.
            foreach (var item in album.List_TextureInfoName)
            {
                // IndexOf gives the slot because each name appears in the list only once: a name
                // is added only when it first enters the dictionary.
                int count = album.List_TextureInfoName.IndexOf(item);

                //Main Panel
                Vector2 textureItemAnchoredPosition = new Vector2(0 + 220 + count * 430, 0);
                // In the main strip, slot n sits at x = 220 + 430 n, so slot 2 is at x = 1080.
                GameObject go_textureItem = globalControl.Spawn("SelectionPrefabs/item_Texture", album.Main_Scroll_AlbumChildren.content);
                (go_textureItem.transform as RectTransform).anchorMin = TextureItem.main_anchors;
                (go_textureItem.transform as RectTransform).anchorMax = TextureItem.main_anchors;
                (go_textureItem.transform as RectTransform).anchoredPosition = textureItemAnchoredPosition;
                // The pooled item is spawned under the content only to read back the local
                // position that these anchors and this anchored position produce; it is returned
                // to the pool immediately afterwards.
                Vector3 textureItemLocalPosition = (go_textureItem.transform as RectTransform).localPosition;
                globalControl.UnSpawn(go_textureItem);

                //All Panel
                Vector2 textureItemAnchoredPosition_All = new Vector2(0 + 280 + (count % 2) * (TextureItem.all_Size + TextureItem.all_Spacing), -(280 + (count / 2) * (TextureItem.all_Size + TextureItem.all_Spacing)));
                // The all-items grid has two columns: the column is n % 2 and the row is n / 2,
                // each step being all_Size + all_Spacing from a 280 offset, with rows going
                // downward. For example, slot 3 is column 1, row 1.
                GameObject go_textureItem_All = globalControl.Spawn("SelectionPrefabs/item_Texture", album.All_Scroll_AlbumChildren.content);
                (go_textureItem_All.transform as RectTransform).anchorMin = TextureItem.all_anchors;
                (go_textureItem_All.transform as RectTransform).anchorMax = TextureItem.all_anchors;
                (go_textureItem_All.transform as RectTransform).anchoredPosition = textureItemAnchoredPosition_All;
                Vector3 textureItemLocalPosition_All = (go_textureItem_All.transform as RectTransform).localPosition;
                globalControl.UnSpawn(go_textureItem_All);

                // Stores both the anchored and the local positions on the item.
                TextureItem textureItem = album.Dict_TextureItem[item];
                textureItem.SetTextureItemPosition(textureItemAnchoredPosition, textureItemLocalPosition, textureItemAnchoredPosition_All, textureItemLocalPosition_All);
            }
            // Strip width = 40 + count × (main_Size + main_Spacing) − main_Spacing, where count
            // covers every item in the album, not only those added by this call.
            album.Main_Scroll_AlbumChildren.content.sizeDelta = new Vector2(40 + (album.Dict_TextureItem.Count) * (TextureItem.main_Size + TextureItem.main_Spacing) - TextureItem.main_Spacing, album.Main_Scroll_AlbumChildren.content.sizeDelta.y);

            // Grid height uses the row count rounded up: 5 items need 3 rows, so height = 60 + 3 ×
            // (all_Size + all_Spacing) − all_Spacing. The width is left unchanged.
            album.All_Scroll_AlbumChildren.content.sizeDelta = new Vector2(album.All_Scroll_AlbumChildren.content.sizeDelta.x,
                (album.Dict_TextureItem.Count % 2 != 0) ?
                60 + ((album.Dict_TextureItem.Count / 2) + 1) * (TextureItem.all_Size + TextureItem.all_Spacing) - TextureItem.all_Spacing :
                60 + ((album.Dict_TextureItem.Count / 2)) * (TextureItem.all_Size + TextureItem.all_Spacing) - TextureItem.all_Spacing);
        }

        public TextureInfo ParseTextureInfo(string json)
        {
            return JsonMapper.ToObject<TextureInfo>(json);
        }

        public void ParseTextureInfoAsyn(string json, System.Action<TextureInfo> callBack)
        {
            globalControl.StartCoroutine(ParseTextureInfoAsynIEnumerator(json, callBack));
        }

        /// <summary>
        /// Waits one frame and then parses synchronously on the main thread, so only the start is
        /// deferred, not the work.
        /// </summary>
        private IEnumerator ParseTextureInfoAsynIEnumerator(string json, System.Action<TextureInfo> callBack)
        {
            yield return null;
            callBack(ParseTextureInfo(json));
            yield break;
        }

        /// <summary>
        /// 解析历史记录json
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public HistoricalObject ParseHistoricalObject(string json)
        {
            return JsonMapper.ToObject<HistoricalObject>(json);
        }
    }
}
