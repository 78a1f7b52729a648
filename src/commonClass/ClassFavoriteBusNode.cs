/*
 * JSON data contract for one saved favourite stop, with every member stored as a string;
 * ClassFavoriteBus serializes a list of these.
 */
using System.Device.Location;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace miraTra.commonClass
{
    [DataContract]
    public class ClassFavoriteBusNode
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
        public string stationName { get; set; }
        [DataMember]
        public string gps1 { get; set; }
        [DataMember]
        public string gps2 { get; set; }
        [DataMember]
        public string stationID { get; set; }
        [DataMember]
        public string mStationID { get; set; }                
        /// <summary>
        /// Compared as text: MainPage treats "0" as outbound, and findFavorite uses this together
        /// with busID and stationID as the identity.
        /// </summary>
        [DataMember]
        public string direction { get; set; }
       
    }
}
