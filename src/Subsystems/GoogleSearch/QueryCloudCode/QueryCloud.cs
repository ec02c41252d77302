using System;

namespace Hubble.drariTro.Eltemex.QueryCloudCode
{
    /// <summary>
    /// One row of the archive's search index: a document, or a file attached to the document ParentID.
    /// </summary>
    public class QueryCloud
    {
        public string RelateID { get; set; }
        public string NodeTypeID { get; set; }
        public string DocTypeId { get; set; }
        public string NodeTypeType { get; set; }
        public string Style { get; set; }
        public string RelateCode { get; set; }
        public string Abstract { get; set; }
        /// <summary>
        /// For a file, the RelateID of the document it is attached to.
        /// </summary>
        public string ParentID { get; set; }
        public string ExtendFileName { get; set; }
        public string Content { get; set; }
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// No column is read into it; Read leaves it null.
        /// </summary>
        public string Url { get; set; }
    }
}
