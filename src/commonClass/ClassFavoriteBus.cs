/*
 * Keeps the saved favourite stops as a list and stores it in isolated storage as a single JSON
 * array file. The parameterless constructor targets the favourites file and the string constructor
 * targets a query file. ReadDefinition replaces Items with the file's contents, and writeFile
 * overwrites the file with Items, so callers change Items in memory and then call writeFile to
 * keep the change. findFavorite locates an entry by route, stop and direction.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using System.Text;
using System.Linq;
using System.Device.Location;
using System.Runtime.Serialization.Json;

using System.Windows.Controls.Maps;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Platform;

namespace miraTra.commonClass
{
    // 儲存我的最愛路線與站牌
    // 讀入與寫出與查詢最愛
    public class ClassFavoriteBus
    {

        /// <summary>
        /// ReadDefinition replaces this list rather than refilling it, so a reference kept from
        /// before a read still points at the old list.
        /// </summary>
        public List<ClassFavoriteBusNode> Items = new List<ClassFavoriteBusNode>();
        public string DataFilename = "FavoriteBus.txt";
        public string LocalDataFilename = "FavoriteBus.txt";
        public string QueryDataFilename = "userbookQuery.txt";

        public ClassFavoriteBus()
        {
            // 本機資料來源
            DataFilename = LocalDataFilename;
        }
        /// <summary>
        /// The argument is ignored; any call that passes a string selects the query file.
        /// </summary>
        public ClassFavoriteBus(string filetype)
        {
            // 本機資料來源
            DataFilename = QueryDataFilename;
        }
        // 解構
        ~ClassFavoriteBus()
        {
            // 清除路線
            CleanData();
        }

        // 清除路線資料
        public void CleanData()
        {
            // Runs from the finalizer; it only empties the file name and leaves Items as they are.
            DataFilename = "";
        }
        public int findFavorite(string busID,string stationID,string direction)
        {
            // Linear search that returns the index of the first match, or -1 when none matches;
            // the other fields play no part.
            int i = -1;
            for (int j = 0; j < Items.Count; j++)
            {
                ClassFavoriteBusNode node = Items[j];
                if (busID == node.busID && stationID == node.stationID && direction == node.direction)
                {
                    i = j;
                    break;
                }
            }
            return i;
        }
        #region 取出本地資料集

        public int ReadDefinition()
        {
            //建立變數
            string strBusDefinitionText="";
            // 檔案儲存名稱...
            string filename = "\\" + DataFilename;


            //清除我的最愛
            Items.Clear();

            //讀取檔案
            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // When the file doesn't exist, Items stays empty and the method still returns 0,
                // its only return value.
                if (appStorage.FileExists(filename))
                {
                    using (IsolatedStorageFileStream rawStream = appStorage.OpenFile(filename, FileMode.Open))
                    {
                        using (StreamReader reader = new StreamReader(rawStream))
                        {
                            // 因無法使用byte[] stream處理，故先讀取string
                            strBusDefinitionText = reader.ReadToEnd();
                        }

                        // 轉byte供反serial用
                        using (MemoryStream memstream = new MemoryStream(Encoding.UTF8.GetBytes(strBusDefinitionText)))
                        {
                            // 解序離
                            var sdc = new DataContractJsonSerializer(typeof(List<ClassFavoriteBusNode>));
                            Items.Clear();
                            // The whole file is read as text and re-encoded to UTF-8 bytes,
                            // because the serializer reads from a stream.
                            Items = (List<ClassFavoriteBusNode>)sdc.ReadObject(memstream);
                        }
                    }
                }
            };
            return 0;
        }
        #endregion

        #region 輸出本地資料集
        public bool writeFile()
        {
            //// 檔案名稱
            string filename = "\\" + DataFilename;

            var sdc = new DataContractJsonSerializer(typeof(List<ClassFavoriteBusNode>));
            MemoryStream ms = new MemoryStream();
            sdc.WriteObject(ms, Items);
            byte[] json = ms.ToArray();
            ms.Close();
            string jsonText = Encoding.UTF8.GetString(json, 0, json.Length);

            //寫入檔案
            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Create truncates any existing file, so each write stores the full list
                // instead of appending.
                using (IsolatedStorageFileStream outputFile = new IsolatedStorageFileStream(filename, FileMode.Create, appStorage))
                {
                    using (StreamWriter writer = new StreamWriter(outputFile))
                    {
                        writer.Write(jsonText);
                    }
                }
            };

            // Returns true on every path that completes; storage or serialization errors propagate
            // as exceptions.
            return true;
        }
        #endregion

    }
}
