/*
 * Holds an XML-serializable list of file names in order; it starts as an empty list on
 * construction and can be copied with Clone.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Selnevel.Dpp.Dsf.Image
{
    [Serializable]
    [XmlRoot("DSFCutomSortInfo")]
    public class DSFCustomSortInfo: ICloneable
    {
        [XmlElement("FileOrder")]
        public List<string> FileOrder
        { get; set; }
		public DSFCustomSortInfo()
		{
			Init();
		}

		public object Clone()
		{
			// MemberwiseClone makes a shallow copy, so the copy and the original share one
			// FileOrder list.
			var newObj = (DSFCustomSortInfo)MemberwiseClone();
			return newObj;
		}

		public void Init()
		{
			FileOrder = new List<string>();
		}
    }
}
