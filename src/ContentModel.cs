/*
 * Localized text. ContentModel is the SQLite row for each name and language, while ContentDTO and
 * ContentResponse are the server's shapes, which add an Updated string and an ActivityEdit
 * integer.
 */
using SQLite;
namespace Chronos {
    public class ContentModel {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string  Name { get; set; }

        public Languages LangCode { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Kept in memory only, because [Ignore] leaves it out of the table.
        /// </summary>
        [Ignore]
        public bool IsNew { get; set; }
    }


    public class ContentDTO {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Updated { get; set; }
    }

    public class ContentResponse : BaseResponse {
        [Newtonsoft.Json.JsonPropertyAttribute("ActivityEdit")]
        public int ActivityEdit { get; set;  }

        [Newtonsoft.Json.JsonPropertyAttribute("Content")]
        public ContentDTO[] Content { get; set;  }
    }
}
