/*
 * Holds one key's catalogue record as plain get/set properties, plus a small Rights type for its
 * licence, with attributes that shape how XmlSerializer and JavaScriptSerializer write it. No
 * property validates or transforms its value; any adjustment happens outside, as in
 * keys.AdjustReturnValues, which reads LocalResourcePath and AllowEmailContact to rewrite url and
 * contactemail before output.
 */
using System;
using System.ComponentModel;
using System.Web.Caching;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace BrinoTra.Models
{
    public class key
    {

        #region Fields
        /// <summary>
        /// Backs id, which is written as an XML attribute of the key element rather than as a child
        /// element.
        /// </summary>
        private Int64 _id;
        private DateTime? _dateAdded;
        private Int64 _hitCount;
        private string _language;
        private string _title;
        private string _localResourcePath;
        private string _url;
        private string _description;
        private string _creator;
        private string _contributor;
        private string _publisher;
        private Int64? _publishedYear;
        private string _citation;
        private string _taxonomicScope;
        private string _taxaContainedList;
        private string _geographicScope;
        /// <summary>
        /// Nullable, so unknown ownership (null) stays distinct from an explicit false.
        /// </summary>
        private bool? _submitterIsOwner;
        private Rights _CCRights;
        private bool? _AllowEmailContact;
        private string _contactEmail;
        private string _taxonomicCompleteness;
        private string _keyType;
        private string _accessibility;
        private string _vocabulary;
        private string _technicalSkills;
        private string _imagery;
        #endregion

        #region Properties

        #region Elements
        /// <summary>
        /// Putting id in an attribute lets a reader identify each key without reading its child
        /// elements.
        /// </summary>
        [XmlAttribute]
        public Int64 id
        {
            get { return _id; }
            set { _id = value; }
        }

        public DateTime? dateadded
        {
            get { return _dateAdded; }
            set { _dateAdded = value; }
        }

        public Int64 hitcount
        {
            get { return _hitCount; }
            set { _hitCount = value; }
        }

        /// <summary>
        /// XmlSerializer leaves out the element when the value equals "en", and DataType marks it
        /// as xs:language; neither attribute assigns "en" to a new instance, so an unset language
        /// stays null.
        /// </summary>
        [DefaultValue("en")]
        [XmlElement(DataType = "language")]
        public string language
        {
            get { return _language; }
            set { _language = value; }
        }

        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Kept out of both XML and JSON output; AdjustReturnValues joins it to the upload resource
        /// URL and stores the result in url. For example, a base of "/files/" and a path of
        /// "k7.xml" produce a url of "/files/k7.xml".
        /// </summary>
        [XmlIgnore, ScriptIgnore]
        public string LocalResourcePath
        {
            get { return _localResourcePath; }
            set { _localResourcePath = value; }
        }

        public string url
        {
            get { return _url; }
            set { _url = value; }
        }

        public string description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string creator
        {
            get { return _creator; }
            set { _creator = value; }
        }

        public string contributor
        {
            get { return _contributor; }
            set { _contributor = value; }
        }

        public string publisher
        {
            get { return _publisher; }
            set { _publisher = value; }
        }

        /// <summary>
        /// Nullable, so a key without a known year can leave publishedyear null.
        /// </summary>
        public Int64? publishedyear
        {
            get { return _publishedYear; }
            set { _publishedYear = value; }
        }

        public string citation
        {
            get { return _citation; }
            set { _citation = value; }
        }

        public string taxonomicscope
        {
            get { return _taxonomicScope; }
            set { _taxonomicScope = value; }
        }

        public string taxacontainedlist
        {
            get { return _taxaContainedList; }
            set { _taxaContainedList = value; }
        }

        public string geographicscope
        {
            get { return _geographicScope; }
            set { _geographicScope = value; }
        }

        public bool? submitterisowner
        {
            get { return _submitterIsOwner; }
            set { _submitterIsOwner = value; }
        }

        /// <summary>
        /// Written as a nested element, with the licence text as a child element and the link as an
        /// href attribute.
        /// </summary>
        public Rights CCRights
        {
            get { return _CCRights; }
            set { _CCRights = value; }
        }

        [DefaultValue(false), ScriptIgnore, XmlIgnore]
        public bool? AllowEmailContact
        {
            get { return _AllowEmailContact; }
            set { _AllowEmailContact = value; }
        }

        /// <summary>
        /// After AdjustReturnValues runs, this is still set only on keys whose AllowEmailContact is
        /// true.
        /// </summary>
        public string contactemail
        {
            get { return _contactEmail; }
            set { _contactEmail = value; }
        }

        public string taxonomiccompleteness
        {
            get { return _taxonomicCompleteness; }
            set { _taxonomicCompleteness = value; }
        }

        public string keytype
        {
            get { return _keyType; }
            set { _keyType = value; }
        }

        public string accessibility
        {
            get { return _accessibility; }
            set { _accessibility = value; }
        }

        public string vocabulary
        {
            get { return _vocabulary; }
            set { _vocabulary = value; }
        }

        public string technicalskills
        {
            get { return _technicalSkills; }
            set { _technicalSkills = value; }
        }

        public string imagery
        {
            get { return _imagery; }
            set { _imagery = value; }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Describes a licence as display text plus a link. It carries [Serializable], which key does
    /// not.
    /// </summary>
    [Serializable]
    public class Rights
    {
        private string _text;
        private string _href;

        public string text
        {
            get { return this._text; }
            set { this._text = value; }
        }

        /// <summary>
        /// Written as an xs:anyURI attribute; the setter accepts any string unchecked.
        /// </summary>
        [XmlAttribute(DataType = "anyURI")]
        public string href
        {
            get { return this._href; }
            set { this._href = value; }
        }
    }
}
