/*
 * A titled collection of research entries whose header is set only through the constructor, giving
 * a grouped list one section heading per instance.
 */
using System.Collections.ObjectModel;
using ResearchMobile.Models;

namespace ResearchMobile.ViewModels
{
    public class DataGroup: ObservableCollection<ResearchDataModel>
    {
        private string header;

        public string Header
        {
            get { return header; }
            private set { header = value; }
        }

        public DataGroup(string Header)
        {
            this.header = Header;
            
        }

    }
}
