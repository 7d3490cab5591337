/*
 * Carries file and storage-location text, with sizes kept as strings. It derives from BaseModel,
 * but none of its setters raise change notification.
 */
namespace QualaRix.Model.Server
{
	public class ServerImportBack : BaseModel
	{
        public string path { get; set; }

		   public string size { get; set; }

           public string fileName { get; set; }

        public string absolutePath { get; set; }

        public string mount { get; set; }

        public string root { get; set; }

        public string availableSize { get; set; }
	}
}
