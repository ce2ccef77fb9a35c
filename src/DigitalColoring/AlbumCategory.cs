namespace DigitalColoring
{
    /// <summary>
    /// 专辑类别
    /// </summary>
    public enum AlbumCategory
    {
        Normal
    }
}
