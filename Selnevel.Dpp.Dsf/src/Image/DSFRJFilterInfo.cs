/*
 * Stores the on/off flag for the RJ filter as an XML-serialized setting that starts disabled.
 */
using System;
using System.Xml.Serialization;

namespace Selnevel.Dpp.Dsf.Image
{
    [Serializable]
    [XmlRoot("DSFRJFilterInfo")]
    public class DSFRJFilterInfo : ICloneable
    {
        /// <summary>
        /// RJファイルフィルタの使用する/しないを判定するフラグ
        /// </summary>
        [XmlElement("Enable")]
        public bool Enable { get; set; }

        public DSFRJFilterInfo()
        {
            // Sharing Init means new and reset objects both start with Enable false.
            Init();
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// 各プロパティの「クリア条件」を初期化します。
        /// </summary>
        public void Init()
        {
            Enable = false;
        }
    }
}
