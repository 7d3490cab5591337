namespace QualaRix.Common
{
    /// <summary>
    /// Kind of phone media. The media views' and the data service's names stand as aliases.
    /// </summary>
    public enum ResourceType
    {
        Picture,
        Video,
        Music,
        Book,
        Pictures = Picture,
        MUSIC = Music,
        EBOOK = Book,
        Boook = Book
    }
}
