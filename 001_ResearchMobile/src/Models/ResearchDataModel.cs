/*
 * Data-contract shapes for the research feed: RootObject carries a timestamp string and a list of
 * ResearchDataModel entries, each holding display strings plus the ChartGroup that picks its list
 * section.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ResearchMobile.Models
{
    [DataContract]
    public class ResearchDataModel
    {
        [DataMember]
        public string IconAlias { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]

        public string Indicator { get; set; }
        [DataMember]

        public string UpdatedDate { get; set; }
        [DataMember]

        public string ChartGroup { get; set; }
    }

    [DataContract]
    public class RootObject
    {
        [DataMember]
        public string TimeStamp { get; set; }
        [DataMember]
        public List<ResearchDataModel> ResearchData{ get; set; }
    }
}
