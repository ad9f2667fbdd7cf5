/*
 * Defines the stored key entity and its lookup, rights and profile entities as Entity Framework
 * maps them. KeysController projects each Key to the outgoing key model through its AutoMapper
 * configuration, which flattens every lookup to that row's name and maps KeyRights onto Rights. A
 * null lookup leaves the outgoing field empty rather than failing the query.
 */
using System;

namespace IDLifeWebApp.Model
{
    /// <summary>
    /// A stored identification key; each lookup term and the rights are rows of their own tables,
    /// joined through the column named after the property with "_id" appended.
    /// </summary>
    public class Key
    {
        /// <summary>
        /// Primary key; lists and pages are ordered by it.
        /// </summary>
        public long id { get; set; }
        /// <summary>
        /// Nullable, so rows inserted without an added date are still read.
        /// </summary>
        public DateTime? dateAdded { get; set; }
        public long hitCount { get; set; }
        public string title { get; set; }
        public string LocalResourcePath { get; set; }
        public string url { get; set; }
        public string description { get; set; }
        public string creator { get; set; }
        public string contributor { get; set; }
        public string publisher { get; set; }
        /// <summary>
        /// Nullable because a key may have no known year.
        /// </summary>
        public long? publishedYear { get; set; }
        public string citation { get; set; }
        public string taxonomicScope { get; set; }
        public string taxaContainedList { get; set; }
        public string geographicScope { get; set; }
        /// <summary>
        /// The three-valued flags allow rows that leave these columns empty, as the fixture's key 3
        /// does.
        /// </summary>
        public bool? submitterIsOwner { get; set; }
        /// <summary>
        /// The read tests expect contactEmail to appear in output only when this is true: key 1
        /// shows its address and key 2 does not.
        /// </summary>
        public bool? AllowEmailContact { get; set; }
        public string contactEmail { get; set; }
        public string taxonomicCompleteness { get; set; }

        /// <summary>
        /// Optional: the fixture's key 2 has no rights row, and key 1's rights come out as a nested
        /// element with text and href.
        /// </summary>
        public KeyRights CCRights { get; set; }
        public ResourceType resourceType { get; set; }
        public Accessibility accessibility { get; set; }
        public Language language { get; set; }
        public Vocabulary vocabulary { get; set; }
        public TechnicalSkills technicalSkills { get; set; }
        public Imagery imagery { get; set; }
        /// <summary>
        /// The read tests expect key 3's url to be the upload base URL followed by its
        /// LocalResourcePath.
        /// </summary>
        public UserProfile userprofile { get; set; }
    }

    /// <summary>
    /// One licence row that keys refer to, shared by as many keys as point at it.
    /// </summary>
    public class KeyRights
    {
        public long id { get; set; }
        public string text { get; set; }
        public string href { get; set; }
    }

    /// <summary>
    /// Account that owns keys; the delete tests expect only the owning profile's API key to remove
    /// a key.
    /// </summary>
    public class UserProfile
    {
        public long id { get; set; }
        public string DrupalApiKey { get; set; }
    }

    /// <summary>
    /// Lookup tables share one shape, an id plus a name, and the name is the only part that reaches
    /// the outgoing key.
    /// </summary>
    public class ResourceType { public long id { get; set; } public string name { get; set; } }
    public class Accessibility { public long id { get; set; } public string name { get; set; } }
    public class Language { public long id { get; set; } public string name { get; set; } }
    public class Vocabulary { public long id { get; set; } public string name { get; set; } }
    public class TechnicalSkills { public long id { get; set; } public string name { get; set; } }
    public class Imagery { public long id { get; set; } public string name { get; set; } }
}
