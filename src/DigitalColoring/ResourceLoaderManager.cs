using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using UnityEngine.Networking;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;
using Unity.VectorGraphics;
namespace DigitalColoring
{
    public class ResourceLoaderManager : BaseManager
    {
        public ResourceLoaderManager(GlobalControl globalControl) : base(globalControl)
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

        #region Json加载
        /// <summary>
        /// 加载AlbumData
        /// </summary>
        /// <param name="path"></param>
        /// <param name="callBack"></param>
        public void LoadServerAlbumData(string path, Action<string, string> callBack)
        {
            // Returns at once; the callback runs on a later frame, after the request finishes.
            globalControl.StartCoroutine(LoadServerAlbumDataIEnumerator(path, callBack));
        }
        //网络协程
        IEnumerator LoadServerAlbumDataIEnumerator(string path, Action<string, string> callBack)
        {
            // The request starts one frame later, never within the caller's frame.
            yield return null;
            UnityWebRequest www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            // HTTP status errors and network failures both end here with a null body. On success
            // the body text is handed over with a null error.
            if (www.isHttpError || www.isNetworkError)
            {
                //下载失败时把错误交给回调
                callBack(www.error, null);
                yield break;
            }
            callBack(null, www.downloadHandler.text);
        }
        #endregion

        #region Json加载
        /// <summary>
        /// 加载TextureItem
        /// </summary>
        /// <param name="path"></param>
        /// <param name="album"></param>
        /// <param name="callBack"></param>
        public void LoadServerTextureItem(string path, Album album, Action<string, string,Album> callBack)
        {
            // The album is passed to the callback untouched, so the callback can tell which album
            // a response belongs to when several requests run at once.
            globalControl.StartCoroutine(LoadServerTextureItemIEnumerator(path, album, callBack));
        }
        //网络协程
        IEnumerator LoadServerTextureItemIEnumerator(string path, Album album, Action<string, string,Album> callBack)
        {
            yield return null;
            UnityWebRequest www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            if (www.isHttpError || www.isNetworkError)
            {
                //下载失败时把错误交给回调
                callBack(www.error, null, album);
                yield break;
            }
            // As with album data, success carries a null error and failure a null body, and the
            // album is sent back in both cases.
            callBack(null, www.downloadHandler.text,album);
        }
        #endregion

        /// <summary>
        /// PointType的TextureInfo
        /// </summary>
        /// <param name="path_local"></param>
        /// <param name="path_Server"></param>
        /// <param name="callBack"></param>
        public void LoadTextureInfo(string path_local, string path_Server, Action<string, string> callBack)
        {
            // Returns at once; the coroutine reports through callBack on a later frame.
            globalControl.StartCoroutine(LoadTextureInfoIEnumerator(path_local, path_Server, callBack));
        }
        //网络协程
        IEnumerator LoadTextureInfoIEnumerator(string path_local, string path_Server, Action<string, string> callBack)
        {
            //获得 文件完整路径 
            string md5Str = GetMd5String(path_Server);
            // Only the server path feeds the cache key, so one URL always maps to one file name.
            string cachePath = Application.persistentDataPath + "/Cache/";
            //下载资源
            if (File.Exists(Path.Combine(cachePath, md5Str)))
            {
                string filePath = "file:///" + Path.Combine(cachePath, md5Str);
                UnityWebRequest www = UnityWebRequest.Get(filePath);
                yield return www.SendWebRequest();
                if (www.isHttpError || www.isNetworkError)
                {
                    // Unlike the other loaders, the error callback here also carries whatever text
                    // the failed request downloaded.
                    callBack(www.error, www.downloadHandler.text);
                    yield break;
                }
                callBack(null, www.downloadHandler.text);
            }
            else
            {
                UnityWebRequest www = UnityWebRequest.Get(path_Server);

                yield return www.SendWebRequest();
                if (www.isHttpError || www.isNetworkError)
                {
                    callBack(www.error, www.downloadHandler.text);
                    yield break;
                }

                // The server body is treated as a zip archive. Only its first entry is read, and a
                // zip with no entries is reported as an error.
                ZipInputStream zipInputStream = new ZipInputStream(new MemoryStream(www.downloadHandler.data));
                ZipEntry entry = zipInputStream.GetNextEntry();
                if (entry == null)
                {
                    callBack("Unzip the zip file failed.", null);
                    yield break;
                }

                List<byte> tempBytesList = new List<byte>();
                try
                {
                    // Reads the entry in 1024-byte chunks until Read returns 0, appending each
                    // byte. An exception from a corrupt archive becomes an error callback instead
                    // of escaping the coroutine.
                    byte[] data = new byte[1024];
                    while (true)
                    {
                        int size = zipInputStream.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            for (int i = 0; i < size; i++)
                            {
                                tempBytesList.Add(data[i]);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    callBack("Unzip the zip file failed:" + ex.ToString(), null);
                    yield break;
                }

                // An entry that decompresses to nothing counts as a failure, so an empty result is
                // never passed on as JSON.
                if (tempBytesList.Count <= 0)
                {
                    callBack("Unzip the zip file failed.", null);
                    yield break;
                }
                zipInputStream.Close();
                byte[] dataBytes = tempBytesList.ToArray();
                string json = Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);
                // The callback gets the JSON first, and the cache file is written one frame later,
                // so a load of the same URL started in that frame still misses the cache.
                callBack(null, json);
                yield return null;
                // The folder is created on first write, so the first download on a fresh install
                // can still be cached.
                if (!Directory.Exists(cachePath))
                {
                    Directory.CreateDirectory(cachePath);
                }
                // Overwrites any existing file of that name.
                File.WriteAllText(Path.Combine(cachePath, md5Str), json);

            }
        }


        //网络协程
        public void LoadColorfulTextureInfo(string path_json, string path_colorful, Action<string, string,byte[]> callBack)
        {
            // The callback fires at most once, either with an error and two nulls or with the JSON
            // text and the colored image bytes.
            globalControl.StartCoroutine(LoadColorfulTextureInfoIEnumerator(path_json, path_colorful, callBack));
        }
        private IEnumerator LoadColorfulTextureInfoIEnumerator(string path_json, string path_colorful, Action<string, string, byte[]> callBack)
        {
            yield return null;
            //加载Json
            //获得 文件完整路径 
            string md5Str = GetMd5String(path_json);
            // All loaders share this folder, so their files are told apart only by the hash of
            // their URL.
            string cachePath = Application.persistentDataPath + "/Cache/";
            yield return null;
            // Stage one loads the JSON from the cache or from a zipped download, as
            // LoadTextureInfo does, but here the cache is written before going on instead of after
            // a callback.
            string json;
            //下载资源
            if (File.Exists(Path.Combine(cachePath, md5Str)))
            {
                string filePath = "file:///" + Path.Combine(cachePath, md5Str);
                UnityWebRequest request_json = UnityWebRequest.Get(filePath);
                yield return request_json.SendWebRequest();
                if (request_json.isHttpError || request_json.isNetworkError)
                {
                    callBack(request_json.error, null, null);
                    yield break;
                }
                json = request_json.downloadHandler.text;
            }
            else
            {
                UnityWebRequest request_json = UnityWebRequest.Get(path_json);
                yield return request_json.SendWebRequest();
                if (request_json.isHttpError || request_json.isNetworkError)
                {
                    callBack(request_json.error, null, null);
                    yield break;
                }
                // The unzip works as in LoadTextureInfo: first entry only, 1024-byte chunks, and
                // exceptions or empty output reported as errors with both payloads null.
                ZipInputStream zipInputStream = new ZipInputStream(new MemoryStream(request_json.downloadHandler.data));
                ZipEntry entry = zipInputStream.GetNextEntry();
                if (entry == null)
                {
                    callBack("Unzip the zip file failed.", null, null);
                    yield break;
                }

                List<byte> tempBytesList = new List<byte>();
                try
                {
                    byte[] data = new byte[1024];
                    while (true)
                    {
                        int size = zipInputStream.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            for (int i = 0; i < size; i++)
                            {
                                tempBytesList.Add(data[i]);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    callBack("Unzip the zip file failed:" + ex.ToString(), null, null);
                    yield break;
                }

                if (tempBytesList.Count <= 0)
                {
                    callBack("Unzip the zip file failed.", null, null);
                    yield break;
                }
                zipInputStream.Close();
                byte[] dataBytes = tempBytesList.ToArray();
                json = Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

                if (!Directory.Exists(cachePath))
                {
                    Directory.CreateDirectory(cachePath);
                }
                File.WriteAllText(Path.Combine(cachePath, md5Str), json);
            }
            // The JSON cache file exists by now, so if the image stage fails, a retry reads the
            // JSON from the cache.
            yield return null;


            //加载彩色图
            string md5Str_colorful = GetMd5String(path_colorful);
            // Stage two caches the colored image under the MD5 of its own URL and passes it on as
            // raw bytes, without decoding.
            byte[] colorfulpng;
            //下载资源
            if (File.Exists(Path.Combine(cachePath, md5Str_colorful)))
            {
                string filePath = "file:///" + Path.Combine(cachePath, md5Str_colorful);
                UnityWebRequest request_colorful = UnityWebRequest.Get(filePath);
                yield return request_colorful.SendWebRequest();
                if (request_colorful.isHttpError || request_colorful.isNetworkError)
                {
                    callBack(request_colorful.error, null, null);
                    yield break;
                }
                colorfulpng = request_colorful.downloadHandler.data;
            }
            else
            {
                UnityWebRequest request_colorful = UnityWebRequest.Get(path_colorful);
                yield return request_colorful.SendWebRequest();
                if (request_colorful.isHttpError || request_colorful.isNetworkError)
                {
                    // Server failures for the image get a "recolorpng" prefix, which sets them
                    // apart from JSON failures in the error text. Cache-read failures carry the
                    // bare error.
                    callBack("recolorpng" + request_colorful.error, null, null);
                    yield break;
                }
                colorfulpng = request_colorful.downloadHandler.data;
                if (!Directory.Exists(cachePath))
                {
                    Directory.CreateDirectory(cachePath);
                }
                // The PNG is stored exactly as downloaded, and a cache hit returns those same
                // bytes.
                File.WriteAllBytes(Path.Combine(cachePath, md5Str_colorful), request_colorful.downloadHandler.data);
            }
            // Success delivers the stage-one JSON and the image bytes together in one call.
            callBack(null, json, colorfulpng);
        }

        /// <summary>
        /// Loads three files in a fixed order: JSON, then SVG, then the recolor image. The first
        /// failure stops the chain, so later files are not requested. On success all three arrive
        /// in one callback.
        /// </summary>
        public void LoadPureVectorTextureInfo(string path_json, string path_svg, string path_recolor, Action<string, string, string, byte[]> callBack)
        {
            globalControl.StartCoroutine(LoadPureVectorTextureInfoIEnumerator(path_json, path_svg, path_recolor, callBack));
        }
        private IEnumerator LoadPureVectorTextureInfoIEnumerator(string path_json, string path_svg, string path_recolor, Action<string, string, string, byte[]> callBack)
        {
            // Waits one frame before any work, as the other loaders do.
            yield return null;
            //加载Json
            //获得 文件完整路径 
            string md5Str = GetMd5String(path_json);
            string cachePath = Application.persistentDataPath + "/Cache/";
            string json;
            //下载资源
            if (File.Exists(Path.Combine(cachePath, md5Str)))
            {
                string filePath = "file:///" + Path.Combine(cachePath, md5Str);
                UnityWebRequest request_json = UnityWebRequest.Get(filePath);

                yield return request_json.SendWebRequest();
                if (request_json.isHttpError || request_json.isNetworkError)
                {
                    callBack(request_json.error, null, null, null);
                    yield break;
                }
                json = request_json.downloadHandler.text;
            }
            else
            {
                UnityWebRequest request_json = UnityWebRequest.Get(path_json);
                yield return request_json.SendWebRequest();
                if (request_json.isHttpError || request_json.isNetworkError)
                {
                    callBack(request_json.error, null, null, null);
                    yield break;
                }
                ZipInputStream zipInputStream = new ZipInputStream(new MemoryStream(request_json.downloadHandler.data));
                ZipEntry entry = zipInputStream.GetNextEntry();
                if (entry == null)
                {
                    callBack("Unzip the zip file failed.", null, null, null);
                    yield break;
                }

                List<byte> tempBytesList = new List<byte>();
                try
                {
                    byte[] data = new byte[1024];
                    while (true)
                    {
                        int size = zipInputStream.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            for (int i = 0; i < size; i++)
                            {
                                tempBytesList.Add(data[i]);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    callBack("Unzip the zip file failed:" + ex.ToString(), null, null, null);
                    yield break;
                }

                if (tempBytesList.Count <= 0)
                {
                    callBack("Unzip the zip file failed.", null, null, null);
                    yield break;
                }
                zipInputStream.Close();
                byte[] dataBytes = tempBytesList.ToArray();
                json = Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);
                if (!Directory.Exists(cachePath))
                {
                    Directory.CreateDirectory(cachePath);
                }
                // The JSON is cached before the SVG stage begins, so a later SVG failure leaves it
                // on disk for a retry.
                File.WriteAllText(Path.Combine(cachePath, md5Str), json);
            }
            yield return null;
            //加载svg文件
            string md5Str_svg = GetMd5String(path_svg);
            // Stage two works like the JSON stage: the SVG download is also a zip whose first
            // entry is unzipped and cached as text under the MD5 of path_svg.
            string svgtext;
            //下载资源
            if (File.Exists(Path.Combine(cachePath, md5Str_svg)))
            {
                string filePath = "file:///" + Path.Combine(cachePath, md5Str_svg);
                UnityWebRequest request_svg = UnityWebRequest.Get(filePath);
                yield return request_svg.SendWebRequest();
                if (request_svg.isHttpError || request_svg.isNetworkError)
                {
                    callBack(request_svg.error, null, null, null);
                    yield break;
                }
                svgtext = request_svg.downloadHandler.text;
            }
            else
            {
                UnityWebRequest request_svg = UnityWebRequest.Get(path_svg);
                yield return request_svg.SendWebRequest();
                if (request_svg.isHttpError || request_svg.isNetworkError)
                {
                    callBack(request_svg.error, null, null, null);
                    yield break;
                }
                ZipInputStream zipInputStream = new ZipInputStream(new MemoryStream(request_svg.downloadHandler.data));
                ZipEntry entry = zipInputStream.GetNextEntry();
                if (entry == null)
                {
                    callBack("Unzip the zip file failed.", null, null, null);
                    yield break;
                }

                List<byte> tempBytesList = new List<byte>();
                try
                {
                    byte[] data = new byte[1024];
                    while (true)
                    {
                        int size = zipInputStream.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            for (int i = 0; i < size; i++)
                            {
                                tempBytesList.Add(data[i]);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    callBack("Unzip the zip file failed:" + ex.ToString(), null, null, null);
                    yield break;
                }

                if (tempBytesList.Count <= 0)
                {
                    callBack("Unzip the zip file failed.", null, null, null);
                    yield break;
                }
                zipInputStream.Close();
                byte[] dataBytes = tempBytesList.ToArray();
                svgtext = Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);

                if (!Directory.Exists(cachePath))
                {
                    Directory.CreateDirectory(cachePath);
                }
                File.WriteAllText(Path.Combine(cachePath, md5Str_svg), svgtext);
            }
            // Each stage yields a frame before the next, which spreads the disk and network work
            // over several frames.
            yield return null;
            //加载recolor
            string md5Str_recolor = GetMd5String(path_recolor);
            // Stage three handles the recolor image as raw PNG bytes, cached as downloaded and
            // never unzipped. Its server failures get the "recolorpng" prefix.
            byte[] recolorpng;
            //下载资源
            if (File.Exists(Path.Combine(cachePath, md5Str_recolor)))
            {
                string filePath = "file:///" + Path.Combine(cachePath, md5Str_recolor);
                UnityWebRequest request_recolor = UnityWebRequest.Get(filePath);
                yield return request_recolor.SendWebRequest();
                if (request_recolor.isHttpError || request_recolor.isNetworkError)
                {
                    callBack(request_recolor.error, null, null, null);
                    yield break;
                }
                recolorpng = request_recolor.downloadHandler.data;
            }
            else
            {
                UnityWebRequest request_recolor = UnityWebRequest.Get(path_recolor);
                yield return request_recolor.SendWebRequest();
                if (request_recolor.isHttpError || request_recolor.isNetworkError)
                {
                    callBack("recolorpng" + request_recolor.error, null, null, null);
                    yield break;
                }
                recolorpng = request_recolor.downloadHandler.data;
                if (!Directory.Exists(cachePath))
                {
                    Directory.CreateDirectory(cachePath);
                }
                File.WriteAllBytes(Path.Combine(cachePath, md5Str_recolor), request_recolor.downloadHandler.data);
            }
            // Reached only when all three stages succeeded.
            callBack(null, json, svgtext, recolorpng);
        }
        #region 加载线稿
        /// <summary>
        /// Unlike the other loaders, the result is a decoded Texture2D rather than raw data.
        /// </summary>
        public void LoadLineDraft(string path_local, string path_Server, Action<string, Texture2D> callBack)
        {
            globalControl.StartCoroutine(LoadLineDraftIEnumerator(path_local, path_Server, callBack));
        }
        public IEnumerator LoadLineDraftIEnumerator(string path_local, string path_Server, Action<string, Texture2D> callBack)
        {
            // The cache key comes from the server path alone, as in the other loaders.
            string md5Str = GetMd5String(path_Server);
            string cachePath = Application.persistentDataPath + "/Cache/";
            yield return null;
            //下载资源
            if (File.Exists(Path.Combine(cachePath, md5Str)))
            {
                string filePath = "file:///" + Path.Combine(cachePath, md5Str);
                // Passing true for nonReadable keeps the texture's pixels out of reach of script
                // code, such as GetPixels.
                UnityWebRequest request_png = UnityWebRequestTexture.GetTexture(filePath, true);

                yield return request_png.SendWebRequest();
                if (request_png.isHttpError || request_png.isNetworkError)
                {
                    // Failures pass a null texture.
                    callBack(request_png.error, null);
                    yield break;
                }
                callBack(null, DownloadHandlerTexture.GetContent(request_png));
                yield return null;
            }
            else
            {
                UnityWebRequest request_png = UnityWebRequestTexture.GetTexture(path_Server, true);

                yield return request_png.SendWebRequest();
                if (request_png.isHttpError || request_png.isNetworkError)
                {
                    callBack(request_png.error, null);
                    yield break;
                }
                // The texture is delivered before the PNG bytes are cached, one frame later.
                callBack(null, DownloadHandlerTexture.GetContent(request_png));
                yield return null;
                if (!Directory.Exists(cachePath))
                {
                    Directory.CreateDirectory(cachePath);
                }
                // The cache keeps the encoded PNG bytes rather than the texture, so a cache hit
                // decodes them again through the same texture request.
                File.WriteAllBytes(Path.Combine(cachePath, md5Str), request_png.downloadHandler.data);
                yield return null;
            }
        }
        #endregion

        /// <summary>
        /// 通过包名获取MD5 加密后的字符串
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        private string GetMd5String(string fullName)
        {
            using MD5 mD5 = MD5.Create();

            // Hashes the UTF-8 bytes of the text, and each byte is written as two lowercase hex
            // digits, 0x0A becoming "0a". The name is always 32 characters, and the same URL
            // always gives the same name.
            byte[] buffer = mD5.ComputeHash(Encoding.UTF8.GetBytes(fullName));
            StringBuilder md5Info = new StringBuilder();
            foreach (byte item in buffer)
            {
                md5Info.Append(item.ToString("x2"));
            }
            return md5Info.ToString();
        }
    }
}
