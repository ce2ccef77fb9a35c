/*
 * Keeps coloring history on disk under persistentDataPath: one JSON record per texture in
 * Historical/Json and a half-size PNG of the colored picture in Historical/Picture. Each file is
 * named by the MD5 hex of its intended full path, so saving, loading and deleting all rebuild that
 * path from textureInfoName and hash it. Saves write synchronously. Loads run as coroutines on
 * GlobalControl, read the file through WWW with a file URL, and report through a callback that
 * receives null when a file is missing or fails to read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace DigitalColoring
{
    public class HistoricalManager : BaseManager
    {
        public HistoricalManager(GlobalControl globalControl) : base(globalControl)
        {
        }

        public override void Awake()
        {
        }

        public override void Start()
        {
        }

        public override void Update()
        {
        }

        /// <summary>
        /// 保存历史记录
        /// </summary>
        /// <param name="json"></param>
        public void SaveHistoricalObject(string textureInfoName, string json)
        {
            //保存json
            string fullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, textureInfoName);
            // The hash input is persistentDataPath + /Historical/Json/ + the name, so if
            // persistentDataPath changes, the file name changes too and a record saved under the
            // old data path is not found.
            string md5Name = GetMd5String(fullName);
            string md5FullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, md5Name);

            // Creates the folder on the first save, because WriteAllText needs an existing
            // directory. WriteAllText then overwrites any earlier record with the same name.
            if (!System.IO.Directory.Exists(string.Format("{0}/Historical/Json/", Application.persistentDataPath)))
            {
                System.IO.Directory.CreateDirectory(string.Format("{0}/Historical/Json/", Application.persistentDataPath));
            }
            System.IO.File.WriteAllText(md5FullName, json);
        }

        /// <summary>
        /// 读取完整的json历史记录
        /// </summary>
        /// <param name="callBack"></param>
        public void LoadHistoricalObject(string textureInfoName, System.Action<string> callBack)
        {
            globalControl.StartCoroutine(LoadHistoricalObjectIEnumerator(textureInfoName, callBack));
        }

        public IEnumerator LoadHistoricalObjectIEnumerator(string textureInfoName, System.Action<string> callBack)
        {
            // Yields one frame before touching the disk, so the callback never runs inside the
            // call that started the coroutine.
            yield return null;
            string fullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, textureInfoName);
            string md5Name = GetMd5String(fullName);
            string md5FullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, md5Name);
            // A missing file is not logged; the callback gets null, just as it does on a read
            // error below.
            if (!System.IO.File.Exists(md5FullName))
            {
                callBack(null);
                yield break;
            }
            WWW www = new WWW("file:///" + md5FullName);
            // Polls once per frame until the read completes.
            while (!www.isDone)
            {
                yield return null;
            }
            if (www.error != null)
            {
                Debug.LogError(www.error);
                callBack(null);
                yield break;
            }
            callBack(www.text);
        }

        /// <summary>
        /// 一次读取专辑下所有的线稿历史记录
        /// </summary>
        /// <param name="textureInfoNames"></param>
        /// <param name="callBack"></param>
        public void LoadAlbumAllTextureItemHistoricalObject(string[] textureInfoNames, System.Action<Dictionary<string, string>> callBack)
        {
            globalControl.StartCoroutine(LoadAlbumAllTextureItemHistoricalObjectIEnumerator(textureInfoNames, callBack));
        }

        private IEnumerator LoadAlbumAllTextureItemHistoricalObjectIEnumerator(string[] textureInfoNames, System.Action<Dictionary<string, string>> callBack)
        {
            yield return null;

            //加载后获取，因为数量有限所以单个数量直接无限制加载
            //获得一个关键字对应的json字典
            Dictionary<string, string> dict_texHistorical = new Dictionary<string, string>();
            // Reads the files one after another, waiting frames between them. Every name gets an
            // entry, which is null when its file is missing or unreadable. A name repeated in
            // textureInfoNames makes Dictionary.Add throw, which ends the coroutine without a
            // callback.
            foreach (string name in textureInfoNames)
            {
                string fullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, name);
                string md5Name = GetMd5String(fullName);
                string md5FullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, md5Name);
                if (!System.IO.File.Exists(md5FullName))
                {
                    dict_texHistorical.Add(name, null);
                    continue;
                }
                WWW www = new WWW("file:///"+md5FullName);
                while (!www.isDone)
                {
                    yield return null;
                }
                if (www.error != null)
                {
                    Debug.LogError(www.error);
                    dict_texHistorical.Add(name, null);
                }
                else
                {
                    dict_texHistorical.Add(name, www.text);
                }
                
            }
            yield return null;
            // Called once, after every name has been tried and one more frame has passed.
            callBack(dict_texHistorical);
        }

        /// <summary>
        /// 保存涂色记录图
        /// </summary>
        /// <param name="texture2D"></param>
        public void SaveHistoricalColoring(string textureInfoName, Texture2D texture2D)
        {
            string fullName = string.Format("{0}/Historical/Picture/{1}", Application.persistentDataPath, textureInfoName);
            string md5Name = GetMd5String(fullName);
            string md5FullName = string.Format("{0}/Historical/Picture/{1}", Application.persistentDataPath, md5Name);
            if (!System.IO.Directory.Exists(string.Format("{0}/Historical/Picture/", Application.persistentDataPath)))
            {
                System.IO.Directory.CreateDirectory(string.Format("{0}/Historical/Picture/", Application.persistentDataPath));
            }

            //压缩图片
            int textureWidth = texture2D.width / 2;
            // Both sides are halved with integer division, so a 1025 x 769 drawing becomes 512 x
            // 384.
            int textureHeight = texture2D.height / 2;

            Texture2D comTexture2D = new Texture2D(textureWidth, textureHeight, TextureFormat.RGBA32, false);
            for (int j = 0; j < textureHeight; j++)
            {
                for (var i = 0; i < textureWidth; i++)
                {
                    // Reads the source with bilinear filtering at the same relative position
                    // (i/width, j/height); texture2D must be CPU-readable for GetPixelBilinear to
                    // work.
                    Color color = texture2D.GetPixelBilinear(((float)i / textureWidth), ((float)j / textureHeight));
                    comTexture2D.SetPixel(i, j, color);
                }
            }
            // Apply commits the pixels; the PNG written next replaces any earlier picture saved
            // for this name.
            comTexture2D.Apply();
            System.IO.File.WriteAllBytes(md5FullName, comTexture2D.EncodeToPNG());
            // Destroys the temporary texture right away, because Texture2D memory is not released
            // by garbage collection alone.
            Object.Destroy(comTexture2D);
        }

        public void LoadHistoricalColoring(string textureInfoName, System.Action<Texture2D> callBack)
        {
            globalControl.StartCoroutine(LoadHistoricalColoringIEnumerator(textureInfoName, callBack));
        }

        public IEnumerator LoadHistoricalColoringIEnumerator(string textureInfoName, System.Action<Texture2D> callBack)
        {
            yield return null;

            string fullName = string.Format("{0}/Historical/Picture/{1}", Application.persistentDataPath, textureInfoName);
            string md5Name = GetMd5String(fullName);
            string md5FullName = string.Format("{0}/Historical/Picture/{1}", Application.persistentDataPath, md5Name);
            if (!System.IO.File.Exists(md5FullName))
            {
                callBack(null);
                yield break;
            }
            WWW www = new WWW("file:///" + md5FullName);
            while (!www.isDone)
            {
                yield return null;
            }
            if (www.error != null)
            {
                Debug.LogError(www.error);
                callBack(null);
                yield break;
            }
            callBack(www.texture);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the path and writes each of the 16 bytes as two lowercase hex
        /// digits, giving a 32-character name; for example, byte 10 becomes 0a.
        /// </summary>
        private string GetMd5String(string fullName)
        {
            using MD5 md5 = MD5.Create();
            byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(fullName));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in buffer)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 读取所有历史记录，显示在History上
        /// </summary>
        /// <param name="callBack"></param>
        public void LoadAllHistorical(System.Action<List<HistoricalObject>> callBack)
        {
            globalControl.StartCoroutine(LoadAllHistoricalIEnumerator(callBack));
        }

        private IEnumerator LoadAllHistoricalIEnumerator(System.Action<List<HistoricalObject>> callBack)
        {
            // Waits for a fixed update before starting, rather than a plain frame.
            yield return new WaitForFixedUpdate();
            string path = string.Format("{0}/Historical/Json/", Application.persistentDataPath);
            if (!System.IO.Directory.Exists(path))
            {
                // If there is no history folder, the callback is never called, so callers receive
                // no empty list in that case.
                yield break;
            }
            //获取目录信息
            System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(path);
            List<HistoricalObject> result = new List<HistoricalObject>();

            //获取文件信息
            System.IO.FileInfo[] fileInfos = directoryInfo.GetFiles();
            // Every file in the folder is treated as a history record, in the order GetFiles
            // returns them. Unreadable files are logged and left out of the result.
            foreach (var fileInfo in fileInfos)
            {
                WWW www = new WWW("file:///" + fileInfo.FullName);
                while (!www.isDone)
                {
                    yield return null;
                }
                if (www.error != null)
                {
                    Debug.LogError(www.error);
                }
                else
                {
                    string json = www.text;
                    HistoricalObject historicalObject = globalControl.ParseHistoricalObject(json);
                    result.Add(historicalObject);
                }
            }
            callBack(result);
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public void DeleteHistoricalObject(string textureInfoName)
        {
            // Removes the JSON record and the picture independently: either may be missing, and
            // the other is still deleted.
            string jsonFullName = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, textureInfoName);
            string jsonMd5 = GetMd5String(jsonFullName);
            string jsonMd5Path = string.Format("{0}/Historical/Json/{1}", Application.persistentDataPath, jsonMd5);
            if (System.IO.File.Exists(jsonMd5Path))
            {
                System.IO.File.Delete(jsonMd5Path);
            }

            string pic = string.Format("{0}/Historical/Picture/{1}", Application.persistentDataPath, textureInfoName);
            string picMd5 = GetMd5String(pic);
            string picMd5Path = string.Format("{0}/Historical/Picture/{1}", Application.persistentDataPath, picMd5);

            if (System.IO.File.Exists(picMd5Path))
            {
                System.IO.File.Delete(picMd5Path);
            }
        }
    }
}
