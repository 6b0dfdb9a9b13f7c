/*
 * Carries one story from the feed's JSON array as read by DataContractJsonSerializer. Every field
 * is a string, and each JSON key must match a property name exactly because no DataMember names
 * are set.
 */
using System.Runtime.Serialization;

namespace brimetor.Models
{
    [DataContract]
    public class StoryData
    {
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public string cheadline { get; set; }
        [DataMember]
        public string cauthor { get; set; }
        [DataMember]
        public string cbyline_description { get; set; }
        [DataMember]
        public string cbyline_status { get; set; }
        [DataMember]
        public string clongleadbody { get; set; }
        [DataMember]
        public string cshortleadbody { get; set; }
        /// <summary>
        /// Holds seconds since the Unix epoch as text; StoryViewModel converts it with
        /// Convert.ToInt32.
        /// </summary>
        [DataMember]
        public string pubdate { get; set; }
        [DataMember]
        public string cbody { get; set; }
        [DataMember]
        public string priority { get; set; }
        [DataMember]
        public string genre { get; set; }
        [DataMember]
        public string show_english { get; set; }
    }
}
