/*
 * Defines the bus-route data model and its JSON persistence. ClassBus holds a list of ClassBusNode
 * routes. ReadDefinition loads that list from a file in isolated storage, or, when that file is
 * absent, from the bundled data/bus.txt resource. It then saves the resource data through
 * writeFile, so later reads use the local copy. Each route node carries route information and two
 * station lists, one per direction, which can be searched by station name. The remaining
 * DataContract types describe route details and query results; member names serve as JSON keys,
 * except One_wayMileage, which maps to "One-wayMileage".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Windows.Resources;

namespace miraTra.commonClass
{
    //----Define for common class
    public class ClassBus {
        //data source
        public List<ClassBusNode> Items = new List<ClassBusNode>();
        //define data
        public string DataFilename = "busList.txt";
        /// <summary>
        /// The parameterless constructor reads and writes this file, while the string overload
        /// switches to QueryDataFilename.
        /// </summary>
        public string LocalDataFilename = "busList.txt";
        public string QueryDataFilename = "userbookQuery.txt";
        //Constructor
        public ClassBus()
        {
            //set default url for load local
            DataFilename = LocalDataFilename;
        }
        /// <summary>
        /// Selects QueryDataFilename, so ReadDefinition and writeFile work on the query file
        /// instead of the route list.
        /// </summary>
        public ClassBus(string filetype)
        {
            DataFilename = QueryDataFilename;
        }
        //Destructor
        ~ClassBus()
        {
            CleanData();
        }
        //clean data
        public void CleanData()
        {
            DataFilename = "";
        }
        /// <summary>
        /// Linear scan using ordinal string equality on busID. It returns the index of the first
        /// match, so duplicate IDs resolve to the earliest entry. It returns -1 when nothing
        /// matches or the list is empty.
        /// </summary>
        public int findIndex(string busID)
        {
            int iret = -1;
            for (int i = 0; i < this.Items.Count; i++)
            {
                var node = this.Items[i];
                if (busID == node.busID)
                {
                    iret = i;
                    break;
                }
            }
            return iret;
        }

        /// <summary>
        /// Replaces Items with the contents of the stored file, or, on first use, with the bundled
        /// resource. File paths are rooted with a backslash, so "busList.txt" becomes
        /// "\busList.txt". It returns 0 on every path; if neither source exists, Items is left
        /// empty by the Clear above.
        /// </summary>
        public int ReadDefinition()
        {
            string strBusDefinitionText = "";
            String filename = "\\" + this.DataFilename;
            Items.Clear();

            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isoStore.FileExists(filename))
                {
                    using (IsolatedStorageFileStream Stream = isoStore.OpenFile(filename, FileMode.Open))
                    {
                        using (StreamReader streamReader = new StreamReader(Stream))
                        {
                            strBusDefinitionText = streamReader.ReadToEnd();
                        }
                        // The text is turned back into UTF-8 bytes because
                        // DataContractJsonSerializer reads from a stream, not from a string.
                        using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(strBusDefinitionText)))
                        {
                            DataContractJsonSerializer dsz = new DataContractJsonSerializer(typeof(List<ClassBusNode>));
                            Items.Clear();
                            // ReadObject returns a new list, so Items now refers to a different
                            // object; any reference held to the old list will not see the loaded
                            // routes.
                            Items = (List<ClassBusNode>)dsz.ReadObject(memoryStream);
                        }
                    }
                }
                else
                {
                    // Fallback used when no local copy exists yet: the route list packaged with
                    // the app.
                    StreamResourceInfo resource = Application.GetResourceStream(new Uri("data/bus.txt", UriKind.Relative));
                    if (resource != null)
                    {
                        using (Stream stream = resource.Stream)
                        {
                            if (stream.CanRead) 
                            {
                                using (StreamReader streamReader = new StreamReader(stream))
                                {
                                    strBusDefinitionText = streamReader.ReadToEnd();
                                }
                                using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(strBusDefinitionText)))
                                {
                                    DataContractJsonSerializer dsz = new DataContractJsonSerializer(typeof(List<ClassBusNode>));
                                    Items.Clear();
                                    Items = (List<ClassBusNode>)dsz.ReadObject(memoryStream);
                                    // Saves the parsed list under DataFilename, so the next
                                    // ReadDefinition call takes the isolated-storage branch
                                    // instead of reading the resource.
                                    writeFile();
                                }
                            }
                        }
                    }    
                    
                }
            }
            return 0;
        }
        /// <summary>
        /// Serializes Items to JSON in memory, decodes the bytes as UTF-8 text, and writes that
        /// text to DataFilename. FileMode.Create overwrites any earlier file. Storage exceptions
        /// are not caught here; true is returned once the writer has been disposed.
        /// </summary>
        public bool writeFile()
        {
            String filename = "\\" + this.DataFilename;        
            DataContractJsonSerializer dsz = new DataContractJsonSerializer(typeof(List<ClassBusNode>));
            MemoryStream ms = new MemoryStream();
            dsz.WriteObject(ms, Items);
            byte[] json = ms.ToArray();
            ms.Close();
            string jsonText = Encoding.UTF8.GetString(json, 0, json.Length);
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(filename, FileMode.Create, isoStore))
                {
                    using (StreamWriter streamWriter = new StreamWriter(isoStream))
                    {
                        streamWriter.Write(jsonText);
                    }
                }
            }
            return true;
        }

    }

    [DataContract]  
    public class ClassBusNode  
    {
        [DataMember]  
        public string busID { get; set; }
        [DataMember]  
        public string busLabel { get; set; }
        [DataMember]  
        public string busFromTo { get; set; }
        [DataMember]  
        public string mbusID { get; set; }
        [DataMember]  
        public ClassRouteInfoNode RouteInfo { get; set; }
        [DataMember]  
        public List<ClassStationNode> busStation1  { get; set; }
        [DataMember]  
        public List<ClassStationNode> busStation2 { get; set; }

        /// <summary>
        /// Returns the index of the first station whose name matches StationName after every "站" is
        /// removed from both strings, so "Central站" matches "Central". A fromTo of 0 searches
        /// busStation1, and any other value searches busStation2. It returns -1 when there is no
        /// match.
        /// </summary>
        public int findStationName (int fromTo, string StationName)
        {
            int iret = -1;
            if (fromTo == 0) {
                for (int i = 0; i < this.busStation1.Count; i++)
                {
                    var station = this.busStation1[i];
                    string v1 = StationName;
                    string v2 = station.stationName;
                    v1 = v1.Replace("站", "");
                    v2 = v2.Replace("站", "");
                    if (v1 == v2)
                    {
                        iret = i;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.busStation2.Count; i++)
                {
                    var station = this.busStation2[i];
                    string v1 = StationName;
                    string v2 = station.stationName;
                    v1 = v1.Replace("站", "");
                    v2 = v2.Replace("站", "");
                    if (v1 == v2)
                    {
                        iret = i;
                        break;
                    }
                }
            }
            return iret;
        }

    }

    [DataContract]  
    public class ClassRouteInfoNode  
    {
        [DataMember]  
        public string WeekdayFirst { get; set; }
        [DataMember]  
        public string WeekdayLast { get; set; }
        [DataMember]  
        public string HolidayFirst { get; set; }
        [DataMember]  
        public string HolidayLast { get; set; }
        [DataMember]  
        public string GridSpacing { get; set; }
        [DataMember]  
        public string ChargingMethods { get; set; }
        [DataMember(Name = "One-wayMileage")]
        public string One_wayMileage { get; set; }
        [DataMember]  
        public string Notes { get; set; }
        [DataMember]  
        public string OperatingUnits { get; set; }
        [DataMember]  
        public string Phone { get; set; }
        [DataMember]  
        public string busID { get; set; }

    }
    
    [DataContract]  
    public class ClassStationNode  
    {
        [DataMember]  
        public string stationName { get; set; }
        [DataMember]  
        public string gps1 { get; set; }
        [DataMember]  
        public string gps2 { get; set; }
        [DataMember]  
        public string stationID { get; set; }
        [DataMember]  
        public string mStationID { get; set; }

    }

    /// <summary>
    /// Holds a list of routes like ClassBus does, but with no file handling of its own.
    /// </summary>
    public class ClassBusQueryResult {
        //data source
        public List<ClassBusNode> Items = new List<ClassBusNode>();
    }
    [DataContract]  
    public class ClassBusQueryResultNode  
    {
        [DataMember]
        public List<string> BusStatus1 { get; set; }
        [DataMember]
        public List<string> BusStatus2 { get; set; }
    }

    [DataContract]  
    public class ClassStationQueryResultNode
    {
        [DataMember]
        public string remendTimes { get; set; }
        [DataMember]
        public string remendStatus { get; set; }
    }
}
