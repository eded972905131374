/*
 * Stores filter options for checkmarks, ratings and file types as bools that XmlSerializer saves
 * and loads, plus three private integer keys that only SetFilterKeyInfo sets. The constructor
 * calls Init, which sets every checkmark and file-type flag and FilterRatingInvalid, so the three
 * group tests start false. The computed Need* properties are marked XmlIgnore and are worked out
 * from the stored flags on each read. NeedFilter and NeedParse also check filterKey0, which starts
 * at 1, so both are true on a fresh instance.
 */
using System;
using System.Xml.Serialization;

namespace Selnevel.Dpp.Dsf.Image
{
    [Serializable]
    [XmlRoot("DSFFilterInfo")]
    public class DSFFilterInfo : ICloneable
    {
        #region Variable
        public bool Enable { get; set; }
        public bool Locked { get; set; }

        /// <summary>
        /// True if any of the three groups asks for filtering or filterKey0 is nonzero. With Init's
        /// defaults and filterKey0 still at 1 this is true; after SetFilterKeyInfo(0, …) it becomes
        /// false.
        /// </summary>
        [XmlIgnore]
        public bool NeedFilter {
            get {
                return (this.NeedCheckmarkFilter || this.NeedRatingFilter || this.NeedFileTypeFilter || (this.filterKey0 != 0));
            }
        }
        /// <summary>
        /// Clearing any one of the six checkmark flags, FilterCheckNone included, turns this on.
        /// With all six set, as Init leaves them, it is false.
        /// </summary>
        [XmlIgnore]
        public bool NeedCheckmarkFilter {
            get {
                return (!this.FilterCheck1 || !this.FilterCheck2 || !this.FilterCheck3 || !this.FilterCheck4 || !this.FilterCheck5 || !this.FilterCheckNone);
            }
        }
        /// <summary>
        /// Depends only on FilterRatingInvalid. The level and comparison flags below do not change
        /// it.
        /// </summary>
        [XmlIgnore]
        public bool NeedRatingFilter {
            get {
                return (!this.FilterRatingInvalid);
            }
        }
        /// <summary>
        /// True as soon as any one of the six file-type flags is cleared.
        /// </summary>
        [XmlIgnore]
        public bool NeedFileTypeFilter {
            get {
                return (!this.FilterFileTypeCr2 || !this.FilterFileTypeCrw || !this.FilterFileTypeJpg ||
                         !this.FilterFileTypeMov || !this.FilterFileTypeMp4 || !this.FilterFileTypeTiff);
            }
        }
        /// <summary>
        /// The same test as NeedFilter but without the file-type flags. With only FilterFileTypeMov
        /// cleared and filterKey0 at 0, NeedFilter is true and this is false.
        /// </summary>
        [XmlIgnore]
        public bool NeedParse {
            get {
                return (!this.FilterCheckNone || !this.FilterCheck1 || !this.FilterCheck2 || !this.FilterCheck3 || !this.FilterCheck4 || !this.FilterCheck5 || !this.FilterRatingInvalid || (this.filterKey0 != 0));
            }
        }

        // チェックマーク
        [XmlElement("FilterCheckNone")]
        public bool FilterCheckNone { get; set; }
        [XmlElement("FilterCheck1")]
        public bool FilterCheck1 { get; set; }
        [XmlElement("FilterCheck2")]
        public bool FilterCheck2 { get; set; }
        [XmlElement("FilterCheck3")]
        public bool FilterCheck3 { get; set; }
        [XmlElement("FilterCheck4")]
        public bool FilterCheck4 { get; set; }
        [XmlElement("FilterCheck5")]
        public bool FilterCheck5 { get; set; }

        // レーティング
        [XmlElement("FilterRatingInvalid")]
        public bool FilterRatingInvalid { get; set; }
        [XmlElement("FilterRating0")]
        public bool FilterRating0 { get; set; }
        [XmlElement("FilterRating1")]
        public bool FilterRating1 { get; set; }
        [XmlElement("FilterRating2")]
        public bool FilterRating2 { get; set; }
        [XmlElement("FilterRating3")]
        public bool FilterRating3 { get; set; }
        [XmlElement("FilterRating4")]
        public bool FilterRating4 { get; set; }
        [XmlElement("FilterRating5")]
        public bool FilterRating5 { get; set; }
        [XmlElement("FilterRatingExclude")]
        public bool FilterRatingExclude { get; set; }

        /// <summary>
        /// 以上。
        /// </summary>
        [XmlElement("FilterRatingOver")]
        public bool FilterRatingOver { get; set; }

        /// <summary>
        /// 以下。
        /// </summary>
        [XmlElement("FilterRatingUnder")]
        public bool FilterRatingUnder { get; set; }
        [XmlElement("FilterRatingEqual")]
        public bool FilterRatingEqual { get; set; }

        // ファイルタイプ
        [XmlElement("FilterFileTypeJpg")]
        public bool FilterFileTypeJpg { get; set; }
        [XmlElement("FilterFileTypeTiff")]
        public bool FilterFileTypeTiff { get; set; }
        [XmlElement("FilterFileTypeCr2")]
        public bool FilterFileTypeCr2 { get; set; }
        [XmlElement("FilterFileTypeCrw")]
        public bool FilterFileTypeCrw { get; set; }
        [XmlElement("FilterFileTypeMov")]
        public bool FilterFileTypeMov { get; set; }
        [XmlElement("FilterFileTypeMp4")]
        public bool FilterFileTypeMp4 { get; set; }

        /// <summary>
        /// Field initializers run before the constructor, and Init never touches these keys, so
        /// they stay 1, 4 and 5 until SetFilterKeyInfo is called. Because they are private fields,
        /// XmlSerializer neither writes nor reads them, and a deserialized instance also starts
        /// with these values.
        /// </summary>
        private int filterKey0 = 1;
        private int filterKey1 = 4;
        private int filterKey2 = 5;
        #endregion
        #region Method
        /// <summary>
        /// XmlSerializer uses this parameterless constructor, so any element missing from the XML
        /// keeps the value that Init gives it.
        /// </summary>
        public DSFFilterInfo() {
            this.Init();
        }
        /// <summary>
        /// Every field is a bool or an int, so the shallow copy is fully independent of the
        /// original, filter keys included.
        /// </summary>
        public object Clone()
        {
            return base.MemberwiseClone();
        }
        /// <summary>
        /// Resets the flags only; filter keys set earlier survive the call.
        /// </summary>
        public void Init() {
            this.Enable = false;
            this.Locked = false;

            // チェックマーク
            this.FilterCheckNone = true;
            this.FilterCheck1 = true;
            this.FilterCheck2 = true;
            this.FilterCheck3 = true;
            this.FilterCheck4 = true;
            this.FilterCheck5 = true;

            // レーティング
            this.FilterRatingInvalid = true;
            this.FilterRating0 = false;
            this.FilterRating1 = false;
            this.FilterRating2 = false;
            this.FilterRating3 = false;
            this.FilterRating4 = false;
            this.FilterRating5 = false;
            this.FilterRatingExclude = false;
            this.FilterRatingOver = false;
            this.FilterRatingUnder = false;
            // Equal is the only comparison flag that starts on.
            this.FilterRatingEqual = true;

            // ファイルタイプ
            this.FilterFileTypeJpg = true;
            this.FilterFileTypeTiff = true;
            this.FilterFileTypeCr2 = true;
            this.FilterFileTypeCrw = true;
            this.FilterFileTypeMov = true;
            this.FilterFileTypeMp4 = true;
        }
        /// <summary>
        /// Replaces all three keys together. Passing 0 as filter0 is what allows NeedFilter and
        /// NeedParse to become false.
        /// </summary>
        public void SetFilterKeyInfo(int filter0, int filter1, int filter2) {
            this.filterKey0 = filter0;
            this.filterKey1 = filter1;
            this.filterKey2 = filter2;
        }
        #endregion
    }
}
