/*
 * Root document whose Components list is written as repeated Component elements directly under
 * UpdateInfo.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ALDARIO.OnlineUpdateInfoFile
{
    [XmlRoot("UpdateInfo")]
    public class UpdateInfo
    {
        public UpdateInfo()
        {
            Components = new List<UpdateComponent>();
        }

        [XmlElement("Component")]
        public List<UpdateComponent> Components { get; set; }
    }
}
