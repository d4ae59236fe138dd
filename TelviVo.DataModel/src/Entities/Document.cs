/*
 * Holds a document's metadata: name, File text, summary, version and date, an optional owner user
 * or group, optional Lat/Lon and size, an optional value-list link and a Logoes set created empty.
 * It implements IEntity but not IMetaGuid, so DocumentGuid is a plain property with no lazy
 * generation. Equality is delegated to Compare.IsEqual.
 */
namespace TelviVo.DataModel.Entities
{
    using System;
    using System.Collections.Generic;
    
    public partial class Document : IEntity
    {
        public Document()
        {
            this.Logoes = new HashSet<Logo>();
        }
    
        public int DocumentId { get; set; }
        public System.Guid DocumentGuid { get; set; }
        public Nullable<int> ValueListValueId { get; set; }
        public string Name { get; set; }
        public string File { get; set; }
        public string Summary { get; set; }
        public int Version { get; set; }
        public System.DateTimeOffset DocumentDate { get; set; }
        public Nullable<int> OwnerUserId { get; set; }
        public Nullable<int> OwnerGroupId { get; set; }
        public Nullable<decimal> Lat { get; set; }
        public Nullable<decimal> Lon { get; set; }
        public Nullable<decimal> Length { get; set; }
        public Nullable<decimal> Width { get; set; }
        public System.DateTimeOffset Created { get; set; }
        public System.DateTimeOffset Modified { get; set; }
        public int CreatedByUserId { get; set; }
        public int LastModifiedByUserId { get; set; }
    
        public virtual ValueListValue ValueListValue { get; set; }
        public virtual System.Collections.Generic.ICollection<Logo> Logoes { get; set; }
        public int Id
        {
            get { return DocumentId; }
        }

        public bool HasChildChanged { get; set; }

        public partial class DocumentAnnotations
        {
            public int DocumentId { get; set; }
            public string Name { get; set; }
            public string File { get; set; }
        }

        public override bool Equals(object obj)
        {
            return Compare.IsEqual(this, obj);
        }
        public override int GetHashCode()
        {
            // Hashes only Name, File, Summary, Lat, Lon, Length and Width; Version, DocumentDate,
            // owners and DocumentGuid are left out, so rows that differ only in Version hash
            // alike. Null strings and null decimals contribute 0, so a document with all seven
            // fields null hashes to 0.
            return
                ((((((unchecked(0 * 9967)
                                ^ (Name == null ? 0 : Name.GetHashCode())) * 9967
                                ^ (File == null ? 0 : File.GetHashCode())) * 9967
                                ^ (Summary == null ? 0 : Summary.GetHashCode())) * 9967
                                ^ Lat.GetHashCode()) * 9967
                                ^ Lon.GetHashCode()) * 9967
                                ^ Length.GetHashCode()) * 9967
                                ^ Width.GetHashCode();
        }
    }
}
