using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Selnevel.Dpp.Dsf.Image
{
    [Serializable]
    [XmlRoot("DSFSortInfo")]
    public class DSFSortInfo : ICloneable
    {
        /// <summary>ソートの基本条件・ソートキーの番号</summary>
        [XmlElement("SortKeyIndex")]
        public int SortKeyIndex { get; set; }
        /// <summary>ソートの基本条件・昇順/降順</summary>
        [XmlElement("SortOrderAscend")]
        public bool SortOrderAscend { get; set; }
        /// <summary>ファイルを手動で並び変えた順位</summary>
        [XmlElement("FileOrder")]
        public List<string> FileOrder { get; set; }
        /// <summary>前回のソート基準</summary>
        public int lastSortKeyIndex { get; set; }
        /// <summary>前回のソート順序</summary>
        public bool lastSortOrderAscend { get; set; }

        public DSFSortInfo()
        {
            Init();
        }


        public object Clone()
        {
            // This is a shallow copy, except that the clone gets its own FileOrder list, so
            // editing its entries affects only one object.
            DSFSortInfo clone = (DSFSortInfo)MemberwiseClone();
            if (FileOrder != null)
            {
                clone.FileOrder = new List<string>(FileOrder);
            }
            return clone;
        }

        /// <summary>
        /// 各プロパティの「クリア条件」を初期化します。
        /// </summary>
        public void Init()
        {
            // FileOrder is not reset here, so it stays null after construction until something
            // assigns it.
            SortKeyIndex = 0;
            lastSortKeyIndex = 0;
            SortOrderAscend = true;
            lastSortOrderAscend = true;
        }
    }
}
